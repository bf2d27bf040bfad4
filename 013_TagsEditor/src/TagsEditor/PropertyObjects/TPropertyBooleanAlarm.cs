/*
 * Presents one boolean alarm of a boolean tag, either the True or the False alarm, as three
 * editable property objects: an enabled flag, a message and a priority. Edits to these editors are
 * re-raised as PropertyChanging and PropertyChanged events, with names picked by the alarm field,
 * and are copied into the tag's alarm object. Changes made on the alarm side are copied back into
 * the editors. Toggling the enabled flag switches the tag's alarm on or off and runs
 * ReRegisterEvents or UnRegisterEvents. The Alarm property resolves only while the tag reports
 * that alarm enabled, so most alarm writes are skipped while it is off. Dispose removes the
 * handlers registered on the tag's alarm and on the editors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Editors;
using Editors.PropertyObjects;
using Kernel.Alarm;
using Kernel.Tag;

namespace TagsEditor.PropertyObjects
{
	/// <summary>
	/// Instances built with the parameterless constructor have no tag, so Alarm is null and every
	/// edit stays in the editors.
	/// </summary>
	public class TPropertyBooleanAlarm : INotifyPropertyChanged, IEnabledProperties, ICloneable, IComparable, ICommonTagProperty, IDisposable
	{		
        /// <summary>
        /// Set only by the two-argument constructor, which rejects null; it is null for instances
        /// made by the parameterless constructor, which Clone also uses.
        /// </summary>
        protected ITagBool m_oTag;
        /// <summary>
        /// Chooses which of the tag's two boolean alarms is used and which event names are raised;
        /// the two-argument constructor accepts only True or False.
        /// </summary>
        private AlarmFields m_eAlarmField;

        /// <summary>
        /// Mirrors the alarm's enabled value; its changes drive the switch-on and switch-off paths
        /// in OnPropertyObjectChanged.
        /// </summary>
        protected PropBool m_bIsEnabled;
        /// <summary>
        /// Created on the first ReRegisterEvents call, together with m_nPriority, and disabled
        /// whenever m_bIsEnabled is false.
        /// </summary>
        protected PropEditEnabled m_sMessage;
        protected PropEditIntEnabled m_nPriority;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(string prop)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        #endregion

        #region IPropertyChanged

        /// <summary>
        /// Any handler with the same method is removed before adding, so registering one method
        /// twice leaves a single subscription.
        /// </summary>
        public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
			if ( this.PropertyChanged != null )
			{
				this.UnregisterOnPropertyChanged(handler);
			}
			this.PropertyChanged += handler;
        }

        public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
			if ( this.PropertyChanged == null )
			{
				return;
			}

			// Matching uses only the delegate's Method and ignores its Target, so a handler bound
			// to another instance with the same method is removed as well; the loop walks a
			// snapshot array, so removing inside it is allowed.
			Delegate[] aoHandlers = this.PropertyChanged.GetInvocationList();
            for (int i = 0; i < aoHandlers.Length; i++)
            {
                Delegate oHandler = aoHandlers[i];
                if (oHandler.Method == handler.Method)
                {
                    this.PropertyChanged -= (PropertyChangedEventHandler)oHandler;
                }
            }
        }
        #endregion

        #region PropertyChanging Members
        public event PropertyChangingEventHandler PropertyChanging;

        protected void SetChanging(string prop)
        {
            if (this.PropertyChanging != null)
            {
                this.PropertyChanging(this, new PropertyChangingEventArgs(prop));
            }
        }

        #endregion

        #region PropertyChanging
        /// <summary>
        /// Same replace-then-add rule as RegisterOnPropertyChanged, applied to the changing event.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
			if ( this.PropertyChanging != null )
			{
				this.UnregisterOnPropertyChanging(handler);
			}
            this.PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
			if ( this.PropertyChanging == null )
			{
				return;
			}
			// Matches by Method alone, as in UnregisterOnPropertyChanged.
			Delegate[] aoHandlers = this.PropertyChanging.GetInvocationList();
            for (int i = 0; i < aoHandlers.Length; i++)
            {
                Delegate oHandler = aoHandlers[i];
                if (oHandler.Method == handler.Method)
                {
                    this.PropertyChanging -= (PropertyChangingEventHandler)oHandler;
                }
            }
        }

        #endregion

        /// <summary>
        /// m_bIsEnabled must exist before ReRegisterEvents runs, because that method reads its
        /// Value to enable or disable the message and priority editors.
        /// </summary>
        public TPropertyBooleanAlarm()
        {
            this.m_bIsEnabled = new PropBool();

            ReRegisterEvents();

			// Attached after ReRegisterEvents, so the setup above raises nothing through
			// OnPropertyObjectChanged.
			m_bIsEnabled.RegisterOnPropertyChanged(OnPropertyObjectChanged);
			m_bIsEnabled.RegisterOnPropertyChanging(OnPropertyObjectChanging);
        }

        public TPropertyBooleanAlarm(ITagBool tag, AlarmFields eAlarm)
        {
            // Any value other than True or False throws before the tag is checked.
            switch (eAlarm)
            {
                case AlarmFields.False:
                case AlarmFields.True:
                    break;

                default:
                    throw new ArgumentException("eAlarm");
            }

			if ( tag == null )
			{
				throw new ArgumentException("tag");
			}
            m_oTag = tag;
			m_eAlarmField = eAlarm;

            this.m_bIsEnabled = new PropBool();
			
            if ( this.m_oTag != null )
            {
                // The enabled flag is copied only when the tag reports this alarm enabled, since
                // Alarm is null otherwise; in that case m_bIsEnabled keeps PropBool's default.
                switch (eAlarm)
                {
                    case AlarmFields.True:
                        if (m_oTag.IsBooleanAlarmTrueEnabled)
                        {
                            m_bIsEnabled.Value = this.Alarm.IsEnabled.ValueBool;
                        }
                        break;

                    case AlarmFields.False:
                        if (m_oTag.IsBooleanAlarmFalseEnabled)
                        {
                            m_bIsEnabled.Value = this.Alarm.IsEnabled.ValueBool;
                        }
                        break;
                }
            }

            // On this first call the editors are null, so ReRegisterEvents creates them and loads
            // message and priority from the alarm when it resolves.
            ReRegisterEvents();

            // Registered after the initial value is set, so that assignment does not reach
            // OnPropertyObjectChanged.
            m_bIsEnabled.RegisterOnPropertyChanged(OnPropertyObjectChanged);
            m_bIsEnabled.RegisterOnPropertyChanging(OnPropertyObjectChanging);
        }

        /// <summary>
        /// Syncs in two directions. On the first call the editors are created and read from the
        /// alarm. On later calls they already exist, and their values are written into the alarm
        /// instead. As a result, an alarm switched on by OnPropertyObjectChanged receives the
        /// message and priority edited while it was off. It then re-attaches handlers, updates the
        /// editors' enabled state and raises the message and priority change events.
        /// </summary>
        private void ReRegisterEvents()
        {
            if (this.m_nPriority == null)
            {
                this.m_nPriority = new PropEditIntEnabled();
                if (this.Alarm != null && this.Alarm.Priority != null)
                {
                    m_nPriority.Value = this.Alarm.Priority.ValueInt;
                }
            }
            else if (this.Alarm != null && this.Alarm.Priority != null)
            {
                // Later calls push the editor value into the alarm rather than reading it back.
                this.Alarm.Priority.ValueInt = m_nPriority.Value;
            }

            if (this.m_sMessage == null)
            {
                this.m_sMessage = new PropEditEnabled();
                m_sMessage.AcceptReservedWords = true;
                if (this.Alarm != null && this.Alarm.Message != null)
                {
                    m_sMessage.Text = this.Alarm.Message.ValueString;
                }
            }
            else
            {
                m_sMessage.AcceptReservedWords = true;
                if (this.Alarm != null && this.Alarm.Message != null)
                {
                    this.Alarm.Message.ValueString = m_sMessage.Text;
                }
            }

            // Register* drops handlers with the same method first, so repeated calls do not stack
            // subscriptions on the editors.
            this.m_nPriority.RegisterOnPropertyChanged(OnPropertyObjectChanged);
            m_sMessage.RegisterOnPropertyChanged(OnPropertyObjectChanged);
            this.m_nPriority.RegisterOnPropertyChanging(OnPropertyObjectChanging);
            m_sMessage.RegisterOnPropertyChanging(OnPropertyObjectChanging);

            // These alarm-side hooks keep the editors in step when the alarm changes elsewhere;
            // UnRegisterEvents leaves them attached and only Dispose removes them.
            if (this.Alarm != null)
            {
                Alarm.IsEnabled.RegisterOnChanging(OnAlarmPropertyChanging);
                Alarm.Message.RegisterOnChanging(OnAlarmPropertyChanging);
                Alarm.Priority.RegisterOnChanging(OnAlarmPropertyChanging);

                Alarm.RegisterOnChanged(OnAlarmChanged);
            }

            // For example, when m_bIsEnabled.Value is false both editors are disabled, even if
            // values were just written to the alarm above.
            if (this.m_bIsEnabled.Value)
            {
                m_nPriority.IsEnabled = true;
                m_sMessage.IsEnabled = true;
            }
            else
            {
                m_nPriority.IsEnabled = false;
                m_sMessage.IsEnabled = false;
            }

            // CanPush is held false only while the events below are raised and is set back to true
            // afterwards; when Alarm is null, neither assignment happens.
            if (this.Alarm != null)
            {
                this.Alarm.CanPush = false;
            }

            // The default branch applies only when m_eAlarmField is neither True nor False, which
            // the two-argument constructor never allows.
            switch (m_eAlarmField)
            {
                case AlarmFields.True:
                    SetChanged("AlarmTrueMessage");
                    SetChanged("AlarmTruePriority");
                    break;

                case AlarmFields.False:
                    SetChanged("AlarmFalseMessage");
                    SetChanged("AlarmFalsePriority");
                    break;

                default:
                    SetChanged("AlarmMessage");
                    SetChanged("AlarmPriority");
                    break;
            }

            if (this.Alarm != null)
            {
                this.Alarm.CanPush = true;
            }
        }

        /// <summary>
        /// Detaches only the message and priority editor handlers and disables both editors.
        /// m_bIsEnabled's handlers and the alarm-side hooks stay attached, so switching the flag on
        /// again still reaches OnPropertyObjectChanged. No values are synced here.
        /// </summary>
        private void UnRegisterEvents()
        {
            this.m_nPriority.UnregisterOnPropertyChanged(OnPropertyObjectChanged);
            m_sMessage.UnregisterOnPropertyChanged(OnPropertyObjectChanged);
            this.m_nPriority.UnregisterOnPropertyChanging(OnPropertyObjectChanging);
            m_sMessage.UnregisterOnPropertyChanging(OnPropertyObjectChanging);

            m_nPriority.IsEnabled = false;
            m_sMessage.IsEnabled = false;

            // Alarm still resolves here when called from OnPropertyObjectChanged, because the
            // tag's alarm flag is cleared only after this method returns.
            if (this.Alarm != null)
            {
                this.Alarm.CanPush = false;
            }

            switch (m_eAlarmField)
            {
                case AlarmFields.True:
                    SetChanged("AlarmTrueMessage");
                    SetChanged("AlarmTruePriority");
                    break;

                case AlarmFields.False:
                    SetChanged("AlarmFalseMessage");
                    SetChanged("AlarmFalsePriority");
                    break;

                default:
                    SetChanged("AlarmMessage");
                    SetChanged("AlarmPriority");
                    break;
            }

            if (this.Alarm != null)
            {
                this.Alarm.CanPush = true;
            }
        }

        private void OnPropertyObjectChanged(object oSender, PropertyChangedEventArgs oArg)
        {
            // IsCommonPropertyEqual notifications from the editors are dropped, so they never map
            // onto alarm events or alarm writes.
            if (oArg.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }

            AlarmFields eAlarmField = m_eAlarmField;

            // Enabled-flag changes return from inside this block and never reach the priority or
            // message branches.
            if (oSender == this.m_bIsEnabled)
            {
                switch (eAlarmField)
                {
                    case AlarmFields.True:
                        SetChanged("IsAlarmTrueEnabled");
                        break;

                    case AlarmFields.False:
                        SetChanged("IsAlarmFalseEnabled");
                        break;

                    default:
                        SetChanged("IsEnabled");
                        break;
                }

                // Switching on: if the tag's alarm flag is false, it is set true and the alarm's
                // IsEnabled is set true. ReRegisterEvents then finds a non-null Alarm and writes
                // the editors into it. Example: flag off, message "x", priority 5, box ticked
                // gives flag true, IsEnabled true, Message "x" and Priority 5.
                if (m_bIsEnabled.Value)
                {
                    if (this.m_oTag != null)
                    {
                        switch (eAlarmField)
                        {
                            case AlarmFields.True:
                                // ForceChanged repeats the switch-on even when the tag's flag is
                                // already true.
                                if (!m_oTag.IsBooleanAlarmTrueEnabled || m_bIsEnabled.ForceChanged)
                                {
                                    // The flag is first cleared so that the following assignment
                                    // to true is a real change.
                                    if (m_oTag.IsBooleanAlarmTrueEnabled)
                                    {
                                        m_oTag.IsBooleanAlarmTrueEnabled = false;
                                    }
                                    m_oTag.IsBooleanAlarmTrueEnabled = true;
                                    m_oTag.BooleanAlarm.IsEnabled.ValueBool = true;
                                }
                                break;

                            case AlarmFields.False:
                                if (!m_oTag.IsBooleanAlarmFalseEnabled || m_bIsEnabled.ForceChanged)
                                {
                                    if (m_oTag.IsBooleanAlarmFalseEnabled)
                                    {
                                        m_oTag.IsBooleanAlarmFalseEnabled = false;
                                    }
                                    m_oTag.IsBooleanAlarmFalseEnabled = true;
                                    m_oTag.BooleanAlarmFalse.IsEnabled.ValueBool = true;
                                }
                                break;
                        }
                    }

                    // Runs even with no tag; it then only recreates nothing, re-attaches handlers
                    // and enables the editors.
                    ReRegisterEvents();
                }
                else
                {
                    if (this.m_oTag != null)
                    {
                        switch (eAlarmField)
                        {
                            case AlarmFields.True:
                                // If the tag's alarm is already off, the method returns here
                                // without raising events or disabling the editors.
                                if (!m_oTag.IsBooleanAlarmTrueEnabled)
                                {
                                    return;
                                }
                                break;

                            case AlarmFields.False:
                                if (!m_oTag.IsBooleanAlarmFalseEnabled)
                                {
                                    return;
                                }
                                break;
                        }
                    }

                    // Must run before the tag flag is cleared, while Alarm still resolves for the
                    // CanPush bracketing inside UnRegisterEvents.
                    UnRegisterEvents();

                    if (this.m_oTag != null)
                    {
                        switch (eAlarmField)
                        {
                            case AlarmFields.True:
                                // The tag's flag is cleared only when the alarm's own IsEnabled is
                                // true; otherwise it stays set.
                                if (m_oTag.BooleanAlarm.IsEnabled.ValueBool)
                                {
                                    m_oTag.IsBooleanAlarmTrueEnabled = false;
                                }
                                break;

                            case AlarmFields.False:
                                if (m_oTag.BooleanAlarmFalse.IsEnabled.ValueBool)
                                {
                                    m_oTag.IsBooleanAlarmFalseEnabled = false;
                                }
                                break;
                        }
                    }
                }

                return;
            }

            // The event is raised first and the value is copied after. While Alarm is null, the
            // priority lives only in the editor until a later ReRegisterEvents pushes it.
            if (oSender == this.m_nPriority)
            {
                switch (eAlarmField)
                {
                    case AlarmFields.False:
                        SetChanged("AlarmFalsePriority");
                        break;

                    case AlarmFields.True:
                        SetChanged("AlarmTruePriority");
                        break;

                    default:
                        SetChanged("Priority");
                        break;
                }
                if (this.Alarm != null)
                {
                    this.Alarm.Priority.ValueInt = this.m_nPriority.Value;
                }
                return;
            }

            // Same order as the priority branch: event first, then the copy into the alarm when it
            // resolves.
            if (oSender == this.m_sMessage)
            {
                switch (eAlarmField)
                {
                    case AlarmFields.False:
                        SetChanged("AlarmFalseMessage");
                        break;

                    case AlarmFields.True:
                        SetChanged("AlarmTrueMessage");
                        break;

                    default:
                        SetChanged("Message");
                        break;
                }
                if (this.Alarm != null)
                {
                    this.Alarm.Message.ValueString = this.m_sMessage.Text;
                }
                return;
            }
        }

        /// <summary>
        /// Unlike OnPropertyObjectChanged, no property name is filtered here, and nothing is
        /// written to the tag or alarm; each notification is only re-raised under the mapped name.
        /// </summary>
        private void OnPropertyObjectChanging(object oSender, PropertyChangingEventArgs oArg)
        {            
            AlarmFields eAlarmField = m_eAlarmField;

            if (oSender == this.m_bIsEnabled)
            {
                switch (eAlarmField)
                {
                    case AlarmFields.True:
                        SetChanging("IsAlarmTrueEnabled");
                        break;

                    case AlarmFields.False:
                        SetChanging("IsAlarmFalseEnabled");
                        break;

                    default:
                        SetChanging("IsEnabled");
                        break;
                }
                return;
            }

            if (oSender == this.m_nPriority)
            {
                switch (eAlarmField)
                {
                    case AlarmFields.False:
                        SetChanging("AlarmFalsePriority");
                        break;

                    case AlarmFields.True:
                        SetChanging("AlarmTruePriority");
                        break;

                    default:
                        SetChanging("Priority");
                        break;
                }
                return;
            }

            if (oSender == this.m_sMessage)
            {
                switch (eAlarmField)
                {
                    case AlarmFields.False:
                        SetChanging("AlarmFalseMessage");
                        break;

                    case AlarmFields.True:
                        SetChanging("AlarmTrueMessage");
                        break;

                    default:
                        SetChanging("Message");
                        break;
                }
                return;
            }
        }

        /// <summary>
        /// Copies alarm-side message and priority changes into the editors; other property names
        /// are ignored. It always returns true. Example: "AlarmPriority" with oValue "7" sets the
        /// priority editor to 7 through Convert.ToInt32.
        /// </summary>
        private bool OnAlarmChanged(AbstractAlarm oSender, string propName, object oValue)
        {
            switch (propName)
            {
                case "AlarmMessage":
                    m_sMessage.Text = oValue.ToString();
                    break;

                case "AlarmPriority":
                    this.m_nPriority.Value = Convert.ToInt32(oValue);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Uses the incoming value, so the editors show it before the alarm stores it. If PropBool
        /// raises PropertyChanged on the enabled assignment, an outside change to the alarm's
        /// enabled value runs the switch-on or switch-off path in OnPropertyObjectChanged.
        /// </summary>
        private bool OnAlarmPropertyChanging(ITagProperty prop, int nWhatChange, object oValue)
        {
            if (prop == Alarm.IsEnabled)
            {
                m_bIsEnabled.Value = Convert.ToBoolean(oValue);
            }
            else if ((prop == Alarm.Message))
            {
                m_sMessage.Text = oValue.ToString();
            }
            else if ((prop == Alarm.Priority))
            {
                m_nPriority.Value = Convert.ToInt32(oValue);
            }
            return true;
        }

	    /// <summary>
	    /// Returns BooleanAlarm for True and BooleanAlarmFalse for False, but only while the tag's
	    /// matching Is…Enabled flag is true. With no tag, a cleared flag or any other field it
	    /// returns null.
	    /// </summary>
	    protected IBooleanAlarm Alarm
	    {
	        get
	        {
	            if (this.m_oTag == null)
	            {
	                return null;
	            }

	            switch (m_eAlarmField)
	            {
	                case AlarmFields.True:
	                    if (m_oTag.IsBooleanAlarmTrueEnabled)
	                    {
	                        return this.m_oTag.BooleanAlarm;
	                    }
	                    break;

	                case AlarmFields.False:
	                    if (m_oTag.IsBooleanAlarmFalseEnabled)
	                    {
	                        return this.m_oTag.BooleanAlarmFalse;
	                    }
	                    break;
	            }

	            return null;
	        }
	    }
	
		#region ICloneable Members

		/// <summary>
		/// Hidden from property grids; the getter always yields null and the setter discards its
		/// value.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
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

		/// <summary>
		/// The copy is built by the runtime type's parameterless constructor, so it has no tag and
		/// its edits reach no alarm. Its constructor registered handlers on editors that the three
		/// assignments then replace. IsCommonPropertyEqual and IsSampleProperty are not copied.
		/// </summary>
		public object Clone()
		{
			object oNewobject = System.Activator.CreateInstance(this.GetType());
			((TPropertyBooleanAlarm)oNewobject).m_bIsEnabled = this.m_bIsEnabled.Clone() as PropBool;
			((TPropertyBooleanAlarm)oNewobject).m_sMessage = this.m_sMessage.Clone() as PropEditEnabled;
            ((TPropertyBooleanAlarm)oNewobject).m_nPriority = this.m_nPriority.Clone() as PropEditIntEnabled;
			return oNewobject;
		}

		#endregion
	
		#region IComparable Members
		
		/// <summary>
		/// Returns 0 only when all three editors compare equal; a null or foreign object, or any
		/// difference, gives 1. It never returns a negative value, so it works as an equality test.
		/// The tag and alarm field are not compared.
		/// </summary>
		public int CompareTo(object obj)
		{
			TPropertyBooleanAlarm oCheck = obj as TPropertyBooleanAlarm;
			if (oCheck == null)
				return 1;

			if (oCheck.m_bIsEnabled.CompareTo(m_bIsEnabled) == 0 &&
			oCheck.m_sMessage.CompareTo(m_sMessage) == 0 &&
            oCheck.m_nPriority.CompareTo(m_nPriority) == 0)
				return 0;

			return 1;
		}

		#endregion
        
        #region Virtual funcitons
        /// <summary>
        /// Does nothing here; derived types can override it.
        /// </summary>
        public virtual void SetValue(object newValue, string propertyName)
        {
        }
        #endregion
        #region ICommonTagProperty
        [System.ComponentModel.Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            // Starts as true; PropertyChanged is raised only when the value actually changes.
            get 
			{
				return this.m_bIsCommonPropertyEqual;
			}
            set
            {
                if (m_bIsCommonPropertyEqual != value)
                {
                    m_bIsCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }


        [System.ComponentModel.Browsable(false)]
        public virtual bool IsSampleProperty
        {
            // A plain flag: setting it raises no event.
            get
            {
                return this.m_bIsSampleProperty;
            }
            set
            {
                this.m_bIsSampleProperty = value;
            }
        }
        private bool m_bIsCommonPropertyEqual = true;
        private bool m_bIsSampleProperty;
        #endregion



        /// <summary>
        /// Reflects over the runtime type's public properties and keeps those whose type implements
        /// IPropertyEnabled. None of the public properties declared in this class qualifies, so any
        /// matches come from derived types.
        /// </summary>
        public List<string> GetPropertiesNamesToEnabled()
        {
            var collection = from oProperty in GetType().GetProperties().Cast<System.Reflection.PropertyInfo>()
                where oProperty.PropertyType.GetInterfaces().Contains(typeof (IPropertyEnabled))
                select oProperty.Name;

            return collection.ToList();
        }

        /// <summary>
        /// Returns the name only when exactly one public property has type PropBool; with none, or
        /// with several, it returns an empty string.
        /// </summary>
        public virtual string GetIsEnabledPropertyName()
        {
            var collection = from oProperty in GetType().GetProperties().Cast<System.Reflection.PropertyInfo>()
                where oProperty.PropertyType == typeof(PropBool)
                             select oProperty.Name;
            List<string> oIsDvdProperty = collection.ToList();
            if (oIsDvdProperty.Count == 1)
            {
                return oIsDvdProperty[0];
            }
            return "";
        }
        #region IEnabledProperties
        [System.ComponentModel.Browsable(false)]
		public bool IsEnabled
		{
			// Reads the editor, not the tag, so without a tag or with a cleared alarm flag it can
			// differ from the tag's state.
			get
			{
				return m_bIsEnabled.Value;
			}
			set
			{
				// If PropBool raises PropertyChanged for this assignment, OnPropertyObjectChanged
				// also switches the tag's alarm; the lines below then set both editors' enabled
				// state to match, for example false disables both.
				m_bIsEnabled.Value = value;
				if ( m_bIsEnabled.Value == false )
				{
					m_nPriority.IsEnabled = false;
					m_sMessage.IsEnabled = false;
				}
				else
				{
					m_nPriority.IsEnabled = true;
					m_sMessage.IsEnabled = true;
				}
			}
		}
		#endregion

		#region IDisposable Members

	    public virtual void Dispose()
	    {
	        // The standard pattern: the managed cleanup runs once, and finalization is suppressed.
	        this.Dispose(true);
	        GC.SuppressFinalize(this);
	    }
	    private bool m_bDisposed;
	    /// <summary>
	    /// Calls with disposing false only set the flag. Alarm-side handlers are removed from the
	    /// tag's alarm object even when the alarm is off. Fields are set to null afterwards, and m_bDisposed makes repeated
	    /// calls do nothing.
	    /// </summary>
	    protected virtual void Dispose(bool disposing)
	    {
            if ( !m_bDisposed )
            {
                if (disposing)
                {
                    // Any m_eAlarmField other than True or False leaves oAlarm null, so no alarm
                    // handlers are removed.
                    IBooleanAlarm oAlarm = null;
                    if (m_oTag != null)
                    {
                        if (m_eAlarmField == AlarmFields.True)
                        {
                            oAlarm = m_oTag.BooleanAlarm;
                        }
                        else if (m_eAlarmField == AlarmFields.False)
                        {
                            oAlarm = m_oTag.BooleanAlarmFalse;
                        }
                    }
                    if (oAlarm != null)
                    {
                        oAlarm.IsEnabled.UnregisterOnChanging(OnAlarmPropertyChanging);
                        oAlarm.Message.UnregisterOnChanging(OnAlarmPropertyChanging);
                        oAlarm.Priority.UnregisterOnChanging(OnAlarmPropertyChanging);
                        oAlarm.UnregisterOnChanged(OnAlarmChanged);
                    }

					// Each editor is unhooked from both handlers before it is disposed, so
					// disposing it cannot call back into this object.
					if ( this.m_bIsEnabled != null )
					{
						this.m_bIsEnabled.UnregisterOnPropertyChanged(OnPropertyObjectChanged);
						m_bIsEnabled.UnregisterOnPropertyChanging(OnPropertyObjectChanging);
						this.m_bIsEnabled.Dispose();
						this.m_bIsEnabled = null;
					}

                    if (this.m_nPriority != null)
                    {
                        m_nPriority.UnregisterOnPropertyChanged(OnPropertyObjectChanged);
                        m_nPriority.UnregisterOnPropertyChanging(OnPropertyObjectChanging);
                        this.m_nPriority.Dispose();
                        this.m_nPriority = null;
                    }

                    if (this.m_sMessage != null)
                    {
                        this.m_sMessage.UnregisterOnPropertyChanged(OnPropertyObjectChanged);
                        m_sMessage.UnregisterOnPropertyChanging(OnPropertyObjectChanging);
                        this.m_sMessage.Dispose();
                        this.m_sMessage = null;
                    }
                }

	            m_bDisposed = true;
            }
		}

		#endregion
	}
}
