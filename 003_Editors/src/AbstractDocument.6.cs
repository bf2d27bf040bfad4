using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;


namespace Editors
{
    [DataContract(Name = "DocBase", Namespace = "Editors", IsReference = true)]
    [KnownType(typeof(GroupItem))]
    public abstract partial class AbstractDocument : IDocument, INotifyPropertyChanging, INotifyPropertyChanged, ISelectable, IDisposable
    {
        public bool IsSubscribed { get { return tBDw9qpus4B; } }

        public IEditor Editor
        {
            get
            {
                return ifdw9A5QqFh;
            }
            set
            {
                ifdw9A5QqFh = value;
            }

        }
        #region Event RenamedEvent

        public virtual event EventHandler Renamed
        {
            add
            {
                EventHandler x1, x2;
                do
                {
                    x1 = IUGw9cPXQw6;
                    EventHandler x3 = (EventHandler)Delegate.Combine(x1, value);
                    // Lock-free add: if another thread changed the field between the read and the
                    // exchange, CompareExchange returns a different delegate and the loop retries
                    // with the new value, so no concurrent subscription is lost.
                    x2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref IUGw9cPXQw6, x3, x1);
                } while (x1 != x2);
            }
            remove
            {
                EventHandler x1, x2;
                do
                {
                    x1 = IUGw9cPXQw6;
                    EventHandler x3 = (EventHandler)Delegate.Remove(x1, value);
                    // Same retry loop as add; Delegate.Remove returns the list unchanged when the
                    // handler is absent, so removing an unknown handler is harmless.
                    x2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref IUGw9cPXQw6, x3, x1);
                } while (x1 != x2);
            }
        }
        #endregion

        #region Event SavedEvent

        public virtual event EventHandler Saved
        {
            add
            {
                EventHandler x1, x2;
                do
                {
                    x1 = JvMw9kXq8GS;
                    EventHandler x3 = (EventHandler)Delegate.Combine(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref JvMw9kXq8GS, x3, x1);
                } while (x1 != x2);
            }
            remove
            {
                EventHandler x1, x2;
                do
                {
                    x1 = JvMw9kXq8GS;
                    EventHandler x3 = (EventHandler)Delegate.Remove(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref JvMw9kXq8GS, x3, x1);
                } while (x1 != x2);
            }
        }
        #endregion

        #region Event ClosedEvent

        public virtual event EventHandler Closed
        {
            add
            {
                EventHandler x1, x2;
                do
                {
                    x1 = vOdw9nkJyHR;
                    EventHandler x3 = (EventHandler)Delegate.Combine(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref vOdw9nkJyHR, x3, x1);
                } while (x1 != x2);
            }
            remove
            {
                EventHandler x1, x2;
                do
                {
                    x1 = vOdw9nkJyHR;
                    EventHandler x3 = (EventHandler)Delegate.Remove(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref vOdw9nkJyHR, x3, x1);
                } while (x1 != x2);
            }
        }
        #endregion

        public Actions Action
        {
           get
            {
                return MIvw902Hxkg;
            }
            set
            {
                // Keep the old value so the changed notification fires only on a real change; the
                // changing notification is raised even when the same value is assigned.
                Actions tmp = MIvw902Hxkg;
                SetChanging("Action");
                MIvw902Hxkg = value;
                if (tmp != MIvw902Hxkg)
                    SetChanged("Action");
            }
        }

        /// <summary>
        /// collection of group items
        /// </summary>
        public IList<IGroupItem> GroupItems
        {
            get
            {
                return w3sw9Zjbij0;
            }
            set
            {
                w3sw9Zjbij0 = value;
            }
        }

        public void AddGroupItem(string tagName, ICommURI uri)
        {
            GroupItem item = new GroupItem();
            item.CommUri = uri;
            item.TagName = tagName;

            // The list is created on the first add, so GroupItems stays null until then unless it
            // is assigned.
            if (w3sw9Zjbij0 == null)
                w3sw9Zjbij0 = new List<IGroupItem>();

            w3sw9Zjbij0.Add(item);
        }

        public virtual string BrowseItem(Window parent, string item)
        {
            return item;
        }

        public virtual bool UpdateDocProperty(string propertyName, string propertyValue)
        {
            return false;
        }


        #region validation
        public virtual bool Validate(ref List<MessageData> errors, bool detailedValition)
        {
            return true;
        }

        public virtual bool BuildDll(bool isRuntime = false)
        {
            return true;
        }

        /// <summary>
        /// event to finish validation
        /// </summary>
        public event FinalizeValidationHandler FinalizeValidationEvent
        {
            add
            {
                FinalizeValidationHandler x1, x2;
                do
                {
                    x1 = T85w9MwMEk7;
                    FinalizeValidationHandler x3 = (FinalizeValidationHandler)Delegate.Combine(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<FinalizeValidationHandler>(ref T85w9MwMEk7, x3, x1);
                } while (x1 != x2);
            }
            remove
            {
                FinalizeValidationHandler x1, x2;
                do
                {
                    x1 = T85w9MwMEk7;
                    FinalizeValidationHandler x3 = (FinalizeValidationHandler)Delegate.Remove(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<FinalizeValidationHandler>(ref T85w9MwMEk7, x3, x1);
                } while (x1 != x2);
            }
        }

        public void OnFinalizeValidation(List<MessageData> errors)
        {
            // Raises nothing when no handler is subscribed; handlers receive the same errors list
            // that was passed in.
            if (T85w9MwMEk7 != null)
                T85w9MwMEk7(errors);
        }
        #endregion

        #region RegisterEvents

        /// <summary>
        /// register action to be performed when the document has been saved
        /// </summary>
        /// <param name="handler"></param>
        public virtual void RegisterSaved(EventHandler handler)
        {
            // With no subscribers there is nothing to scan, so the handler is added directly.
            if (JvMw9kXq8GS == null)
                Saved += handler;
            else
            {
                // unregister just in case
                this.UnregisterSaved(handler);
                Saved += handler; // register
            }
        }

        /// <summary>
        /// unregister Saved event
        /// </summary>
        /// <param name="handler"></param>
        public virtual void UnregisterSaved(EventHandler handler)
        {
            if (JvMw9kXq8GS != null)
            {
                // Work on a snapshot of the invocation list so removals inside the loop do not
                // affect the iteration.
                Delegate[] list = JvMw9kXq8GS.GetInvocationList();
                for (int i = 0; i < list.Length; i++)
                {
                    // Matches on the method only. The removal runs once per matching entry, and
                    // each Delegate.Remove drops one occurrence of an equal delegate, so repeated
                    // registrations of the same handler are all cleared. handler must not be null
                    // once any handler is subscribed, because handler.Method is read here.
                    if (list[i].Method == handler.Method)
                    {
                        Saved -= handler;
                    }

                }
            }
        }
        
        /// <summary>
        /// register event for validation finalization
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnFinalizeValidation(FinalizeValidationHandler handler)
        {
            // With no subscribers there is nothing to scan, so the handler is added directly.
            if (T85w9MwMEk7 == null)
                FinalizeValidationEvent += handler;
            else
            {
                // unregister just in case
                this.UnregisterOnFinalizeValidation(handler);
                FinalizeValidationEvent += handler; // register
            }
        }

        /// <summary>
        /// unregister event for validation finalization
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnFinalizeValidation(FinalizeValidationHandler handler)
        {
            if (T85w9MwMEk7 != null)
            {
                // Snapshot of the current subscribers; removals below do not change this array.
                Delegate[] list = T85w9MwMEk7.GetInvocationList();
                for (int i = 0; i < list.Length; i++)
                {
                    // Method-only comparison, the same rule as for UnregisterSaved: each matching
                    // entry triggers one removal, and handler must not be null when subscribers
                    // exist.
                    if (list[i].Method == handler.Method)
                    {
                        FinalizeValidationEvent -= handler;
                    }

                }
            }
        }
        #endregion
        
        #region PropertyChangedEvent

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler x1, x2;
                do
                {
                    x1 = ba;
                    PropertyChangedEventHandler x3 = (PropertyChangedEventHandler)Delegate.Combine(x1, value);
                    // Same compare-and-swap retry loop as the other events, so PropertyChanged
                    // subscriptions from several threads do not overwrite each other.
                    x2 = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref ba, x3, x1);
                } while (x1 != x2); 
            }
            remove
            {
                PropertyChangedEventHandler x1, x2;
                do
                {
                    x1 = ba;
                    PropertyChangedEventHandler x3 = (PropertyChangedEventHandler)Delegate.Remove(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref ba, x3, x1);
                } while (x1 != x2); 
            }
        }
        #endregion
    }
}
