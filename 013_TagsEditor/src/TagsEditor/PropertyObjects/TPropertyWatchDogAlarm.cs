/*
 * Shows a tag's watchdog alarm settings (an enabled flag, a time, a message and a priority) as
 * editor property objects and keeps them in step with the tag's watchdog alarm in both directions.
 * Edits made on the editor objects reach HandlePropertyChanged, which raises this object's
 * PropertyChanged and writes the new value into the alarm. Changes made on the alarm come back
 * through the callbacks that SetupTag registers. The alarm is reached through WatchDog, which
 * yields null when there is no tag or the tag's watchdog alarm is off, and in that state every
 * write to the alarm is skipped. Turning the flag on runs SetupTag again to push the editor values
 * into the alarm; turning it off runs DisableProperties before the tag's alarm is switched off.
 */
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Kernel.Alarm;
using Kernel.Tag;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace TagsEditor.PropertyObjects
{
    public class TPropertyWatchDogAlarm : INotifyPropertyChanged, INotifyPropertyChanging, IEnabledProperties, ICloneable, IComparable, Editors.PropertyObjects.ICommonTagProperty, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Null when the object is built with the parameterless constructor; the editors then only
        /// hold values and nothing is written anywhere.
        /// </summary>
        private Kernel.Tag.ITagNumeric mTag;
        private Editors.PropertyObjects.PropEditIntEnabled mWatchDogTime;
        private Editors.PropertyObjects.PropBool mIsWatchDogEnabled;
        private Editors.PropertyObjects.PropEditIntEnabled mWatchDogPriority;
        private Editors.PropertyObjects.PropEditEnabled mWatchDogMessage;
        /// <summary>
        /// Starts true. HandlePropertyChanged ignores notifications named IsCommonPropertyEqual
        /// that come from the child editors.
        /// </summary>
        private bool mIsCommonPropertyEqual = true;
        private bool mIsSampleProperty;
        /// <summary>
        /// Guards Dispose(bool) so its cleanup runs at most once.
        /// </summary>
        private bool mDisposed;

        [Order(0)]
        [AttributeDescription("Description_IsEnabled")]
        [AttributeDisplayName("DisplayName_IsEnabled")]
        public PropBool IsWatchDogEnabled
        {
            get
            {
                return this.mIsWatchDogEnabled;
            }
            set
            {
                // Replaces the editor object itself. When the alarm is active, the new flag is
                // copied into the alarm's IsEnabled before PropertyChanged is raised.
                this.mIsWatchDogEnabled = value;
                if (this.WatchDog != null)
                {
                    this.WatchDog.IsEnabled.ValueBool = value.Value;
                }
                SetChanged("IsWatchDogEnabled");
            }
        }

        [Order(1)]
        [AttributeDisplayName("DisplayName_Time")]
        [AttributeDescription("Description_Time")]
        public PropEditIntEnabled WatchDogTime
        {
            get
            {
                return this.mWatchDogTime;
            }
            set
            {
                // As with the flag, the whole editor is replaced, and its Value is written into
                // the alarm's Time only while WatchDog is non-null.
                this.mWatchDogTime = value;
                if (this.WatchDog != null)
                {
                    this.WatchDog.Time.ValueInt = value.Value;
                }
                SetChanged("WatchDogTime");
            }
        }

        [AttributeDisplayName("DisplayName_Message")]
        [AttributeDescription("Description_Message")]
        public PropEditEnabled WatchDogMessage
        {
            get
            {
                return this.mWatchDogMessage;
            }
            set
            {
                this.mWatchDogMessage = value;
                if (this.WatchDog != null)
                {
                    // The message goes through the editor's Text, not a Value as the other three
                    // do.
                    this.WatchDog.Message.ValueString = value.Text;
                }
                SetChanged("WatchDogMessage");
            }
        }

        [AttributeDisplayName("DisplayName_Priority")]
        [AttributeDescription("Description_Priority")]
        public PropEditIntEnabled WatchDogPriority
        {
            get
            {
                return this.mWatchDogPriority;
            }
            set
            {
                // Writes the priority into the alarm only while the alarm is active; otherwise the
                // value lives in the editor alone until SetupTag pushes it.
                this.mWatchDogPriority = value;
                if (this.WatchDog != null)
                {
                    this.WatchDog.Priority.ValueInt = value.Value;
                }
                SetChanged("WatchDogPriority");
            }
        }

        public TPropertyWatchDogAlarm()
        {
            // The flag editor must exist before SetupTag runs, because SetupTag reads its Value to
            // decide whether the other three editors are enabled.
            this.mIsWatchDogEnabled = new Editors.PropertyObjects.PropBool();
            SetupTag();
            this.mIsWatchDogEnabled.PropertyChanged += this.HandlePropertyChanged;
        }

        public TPropertyWatchDogAlarm(Kernel.Tag.ITagNumeric tag)
        {
            // A null tag is rejected here, so mTag is set for the rest of this constructor.
            if (tag == null) throw new ArgumentException("tag");
            this.mTag = tag;
            // The flag is read from the alarm only when the tag reports its watchdog alarm as on,
            // since WatchDog returns null otherwise.
            if (this.mTag.IsWatchDogAlarmEnabled)
            {
                this.mIsWatchDogEnabled = new Editors.PropertyObjects.PropBool();
                this.mIsWatchDogEnabled.Value = this.WatchDog.IsEnabled.ValueBool;
            }
            else
            {
                this.mIsWatchDogEnabled = new Editors.PropertyObjects.PropBool();
            }
            if (this.mTag != null)
            {
                SetupTag();
            }
            this.mIsWatchDogEnabled.PropertyChanged += this.HandlePropertyChanged;
        }

        /// <summary>
        /// Runs at construction and each time the flag is turned on. Each of priority, message and
        /// time is handled the same way: a missing editor is created and loaded from the alarm,
        /// while an existing editor writes its value into the alarm. On re-enable the editor values
        /// therefore win; for example, an editor time of 30 against an alarm time of 10 leaves the
        /// alarm at 30.
        /// </summary>
        private void SetupTag()
        {
            if (this.mWatchDogPriority == null)
            {
                this.mWatchDogPriority = new Editors.PropertyObjects.PropEditIntEnabled();
                if (this.WatchDog != null && this.WatchDog.Priority != null)
                {
                    this.mWatchDogPriority.Value = this.WatchDog.Priority.ValueInt;
                }
            }
            else if (this.WatchDog != null && this.WatchDog.Priority != null)
            {
                this.WatchDog.Priority.ValueInt = this.mWatchDogPriority.Value;
            }
            if (this.mWatchDogMessage == null)
            {
                // Message editors created or reused here always have AcceptReservedWords set to
                // true.
                this.mWatchDogMessage = new Editors.PropertyObjects.PropEditEnabled
                {
                    AcceptReservedWords = true,
                };
                if (this.WatchDog != null && this.WatchDog.Message != null)
                {
                    this.mWatchDogMessage.Text = this.WatchDog.Message.ValueString;
                }
            }
            else
            {
                this.mWatchDogMessage.AcceptReservedWords = true;
                if (this.WatchDog != null && this.WatchDog.Message != null)
                {
                    this.WatchDog.Message.ValueString = this.mWatchDogMessage.Text;
                }
            }
            if (this.mWatchDogTime == null)
            {
                this.mWatchDogTime = new Editors.PropertyObjects.PropEditIntEnabled();
                if (this.WatchDog != null && this.WatchDog.Time != null)
                {
                    this.mWatchDogTime.Value = this.WatchDog.Time.ValueInt;
                }
            }
            else if (this.WatchDog != null && this.WatchDog.Time != null)
            {
                this.WatchDog.Time.ValueInt = this.mWatchDogTime.Value;
            }

            // DisableProperties removes these three subscriptions, so editor edits stop reaching
            // the alarm until SetupTag runs again.
            this.mWatchDogPriority.PropertyChanged += this.HandlePropertyChanged;
            this.mWatchDogTime.PropertyChanged += this.HandlePropertyChanged;
            this.mWatchDogMessage.PropertyChanged += this.HandlePropertyChanged;

            // Pending changes to the alarm's time and enabled flag are caught before they happen
            // through the changing callbacks. Message and priority changes arrive afterwards
            // through the alarm's changed callback. Dispose removes all three.
            if (this.WatchDog != null)
            {
                this.WatchDog.Time.RegisterOnChanging(new PropertyChangingHandler(this.OnTagPropertyChanging));
                this.WatchDog.RegisterOnChanged(new PropertyChangedAlarmHandler(this.OnAlarmPropertyChanged));
                this.WatchDog.IsEnabled.RegisterOnChanging(new PropertyChangingHandler(this.OnTagPropertyChanging));
            }

            // The time, message and priority editors are enabled exactly when the flag editor is
            // true.
            if (this.mIsWatchDogEnabled.Value)
            {
                this.mWatchDogMessage.IsEnabled = true;
                this.mWatchDogPriority.IsEnabled = true;
                this.mWatchDogTime.IsEnabled = true;
            }
            else
            {
                this.mWatchDogMessage.IsEnabled = false;
                this.mWatchDogPriority.IsEnabled = false;
                this.mWatchDogTime.IsEnabled = false;
            }

            if (this.WatchDog != null)
            {
                // The three notifications below are raised while the alarm's CanPush is false, and
                // it is set back to true afterwards.
                this.WatchDog.CanPush = false;
            }
            SetChanged("WatchDogTime");
            SetChanged("WatchDogMessage");
            SetChanged("WatchDogPriority");
            if (this.WatchDog != null)
            {
                this.WatchDog.CanPush = true;
            }
        }

        /// <summary>
        /// Called while the tag's alarm is still on, so WatchDog is non-null here and the CanPush
        /// bracket reaches the alarm. The values stay in the editors for a later re-enable.
        /// </summary>
        private void DisableProperties()
        {
            this.mWatchDogPriority.PropertyChanged -= this.HandlePropertyChanged;
            this.mWatchDogTime.PropertyChanged -= this.HandlePropertyChanged;
            this.mWatchDogMessage.PropertyChanged -= this.HandlePropertyChanged;

            this.mWatchDogPriority.IsEnabled = false;
            this.mWatchDogTime.IsEnabled = false;
            this.mWatchDogMessage.IsEnabled = false;

            if (this.WatchDog != null)
            {
                this.WatchDog.CanPush = false;
            }
            SetChanged("WatchDogTime");
            SetChanged("WatchDogMessage");
            SetChanged("WatchDogPriority");
            if (this.WatchDog != null)
            {
                this.WatchDog.CanPush = true;
            }
        }

        /// <summary>
        /// Mirrors a pending change of the tag's alarm enabled flag or time into the matching
        /// editor; any other property is ignored, and the result is always true. It reads
        /// mTag.WatchDogAlarm directly rather than WatchDog. For example, a boxed 15 for Time
        /// becomes an editor time of 15 through Convert.ToInt32.
        /// </summary>
        private bool OnTagPropertyChanging(ITagProperty prop, int index, object newValue)
        {
            if (this.mTag.WatchDogAlarm.IsEnabled == prop)
            {
                this.mIsWatchDogEnabled.Value = Convert.ToBoolean(newValue);
            }
            else if (this.mTag.WatchDogAlarm.Time == prop)
            {
                this.mWatchDogTime.Value = Convert.ToInt32(newValue);
            }
            return true;
        }

        /// <summary>
        /// Copies the value passed as oldValue into the message or priority editor, chosen by the
        /// property name; other names are ignored, and the result is always true.
        /// </summary>
        private bool OnAlarmPropertyChanged(AbstractAlarm alarmState, string propertyName, object oldValue)
        {
            if (propertyName == "Message")
            {
                this.mWatchDogMessage.Text = oldValue.ToString();
            }
            else if (propertyName == "Priority")
            {
                this.mWatchDogPriority.Value = Convert.ToInt32(oldValue);
            }
            return true;
        }

        /// <summary>
        /// Central dispatcher for the four child editors. Each one raises this object's matching
        /// notification and, when the alarm is active, writes its value into the alarm.
        /// </summary>
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }

            if (sender == this.mIsWatchDogEnabled)
            {
                SetChanged("IsWatchDogEnabled");
                if (this.mIsWatchDogEnabled.Value == true)
                {
                    // IsWatchDogAlarmEnabled is set first because WatchDog returns null until the
                    // tag reports the alarm as on, and the next line depends on WatchDog.
                    if (this.mTag != null)
                    {
                        this.mTag.IsWatchDogAlarmEnabled = true;
                        this.WatchDog.IsEnabled.ValueBool = true;
                    }
                    // The editors already exist here, so SetupTag pushes their values into the
                    // alarm, registers the alarm callbacks and enables the editors.
                    SetupTag();
                }
                else if (this.mTag == null || this.mTag.IsWatchDogAlarmEnabled)
                {
                    // Runs before the tag is switched off so that WatchDog still returns the alarm
                    // for the CanPush bracket.
                    DisableProperties();
                    if (this.mTag != null)
                    {
                        this.mTag.IsWatchDogAlarmEnabled = false;
                        if (this.mTag.WatchDogAlarm != null)
                        {
                            // Goes through mTag.WatchDogAlarm because WatchDog already returns
                            // null once the tag is off.
                            this.mTag.WatchDogAlarm.IsEnabled.ValueBool = false;
                        }
                    }
                }
            }
            else if (sender == this.mWatchDogTime)
            {
                // While the alarm is inactive, only the notification is raised and the new time
                // stays in the editor.
                SetChanged("WatchDogTime");
                if (WatchDog != null)
                {
                    WatchDog.Time.ValueInt = this.mWatchDogTime.Value;
                }
            }
            else if (sender == this.mWatchDogPriority)
            {
                SetChanged("WatchDogPriority");
                if (WatchDog != null)
                {
                    WatchDog.Priority.ValueInt = this.mWatchDogPriority.Value;
                }
            }
            else if (sender == this.mWatchDogMessage)
            {
                SetChanged("WatchDogMessage");
                if (WatchDog != null)
                {
                    WatchDog.Message.ValueString = this.mWatchDogMessage.Text;
                }
            }
        }

        #region ICommonTagProperty

        /// <summary>
        /// Returns the alarm only when a tag is present and its watchdog alarm is switched on;
        /// otherwise it returns null.
        /// </summary>
        private Kernel.Alarm.IWatchDogAlarm WatchDog
        {
            get
            {
                if (this.mTag == null)
                    return null;
                if (!this.mTag.IsWatchDogAlarmEnabled)
                    return null;
                return this.mTag.WatchDogAlarm;
            }
        }

        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get
            {
                return this.mIsCommonPropertyEqual;
            }
            set
            {
                // Raises the notification only on a real change, so setting the same value twice
                // is silent.
                if (mIsCommonPropertyEqual == value) return;
                this.mIsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        [Browsable(false)]
        public virtual bool IsSampleProperty
        {
            get
            {
                return this.mIsSampleProperty;
            }
            set
            {
                this.mIsSampleProperty = value;
            }
        }

        /// <summary>
        /// Lists the public properties of the runtime type whose type implements IPropertyEnabled.
        /// Because GetType is used, properties added by a subclass are included too.
        /// </summary>
        public List<string> GetPropertiesNamesToEnabled()
        {
            return this.GetType().GetProperties().Cast<PropertyInfo>()
                .Where(oProperty => oProperty.PropertyType.GetInterfaces().Contains(typeof(IPropertyEnabled)))
                .Select(oProperty => oProperty.Name)
                .ToList();
        }

        /// <summary>
        /// Matches property types that are exactly PropBool. In this class that is only
        /// IsWatchDogEnabled, so the result is that name unless a subclass adds another PropBool
        /// property, in which case it is an empty string.
        /// </summary>
        public virtual string GetIsEnabledPropertyName()
        {
            var lstPropertiesName = this.GetType().GetProperties().Cast<PropertyInfo>()
                               .Where(oProperty => oProperty.PropertyType == typeof(PropBool))
                               .Select(oProperty => oProperty.Name)
                               .ToList();

            if (lstPropertiesName.Count == 1)
                return lstPropertiesName[0];

            return "";
        }

        #endregion
        #region Properties
        [Browsable(false)]
        public bool IsEnabled
        {
            get
            {
                return this.mIsWatchDogEnabled.Value;
            }
            // Sets the flag editor's Value and then enables or disables the other three editors to
            // match it.
            set
            {
                this.mIsWatchDogEnabled.Value = value;
                if (this.mIsWatchDogEnabled.Value)
                {
                    this.mWatchDogMessage.IsEnabled = true;
                    this.mWatchDogPriority.IsEnabled = true;
                    this.mWatchDogTime.IsEnabled = true;
                }
                else
                {
                    this.mWatchDogTime.IsEnabled = false;
                    this.mWatchDogMessage.IsEnabled = false;
                    this.mWatchDogPriority.IsEnabled = false;
                }
            }
        }
        #endregion
        #region Dispose

        /// <summary>
        /// Runs the managed cleanup and tells the garbage collector not to finalize this object.
        /// </summary>
        public virtual void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The alarm callbacks are removed first, because they write into the fields that are
        /// disposed and nulled below. They are removed whenever the tag has a watchdog alarm at
        /// dispose time. A second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!mDisposed)
            {

                if (disposing)
                {
                    if (this.mTag != null && this.mTag.WatchDogAlarm != null)
                    {
                        this.mTag.WatchDogAlarm.Time.UnregisterOnChanging(new PropertyChangingHandler(this.OnTagPropertyChanging));
                        this.mTag.WatchDogAlarm.UnregisterOnChanged(new PropertyChangedAlarmHandler(this.OnAlarmPropertyChanged));
                        this.mTag.WatchDogAlarm.IsEnabled.UnregisterOnChanging(new PropertyChangingHandler(this.OnTagPropertyChanging));
                    }
                    if (this.mWatchDogTime != null)
                    {
                        mWatchDogTime.Dispose();
                        mWatchDogTime = null;
                    }
                    if (this.mIsWatchDogEnabled != null)
                    {
                        mIsWatchDogEnabled.Dispose();
                        mIsWatchDogEnabled = null;
                    }
                    if (this.mWatchDogPriority != null)
                    {
                        mWatchDogPriority.Dispose();
                        mWatchDogPriority = null;
                    }
                    if (this.mWatchDogMessage != null)
                    {
                        this.mWatchDogMessage.Dispose();
                        this.mWatchDogMessage = null;
                    }
                }


                // Set even when disposing is false, so a later Dispose(true) skips the managed
                // cleanup.
                mDisposed = true;

            }
        }
        #endregion
        #region IComparable Members

        /// <summary>
        /// Acts as an equality test rather than an ordering. It returns 0 only when obj is a
        /// TPropertyWatchDogAlarm whose flag, time, message and priority editors each compare equal
        /// to this one's, checked in that order. Any other case, including null, returns 1 and
        /// never a negative value.
        /// </summary>
        public int CompareTo(object obj)
        {
            TPropertyWatchDogAlarm oPropertyWatchDog = obj as TPropertyWatchDogAlarm;
            if (oPropertyWatchDog != null)
            {
                if (oPropertyWatchDog.IsWatchDogEnabled.CompareTo(this.IsWatchDogEnabled) == 0)
                {
                    if (oPropertyWatchDog.WatchDogTime.CompareTo(this.WatchDogTime) == 0)
                    {
                        if (oPropertyWatchDog.WatchDogMessage.CompareTo(this.WatchDogMessage) == 0)
                        {
                            if (oPropertyWatchDog.WatchDogPriority.CompareTo(this.WatchDogPriority) == 0)
                            {
                                return 0;
                            }
                        }
                    }
                }
            }
            return 1;
        }

        #endregion

        #region ISetValue Members

        /// <summary>
        /// Copies one named setting from another instance by calling the child editor's own
        /// SetValue with "Value", or "Text" for the message. If newValue is not a
        /// TPropertyWatchDogAlarm, or the name is unknown, this object is left unchanged.
        /// </summary>
        public virtual void SetValue(object newValue, string propertyName)
        {
            TPropertyWatchDogAlarm groupsProperties = newValue as TPropertyWatchDogAlarm;
            if (groupsProperties == null) return;
            switch (propertyName)
            {
                case "IsWatchDogEnabled":
                    this.mIsWatchDogEnabled.SetValue(groupsProperties.mIsWatchDogEnabled, "Value");
                    break;

                case "WatchDogTime":
                    this.mWatchDogTime.SetValue(groupsProperties.mWatchDogTime, "Value");
                    break;
                case "WatchDogMessage":
                    this.mWatchDogMessage.SetValue(groupsProperties.mWatchDogMessage, "Text");
                    break;
                case "WatchDogPriority":
                    this.mWatchDogPriority.SetValue(groupsProperties.mWatchDogPriority, "Value");
                    break;
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public object Clone()
        {
            object oTPropertyWatchDog;
            // Activator.CreateInstance needs a public parameterless constructor on the runtime
            // type. The copy has no tag and receives only the four editor values, not the sample
            // or common-equality flags.
            oTPropertyWatchDog = Activator.CreateInstance(this.GetType());
            ((TPropertyWatchDogAlarm)oTPropertyWatchDog).IsWatchDogEnabled.Value = this.IsWatchDogEnabled.Value;
            ((TPropertyWatchDogAlarm)oTPropertyWatchDog).WatchDogTime.Value = this.WatchDogTime.Value;
            ((TPropertyWatchDogAlarm)oTPropertyWatchDog).WatchDogMessage.Text = this.WatchDogMessage.Text;
            ((TPropertyWatchDogAlarm)oTPropertyWatchDog).WatchDogPriority.Value = this.WatchDogPriority.Value;

            return oTPropertyWatchDog;
        }

        #endregion

        /// <summary>
        /// Always reads as null, and assignments are ignored.
        /// </summary>
        [Browsable(false)]
        public string LayoutValue
        {
            get
            {
                return null;
            }
            set
            {
                return;
            }
        }

        #region IObservableProperty

        /// <summary>
        /// Raises PropertyChanged only when there is at least one subscriber.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (PropertyChanged == null)
            {
                return;
            }

            PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Keeps at most one subscription per handler method by removing earlier ones with the same
        /// Method first. Matching is by method alone, so a subscription of the same method on a
        /// different target is replaced as well.
        /// </summary>
        public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged == null)
            {
                this.PropertyChanged += handler;
                return;
            }
            this.UnregisterOnPropertyChanged(handler);
            this.PropertyChanged += handler;
        }

        public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged == null)
                return;

            // After each removal the invocation list is read again and the scan restarts from
            // index 0 (i is set to -1 before the loop's increment), because the old snapshot no
            // longer matches the event.
            Delegate[] delegatelist = this.PropertyChanged.GetInvocationList();
            for (int i = 0; i < delegatelist.Length; i++)
            {
                Delegate d = delegatelist[i];
                if (d.Method == handler.Method)
                {
                    this.PropertyChanged -= (PropertyChangedEventHandler)d;
                    delegatelist = this.PropertyChanged == null ? new Delegate[0] : this.PropertyChanged.GetInvocationList();
                    i = -1;
                }
            }
        }

        #endregion

        #region IObservablePropertySet

        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Raises PropertyChanging only when there is at least one subscriber.
        /// </summary>
        protected void SetChanging(string prop)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(prop));
            }
        }

        /// <summary>
        /// Follows the same one-per-method rule as RegisterOnPropertyChanged, but removes matches
        /// using a single snapshot of the invocation list instead of re-reading it.
        /// </summary>
        public void RegisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
            {
                PropertyChanging += handler;
            }
            else
            {
                Delegate[] delegatelist = PropertyChanging.GetInvocationList();
                for (int i = 0; i < delegatelist.Length; i++)
                {
                    Delegate d = delegatelist[i];
                    if (d.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)d;
                    }
                }
                PropertyChanging += handler;
            }
        }

        /// <summary>
        /// Removes every subscription whose method matches the handler's method, whatever its
        /// target; with no subscribers it does nothing.
        /// </summary>
        public void UnregisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                Delegate[] delegatelist = PropertyChanging.GetInvocationList();
                for (int i = 0; i < delegatelist.Length; i++)
                {
                    Delegate d = delegatelist[i];
                    if (d.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)d;
                    }
                }
            }
        }
        #endregion


    }
}
