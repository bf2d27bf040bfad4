/*
 * Holds the seven weekDay values of one weekly-recurring event row and exchanges them with the
 * row's current values on Restore. The row is found by a list index and an item index inside the
 * current ArrayList. Its wrapper must be an EventCalendarWrapper with a CalendarWeekly
 * TypeWrapper, or the casts throw InvalidCastException.
 */
using System.Collections;
using System.Windows.Controls;

using WPFHelpers.DataVirtualization;

using Memento;

using EventsEditor.Controls;
using EventsEditor.Mementos;

namespace App.Mementos.WeeklyDays
{
    class WeeklyDaysMemento : EventsMemento
    {
        private int eventsList; private int eventsIndex;
        /// <summary>
        /// There is one int per weekDay property of CalendarWeekly. They are stored as given, with
        /// no range check in this class.
        /// </summary>
        private int weekDay1; private int weekDay2; private int weekDay3; private int weekDay4; private int weekDay5; private int weekDay6; private int weekDay7;

        public WeeklyDaysMemento(int eventsList, int eventsIndex, int weekDay1, int weekDay2, int weekDay3, int weekDay4, int weekDay5, int weekDay6, int weekDay7)
        {
            this.eventsList = eventsList;
            this.eventsIndex = eventsIndex;
            this.weekDay1 = weekDay1; this.weekDay2 = weekDay2; this.weekDay3 = weekDay3;
            this.weekDay4 = weekDay4; this.weekDay5 = weekDay5; this.weekDay6 = weekDay6; this.weekDay7 = weekDay7; 
        }

        public override IMemento<ArrayList> Restore(ArrayList current)
        {
            // The lookup depends on current[eventsList] being a ListBox backed by a
            // VirtualizingCollection<EventsWrapper>. If the element is not a ListBox, the as-cast
            // yields null and the ItemsSource access throws.
            EventsWrapper eventsWrapper = (((VirtualizingCollection<EventsWrapper>)(current[eventsList] as ListBox).ItemsSource)[eventsIndex]).Data;
            // All seven current values are copied into the returned memento before any of them is
            // overwritten. Assigning first would make the snapshot capture the restored days
            // instead of the previous ones.
            WeeklyDaysMemento weeklyWeekDaysMemento = new WeeklyDaysMemento(eventsList, eventsIndex,
                ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).weekDay1, ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).weekDay2, ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).weekDay3,
                ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).weekDay4, ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).weekDay5, ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).weekDay6, ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).weekDay7);

            ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).weekDay1 = weekDay1;
            ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).weekDay2 = weekDay2;
            ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).weekDay3 = weekDay3;
            ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).weekDay4 = weekDay4;
            ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).weekDay5 = weekDay5;
            ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).weekDay6 = weekDay6;
            ((CalendarWeekly)((EventCalendarWrapper)eventsWrapper.Wrapper).TypeWrapper).weekDay7 = weekDay7;

            // Restoring this memento puts the previous seven days back and returns one holding the
            // days just written, so repeated restores alternate between the two sets.
            return weeklyWeekDaysMemento;
        }
    }
}
