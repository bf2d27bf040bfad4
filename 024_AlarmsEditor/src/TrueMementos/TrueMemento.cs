/*
 * Undoes or redoes one row's True setting. Restore records the row's current value in a new
 * TrueMemento, writes the stored value while InUndoRedo is raised, and returns the new memento, so
 * alternate Restore calls swap the two values.
 */
using System.Collections;
using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace TrueMementos
{
    /// <summary>
    /// Snapshot of one row's True alarm setting, keyed by row index.
    /// </summary>
    class TrueMemento : AlarmsMemento
    {
        public TrueMemento(int i, bool value)
        {
            index = i;
            this.value = value;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            // pstrings[0] must hold the editor's AlarmItemWrapper rows; index selects a row by
            // position.
            var wrappers = ((VirtualizingCollection<AlarmItemWrapper>)pstrings[0])[index].Data;

            wrappers.InUndoRedo = true;
            var memento = new TrueMemento(index, wrappers.True);
            wrappers.True = value;
            wrappers.InUndoRedo = false;

            return memento;
        }

        private int index;
        private bool value;
    }
}
