/*
 * Restores every alarm setting of one row at once, for undo and redo. Restore finds the row's
 * wrapper by index in the virtualizing collection passed as the first list element. It copies all
 * the wrapper's current values into a new memento, then writes the stored values back while
 * InUndoRedo is true. It returns that copy, so restoring the copy later reverses this step.
 */
using System.Collections;



using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;



using WPFHelpers.DataVirtualization;



namespace AlarmSettingsMementos
{
    class AlarmSettingsMemento : AlarmsMemento
    {
        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            // pstrings[0] must be a VirtualizingCollection<AlarmItemWrapper>, or the cast throws;
            // index picks the row the memento was made for.
            var wrappers = ((VirtualizingCollection<AlarmItemWrapper>)pstrings[0])[index].Data;


            wrappers.InUndoRedo = true;
            // The copy is built before any write so it holds the values about to be replaced;
            // built after, it would repeat the stored values and undoing it would change nothing.
            var memento = new AlarmSettingsMemento(index, wrappers.Tag, wrappers.Hi, wrappers.HiHi, wrappers.Lo, wrappers.LoLo, wrappers.Deviation,
                    wrappers.Freeze, wrappers.WatchDog, wrappers.True, wrappers.False, wrappers.NeverDeleteHistory, wrappers.Days, wrappers.Item.TagDescription);

            // A null stored tag only blanks Tag and leaves the other settings unchanged, yet the
            // returned copy still carries all of them.
            if (tag != null)
            {
                wrappers.Tag = (string)tag;
                wrappers.Hi = hi;
                wrappers.HiHi = hiHi;
                wrappers.Lo = lo;
                wrappers.LoLo = loLo;
                wrappers.Deviation = deviation;
                wrappers.Freeze = freeze;
                wrappers.WatchDog = watchDog;
                wrappers.True = isTrue;
                wrappers.False = isFalse;
                wrappers.NeverDeleteHistory = neverDeleteHistory;
                wrappers.Days = days;
                wrappers.Item.TagDescription = (string)tagDescription;
            }
            else
            {
                wrappers.Tag = "";
            }



            wrappers.InUndoRedo = false;



            return memento;
        }
        #region Declarations
        public AlarmSettingsMemento(int i, string tag, bool hi, bool hiHi, bool lo, bool loLo,
            bool deviation, bool freeze, bool watchdog, bool _true, bool _false, bool neverDelHistory,
            int days, string tagDescr)
        {
            index = i;
            this.tag = tag;
            this.hi = hi;
            this.hiHi = hiHi;
            this.lo = lo;
            this.loLo = loLo;
            this.deviation = deviation;
            this.freeze = freeze;
            watchDog = watchdog;
            isTrue = _true;
            isFalse = _false;
            neverDeleteHistory = neverDelHistory;
            this.days = days;
            tagDescription = tagDescr;
        }


        /// <summary>
        /// Held as object and cast to string on restore, like tagDescription below.
        /// </summary>
        private object tag = "";

        private bool hi;

        private bool hiHi;

        private bool lo;

        private bool loLo;

        private bool deviation;

        private bool freeze;

        private bool watchDog;

        private bool isTrue;

        private bool isFalse;

        private bool neverDeleteHistory;

        private int index;

        private int days;

        private object tagDescription;
        #endregion
    }
}
