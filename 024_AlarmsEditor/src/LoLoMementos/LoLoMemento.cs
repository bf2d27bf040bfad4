/*
 * Undoes or redoes a change to one row's LoLo flag. Restore applies the stored flag to the wrapper
 * at index and hands back a memento of the value it replaced for the next undo or redo.
 */
using System.Collections;



using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;



using WPFHelpers.DataVirtualization;



namespace LoLoMementos
{
    class LoLoMemento : AlarmsMemento
    {
        #region Declarations
        public LoLoMemento(int i, bool loLo)
        {
            index = i;
            this.loLo = loLo;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            var wrappers = ((VirtualizingCollection<AlarmItemWrapper>)pstrings[0])[index].Data;


            wrappers.InUndoRedo = true;
            // The order matters: capturing after the assignment would store the value just applied
            // rather than the one being undone.
            var memento = new LoLoMemento(index, wrappers.LoLo);
            wrappers.LoLo = loLo;

            wrappers.InUndoRedo = false;



            return memento;
        }


        private int index;

        private bool loLo;
        #endregion
    }
}
