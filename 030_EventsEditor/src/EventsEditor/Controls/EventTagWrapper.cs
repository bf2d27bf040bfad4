/*
 * Wraps an event so a view can bind to its tag trigger. Construction runs tag validation when the
 * event already has a trigger value, and the TagTrigger setter writes the new text to the event,
 * then raises changing and changed notifications.
 */
using Editors.Controls.Validation;
using EventsEditor.EventKernel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace EventsEditor.Controls
{
    class EventTagWrapper : WrapperAutomationModel, INotifyPropertyChanged, INotifyPropertyChanging
    {
        object mView;
        /// <summary>
        /// Held as object and cast at each use; the casts throw InvalidCastException if the event
        /// lacks the required interface or type.
        /// </summary>
        object m_Event;


        public IEvent Event
        {
            get { return (IEvent)m_Event; }
        }


        public EventTagWrapper(IEvent evt, EventsView view)
        {
            m_Event = evt;
            mView = view;

            // A null trigger value skips validation.
            if (((IEvent)m_Event).TriggerValue == null)
            {
                return;
            }

            ValidateTag();
        }

        public void ValidateTag()
        {
            // The script check runs only when the tag check fails.
            if (!TagsValidationRules.ValidateTag(((IEvent)m_Event).TriggerValue, true))
            {
                var ValidationRules = new TagsValidationRules();
                ValidationRules.ValidateScript(((IEvent)m_Event).TriggerValue, false, true, true);
            }
        }


        public string TagTrigger
        {
            get
            {
                // The getter casts to the concrete EventTagTrigger, while the setter casts to
                // IEventTagTrigger.
                return ((EventTagTrigger)m_Event).TagTriggerInput;
            }
            set
            {
                // Null assignments are ignored, and an unchanged value raises no notifications.
                if (value != null)
                {
                    if (TagTrigger != value)
                    {
                        SetChanging("TagTrigger");
                        ((IEventTagTrigger)m_Event).TagTrigger = value;
                        ((IEvent)m_Event).TriggerValue = value;
                        // Bindings on EventTrgTxtBlck are notified too, because the trigger value
                        // changed.
                        SetChanged("EventTrgTxtBlck");
                        SetChanged("TagTrigger");
                    }
                }

            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        void SetChanged(string name)
        {
            // With no subscribers nothing is raised.
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(name));
            return;
        }
        /// <summary>
        /// Occurs when a property value is changing.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Raises the <see cref="PropertyChanging"/> event.
        /// </summary> 
        void SetChanging(string name)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new PropertyChangingEventArgs(name));
        }

        public string TxtBoxTagTrgAutomationId
        {
            get
            {
                
                // For example, an ItemIndex of 3 gives "3TxtBoxTagTrg".
                int itemIndex = ItemIndex;
                return itemIndex.ToString() + "TxtBoxTagTrg";
                
            }
        }

    }

}
