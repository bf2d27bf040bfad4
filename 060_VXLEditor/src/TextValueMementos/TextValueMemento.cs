/*
 * Undoes an edit to a PhiTextBox like the Valor memento, but accepts any stored value and writes
 * its ToString() text, so a number given at construction becomes text; the returned memento keeps
 * the replaced text.
 */
using System.Collections;

using TextValueMementos;
using WPFHelpers.Controls;
using UiMementos;


namespace TextValueMementos
{
    /// <summary>
    /// Serves as undo element for text boxes (int).
    /// </summary>
    class TextValueMemento : ControlStateMemento
    {
        public TextValueMemento(int index, object value) {
            this.value = value;
            this.index = index;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList Editorlist) {
            PhiTextBox textBox = (PhiTextBox)Editorlist[index];
            TextValueMemento memento = new TextValueMemento(index, textBox.Valor);
            // A null value makes ToString() throw here.
            textBox.Valor = value.ToString();
            textBox.Focus();
            return memento;
        }

        private int index;
        private object value;
    }
}
