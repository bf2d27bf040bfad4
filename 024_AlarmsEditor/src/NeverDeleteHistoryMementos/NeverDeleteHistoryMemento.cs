/*
 * Undoes or redoes a change to one row's NeverDeleteHistory flag. Restore writes the stored flag
 * to the indexed wrapper while InUndoRedo is set and returns a memento of the replaced flag.
 * Restoring that memento then brings back the earlier state.
 */
using System.Collections;



using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;



using WPFHelpers.DataVirtualization;



namespace NeverDeleteHistoryMementos
{
    class NeverDeleteHistoryMemento : AlarmsMemento
    {
        #region Declarations
        public NeverDeleteHistoryMemento(int i, bool neverDelHistory)
        {
            index = i;
            neverDeleteHistory = neverDelHistory;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            var wrappers = ((VirtualizingCollection<AlarmItemWrapper>)pstrings[0])[index].Data;


            wrappers.InUndoRedo = true;
            // Built from the row's current flag before it changes; the returned memento is what a
            // caller keeps for the opposite direction.
            var memento = new NeverDeleteHistoryMemento(index, wrappers.NeverDeleteHistory);
            wrappers.NeverDeleteHistory = neverDeleteHistory;

            wrappers.InUndoRedo = false;



            return memento;
        }


        private int index;

        private bool neverDeleteHistory;
        #endregion
    }
}
