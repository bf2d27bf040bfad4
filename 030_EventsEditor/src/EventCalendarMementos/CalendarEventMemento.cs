/*
 * Captures an event item's whole trigger setup and writes it back onto the EventsWrapper at one
 * list box row. The setup covers the event and action types, the action, tag, condition and
 * interval triggers, and the calendar settings with their daily, weekly and monthly parts. Restore
 * reads the row's current values into a fresh memento, overwrites the row with the stored values
 * and returns the fresh one, so applying the returned memento reverses the restore. Values for a
 * wrapper kind the item does not hold are captured as 0, empty strings, or a default TimeSpan and
 * DateTime. On restore, each group is written only when the matching wrapper kind is present.
 */
using System;
using System.Collections;
using System.Windows.Controls;

using EventsEditor.Mementos;
using EventsEditor.Controls;

using WPFHelpers.DataVirtualization;
using Memento;

namespace EventCalendarMementos {

    internal class CalendarEventMemento : EventsMemento
    {

        public CalendarEventMemento(int listBoxIndex, int itemIndex, string eventType, string eventActionType, string actionTrigger, string tagTrigger, string conditionTrigger, TimeSpan intervalTimeTrigger, DateTime calendarDateTimeTrigger, int dailyType, int weeklyType, int monthlyType, int recurEveryDays, int recurEveryWeeks, string weeklySelectedDays, int monthlyDays, int monthlyOn, string selectedMonths, string monthlySelectedDays, string occurrenceDays, string occurrenceOn) {
            this.eventType = "";
            this.eventActionType = "";
            this.actionTrigger = "";
            this.tagTrigger = "";
            this.conditionTrigger = "";
            this.listBoxIndex = listBoxIndex;
            this.itemIndex = itemIndex;
            this.eventType = eventType;
            this.eventActionType = eventActionType;
            this.actionTrigger = actionTrigger;
            this.tagTrigger = tagTrigger;
            this.conditionTrigger = conditionTrigger;
            this.intervalTimeTrigger = intervalTimeTrigger;
            this.calendarDateTimeTrigger = calendarDateTimeTrigger;
            this.dailyType = dailyType;
            this.weeklyType = weeklyType;
            this.monthlyType = monthlyType;
            this.recurEveryDays = recurEveryDays;
            this.recurEveryWeeks = recurEveryWeeks;
            this.weeklySelectedDays = weeklySelectedDays;
            this.monthlyDays = monthlyDays;
            this.monthlyOn = monthlyOn;
            this.selectedMonths = selectedMonths;
            this.monthlySelectedDays = monthlySelectedDays;
            this.occurrenceDays = occurrenceDays;
            this.occurrenceOn = occurrenceOn;
        }

        /// <summary>
        /// The row is found through controls[listBoxIndex] as a ListBox whose ItemsSource is a
        /// VirtualizingCollection of EventsWrapper. A different control or source gives null and a
        /// NullReferenceException, and an out-of-range index throws.
        /// </summary>
        public override IMemento<ArrayList> Restore(ArrayList controls) {
            EventsWrapper wrapper = ((controls[listBoxIndex] as ListBox).ItemsSource as VirtualizingCollection<EventsWrapper>)[itemIndex].Data;

            // These flags guard the casts in the snapshot below. Each nested test runs only after
            // its parent test has succeeded, because && short-circuits, so a wrapper that is not a
            // calendar never reaches the CalendarMonthly cast.
            bool isCalendar = wrapper.Wrapper is EventCalendarWrapper;
            bool isDaily = isCalendar && ((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper is CalendarDaily;
            bool isWeekly = isCalendar && ((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper is CalendarWeekly;
            bool isMonthly = isCalendar && ((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper is CalendarMonthly;
            // For example, a calendar wrapper with a CalendarMonthly type whose MthlyTypeWrapper
            // is CalendarMonthlyDays makes isMonthly and isMonthlyDays true. The snapshot then
            // keeps the monthly days and on values, the selected months and the monthly selected
            // days, and stores empty occurrence strings.
            bool isMonthlyDays = isMonthly  && ((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is CalendarMonthlyDays;
            bool isMonthlyOn = isMonthly && ((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is CalendarMonthlyOn;

            //New Memento using values from current EventsWrapper
            CalendarEventMemento memento = new CalendarEventMemento(
                        listBoxIndex,
                        itemIndex,
                        wrapper.EventType,
                        wrapper.EventActionType,

                        (((wrapper.ActionWrapper is EventExpressionWrapper) ? ((EventExpressionWrapper)wrapper.ActionWrapper).EventExpressionTrigger
                            : ((wrapper.ActionWrapper is EventServiceWrapper) ? ((EventServiceWrapper)wrapper.ActionWrapper).EventServiceTrigger
                                : wrapper.EventActionTxtBlck))),
                        (wrapper.Wrapper is EventTagWrapper) ? ((EventTagWrapper)wrapper.Wrapper).TagTrigger : "",
                        (wrapper.Wrapper is EventConditionWrapper) ? ((EventConditionWrapper)wrapper.Wrapper).ConditionTrigger : "",
                        (wrapper.Wrapper is EventIntervalWrapper) ? ((EventIntervalWrapper)wrapper.Wrapper).IntervalTimeTrigger : new TimeSpan(),
                        (isCalendar) ? ((EventCalendarWrapper)wrapper.Wrapper).CalendarDateTimeTrigger : new DateTime(),
                        (isCalendar) ? ((EventCalendarWrapper)wrapper.Wrapper).rdTpMonthlyDl : 0,
                        (isCalendar) ? ((EventCalendarWrapper)wrapper.Wrapper).rdTpMonthlyWl : 0,
                        (isCalendar) ? ((EventCalendarWrapper)wrapper.Wrapper).rdTpMonthlyMl : 0,

                        isDaily ? ((CalendarDaily)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).recurEvery_Days : 0,

                        isWeekly ? ((CalendarWeekly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).recurEvery_Weeks : 0,
                        isWeekly ? ((CalendarWeekly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).SelectedDays : "",

                        isMonthly ? ((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).rdTpMonthlyDays : 0,
                        isMonthly ? ((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).rdTpMonthlyOn : 0,
                        isMonthly ? ((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).SelectedMonths : "",
                        isMonthlyDays ? ((CalendarMonthlyDays)((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).SelectedDays : "",
                        isMonthlyOn ? ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).Occurence_Days :"",
                        isMonthlyOn ? ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).Occurence_On : ""
                        );

            // The event and action types are assigned before any sub-wrapper is inspected, so each
            // type test below sees the wrappers the item holds after these assignments, not the
            // ones read for the snapshot.
            wrapper.EventType = eventType;
            wrapper.EventActionType = eventActionType;
            if (wrapper.ActionWrapper is EventExpressionWrapper)
                ((EventExpressionWrapper)wrapper.ActionWrapper).EventExpressionTrigger = actionTrigger;
            else if (wrapper.ActionWrapper is EventServiceWrapper)
                ((EventServiceWrapper)wrapper.ActionWrapper).EventServiceTrigger = actionTrigger;
            else wrapper.EventActionTxtBlck = actionTrigger;

            // The tag, condition, interval and calendar groups are written independently, each
            // only if Wrapper is of that kind. Stored values for the other kinds are ignored, so
            // restoring onto a tag wrapper changes only TagTrigger among these.
            if (wrapper.Wrapper is EventTagWrapper) ((EventTagWrapper)wrapper.Wrapper).TagTrigger = tagTrigger;
            if (wrapper.Wrapper is EventConditionWrapper)
                ((EventConditionWrapper)wrapper.Wrapper).ConditionTrigger = conditionTrigger;
            if (wrapper.Wrapper is EventIntervalWrapper)
                ((EventIntervalWrapper)wrapper.Wrapper).IntervalTimeTrigger = intervalTimeTrigger;
            if (wrapper.Wrapper is EventCalendarWrapper) {
                ((EventCalendarWrapper)wrapper.Wrapper).CalendarDateTimeTrigger = calendarDateTimeTrigger;
                ((EventCalendarWrapper)wrapper.Wrapper).rdTpMonthlyDl = dailyType;
                ((EventCalendarWrapper)wrapper.Wrapper).rdTpMonthlyWl = weeklyType;
                ((EventCalendarWrapper)wrapper.Wrapper).rdTpMonthlyMl = monthlyType;
                // All three type integers are 0 when the snapshot was taken from a wrapper that
                // was not a calendar, and in that case CalendarTypeChecked(0) is called.
                // TypeWrapper is read again afterwards, so the branch taken below depends on what
                // that call leaves in place.
                if (dailyType == 0 && weeklyType == 0 && monthlyType == 0)
                    ((EventCalendarWrapper)wrapper.Wrapper).CalendarTypeChecked(0);

                // The selected day and month strings are passed to the parse methods rather than
                // assigned. They are the strings read from SelectedDays and SelectedMonths when
                // the memento was captured.
                if (((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper is CalendarDaily)
                    ((CalendarDaily)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).recurEvery_Days = recurEveryDays;
                else if (((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper is CalendarWeekly) {
                    ((CalendarWeekly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).recurEvery_Weeks = recurEveryWeeks;
                    ((CalendarWeekly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).ParseStrSelectedDays(weeklySelectedDays);
                } else if (((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper is CalendarMonthly) {
                    ((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).rdTpMonthlyDays = monthlyDays;
                    ((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).rdTpMonthlyOn = monthlyOn;
                    ((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).ParseSelectedMonthsStr(selectedMonths);
                    // Both monthly integers are 0, for example, when the memento was captured from
                    // a daily or weekly calendar, because the snapshot stores 0 for them when the
                    // type is not monthly. In that case CalendarMthlyChanged(0) runs before
                    // MthlyTypeWrapper is tested below.
                    if (monthlyDays == 0 && monthlyOn == 0)
                        ((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).CalendarMthlyChanged(0);

                    // This sub-kind test comes after the possible CalendarMthlyChanged call, so
                    // the monthly days or occurrence strings go to whichever sub-wrapper exists at
                    // that point.
                    if (((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is CalendarMonthlyDays) {
                        ((CalendarMonthlyDays)((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).ParseStrSelectedDays(monthlySelectedDays);
                    } else if (((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is CalendarMonthlyOn) {
                        ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).ParseOccurrenceDaysStr(occurrenceDays);
                        ((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)wrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).ParseOccurrenceOnStr(occurrenceOn);
                    }
                }
            }

            return memento;
        }

        /// <summary>
        /// These are the position of the ListBox in the controls list and of the item in its items
        /// source. They are used to find the row again on every Restore.
        /// </summary>
        private int listBoxIndex;
        private int itemIndex;
        private string eventType;
        private string eventActionType;
        private string actionTrigger;
        private string tagTrigger;
        private string conditionTrigger;
        private TimeSpan intervalTimeTrigger;
        private DateTime calendarDateTimeTrigger;
        /// <summary>
        /// These are taken from the calendar wrapper's rdTpMonthlyDl, rdTpMonthlyWl and
        /// rdTpMonthlyMl, in that order, and are 0 when the item held no calendar.
        /// </summary>
        private int dailyType;
        private int weeklyType;
        private int monthlyType;
        /// <summary>
        /// The recurrence counts are kept only for daily or weekly calendars and are 0 otherwise.
        /// </summary>
        private int recurEveryDays;
        private int recurEveryWeeks;
        private string weeklySelectedDays;
        /// <summary>
        /// These are taken from the monthly type's rdTpMonthlyDays and rdTpMonthlyOn. When both are
        /// 0, restore calls CalendarMthlyChanged(0).
        /// </summary>
        private int monthlyDays;
        private int monthlyOn;
        /// <summary>
        /// These strings are read from the monthly type and its sub-wrapper, and are empty when
        /// that sub-kind was absent at capture.
        /// </summary>
        private string selectedMonths;
        private string monthlySelectedDays;
        private string occurrenceDays;
        private string occurrenceOn;
    }

}
