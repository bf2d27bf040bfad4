using System;
using System.Runtime.Serialization;
using ConfigSuite.Internationalization;

namespace EventsEditor.EventKernel
{
    /// <summary>
    /// Event fired at a date and time (CalendarTrigger), repeated as evWrapper says: an
    /// EventDailyCalendar, EventWeeklyCalendar or EventMonthlyCalendar, or null for once only.
    /// </summary>
    [DataContract(Namespace = "EventsEditor.EventKernel", Name = "EventCalendar")]
    public class EventCalendar : AbstractEvent, IEventCalendarTrigger
    {
        [DataMember(Name = "CalendarTrigger")]
        DateTime _calendarTrigger;

        [DataMember(Name = "Recurrence")]
        public object evWrapper;

        public override EnumEventType Type
        {
            get { return EnumEventType.Calendar; }
        }

        public override string StringType
        {
            get { return StringTable.ListEvent_ComboCalendar; }
        }

        public DateTime CalendarTrigger
        {
            get { return _calendarTrigger; }
            set { _calendarTrigger = value; }
        }

        public override Kernel.Messages.EditorReference GetEditorReference()
        {
            return new Kernel.Messages.EventsEditorReference(this.Id, this.Type.ToString());
        }
    }
}
