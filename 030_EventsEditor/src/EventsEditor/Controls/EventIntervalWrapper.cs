/*
 * Exposes an event's interval trigger as a bindable TimeSpan. Setting it writes both the TimeSpan
 * and its string form to the event, between changing and changed notifications. It also builds a
 * per-row automation id from the inherited ItemIndex.
 */
using System;
using System.ComponentModel;


namespace EventsEditor.Controls
{
  class EventIntervalWrapper : WrapperAutomationModel, INotifyPropertyChanged, INotifyPropertyChanging
  {
    private object mView;
    private object m_Event;
    public IEvent Event { get { return (IEvent)m_Event; } }
    public EventIntervalWrapper(IEvent evt, EventsView view)
    {
      m_Event = evt;
      mView = view;
    }

    public TimeSpan IntervalTimeTrigger
    {
      get
      {
        // Casting the stored event to IEventIntervalTrigger throws InvalidCastException if the
        // event lacks that interface.
        return ((IEventIntervalTrigger)m_Event).IntervalTrigger;
      }
      set
      {
        // Assigning an equal value writes nothing and raises no events.
        if (((IEventIntervalTrigger)m_Event).IntervalTrigger != value)
        {
          SetChanging("IntervalTimeTrigger");
          ((IEventIntervalTrigger)m_Event).IntervalTrigger = value;
          ((IEventIntervalTrigger)m_Event).TriggerValue = value.ToString();
          // Also notifies "EventTrgTxtBlck" so anything bound under that name refreshes.
          SetChanged("EventTrgTxtBlck");
          SetChanged("IntervalTimeTrigger");
        }
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    private void SetChanged(string name)
    {
      if (PropertyChanged != null)
      { PropertyChanged(this, new PropertyChangedEventArgs(name)); }
    }

    public event PropertyChangingEventHandler PropertyChanging;

    private void SetChanging(string name)
    {
      if (PropertyChanging != null)
        PropertyChanging(this, new PropertyChangingEventArgs(name));
    }

    public string PeriodPickerAutomationId
    {
      get
      {
        int id = ItemIndex;
        // For example, ItemIndex 3 yields "3PeriodPicker".
        return id.ToString() + "PeriodPicker";
      }
    }
  }
}
