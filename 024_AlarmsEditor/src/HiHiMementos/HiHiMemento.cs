/*
 * Undoes or redoes a change to one row's HiHi flag. Restore exchanges the stored flag with the
 * row's current one, returning the replaced value as a new memento for the opposite operation.
 */
using System.Collections;



using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;



using WPFHelpers.DataVirtualization;



namespace HiHiMementos
{
    class HiHiMemento : AlarmsMemento
    {
        #region Declarations
        public HiHiMemento(int i, bool hiHi)
        {
            index = i;
            this.hiHi = hiHi;
        }


        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            var wrappers = ((VirtualizingCollection<AlarmItemWrapper>)pstrings[0])[index].Data;


            // InUndoRedo stays true only while the old value is read and the stored one written,
            // then is reset below.
            wrappers.InUndoRedo = true;
            var memento = new HiHiMemento(index, wrappers.HiHi);
            wrappers.HiHi = hiHi;

            wrappers.InUndoRedo = false;



            return memento;
        }


        private int index;

        private bool hiHi;
        #endregion
    }
}
