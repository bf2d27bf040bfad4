/*
 * Undoes or redoes one row's WatchDog setting. Restore records the row's current value in a new
 * WatchDogMemento, writes the stored value while InUndoRedo is raised, and returns the new
 * memento, so alternate Restore calls swap the two values.
 */
using System.Collections;
using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace WatchDogMementos
{
    /// <summary>
    /// Snapshot of one row's WatchDog alarm setting, keyed by row index.
    /// </summary>
    class WatchDogMemento : AlarmsMemento
    {
        public WatchDogMemento(int i, bool value)
        {
            index = i;
            this.value = value;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            // pstrings[0] must hold the editor's AlarmItemWrapper rows; index selects a row by its
            // position.
            var wrappers = ((VirtualizingCollection<AlarmItemWrapper>)pstrings[0])[index].Data;

            wrappers.InUndoRedo = true;
            var memento = new WatchDogMemento(index, wrappers.WatchDog);
            wrappers.WatchDog = value;
            wrappers.InUndoRedo = false;

            return memento;
        }

        private int index;
        private bool value;
    }
}
