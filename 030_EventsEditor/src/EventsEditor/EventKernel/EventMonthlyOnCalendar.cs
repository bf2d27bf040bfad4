/*
 * Holds two strings for a monthly "on" trigger, serialized as On and WeekDays. Their properties
 * pass values through unchecked.
 */
using System.Runtime.Serialization;

namespace EventsEditor.EventKernel
{
    [DataContract(Name="EventMonthlyOnCalendar")]
    public class EventMonthlyOnCalendar : IEventCalMonthlyOnTrigger
    {
        [DataMember(Name = "On")]
        string _selectedOn;

        [DataMember(Name = "WeekDays")]
        string _selectedWeekDays;

        public string SelectedOn
        {
            get
            {
                return _selectedOn;
            }
            set
            {
                _selectedOn = value;
            }
        }

        public string SelectedWeekDays
        {
            get
            {
                return _selectedWeekDays;
            }
            set
            {
                _selectedWeekDays = value;
            }
        }
    }
}
