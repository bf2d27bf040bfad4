/*
 * Presents one limit-alarm level (LoLo, Lo, Hi or HiHi) of a numeric tag as an editable property
 * object made of an enabled flag and three editor values: limit text, message and priority. Edits
 * in the editors reach the tag's alarm through OnPropertyChanged. Changes made on the tag's alarm
 * come back into the editors through OnPropertyChanging_Tag and OnProperyChanged_Alarm. Every
 * change is re-raised as PropertyChanged under a level-specific name such as "LimitHiMessage". The
 * Alarm property resolves to null while the tag has that level switched off, so most writes to the
 * tag happen only while the level is on. Dispose unhooks the handlers that InternalRegisterEvents
 * attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using Editors;
using Editors.PropertyObjects;
using Kernel.Tag;
using Kernel.Alarm;

namespace TagsEditor.PropertyObjects
{
    public class TPropertyLimitAlarm: INotifyPropertyChanged, INotifyPropertyChanging, IEnabledProperties, ICloneable, IComparable, ICommonTagProperty, IDisposable
    {
        #region Private fields
        /// <summary>
        /// Null when the instance was built with the parameterless constructor, which Clone uses;
        /// in that case InternalRegisterEvents does nothing.
        /// </summary>
        private ITagNumeric  m_Tag;
        /// <summary>
        /// The tagged constructor accepts only the four limit levels; the default branches of the
        /// switches below handle any other value with the generic names "Limit", "Message",
        /// "Priority" and "IsEnabled".
        /// </summary>
        private AlarmFields           m_eAlarmField;
        /// <summary>
        /// The enabled checkbox; a change to its value drives switching the level on or off on the
        /// tag in OnPropertyChanged.
        /// </summary>
        protected PropBool m_bIsEnabled;
        /// <summary>
        /// The limit is held as text and is copied into Alarm.Limit.Value as text, not as a parsed
        /// number.
        /// </summary>
        protected PropEditEnabled   m_dLimit;
        protected PropEditEnabled   m_sMessage;
        protected PropEditIntEnabled   m_nPriority;
        /// <summary>
        /// Backing delegate for PropertyChanged, updated only through the compare-and-swap
        /// accessors below.
        /// </summary>
        private   PropertyChangedEventHandler m_oProperyChanged;
        private   PropertyChangingEventHandler m_oProperyChanging;	
        /// <summary>
        /// Starts true in both constructors; the setter raises a notification only on an actual
        /// change.
        /// </summary>
        private   bool         m_bIsCommonPropertyEqual;
        private   bool         m_bIsSampleProperty;
        private   bool         m_bDisposed;
        #endregion

        #region Constructors
        /// <summary>
        /// Only the enabled flag is created here; the limit, message and priority editors stay null
        /// because m_Tag is null and InternalRegisterEvents returns at once. Clone fills them in
        /// afterwards.
        /// </summary>
        public TPropertyLimitAlarm()
        {
            m_bIsCommonPropertyEqual = true;
            m_bIsEnabled = new PropBool();

            InternalRegisterEvents();
            m_bIsEnabled.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
        }
        /// <summary>
        /// Throws ArgumentException for any level other than the four limits, or for a null tag.
        /// </summary>
        public TPropertyLimitAlarm(ITagNumeric tag, AlarmFields eAlarm)
        {
            m_bIsCommonPropertyEqual = true;
            switch (eAlarm)
            {
                case AlarmFields.LoLo:
                case AlarmFields.Lo:
                case AlarmFields.Hi:
                case AlarmFields.HiHi:
                    break;
                default:
                    throw new ArgumentException("eAlarm");
            }
            if (tag == null)
                throw new ArgumentException("tag");
            // Both fields must be set before Alarm is read, because Alarm depends on the tag and
            // on the level.
            m_Tag = tag;
            m_eAlarmField = eAlarm;
            m_bIsEnabled = new PropBool();
            // The initial checkbox value comes from the alarm only when the tag already has this
            // level on; otherwise it keeps PropBool's default.
            if (Alarm != null)
                m_bIsEnabled.Value = Alarm.IsEnabled.ValueBool;
            
            // The checkbox is subscribed only after this call, so setting its value during
            // construction does not run the enable or disable logic in OnPropertyChanged.
            InternalRegisterEvents();
            m_bIsEnabled.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
        }

        /// <summary>
        /// Works in two modes. On the first call the editors are null and are created from the
        /// alarm's current values. On later calls, made when the level is re-enabled, the editors
        /// already exist, so their values are pushed into the alarm instead. This restores what the
        /// user had entered before the level was switched off.
        /// </summary>
        private void InternalRegisterEvents()
        {
            if (m_Tag == null)
                return;

            if (m_dLimit == null)
            {
                // With no alarm available (the level is off on the tag), the limit editor starts
                // at "0".
                m_dLimit = new PropEditEnabled() { Text = "0" };
                if (Alarm != null && Alarm.Limit != null)
                    m_dLimit.Text = Alarm.Limit.ValueString;
            }
            else if (Alarm != null && Alarm.Limit != null)
                Alarm.Limit.Value = m_dLimit.Text;

            if (m_nPriority == null)
            {
                m_nPriority = new PropEditIntEnabled();
                if (Alarm != null && Alarm.Priority != null)
                    m_nPriority.Value = Alarm.Priority.ValueInt;
            }
            else if (Alarm != null && Alarm.Priority != null)
                Alarm.Priority.ValueInt = m_nPriority.Value;

            if (m_sMessage == null)
            {
                // The message editor always gets AcceptReservedWords set, both when it is created
                // and when it is reused.
                m_sMessage = new PropEditEnabled() { AcceptReservedWords = true };
                if (Alarm != null && Alarm.Message != null)
                    m_sMessage.Text = Alarm.Message.ValueString;
            }
            else
            {
                m_sMessage.AcceptReservedWords = true;
                if (Alarm != null && Alarm.Message != null)
                    Alarm.Message.ValueString = m_sMessage.Text;
            }

            ((INotifyPropertyChanged)m_dLimit).PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            // Editor changes are routed to OnPropertyChanged, which tells the editors apart by
            // reference.
            m_nPriority.RegisterOnPropertyChanged(OnPropertyChanged);
            m_sMessage.RegisterOnPropertyChanged(OnPropertyChanged);

            // Hooks changes made on the tag side back into the editors. The four sub-properties
            // are dereferenced without null checks, so the alarm must expose all of them.
            if (Alarm != null)
            {
                Alarm.IsEnabled.RegisterOnChanging(OnPropertyChanging_Tag);
                Alarm.Limit.RegisterOnChanging(OnPropertyChanging_Tag);
                Alarm.Priority.RegisterOnChanging(OnPropertyChanging_Tag);
                Alarm.Message.RegisterOnChanging(OnPropertyChanging_Tag);
                Alarm.RegisterOnChanged(OnProperyChanged_Alarm);
            }

            // The three editors are editable only while the checkbox is on.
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

            // The level's notifications are raised with the alarm's CanPush set to false, and
            // CanPush is set back to true afterwards. For Hi the names raised are "LimitHi",
            // "LimitHiMessage" and "LimitHiPriority".
            if (Alarm != null)
                Alarm.CanPush = false;
            switch (m_eAlarmField)
            {
                case AlarmFields.LoLo:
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
                case AlarmFields.HiHi:
                    SetChanged("LimitHiHi");
                    SetChanged("LimitHiHiMessage");
                    SetChanged("LimitHiHiPriority");
                    break;
                default:
                    SetChanged("Limit");
                    SetChanged("Message");
                    SetChanged("Priority");
                    break;
            }
            if (Alarm != null)
                Alarm.CanPush = true;
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Counterpart of InternalRegisterEvents. It detaches the editor handlers, locks the
        /// editors and raises the same three names. Handlers on the tag's alarm stay attached until
        /// Dispose removes them.
        /// </summary>
        private void InternalUnRegisterEvents()
        {
            ((INotifyPropertyChanged)m_dLimit).PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
            m_nPriority.UnregisterOnPropertyChanged(OnPropertyChanged);
            m_sMessage.UnregisterOnPropertyChanged(OnPropertyChanged);

            m_dLimit.IsEnabled = false;
            m_nPriority.IsEnabled = false;
            m_sMessage.IsEnabled = false;

            if (Alarm != null)
                Alarm.CanPush = false;
            switch (m_eAlarmField)
            {
                case AlarmFields.LoLo:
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
                case AlarmFields.HiHi:
                    SetChanged("LimitHiHi");
                    SetChanged("LimitHiHiMessage");
                    SetChanged("LimitHiHiPriority");
                    break;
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
        /// Single handler for all four editors. It identifies the sender by reference and returns
        /// after handling it, so each event takes exactly one branch.
        /// </summary>
        void OnPropertyChanged(object oObject, PropertyChangedEventArgs oArgs)
        {
            // Editors may report their own IsCommonPropertyEqual; that name is not mirrored onto
            // this object or the tag.
            if (oArgs.PropertyName == "IsCommonPropertyEqual")
                return;

            // Checkbox toggled. The level-specific "Is…Enabled" name is raised first, then the
            // level is switched on or off on the tag.
            if (Object.ReferenceEquals(oObject, m_bIsEnabled))
            {
                switch (m_eAlarmField)
                {
                    case AlarmFields.LoLo:
                        SetChanged("IsLimitLoLoEnabled");
                        break;
                    case AlarmFields.Lo:
                        SetChanged("IsLimitLoEnabled");
                        break;
                    case AlarmFields.Hi:
                        SetChanged("IsLimitHiEnabled");
                        break;
                    case AlarmFields.HiHi:
                        SetChanged("IsLimitHiHiEnabled");
                        break;
                    default:
                        SetChanged("IsEnabled");
                        break;
                }

                // Enabling: the tag flag is set unless it is already on and ForceChanged is false.
                // When it is forced and already on, it is turned off and then on again, so the tag
                // sees a fresh enable. The alarm's own IsEnabled is then set as well.
                if (m_bIsEnabled.Value)
                {
                    if (Object.ReferenceEquals(m_Tag, null) == false)
                    {
                        switch (m_eAlarmField)
                        {
                            case AlarmFields.LoLo:
                                if (m_Tag.IsLimitAlarmLoLoEnabled == false || m_bIsEnabled.ForceChanged)
                                {
                                    if (m_Tag.IsLimitAlarmLoLoEnabled)
                                        m_Tag.IsLimitAlarmLoLoEnabled = false;
                                    m_Tag.IsLimitAlarmLoLoEnabled = true;
                                    m_Tag.LimitAlarmLoLo.IsEnabled.ValueBool = true;
                                }
                                break;
                            case AlarmFields.Lo:
                                if (m_Tag.IsLimitAlarmLoEnabled == false || m_bIsEnabled.ForceChanged)
                                {
                                    if (m_Tag.IsLimitAlarmLoEnabled)
                                        m_Tag.IsLimitAlarmLoEnabled = false;
                                    m_Tag.IsLimitAlarmLoEnabled = true;
                                    m_Tag.LimitAlarmLo.IsEnabled.ValueBool = true;
                                }
                                break;
                            case AlarmFields.Hi:
                                if (m_Tag.IsLimitAlarmHiEnabled == false || m_bIsEnabled.ForceChanged)
                                {
                                    if (m_Tag.IsLimitAlarmHiEnabled)
                                        m_Tag.IsLimitAlarmHiEnabled = false;
                                    m_Tag.IsLimitAlarmHiEnabled = true;
                                    m_Tag.LimitAlarmHi.IsEnabled.ValueBool = true;
                                }
                                break;
                            case AlarmFields.HiHi:
                                if (m_Tag.IsLimitAlarmHiHiEnabled == false || m_bIsEnabled.ForceChanged)
                                {
                                    if (m_Tag.IsLimitAlarmHiHiEnabled)
                                        m_Tag.IsLimitAlarmHiHiEnabled = false;
                                    m_Tag.IsLimitAlarmHiHiEnabled = true;
                                    m_Tag.LimitAlarmHiHi.IsEnabled.ValueBool = true;
                                }
                                break;
                        }
                    }
                    // Alarm is now non-null, so this call finds the existing editors and writes
                    // their values into the tag's alarm, then re-hooks the handlers.
                    InternalRegisterEvents();
                    return;
                }

                // Disabling: if the tag already has this level off, nothing further happens. This
                // covers the checkbox being cleared from OnPropertyChanging_Tag after the tag-side
                // change.
                if (Object.ReferenceEquals(m_Tag, null) == false)
                {
                    switch (m_eAlarmField)
                    {
                        case AlarmFields.LoLo:
                            if (m_Tag.IsLimitAlarmLoLoEnabled == false)
                                return;
                            break;
                        case AlarmFields.Lo:
                            if (m_Tag.IsLimitAlarmLoEnabled == false)
                                return;
                            break;
                        case AlarmFields.Hi:
                            if (m_Tag.IsLimitAlarmHiEnabled == false)
                                return;
                            break;
                        case AlarmFields.HiHi:
                            if (m_Tag.IsLimitAlarmHiHiEnabled == false)
                                return;
                            break;
                    }
                }

                // Runs before the tag flag is cleared, because Alarm becomes null once the level
                // is off and InternalUnRegisterEvents needs it for the CanPush bracketing.
                InternalUnRegisterEvents();

                if (Object.ReferenceEquals(m_Tag, null))
                    return;
                switch (m_eAlarmField)
                {
                    case AlarmFields.LoLo:
                        // The tag flag and the alarm's IsEnabled are cleared only when the alarm
                        // still reports itself enabled.
                        if (m_Tag.LimitAlarmLoLo.IsEnabled.ValueBool)
                        {
                            m_Tag.IsLimitAlarmLoLoEnabled = false;
                            if (Object.ReferenceEquals(m_Tag.LimitAlarmLoLo, null) == false)
                                m_Tag.LimitAlarmLoLo.IsEnabled.ValueBool = false;
                        }
                        break;
                    case AlarmFields.Lo:
                        if (m_Tag.LimitAlarmLo.IsEnabled.ValueBool)
                        {
                            m_Tag.IsLimitAlarmLoEnabled = false;
                            if (Object.ReferenceEquals(m_Tag.LimitAlarmLo, null) == false)
                                m_Tag.LimitAlarmLo.IsEnabled.ValueBool = false;
                        }
                        break;
                    case AlarmFields.Hi:
                        if (m_Tag.LimitAlarmHi.IsEnabled.ValueBool)
                        {
                            m_Tag.IsLimitAlarmHiEnabled = false;
                            if (Object.ReferenceEquals(m_Tag.LimitAlarmHi, null) == false)
                                m_Tag.LimitAlarmHi.IsEnabled.ValueBool = false;
                        }
                        break;
                    case AlarmFields.HiHi:
                        if (m_Tag.LimitAlarmHiHi.IsEnabled.ValueBool)
                        {
                            m_Tag.IsLimitAlarmHiHiEnabled = false;
                            if (Object.ReferenceEquals(m_Tag.LimitAlarmHiHi, null) == false)
                                m_Tag.LimitAlarmHiHi.IsEnabled.ValueBool = false;
                        }
                        break;
                }
                return;
            }

            // Limit edited: the level's limit name is raised, and the text is copied into the
            // alarm only while the level is on.
            if (Object.ReferenceEquals(oObject, m_dLimit))
            {
                switch (m_eAlarmField)
                {
                    case AlarmFields.LoLo:
                        SetChanged("LimitLoLo");
                        break;
                    case AlarmFields.Lo:
                        SetChanged("LimitLo");
                        break;
                    case AlarmFields.Hi:
                        SetChanged("LimitHi");
                        break;
                    case AlarmFields.HiHi:
                        SetChanged("LimitHiHi");
                        break;
                    default:
                        SetChanged("Limit");
                        break;
                }
                if (Alarm != null)
                    Alarm.Limit.Value = m_dLimit.Text;
                return;
            }

            // Priority edited: same pattern as the limit, copying the integer value into
            // Alarm.Priority.
            if (Object.ReferenceEquals(oObject, m_nPriority))
            {
                switch (m_eAlarmField)
                {
                    case AlarmFields.LoLo:
                        SetChanged("LimitLoLoPriority");
                        break;
                    case AlarmFields.Lo:
                        SetChanged("LimitLoPriority");
                        break;
                    case AlarmFields.Hi:
                        SetChanged("LimitHiPriority");
                        break;
                    case AlarmFields.HiHi:
                        SetChanged("LimitHiHiPriority");
                        break;
                    default:
                        SetChanged("Priority");
                        break;
                }
                if (Alarm != null)
                    Alarm.Priority.ValueInt = m_nPriority.Value;
                return;
            }

            // Message edited: same pattern as the limit, copying the text into Alarm.Message.
            if (Object.ReferenceEquals(oObject, m_sMessage))
            {
                switch (m_eAlarmField)
                {
                    case AlarmFields.LoLo:
                        SetChanged("LimitLoLoMessage");
                        break;
                    case AlarmFields.Lo:
                        SetChanged("LimitLoMessage");
                        break;
                    case AlarmFields.Hi:
                        SetChanged("LimitHiMessage");
                        break;
                    case AlarmFields.HiHi:
                        SetChanged("LimitHiHiMessage");
                        break;
                    default:
                        SetChanged("Message");
                        break;
                }
                if (Alarm != null)
                    Alarm.Message.ValueString = m_sMessage.Text;
            }
        }

        /// <summary>
        /// Mirrors alarm-level changes into the editors. Only "Priority" and "Message" are handled;
        /// any other property name is ignored. It returns true in every case.
        /// </summary>
        private bool OnProperyChanged_Alarm(AbstractAlarm oTag, string propertyName, object newValue)
        {
            switch (propertyName)
            {
                case "Priority":
                    {
                        m_nPriority.Value = Convert.ToInt32(newValue);
                        break;
                    }
                case "Message":
                    {
                        m_sMessage.Text = newValue.ToString();
                        break;
                    }
            }

            return true;
        }

        /// <summary>
        /// Called before a tag-side property changes and copies the incoming value into the
        /// matching editor, matched by reference against the four alarm properties. It returns true
        /// in every case. A null new value, or a level that is off, changes nothing.
        /// </summary>
        private bool OnPropertyChanging_Tag(ITagProperty oProperty, int nIndex, object oNewValue)
        {
            if (oNewValue == null)
                return true;
            if (Alarm == null)
                return true;
            if (Alarm.IsEnabled == oProperty)
            {
                // Setting the checkbox here fires OnPropertyChanged, so a tag-side enable or
                // disable goes through the same path as a user click.
                m_bIsEnabled.Value = Convert.ToBoolean(oNewValue);
            }
            else if (Alarm.Limit == oProperty)
            {
                // Limit values containing "%" are not copied: "10%" leaves the editor text as it
                // is, while "10" replaces it.
                if (oNewValue.ToString().Contains("%") == false)
                    m_dLimit.Text = oNewValue.ToString();
            }
            else if (Alarm.Priority == oProperty)
            {
                m_nPriority.Value = Convert.ToInt32(oNewValue);
            }
            else if (Alarm.Message == oProperty)
            {
                m_sMessage.Text = oNewValue.ToString();
            }
            return true;
        }
        #endregion  
      
        #region Protected proporties
        /// <summary>
        /// Returns the tag's alarm for this level only while the tag has that level switched on,
        /// otherwise null. TagLimitAlarm below skips this check.
        /// </summary>
        protected ILimitAlarm Alarm
        {
            get
            {
                if (m_Tag == null)
                    return null;

              AlarmFields m_iAlarm = m_eAlarmField;
              switch (m_iAlarm)
              {
               case AlarmFields.LoLo:
                if (m_Tag.IsLimitAlarmLoLoEnabled == false)
                   return null;
                return m_Tag.LimitAlarmLoLo;
               case AlarmFields.HiHi:
                if (m_Tag.IsLimitAlarmHiHiEnabled == false)
                   return null;                  
                return m_Tag.LimitAlarmHiHi;
               case AlarmFields.Lo:
                if (m_Tag.IsLimitAlarmLoEnabled == false)
                    return null;                  
                return m_Tag.LimitAlarmLo;
               case AlarmFields.Hi:
                if (m_Tag.IsLimitAlarmHiEnabled == false)
                    return null;
                return m_Tag.LimitAlarmHi;
              }

                return null;
            
            }
        }

        protected ITagNumeric Tag
        {
            get
            {
                return m_Tag;
            }
        }

        #endregion

        #region Public properties
        /// <summary>
        /// Hidden from the property grid. The getter returns null and the setter discards its
        /// value.
        /// </summary>
        [Browsable (false)]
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
        #endregion
        #region	Event support code
        /// <summary>
        /// Lock-free add: it reads the current delegate, combines it with the new handler, and
        /// stores the result only if the field still holds what was read; otherwise it retries. The
        /// remove accessor uses the same loop with Delegate.Remove.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {

            add
            {
                PropertyChangedEventHandler oldHandler, curentHandler;
                while (true)
                {
                    oldHandler = m_oProperyChanged; ;
                    curentHandler = (PropertyChangedEventHandler)System.Delegate.Combine(oldHandler, value);
                    if (System.Threading.Interlocked.CompareExchange(ref m_oProperyChanged, curentHandler, oldHandler)
                        == oldHandler)
                        break;
                }
            }
            remove
            {
                PropertyChangedEventHandler oldHandler, curentHandler;
                while (true)
                {
                    oldHandler = m_oProperyChanged; ;
                    curentHandler = (PropertyChangedEventHandler)System.Delegate.Remove(oldHandler, value);
                    if (System.Threading.Interlocked.CompareExchange(ref m_oProperyChanged, curentHandler, oldHandler)
                        == oldHandler)
                        break;
                }
            }

        }
        /// <summary>
        /// Raises PropertyChanged synchronously on the caller's thread, and does nothing when there
        /// are no subscribers.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (m_oProperyChanged != null)
                m_oProperyChanged(this, new PropertyChangedEventArgs(prop));
        }
        /// <summary>
        /// Removes any existing subscription whose method matches the handler's method, then adds
        /// the handler, so the same method is never listed twice. Matching ignores the target
        /// object: if two objects register their own copy of the same method, the second
        /// registration removes the first.
        /// </summary>
        public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (m_oProperyChanged == null)
                PropertyChanged += handler;

            else
            {
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
        }
        /// <summary>
        /// Walks a snapshot of the invocation list and removes every entry whose method matches,
        /// whatever object it belongs to.
        /// </summary>
        public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            int i;

            if (m_oProperyChanged != null)
            {
                System.Delegate[] au = m_oProperyChanged.GetInvocationList();

                for (i = 0; i < au.Length; i++)
                {
                    Delegate o = au[i];
                    if (o.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)o;
                    }

                }

            }
        }

        #endregion
        #region Proporty changing Event support code
        public event PropertyChangingEventHandler PropertyChanging
        {

            add
            {
                PropertyChangingEventHandler oldHandler, curentHandler;
                while (true)
                {
                    oldHandler = m_oProperyChanging; ;
                    curentHandler = (PropertyChangingEventHandler)System.Delegate.Combine(oldHandler, value);
                    if (System.Threading.Interlocked.CompareExchange(ref m_oProperyChanging, curentHandler, oldHandler)
                        == oldHandler)
                        break;
                }
            }
            remove
            {
                PropertyChangingEventHandler oldHandler, curentHandler;
                while (true)
                {
                    oldHandler = m_oProperyChanging; ;
                    curentHandler = (PropertyChangingEventHandler)System.Delegate.Remove(oldHandler, value);
                    if (System.Threading.Interlocked.CompareExchange(ref m_oProperyChanging, curentHandler, oldHandler)
                        == oldHandler)
                        break;
                }
            }

        }
        /// <summary>
        /// The do/while(false) body runs exactly once. With no subscribers the method returns
        /// without raising anything.
        /// </summary>
        protected void SetChanging(string prop)
        {

            if (m_oProperyChanging == null)
                return;
            do
            {
                m_oProperyChanging(this, new PropertyChangingEventArgs(prop));
            } while (false);
        }

        
        /// <summary>
        /// Same replace-by-method rule as RegisterOnPropertyChanged, applied to PropertyChanging
        /// with the removal loop inlined.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
           
            if (m_oProperyChanging != null)
            {
                System.Delegate[] au = m_oProperyChanging.GetInvocationList();
                for (int i = 0; i < au.Length; i++)
                {
                    Delegate o = au[i];
                    if (o.Method == handler.Method)
                        PropertyChanging -= (PropertyChangingEventHandler)o;
                }
            }
           
            PropertyChanging += handler;

        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (m_oProperyChanging != null)
            {
                System.Delegate[] au = m_oProperyChanging.GetInvocationList();
                for (int i = 0; i < au.Length; i++)
                {
                    Delegate o = au[i];
                    if (o.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)o;
                    }
                }
            }
        }
     #endregion
        #region Object methods
        /// <summary>
        /// Creates the clone through the runtime type's parameterless constructor, so a derived
        /// type needs one. Only the level and clones of the four editor objects are copied. The
        /// clone has no tag, and the PropBool its constructor subscribed to is replaced, so none of
        /// its editors is hooked to its OnPropertyChanged.
        /// </summary>
        public object Clone()
        {
            TPropertyLimitAlarm oNewAlarm;
            oNewAlarm = (TPropertyLimitAlarm)(Activator.CreateInstance(this.GetType()));
            oNewAlarm.m_eAlarmField = m_eAlarmField;
            oNewAlarm.m_bIsEnabled = m_bIsEnabled.Clone() as PropBool;
            oNewAlarm.m_dLimit = m_dLimit.Clone() as PropEditEnabled;
            oNewAlarm.m_sMessage = m_sMessage.Clone() as PropEditEnabled;
            oNewAlarm.m_nPriority = m_nPriority.Clone() as PropEditIntEnabled;
            return oNewAlarm;
        }
        /// <summary>
        /// Works as an equality test, not an ordering. It returns 0 only when the checkbox, limit,
        /// level, message and priority all compare equal, and 1 otherwise, including for null or
        /// another type; it never returns a negative value. The tag is not compared.
        /// </summary>
        public int CompareTo(object obj)
        {
            TPropertyLimitAlarm s = obj as TPropertyLimitAlarm;
            if (s == null)
                return 1;

            if (s.m_bIsEnabled.CompareTo(m_bIsEnabled) != 0)
                return 1;
            if (s.m_dLimit.CompareTo(m_dLimit) != 0)
                return 1;
            if (s.m_eAlarmField.CompareTo(m_eAlarmField) != 0)
                return 1;
            if (s.m_sMessage.CompareTo(m_sMessage) != 0)
                return 1;
            if (s.m_nPriority.CompareTo(m_nPriority) != 0)
                return 1;

            return 0;
         
        }
        #endregion

      #region ICommonTagProperty support code
        /// <summary>
        /// Accepts and ignores the value, so common-property assignment has no effect on this
        /// object.
        /// </summary>
        public virtual void SetValue(object newValue, string propertyName)
      {
        return;
      }

      /// <summary>
      /// Raises "IsCommonPropertyEqual" only on an actual change; setting true when it is already
      /// true raises nothing.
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
               return;
            m_bIsCommonPropertyEqual = value;
            SetChanged("IsCommonPropertyEqual");
         }
      }

      [Browsable(false)]
      public virtual bool IsSampleProperty
      {
         get
         {
            return m_bIsSampleProperty;
         }
         set
         {
            m_bIsSampleProperty = value;
         }
      }

      #endregion

      #region IEnabledProperties
      /// <summary>
      /// Reflects over the runtime type's public properties and keeps those whose type is, or
      /// implements, IPropertyEnabled. The public properties declared here are string or bool, so
      /// only properties added by a derived type can appear.
      /// </summary>
      public virtual List<string> GetPropertiesNamesToEnabled()
      {
         return (from oProperty in GetType().GetProperties().Cast<PropertyInfo>()
                 where oProperty.PropertyType.GetInterfaces().Contains(typeof(IPropertyEnabled)) || oProperty.PropertyType.Equals(typeof(IPropertyEnabled))
                 select oProperty.Name).ToList();
      }
      /// <summary>
      /// Returns a property name only when exactly one public property is of type PropBool. With
      /// none or several it returns an empty string. IsEnabled here is typed bool, so it does not
      /// count.
      /// </summary>
      public virtual string GetIsEnabledPropertyName()
      {
         List<string> _propertiesBoolean = (from oProperty in GetType().GetProperties().Cast<PropertyInfo>()
                 where oProperty.PropertyType == typeof(PropBool)
                 select oProperty.Name).ToList();
            
            if (_propertiesBoolean.Count == 1)
                return _propertiesBoolean[0];

            return "";
      }

      /// <summary>
      /// Hidden from the property grid. Setting it changes the checkbox first, which runs the
      /// enable or disable path in OnPropertyChanged; then the editors are locked or unlocked to
      /// match.
      /// </summary>
      [Browsable(false)]
      public bool IsEnabled
      {
          get{ return m_bIsEnabled.Value;}
          set 
          { 
              m_bIsEnabled.Value = value;
              //control si se desactiva el check de limites alarms, no permitir la edicion de estos
              //cuando se cambie algún cuadro
              if (m_bIsEnabled.Value == true)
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
      /// Returns this level's alarm from the tag whether or not the tag has the level switched on;
      /// null only when there is no tag.
      /// </summary>
      private ILimitAlarm TagLimitAlarm()
      {
          if (m_Tag == null)
              return null;
          switch (m_eAlarmField)
          {
              case AlarmFields.LoLo:
                  return m_Tag.LimitAlarmLoLo;
              case AlarmFields.Lo:
                  return m_Tag.LimitAlarmLo;
              case AlarmFields.Hi:
                  return m_Tag.LimitAlarmHi;
              case AlarmFields.HiHi:
                  return m_Tag.LimitAlarmHiHi;
          }
          return null;
      }

      /// <summary>
      /// Runs the full cleanup through Dispose(true).
      /// </summary>
      public virtual void Dispose()
      {
          Dispose(true);
          GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Runs its cleanup at most once; the alarm handlers are removed from the tag's alarm for
      /// this level whether or not the tag has the level enabled.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        // A second call returns here, so handlers are never detached twice.
        if (m_bDisposed)
          return;

        // Detaches the editor handlers and the tag-side handlers, then disposes the four editor
        // objects and sets them to null. After this the editors are null, so the instance cannot
        // be edited again. When disposing is false, only the disposed flag is set.
        if (disposing)
        {
          ((INotifyPropertyChanged)m_dLimit).PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
          m_nPriority.UnregisterOnPropertyChanged(OnPropertyChanged);
          m_sMessage.UnregisterOnPropertyChanged(OnPropertyChanged);

          ILimitAlarm oTagAlarm = TagLimitAlarm();
          if (oTagAlarm != null)
          {
                    oTagAlarm.IsEnabled.UnregisterOnChanging(OnPropertyChanging_Tag);
            oTagAlarm.Limit.UnregisterOnChanging(OnPropertyChanging_Tag);
                    oTagAlarm.Priority.UnregisterOnChanging(OnPropertyChanging_Tag);
                    oTagAlarm.Message.UnregisterOnChanging(OnPropertyChanging_Tag);
                    oTagAlarm.UnregisterOnChanged(OnProperyChanged_Alarm);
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
        m_bDisposed = true;
      }

		#endregion
    }
}
