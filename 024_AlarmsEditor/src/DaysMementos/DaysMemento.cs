/*
 * Undoes or redoes a change to one row's Days value. Restore swaps the stored count with the row's
 * current one and returns the old count as a new memento, so repeated restores toggle between the
 * two.
 */
using System.Collections;



using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;



using WPFHelpers.DataVirtualization;



namespace DaysMementos
{
    class DaysMemento : AlarmsMemento
    {
        #region Declarations
        public DaysMemento(int i, int days)
        {
            index = i;
            this.days = days;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            var wrappers = ((VirtualizingCollection<AlarmItemWrapper>)pstrings[0])[index].Data;


            wrappers.InUndoRedo = true;
            // For example, with 30 stored and 7 on the row, the row gets 30 and the returned
            // memento holds 7; restoring that memento puts 7 back.
            var memento = new DaysMemento(index, wrappers.Days);
            wrappers.Days = days;

            wrappers.InUndoRedo = false;



            return memento;
        }


        private int index;

        private int days;
        #endregion
    }
}
