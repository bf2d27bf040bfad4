/*
 * A serializable name/value tag that raises change notifications and remembers the value it held
 * before the last change. Setting Value first validates the new text through
 * TagsValidationRules.ValScript. It then raises PropertyChanging unless InUndoRedo is set, moves
 * the current value into OldValue, and raises PropertyChanged. All three events subscribe and
 * unsubscribe through lock-free compare-exchange loops. The Register helpers first drop any
 * subscribed delegate whose method matches the new handler's, so one method ends up subscribed
 * once. Error feeds the IDataErrorInfo indexer for the Value column.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Only the fields marked DataMember are persisted: Name, Value, Type, OldValue and
    /// OnChangeScript. Error, InUndoRedo and every subscribed handler are lost on a serialization
    /// round trip.
    /// </summary>
    [DataContract(Name = "ObjectTagItem")]
    public class ObjectTagItem : ICloneable, IDataErrorInfo, INotifyPropertyChanged, INotifyPropertyChanging
    {
        public delegate void UpdateItems();

        private UpdateItems updateItemsEvent;
        public event UpdateItems UpdateItemsEvent
        {
            // Takes a snapshot of the field and builds the combined delegate from it.
            // CompareExchange installs that delegate only if the field still holds the snapshot.
            // If another thread changed the field in between, the returned value differs from the
            // snapshot, and the loop retries with that fresh value. The same pattern guards every
            // add and remove accessor in this class.
            add
            {
                UpdateItems current;
                UpdateItems updateItems;

                current = updateItemsEvent;
                do
                {
                    updateItems = current;
                    UpdateItems combinedEvent = (UpdateItems)Delegate.Combine(updateItems, value);
                    current = Interlocked.CompareExchange(ref updateItemsEvent, combinedEvent, updateItems);
                }
                while (updateItems != current);
            }
            // Delegate.Remove takes out the last matching entry only. Removing a handler that was
            // never added leaves the list as it was; the loop still runs once and exits.
            remove
            {
                UpdateItems current;
                UpdateItems updateItems;

                current = updateItemsEvent;
                do
                {
                    updateItems = current;
                    UpdateItems removedEvent = (UpdateItems)Delegate.Remove(updateItems, value);
                    current = Interlocked.CompareExchange(ref updateItemsEvent, removedEvent, updateItems);
                }
                while (updateItems != current);
            }
        }

        public ObjectTagItem()
            : base()
        {

        }

        /// <summary>
        /// The tag's Type defaults to an empty string.
        /// </summary>
        public ObjectTagItem(String name, String value)
            : this(name, value, "")
        {

        }

        /// <summary>
        /// OldValue starts equal to the value, so it reports no earlier value until Value is first
        /// changed. Nulls passed here are stored as given, whereas the Value setter turns null into
        /// "".
        /// </summary>
        public ObjectTagItem(String name, String value, String type)
            : base()
        {
            this.name = name;
            this.value = value;
            this.oldValue = value;
            this.type = type;
        }

        [DataMember(Name = "Name")]
        private String name = "";

        public String Name
        {
            get
            {
                return this.name;
            }
            set
            {
                // There is no equality check here. PropertyChanged fires on every assignment, even
                // when the same name is set again. During undo/redo only PropertyChanging is
                // suppressed.
                if (!this.InUndoRedo)
                {
                    this.SetChanging("Name");
                }
                this.name = value;
                this.SetChanged("Name");
            }
        }

        [DataMember(Name = "Value")]
        private String value = "";

        public String Value
        {
            get
            {
                return this.value;
            }
            set
            {
                // Setting the value the tag already holds does nothing: there is no validation, no
                // event, and OldValue is kept. For example, with value "a", setting "b" gives
                // oldValue "a" and value "b". Setting "b" again changes nothing. Setting null then
                // gives oldValue "b" and value "". From "", setting null still passes this check,
                // because "" != null, so PropertyChanged fires with no real change.
                if (this.value != value)
                {
                    // Validation runs before any field changes or event is raised.
                    Editors.Controls.Validation.TagsValidationRules.ValScript(value, true, true, true);
                    if (!this.InUndoRedo)
                    {
                        this.SetChanging("Value");
                    }
                    this.oldValue = this.value ?? "";
                    this.value = value ?? "";
                    this.SetChanged("Value");
                }
            }
        }

        [DataMember(Name = "Type")]
        private String type = "";

        /// <summary>
        /// Read-only; it is set only by the constructor, by Clone or by deserialization.
        /// </summary>
        public String Type => this.type;

        [DataMember(Name = "OldValue")]
        private String oldValue = "";

        /// <summary>
        /// Writes the field directly and raises no change events.
        /// </summary>
        public String OldValue
        {
            get
            {
                return this.oldValue;
            }
            set
            {
                this.oldValue = value;
            }
        }

        /// <summary>
        /// Persisted with the tag; Clone shares this same instance with the copy.
        /// </summary>
        [DataMember(Name = "OnChangeScript")]
        private GLogic onChangeScript = new GLogic();

        /// <summary>
        /// Not serialized. Whatever is assigned here is what the indexer reports for the Value
        /// column.
        /// </summary>
        private String error;
        public String Error
        {
            get
            {
                return this.error;
            }
            set
            {
                this.error = value;
            }
        }

        /// <summary>
        /// Data binding reads this to decide whether a column is in error. An empty result means
        /// valid. Only "Value" can report an error, and only when Error holds non-empty text.
        /// </summary>
        public String this[String columnName]
        {
            get
            {
                String result = "";
                if (columnName == "Value")
                {
                    if (!String.IsNullOrEmpty(this.error))
                    {
                        result = this.error;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// When true, the setters skip PropertyChanging but still raise PropertyChanged.
        /// </summary>
        public bool InUndoRedo { get; set; }

        #region INotifyPropertyChanged Members

        private PropertyChangedEventHandler onChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler current;
                PropertyChangedEventHandler onChanged;

                current = this.onChanged;
                do
                {
                    onChanged = current;
                    PropertyChangedEventHandler combinedEvent = (PropertyChangedEventHandler)Delegate.Combine(onChanged, value);
                    current = Interlocked.CompareExchange(ref this.onChanged, combinedEvent, onChanged);
                }
                while (onChanged != current);
            }
            remove
            {
                PropertyChangedEventHandler current;
                PropertyChangedEventHandler onChanged;

                current = this.onChanged;
                do
                {
                    onChanged = current;
                    PropertyChangedEventHandler removedEvent = (PropertyChangedEventHandler)Delegate.Remove(onChanged, value);
                    current = Interlocked.CompareExchange(ref this.onChanged, removedEvent, onChanged);
                }
                while (onChanged != current);
            }
        }

        /// <summary>
        /// Calls every PropertyChanged subscriber synchronously, on the caller's thread, with the
        /// property name.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (this.onChanged != null)
            {
                this.onChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        #endregion

        #region INotifyPropertyChanging Members

        private PropertyChangingEventHandler onChanging;

        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler current;
                PropertyChangingEventHandler onChanging;

                current = this.onChanging;
                do
                {
                    onChanging = current;
                    PropertyChangingEventHandler combinedEvent = (PropertyChangingEventHandler)Delegate.Combine(onChanging, value);
                    current = Interlocked.CompareExchange(ref this.onChanging, combinedEvent, onChanging);
                }
                while (onChanging != current);
            }
            remove
            {
                PropertyChangingEventHandler current;
                PropertyChangingEventHandler onChanging;

                current = this.onChanging;
                do
                {
                    onChanging = current;
                    PropertyChangingEventHandler removedEvent = (PropertyChangingEventHandler)Delegate.Remove(onChanging, value);
                    current = Interlocked.CompareExchange(ref this.onChanging, removedEvent, onChanging);
                }
                while (onChanging != current);
            }
        }

        /// <summary>
        /// Calls every PropertyChanging subscriber synchronously, with the property name, before
        /// the field is overwritten.
        /// </summary>
        protected void SetChanging(string prop)
        {
            if (this.onChanging != null)
            {
                this.onChanging(this, new PropertyChangingEventArgs(prop));
            }
        }

        #endregion

        #region ICloneable Members

        public Object Clone()
        {
            // Type is copied as well; the same GLogic instance is shared
            // rather than duplicated, and no handlers or the InUndoRedo flag carry over.
            return new ObjectTagItem()
            {
                name = this.name,
                value = this.value,
                oldValue = this.oldValue,
                type = this.type,
                onChangeScript = this.onChangeScript
            };
        }

        #endregion

        /// <summary>
        /// Delegates are matched by Method alone, not by Target. So if two objects of the same
        /// class subscribe the same method, the second registration removes the first one's
        /// subscription. The new handler is then added at the end of the invocation list.
        /// </summary>
        public void RegisterUpdateItemsEvent(UpdateItems handler)
        {
            if (this.updateItemsEvent != null)
            {
                Delegate[] delList = this.updateItemsEvent.GetInvocationList();

                // The loop walks the array returned by GetInvocationList, so unsubscribing inside
                // the loop does not disturb it.
                for (int i = 0; i < delList.Length; i++)
                {
                    var del = delList[i];
                    if (del.Method == handler.Method)
                    {
                        this.UpdateItemsEvent -= (UpdateItems)del;
                    }
                }
            }
            this.UpdateItemsEvent += handler;
        }

        /// <summary>
        /// Removes every subscribed delegate whose method matches, whatever object it is bound to.
        /// </summary>
        public void UnregisterUpdateItemsEvent(UpdateItems handler)
        {
            if (this.updateItemsEvent != null)
            {
                Delegate[] delList = this.updateItemsEvent.GetInvocationList();

                for (int i = 0; i < delList.Length; i++)
                {
                    var del = delList[i];
                    if (del.Method == handler.Method)
                    {
                        this.UpdateItemsEvent -= (UpdateItems)del;
                    }
                }
            }
        }

        /// <summary>
        /// While LogicalCompiler.ValidatingApplication is true, this returns without subscribing at
        /// all. Callers get no PropertyChanging notifications from that registration.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            if (this.onChanging != null)
            {
                Delegate[] delList = this.onChanging.GetInvocationList();

                for (int i = 0; i < delList.Length; i++)
                {
                    var del = delList[i];
                    if (del.Method == handler.Method)
                    {
                        this.PropertyChanging -= (PropertyChangingEventHandler)del;
                    }
                }

            }
            this.PropertyChanging += handler;
        }

        /// <summary>
        /// There is no ValidatingApplication check here; matching subscriptions are removed by
        /// method, whatever the flag.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.onChanging != null)
            {
                Delegate[] delList = this.onChanging.GetInvocationList();

                for (int i = 0; i < delList.Length; i++)
                {
                    var del = delList[i];
                    if (del.Method == handler.Method)
                    {
                        this.PropertyChanging -= (PropertyChangingEventHandler)del;
                    }
                }
            }
        }

        /// <summary>
        /// Same as RegisterOnPropertyChanging: nothing is subscribed while validation is running.
        /// Otherwise any earlier delegate with the same method is replaced by this handler.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            if (this.onChanged != null)
            {
                Delegate[] delList = this.onChanged.GetInvocationList();

                for (int i = 0; i < delList.Length; i++)
                {
                    var del = delList[i];
                    if (del.Method == handler.Method)
                    {
                        this.PropertyChanged -= (PropertyChangedEventHandler)del;
                    }
                }

            }
            this.PropertyChanged += handler;
        }

        /// <summary>
        /// Removes every PropertyChanged subscription whose method matches the handler's, whatever
        /// object it is bound to.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.onChanged != null)
            {
                Delegate[] delList = this.onChanged.GetInvocationList();

                for (int i = 0; i < delList.Length; i++)
                {
                    var del = delList[i];
                    if (del.Method == handler.Method)
                    {
                        this.PropertyChanged -= (PropertyChangedEventHandler)del;
                    }
                }
            }
        }
    }
}
