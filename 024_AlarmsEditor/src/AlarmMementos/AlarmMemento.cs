/*
 * Undoes or redoes a change to one row's tag together with its alarm kinds. Restore reads the
 * row's current values into a new memento, writes the stored values back, and returns the new
 * memento. Restoring that returned memento reverses the step, so undo and redo alternate between
 * two mementos.
 */
using System.Collections;
using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace AlarmMementos
{
    /// <summary>
    /// Snapshot of one row's tag and alarm kinds, keyed by row index, taken before the tag changes
    /// (a new tag clears the kinds).
    /// </summary>
    class AlarmMemento : AlarmsMemento
    {
        public AlarmMemento(int i, string tag, bool hi, bool hiHi, bool lo, bool loLo,
            bool deviation, bool freeze, bool watchDog, bool isTrue, bool isFalse)
        {
            index = i;
            this.tag = tag;
            this.hi = hi;
            this.hiHi = hiHi;
            this.lo = lo;
            this.loLo = loLo;
            this.deviation = deviation;
            this.freeze = freeze;
            this.watchDog = watchDog;
            this.isTrue = isTrue;
            this.isFalse = isFalse;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            // pstrings[0] must be the editor's VirtualizingCollection of AlarmItemWrapper. index
            // picks the row by position, so the memento points at the right row only while rows
            // keep their order.
            var wrappers = ((VirtualizingCollection<AlarmItemWrapper>)pstrings[0])[index].Data;

            // The snapshot is taken before any write, so it holds the row exactly as it was.
            var memento = new AlarmMemento(index, wrappers.Tag, wrappers.Hi, wrappers.HiHi, wrappers.Lo, wrappers.LoLo,
                wrappers.Deviation, wrappers.Freeze, wrappers.WatchDog, wrappers.True, wrappers.False);

            // The tag goes first: setting it clears the kinds, which are then set back.
            wrappers.InUndoRedo = true;
            // A stored null tag is written back as an empty string.
            wrappers.Tag = tag ?? "";
            // InUndoRedo is raised again after the Tag write, so it is true for every kind write
            // whatever the Tag setter left it as. It is cleared only after the last write.
            wrappers.InUndoRedo = true;
            wrappers.Hi = hi;
            wrappers.HiHi = hiHi;
            wrappers.Lo = lo;
            wrappers.LoLo = loLo;
            wrappers.Deviation = deviation;
            wrappers.Freeze = freeze;
            wrappers.WatchDog = watchDog;
            wrappers.True = isTrue;
            wrappers.False = isFalse;
            wrappers.InUndoRedo = false;

            return memento;
        }

        private int index;
        private string tag;
        private bool hi;
        private bool hiHi;
        private bool lo;
        private bool loLo;
        private bool deviation;
        private bool freeze;
        private bool watchDog;
        private bool isTrue;
        private bool isFalse;
    }
}
