/*
 * Adapts a calendar-triggered event to the shared engine base. Construction and stopping defer
 * entirely to the base class, and the execution reason names the calendar trigger.
 */
namespace CalendarEngines
{
    using ConfigSuite.Internationalization;
    using EventsEditor;
    using EventsEditor.EventKernel;
    using EventsEngine;

    internal class CalendarEventEngine : AbstractEventEngine
    {
        public CalendarEventEngine(EventCalendar e, EventsDocument o, int s) : base(e, o, s)
        {
        }

        private void ExecuteCallback(object e)
        {
            base.Execute();
        }

        public EnumEventType EngineEventType()
        {
            return EnumEventType.tCalendar;
        }

        public override void StopEngine()
        {
            base.StopEngine();
        }

        public override string ReasonExecuted
        {
            get
            {
                // Casts Ev to EventCalendar, so this engine must be built with one; the reason is
                // the localized calendar prefix followed by the trigger's ToString text.
                return StringTable.Trigger_Reason_Calendar + ((EventCalendar) this.Ev).CalendarTrigger.ToString();
            }
        }
    }
}
