/*
 * Undoes or redoes a change to one row's Deviation flag. Restore writes the stored flag to the row
 * found by index and returns a memento holding the flag it replaced, ready for the reverse step.
 */
using System.Collections;



using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;



using WPFHelpers.DataVirtualization;



namespace DeviationMementos
{
    class DeviationMemento : AlarmsMemento
    {
        #region Declarations
        public DeviationMemento(int i, bool deviation)
        {
            index = i;
            this.deviation = deviation;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            var wrappers = ((VirtualizingCollection<AlarmItemWrapper>)pstrings[0])[index].Data;


            wrappers.InUndoRedo = true;
            // Captured before the write below; swapping the two lines would return a memento
            // holding the new value, and the reverse step would do nothing.
            var memento = new DeviationMemento(index, wrappers.Deviation);
            wrappers.Deviation = deviation;

            wrappers.InUndoRedo = false;



            return memento;
        }


        private int index;

        private bool deviation;
        #endregion
    }
}
