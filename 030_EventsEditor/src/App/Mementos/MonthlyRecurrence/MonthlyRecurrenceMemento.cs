/*
 * Snapshots the whole recurrence setup of one calendar event row. This covers the rdTpMonthlyDl,
 * rdTpMonthlyWl and rdTpMonthlyMl values on the EventCalendarWrapper and the settings of whichever
 * daily, weekly or monthly TypeWrapper is present. For a monthly TypeWrapper it also covers its
 * nested MthlyTypeWrapper. Restore first builds a snapshot of the current values, then writes the
 * stored ones, calling the type-change methods when the stored selector values are all zero. It
 * restores only the settings that match the wrapper types found at that point.
 */
using System.Collections;
using System.Windows.Controls;

using WPFHelpers.DataVirtualization;

using Memento;

using EventsEditor.Controls;
using EventsEditor.Mementos;

namespace App.Mementos.MonthlyRecurrence
{
    class MonthlyRecurrenceMemento : EventsMemento
    {
        /// <summary>
        /// These locate the event row: the index of the ListBox in the ArrayList and the index of
        /// the item in its virtualized source.
        /// </summary>
        private int eventsList; private int eventsIndex;
        /// <summary>
        /// Fields for every recurrence kind are kept together. Only the ones matching the
        /// TypeWrapper captured by Restore carry read values; the rest hold 0 or an empty string.
        /// </summary>
        private int rdTpMonthlyDl; private int rdTpMonthlyWl; private int rdTpMonthlyMl; private int recurEvery_Days;
        private int recurEvery_Weeks; private string SelectedDaysWk; private int rdTpMonthlyDays; private int rdTpMonthlyOn;
        /// <summary>
        /// The string fields keep settings in the form read from the wrapper properties. They are
        /// written back through the matching Parse methods rather than by direct assignment.
        /// </summary>
        private string SelectedMonths; private string SelectedDays; private string Occurence_Days; private string Occurence_On;

        public MonthlyRecurrenceMemento(int eventsList, int eventsIndex,
            int rdTpMonthlyDl, int rdTpMonthlyWl, int rdTpMonthlyMl, int recurEvery_Days,
            int recurEvery_Weeks, string SelectedDaysWk, int rdTpMonthlyDays, int rdTpMonthlyOn,
            string SelectedMonths, string SelectedDays, string Occurence_Days, string Occurence_On)
        {
            this.eventsList = eventsList;
            this.eventsIndex = eventsIndex;
            this.rdTpMonthlyDl = rdTpMonthlyDl; this.rdTpMonthlyWl = rdTpMonthlyWl; this.rdTpMonthlyMl = rdTpMonthlyMl; this.recurEvery_Days = recurEvery_Days;
            this.recurEvery_Weeks = recurEvery_Weeks; this.SelectedDaysWk = SelectedDaysWk; this.rdTpMonthlyDays = rdTpMonthlyDays; this.rdTpMonthlyOn = rdTpMonthlyOn;
            this.SelectedMonths = SelectedMonths; this.SelectedDays = SelectedDays; this.Occurence_Days = Occurence_Days; this.Occurence_On = Occurence_On;
        }

        public override IMemento<ArrayList> Restore(ArrayList current)
        {
            EventsWrapper eventsWrapper = (((VirtualizingCollection<EventsWrapper>)(current[eventsList] as ListBox).ItemsSource)[eventsIndex]).Data;
            // The snapshot is taken before any write. Each type-specific value is read only when
            // the TypeWrapper, and for the last three also the MthlyTypeWrapper, has the matching
            // type. For example, with a CalendarWeekly wrapper, recurEvery_Days, rdTpMonthlyDays
            // and rdTpMonthlyOn become 0, while SelectedMonths, SelectedDays, Occurence_Days and
            // Occurence_On become empty strings.
            MonthlyRecurrenceMemento eventMonthlyMemento = new MonthlyRecurrenceMemento(eventsList, eventsIndex, ((EventCalendarWrapper)eventsWrapper.Wrapper).rdTpMonthlyDl,
                ((EventCalendarWrapper)eventsWrapper.Wrapper).rdTpMonthlyWl, ((EventCalendarWrapper)eventsWrapper.Wrapper).rdTpMonthlyMl,
                (((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper is CalendarDaily ? ((CalendarDaily)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).recurEvery_Days : 0),
                (((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper is CalendarWeekly ? ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).recurEvery_Weeks : 0),
                (((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper is CalendarWeekly ? ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).SelectedDays : ""),
                (((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper is CalendarMonthly ? ((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).rdTpMonthlyDays : 0),
                (((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper is CalendarMonthly ? ((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).rdTpMonthlyOn : 0),
                (((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper is CalendarMonthly ? ((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).SelectedMonths : ""),
                (((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper is CalendarMonthly && ((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is CalendarMonthlyDays ? ((CalendarMonthlyDays)((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).SelectedDays : ""),
                (((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper is CalendarMonthly && ((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is CalendarMonthlyOn ? ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).Occurence_Days : ""),
                (((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper is CalendarMonthly && ((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is CalendarMonthlyOn ? ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).Occurence_On : ""));

            ((EventCalendarWrapper)eventsWrapper.Wrapper).rdTpMonthlyDl = rdTpMonthlyDl;
            ((EventCalendarWrapper)eventsWrapper.Wrapper).rdTpMonthlyWl = rdTpMonthlyWl;
            ((EventCalendarWrapper)eventsWrapper.Wrapper).rdTpMonthlyMl = rdTpMonthlyMl;

            // When all three stored values are zero, CalendarTypeChecked(0) is called. It runs
            // before the type checks below, so they test whatever TypeWrapper is present after
            // that call.
            if (rdTpMonthlyDl == 0 && rdTpMonthlyWl == 0 && rdTpMonthlyMl == 0) { ((EventCalendarWrapper)eventsWrapper.Wrapper).CalendarTypeChecked(0); }
            // At most one branch runs, chosen by the current TypeWrapper type. Stored values for
            // the other kinds are ignored, and a TypeWrapper of none of these three types gets no
            // setting restored.
            if (((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper is CalendarDaily)
            {
                ((CalendarDaily)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).recurEvery_Days = recurEvery_Days;
            }
            else if (((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper is CalendarWeekly)
            {
                ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).recurEvery_Weeks = recurEvery_Weeks;
                ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).ParseStrSelectedDays(SelectedDaysWk);
            }
            else if (((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper is CalendarMonthly)
            {
                ((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).rdTpMonthlyDays = rdTpMonthlyDays;
                ((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).rdTpMonthlyOn = rdTpMonthlyOn;
                ((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).ParseSelectedMonthsStr(SelectedMonths);

                // The same pattern applies one level down. When both stored values are zero,
                // CalendarMthlyChanged(0) runs before the MthlyTypeWrapper check that picks which
                // string settings to parse back. A stored string is parsed only if the nested
                // wrapper now has the matching type.
                if (rdTpMonthlyDays == 0 && rdTpMonthlyOn == 0) { ((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).CalendarMthlyChanged(0); }
                if (((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is CalendarMonthlyDays)
                {
                    ((CalendarMonthlyDays)((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).ParseStrSelectedDays(SelectedDays);
                }
                else if (((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is CalendarMonthlyOn)
                {
                    ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).ParseOccurrenceDaysStr(Occurence_Days);
                    ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).ParseOccurrenceOnStr(Occurence_On);
                }
            }

            // Restoring this snapshot later puts back the values this call just replaced and
            // yields a fresh snapshot in turn.
            return eventMonthlyMemento;
        }
    }
}
