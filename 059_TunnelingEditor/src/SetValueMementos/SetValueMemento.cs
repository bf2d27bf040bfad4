using Editors.Controls;
using Memento;
using System.Collections;
using TunnelingEditor.Mementos;

namespace SetValueMementos
{
    /// <summary>
    /// Undo step of the document's Enable (TunView.RecordEnableChange): element n of the view's
    /// item sources is its BoolControl, whose expression is bound to the document's Enable.
    /// </summary>
    internal class SetValueMemento : TunnelingMemento
    {
        private int index;
        private string value;

        public SetValueMemento(int index, string value)
        {
            this.index = index;
            this.value = value;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var control = (BoolControl)target[index];
            // The inverse keeps the value shown now.
            SetValueMemento memento = new SetValueMemento(index, control.BCExpression);
            control.BCExpression = value;
            return memento;
        }
    }
}
