/*
 * Swaps one string in an ObservableCollection<string> of the target ArrayList for a stored value,
 * and returns a memento holding the string that was there, so undo and redo use the same class.
 */
using System.Collections.ObjectModel;
using System.Collections;

namespace RecipeEditor.Mementos
{
    public class RecipeItemsReplaceMemento : RecipeMemento
    {
        public RecipeItemsReplaceMemento(int index, int tagIndex, string Tag)
        {
            m_icollectionIndex = index;
            m_indxOf = tagIndex;
            m_strTag = Tag;
        }
        public override Memento.IMemento<ArrayList> Restore(ArrayList target)
        {
            ObservableCollection<string> tags = (ObservableCollection<string>)target[m_icollectionIndex];
            // Capturing the current string first makes the swap symmetric: restoring the returned
            // memento writes this value back.
            string item = tags[m_indxOf];
            RecipeItemsReplaceMemento mem = new RecipeItemsReplaceMemento(m_icollectionIndex, m_indxOf, item);
            mem.RecipeDocumentIndex = m_iRecipeDocumentIndex;
            RecipeDocument doc = null;
            if (m_iRecipeDocumentIndex > -1)
            {
                doc = target[m_iRecipeDocumentIndex] as RecipeDocument;
                if (doc != null)
                {
                    doc.InUndoRedo = true;
                }
            }

            // Replaces in place, so the collection count and the positions of other entries stay
            // the same.
            tags[m_indxOf] = m_strTag;


            if (doc != null)
            {
                doc.InUndoRedo = false;
            }
            return mem;
        }

        private readonly int m_icollectionIndex;
        private readonly int m_indxOf;
        private readonly string m_strTag;
    }
}
