/*
 * Holds a weekly recurrence setting, made of a serialized day selection string and a recurrence
 * interval in weeks. Both properties skip the assignment when the new value equals the current
 * one.
 */
using System.Runtime.Serialization;


using ConfigSuite.Internationalization;

using Kernel.Messages;

namespace EventsEditor.EventKernel
{
    [DataContract(Name = "EventWeeklyCalendar")]
    public class EventWeeklyCalendar : IEventCalWeeklyTrigger
    {
        [DataMember(Name = "SelectedDays")]
        private string _selectedDays = null;
        [DataMember(Name = "RecurEvery_Weeks")]
        private int _recurEvery_Weeks = 0;

        /// <summary>
        /// Initializes a new instance of the EventWeeklyCalendar class
        /// </summary>
        public EventWeeklyCalendar()
        {
        }

        public int RecurEvery_Weeks
        {
            get { return _recurEvery_Weeks; }
            set
            {
                if (value == _recurEvery_Weeks) return;

                _recurEvery_Weeks = value;
            }
        }

        public string SelectedDays
        {
            get { return _selectedDays; }
            set
            {
                // String == compares content, so assigning an equal string is ignored. Null is
                // treated as equal only to null.
                if (value == _selectedDays) return;

                _selectedDays = value;
            }
        }

    }
}
