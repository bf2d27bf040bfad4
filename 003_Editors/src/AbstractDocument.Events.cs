/*
 * Supplies the event plumbing and simple members of a document type. Renamed, Saved, Closed,
 * FinalizeValidationEvent and PropertyChanged each keep their handlers in a delegate field that is
 * swapped by a lock-free compare-and-swap loop rather than a lock. The Register/Unregister helpers
 * strip earlier copies of a handler before adding it, so repeated registration leaves it
 * subscribed once. The Action setter raises changing and changed notifications, while the virtual
 * hooks return neutral defaults for derived documents to override.
 */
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
        public bool IsSubscribed { get { return _isSubscribed; } }

        /// <summary>
        /// Plain get/set with no change notification, unlike Action.
        /// </summary>
        public IEditor Editor
        {
            get
            {
                return _editor;
            }
            set
            {
                _editor = value;
            }

        }
        #region Event RenamedEvent

        public virtual event EventHandler Renamed
        {
            add
            {
                // Lock-free add: snapshot the field, build a new combined delegate, then store it
                // only if the field still holds the snapshot; CompareExchange returns what it
                // actually found, so a concurrent change makes x1 differ from x2 and the loop
                // retries on the fresh value.
                EventHandler x1, x2;
                do
                {
                    x1 = _renamed;
                    EventHandler x3 = (EventHandler)Delegate.Combine(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _renamed, x3, x1);
                } while (x1 != x2);
            }
            remove
            {
                EventHandler x1, x2;
                do
                {
                    x1 = _renamed;
                    // Delegate.Remove drops the last occurrence of value, returns the list
                    // unchanged if value is absent, and yields null once the last handler is gone.
                    EventHandler x3 = (EventHandler)Delegate.Remove(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _renamed, x3, x1);
                } while (x1 != x2);
            }
        }
        #endregion

        #region Event SavedEvent

        /// <summary>
        /// Same compare-and-swap pattern as Renamed, over the _saved field.
        /// </summary>
        public virtual event EventHandler Saved
        {
            add
            {
                EventHandler x1, x2;
                do
                {
                    x1 = _saved;
                    EventHandler x3 = (EventHandler)Delegate.Combine(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _saved, x3, x1);
                } while (x1 != x2);
            }
            remove
            {
                EventHandler x1, x2;
                do
                {
                    x1 = _saved;
                    EventHandler x3 = (EventHandler)Delegate.Remove(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _saved, x3, x1);
                } while (x1 != x2);
            }
        }
        #endregion

        #region Event ClosedEvent

        /// <summary>
        /// Same compare-and-swap pattern, over the _closed field.
        /// </summary>
        public virtual event EventHandler Closed
        {
            add
            {
                EventHandler x1, x2;
                do
                {
                    x1 = _closed;
                    EventHandler x3 = (EventHandler)Delegate.Combine(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _closed, x3, x1);
                } while (x1 != x2);
            }
            remove
            {
                EventHandler x1, x2;
                do
                {
                    x1 = _closed;
                    EventHandler x3 = (EventHandler)Delegate.Remove(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _closed, x3, x1);
                } while (x1 != x2);
            }
        }
        #endregion

        public Actions Action
        {
           get
            {
                return action;
            }
            set
            {
                // The old value is kept so that the changed notification fires only on a real
                // change; the changing notification is raised even when the same value is
                // assigned.
                Actions tmp = action;
                SetChanging("Action");
                action = value;
                if (tmp != action)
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
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        public void AddGroupItem(string tagName, ICommURI uri)
        {
            // Each call appends a new item; an existing item with the same tag name is not
            // replaced, so duplicates can accumulate.
            GroupItem item = new GroupItem();
            item.CommUri = uri;
            item.TagName = tagName;

            // The GroupItems setter can leave the list null, so it is created on first use.
            if (_items == null)
                _items = new List<IGroupItem>();

            _items.Add(item);
        }

        /// <summary>
        /// Default leaves the item unchanged; parent is not used here.
        /// </summary>
        public virtual string BrowseItem(Window parent, string item)
        {
            return item;
        }

        /// <summary>
        /// Default reports that the property was not handled.
        /// </summary>
        public virtual bool UpdateDocProperty(string propertyName, string propertyValue)
        {
            return false;
        }


        #region validation
        /// <summary>
        /// Default reports the document as valid and adds nothing to errors.
        /// </summary>
        public virtual bool Validate(ref List<MessageData> errors, bool detailedValition)
        {
            return true;
        }

        /// <summary>
        /// Default reports a successful build without doing any work.
        /// </summary>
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
                    x1 = _finalizeValidationEvent;
                    FinalizeValidationHandler x3 = (FinalizeValidationHandler)Delegate.Combine(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<FinalizeValidationHandler>(ref _finalizeValidationEvent, x3, x1);
                } while (x1 != x2);
            }
            remove
            {
                FinalizeValidationHandler x1, x2;
                do
                {
                    x1 = _finalizeValidationEvent;
                    FinalizeValidationHandler x3 = (FinalizeValidationHandler)Delegate.Remove(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<FinalizeValidationHandler>(ref _finalizeValidationEvent, x3, x1);
                } while (x1 != x2);
            }
        }

        public void OnFinalizeValidation(List<MessageData> errors)
        {
            // Handlers run synchronously and receive the same list, so they can append errors
            // before the caller reads it; with no subscribers this does nothing.
            if (_finalizeValidationEvent != null)
                _finalizeValidationEvent(errors);
        }
        #endregion

        #region RegisterEvents

        /// <summary>
        /// register action to be performed when the document has been saved
        /// </summary>
        /// <param name="handler"></param>
        public virtual void RegisterSaved(EventHandler handler)
        {
            // With no subscribers the handler is added directly; otherwise earlier copies are
            // removed first, so calling this twice with one handler leaves one entry, not two.
            if (_saved == null)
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
            if (_saved != null)
            {
                // The invocation list is a snapshot, so removals inside the loop do not disturb
                // the iteration.
                Delegate[] list = _saved.GetInvocationList();
                for (int i = 0; i < list.Length; i++)
                {
                    // Entries are matched by method only, but -= removes by full delegate
                    // equality; with [A.OnSaved, B.OnSaved] and handler A.OnSaved, both entries
                    // match, the first removal drops A and the second finds nothing and changes
                    // nothing.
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
            // Same remove-then-add scheme as RegisterSaved, for validation finalization handlers.
            if (_finalizeValidationEvent == null)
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
            if (_finalizeValidationEvent != null)
            {
                // Same method-matched removal as UnregisterSaved, over the validation finalization
                // handlers.
                Delegate[] list = _finalizeValidationEvent.GetInvocationList();
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i].Method == handler.Method)
                    {
                        FinalizeValidationEvent -= handler;
                    }

                }
            }
        }
        #endregion
        
        #region PropertyChangedEvent

        /// <summary>
        /// Lock-free compare-and-swap accessors over the ba field, which holds the property-changed
        /// subscribers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler x1, x2;
                do
                {
                    x1 = ba;
                    PropertyChangedEventHandler x3 = (PropertyChangedEventHandler)Delegate.Combine(x1, value);
                    x2 = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref ba, x3, x1);
                } while (x1 != x2); 
            }
            // Removal retries like the add accessor until no concurrent change intervenes between
            // the read and the swap.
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
