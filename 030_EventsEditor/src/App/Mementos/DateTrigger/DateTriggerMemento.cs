/*
 * Holds the calendar date-time trigger of one event row. The row is located by an index into the
 * current ArrayList, which must hold a ListBox, and an item index into that ListBox's virtualized
 * items. Restore writes the value back and returns a memento of the value it replaced.
 */
using System;
using System.Collections;
using System.Windows.Controls;

using WPFHelpers.DataVirtualization;

using Memento;

using EventsEditor.Controls;
using EventsEditor.Mementos;

namespace App.Mementos.DateTrigger
{
    class DateTriggerMemento : EventsMemento
    {
        private int eventsList; private int eventsIndex; private DateTime dateTime;

        public DateTriggerMemento(int eventsList, int eventsIndex, DateTime dateTime)
        {
            this.eventsList = eventsList;
            this.eventsIndex = eventsIndex;
            this.dateTime = dateTime;
        }

        public override IMemento<ArrayList> Restore(ArrayList current)
        {
            EventsWrapper eventsWrapper = (((VirtualizingCollection<EventsWrapper>)(current[eventsList] as ListBox).ItemsSource)[eventsIndex]).Data;
            // The value is captured before the assignment below. The row's wrapper must be an
            // EventCalendarWrapper, or the cast throws.
            DateTriggerMemento eventCalendarDateTimeMemento = new DateTriggerMemento(eventsList, eventsIndex, ((EventCalendarWrapper)eventsWrapper.Wrapper).CalendarDateTimeTrigger);
            ((EventCalendarWrapper)eventsWrapper.Wrapper).CalendarDateTimeTrigger = dateTime;

            return eventCalendarDateTimeMemento;
        }
    }
}
