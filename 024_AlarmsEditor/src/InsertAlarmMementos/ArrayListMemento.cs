using System.Collections;
using AlarmsEditor;
using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace InsertAlarmMementos
{
    /// <summary>
    /// Undo step of an added alarm: restoring it takes the alarm out of the view's collection
    /// (record [0]) again, the last one for an alarm added at the end.
    /// </summary>
    class ArrayListMemento : AlarmsMemento
    {
        private int index;

        public ArrayListMemento()
        {
            index = -1;
        }

        internal ArrayListMemento(int index)
        {
            this.index = index;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            var items = (VirtualizingCollection<AlarmItemWrapper>)pstrings[0];
            int position = index < 0 ? items.Count - 1 : index;
            DataWrapper<AlarmItemWrapper> item = items[position];

            items.RemoveAt(position);

            return new RemoveItemMemento(position, item);
        }
    }
}
