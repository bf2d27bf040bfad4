/*
 * Wraps an event for an editor view, exposing its condition trigger as an editable string that
 * reads as "true" when unset, raising changing and changed notifications around each edit, and
 * building an automation id from the inherited item index.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace EventsEditor.Controls
{
    class EventConditionWrapper : WrapperAutomationModel, INotifyPropertyChanged, INotifyPropertyChanging
    {
        object mView;
        object m_Event;

        /// <summary>
        /// The stored event is cast on every access, so it must implement both IEvent and
        /// IEventConditionTrigger.
        /// </summary>
        public IEvent Event => (IEvent)m_Event;

        public EventConditionWrapper(IEvent evt, EventsView view)
        {
            mView = view;
            m_Event = evt;
        }

        public string ConditionTrigger
        {
            get { return ((IEventConditionTrigger)m_Event).ConditionTrigger ?? "true"; }
            set
            {
                // Null is ignored. Because the comparison goes through the getter, writing "true"
                // over an unset trigger counts as no change.
                if (value != null && ConditionTrigger != value)
                {
                    SetChanging("ConditionTrigger");

                    ((IEventConditionTrigger)m_Event).ConditionTrigger = value;
                    ((IEvent)m_Event).TriggerValue = ConditionTrigger;

                    SetChanged("EventTrgTxtBlck");
                    SetChanged("ConditionTrigger");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void SetChanged(String name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangingEventHandler PropertyChanging;

        void SetChanging(String name)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new PropertyChangingEventArgs(name));
        }


        //used for AUTOMATION
        public string TxtBoxConditionTrgAutomationId
        {
            get
            {
                int eventsIndex = ItemIndex;
                // An ItemIndex of 3 gives "3TxtBoxConditionTrg".
                return eventsIndex + "TxtBoxConditionTrg";
            }
        }
    }
}
