/*
 * Exposes a calendar event's daily recurrence interval as a bindable property, reading and writing
 * it on the event's wrapper and raising changing and changed notifications around each actual
 * write.
 */
using System.ComponentModel;
using EventsEditor.EventKernel;

namespace EventsEditor.Controls;

public class CalendarDaily : WrapperAutomationModel, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    /// Must be an EventCalendar whose evWrapper implements IEventCalDailyTrigger, or each property
    /// access throws InvalidCastException.
    /// </summary>
    private IEvent evr;
    public event PropertyChangedEventHandler PropertyChanged;
    public event PropertyChangingEventHandler PropertyChanging;

    public CalendarDaily(IEvent m_Event)
    {
        evr = m_Event;
    }

    public int recurEvery_Days
    {
        get
        {
            return ((IEventCalDailyTrigger)((EventCalendar)evr).evWrapper).RecurEvery_Days;
        }
        set
        {
            var recurEvery_Days = ((IEventCalDailyTrigger)((EventCalendar)evr).evWrapper).RecurEvery_Days;
            // Equal values raise no notifications.
            if (recurEvery_Days != value)
            {
                OnPropertyChanging("CDlRecurEvery_Days");
                ((IEventCalDailyTrigger)((EventCalendar)evr).evWrapper).RecurEvery_Days = value;
                OnPropertyChanged("recurEvery_Days");
            }
        }
    }
    private void OnPropertyChanged(string propertyName)
    {
        // The local copy keeps the null check and the call on the same delegate.
        var propertyChanged = this.PropertyChanged;
        if (propertyChanged != null)
        {
            propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    private void OnPropertyChanging(string propertyName)
    {
        var propertyChanging = this.PropertyChanging;
        if (propertyChanging != null)
        {
            propertyChanging(this, new PropertyChangingEventArgs(propertyName));
        }
    }

    public string TxtRecurEveryDaysAutomationId
    {
        get
        {
            // ItemIndex 2 yields "2txtRecurEveryDays", giving each index its own id.
            var num = ItemIndex;
            return num.ToString() + "txtRecurEveryDays";
        }
    }
}
