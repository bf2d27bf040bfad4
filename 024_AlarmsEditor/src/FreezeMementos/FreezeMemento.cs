/*
 * Undoes or redoes a change to one row's Freeze flag. Restore puts the stored flag on the wrapper
 * at index and returns a memento of the previous flag, so undo and redo each produce the other.
 */
using System.Collections;



using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;



using WPFHelpers.DataVirtualization;



namespace FreezeMementos
{
    class FreezeMemento : AlarmsMemento
    {
        #region Declarations
        public FreezeMemento(int i, bool freeze)
        {
            index = i;
            this.freeze = freeze;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            // The first list element is cast to a VirtualizingCollection<AlarmItemWrapper>, so
            // callers must pass that collection there.
            var wrappers = ((VirtualizingCollection<AlarmItemWrapper>)pstrings[0])[index].Data;


            wrappers.InUndoRedo = true;
            var memento = new FreezeMemento(index, wrappers.Freeze);
            wrappers.Freeze = freeze;

            wrappers.InUndoRedo = false;



            return memento;
        }


        private int index;

        private bool freeze;
        #endregion
    }
}
