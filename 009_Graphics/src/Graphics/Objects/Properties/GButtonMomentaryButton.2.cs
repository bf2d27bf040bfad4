/*
 * Holds the settings of a momentary button: a hidden on/off flag, a tag, and the "Pressed" and
 * "NotPressed" expressions, defaulting to "1" and "0", all of them serialized through
 * DataContract. Changes raised by the four child objects come in through ProcessPropertyChanged
 * and ProcessPropertyChanging, which forward them under this object's own property names. The
 * flag's value turns the enabled state of the other three on or off. A plain tag name is given an
 * '@' prefix as it is edited. Those handlers run only after SetNotificationChanges has wired the
 * children. Dispose unwires them and releases the children.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Graphics.Objects.Properties
{
    #region Properties - Class GButtonMomentaryButton

    [DataContract(Name = "GButtonMomentaryButton", Namespace = "Graphics.Objects")]
    public class GButtonMomentaryButton : INotifyPropertyChanged, INotifyPropertyChanging, System.ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDisposable
    {
        #region Fields

        /// <summary>
        /// The serialized name is "ToggleButton", not the field name, so renaming the attribute
        /// would stop existing saved data from loading into this field.
        /// </summary>
        [DataMember(Name = "ToggleButton", IsRequired = false)]
        private GPropBool mMomentaryButton = new GPropBool();

        [DataMember(Name = "Tag", IsRequired = false)]
        private GPropEditTag mTag = new GPropEditTag();

        [DataMember(Name = "Pressed", IsRequired = false)]
        private GExpr mPressed = new GExpr();

        [DataMember(Name = "NotPressed", IsRequired = false)]
        private GExpr mNotPressed = new GExpr();

        /// <summary>
        /// While true, tag edits are still processed but no "Tag" change is forwarded to listeners
        /// of this object.
        /// </summary>
        private bool mUpdatingTag = false;

        #endregion

        #region Properties

        [AttributeTooltip("")]
        [AttributeDescription("Description_MomentaryButton")]
        [AttributeDisplayName("DisplayName_MomentaryButton")]
        [Order(0)]
        public GPropBool MomentaryButton
        {
            get { return this.mMomentaryButton; }
            set { this.mMomentaryButton = value; }
        }

        [AttributeTooltip("PropertyGrid_Config_ButtonMomentary_Tag")]
        [AttributeDescription("Description_Tag")]
        [Order(1)]
        [AttributeDisplayName("DisplayName_Tag")]
        public GPropEditTag Tag
        {
            get { return this.mTag; }
            set { this.mTag = value; }
        }

        [AttributeDisplayName("DisplayName_Pressed")]
        [AttributeDescription("Description_Pressed")]
        [AttributeTooltip("PropertyGrid_Config_ButtonMomentary_Pressed")]
        [Order(2)]
        public GExpr Pressed
        {
            get { return this.mPressed; }
            set { this.mPressed = value; }
        }

        [Order(3)]
        [AttributeTooltip("PropertyGrid_Config_ButtonMomentary_NotPressed")]
        [AttributeDisplayName("DisplayName_NotPressed")]
        [AttributeDescription("Description_NotPressed")]
        public GExpr NotPressed
        {
            get { return this.mNotPressed; }
            set { this.mNotPressed = value; }
        }

        [Browsable(false)]
        public bool UpdatingTag
        {
            get { return mUpdatingTag; }
            set { mUpdatingTag = value; }
        }

        #endregion

        #region Construction

        /// <summary>
        /// The flag is hidden from the property grid. Pressed and NotPressed get the defaults "1"
        /// and "0" with autocomplete off, and the flag's current value then sets whether the other
        /// three are enabled.
        /// </summary>
        public GButtonMomentaryButton()
        {
            mMomentaryButton.IsVisible = Visibility.Collapsed;
            mTag.PropertyName = "Tag";
            mPressed.PropertyName = "Pressed";
            mPressed.Expression = "1";
            mPressed.ShowAutoComplete = false;
            mNotPressed.PropertyName = "NotPressed";
            mNotPressed.Expression = "0";
            mNotPressed.ShowAutoComplete = false;
            UpdateIsEnabled(mMomentaryButton.Value);
        }

        /// <summary>
        /// The flag itself is never disabled here, so it stays editable and can switch the other
        /// three back on.
        /// </summary>
        public void UpdateIsEnabled(bool isEnabled)
        {
            mPressed.IsEnabled = isEnabled;
            mTag.IsEnabled = isEnabled;
            mNotPressed.IsEnabled = isEnabled;
        }

        #endregion

        #region Notification

        /// <summary>
        /// Besides the registration below, this flag also gates the '@' prefixing of tag
        /// expressions in ProcessPropertyChanged.
        /// </summary>
        private bool mSubscribed = false;

        /// <summary>
        /// Changed handlers are always registered, while changing handlers and the tag '@'
        /// prefixing apply only when called with false. Calling this again does not stack handlers,
        /// because each child's Register method first removes any handler with the same method.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            mSubscribed = subscribed;
            mMomentaryButton.RegisterOnPropertyChanged(ProcessPropertyChanged);
            mTag.RegisterOnPropertyChanged(ProcessPropertyChanged);
            mPressed.RegisterOnPropertyChanged(ProcessPropertyChanged);
            mNotPressed.RegisterOnPropertyChanged(ProcessPropertyChanged);

            if (!mSubscribed)
            {
                mMomentaryButton.RegisterOnPropertyChanging(ProcessPropertyChanging);
                mTag.RegisterOnPropertyChanging(ProcessPropertyChanging);
                mPressed.RegisterOnPropertyChanging(ProcessPropertyChanging);
                mNotPressed.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }
        }

        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Notifications about comparison state and errors from a child are dropped so they do
            // not show up as edits of this object.
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }
            if (e.PropertyName == "Error")
                return;
            if (obj == mNotPressed) { SetChanged("NotPressed"); }
            // Toggling the flag re-enables or disables the dependent fields and reports "Tag" as
            // well, so views bound to the tag refresh their enabled state.
            if (obj == mMomentaryButton) 
            {
                UpdateIsEnabled(mMomentaryButton.Value);
                SetChanged("Tag");
                SetChanged("MomentaryButton");
            }
            if (obj == mPressed) { SetChanged("Pressed"); }
            if (obj == mTag)
            {
                // A bare tag name gets an '@' prefix: "Motor1" becomes "@Motor1". Text that
                // already starts with '@', contains '#', is empty or is exactly "?????" is left
                // unchanged.
                if (!mSubscribed)
                {
                    if (!string.IsNullOrEmpty(mTag.Expression))
                    {
                        if (!mTag.Expression.StartsWith('@'.ToString()))
                        {
                            if (mTag.Expression.IndexOf('#') == -1)
                            {
                                if (mTag.Expression != "?????")
                                {
                                    // The rewrite is wrapped in InUndoRedo on the tag. If the
                                    // assignment raises another change, the second pass sees the
                                    // leading '@' and does not prefix again.
                                    mTag.InUndoRedo = true;
                                    mTag.Expression = '@' + mTag.Expression;
                                    mTag.InUndoRedo = false;
                                }
                            }
                        }
                    }
                }
                if (!mUpdatingTag)
                {
                    SetChanged("Tag");
                }
            }
        }

        /// <summary>
        /// Each child's pending change is forwarded under this object's matching property name, and
        /// unknown senders are ignored. This handler is only wired when SetNotificationChanges was
        /// called with false.
        /// </summary>
        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == mMomentaryButton) { SetChanging("MomentaryButton"); }
            if (obj == mPressed) { SetChanging("Pressed"); }
            if (obj == mTag) { SetChanging("Tag"); }
            if (obj == mNotPressed) 
            {
                SetChanging("NotPressed");
            }
        }

        /// <summary>
        /// Runs after data-contract deserialization. It rebuilds any child missing from the stored
        /// data and restores settings the constructor would have made. Only a rebuilt Pressed or
        /// NotPressed gets its default "1" or "0"; loaded expressions are kept.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            if (mMomentaryButton == null)
            {
                mMomentaryButton = new GPropBool();
            }
            mMomentaryButton.IsVisible = Visibility.Collapsed;
            if (mTag == null)
            {
                mTag = new GPropEditTag();
            }
            mTag.PropertyName = "Tag";
            if (mPressed == null)
            {
                mPressed = new GExpr();
                mPressed.Expression = "1";
            }
            mPressed.PropertyName = "Pressed";
            // Both expression fields follow the loaded flag value here, which has the same effect
            // as UpdateIsEnabled has for them.
            mPressed.IsEnabled = mMomentaryButton.Value;
            mPressed.ShowAutoComplete = false;
            if (mNotPressed == null)
            {
                mNotPressed = new GExpr();
                mNotPressed.Expression = "0";
            }
            mNotPressed.PropertyName = "NotPressed";
            mNotPressed.IsEnabled = mMomentaryButton.Value;
            mNotPressed.ShowAutoComplete = false;
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Does nothing while LogicalCompiler.ValidatingApplication is set. Otherwise any handler
        /// whose method matches is removed first, so each method is attached at most once.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (PropertyChanged == null)
                {
                    PropertyChanged += handler;
                }
                else
                {
                    UnregisterOnPropertyChanged(handler);
                    PropertyChanged += handler;
                }
            }
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
            {
                Delegate[] delArray = PropertyChanged.GetInvocationList();
                for (int i = 0; i < delArray.Length; i++)
                {
                    Delegate del = delArray[i];
                    // Handlers are matched by method only, not by target instance. Another
                    // object's handler using the same method is therefore also removed.
                    if (del.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)del;
                    }
                }
            }
        }

        #endregion

        #region INotifyPropertyChanging Members

        public event PropertyChangingEventHandler PropertyChanging;

        protected void SetChanging(string name)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new PropertyChangingEventArgs(name));
        }

        /// <summary>
        /// Same rule as RegisterOnPropertyChanged: skipped during application validation, and one
        /// handler per method.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (!LogicalCompiler.ValidatingApplication)
                if (PropertyChanging == null)
                {
                    PropertyChanging += handler;
                }
                else
                {
                    UnregisterOnPropertyChanging(handler);
                    PropertyChanging += handler;
                }
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                foreach (Delegate dele in PropertyChanging.GetInvocationList())
                {
                    if (dele.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)dele;
                    }
                }
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// The new instance starts with constructor defaults, and its children are then replaced
        /// with clones. Event subscriptions are not copied, so the clone forwards nothing until
        /// SetNotificationChanges is called on it.
        /// </summary>
        public object Clone()
        {
            GButtonMomentaryButton graphic = new GButtonMomentaryButton();
            graphic.MomentaryButton = mMomentaryButton.Clone() as GPropBool;
            graphic.Tag = mTag.Clone() as GPropEditTag;
            graphic.Pressed = mPressed.Clone() as GExpr;
            graphic.NotPressed = mNotPressed.Clone() as GExpr;
            return graphic;
        }
        #endregion

        #region IComparable methods

        /// <summary>
        /// Serves as an equality test rather than an ordering. It returns 0 only when all four
        /// children compare equal and 1 for any difference or for an object of another type. Any
        /// exception is swallowed and reported as 0, meaning equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            try
            {
                GButtonMomentaryButton compare = obj as GButtonMomentaryButton;
                if (compare != null)
                {
                    if (this.mMomentaryButton.CompareTo(compare.mMomentaryButton) != 0) return 1;
                    if (this.mTag.CompareTo(compare.mTag) != 0) return 1;
                    if (this.mPressed.CompareTo(compare.mPressed) != 0) return 1;
                    if (this.mNotPressed.CompareTo(compare.mNotPressed) != 0) return 1;
                    return 0;
                }
                return 1;
            }
            catch { return 0; }
        }
        #endregion

        #region Setting methods

        /// <summary>
        /// A null or mismatched newValue is ignored. An empty or null propertyName copies only the
        /// flag and the tag, while a named property copies just that one child. Exceptions from the
        /// children are swallowed.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GButtonMomentaryButton arg = newValue as GButtonMomentaryButton;
            try
            {
                if (arg == null) 
                    return;

                if (propertyName == null || propertyName == string.Empty)
                {
                    this.mMomentaryButton.SetValue(arg.mMomentaryButton, propertyName);
                    this.mTag.SetValue(arg.mTag, propertyName);
                }
                else
                {
                    if (propertyName == "MomentaryButton") mMomentaryButton.SetValue(arg.mMomentaryButton, propertyName);
                    if (propertyName == "Tag")
                    {
                        mTag.SetValue(arg.mTag, propertyName);
                    }
                    if (propertyName == "Pressed") mPressed.SetValue(arg.mPressed, propertyName);
                    if (propertyName == "NotPressed") mNotPressed.SetValue(arg.mNotPressed, propertyName);
                }
            }
            catch { }
        }

        #endregion

        #region Is Common Methods

        private bool m_isCommonPropertyEqual = true;
        /// <summary>
        /// Starts as true, unlike the tag's own InUndoRedo, which ProcessPropertyChanged sets and
        /// clears around the '@' rewrite.
        /// </summary>
        private bool m_bInUndoRedo = true;

        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get { return m_isCommonPropertyEqual; }
            set
            {
                // The notification fires only on an actual change, so setting the same value twice
                // raises nothing.
                if (m_isCommonPropertyEqual != value)
                {
                    m_isCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        [Browsable(false)]
        public bool InUndoRedo
        {
            get { return m_bInUndoRedo; }
            set 
            { 
                if (m_bInUndoRedo != value)
                {
                    m_bInUndoRedo = value;
                }
            }
        }

        /// <summary>
        /// Nothing to copy, since this object attaches no validation events of its own.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject) {}

        /// <summary>
        /// Always returns true and leaves errors untouched, so any checking is left to the
        /// children.
        /// </summary>
        public bool Validate(string text,
                             ref List<Kernel.Messages.MessageData> errors,
                             string propertyName = "",
                             string objectName = "",
                             string fileName = "",
                             string filePath = "")
        {
            return true;
        }

        #region IHasError Members

        [Browsable(false)]
        public bool HasError
        {
            get { return false; }
        }

        #endregion

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool mDisposed = false;

        /// <summary>
        /// The mDisposed guard makes repeated calls no-ops. Each child is unwired from both
        /// handlers before being disposed and set to null, so after disposal the child properties
        /// return null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (mDisposed) return;
            if (disposing)
            {
                if (mMomentaryButton != null)
                {
                    mMomentaryButton.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    mMomentaryButton.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    mMomentaryButton.Dispose();
                    mMomentaryButton = null;
                }

                if (mTag != null)
                {
                    mTag.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    mTag.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    mTag.Dispose();
                    mTag = null;
                }

                if (mPressed != null)
                {
                    mPressed.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    mPressed.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    mPressed.Dispose(); 
                    mPressed = null;
                }

                if (mNotPressed != null)
                {
                    mNotPressed.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    mNotPressed.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    mNotPressed.Dispose();
                    mNotPressed = null;
                }
            }
            mDisposed = true;
        }
        #endregion
    }

    #endregion
}
