/*
 * Holds a pair of strings, a tag and a screen tag, that are serialized under the names Tag and
 * ScreenTag and report their edits to listeners. Each setter ignores an unchanged value, raises
 * PropertyChanging unless InUndoRedo is set, stores the value, raises PropertyChanged and then
 * calls the UpdateItems subscribers. All three events keep their delegates in private fields that
 * are updated by compare-and-swap loops. The Register methods keep one subscription per handler
 * method by removing earlier entries for that method before adding, and the Unregister methods
 * remove every such entry.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Graphics.Objects.Properties
{
    public class PairTagScreenTag : ICloneable
    {
        /// <summary>
        /// Parameterless callback signature for the notification raised after Tag or ScreenTag
        /// takes a new value.
        /// </summary>
        public delegate void UpdateItems();

        /// <summary>
        /// Backing field of UpdateItemsEvent; it is null while nothing is subscribed, and the
        /// setters invoke it directly.
        /// </summary>
        private UpdateItems UpdateItemsDelegate;

        [System.Runtime.Serialization.DataMember(Name = "Tag")]
        private string _tag;

        [System.Runtime.Serialization.DataMember(Name = "ScreenTag")]
        private string _screenTag;

        /// <summary>
        /// When true, the setters skip PropertyChanging but still raise PropertyChanged and
        /// UpdateItems; Clone does not copy it.
        /// </summary>
        private bool _isUndo = false;

        private PropertyChangedEventHandler _propertyChanged;

        private PropertyChangingEventHandler _propertyChanging;

        /// <summary>
        /// Both accessors retry until the field still holds the delegate they read, so concurrent
        /// adds or removes are not lost: if another thread swapped the field between the read and
        /// the exchange, the combine or remove runs again on the newer list.
        /// </summary>
        public event UpdateItems UpdateItemsEvent
        {
            add
            {
                UpdateItems updateItems;
                UpdateItems value2;
                UpdateItems value3 = UpdateItemsDelegate;

                do
                {
                    updateItems = value3;
                    value2 = (UpdateItems)Delegate.Combine(updateItems, value);
                    // CompareExchange returns the field's prior value, and equality with
                    // updateItems means this swap took effect.
                    value3 = Interlocked.CompareExchange(ref UpdateItemsDelegate, value2, updateItems);
                }
                while (value3 != updateItems);
            }
            remove
            {
                UpdateItems updateItems;
                UpdateItems value2;
                UpdateItems value3 = UpdateItemsDelegate;

                do
                {
                    updateItems = value3;
                    // Delegate.Remove drops only the last matching occurrence and yields null once
                    // the list is empty.
                    value2 = (UpdateItems)Delegate.Remove(updateItems, value);
                    value3 = Interlocked.CompareExchange(ref UpdateItemsDelegate, value2, updateItems);
                }
                while (value3 != updateItems);
            }
        }


        /// <summary>
        /// Starts both strings as empty rather than null.
        /// </summary>
        public PairTagScreenTag()
        {
            _tag = "";
            _screenTag = "";
        }
        /// <summary>
        /// Note the argument order, screen tag first; values are stored as given, so null arguments
        /// replace the empty defaults with null.
        /// </summary>
        public PairTagScreenTag(string screenTag, string tag)
        {
            _tag = "";
            _screenTag = "";
            _screenTag = screenTag;
            _tag = tag;
        }

        public string Tag
        {
            get { return _tag; }
            set
            {
                // String equality compares content, so setting "A" over "A" raises nothing, while
                // "A" to "B" raises Changing (outside undo/redo), then Changed, then UpdateItems.
                if (_tag == value) return;

                if (!InUndoRedo)
                    SetChanging("Tag");
                _tag = value;
                SetChanged("Tag");

                // Runs after PropertyChanged, so UpdateItems subscribers see the new value.
                if (UpdateItemsDelegate != null) UpdateItemsDelegate();
            }
        }
        public string ScreenTag
        {
            get { return _screenTag; }
            set
            {
                // Same sequence as Tag: no-op on an equal value, Changing only outside undo/redo,
                // then Changed and UpdateItems.
                if (_screenTag == value) return;

                if (!InUndoRedo)
                    SetChanging("ScreenTag");
                _screenTag = value;
                SetChanged("ScreenTag");

                if (UpdateItemsDelegate != null)
                    UpdateItemsDelegate();
            }
        }
        /// <summary>
        /// Only gates PropertyChanging in the setters; nothing in this class sets it.
        /// </summary>
        public bool InUndoRedo
        {
            get { return _isUndo; }
            set { _isUndo = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler propertyChangedEventHandler;
                PropertyChangedEventHandler value2;
                PropertyChangedEventHandler value3 = _propertyChanged;
                do
                {
                    propertyChangedEventHandler = value3;
                    value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler, value);
                    value3 = Interlocked.CompareExchange(ref _propertyChanged, value2, propertyChangedEventHandler);
                }
                while (value3 != propertyChangedEventHandler);
            }
            remove
            {
                PropertyChangedEventHandler propertyChangedEventHandler;
                PropertyChangedEventHandler value2;
                PropertyChangedEventHandler value3 = _propertyChanged;
                do
                {
                    propertyChangedEventHandler = value3;
                    value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler, value);
                    value3 = Interlocked.CompareExchange(ref _propertyChanged, value2, propertyChangedEventHandler);
                }
                while (value3 != propertyChangedEventHandler);
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given property name, or does nothing when there are no
        /// subscribers.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler propertyChangingEventHandler;
                PropertyChangingEventHandler value2;
                PropertyChangingEventHandler value3 = _propertyChanging;
                do
                {
                    propertyChangingEventHandler = value3;
                    value2 = (PropertyChangingEventHandler)Delegate.Combine(propertyChangingEventHandler, value);
                    value3 = Interlocked.CompareExchange(ref _propertyChanging, value2, propertyChangingEventHandler);
                }
                while (value3 != propertyChangingEventHandler);
            }
            remove
            {
                PropertyChangingEventHandler propertyChangingEventHandler;
                PropertyChangingEventHandler value2;
                PropertyChangingEventHandler value3 = _propertyChanging;
                do
                {
                    propertyChangingEventHandler = value3;
                    value2 = (PropertyChangingEventHandler)Delegate.Remove(propertyChangingEventHandler, value);
                    value3 = Interlocked.CompareExchange(ref _propertyChanging, value2, propertyChangingEventHandler);
                }
                while (value3 != propertyChangingEventHandler);
            }
        }

        /// <summary>
        /// Counterpart of SetChanged for PropertyChanging, called before the field is overwritten
        /// so listeners can still read the old value.
        /// </summary>
        protected void SetChanging(string prop)
        {
            if (_propertyChanging == null)
            {
                return;
            }
            _propertyChanging(this, new PropertyChangingEventArgs(prop));
        }

        /// <summary>
        /// Copies the two strings only: the clone has no subscribers on any of its events and its
        /// InUndoRedo starts false.
        /// </summary>
        public object Clone()
        {
            return new PairTagScreenTag()
            {
                _tag = this._tag,
                _screenTag = this._screenTag
            };
        }
        /// <summary>
        /// Matching is by Method alone, ignoring the delegate's target, so a handler replaces
        /// subscriptions to the same method from other instances; with A.Refresh and B.Refresh
        /// subscribed, registering C.Refresh leaves only C.Refresh. The new handler is then added
        /// at the end of the list.
        /// </summary>
        public void RegisterUpdateItemsEvent(UpdateItems handler)
        {
            if (UpdateItemsDelegate != null)
            {
                // GetInvocationList returns a snapshot array, so removing entries inside the loop
                // does not disturb the iteration.
                Delegate[] del = UpdateItemsDelegate.GetInvocationList();

                for (int i = 0; i < del.Length; i++)
                {
                    Delegate currentDel = del[i];
                    if (currentDel.Method == handler.Method)
                    {
                        this.UpdateItemsEvent -= (UpdateItems)currentDel;
                    }
                }

                this.UpdateItemsEvent += handler;
            }
            else
            {
                this.UpdateItemsEvent += handler;
            }
        }
        /// <summary>
        /// Removes every subscription whose method matches, whatever its target, and does nothing
        /// when no one is subscribed.
        /// </summary>
        public void UnregisterUpdateItemsEvent(UpdateItems handler)
        {
            if (UpdateItemsDelegate != null)
            {
                Delegate[] del = UpdateItemsDelegate.GetInvocationList();

                for (int i = 0; i < del.Length; i++)
                {
                    Delegate currentDel = del[i];
                    if (currentDel.Method == handler.Method)
                    {
                        this.UpdateItemsEvent -= (UpdateItems)currentDel;
                    }
                }
            }
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // While this flag is true, the call returns without subscribing anything; otherwise
            // the same replace-by-method rule as RegisterUpdateItemsEvent applies.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                return;
            }

            //if event is null just register the event
            if (_propertyChanging != null)
            {
                Delegate[] del;

                //get all the invocation list
                del = _propertyChanging.GetInvocationList();

                //begin iteration of all delegates
                for (int i = 0; i < del.Length; i++)
                {
                    Delegate currentDel = del[i];

                    //if the method is already registered remove it and add the new one
                    if (currentDel.Method == handler.Method)
                    {
                        // Removing through the event accessor keeps the compare-and-swap update,
                        // so the snapshot taken above is unaffected.
                        this.PropertyChanging -= (PropertyChangingEventHandler)currentDel;
                    }

                }
                this.PropertyChanging += handler;
            }
            else
            {
                this.PropertyChanging += handler;
            }
        }
        /// <summary>
        /// Not gated by the validation flag, so matching handlers are removed in any mode.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_propertyChanging != null)
            {
                Delegate[] del;

                //get all the invocation list
                del = _propertyChanging.GetInvocationList();

                //begin iteration of all delegates
                for (int i = 0; i < del.Length; i++)
                {
                    Delegate currentDel = del[i];

                    if (currentDel.Method == handler.Method)
                    {
                        this.PropertyChanging -= (PropertyChangingEventHandler)currentDel;
                    }

                }
            }
        }
    }
}
