/*
 * Restores a save path and save mode into a PhiTextBox and a ComboBox found by index in the target
 * ArrayList, and returns a memento holding their current values, so restoring it switches them
 * back.
 */
using System.Windows.Controls;
using System;
using WPFHelpers.Controls;
using System.Collections;

namespace RecipeEditor.Mementos
{
    public class RecipePathMemento : RecipeMemento
    {
        public RecipePathMemento(int index, string path, int indexs, RecipeSaveMode saveMode)
        {
            m_filesPath = path;
            m_indexTextBox = index;
            m_indexCombobox = indexs;
            m_saveMode = saveMode;
        }
        public override Memento.IMemento<ArrayList> Restore(ArrayList target)
        {
            PhiTextBox txt = (PhiTextBox)target[m_indexTextBox];
            ComboBox cbx = (ComboBox)target[m_indexCombobox];
            // Enum.Parse throws ArgumentException if the combobox text is not a RecipeSaveMode
            // name, before any control has been changed.
            RecipeSaveMode saveMode = (RecipeSaveMode)Enum.Parse(typeof(RecipeSaveMode), cbx.Text);
            // The returned memento captures the values shown now, before they are overwritten
            // below.
            RecipePathMemento returnMem = new RecipePathMemento(m_indexTextBox, txt.Valor, m_indexCombobox, saveMode);
            returnMem.RecipeDocumentIndex = m_iRecipeDocumentIndex;

            // set undo/redo flag for the recipe.
            RecipeDocument doc = null;
            if (m_iRecipeDocumentIndex > -1)
            {
                doc = target[m_iRecipeDocumentIndex] as RecipeDocument;
                if (doc != null)
                {
                    doc.InUndoRedo = true;
                }
            }

            // The mode is written back as its enum name, the same text form that Enum.Parse reads
            // when this memento is later reversed.
            cbx.Text = m_saveMode.ToString();
            txt.Valor = m_filesPath;

            // set focus to update the config item.
            txt.Focus();

            if (doc != null)
            {
                doc.InUndoRedo = false;
            }

            return returnMem;
        }

        private string m_filesPath;
        private int m_indexTextBox;
        private RecipeSaveMode m_saveMode;
        private int m_indexCombobox;
    }
}
