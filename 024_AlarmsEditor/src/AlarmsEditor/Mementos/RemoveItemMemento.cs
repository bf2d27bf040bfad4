using System.Collections;
using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;
using InsertAlarmMementos;
using WPFHelpers.DataVirtualization;

namespace AlarmsEditor
{
    /// <summary>
    /// Undo step of a removed alarm: restoring it puts the alarm back at its place in the view's
    /// collection (record [0]).
    /// </summary>
    class RemoveItemMemento : AlarmsMemento
    {
        private int index;
        private AlarmItemWrapper alarm;

        public RemoveItemMemento(int index, DataWrapper<AlarmItemWrapper> item)
        {
            this.index = index;
            alarm = item.Data;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            var items = (VirtualizingCollection<AlarmItemWrapper>)pstrings[0];

            items.Insert(index, new DataWrapper<AlarmItemWrapper>(index, alarm));

            return new ArrayListMemento(index);
        }
    }
}
