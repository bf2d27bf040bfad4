/*
 * Wraps one side of a tag's boolean alarm (the true side or the false side) as an editor property
 * object with three editable fields: an enabled flag, a message and a priority. Edits to the
 * fields raise this object's PropertyChanging and PropertyChanged under names chosen by the
 * wrapped side, and the new values are written into the tag's alarm. Changes made on the alarm
 * side flow back into the fields through OnAlarmChanged and OnAlarmPropertyChanging. Toggling the
 * enabled flag turns the tag's alarm for that side on or off, then either re-runs InitializeFields
 * to reconnect and push the values or runs DisableFields. Alarm is recomputed on every access from
 * the tag and the side, so it is null whenever the tag's flag for that side is off, and Dispose
 * detaches the callbacks hooked in the constructors and InitializeFields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using Editors;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;

namespace TagsEditor.PropertyObjects
{
    /// <summary>
    /// Holds the tag binding in m_oTag and m_nAlarm, plus three field objects whose own events are
    /// relayed through this object's events.
    /// </summary>
    public class TPropertyBooleanAlarm :
        INotifyPropertyChanged,
        IEnabledProperties,
        ICloneable,
        IComparable,
        ICommonTagProperty,
        IDisposable
    {
        #region Members
        /// <summary>
        /// The tag whose boolean alarm is edited; it is null only when the object is built through
        /// the parameterless constructor, and then Alarm is always null.
        /// </summary>
        protected ITagBool m_oTag;
        /// <summary>
        /// Which side of the tag's boolean alarm is wrapped; the second constructor accepts only
        /// AlarmTrue or AlarmFalse, and every notification name is chosen from this value.
        /// </summary>
        private AlarmFields m_nAlarm;
        /// <summary>
        /// Local enabled flag; its change handler turns the tag's alarm for the wrapped side on or
        /// off.
        /// </summary>
        protected PropBool m_bIsEnabled;
        protected PropEditEnabled m_sMessage;
        protected PropEditIntEnabled m_nPriority;
        /// <summary>
        /// Starts true; only the IsCommonPropertyEqual setter changes it, and
        /// OnFieldPropertyChanged ignores the notification under that name.
        /// </summary>
        private bool m_bIsCommonPropertyEqual = true;
        private bool m_bIsSampleProperty;
        private bool m_bDisposed;
        #endregion //Members

        #region PropertyChanged
        /// <summary>
        /// Backing delegate for PropertyChanged, updated only through the add and remove accessors
        /// below.
        /// </summary>
        private PropertyChangedEventHandler mPropertyChanged;
        /// <summary>
        /// Hidden from property grids; the getter always returns null and the setter discards the
        /// value.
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
            }
        }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler oOldPropertyChanged;
                PropertyChangedEventHandler oNewPropertyChanged;
                // Retries until no other thread replaced the delegate between the read and the
                // compare-exchange, so concurrent subscriptions are not lost.
                do
                {
                    oOldPropertyChanged = mPropertyChanged;
                    oNewPropertyChanged = oOldPropertyChanged;
                    oNewPropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(oNewPropertyChanged, value);
                } while (Interlocked.CompareExchange<PropertyChangedEventHandler>(ref mPropertyChanged, oNewPropertyChanged, oOldPropertyChanged) != oOldPropertyChanged);
            }
            remove
            {
                PropertyChangedEventHandler oOldPropertyChanged;
                PropertyChangedEventHandler oNewPropertyChanged;
                // Same compare-and-swap retry as the add accessor, with Delegate.Remove in place
                // of Delegate.Combine.
                do
                {
                    oOldPropertyChanged = mPropertyChanged;
                    oNewPropertyChanged = oOldPropertyChanged;
                    oNewPropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(oNewPropertyChanged, value);
                } while (Interlocked.CompareExchange<PropertyChangedEventHandler>(ref mPropertyChanged, oNewPropertyChanged, oOldPropertyChanged) != oOldPropertyChanged);
            }
        }
        /// <summary>
        /// Raises PropertyChanged synchronously with this object as sender; does nothing when no
        /// handler is attached.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (mPropertyChanged != null)
            {
                mPropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        /// <summary>
        /// Removes every subscribed delegate whose Method equals the handler's method, then adds
        /// the handler, so registering the same method twice still leaves a single subscription.
        /// </summary>
        public virtual void RegisterOnPropertyChanged(
            PropertyChangedEventHandler handler)
        {
            if (mPropertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
            }
            PropertyChanged += handler;
        }
        public virtual void UnregisterOnPropertyChanged(
            PropertyChangedEventHandler handler)
        {
            if (mPropertyChanged == null)
            {
                return;
            }

            // Matching is by Method only, not by Target, so a delegate bound to another instance
            // with the same method is removed as well.
            Delegate[] arrDelegates = mPropertyChanged.GetInvocationList();

            for (int nIndex = 0; nIndex < arrDelegates.Length; nIndex++)
            {
                Delegate oDelegate = arrDelegates[nIndex];

                if (oDelegate.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)oDelegate;
                }
            }
        }
        #endregion //PropertyChanged

        #region PropertyChanging
        /// <summary>
        /// Backing delegate for PropertyChanging, updated only through the accessors below.
        /// </summary>
        private PropertyChangingEventHandler mPropertyChanging;
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler oOldPropertyChanging;
                PropertyChangingEventHandler oNewPropertyChanging;
                // Same compare-exchange retry loop as the add accessor of PropertyChanged.
                do
                {
                    oOldPropertyChanging = mPropertyChanging;
                    oNewPropertyChanging = oOldPropertyChanging;
                    oNewPropertyChanging = (PropertyChangingEventHandler)Delegate.Combine(oNewPropertyChanging, value);
                } while (Interlocked.CompareExchange<PropertyChangingEventHandler>(ref mPropertyChanging, oNewPropertyChanging, oOldPropertyChanging) != oOldPropertyChanging);
            }
            remove
            {
                PropertyChangingEventHandler oOldPropertyChanging;
                PropertyChangingEventHandler oNewPropertyChanging;
                do
                {
                    oOldPropertyChanging = mPropertyChanging;
                    oNewPropertyChanging = oOldPropertyChanging;
                    oNewPropertyChanging = (PropertyChangingEventHandler)Delegate.Remove(oNewPropertyChanging, value);
                } while (Interlocked.CompareExchange<PropertyChangingEventHandler>(ref mPropertyChanging, oNewPropertyChanging, oOldPropertyChanging) != oOldPropertyChanging);
            }
        }
        /// <summary>
        /// Raised before a field changes, under the same names later used for PropertyChanged.
        /// </summary>
        protected void SetChanging(string prop)
        {
            if (mPropertyChanging == null)
            {
                return;
            }
            mPropertyChanging(this, new PropertyChangingEventArgs(prop));
        }
        /// <summary>
        /// Same replace-then-add rule as RegisterOnPropertyChanged, applied to PropertyChanging.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (mPropertyChanging != null)
            {
                UnregisterOnPropertyChanging(handler);
            }
            PropertyChanging += handler;
        }
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (mPropertyChanging == null)
            {
                return;
            }

            // As in UnregisterOnPropertyChanged, every delegate with the same method is removed,
            // whatever its target.
            Delegate[] arrDelegates = mPropertyChanging.GetInvocationList();

            for (int nIndex = 0; nIndex < arrDelegates.Length; nIndex++)
            {
                Delegate oDelegate = arrDelegates[nIndex];

                if (oDelegate.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)oDelegate;
                }
            }
        }
        #endregion //PropertyChanging

        #region ctor
        /// <summary>
        /// Clone uses this constructor through Activator.CreateInstance; with no tag,
        /// InitializeFields creates empty fields and skips every alarm hook because Alarm is null.
        /// </summary>
        public TPropertyBooleanAlarm()
        {
            m_bIsEnabled = new PropBool();

            // Runs before handlers are attached to m_bIsEnabled, so creating the fields does not
            // reach OnFieldPropertyChanged through the enabled flag.
            InitializeFields();

            m_bIsEnabled.RegisterOnPropertyChanged(OnFieldPropertyChanged);
            m_bIsEnabled.RegisterOnPropertyChanging(OnFieldPropertyChanging);
        }
        /// <summary>
        /// Binds to one side of the tag's boolean alarm and seeds the fields from it.
        /// </summary>
        public TPropertyBooleanAlarm(ITagBool tag, AlarmFields eAlarm)
        {
            // Any other AlarmFields value is rejected; Alarm resolves only these two sides and
            // returns null for every other value.
            if ((eAlarm != AlarmFields.AlarmTrue) && (eAlarm != AlarmFields.AlarmFalse))
            {
                throw new ArgumentException("eAlarm");
            }

            if (tag == null)
            {
                throw new ArgumentException("tag");
            }
            m_oTag = tag;
            m_nAlarm = eAlarm;

            m_bIsEnabled = new PropBool();
            if (m_oTag != null)
            {
                // The enabled value is copied from the alarm only when the tag's flag for that
                // side is on; otherwise it keeps PropBool's default.
                if (eAlarm == AlarmFields.AlarmTrue)
                {
                    if (m_oTag.IsBooleanAlarmTrueEnabled)
                    {
                        // Alarm is non-null here because the flag for this side was just checked.
                        m_bIsEnabled.Value = ((IAlarmEnabled)Alarm).IsEnabled.ValueBool;
                    }
                }
                else if (eAlarm == AlarmFields.AlarmFalse)
                {
                    if (m_oTag.IsBooleanAlarmFalseEnabled)
                    {
                        m_bIsEnabled.Value = ((IAlarmEnabled)Alarm).IsEnabled.ValueBool;
                    }
                }

                // Both priority and message fields are still null here, so InitializeFields
                // creates them and copies the alarm's current values into them.
                InitializeFields();
            }
            // Attached only after the initial value was copied, so seeding m_bIsEnabled raises
            // nothing through this object.
            m_bIsEnabled.RegisterOnPropertyChanged(OnFieldPropertyChanged);
            m_bIsEnabled.RegisterOnPropertyChanging(OnFieldPropertyChanging);
        }
        /// <summary>
        /// Works in two modes: on the first call the fields are null and are created from the
        /// alarm's values; on later calls, made by OnFieldPropertyChanged after enabling, the
        /// existing field values are written into the alarm instead. It then attaches handlers,
        /// sets field editability from m_bIsEnabled and announces the message and priority names.
        /// </summary>
        private void InitializeFields()
        {
            if (m_nPriority == null)
            {
                m_nPriority = new PropEditIntEnabled();
                if (Alarm != null)
                {
                    if (((IAlarm)Alarm).Priority != null)
                    {
                        // Example: an alarm priority of 5 becomes m_nPriority.Value 5; when Alarm
                        // is null, the field keeps its default value.
                        m_nPriority.Value = ((IAlarm)Alarm).Priority.ValueInt;
                    }
                }
            }
            else if (Alarm != null)
            {
                // Pushes the value the field already holds into the alarm, so re-enabling keeps
                // the editor's priority rather than the alarm's.
                if (((IAlarm)Alarm).Priority != null)
                {
                    ((IAlarm)Alarm).Priority.ValueInt = m_nPriority.Value;
                }
            }

            if (m_sMessage == null)
            {
                m_sMessage = new PropEditEnabled();
                // Set in both branches, so the flag holds whether the field is new or reused.
                m_sMessage.AcceptReservedWords = true;
                if (Alarm != null)
                {
                    if (((IAlarm)Alarm).Message != null)
                    {
                        m_sMessage.Text = ((IAlarm)Alarm).Message.ValueString;
                    }
                }
            }
            else
            {
                m_sMessage.AcceptReservedWords = true;
                if (Alarm != null)
                {
                    if (((IAlarm)Alarm).Message != null)
                    {
                        ((IAlarm)Alarm).Message.ValueString = m_sMessage.Text;
                    }
                }
            }

            // Connects field edits to OnFieldPropertyChanged and OnFieldPropertyChanging;
            // DisableFields detaches the same four registrations.
            m_nPriority.RegisterOnPropertyChanged(OnFieldPropertyChanged);
            m_sMessage.RegisterOnPropertyChanged(OnFieldPropertyChanged);
            m_nPriority.RegisterOnPropertyChanging(OnFieldPropertyChanging);
            m_sMessage.RegisterOnPropertyChanging(OnFieldPropertyChanging);

            // Hooks the alarm's IsEnabled, Priority and Message for changes coming from the alarm
            // side, and the alarm itself for OnAlarmChanged; Dispose detaches these through the
            // same Alarm lookup.
            if (Alarm != null)
            {
                ((IAlarmEnabled)Alarm).IsEnabled.RegisterOnChanging(OnAlarmPropertyChanging);
                ((IAlarm)Alarm).Priority.RegisterOnChanging(OnAlarmPropertyChanging);
                ((IAlarm)Alarm).Message.RegisterOnChanging(OnAlarmPropertyChanging);

                ((IAlarm)Alarm).RegisterOnChanged(OnAlarmChanged);
            }

            // Field editability follows the local enabled flag, not whether Alarm currently
            // exists.
            if (m_bIsEnabled.Value)
            {
                m_nPriority.IsEnabled = true;
                m_sMessage.IsEnabled = true;
            }
            else
            {
                m_nPriority.IsEnabled = false;
                m_sMessage.IsEnabled = false;
            }

            // CanPush is switched off only for the span of the notifications below and restored
            // right after; DisableFields uses the same bracket.
            if (Alarm != null)
            {
                Alarm.CanPush = false;
            }

            // AlarmTrue announces AlarmTrueMessage and AlarmTruePriority, AlarmFalse announces the
            // AlarmFalse pair, and any other value gets AlarmMessage and AlarmPriority.
            switch (m_nAlarm)
            {
                case AlarmFields.AlarmTrue:
                    {
                        SetChanged("AlarmTrueMessage");
                        SetChanged("AlarmTruePriority");
                    }
                    break;
                case AlarmFields.AlarmFalse:
                    {
                        SetChanged("AlarmFalseMessage");
                        SetChanged("AlarmFalsePriority");
                    }
                    break;
                default:
                    {
                        SetChanged("AlarmMessage");
                        SetChanged("AlarmPriority");
                    }
                    break;
            }

            if (Alarm != null)
            {
                Alarm.CanPush = true;
            }
        }
        #endregion //ctor

        #region Clone & CompareTo
        /// <summary>
        /// Creates a new instance of the runtime type through its parameterless constructor, then
        /// replaces its three field objects with clones of this one's; m_oTag and m_nAlarm are not
        /// copied here.
        /// </summary>
        public object Clone()
        {
            TPropertyBooleanAlarm oType = (TPropertyBooleanAlarm)Activator.CreateInstance(this.GetType());
            oType.m_bIsEnabled = m_bIsEnabled.Clone() as PropBool;
            oType.m_sMessage = m_sMessage.Clone() as PropEditEnabled;
            oType.m_nPriority = m_nPriority.Clone() as PropEditIntEnabled;
            return oType;
        }
        /// <summary>
        /// Works as an equality test: returns 0 only when the enabled, message and priority fields
        /// all compare equal, and 1 otherwise, including for null or another type, so it never
        /// returns a negative value.
        /// </summary>
        public int CompareTo(object obj)
        {
            TPropertyBooleanAlarm correctObj = obj as TPropertyBooleanAlarm;
            if (correctObj == null)
            {
                return 1;
            }
            if (correctObj.m_bIsEnabled.CompareTo(m_bIsEnabled) != 0)
            {
                return 1;
            }
            if (correctObj.m_sMessage.CompareTo(m_sMessage) != 0)
            {
                return 1;
            }
            if (correctObj.m_nPriority.CompareTo(m_nPriority) != 0)
            {
                return 1;
            }
            return 0;
        }
        #endregion //Clone & CompareTo

        #region Methods
        /// <summary>
        /// Does nothing in this class; it is virtual so a derived type can override it.
        /// </summary>
        public virtual void SetValue(
            object newValue,
            string propertyName)
        {
        }
        /// <summary>
        /// Recomputed on every read: returns the tag's BooleanAlarm for AlarmTrue or
        /// BooleanAlarmFalse for AlarmFalse, but only while the tag's matching flag is on;
        /// otherwise, and when there is no tag, it returns null. Callers therefore see it become
        /// non-null in the same handler that turns the flag on.
        /// </summary>
        protected IBooleanAlarm Alarm
        {
            get
            {
                if (m_oTag == null)
                {
                    return null;
                }

                switch (m_nAlarm)
                {
                    case AlarmFields.AlarmTrue:
                        {
                            if (m_oTag.IsBooleanAlarmTrueEnabled)
                            {
                                return m_oTag.BooleanAlarm;
                            }
                        }
                        break;
                    case AlarmFields.AlarmFalse:
                        {
                            if (m_oTag.IsBooleanAlarmFalseEnabled)
                            {
                                return m_oTag.BooleanAlarmFalse;
                            }
                        }
                        break;
                }
                return null;
            }
        }
        /// <summary>
        /// Disabling counterpart of InitializeFields: it detaches the field handlers, makes both
        /// fields uneditable and announces the message and priority names inside the CanPush
        /// bracket, while the alarm-side hooks stay attached.
        /// </summary>
        private void DisableFields()
        {
            m_nPriority.UnregisterOnPropertyChanged(OnFieldPropertyChanged);
            m_sMessage.UnregisterOnPropertyChanged(OnFieldPropertyChanged);
            m_nPriority.UnregisterOnPropertyChanging(OnFieldPropertyChanging);
            m_sMessage.UnregisterOnPropertyChanging(OnFieldPropertyChanging);

            m_nPriority.IsEnabled = false;
            m_sMessage.IsEnabled = false;

            // Alarm is still non-null here, because OnFieldPropertyChanged calls this method
            // before it clears the tag's flag.
            if (Alarm != null)
            {
                Alarm.CanPush = false;
            }

            switch (m_nAlarm)
            {
                case AlarmFields.AlarmTrue:
                    {
                        SetChanged("AlarmTrueMessage");
                        SetChanged("AlarmTruePriority");
                    }
                    break;
                case AlarmFields.AlarmFalse:
                    {
                        SetChanged("AlarmFalseMessage");
                        SetChanged("AlarmFalsePriority");
                    }
                    break;
                default:
                    {
                        SetChanged("AlarmMessage");
                        SetChanged("AlarmPriority");
                    }
                    break;
            }

            if (Alarm != null)
            {
                Alarm.CanPush = true;
            }
        }
        /// <summary>
        /// Central handler for edits to the three fields: it raises this object's PropertyChanged
        /// under a side-specific name and writes the new value into the alarm; for the enabled flag
        /// it also switches the tag's alarm.
        /// </summary>
        private void OnFieldPropertyChanged(
            object sender,
            PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Ignored, so a field's IsCommonPropertyEqual notification is not treated as a
                // value edit.
                case "IsCommonPropertyEqual":
                    {
                        return;
                    }
            }

            if (sender == m_nPriority)
            {
                switch (m_nAlarm)
                {
                    case AlarmFields.AlarmTrue:
                        {
                            SetChanged("AlarmTruePriority");
                        }
                        break;
                    case AlarmFields.AlarmFalse:
                        {
                            SetChanged("AlarmFalsePriority");
                        }
                        break;
                    // Outside the two sides the names here are Priority and Message, while
                    // InitializeFields uses AlarmPriority and AlarmMessage.
                    default:
                        {
                            SetChanged("Priority");
                        }
                        break;
                }

                // Skipped while the alarm for this side is off, so the value stays only in the
                // field.
                if (Alarm != null)
                {
                    ((IAlarm)Alarm).Priority.ValueInt = m_nPriority.Value;
                }
            }
            else if (sender == m_sMessage)
            {
                switch (m_nAlarm)
                {
                    case AlarmFields.AlarmTrue:
                        {
                            SetChanged("AlarmTrueMessage");
                        }
                        break;
                    case AlarmFields.AlarmFalse:
                        {
                            SetChanged("AlarmFalseMessage");
                        }
                        break;
                    default:
                        {
                            SetChanged("Message");
                        }
                        break;
                }

                if (Alarm != null)
                {
                    ((IAlarm)Alarm).Message.ValueString = m_sMessage.Text;
                }
            }
            else if (sender == m_bIsEnabled)
            {
                switch (m_nAlarm)
                {
                    case AlarmFields.AlarmTrue:
                        {
                            SetChanged("IsAlarmTrueEnabled");
                        }
                        break;
                    case AlarmFields.AlarmFalse:
                        {
                            SetChanged("IsAlarmFalseEnabled");
                        }
                        break;
                    default:
                        {
                            SetChanged("IsEnabled");
                        }
                        break;
                }

                // Enabling: the tag's flag for this side is set and the alarm's IsEnabled is set
                // true, then InitializeFields reconnects the fields and pushes their values.
                if (m_bIsEnabled.Value)
                {
                    if (m_oTag != null)
                    {
                        if (m_nAlarm == AlarmFields.AlarmFalse)
                        {
                            // Runs when the flag is off, or when ForceChanged is set even though
                            // the flag is already on; in that second case the flag is first set
                            // false and then true again before the alarm's IsEnabled is set.
                            if (!m_oTag.IsBooleanAlarmFalseEnabled || m_bIsEnabled.ForceChanged)
                            {
                                if (m_oTag.IsBooleanAlarmFalseEnabled)
                                {
                                    m_oTag.IsBooleanAlarmFalseEnabled = false;
                                }
                                m_oTag.IsBooleanAlarmFalseEnabled = true;
                                ((IAlarmEnabled)m_oTag.BooleanAlarmFalse).IsEnabled.ValueBool = true;
                            }
                        }
                        else if (m_nAlarm == AlarmFields.AlarmTrue)
                        {
                            // Same sequence for the true side, using IsBooleanAlarmTrueEnabled and
                            // BooleanAlarm.
                            if (!m_oTag.IsBooleanAlarmTrueEnabled || m_bIsEnabled.ForceChanged)
                            {
                                if (m_oTag.IsBooleanAlarmTrueEnabled)
                                {
                                    m_oTag.IsBooleanAlarmTrueEnabled = false;
                                }
                                m_oTag.IsBooleanAlarmTrueEnabled = true;
                                ((IAlarmEnabled)m_oTag.BooleanAlarm).IsEnabled.ValueBool = true;
                            }
                        }
                    }

                    // Alarm is non-null by now, so this call takes its existing-field branches;
                    // for example, a local priority of 3 is written into the alarm's Priority.
                    InitializeFields();
                }
                else
                {
                    // Disabling: if the tag's flag for this side is already off, the method
                    // returns without touching the fields.
                    if (m_oTag != null)
                    {
                        if ((m_nAlarm == AlarmFields.AlarmFalse) && !m_oTag.IsBooleanAlarmFalseEnabled)
                        {
                            return;
                        }
                        if ((m_nAlarm == AlarmFields.AlarmTrue) && !m_oTag.IsBooleanAlarmTrueEnabled)
                        {
                            return;
                        }
                    }

                    // Runs before the flag is cleared, so DisableFields can still reach the alarm
                    // for its CanPush bracket.
                    DisableFields();

                    if (m_oTag != null)
                    {
                        if (m_nAlarm == AlarmFields.AlarmFalse)
                        {
                            // The tag's flag is cleared only when the alarm itself still reports
                            // enabled; otherwise the flag is left as it is.
                            if (((IAlarmEnabled)m_oTag.BooleanAlarmFalse).IsEnabled.ValueBool)
                            {
                                m_oTag.IsBooleanAlarmFalseEnabled = false;
                            }
                        }
                        else if (m_nAlarm == AlarmFields.AlarmTrue)
                        {
                            if (((IAlarmEnabled)m_oTag.BooleanAlarm).IsEnabled.ValueBool)
                            {
                                m_oTag.IsBooleanAlarmTrueEnabled = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same side-specific names as OnFieldPropertyChanged but only raises
        /// PropertyChanging: it makes no change to the tag or the alarm and does not filter
        /// IsCommonPropertyEqual.
        /// </summary>
        private void OnFieldPropertyChanging(
            object sender,
            PropertyChangingEventArgs e)
        {
            if (sender == m_nPriority)
            {
                switch (m_nAlarm)
                {
                    case AlarmFields.AlarmTrue:
                        {
                            SetChanging("AlarmTruePriority");
                        }
                        break;
                    case AlarmFields.AlarmFalse:
                        {
                            SetChanging("AlarmFalsePriority");
                        }
                        break;
                    default:
                        {
                            SetChanging("Priority");
                        }
                        break;
                }
            }
            else if (sender == m_sMessage)
            {
                switch (m_nAlarm)
                {
                    case AlarmFields.AlarmTrue:
                        {
                            SetChanging("AlarmTrueMessage");
                        }
                        break;
                    case AlarmFields.AlarmFalse:
                        {
                            SetChanging("AlarmFalseMessage");
                        }
                        break;
                    default:
                        {
                            SetChanging("Message");
                        }
                        break;
                }
            }
            else if (sender == m_bIsEnabled)
            {
                switch (m_nAlarm)
                {
                    case AlarmFields.AlarmTrue:
                        {
                            SetChanging("IsAlarmTrueEnabled");
                        }
                        break;
                    case AlarmFields.AlarmFalse:
                        {
                            SetChanging("IsAlarmFalseEnabled");
                        }
                        break;
                    default:
                        {
                            SetChanging("IsEnabled");
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Callback from the alarm: copies a changed priority or message into the matching field,
        /// ignores every other property name and always returns true.
        /// </summary>
        private bool OnAlarmChanged(
            AbstractAlarm alarm,
            string propertyName,
            object value)
        {
            switch (propertyName)
            {
                case "AlarmPriority":
                    {
                        // Convert.ToInt32 accepts any convertible value, so a boxed long or a
                        // numeric string converts as well.
                        m_nPriority.Value = Convert.ToInt32(value);
                    }
                    break;
                case "AlarmMessage":
                    {
                        m_sMessage.Text = value.ToString();
                    }
                    break;
            }
            return true;
        }
        /// <summary>
        /// Called before an alarm sub-property changes: it finds which one by reference against the
        /// current Alarm and copies the incoming value into the matching field. The field argument
        /// is not used, and the method always returns true.
        /// </summary>
        private bool OnAlarmPropertyChanging(
            ITagProperty property,
            int field,
            object value)
        {
            if (property == ((IAlarmEnabled)Alarm).IsEnabled)
            {
                m_bIsEnabled.Value = Convert.ToBoolean(value);
            }
            else if (property == ((IAlarm)Alarm).Message)
            {
                m_sMessage.Text = value.ToString();
            }
            else if (property == ((IAlarm)Alarm).Priority)
            {
                m_nPriority.Value = Convert.ToInt32(value);
            }
            return true;
        }
        /// <summary>
        /// Hidden from property grids; raises PropertyChanged only when the value actually changes.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get
            {
                return m_bIsCommonPropertyEqual;
            }
            set
            {
                if (m_bIsCommonPropertyEqual == value)
                {
                    return;
                }
                m_bIsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// Unlike IsCommonPropertyEqual, this setter raises no notification.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsSampleProperty
        {
            get
            {
                return m_bIsSampleProperty;
            }
            set
            {
                if (m_bIsSampleProperty == value)
                {
                    return;
                }
                m_bIsSampleProperty = value;
            }
        }
        /// <summary>
        /// Reflects over the public properties of the runtime type and keeps those whose type
        /// implements IEnabledProperties; this class's own public properties are string or bool, so
        /// only a derived type's properties can appear in the list.
        /// </summary>
        public List<string> GetPropertiesNamesToEnabled()
        {
            return GetType().GetProperties()
                    .Cast<PropertyInfo>()
                    .Where(oProperty => oProperty.PropertyType.GetInterfaces().Contains(typeof(IEnabledProperties)))
                    .Select(oProperty => oProperty.Name)
                    .ToList();
        }
        /// <summary>
        /// Returns the name only when exactly one public property is declared with type PropBool;
        /// with none or with several, it returns an empty string. This class exposes the enabled
        /// flag only as a bool, so only a derived type's property can match.
        /// </summary>
        public virtual string GetIsEnabledPropertyName()
        {
            var oProperties = GetType().GetProperties()
                    .Cast<PropertyInfo>()
                    .Where(oProperty => oProperty.PropertyType == typeof(PropBool))
                    .Select(oProperty => oProperty.Name)
                    .ToList();

            if (oProperties.Count != 1)
            {
                return "";
            }

            return oProperties[0];
        }
        /// <summary>
        /// Setting it updates the local flag and the editability of priority and message directly;
        /// any effect on the tag happens only through OnFieldPropertyChanged, if m_bIsEnabled
        /// raises its change event.
        /// </summary>
        [Browsable(false)]
        public bool IsEnabled
        {
            get
            {
                return m_bIsEnabled.Value;
            }
            set
            {
                m_bIsEnabled.Value = value;

                if (m_bIsEnabled.Value)
                {
                    m_nPriority.IsEnabled = true;
                    m_sMessage.IsEnabled = true;
                }
                else
                {
                    m_nPriority.IsEnabled = false;
                    m_sMessage.IsEnabled = false;
                }
            }
        }
        /// <summary>
        /// Standard dispose pattern: releases managed hooks through Dispose(true), then suppresses
        /// finalization.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Repeat calls return at once because of m_bDisposed.
        /// </summary>
        protected virtual void Dispose(
            bool disposing)
        {
            if (m_bDisposed)
            {
                return;
            }

            if (disposing)
            {
                // The alarm callbacks are unhooked first, while Alarm can still be resolved; if
                // the tag's flag for this side is already off, Alarm is null and this step is
                // skipped.
                if (Alarm != null)
                {
                    ((IAlarmEnabled)Alarm).IsEnabled.UnregisterOnChanging(OnAlarmPropertyChanging);
                    ((IAlarm)Alarm).Priority.UnregisterOnChanging(OnAlarmPropertyChanging);
                    ((IAlarm)Alarm).Message.UnregisterOnChanging(OnAlarmPropertyChanging);

                    ((IAlarm)Alarm).UnregisterOnChanged(OnAlarmChanged);
                }

                // Each field is detached from both handlers before it is disposed and then set to
                // null, so a later pass finds nothing to do.
                if (m_bIsEnabled != null)
                {
                    m_bIsEnabled.UnregisterOnPropertyChanged(OnFieldPropertyChanged);
                    m_bIsEnabled.UnregisterOnPropertyChanging(OnFieldPropertyChanging);
                    m_bIsEnabled.Dispose();
                    m_bIsEnabled = null;
                }

                if (m_nPriority != null)
                {
                    m_nPriority.UnregisterOnPropertyChanged(OnFieldPropertyChanged);
                    m_nPriority.UnregisterOnPropertyChanging(OnFieldPropertyChanging);
                    m_nPriority.Dispose();
                    m_nPriority = null;
                }

                if (m_sMessage != null)
                {
                    m_sMessage.UnregisterOnPropertyChanged(OnFieldPropertyChanged);
                    m_sMessage.UnregisterOnPropertyChanging(OnFieldPropertyChanging);
                    m_sMessage.Dispose();
                    m_sMessage = null;
                }
            }
            // Set outside the disposing branch, so a call with false also marks the object as
            // disposed.
            m_bDisposed = true;
        }
        #endregion //Methods
    }
}
