/*
 * Stores the selected days of a monthly-days trigger as a single string, serialized as
 * SelectedDays. The property reads and writes it without any checks.
 */
using System.Runtime.Serialization;

namespace EventsEditor.EventKernel
{
    [DataContract(Name="EventMonthlyDaysCalendar")]
    public class EventMonthlyDaysCalendar : IEventCalMonthlyDaysTrigger
    {
        [DataMember(Name = "SelectedDays")]
        string _selectedDays;

        public string SelectedDays
        {
            get
            {
                return _selectedDays;
            }
            set
            {
                _selectedDays = value;
            }
        }

    }
}
