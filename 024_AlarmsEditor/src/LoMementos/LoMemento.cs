/*
 * Undoes or redoes a change to one row's Lo flag. Restore swaps the stored flag with the row's
 * current flag and returns the old one wrapped in a new memento.
 */
using System.Collections;



using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;



using WPFHelpers.DataVirtualization;



namespace LoMementos
{
    class LoMemento : AlarmsMemento
    {
        #region Declarations
        public LoMemento(int i, bool lo)
        {
            index = i;
            this.lo = lo;
        }


        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            // index was fixed at construction, so the row is looked up again in the collection on
            // each restore.
            var wrappers = ((VirtualizingCollection<AlarmItemWrapper>)pstrings[0])[index].Data;


            wrappers.InUndoRedo = true;
            var memento = new LoMemento(index, wrappers.Lo);
            wrappers.Lo = lo;

            wrappers.InUndoRedo = false;



            return memento;
        }


        private int index;

        private bool lo;
        #endregion
    }
}
