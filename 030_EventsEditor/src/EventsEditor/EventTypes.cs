using System;
using Kernel.Logic;

namespace EventsEditor
{
    /// <summary>
    /// The kind of an event (AbstractEvent.Type), and the kinds the run-time engines report.
    /// </summary>
    public enum EnumEventType
    {
        None,
        Trigger,
        Condition,
        Calendar,
        Interval,
        TagTriggerActivated,
        tCondition,
        tCalendar,
        tInterval,
        Loop
    }

    /// <summary>
    /// The action of an event: ActionTypeIndex 0 runs its expression, 1 its service.
    /// </summary>
    public enum EventActionTypes
    {
        Expression,
        Service
    }

    /// <summary>
    /// Holds the event of one row of the view and replaces it by a new one of another kind when
    /// EventType (the kind's display name, EventFactory.EventTypes) changes.
    /// </summary>
    public interface IItemAllocator
    {
        string EventType { get; set; }

        object Selected { get; }
    }

    /// <summary>
    /// An event fired by a tag: TagTrigger names the tag, TagTriggerExpression is its compiled form.
    /// </summary>
    public interface IEventTagTrigger : IEvent
    {
        string TagTrigger { get; set; }

        ILogicalExpr TagTriggerExpression { get; set; }
    }

    /// <summary>
    /// An event fired while a condition holds: ConditionTrigger is its text, ConditionTriggerExpression
    /// its compiled form.
    /// </summary>
    public interface IEventConditionTrigger : IEvent
    {
        string ConditionTrigger { get; set; }

        ILogicalExpr ConditionTriggerExpression { get; set; }
    }

    /// <summary>
    /// An event fired every IntervalTrigger.
    /// </summary>
    public interface IEventIntervalTrigger : IEvent
    {
        TimeSpan IntervalTrigger { get; set; }
    }

    /// <summary>
    /// An event fired at CalendarTrigger, repeated as its recurrence (EventCalendar.evWrapper) says.
    /// </summary>
    public interface IEventCalendarTrigger : IEvent
    {
        DateTime CalendarTrigger { get; set; }
    }

    /// <summary>
    /// Daily recurrence of a calendar event: every RecurEvery_Days days.
    /// </summary>
    public interface IEventCalDailyTrigger
    {
        int RecurEvery_Days { get; set; }
    }

    /// <summary>
    /// Weekly recurrence of a calendar event: every RecurEvery_Weeks weeks on SelectedDays.
    /// </summary>
    public interface IEventCalWeeklyTrigger
    {
        int RecurEvery_Weeks { get; set; }

        string SelectedDays { get; set; }
    }

    /// <summary>
    /// Monthly recurrence on SelectedDays of the month.
    /// </summary>
    public interface IEventCalMonthlyDaysTrigger
    {
        string SelectedDays { get; set; }
    }

    /// <summary>
    /// Monthly recurrence on the SelectedOn occurrences (first, second, ... last) of SelectedWeekDays.
    /// </summary>
    public interface IEventCalMonthlyOnTrigger
    {
        string SelectedOn { get; set; }

        string SelectedWeekDays { get; set; }
    }
}

namespace EventsEditor.EventKernel
{
    /// <summary>
    /// Monthly recurrence of a calendar event: in SelectedMonths.
    /// </summary>
    public interface IEventCalMonthlyTrigger
    {
        string SelectedMonths { get; set; }
    }
}
