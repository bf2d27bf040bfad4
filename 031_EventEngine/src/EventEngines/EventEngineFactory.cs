/*
 * Picks a concrete engine from the runtime type of the event object e, casts o to EventsDocument
 * and passes s through. The flag t reaches only the interval engine.
 */
namespace EventEngines
{
    using EventsEditor;
    using EventsEditor.EventKernel;
    using EventsEngine;

    internal abstract class EventEngineFactory
    {
        public static IEventEngine CreateEngine(object e, object o, int s, bool t = false)
        {
            // Checks run in order: tag trigger, interval, condition, calendar. Any other object,
            // including null, yields null, so callers must handle a missing engine.
            return e is EventTagTrigger
                ? new EventEngine.TagTriggers.TagTriggerEngine((EventTagTrigger) e, (EventsDocument) o, s) : (e is EventInterval
                ? new IntervalEngines.IntervalEventEngine((EventInterval) e, (EventsDocument) o, s, t) : (e is EventCondition
                ? new ConditionEngines.ConditionEventEngine((EventCondition) e, (EventsDocument) o, s) : (e is EventCalendar
                ? new CalendarEngines.CalendarEventEngine((EventCalendar) e, (EventsDocument) o, s) : null)));
        }
    }
}
