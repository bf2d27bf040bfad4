/*
 * Holds a pair of strings, a tag and a screen tag, and tells listeners when either one changes.
 * Each setter ignores a value equal to the current one. Otherwise it raises PropertyChanging
 * unless InUndoRedo is set, stores the value, raises PropertyChanged and then calls the
 * UpdateItemsEvent subscribers. The Register helpers first drop any subscriber whose method
 * matches the new handler, so registering again replaces the handler instead of adding a second
 * call.
 */
using Kernel.Undo;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Graphics.Objects.Properties
{
    public class PairTagScreenTag : ICloneable
    {
        /// <summary>
        /// Callback with no arguments, raised after Tag or ScreenTag has been changed and
        /// PropertyChanged has been raised.
        /// </summary>
        public delegate void UpdateItems();

        public event UpdateItems UpdateItemsEvent;

        [DataMember(Name = "Tag")]
        private string _tag = "";

        [DataMember(Name = "ScreenTag")]
        private string _screenTag = "";

        public PairTagScreenTag()
        {
        }

        /// <summary>
        /// The order of the arguments is screen tag first, then tag. Nothing is raised here because
        /// no subscriber can exist yet.
        /// </summary>
        public PairTagScreenTag(string screenTag, string tag)
        {
            _screenTag = screenTag;
            _tag = tag;
        }

        public string Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                // String equality compares contents, so assigning the same text raises no events.
                // For example, setting "A" while Tag is "A" does nothing.
                if (_tag != value)
                {
                    // While an undo or redo is being applied, the changing notice is skipped but
                    // the changed notice below is still raised.
                    if (!InUndoRedo)
                    {
                        SetChanging("Tag");
                    };
                    _tag = value;
                    SetChanged("Tag");
                    if (UpdateItemsEvent != null)
                    {
                        UpdateItemsEvent();
                    }
                }
            }
        }

        public string ScreenTag
        {
            get
            {
                return _screenTag;
            }
            set
            {
                if (_screenTag != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("ScreenTag");
                    };
                    _screenTag = value;
                    SetChanged("ScreenTag");
                    if (UpdateItemsEvent != null)
                    {
                        UpdateItemsEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Set from outside around undo and redo work. Only the setters of this class read it.
        /// </summary>
        private bool _inUndoRedo;

        public bool InUndoRedo
        {
            get
            {
                return _inUndoRedo;
            }
            set
            {
                _inUndoRedo = value;
            }
        }

        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// The add and remove accessors build a new combined delegate and publish it with
        /// CompareExchange. If another thread swapped the field between the read and the exchange,
        /// the returned value differs from handler2 and the loop retries with the newer list.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                System.ComponentModel.PropertyChangedEventHandler handler2;
                System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
                do
                {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = (System.ComponentModel.PropertyChangedEventHandler)
                        System.Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                System.ComponentModel.PropertyChangedEventHandler handler2;
                System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
                do
                {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = (System.ComponentModel.PropertyChangedEventHandler)
                        System.Delegate.Remove(handler2, value);

                    handler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Does nothing when there are no subscribers. Each subscriber receives this instance and
        /// the property name.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (this.propertyChanged != null)
                this.propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }

        private System.ComponentModel.PropertyChangingEventHandler propertyChanging;

        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                System.ComponentModel.PropertyChangingEventHandler handler2;
                System.ComponentModel.PropertyChangingEventHandler handler =
                    this.propertyChanging;

                do
                {
                    handler2 = handler;

                    System.ComponentModel.PropertyChangingEventHandler handler3 = (System.ComponentModel.PropertyChangingEventHandler)
                        System.Delegate.Combine(handler2, value);

                    handler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanging, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                System.ComponentModel.PropertyChangingEventHandler handler2;
                System.ComponentModel.PropertyChangingEventHandler handler =
                    this.propertyChanging;

                do
                {
                    handler2 = handler;

                    System.ComponentModel.PropertyChangingEventHandler handler3 = (System.ComponentModel.PropertyChangingEventHandler)
                        System.Delegate.Remove(handler2, value);

                    handler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanging, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        protected void SetChanging(string prop)
        {
            if (this.propertyChanging != null)
                this.propertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(prop));
        }

        /// <summary>
        /// Only the two strings are copied. The copy starts with no subscribers and with InUndoRedo
        /// false, so edits to the clone notify no one.
        /// </summary>
        public object Clone()
        {
            return 
                new PairTagScreenTag()
                {
                    _tag = _tag,
                    _screenTag = _screenTag
                };
        }

        /// <summary>
        /// Matches on Method alone, not on the target object. For example, if two instances each
        /// registered their own OnUpdate and a third instance's OnUpdate is registered, both older
        /// entries are removed and only the new one stays.
        /// </summary>
        public void RegisterUpdateItemsEvent(UpdateItems handler)
        {
            if (UpdateItemsEvent != null)
            {
                // GetInvocationList returns a snapshot array, so removing entries from the event
                // inside the loop does not change what the loop walks.
                Delegate[] eventsInterested = UpdateItemsEvent.GetInvocationList();
                for (int i = 0; i < eventsInterested.Length; i++)
                {
                    if (eventsInterested[i].Method == handler.Method)
                    {
                        UpdateItemsEvent -= (UpdateItems)eventsInterested[i];
                    }
                }
            }
            UpdateItemsEvent += handler;

        }
        /// <summary>
        /// Removes every subscriber whose method equals the handler's method, whatever object it
        /// belongs to. Does nothing when the event has no subscribers.
        /// </summary>
        public void UnregisterUpdateItemsEvent(UpdateItems handler)
        {
            if (UpdateItemsEvent != null)
            {
                Delegate[] eventsInterested = UpdateItemsEvent.GetInvocationList();
                for (int i = 0; i < eventsInterested.Length; i++)
                {
                    if (eventsInterested[i].Method == handler.Method)
                    {
                        UpdateItemsEvent -= (UpdateItems)eventsInterested[i];
                    }
                }
            }
        }

        public void RegisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            // While the application is being validated, no changing handler is attached, so
            // PropertyChanging reaches only earlier subscribers. Unregistering has no such check.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            if (propertyChanging != null)
            {
                Delegate[] eventsInterested = propertyChanging.GetInvocationList();
                for (int i = 0; i < eventsInterested.Length; i++)
                {
                    if (eventsInterested[i].Method == handler.Method)
                    {
                        // Goes through the PropertyChanging accessor, so each removal uses the
                        // same compare-and-swap loop as a plain unsubscribe.
                        PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)eventsInterested[i];
                    }
                }
            }
            PropertyChanging += handler;

        }
        /// <summary>
        /// Uses the same method-only matching as RegisterOnPropertyChanging and does nothing when
        /// no handler is attached.
        /// </summary>
        public void UnregisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            if (propertyChanging != null)
            {
                Delegate[] eventsInterested = propertyChanging.GetInvocationList();
                for (int i = 0; i < eventsInterested.Length; i++)
                {
                    if (eventsInterested[i].Method == handler.Method)
                    {
                        PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)eventsInterested[i];
                    }
                }
            }
        }
    }
}
