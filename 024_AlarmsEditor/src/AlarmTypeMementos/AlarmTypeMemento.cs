using System.Collections;
using System.Windows.Controls;
using AlarmsEditor.Mementos;

namespace AlarmTypeMementos
{
    /// <summary>
    /// Snapshot of the document's storage type; index is the type box's place in the view's
    /// record list. Selecting the type in the box sets it on the document.
    /// </summary>
    class AlarmTypeMemento : AlarmsMemento
    {
        public AlarmTypeMemento(int i, int alarmType)
        {
            index = i;
            this.alarmType = alarmType;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            var box = (ComboBox)pstrings[index];
            var memento = new AlarmTypeMemento(index, box.SelectedIndex);
            box.SelectedIndex = alarmType;

            return memento;
        }

        private int index;
        private int alarmType;
    }
}
