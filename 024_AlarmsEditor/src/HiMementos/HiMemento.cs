/*
 * Undoes or redoes a change to one row's Hi flag. Restore sets the stored flag on the indexed
 * wrapper and returns a memento holding the flag it overwrote, which reverses the change.
 */
using System.Collections;

using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;



using WPFHelpers.DataVirtualization;

namespace HiMementos
{
    class HiMemento : AlarmsMemento
    {
        #region Declarations
        public HiMemento(int i, bool hi)
        {
            index = i;
            this.hi = hi;
        }


        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            var wrappers = ((VirtualizingCollection<AlarmItemWrapper>)pstrings[0])[index].Data;


            wrappers.InUndoRedo = true;
            // Reads the current flag before it is overwritten, so a true stored over a false
            // current yields a memento holding false.
            var memento = new HiMemento(index, wrappers.Hi);
            wrappers.Hi = hi;

            wrappers.InUndoRedo = false;



            return memento;
        }


        private int index;

        private bool hi;
        #endregion
    }
}
