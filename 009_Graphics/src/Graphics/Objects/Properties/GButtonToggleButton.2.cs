/*
 * Groups a boolean toggle and an editable tag into one serializable property object and relays the
 * two children's change notifications as its own. The tag is enabled only while the toggle's value
 * is true. Nothing is relayed until SetNotificationChanges wires the children to
 * ProcessPropertyChanged and ProcessPropertyChanging, whether the object was built by the
 * constructor, by Clone or by deserialization. The flag passed to that call is kept in
 * _NotificationsSubscribed. It decides whether changing events are wired and whether an edited tag
 * expression is rewritten with an "@" prefix. Registration helpers replace earlier handlers with
 * the same method, so repeated wiring does not stack, and Dispose uses the same matching to unhook
 * the children.
 */
using Kernel;
using Kernel.Logic;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;


namespace Graphics.Objects.Properties
{
    [DataContract(Name = "GButtonToggleButton", Namespace = "Graphics.Objects")]
    public class GButtonToggleButton : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, Kernel.Helpers.ICommonProperty, IDisposable
    {

        /// <summary>
        /// Both data members are optional in the stream, so either may come back null; Deserialized
        /// recreates them.
        /// </summary>
        [DataMember(Name = "ToggleButton", IsRequired = false)]
        private GPropBool _ToggleButtonBool;
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_ToggleButton")]
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_ToggleButton")]
        [ConfigSuite.AttributeHelper.OrderAttribute(0)]
        public GPropBool ToggleButton
        {
            get { return _ToggleButtonBool; }
            set { _ToggleButtonBool = value; }
        }


        [DataMember(Name = "Tag", IsRequired = false)]
        private GPropEditTag _BTag;
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Tag")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_Tag")]
        [ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Config_ToggleButton_Tag")]
        [ConfigSuite.AttributeHelper.OrderAttribute(1)]
        public GPropEditTag Tag
        {
            get { return _BTag; }
            set { _BTag = value; }
        }

        private bool _NotificationsSubscribed = false;

        private PropertyChangedEventHandler propertyChanged;
        private PropertyChangingEventHandler propertyChanging;

        /// <summary>
        /// The tag starts with IsEnabled equal to the toggle's current value, and the toggle's own
        /// visibility is Collapsed.
        /// </summary>
        public GButtonToggleButton()
        {
            _ToggleButtonBool = new GPropBool();
            _BTag = new GPropEditTag();
            this.inUndoRedo = true;

            _BTag.PropertyName = "Tag";
            _BTag.IsEnabled = _ToggleButtonBool.Value;
            _ToggleButtonBool.IsVisible = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The changed handlers are always registered. The changing handlers are registered only
        /// when subscribed is false. Calling this again is harmless because the child's Register
        /// methods drop a handler with the same method before adding it.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {

            _NotificationsSubscribed = subscribed;

            this._ToggleButtonBool.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            this._BTag.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));

            if (_NotificationsSubscribed)
            {
                return;
            }

            this._ToggleButtonBool.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            this._BTag.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));


        }

        /// <summary>
        /// Child notifications named "IsCommonPropertyEqual" or "Error" are swallowed here rather
        /// than forwarded.
        /// </summary>
        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsCommonPropertyEqual" || e.PropertyName == "Error")
            {
                return;
            }

            // A toggle change re-derives the tag's IsEnabled and raises both "Tag" and
            // "ToggleButton", since the tag's enabled state may have changed with it.
            if (obj == this._ToggleButtonBool)
            {
                this._BTag.IsEnabled = _ToggleButtonBool.Value;
                this.SetChanged("Tag");
                
                this.SetChanged("ToggleButton");
                return;
            }

            if (obj == this._BTag)
            {
                // When subscribed is true, a tag change is only forwarded and the expression is
                // left untouched.
                if (_NotificationsSubscribed)
                {
                    this.SetChanged("Tag");
                    return;
                }
                // Rewrites the expression unless it is empty, already starts with '@', contains
                // '#', or equals the fixed "?????" literal. For example, "Motor1" becomes
                // "@Motor1", while "@Motor1" and "A#1" stay as they are. The assignment is
                // bracketed by setting the tag's InUndoRedo to true and then back to false.
                if (!string.IsNullOrEmpty(this._BTag.Expression))
                {
                    string strExpression = this._BTag.Expression;
                    if (!strExpression.StartsWith('@'.ToString()))
                    {
                        if (this._BTag.Expression.IndexOf('#') == -1)
                        {
                            if (this._BTag.Expression != "?????")
                            {
                                _BTag.InUndoRedo = true; _BTag.Expression = "@" + _BTag.Expression; _BTag.InUndoRedo = false;
                            }
                        }
                    }
                }
                this.SetChanged("Tag");
            }
        }


        /// <summary>
        /// Forwards a child's changing notice under the name "ToggleButton" for the toggle and
        /// "BTag" for the tag.
        /// </summary>
        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == this._ToggleButtonBool)
            {
                this.SetChanging("ToggleButton");
                return;
            }
            if (obj == this._BTag)
            {
                this.SetChanging("BTag");
            }
        }


        /// <summary>
        /// Lock-free add and remove: each pass builds the new combined delegate from a snapshot,
        /// and CompareExchange stores it only if the field still holds that snapshot. If another
        /// thread changed the field meanwhile, the loop retries with the new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = this.propertyChanged;
                PropertyChangedEventHandler objA;
                do
                {
                    objA = handler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(objA, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, value2, objA);
                }
                while (objA != handler);
            }
            remove
            {
                PropertyChangedEventHandler handler = this.propertyChanged;
                PropertyChangedEventHandler objA;
                do
                {
                    objA = handler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(objA, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, value2, objA);
                }
                while (objA != handler);
            }
        }

        /// <summary>
        /// Reads the field once into the null check and again for the call; the handlers receive
        /// this object as sender.
        /// </summary>
        protected void SetChanged(string name)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Does nothing while LogicalCompiler.ValidatingApplication is set. Otherwise it first
        /// removes every handler whose method matches, so the same method ends up registered once.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            if (this.propertyChanged == null)
            {
                PropertyChanged += handler;
                return;
            }
            UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }

        /// <summary>
        /// Matching is by Method only, not by target, so a delegate for the same method bound to a
        /// different object is removed too. Each match is removed through the event's remove
        /// accessor while the loop walks the snapshot taken from GetInvocationList.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.propertyChanged == null)
            {
                return;
            }
            int i = 0;
            var invocationList = this.propertyChanged.GetInvocationList();
            while (i < invocationList.Length)
            {
                Delegate currrentHandler = invocationList[i];
                if (currrentHandler.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)currrentHandler;
                }
                i++;
            }
        }


        /// <summary>
        /// Same compare-and-swap pattern as PropertyChanged, applied to the changing event.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler handler = this.propertyChanging;
                PropertyChangingEventHandler objA;
                do
                {
                    objA = handler;
                    PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Combine(objA, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(ref this.propertyChanging, value2, objA);
                }
                while (objA != handler);
            }
            remove
            {
                PropertyChangingEventHandler handler = this.propertyChanging;
                PropertyChangingEventHandler objA;
                do
                {
                    objA = handler;
                    PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Remove(objA, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(ref this.propertyChanging, value2, objA);
                }
                while (objA != handler);
            }
        }

        protected void SetChanging(string name)
        {
            if (this.propertyChanging != null)
            {
                this.propertyChanging(this, new PropertyChangingEventArgs(name));
            }
        }

        /// <summary>
        /// Mirrors RegisterOnPropertyChanged: it is skipped during validation, and existing
        /// handlers with the same method are replaced.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            if (this.propertyChanging == null)
            {
                PropertyChanging += handler;
                return;
            }
            UnregisterOnPropertyChanging(handler);
            PropertyChanging += handler;
        }

        /// <summary>
        /// Mirrors UnregisterOnPropertyChanged: every handler whose method matches is removed,
        /// regardless of its target.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.propertyChanging == null)
            {
                return;
            }
            int i = 0;
            var invocationList = this.propertyChanging.GetInvocationList();
            while (i < invocationList.Length)
            {
                Delegate currrentHandler = invocationList[i];
                if (currrentHandler.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)currrentHandler;
                }
                i++;
            }
        }

        /// <summary>
        /// The constructor's fresh children are replaced by clones of this object's children. The
        /// copy is not wired, so SetNotificationChanges must be called on it before it relays
        /// anything.
        /// </summary>
        public object Clone()
        {
            GButtonToggleButton button = new GButtonToggleButton();
            button.ToggleButton = _ToggleButtonBool.Clone() as GPropBool;
            button.Tag = _BTag.Clone() as GPropEditTag;
            return button;
          
        }

        /// <summary>
        /// Acts as an equality test rather than an ordering. It returns 0 only when both children
        /// compare equal, and 1 for null, for another type, or for any difference.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            GButtonToggleButton button = obj as GButtonToggleButton;

            if (button == null)
            {
                return 1;
            }

            if (_ToggleButtonBool.CompareTo(button._ToggleButtonBool) != 0)
            {
                return 1;
            }

            if (_BTag.CompareTo(button._BTag) != 0)
            {
                return 1;
            }

            return 0;
        }



        /// <summary>
        /// Copies from another instance of this class; any other argument is ignored.
        /// "ToggleButton" copies only the toggle. Any other non-empty name copies nothing, and a
        /// null or empty name copies both children.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GButtonToggleButton button = newValue as GButtonToggleButton;
            if (button == null)
            {
                return;
            }
            if (propertyName == "ToggleButton")
            {
                _ToggleButtonBool.SetValue(button._ToggleButtonBool, propertyName);
                return;
            }
            // The tag is copied under the name "Tag".
            if (propertyName == "Tag")
            {
                _BTag.SetValue(button._BTag, propertyName);
                return;
            }
            if ((propertyName != null) && (propertyName.Length != 0))
            {
                return;
            }
            _ToggleButtonBool.SetValue(button._ToggleButtonBool, propertyName);
            _BTag.SetValue(button._BTag, propertyName);
        }

        /// <summary>
        /// Starts true. The setter raises a change only when the value actually differs.
        /// </summary>
        private bool _isCommonPropertyEqual = true;
        [ System.ComponentModel.Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get
            {
                return _isCommonPropertyEqual;
            }
            set
            {
                if (_isCommonPropertyEqual == value) { return; }
                _isCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// The field initializer sets true, and the constructor sets it to true again.
        /// </summary>
        private bool inUndoRedo = true;
        [System.ComponentModel.Browsable(false)]
        public bool InUndoRedo
        {
            get { return inUndoRedo; }
            set
            {
                if (inUndoRedo == value) { return; }
                inUndoRedo = value;
            }
        }

        /// <summary>
        /// Has an empty body, so no validation events are copied to the target.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// Performs no checks: it always returns true and never adds to errors.
        /// </summary>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }


        /// <summary>
        /// Always false.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool HasError
        {
            get { return false; }
        }


        /// <summary>
        /// Standard dispose pattern: it releases the children and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Guarded by _alreadyDispose, so a second call does nothing. The freshly created delegates
        /// work for unhooking because the children's Unregister methods match by method, not by
        /// delegate instance. Each child is then disposed and its field nulled.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_alreadyDispose) { return; }
            if (disposing)
            {
                if (_ToggleButtonBool != null)
                {
                    this._ToggleButtonBool.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                    this._ToggleButtonBool.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));

                    this._ToggleButtonBool.Dispose();
                }
                _ToggleButtonBool = null;


                if (_BTag != null)
                {
                    this._BTag.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                    this._BTag.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));

                    this._BTag.Dispose();
                }
                _BTag = null;
            }

            _alreadyDispose = true;
        }
        private bool _alreadyDispose;

        /// <summary>
        /// DataContractSerializer does not run the constructor, so children missing from the stream
        /// are recreated here. The tag's PropertyName and the toggle's Collapsed visibility are set
        /// again because the constructor did not run.
        /// </summary>
        [OnDeserialized]
        public void Deserialized(StreamingContext context)
        {
            if (_BTag == null)
            {
                _BTag = new GPropEditTag();
            }
            _BTag.PropertyName = "Tag";

            if (_ToggleButtonBool == null)
            {
                _ToggleButtonBool = new GPropBool();
            }
            _ToggleButtonBool.IsVisible = System.Windows.Visibility.Collapsed;
        }
    }
}
