/*
 * Holds the weekly recurrence interval of one event row. Restore swaps it with the row's current
 * value and returns the replaced value as a new memento, so applying that memento reverses this
 * one.
 */
using System.Collections;
using System.Windows.Controls;

using WPFHelpers.DataVirtualization;

using Memento;

using EventsEditor.Controls;
using EventsEditor.Mementos;

namespace App.Mementos.WeeklyRecurrence
{
    class WeeklyRecurrenceMemento : EventsMemento
    {
        private int eventsList; private int eventsIndex; private int weeksVal;

        public WeeklyRecurrenceMemento(int eventsList, int eventsIndex, int weeksVal)
        {
            this.eventsList = eventsList;
            this.eventsIndex = eventsIndex;
            this.weeksVal = weeksVal;
        }

        public override IMemento<ArrayList> Restore(ArrayList current)
        {
            EventsWrapper eventsWrapper = (((VirtualizingCollection<EventsWrapper>)(current[eventsList] as ListBox).ItemsSource)[eventsIndex]).Data;
            // The current value is captured first. The row's wrapper must be an
            // EventCalendarWrapper with a CalendarWeekly TypeWrapper, or the cast throws.
            WeeklyRecurrenceMemento weeklyMemento = new WeeklyRecurrenceMemento(eventsList, eventsIndex, ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).recurEvery_Weeks);
            ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).recurEvery_Weeks = weeksVal;

            return weeklyMemento;
        }
    }
}
