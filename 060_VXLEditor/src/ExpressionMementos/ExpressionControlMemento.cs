/*
 * Undoes a change to a BoolControl's expression: Restore writes the stored string back into the
 * control at its list position, and returns a memento holding the expression it overwrote, so
 * restoring that memento redoes the change.
 */
using System.Collections;

using ExpressionMementos;
using UiMementos;
using Editors.Controls;

namespace ExpressionMementos
{
    /// <summary>
    /// Serves as undo element for Bools.
    /// </summary>
    class ExpressionControlMemento : ControlStateMemento
    {

        public ExpressionControlMemento(int index, object value) {
            this.index = index;
            this.value = value;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList Editorlist) {
            BoolControl boolControl = (BoolControl)Editorlist[index];
            ExpressionControlMemento memento = new ExpressionControlMemento(index, boolControl.BCExpression);
            // value must be a string or null, or the cast throws.
            boolControl.BCExpression = (string)value;
            boolControl.FocusComboBox();
            return memento;
        }

        private int index;
        private object value;
    }
}
