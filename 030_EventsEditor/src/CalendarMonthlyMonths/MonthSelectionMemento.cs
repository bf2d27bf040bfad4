/*
 * Swaps the twelve per-month values of a calendar event's monthly settings with a stored set.
 * Restore looks up the event through the ListBox in the passed list. It copies cbJan through cbDec
 * of the current CalendarMonthly control into a new memento, then writes its own twelve fields
 * into those properties. It returns the new memento, so restoring that result brings the earlier
 * month values back. Within this code only the month values are read or written.
 */
using Memento;
using System.Collections;
using System.Windows.Controls;
using WPFHelpers.DataVirtualization;
using System.Windows;
using EventsEditor.Controls;

namespace CalendarMonthlyMonths
{
    class MonthSelectionMemento : EventsEditor.Mementos.EventsMemento
    {
        /// <summary>
        /// EventsIndex picks the ListBox in Restore's list, and CalendarIndex picks the item in
        /// that ListBox's VirtualizingCollection.
        /// </summary>
        private int EventsIndex;
        private int CalendarIndex;

        /// <summary>
        /// One int per month, copied one to one to cbJan..cbDec with no range check, so whatever
        /// the control held at capture time comes back unchanged.
        /// </summary>
        private int Jan;
        private int Feb;
        private int Mar;
        private int Apr;
        private int May;
        private int Jun;
        private int Jul;
        private int Aug;
        private int Sep;
        private int Oct;
        private int Nov;
        private int Dec;

        /// <summary>
        /// Parameters run from January to December and are stored in the same order; swapping two
        /// arguments at a call site would silently move one month's value to another.
        /// </summary>
        public MonthSelectionMemento(int EventsIndex, int CalendarIndex,
            int Jan, int Feb, int Mar, int Apr, int May, int Jun, int Jul, int Aug, int Sep, int Oct, int Nov, int Dec)
            : base()
        {
            this.EventsIndex = EventsIndex;
            this.CalendarIndex = CalendarIndex;

            this.Jan = Jan;
            this.Feb = Feb;
            this.Mar = Mar;
            this.Apr = Apr;
            this.May = May;
            this.Jun = Jun;
            this.Jul = Jul;
            this.Aug = Aug;
            this.Sep = Sep;
            this.Oct = Oct;
            this.Nov = Nov;
            this.Dec = Dec;
        }

        public override IMemento<ArrayList> Restore(ArrayList list)
        {
            // The casts throw InvalidCastException if the list entry, ItemsSource, Wrapper or
            // TypeWrapper has another type. CalendarMonthly here is the control type brought in by
            // the EventsEditor.Controls import, the one that carries cbJan..cbDec.
            EventsWrapper currentEvent = ((VirtualizingCollection<EventsWrapper>)((ListBox)list[EventsIndex]).ItemsSource)[CalendarIndex].Data;

            // This snapshot must read cbJan..cbDec before the assignments below, or it would
            // capture the values being restored. For example, if cbMar is 1 and this.Mar is 0,
            // afterwards the control holds 0 and the returned memento holds 1.
            MonthSelectionMemento returnEvent = new MonthSelectionMemento(EventsIndex,
                CalendarIndex,
                ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbJan,
                ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbFeb,
                ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbMar,
                ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbApr,
                ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbMay,
                ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbJun,
                ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbJul,
                ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbAug,
                ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbSep,
                ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbOct,
                ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbNov,
                ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbDec
                );

            //Dem Event wird der Zustand hinzugefügt
            ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbJan = this.Jan;
            ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbFeb = this.Feb;
            ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbMar = this.Mar;
            ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbApr = this.Apr;
            ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbMay = this.May;
            ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbJun = this.Jun;
            ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbJul = this.Jul;
            ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbAug = this.Aug;
            ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbSep = this.Sep;
            ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbOct = this.Oct;
            ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbNov = this.Nov;
            ((CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).cbDec = this.Dec;

            // Passing this memento to Restore writes the pre-call month values back and yields a
            // memento with the values set here.
            return returnEvent;
        }
    }
}
