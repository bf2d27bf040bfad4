/*
 * Undoes a combo box selection: Restore puts the stored index back into the combo box at its
 * position in the editor list, and returns a memento of the index it replaced, so restoring that
 * memento reverses the step.
 */
using System.Collections;

using ComboBoxMementos;
using WPFHelpers.Controls;
using UiMementos;

namespace ComboBoxMementos
{
    /// <summary>
    /// Serves as undo element for int lists.
    /// </summary>
    class ComboBoxSelectionMemento : ControlStateMemento
    {
        public ComboBoxSelectionMemento(int index, object value) {
            this.index = index;
            this.value = value;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList Editorlist) {
            System.Windows.Controls.ComboBox comboBox = (System.Windows.Controls.ComboBox)Editorlist[index];
            ComboBoxSelectionMemento memento = new ComboBoxSelectionMemento(index, comboBox.SelectedIndex);
            // value must be a boxed int, or this cast throws.
            comboBox.SelectedIndex = (int)value;
            comboBox.Focus();
            return memento;
        }

        private int index;
        private object value;
    }
}
