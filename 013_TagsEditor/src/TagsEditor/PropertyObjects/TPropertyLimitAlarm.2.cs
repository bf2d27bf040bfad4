/*
 * Exposes one limit alarm of a numeric tag (Lolo, Lo, Hi or Hihi) as four editor objects: an
 * enabled flag, a limit text, a priority and a message. It keeps those editors and the tag's alarm
 * in step in both directions. Editor changes arrive in m_oProperty_OnPropertyChanged, which raises
 * a property name specific to the alarm kind and writes the value into the alarm. Alarm changes
 * come back through AlarmProperty_OnChanging and Alarm_OnChanged. The Alarm property is resolved
 * on every access and is null while the tag's matching enabled flag is off, so alarm handlers are
 * attached after enabling and detached before the flag is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Editors;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;

namespace TagsEditor.PropertyObjects
{
    /// <summary>
    /// Property names raised through PropertyChanged depend on the alarm kind: a Hi alarm reports
    /// "LimitHi", "LimitHiMessage", "LimitHiPriority" and "IsLimitHiEnabled", and the Limit or
    /// default kind reports the plain "Limit", "Message", "Priority" and "IsEnabled".
    /// </summary>
    public class TPropertyLimitAlarm : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging,
        IEnabledProperties, ICloneable, IComparable, ICommonTagProperty, IDisposable
    {
        #region Private fields

        /// <summary>
        /// Tag whose alarm is edited; it stays null after the parameterless constructor, and then
        /// InitProperties and the tag-writing branches of the change handler do nothing with it.
        /// </summary>
        private ITagNumeric m_oTag;
        /// <summary>
        /// Which of the tag's limit alarms this object edits; the tag constructor admits only Lolo,
        /// Lo, Hi and Hihi, and the Limit and default switch branches cover any other value.
        /// </summary>
        private AlarmFields m_eAlarm;
        /// <summary>
        /// Starts true and changes only through the IsCommonPropertyEqual setter, which raises a
        /// notification only when the value really changes.
        /// </summary>
        private bool m_IsCommonPropertyEqual = true;
        private bool m_IsSampleProperty;
        private bool m_IsDisposed;

        #endregion

        #region Protected fields

        /// <summary>
        /// Включен ли аларм.
        /// </summary>
        protected PropBool m_bIsEnabled;
        /// <summary>
        /// Уставка аларма.
        /// </summary>
        protected PropEditEnabled m_dLimit;
        /// <summary>
        /// Сообщение аларма.
        /// </summary>
        protected PropEditEnabled m_sMessage;
        /// <summary>
        /// Приоритет аларма.
        /// </summary>
        protected PropEditIntEnabled m_nPriority;

        #endregion

        #region Constructors

        /// <summary>
        /// With no tag, InitProperties returns at once, so the limit, priority and message editors
        /// stay null until Clone assigns them.
        /// </summary>
        public TPropertyLimitAlarm()
        {
            m_bIsEnabled = new PropBool();
            this.InitProperties();
            m_bIsEnabled.PropertyChanged += m_oProperty_OnPropertyChanged;
        }

        public TPropertyLimitAlarm(ITagNumeric tag, AlarmFields eAlarm)
        {
            // Only the four concrete limit kinds are accepted; Limit or any other value throws
            // before the tag is checked.
            if (
                (eAlarm != AlarmFields.Lolo) &&
                (eAlarm != AlarmFields.Lo) &&
                (eAlarm != AlarmFields.Hi) &&
                (eAlarm != AlarmFields.Hihi)
               )
            {
                throw new ArgumentException("eAlarm");
            }

            if (tag == null)
            {
                throw new ArgumentException("tag");
            }

            // The tag and kind must be stored before Alarm is read below, because the getter
            // resolves the alarm object from both of them.
            m_oTag = tag;

            m_eAlarm = eAlarm;

            m_bIsEnabled = new PropBool();
            if (eAlarm == AlarmFields.Lo)
            {
                // The alarm's own IsEnabled is copied only when the tag's flag for this kind is
                // on, since Alarm is null otherwise; in that case the editor keeps the PropBool
                // default.
                if (m_oTag.IsLimitAlarmLoEnabled == true)
                {
                    m_bIsEnabled.Value = Alarm.IsEnabled.ValueBool;
                }
            }
            else if (eAlarm == AlarmFields.Lolo)
            {
                if (m_oTag.IsLimitAlarmLoLoEnabled == true)
                {
                    m_bIsEnabled.Value = Alarm.IsEnabled.ValueBool;
                }
            }
            else if (eAlarm == AlarmFields.Hi)
            {
                if (m_oTag.IsLimitAlarmHiEnabled == true)
                {
                    m_bIsEnabled.Value = Alarm.IsEnabled.ValueBool;
                }
            }
            else if (eAlarm == AlarmFields.Hihi)
            {
                if (m_oTag.IsLimitAlarmHiHiEnabled == true)
                {
                    m_bIsEnabled.Value = Alarm.IsEnabled.ValueBool;
                }
            }

            // The handler is attached only after the initial value has been set above, so that
            // assignment does not go through m_oProperty_OnPropertyChanged.
            this.InitProperties();
            m_bIsEnabled.PropertyChanged += m_oProperty_OnPropertyChanged;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Works in two directions depending on whether each editor exists yet. On the first call
        /// it creates the editor and loads it from the alarm. On later calls, such as re-enabling,
        /// it pushes the editor's current value into the alarm. It then attaches the handlers,
        /// mirrors the enabled flag onto the editors and raises the kind-specific notifications.
        /// </summary>
        private void InitProperties()
        {
            if (m_oTag == null)
                return;

            if (m_dLimit == null)
            {
                // Example: a new limit editor starts with "0" and is replaced by the alarm's limit
                // string, say "85.5", when the alarm and its Limit exist; with no alarm it keeps
                // "0".
                m_dLimit = new PropEditEnabled() { Text = "0" };

                if (Alarm != null)
                {
                    if (Alarm.Limit != null)
                        m_dLimit.Text = Alarm.Limit.ValueString;
                }
            }
            else if (Alarm != null)
            {
                if (Alarm.Limit != null)
                    Alarm.Limit.Value = m_dLimit.Text;
            }

            if (m_nPriority == null)
            {
                m_nPriority = new PropEditIntEnabled();

                if (Alarm != null)
                {
                    if (Alarm.Priority != null)
                        m_nPriority.Value = Alarm.Priority.ValueInt;
                }
            }
            else if (Alarm != null)
            {
                if (Alarm.Priority != null)
                    Alarm.Priority.ValueInt = m_nPriority.Value;
            }

            if (m_sMessage == null)
            {
                m_sMessage = new PropEditEnabled();
                // Reserved words are allowed in the message on both the create and the reuse path.
                m_sMessage.AcceptReservedWords = true;

                if (Alarm != null)
                {
                    if (Alarm.Message != null)
                        m_sMessage.Text = Alarm.Message.ValueString;
                }
            }
            else
            {
                m_sMessage.AcceptReservedWords = true;

                if (Alarm != null)
                {
                    if (Alarm.Message != null)
                        Alarm.Message.ValueString = m_sMessage.Text;
                }
            }

            ((System.ComponentModel.INotifyPropertyChanged)m_dLimit).PropertyChanged += m_oProperty_OnPropertyChanged;
            m_nPriority.RegisterOnPropertyChanged(m_oProperty_OnPropertyChanged);
            m_sMessage.RegisterOnPropertyChanged(m_oProperty_OnPropertyChanged);

            // These handlers route alarm-side changes back into the editors; they are attached
            // only while the alarm is resolvable, that is, while the tag's flag for this kind is
            // on.
            if (Alarm != null)
            {
                Alarm.IsEnabled.RegisterOnChanging(AlarmProperty_OnChanging);
                Alarm.Limit.RegisterOnChanging(AlarmProperty_OnChanging);
                Alarm.Priority.RegisterOnChanging(AlarmProperty_OnChanging);
                Alarm.Message.RegisterOnChanging(AlarmProperty_OnChanging);
                Alarm.RegisterOnChanged(Alarm_OnChanged);
            }

            // The limit, priority and message editors are editable only while the alarm is
            // enabled.
            if (m_bIsEnabled.Value)
            {
                m_dLimit.IsEnabled = true;
                m_nPriority.IsEnabled = true;
                m_sMessage.IsEnabled = true;
            }
            else
            {
                m_dLimit.IsEnabled = false;
                m_nPriority.IsEnabled = false;
                m_sMessage.IsEnabled = false;
            }

            // The notifications below are raised while the alarm's CanPush is false, and it is
            // restored to true after them.
            if (Alarm != null)
                Alarm.CanPush = false;

            switch (m_eAlarm)
            {
                case AlarmFields.Lolo:
                    SetChanged("LimitLoLo");
                    SetChanged("LimitLoLoMessage");
                    SetChanged("LimitLoLoPriority");
                    break;
                case AlarmFields.Lo:
                    SetChanged("LimitLo");
                    SetChanged("LimitLoMessage");
                    SetChanged("LimitLoPriority");
                    break;
                case AlarmFields.Hi:
                    SetChanged("LimitHi");
                    SetChanged("LimitHiMessage");
                    SetChanged("LimitHiPriority");
                    break;
                case AlarmFields.Hihi:
                    SetChanged("LimitHiHi");
                    SetChanged("LimitHiHiMessage");
                    SetChanged("LimitHiHiPriority");
                    break;
                case AlarmFields.Limit:
                default:
                    SetChanged("Limit");
                    SetChanged("Message");
                    SetChanged("Priority");
                    break;
            }

            if (Alarm != null)
                Alarm.CanPush = true;
        }

        /// <summary>
        /// Counterpart of InitProperties used when the alarm is switched off: it detaches the
        /// editor handlers, greys the editors and raises the same notifications. The alarm-side
        /// handlers are removed by the caller instead.
        /// </summary>
        private void DisableProperties()
        {
            ((System.ComponentModel.INotifyPropertyChanged)m_dLimit).PropertyChanged -= m_oProperty_OnPropertyChanged;
            m_nPriority.UnregisterOnPropertyChanged(m_oProperty_OnPropertyChanged);
            m_sMessage.UnregisterOnPropertyChanged(m_oProperty_OnPropertyChanged);

            m_dLimit.IsEnabled = false;
            m_nPriority.IsEnabled = false;
            m_sMessage.IsEnabled = false;

            if (Alarm != null)
                Alarm.CanPush = false;

            switch (m_eAlarm)
            {
                case AlarmFields.Lolo:
                    SetChanged("LimitLoLo");
                    SetChanged("LimitLoLoMessage");
                    SetChanged("LimitLoLoPriority");
                    break;
                case AlarmFields.Lo:
                    SetChanged("LimitLo");
                    SetChanged("LimitLoMessage");
                    SetChanged("LimitLoPriority");
                    break;
                case AlarmFields.Hi:
                    SetChanged("LimitHi");
                    SetChanged("LimitHiMessage");
                    SetChanged("LimitHiPriority");
                    break;
                case AlarmFields.Hihi:
                    SetChanged("LimitHiHi");
                    SetChanged("LimitHiHiMessage");
                    SetChanged("LimitHiHiPriority");
                    break;
                case AlarmFields.Limit:
                default:
                    SetChanged("Limit");
                    SetChanged("Message");
                    SetChanged("Priority");
                    break;
            }

            if (Alarm != null)
                Alarm.CanPush = true;
        }

        /// <summary>
        /// Аларм тега, соответствующий виду уставки.
        /// </summary>
        protected ILimitAlarm Alarm
        {
            // Returns the tag's alarm object for this kind only while the tag's matching
            // IsLimitAlarm…Enabled flag is true. Clearing that flag therefore makes this property
            // null at once, and the change handler relies on that.
            get
            {
                if (m_oTag == null)
                    return null;

                AlarmFields eAlarm = m_eAlarm;
                switch (eAlarm)
                {
                    case AlarmFields.Lolo:
                        if (m_oTag.IsLimitAlarmLoLoEnabled)
                            return m_oTag.LimitAlarmLoLo;

                        return null;
                    case AlarmFields.Lo:
                        if (m_oTag.IsLimitAlarmLoEnabled)
                            return m_oTag.LimitAlarmLo;

                        return null;
                    // The generic Limit kind never maps to an alarm object, so every alarm-writing
                    // branch is skipped for it.
                    case AlarmFields.Limit:
                        return null;
                    case AlarmFields.Hi:
                        if (m_oTag.IsLimitAlarmHiEnabled)
                            return m_oTag.LimitAlarmHi;

                        return null;
                    case AlarmFields.Hihi:
                        if (m_oTag.IsLimitAlarmHiHiEnabled)
                            return m_oTag.LimitAlarmHiHi;

                        return null;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Текущий тег.
        /// </summary>
        protected ITagNumeric Tag
        {
            get { return m_oTag; }
        }

        #endregion

        /// <summary>
        /// Hidden from the property browser; the getter always returns null and the setter discards
        /// its value.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string LayoutValue
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Central handler for all four editors, dispatched by sender. For the limit, priority and
        /// message editors it raises the kind-specific name and copies the value into the alarm.
        /// For the enabled flag it either enables the tag's alarm and runs InitProperties, or
        /// detaches everything and clears the tag's alarm.
        /// </summary>
        private void m_oProperty_OnPropertyChanged(object oSender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Notifications about IsCommonPropertyEqual carry no editor value and are ignored.
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }

            if (oSender == m_bIsEnabled)
            {
                switch (m_eAlarm)
                {
                    case AlarmFields.Lolo:
                        SetChanged("IsLimitLoLoEnabled");
                        break;
                    case AlarmFields.Lo:
                        SetChanged("IsLimitLoEnabled");
                        break;
                    case AlarmFields.Hi:
                        SetChanged("IsLimitHiEnabled");
                        break;
                    case AlarmFields.Hihi:
                        SetChanged("IsLimitHiHiEnabled");
                        break;
                    case AlarmFields.Limit:
                    default:
                        SetChanged("IsEnabled");
                        break;
                }

                // Enabling: the tag's flag is set when it is off, or when the editor reports
                // ForceChanged.
                if (m_bIsEnabled.Value)
                {
                    if (m_oTag != null)
                    {
                        switch (m_eAlarm)
                        {
                            case AlarmFields.Hi:
                                // Example: if the Hi flag is already true and ForceChanged is set,
                                // the flag is first cleared so that the next assignment changes it
                                // from false to true; if the flag is true and ForceChanged is not
                                // set, nothing is written to the tag.
                                if (!m_oTag.IsLimitAlarmHiEnabled || m_bIsEnabled.ForceChanged)
                                {
                                    if (m_oTag.IsLimitAlarmHiEnabled)
                                        m_oTag.IsLimitAlarmHiEnabled = false;

                                    m_oTag.IsLimitAlarmHiEnabled = true;
                                    m_oTag.LimitAlarmHi.IsEnabled.ValueBool = true;
                                }
                                break;
                            case AlarmFields.Lo:
                                if (!m_oTag.IsLimitAlarmLoEnabled || m_bIsEnabled.ForceChanged)
                                {
                                    if (m_oTag.IsLimitAlarmLoEnabled)
                                        m_oTag.IsLimitAlarmLoEnabled = false;

                                    m_oTag.IsLimitAlarmLoEnabled = true;
                                    m_oTag.LimitAlarmLo.IsEnabled.ValueBool = true;
                                }
                                break;
                            case AlarmFields.Hihi:
                                if (!m_oTag.IsLimitAlarmHiHiEnabled || m_bIsEnabled.ForceChanged)
                                {
                                    if (m_oTag.IsLimitAlarmHiHiEnabled)
                                        m_oTag.IsLimitAlarmHiHiEnabled = false;

                                    m_oTag.IsLimitAlarmHiHiEnabled = true;
                                    m_oTag.LimitAlarmHiHi.IsEnabled.ValueBool = true;
                                }
                                break;
                            case AlarmFields.Lolo:
                                if (!m_oTag.IsLimitAlarmLoLoEnabled || m_bIsEnabled.ForceChanged)
                                {
                                    if (m_oTag.IsLimitAlarmLoLoEnabled)
                                        m_oTag.IsLimitAlarmLoLoEnabled = false;

                                    m_oTag.IsLimitAlarmLoLoEnabled = true;
                                    m_oTag.LimitAlarmLoLo.IsEnabled.ValueBool = true;
                                }
                                break;
                        }
                    }

                    // Re-running InitProperties pushes the editors' current values into the
                    // now-resolvable alarm and attaches its handlers.
                    InitProperties();
                }
                else if (m_oTag != null)
                {
                    // Disabling when the tag's flag is already off: there is nothing to undo, so
                    // the method returns without touching the editors.
                    switch (m_eAlarm)
                    {
                        case AlarmFields.Hi:
                            if (!m_oTag.IsLimitAlarmHiEnabled)
                                return;
                            break;
                        case AlarmFields.Lo:
                            if (!m_oTag.IsLimitAlarmLoEnabled)
                                return;
                            break;
                        case AlarmFields.Lolo:
                            if (!m_oTag.IsLimitAlarmLoLoEnabled)
                                return;
                            break;
                        case AlarmFields.Hihi:
                            if (!m_oTag.IsLimitAlarmHiHiEnabled)
                                return;
                            break;
                    }
                }

                // The enabling path ends here; only the disabling path continues.
                if (m_bIsEnabled.Value)
                    return;

                DisableProperties();

                // Without a tag, only the editors are greyed out and detached.
                if (m_oTag == null)
                    return;

                // Handlers are removed before the tag's flag is cleared below, because after that
                // Alarm returns null and they could no longer be reached through it.
                if (Alarm != null)
                {
                    Alarm.IsEnabled.UnregisterOnChanging(AlarmProperty_OnChanging);
                    Alarm.Limit.UnregisterOnChanging(AlarmProperty_OnChanging);
                    Alarm.Priority.UnregisterOnChanging(AlarmProperty_OnChanging);
                    Alarm.Message.UnregisterOnChanging(AlarmProperty_OnChanging);
                    Alarm.UnregisterOnChanged(Alarm_OnChanged);
                }

                switch (m_eAlarm)
                {
                    case AlarmFields.Hi:
                        // The tag's flag and the alarm's own IsEnabled are both cleared, but only
                        // when the alarm object still reports itself enabled.
                        if (m_oTag.LimitAlarmHi.IsEnabled.ValueBool)
                        {
                            m_oTag.IsLimitAlarmHiEnabled = false;

                            if (m_oTag.LimitAlarmHi != null)
                                m_oTag.LimitAlarmHi.IsEnabled.ValueBool = false;
                        }
                        break;
                    case AlarmFields.Lo:
                        if (m_oTag.LimitAlarmLo.IsEnabled.ValueBool)
                        {
                            m_oTag.IsLimitAlarmLoEnabled = false;

                            if (m_oTag.LimitAlarmLo != null)
                                m_oTag.LimitAlarmLo.IsEnabled.ValueBool = false;
                        }
                        break;
                    case AlarmFields.Hihi:
                        if (m_oTag.LimitAlarmHiHi.IsEnabled.ValueBool)
                        {
                            m_oTag.IsLimitAlarmHiHiEnabled = false;

                            if (m_oTag.LimitAlarmHiHi != null)
                                m_oTag.LimitAlarmHiHi.IsEnabled.ValueBool = false;
                        }
                        break;
                    case AlarmFields.Lolo:
                        if (m_oTag.LimitAlarmLoLo.IsEnabled.ValueBool)
                        {
                            m_oTag.IsLimitAlarmLoLoEnabled = false;

                            if (m_oTag.LimitAlarmLoLo != null)
                                m_oTag.LimitAlarmLoLo.IsEnabled.ValueBool = false;
                        }
                        break;
                }
            }
            else if (oSender == m_dLimit)
            {
                switch (m_eAlarm)
                {
                    case AlarmFields.Lolo:
                        SetChanged("LimitLoLo");
                        break;
                    case AlarmFields.Lo:
                        SetChanged("LimitLo");
                        break;
                    case AlarmFields.Hi:
                        SetChanged("LimitHi");
                        break;
                    case AlarmFields.Hihi:
                        SetChanged("LimitHiHi");
                        break;
                    case AlarmFields.Limit:
                    default:
                        SetChanged("Limit");
                        break;
                }

                // The new limit text is written into the alarm only while it is resolvable; for
                // the Limit kind or a disabled alarm, only the notification is raised.
                if (Alarm != null)
                    Alarm.Limit.Value = m_dLimit.Text;
            }
            else if (oSender == m_nPriority)
            {
                switch (m_eAlarm)
                {
                    case AlarmFields.Lolo:
                        SetChanged("LimitLoLoPriority");
                        break;
                    case AlarmFields.Lo:
                        SetChanged("LimitLoPriority");
                        break;
                    case AlarmFields.Hi:
                        SetChanged("LimitHiPriority");
                        break;
                    case AlarmFields.Hihi:
                        SetChanged("LimitHiHiPriority");
                        break;
                    case AlarmFields.Limit:
                    default:
                        SetChanged("Priority");
                        break;
                }

                if (Alarm != null)
                    Alarm.Priority.ValueInt = m_nPriority.Value;
            }
            else if (oSender == m_sMessage)
            {
                switch (m_eAlarm)
                {
                    case AlarmFields.Lolo:
                        SetChanged("LimitLoLoMessage");
                        break;
                    case AlarmFields.Lo:
                        SetChanged("LimitLoMessage");
                        break;
                    case AlarmFields.Hi:
                        SetChanged("LimitHiMessage");
                        break;
                    case AlarmFields.Hihi:
                        SetChanged("LimitHiHiMessage");
                        break;
                    case AlarmFields.Limit:
                    default:
                        SetChanged("Message");
                        break;
                }

                if (Alarm != null)
                    Alarm.Message.ValueString = m_sMessage.Text;
            }
        }

        /// <summary>
        /// Reacts only to "Message" and "Priority" changes reported by the alarm as a whole; any
        /// other property name is ignored. It always returns true.
        /// </summary>
        private bool Alarm_OnChanged(AbstractAlarm sender, string propName, object value)
        {
            switch (propName)
            {
                case "Message":
                    m_sMessage.Text = value.ToString();
                    break;

                case "Priority":
                    // Convert.ToInt32 throws if the reported value cannot be converted, for
                    // example a non-numeric string.
                    m_nPriority.Value = Convert.ToInt32(value);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Copies a single alarm property's pending value into the matching editor, identified by
        /// reference against the alarm's own property objects. A null value, or an alarm that is
        /// not resolvable, changes nothing. It always returns true.
        /// </summary>
        private bool AlarmProperty_OnChanging(ITagProperty oProperty, int nIndex, object oValue)
        {
            if (oValue != null && Alarm != null)
            {
                if (oProperty == Alarm.IsEnabled)
                {
                    m_bIsEnabled.Value = Convert.ToBoolean(oValue);
                }
                else if (oProperty == Alarm.Limit)
                {
                    // Limit values containing a percent sign are not mirrored. For example, "50%"
                    // leaves the editor text unchanged, while "75" replaces it.
                    if (!oValue.ToString().Contains("%"))
                        m_dLimit.Text = oValue.ToString();
                }
                else if (oProperty == Alarm.Priority)
                {
                    m_nPriority.Value = Convert.ToInt32(oValue);
                }
                else if (oProperty == Alarm.Message)
                {
                    m_sMessage.Text = oValue.ToString();
                }
            }

            return true;
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged synchronously with the given name; with no subscribers it does
        /// nothing.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Any delegate with the same method is removed first, so repeated calls leave one
        /// subscription instead of stacking duplicates.
        /// </summary>
        public virtual void RegisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
                UnregisterOnPropertyChanged(handler);

            PropertyChanged += handler;
        }

        public virtual void UnregisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
                return;

            // Matching is by method alone, so a delegate for the same method bound to a different
            // target object is removed as well.
            foreach (Delegate oDelegate in PropertyChanged.GetInvocationList())
            {
                if (oDelegate.Method == handler.Method)
                    PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)oDelegate;
            }
        }

        #endregion

        #region INotifyPropertyChanging Members

        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

        protected void SetChanging(string prop)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(prop));
        }

        /// <summary>
        /// Same deduplicating rule as RegisterOnPropertyChanged: delegates with the handler's
        /// method are dropped before it is added.
        /// </summary>
        public void RegisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                foreach (Delegate oDelegate in PropertyChanging.GetInvocationList())
                {
                    if (oDelegate.Method == handler.Method)
                        PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)oDelegate;
                }
            }

            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
                return;

            foreach (Delegate oDelegate in PropertyChanging.GetInvocationList())
            {
                if (oDelegate.Method == handler.Method)
                    PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)oDelegate;
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates the clone through the runtime type's parameterless constructor, which every
        /// derived type must therefore provide. It copies the kind and clones of the four editors.
        /// The tag is not copied, so the clone's Alarm is null and its editors are not tied to any
        /// alarm.
        /// </summary>
        public object Clone()
        {
            TPropertyLimitAlarm oClone = (TPropertyLimitAlarm)Activator.CreateInstance(GetType());
            oClone.m_eAlarm = m_eAlarm;
            oClone.m_bIsEnabled = m_bIsEnabled.Clone() as PropBool;
            oClone.m_dLimit = ((ICloneable)m_dLimit).Clone() as PropEditEnabled;
            oClone.m_sMessage = m_sMessage.Clone() as PropEditEnabled;
            oClone.m_nPriority = m_nPriority.Clone() as PropEditIntEnabled;
            return oClone;
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Equality test rather than an ordering: it returns 0 only when the enabled flag, message,
        /// priority, limit and kind all compare equal, and 1 otherwise, including for null or
        /// another type. It never returns a negative value, and the tag is not compared.
        /// </summary>
        public int CompareTo(object obj)
        {
            TPropertyLimitAlarm oOther = obj as TPropertyLimitAlarm;
            if (oOther == null)
                return 1;

            if (oOther.m_bIsEnabled.CompareTo(m_bIsEnabled) != 0)
                return 1;

            if (oOther.m_sMessage.CompareTo(m_sMessage) != 0)
                return 1;

            if (oOther.m_nPriority.CompareTo(m_nPriority) != 0)
                return 1;

            if (((IComparable)oOther.m_dLimit).CompareTo(m_dLimit) != 0)
                return 1;

            if (oOther.m_eAlarm.CompareTo(m_eAlarm) != 0)
                return 1;

            return 0;
        }

        #endregion

        #region ICommonTagProperty Members

        /// <summary>
        /// No-op in this class; derived types can override it.
        /// </summary>
        public virtual void SetValue(object newValue, string propertyName)
        {
        }

        /// <summary>
        /// <para>
        /// Определяет, одинаковы ли значения свойства для разных объектов.
        /// </para>
        /// </summary>
        /// <value>
        /// Признак того, что значения свойства для разных объектов одинаковы.
        /// </value>
        [System.ComponentModel.Browsable(false)]
        virtual public bool IsCommonPropertyEqual
        {
            get { return m_IsCommonPropertyEqual; }
            // Raises "IsCommonPropertyEqual" only on a real change. The editor handler ignores
            // that name when editors forward it.
            set
            {
                if (m_IsCommonPropertyEqual == value)
                {
                    return;
                }

                m_IsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// <para>
        /// Определяет, является ли свойство образцом.
        /// </para>
        /// </summary>
        /// <value>
        /// Признак того, что свойство является образцом.
        /// </value>
        [System.ComponentModel.Browsable(false)]
        virtual public bool IsSampleProperty
        {
            get { return m_IsSampleProperty; }
            // Stores the flag without raising any notification.
            set
            {
                if (m_IsSampleProperty == value)
                {
                    return;
                }

                m_IsSampleProperty = value;
            }
        }

        #endregion

        #region IEnabledProperties Members

        /// <summary>
        /// Возвращает список имен свойств, состоянием которых управляет данное свойство.
        /// </summary>
        /// <returns>
        /// Список имен свойств, состоянием которых управляет данное свойство.
        /// </returns>
        virtual public List<string> GetPropertiesNamesToEnabled()
        {
            // Reflects over public instance properties whose type is or implements
            // IEnabledProperty. The public properties declared here are bool or string, and Alarm
            // and Tag are protected, so for this class alone the list is empty; only derived types
            // contribute entries.
            return GetType().GetProperties()
                .Cast<PropertyInfo>()
                .Where(oProperty => oProperty.PropertyType.Equals(typeof (IEnabledProperty)) ||
                                    oProperty.PropertyType.GetInterfaces().Contains(typeof (IEnabledProperty)))
                .Select(oProperty => oProperty.Name).ToList();
        }

        /// <summary>
        /// 	<para>Возвращает имя имя свойства допустимости или имя ограничения</para>
        /// </summary>
        /// <returns>
        /// 	<para>Имя имя свойства допустимости или имя ограничения</para>
        /// </returns>
        virtual public string GetIsEnabledPropertyName()
        {
            // Returns the name only when exactly one public property has the type PropBool; with
            // none or several it returns an empty string.
            List<string> oList = GetType().GetProperties()
                .Cast<PropertyInfo>()
                .Where(oProperty => (oProperty.PropertyType == typeof (PropBool)))
                .Select(oProperty => oProperty.Name).ToList();

            if (oList.Count == 1)
                return oList[0];

            return "";
        }

        #endregion

        #region IEnabledProperties Properties

        /// <summary>
        /// Включен ли аларм.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsEnabled
        {
            get { return m_bIsEnabled.Value; }
            // Sets the flag and mirrors it onto the three editors. Unlike the enabling path in the
            // change handler, this code writes nothing to the tag itself.
            set
            {
                m_bIsEnabled.Value = value;

                if (m_bIsEnabled.Value)
                {
                    m_dLimit.IsEnabled = true;
                    m_nPriority.IsEnabled = true;
                    m_sMessage.IsEnabled = true;
                }
                else
                {
                    m_dLimit.IsEnabled = false;
                    m_nPriority.IsEnabled = false;
                    m_sMessage.IsEnabled = false;
                }
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Освобождает неуправляемые ресурсы, используемые объектом перед тем, как объект будет уничтожен сборщиком
        /// мусора.
        /// </summary>
        virtual public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Освобождает используемые неуправляемые ресурсы и при необходимости - управляемые.
        /// </summary>
        /// <param name="disposing">
        /// Параметр, равный <b>true</b> при освобождении, как управляемых, так
        /// и неуправляемых, ресурсов. При достижении объектом конца жизненного цикла собранну храминца этот параметр
        /// присваиваевтся <b>false</b>.
        /// </param>
        virtual protected void Dispose(bool disposing)
        {
            // Repeat calls are ignored once the object has been disposed.
            if (m_IsDisposed == true)
            {
                return;
            }

            // Editor and alarm handlers are detached before the editors are disposed and nulled.
            // When called with false, only the disposed flag is set.
            if (disposing)
            {
                ((System.ComponentModel.INotifyPropertyChanged)m_dLimit).PropertyChanged -= m_oProperty_OnPropertyChanged;
                m_nPriority.UnregisterOnPropertyChanged(m_oProperty_OnPropertyChanged);
                m_sMessage.UnregisterOnPropertyChanged(m_oProperty_OnPropertyChanged);

                // Alarm-side handlers can be removed only while the tag's flag is on, because
                // Alarm is null otherwise.
                if (Alarm != null)
                {
                    Alarm.IsEnabled.UnregisterOnChanging(AlarmProperty_OnChanging);
                    Alarm.Limit.UnregisterOnChanging(AlarmProperty_OnChanging);
                    Alarm.Priority.UnregisterOnChanging(AlarmProperty_OnChanging);
                    Alarm.Message.UnregisterOnChanging(AlarmProperty_OnChanging);
                    Alarm.UnregisterOnChanged(Alarm_OnChanged);
                }

                m_bIsEnabled.Dispose();
                m_bIsEnabled = null;

                m_nPriority.Dispose();
                m_nPriority = null;

                m_sMessage.Dispose();
                m_sMessage = null;

                m_dLimit.Dispose();
                m_dLimit = null;
            }

            m_IsDisposed = true;
        }

        #endregion
    }
}
