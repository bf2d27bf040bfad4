/*
 * Stores the daily recurrence interval of one event row. Restore writes it back and returns a new
 * memento holding the value it replaced, so restoring that memento reverses the change.
 */
using System.Collections;
using System.Windows.Controls;

using WPFHelpers.DataVirtualization;

using Memento;

using EventsEditor.Controls;
using EventsEditor.Mementos;

namespace App.Mementos.DailyRecurrence
{
    class DailyRecurrenceMemento : EventsMemento
    {
        private int eventsList; private int eventsIndex; private int daysVal;

        public DailyRecurrenceMemento(int eventsList, int eventsIndex, int daysVal)
        {
            this.eventsList = eventsList;
            this.eventsIndex = eventsIndex;
            this.daysVal = daysVal;
        }

        public override IMemento<ArrayList> Restore(ArrayList current)
        {
            EventsWrapper eventsWrapper = (((VirtualizingCollection<EventsWrapper>)(current[eventsList] as ListBox).ItemsSource)[eventsIndex]).Data;
            // The old value is read before the write below, which is what lets the returned
            // memento undo this one. The cast requires the row's wrapper to be an
            // EventCalendarWrapper whose TypeWrapper is CalendarDaily.
            DailyRecurrenceMemento eventDailyDaysMemento = new DailyRecurrenceMemento(eventsList, eventsIndex, ((CalendarDaily)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).recurEvery_Days);
            ((CalendarDaily)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).recurEvery_Days = daysVal;

            return eventDailyDaysMemento;
        }
    }
}
