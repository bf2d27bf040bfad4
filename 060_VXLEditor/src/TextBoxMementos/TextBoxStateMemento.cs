/*
 * Undoes an edit to a PhiTextBox's Valor: Restore copies the current text into a new memento
 * before writing the stored string back, so each restore yields its own reverse step.
 */
using System.Collections;

using TextBoxMementos;
using WPFHelpers.Controls;
using UiMementos;


namespace TextBoxMementos
{
    /// <summary>
    /// Serves as undo element for text boxes (valor).
    /// </summary>
    class TextBoxStateMemento : ControlStateMemento
    {
        public TextBoxStateMemento(int index, object value) {
            this.value = value;
            this.index = index;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList Editorlist) {
            // Editorlist[index] must be a PhiTextBox, or this cast throws.
            PhiTextBox textBox = (PhiTextBox)Editorlist[index];
            TextBoxStateMemento memento = new TextBoxStateMemento(index, textBox.Valor);
            textBox.Valor = (string)value;
            textBox.Focus();
            return memento;
        }

        private object value;
        private int index;
    }
}
