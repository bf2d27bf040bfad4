/*
 * Serializes the selected months of a monthly trigger as a string, together with an untyped
 * MonthType object. SelectedMonths is reachable only through the interface.
 */
using System.Runtime.Serialization;

namespace EventsEditor.EventKernel
{
    [DataContract(Name="EventMonthlyCalendar")]
    public class EventMonthlyCalendar : IEventCalMonthlyTrigger
    {
        [DataMember(Name = "SelectedMonths")]
        public string _selectedMonths;

        [DataMember(Name = "MonthType")]
        public object evMthWrapper;

        string IEventCalMonthlyTrigger.SelectedMonths
        {
            get
            {
                return _selectedMonths;
            }
            set
            {
                _selectedMonths = value;
            }
        }
    }
}
