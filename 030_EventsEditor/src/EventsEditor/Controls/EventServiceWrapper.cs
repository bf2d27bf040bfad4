/*
 * Wraps an event so a view can bind to and edit its service trigger, offering the service scripts
 * on disk as choices. Setting the trigger writes both the event's service and its trigger action,
 * then raises change notifications. UpdateServices keeps the selection in step when a service
 * script is renamed.
 */
using Kernel;
using System.Collections.Generic;
using System.ComponentModel;

namespace EventsEditor.Controls
{
    internal class EventServiceWrapper : WrapperAutomationModel, INotifyPropertyChanged, INotifyPropertyChanging
    {
        private object mView = default;

        private object m_Event = default;

        public bool cantDirty = default;

        public IEvent Event { get => (IEvent)m_Event; }

        public EventServiceWrapper(IEvent evt, EventsView view)
        {
            m_Event = evt;
            mView = view;
        }

        public string EventServiceTrigger
        {
            get
            {
                if ( ((IEvent)m_Event).Service != null)
                    return ((IEvent)m_Event).Service;
                else
                    return "";
            }
            set
            {
                string service = value ?? "";
                // The getter also maps null to "", so assigning null when no service is set does
                // nothing.
                if (string.Compare(service, EventServiceTrigger) != 0)
                {
                    SetChanging("ServiceTrigger");
                    ((IEvent)m_Event).Service = value;
                    ((IEvent)m_Event).TriggerAction = EventServiceTrigger;
                    SetChanged("EventActionTxtBlck");
                    SetChanged("EventServiceTrigger");
                    return;
                }
            }
        }

        public IList<string> AvailableServices
        {
            get
            {
                var path = Kernel.Helpers.Paths.ServicePath;

                // Re-scans the service folder for *.script files on every read, so a change notice
                // refreshes bound lists.
                IList<string> res = new List<string>();
                Kernel.Helpers.Paths.GetDocuments(path, res, "*.script");
                return res;
            }
        }

        public void UpdateServices(string newName, string oldName)
        {
            if (EventServiceTrigger == oldName)
            {
                // The list is refreshed first so the new name is among the choices when the
                // selection moves to it.
                SetChanged("AvailableServices");
                EventServiceTrigger = newName;
                SetChanged("EventServiceTrigger");
            }
            else
            {
                // Handlers run synchronously inside Invoke, so they see cantDirty true only during
                // this refresh.
                cantDirty = true;
                SetChanged("AvailableServices");
                cantDirty = false;
            }
        }

        #region Notify Logic

        public event PropertyChangedEventHandler PropertyChanged;

        private void SetChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        private void SetChanging(string name)
        {
            if (this.PropertyChanging != null)
            {
                this.PropertyChanging.Invoke(this, new PropertyChangingEventArgs(name));
            }
        }

        public string ComboServiceAutomationId
        {
            get
            {
                var index = ItemIndex;
                // An ItemIndex of 3 gives "3ServicesCombo".
                return string.Concat(index.ToString(), "ServicesCombo");
            }
        }

        #endregion Notify Logic
    }
}
