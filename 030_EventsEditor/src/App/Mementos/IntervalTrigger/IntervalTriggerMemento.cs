/*
 * Holds the interval time trigger of one event row. Restore exchanges it with the row's current
 * value and returns the displaced value as a new memento, so the pair can be applied back and
 * forth.
 */
using System;
using System.Collections;
using System.Windows.Controls;

using WPFHelpers.DataVirtualization;

using Memento;

using EventsEditor.Controls;
using EventsEditor.Mementos;

namespace App.Mementos.IntervalTrigger
{
    class IntervalTriggerMemento : EventsMemento
    {
        private int eventsList; private int eventsIndex; private TimeSpan timeVal;

        public IntervalTriggerMemento(int eventsList, int eventsIndex, TimeSpan timeVal)
        {
            this.eventsList = eventsList;
            this.eventsIndex = eventsIndex;
            this.timeVal = timeVal;
        }

        public override IMemento<ArrayList> Restore(ArrayList current)
        {
            // current[eventsList] must be a ListBox whose ItemsSource is a
            // VirtualizingCollection<EventsWrapper>, and the item's wrapper must be an
            // EventIntervalWrapper, or this line or the next cast fails.
            EventsWrapper eventsWrapper = (((VirtualizingCollection<EventsWrapper>)(current[eventsList] as ListBox).ItemsSource)[eventsIndex]).Data;
            IntervalTriggerMemento eventIntervalTimeMemento = new IntervalTriggerMemento(eventsList, eventsIndex, ((EventIntervalWrapper)eventsWrapper.Wrapper).IntervalTimeTrigger);
            ((EventIntervalWrapper)eventsWrapper.Wrapper).IntervalTimeTrigger = timeVal;

            return eventIntervalTimeMemento;
        }
    }
}
