/*
 * Swaps the monthly recurrence settings of one calendar event between the editor controls and a
 * stored snapshot. Restore finds the event through a ListBox in the passed list. It then records
 * the control's current radio values and day strings into a new instance and writes the stored
 * values back. It returns that new instance, so calling Restore on it puts the previous values
 * back.
 */
using System.Collections;
using WPFHelpers.DataVirtualization;
using System.Windows.Controls;
using Memento;
using EventsEditor.Controls;

namespace App.Mementos.MonthlyType
{
    class CalendarMonthly : EventsEditor.Mementos.EventsMemento
    {
        /// <summary>
        /// EventsIndex picks the ListBox inside the list given to Restore, and CalendarIndex picks
        /// the item in that ListBox's virtualized ItemsSource.
        /// </summary>
        private int EventsIndex;
        private int CalendarIndex;

        /// <summary>
        /// These are copied straight to rdTpMonthlyDays and rdTpMonthlyOn; when both are 0, Restore
        /// also calls CalendarMthlyChanged(0).
        /// </summary>
        private int RadMonthlyDay;
        private int RadMonthlyOn;
        /// <summary>
        /// Declared as object but only ever assigned strings by the constructor, which is why
        /// Restore can cast it back with (string).
        /// </summary>
        private object MonthlyDays;

        /// <summary>
        /// These come from a CalendarMonthlyOn sub-control and are "" when the snapshot was taken
        /// while CalendarMonthlyDays was shown; MonthlyDays is "" in the opposite case.
        /// </summary>
        private object MonthlyOccurence_Days;
        private object MonthlyOccurence_On;

        public CalendarMonthly(int EventsIndex, int CalendarIndex, int RadMonthlyDay, int RadMonthlyOn, string MonthlyDays, string MonthlyOccurence_Days, string MonthlyOccurence_On)
            : base()
        {
            this.EventsIndex = EventsIndex;
            this.CalendarIndex = CalendarIndex;

            this.RadMonthlyDay = RadMonthlyDay;
            this.RadMonthlyOn = RadMonthlyOn;
            this.MonthlyDays = MonthlyDays;
            this.MonthlyOccurence_Days = MonthlyOccurence_Days;
            this.MonthlyOccurence_On = MonthlyOccurence_On;
        }

        public override IMemento<ArrayList> Restore(ArrayList list)
        {
            // Every cast assumes the list entry is a ListBox backed by
            // VirtualizingCollection<EventsWrapper> and that Wrapper and TypeWrapper are the
            // calendar and monthly control types; any other type throws InvalidCastException. The
            // snapshot below must be built before the writes that follow, or it would hold the new
            // values and no longer reverse this call.
            EventsWrapper currentEvent = ((VirtualizingCollection<EventsWrapper>)((ListBox)list[EventsIndex]).ItemsSource)[CalendarIndex].Data;

            //Vorher
            CalendarMonthly returnEvent = new CalendarMonthly(EventsIndex, CalendarIndex
                , ((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).rdTpMonthlyDays
                , ((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).rdTpMonthlyOn
                , (((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).MthlyTypeWrapper is EventsEditor.Controls.CalendarMonthlyDays) ? ((EventsEditor.Controls.CalendarMonthlyDays)(((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).MthlyTypeWrapper)).SelectedDays : ""
                , (((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).MthlyTypeWrapper is EventsEditor.Controls.CalendarMonthlyOn) ? ((EventsEditor.Controls.CalendarMonthlyOn)(((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).MthlyTypeWrapper)).Occurence_Days : ""
                , (((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).MthlyTypeWrapper is EventsEditor.Controls.CalendarMonthlyOn) ? ((EventsEditor.Controls.CalendarMonthlyOn)(((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).MthlyTypeWrapper)).Occurence_On : "");

            //Nachher (zustand)
            ((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).rdTpMonthlyDays = RadMonthlyDay;
            ((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).rdTpMonthlyOn = RadMonthlyOn;

            // CalendarMthlyChanged(0) runs before the type test below, so that test sees
            // MthlyTypeWrapper as it is after this call.
            if (RadMonthlyDay == 0 && RadMonthlyOn == 0)
            {
                ((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).CalendarMthlyChanged(0);
            }

            // The strings go into whichever sub-control is current, not the one present at capture
            // time; if it is neither type, only the radio values are applied. For example, a
            // snapshot taken under CalendarMonthlyOn and restored while CalendarMonthlyDays is
            // shown passes "" to ParseStrSelectedDays.
            if (((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).MthlyTypeWrapper is EventsEditor.Controls.CalendarMonthlyDays)
            {
                ((EventsEditor.Controls.CalendarMonthlyDays)(((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).MthlyTypeWrapper)).ParseStrSelectedDays((string)MonthlyDays);
            }
            else if (((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).MthlyTypeWrapper is EventsEditor.Controls.CalendarMonthlyOn)
            {
                ((EventsEditor.Controls.CalendarMonthlyOn)(((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).MthlyTypeWrapper)).ParseOccurrenceDaysStr((string)MonthlyOccurence_Days);
                ((EventsEditor.Controls.CalendarMonthlyOn)(((EventsEditor.Controls.CalendarMonthly)((EventCalendarWrapper)currentEvent.Wrapper).TypeWrapper).MthlyTypeWrapper)).ParseOccurrenceOnStr((string)MonthlyOccurence_On);
            }

            // The returned object holds the values that were in the controls before this call.
            return returnEvent;
        }
    }
}
