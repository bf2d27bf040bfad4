/*
 * Holds the recurrence interval in days for a daily calendar trigger. Only that day count is
 * serialized.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EventsEditor.EventKernel
{
    [DataContract( Name="EventDailyCalendar")]
    public class EventDailyCalendar : IEventCalDailyTrigger
    {
        [DataMember(Name="RecurEvery")]
        int _recurEvery_Days;

        /// <summary>
        /// This field is not a data member, so the serializer never writes it.
        /// </summary>
        List<int> _sinceStartOfDay;

        public int RecurEvery_Days
        {
            get
            {
                return _recurEvery_Days;
            }
            set
            {
                _recurEvery_Days = value;
            }
        }

        public EventDailyCalendar()
        {
            _sinceStartOfDay = new List<int>();
        }
    }
}
