/*
 * Presents a numeric tag's deviation alarm in a property editor as five wrapper objects: an
 * enabled flag, variance, time to level up, message and priority. The wrappers and the alarm are
 * kept in sync in both directions. Edits on a wrapper reach ReverseWriting, which writes them into
 * the alarm. Changes on the alarm come back through AlarmEnabled_OnChanged and
 * IAlarm_OnPropertyChanged. The private DeviationAlarm property returns the alarm only while the
 * tag reports it enabled, so most writes are skipped while it is off. CreateWrappers builds or
 * resyncs the wrappers and subscribes them, and ConfigWrappers detaches and greys them out when
 * the alarm is switched off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kernel;
using ConfigSuite.AttributeHelper;
using System.ComponentModel;
using Editors.PropertyObjects;

namespace TagsEditor.PropertyObjects
{
    public class TPropertyDeviationAlarm : INotifyPropertyChanged, IEnabledProperties, ICloneable, IComparable, ICommonTagProperty, IDisposable
    {
        /// <summary>
        /// Null only when the parameterless constructor was used, as Clone does. In that case
        /// CreateWrappers returns at once and every write to the alarm is skipped.
        /// </summary>
        private Kernel.Tag.ITagNumeric m_Tag; 
        private PropBool m_IsEnabledAlarm;
        /// <summary>
        /// The concrete type follows the tag's StringType: PropEditDoubleEnabled for DOUBLE and
        /// PropEditIntEnabled for INT. For any other type it is left null.
        /// </summary>
        private IPropertyEnabled DtcVariance;
        private PropEditIntEnabled DtcTimeToLevelUp;
        private PropEditEnabled Message;
        private PropEditIntEnabled DtcPriority;
        /// <summary>
        /// Starts true. Its setter raises a change notification only when the value actually
        /// changes.
        /// </summary>
        private bool m_CommonPropertyEqual = true;
        private bool m_IsSampleProperty;
        private bool disposed;
        #region Properties

        [Order(0)]
        [AttributeDescription("Description_IsEnabled")]
        [AttributeDisplayName("DisplayName_IsEnabled")]
        public PropBool IsDeviationEnabled
        {
            get { return m_IsEnabledAlarm; }
            // The ReverseWriting subscription made in the constructors belongs to the PropBool
            // created there. An instance assigned here is stored and announced, and the alarm's
            // IsEnabled is copied from it only while the alarm is already enabled.
            set
            {
                m_IsEnabledAlarm = value;
                if (DeviationAlarm != null)
                    ((Kernel.Alarm.IAlarmEnabled)DeviationAlarm).IsEnabled.ValueBool = value.Value;
                SetChanged("IsDeviationEnabled");
            }
        }

        [Order(1)]
        [AttributeDescription("Description_Variance")]
        [AttributeDisplayName("DisplayName_Variance")]
        public IPropertyEnabled DeviationVariance
        {
            get { return DtcVariance; }
            set
            {
                DtcVariance = value;
                if (DeviationAlarm != null)
                {
                    // The cast must match the wrapper type CreateWrappers chose for this tag type.
                    // For a tag that is neither INT nor DOUBLE, the alarm is left untouched.
                    if (m_Tag.StringType == Kernel.Tag.EnumTagType.INT.ToString())
                        DeviationAlarm.Variance.ValueInt = ((PropEditIntEnabled)value).Value;
                    else if (m_Tag.StringType == Kernel.Tag.EnumTagType.DOUBLE.ToString())
                        DeviationAlarm.Variance.ValueReal = (double)((PropEditDoubleEnabled)value).Value;
                }
                SetChanged("DeviationVariance");
            }
        }

        [Order(2)]
        [AttributeDescription("Description_TimeToLevelUp")]
        [AttributeDisplayName("DisplayName_TimeToLevelUp")]
        public PropEditIntEnabled DeviationTimeToLevelUp
        {
            get { return DtcTimeToLevelUp; }
            set
            {
                DtcTimeToLevelUp = value;
                if (DeviationAlarm != null)
                    DeviationAlarm.TimeToLevelUp.ValueInt = ((PropEditInt)value).Value;
                SetChanged("DeviationTimeToLevelUp");
            }
        }

        [AttributeDescription("Description_Message")]
        [AttributeDisplayName("DisplayName_Message")]
        public PropEditEnabled DeviationMessage
        {
            get { return Message; }
            set
            {
                Message = value;
                if (DeviationAlarm != null)
                    DeviationAlarm.Message.ValueString = (value as PropEdit).Text;
                SetChanged("DeviationMessage");
            }
        }

        [AttributeDescription("Description_Priority")]
        [AttributeDisplayName("DisplayName_Priority")]
        public PropEditIntEnabled DeviationPriority
        {
            get { return DtcPriority; }
            set
            {
                DtcPriority = value;
                if (DeviationAlarm != null)
                    DeviationAlarm.Priority.ValueInt = ((PropEditInt)value).Value;
                SetChanged("DeviationPriority");
            }
        }
#endregion
        //Constructor
        public TPropertyDeviationAlarm()
        {
            // Without a tag, CreateWrappers returns immediately, so only the enabled flag exists.
            // The other four wrappers stay null until the property setters assign them, as Clone
            // does.
            m_IsEnabledAlarm = new PropBool();
            CreateWrappers();
            m_IsEnabledAlarm.PropertyChanged += new PropertyChangedEventHandler(ReverseWriting);
        }
        //Constructor
        public TPropertyDeviationAlarm(Kernel.Tag.ITagNumeric tag)
        {
            // A null tag is rejected before any field is set.
            if (tag == null)
                throw new ArgumentException("tag");

            m_Tag = tag;           
            m_IsEnabledAlarm = new PropBool();
            // The flag is seeded from the alarm only when the tag already has the deviation alarm
            // enabled. Otherwise it keeps PropBool's default.
            if (m_Tag != null & m_Tag.IsDeviationAlarmEnabled)
                m_IsEnabledAlarm.Value = ((Kernel.Alarm.IAlarmEnabled)DeviationAlarm).IsEnabled.ValueBool; 
            CreateWrappers();
            // The subscription is added only after seeding and building the wrappers. This way the
            // initial Value assignment and CreateWrappers do not loop back into ReverseWriting.
            m_IsEnabledAlarm.PropertyChanged += new PropertyChangedEventHandler(ReverseWriting);
        }
        //Functions
        private void CreateWrappers()
        {
            if (m_Tag == null)
                return;

            #region Create data type properties :
            #region Variance
            // The variance wrapper is created and filled from the alarm only once. Unlike the
            // other three wrappers, an existing variance wrapper is not pushed back into the alarm
            // here.
            if (DtcVariance == null)
            {
                if (m_Tag.StringType == Kernel.Tag.EnumTagType.DOUBLE.ToString())
                    DtcVariance = new PropEditDoubleEnabled();
                else if (m_Tag.StringType == Kernel.Tag.EnumTagType.INT.ToString())
                    DtcVariance = new PropEditIntEnabled();

                if (DeviationAlarm != null)
                {
                    if (m_Tag.StringType == Kernel.Tag.EnumTagType.DOUBLE.ToString())
                        ((PropEditDouble)(PropEditDoubleEnabled)DtcVariance).Value = (double?)DeviationAlarm.Variance.ValueReal;
                    else if (m_Tag.StringType == Kernel.Tag.EnumTagType.INT.ToString())
                        ((PropEditInt)(PropEditIntEnabled)DtcVariance).Value = DeviationAlarm.Variance.ValueInt;
                }
            }
            #endregion

            #region DtcTimeToLevelUp
            // The direction of the copy depends on whether the wrapper exists. A new wrapper takes
            // the alarm's value. An existing one overwrites the alarm. For example, if the wrapper
            // holds 5 and the alarm holds 3 when the alarm is switched on again, the alarm ends
            // with 5.
            if (DtcTimeToLevelUp == null)
            {
                DtcTimeToLevelUp = new PropEditIntEnabled();
                if (DeviationAlarm != null && DeviationAlarm.TimeToLevelUp != null)
                    ((PropEditInt)DtcTimeToLevelUp).Value = DeviationAlarm.TimeToLevelUp.ValueInt;
            }
            else if (DeviationAlarm != null && DeviationAlarm.TimeToLevelUp != null)
                DeviationAlarm.TimeToLevelUp.ValueInt = ((PropEditInt)DtcTimeToLevelUp).Value;
            #endregion

            #region DtcPriority
            // Same rule as for time to level up: a new wrapper takes the alarm's priority, and an
            // existing one writes its priority into the alarm.
            if (DtcPriority == null)
            {
                DtcPriority = new PropEditIntEnabled();
                if (DeviationAlarm != null && DeviationAlarm.Priority != null)
                    ((PropEditInt)DtcPriority).Value = DeviationAlarm.Priority.ValueInt;
            }
            else if (DeviationAlarm != null && DeviationAlarm.Priority != null)
                DeviationAlarm.Priority.ValueInt = ((PropEditInt)DtcPriority).Value;
            #endregion

            #region Message
            // AcceptReservedWords is set to true in both branches, so a wrapper assigned from
            // outside also gets it on the next run.
            if (Message == null)
            {
                Message = new PropEditEnabled() { AcceptReservedWords = true };
                if (DeviationAlarm != null && DeviationAlarm.Message != null)
                    Message.Text = DeviationAlarm.Message.ValueString;
            }
            else
            {
                Message.AcceptReservedWords = true;
                if (DeviationAlarm != null && DeviationAlarm.Message != null)
                    DeviationAlarm.Message.ValueString = Message.Text;
            }
            #endregion

            ((INotifyPropertyChanged)(object)DtcVariance).PropertyChanged -= new PropertyChangedEventHandler(ReverseWriting);
            // These removals, paired with the additions below, leave one ReverseWriting
            // subscription per wrapper no matter how many times CreateWrappers runs.
            // ReverseWriting and ConfigWrappers both call it again.
            DtcPriority.PropertyChanged -= new PropertyChangedEventHandler(ReverseWriting);
            DtcTimeToLevelUp.PropertyChanged -= new PropertyChangedEventHandler(ReverseWriting);
            Message.PropertyChanged -= new PropertyChangedEventHandler(ReverseWriting);
            ((INotifyPropertyChanged)(object)DtcVariance).PropertyChanged += new PropertyChangedEventHandler(ReverseWriting);
            DtcPriority.PropertyChanged += new PropertyChangedEventHandler(ReverseWriting);
            DtcTimeToLevelUp.PropertyChanged += new PropertyChangedEventHandler(ReverseWriting);
            Message.PropertyChanged += new PropertyChangedEventHandler(ReverseWriting);
            #endregion

            if (DeviationAlarm != null)
            {
                // Variance, time to level up and the enabled state are watched through
                // per-property changing callbacks. Message and priority arrive through the
                // alarm-level changed callback.
                DeviationAlarm.Variance.RegisterOnChanging(AlarmEnabled_OnChanged);
                DeviationAlarm.TimeToLevelUp.RegisterOnChanging(AlarmEnabled_OnChanged);
                ((Kernel.Alarm.IAlarmEnabled)DeviationAlarm).IsEnabled.RegisterOnChanging(AlarmEnabled_OnChanged);
                DeviationAlarm.RegisterOnChanged(new Kernel.Alarm.PropertyChangedAlarmHandler(IAlarm_OnPropertyChanged));
            }

            // The four value wrappers become editable only while the enabled flag is set.
            if (m_IsEnabledAlarm.Value)
            {
                Message.IsEnabled = true;
                DtcPriority.IsEnabled = true;
                DtcTimeToLevelUp.IsEnabled = true;
                DtcVariance.IsEnabled = true;
            }
            else
            {
                Message.IsEnabled = false;
                DtcPriority.IsEnabled = false;
                DtcTimeToLevelUp.IsEnabled = false;
                DtcVariance.IsEnabled = false;
            }

            // CanPush is held false on the alarm while the four change notifications are raised,
            // and then restored to true. Any listener that reacts to them therefore sees the alarm
            // with CanPush off.
            if (DeviationAlarm != null)
                DeviationAlarm.CanPush = false;
            SetChanged("DeviationVariance");
            SetChanged("DeviationTimeToLevelUp");
            SetChanged("DeviationMessage");
            SetChanged("DeviationPriority");
            if (DeviationAlarm != null)
                DeviationAlarm.CanPush = true;
        }
        /// <summary>
        /// Detaches ReverseWriting from the four value wrappers, so edits made while the alarm is
        /// off are not written into it. It also greys the wrappers out. Only CreateWrappers
        /// subscribes them again.
        /// </summary>
        private void ConfigWrappers()
        {
            ((INotifyPropertyChanged)(object)DtcVariance).PropertyChanged -= new PropertyChangedEventHandler(ReverseWriting);
            DtcPriority.PropertyChanged -= new PropertyChangedEventHandler(ReverseWriting);
            DtcTimeToLevelUp.PropertyChanged -= new PropertyChangedEventHandler(ReverseWriting);
            Message.PropertyChanged -= new PropertyChangedEventHandler(ReverseWriting);

            DtcVariance.IsEnabled = false;
            DtcPriority.IsEnabled = false;
            DtcTimeToLevelUp.IsEnabled = false;
            Message.IsEnabled = false;

            if (DeviationAlarm != null)
                DeviationAlarm.CanPush = false;
            SetChanged("DeviationVariance");
            SetChanged("DeviationTimeToLevelUp");
            SetChanged("DeviationMessage");
            SetChanged("DeviationPriority");
            if (DeviationAlarm != null)
                DeviationAlarm.CanPush = true;
        }
        /// <summary>
        /// Routes a wrapper's change by sender. Value wrappers write into the alarm and return. The
        /// enabled flag either turns the alarm on and rebuilds the wrappers, or falls through to
        /// the switch-off block at the end.
        /// </summary>
        private void ReverseWriting(object sender, PropertyChangedEventArgs e)
        {
            // Notifications about IsCommonPropertyEqual are bookkeeping, not value edits, so they
            // never reach the alarm.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (sender == m_IsEnabledAlarm)
            {
                SetChanged("IsDeviationEnabled");
                if (m_IsEnabledAlarm.Value)
                {
                    if (m_Tag != null)
                    {
                        // The tag flag is set first. The CreateWrappers call below can then see a
                        // non-null DeviationAlarm and push the wrappers' current values into the
                        // newly enabled alarm.
                        m_Tag.IsDeviationAlarmEnabled = true;
                        ((Kernel.Alarm.IAlarmEnabled)m_Tag.DeviationAlarm).IsEnabled.ValueBool = true;
                    }
                    CreateWrappers();
                }
                else if (m_Tag != null && !m_Tag.IsDeviationAlarmEnabled)
                    return;
            }
            else
                if (sender == DtcPriority)
            {
                SetChanged("DeviationPriority");
                if (DeviationAlarm != null)
                    DeviationAlarm.Priority.ValueInt = ((PropEditInt)DtcPriority).Value;
                return;
            }
            else
                if (sender == DtcTimeToLevelUp)
                {
                    SetChanged("DeviationTimeToLevelUp");
                    if (DeviationAlarm != null)
                        DeviationAlarm.TimeToLevelUp.ValueInt = ((PropEditInt)DtcTimeToLevelUp).Value;
                    return;
                }
                else
                   if (sender == Message)
                {
                    SetChanged("DeviationMessage");
                    // After the text is stored, CreateWrappers runs again. It reapplies
                    // AcceptReservedWords, refreshes subscriptions and raises the four
                    // notifications.
                    if (DeviationAlarm == null)
                        return;
                    DeviationAlarm.Message.ValueString = Message.Text;
                    CreateWrappers();
                    return;
                }
                else
                       if (sender == DtcVariance)
                {
                    SetChanged("DeviationVariance");
                    if (DeviationAlarm != null)
                    {
                        // The variance is written through the wrapper type matching the tag's
                        // StringType. Any other tag type leaves the alarm unchanged.
                        if ( m_Tag.StringType == Kernel.Tag.EnumTagType.INT.ToString())
                            DeviationAlarm.Variance.ValueInt = ((PropEditIntEnabled)DtcVariance).Value;
                        else
                            if ( m_Tag.StringType == Kernel.Tag.EnumTagType.DOUBLE.ToString())
                            DeviationAlarm.Variance.ValueReal = (double)((PropEditDoubleEnabled)DtcVariance).Value;
                    }
                    return;
                }
                else
                    return;

            // Reached only from the enabled-flag branch. When the flag was just turned on it does
            // nothing.
            if (!m_IsEnabledAlarm.Value)
            {
                // ConfigWrappers runs while the tag flag is still set, so DeviationAlarm is
                // non-null there and its CanPush toggling applies to the alarm.
                ConfigWrappers();
                if (m_Tag != null)
                {
                    m_Tag.IsDeviationAlarmEnabled = false;
                    // m_Tag.DeviationAlarm is read directly, because once the tag flag is cleared
                    // the DeviationAlarm property returns null.
                    if (m_Tag.DeviationAlarm != null)
                        ((Kernel.Alarm.IAlarmEnabled)m_Tag.DeviationAlarm).IsEnabled.ValueBool = false;
                }
            }
        }
        /// <summary>
        /// Mirrors an alarm-side change into the matching wrapper, converting newValue to that
        /// wrapper's type. For example, an integer 2 arriving for a DOUBLE tag's variance becomes
        /// 2.0. Every path returns true, including when the alarm is currently unavailable.
        /// </summary>
        private bool AlarmEnabled_OnChanged(Kernel.Tag.ITagProperty sender, int propertyNumber, object newValue)
        {
            if (DeviationAlarm == null)
                return true;
            if (sender == ((Kernel.Alarm.IAlarmEnabled)DeviationAlarm).IsEnabled)
                m_IsEnabledAlarm.Value = Convert.ToBoolean(newValue);
            else
                if (sender == DeviationAlarm.Variance)
            {
                if (m_Tag.StringType == Kernel.Tag.EnumTagType.DOUBLE.ToString())
                    ((PropEditDoubleEnabled)DtcVariance).Value = Convert.ToDouble(newValue);
                else if (m_Tag.StringType == Kernel.Tag.EnumTagType.INT.ToString())
                    ((PropEditIntEnabled)DtcVariance).Value = Convert.ToInt32(newValue);
            }
            else
                if (sender == DeviationAlarm.TimeToLevelUp)
                ((PropEditInt)DtcTimeToLevelUp).Value = Convert.ToInt32(newValue);
            return true;
        }
        /// <summary>
        /// Handles only the "Message" and "Priority" property names. Any other name is ignored, and
        /// the method returns true.
        /// </summary>
        private bool IAlarm_OnPropertyChanged(Kernel.Alarm.AbstractAlarm sender, string propertyName, object newValue)
        {
            switch (propertyName)
            {
                case "Message":
                    Message.Text = newValue.ToString();
                    break;
                case "Priority":
                    DtcPriority.Value = Convert.ToInt32(newValue);
                    break;
            }
            return true;
        }

        //Properties :
        [Browsable(false)]
        public string LayoutValue
        {
            get { return null; }
            set { return; }
        }

        /// <summary>
        /// Null when there is no tag or the tag's deviation alarm flag is off. The guarded writes
        /// throughout the class turn into no-ops in those states.
        /// </summary>
        private Kernel.Alarm.IDeviationAlarm DeviationAlarm
        {
            get
            {
                if (m_Tag != null)
                {
                    if (m_Tag.IsDeviationAlarmEnabled)
                        return m_Tag.DeviationAlarm;
                    else
                        return null;
                }
                else
                    return null;
            }
        }

        //INotifyPropertyChanged
        private PropertyChangedEventHandler myEvent;
        /// <summary>
        /// Adds a handler without locking. It combines the handler with a snapshot of the current
        /// delegate and stores the result only if the field still holds that snapshot. Otherwise it
        /// retries with the newer value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = myEvent;
                PropertyChangedEventHandler tmp;

                do
                {
                    tmp = handler;
                    PropertyChangedEventHandler newMyEvent = (PropertyChangedEventHandler)Delegate.Combine(tmp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref myEvent, newMyEvent, tmp);
                } while (handler != tmp);
            }
            // Same compare-and-retry loop as add, using Delegate.Remove instead of
            // Delegate.Combine.
            remove
            {
                PropertyChangedEventHandler handler = myEvent;
                PropertyChangedEventHandler tmp;

                do
                {
                    tmp = handler;
                    PropertyChangedEventHandler newMyEvent = (PropertyChangedEventHandler)Delegate.Remove(tmp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref myEvent, newMyEvent, tmp);
                } while (handler != tmp);
            }
        }
        /// <summary>
        /// Raises PropertyChanged with this object as sender. It does nothing when there are no
        /// subscribers.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (myEvent == null)
                return;
            myEvent(this, new PropertyChangedEventArgs(prop));
        }
        /// <summary>
        /// Registers to the PropertyChanged event.
        /// </summary>
        /// <param name="handler">PropertyChanged event handler.</param>
        public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Existing subscriptions with the same method as handler are removed before adding it.
            // Registering one handler twice therefore leaves a single subscription.
            if (myEvent != null)
                UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }

        /// <summary>
        /// Unregisters from the PropertyChanged event.
        /// </summary>
        /// <param name="handler">PropertyChanged event handler.</param>
        public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (myEvent == null)
                return;
            // Iterates over a snapshot of the invocation list, so the removals inside the loop do
            // not disturb the iteration. Matching is by Method only, so a subscription of the same
            // method on another target is removed as well.
            Delegate[] ds = myEvent.GetInvocationList();
            for (int i = 0; i < ds.Length; i++)
            {
                Delegate d = ds[i];
                if (d.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)d;
                }
            }
        }
        //INotifyPropertyChanging

        private PropertyChangingEventHandler eventChanging;
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler handler = eventChanging;
                PropertyChangingEventHandler tmp;

                do
                {
                    tmp = handler;
                    PropertyChangingEventHandler newMyEvent = (PropertyChangingEventHandler)Delegate.Combine(tmp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref eventChanging, newMyEvent, tmp);
                } while (handler != tmp);
            }
            remove
            {
                PropertyChangingEventHandler handler = eventChanging;
                PropertyChangingEventHandler tmp;

                do
                {
                    tmp = handler;
                    PropertyChangingEventHandler newMyEvent = (PropertyChangingEventHandler)Delegate.Remove(tmp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref eventChanging, newMyEvent, tmp);
                } while (handler != tmp);
            }
        }
        
        /// <summary>
        /// Raises PropertyChanging with this object as sender. It does nothing when there are no
        /// subscribers.
        /// </summary>
        protected void SetChanging(string prop)
        {
            if (eventChanging == null)
                return;
            eventChanging(this, new PropertyChangingEventArgs(prop));
        }
        /// <summary>
        /// Registers to the PropertyChanging event.
        /// </summary>
        /// <param name="handler">PropertyChanging event handler.</param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // As with the changed event, earlier subscriptions of the same method are removed
            // before the handler is added.
            if (eventChanging != null)
                UnregisterOnPropertyChanging(handler);
            PropertyChanging += handler;
        }

        /// <summary>
        /// Unregisters from the PropertyChanging event.
        /// </summary>
        /// <param name="handler">PropertyChanging event handler.</param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (eventChanging == null)
                return;
            Delegate[] ds = eventChanging.GetInvocationList();
            for (int i = 0; i < ds.Length; i++)
            {
                Delegate d = ds[i];
                if (d.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)d;
                }
            }
        }

        //ICloneable
        public object Clone()
        {
            // The copy comes from the parameterless constructor, so it has no tag. Its setters
            // only store the cloned wrappers and raise notifications. The copy is tied to no
            // alarm, and its value wrappers are not subscribed to ReverseWriting.
            var obj = Activator.CreateInstance(this.GetType());
            ((TPropertyDeviationAlarm)obj).IsDeviationEnabled = this.IsDeviationEnabled.Clone() as PropBool;
            ((TPropertyDeviationAlarm)obj).DeviationVariance = (this.DeviationVariance as ICloneable).Clone() as IPropertyEnabled;
            ((TPropertyDeviationAlarm)obj).DeviationTimeToLevelUp = (this.DeviationTimeToLevelUp as PropEditInt).Clone() as PropEditIntEnabled;
            ((TPropertyDeviationAlarm)obj).DeviationMessage = (this.DeviationMessage as PropEdit).Clone() as PropEditEnabled;
            ((TPropertyDeviationAlarm)obj).DeviationPriority = (this.DeviationPriority as PropEditInt).Clone() as PropEditIntEnabled;
            return obj;
        }
        /// <summary>
        /// Compares an object of TPropertyDeviationAlarm class type to this object, based on values.
        /// </summary>
        /// <param name="obj">TPropertyDeviationAlarm object to compare.</param>
        /// <returns>0 if equals, 1 if not equals or if obj is not a TPropertyDeviationAlarm object.</returns>
        public int CompareTo(object obj)
        {
            // Tests equality only: it returns 0 when all five wrappers compare equal and 1
            // otherwise, never a negative number. The checks run in the order priority, message,
            // variance, time to level up, then enabled flag. Each comparison is called on obj's
            // wrapper with this object's wrapper as the argument.
            var tmp = obj as TPropertyDeviationAlarm;
            if (tmp != null)
            {
                if (((PropEditInt)tmp.DeviationPriority).CompareTo(DeviationPriority) == 0)
                {
                    if (((PropEdit)tmp.DeviationMessage).CompareTo(DeviationMessage) == 0)
                    {
                        if (((IComparable)tmp.DeviationVariance).CompareTo(DeviationVariance) == 0)
                        {
                            if (((PropEditInt)tmp.DeviationTimeToLevelUp).CompareTo(DeviationTimeToLevelUp) == 0)
                            {
                                if (tmp.IsDeviationEnabled.CompareTo(IsDeviationEnabled) == 0)
                                    return 0;
                            }
                        }
                    }
                }
            }
            return 1;
        }
        /// <summary>
        /// Selects the specified property in the wrappers class
        /// and sets it's value to the new value.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        /// <param name="propertyName">Name of the property that's going to be changed.</param>
        public virtual void SetValue(object newValue, string propertyName)
        {
            // Copies one named property from another instance's wrapper into this instance's
            // wrapper, using the wrapper's own SetValue. Nothing happens when newValue is not a
            // TPropertyDeviationAlarm or the name matches no branch.
            var nvn = newValue as TPropertyDeviationAlarm;

            if (nvn != null)
            {
                if (propertyName == "DeviationPriority")
                {
                    DeviationPriority.SetValue(nvn.DeviationPriority, "Value");
                }
                else
                    if (propertyName == "DeviationMessage")
                    {
                        Message.SetValue(nvn.Message, "Text");
                    }
                    else
                        if (propertyName == "DeviationVariance")
                        {
                            // The cast is chosen by this instance's tag type, so both instances
                            // are expected to wrap tags of the same type.
                            if (((Kernel.Tag.ITypeString)m_Tag).StringType == Kernel.Tag.EnumTagType.INT.ToString())
                                ((PropEditIntEnabled)DtcVariance).SetValue(nvn.DtcVariance, "Value");
                            else
                                if (((Kernel.Tag.ITypeString)m_Tag).StringType == Kernel.Tag.EnumTagType.DOUBLE.ToString())
                                ((PropEditDoubleEnabled)DtcVariance).SetValue(nvn.DtcVariance, "Value");
                        }
                        else
                            if (propertyName == "DeviationTime" || propertyName == "DeviationTimeToLevelUp")
                            {
                                DtcTimeToLevelUp.SetValue(nvn.DtcTimeToLevelUp, "Value");
                            }
                            else
                                if (propertyName == "IsDeviationEnabled")
                                {
                                    m_IsEnabledAlarm.SetValue(nvn.m_IsEnabledAlarm, "Value");
                                }
            }
            else
            {
                return;
            }
        }
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get
            {
                return m_CommonPropertyEqual;
            }
            set
            {
                // Repeated assignments of the same value raise no notification.
                if (m_CommonPropertyEqual == value)
                    return;
                m_CommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        [Browsable(false)]
        public virtual bool IsSampleProperty
        {
            get
            {
                return m_IsSampleProperty;
            }
            set
            {
                // Unlike IsCommonPropertyEqual, a change here raises no notification.
                if (m_IsSampleProperty == value)
                    return;
                m_IsSampleProperty = value;
            }
        }

        public List<string> GetPropertiesNamesToEnabled()
        {
            // Uses reflection on the runtime type, so properties added by a derived class are also
            // found. A property qualifies when its declared type is IPropertyEnabled or implements
            // it.
            var list = from oProperty in GetType().GetProperties().Cast<System.Reflection.PropertyInfo>()
                       where oProperty.PropertyType.Equals(typeof(Editors.PropertyObjects.IPropertyEnabled))
                             || oProperty.PropertyType.GetInterfaces().Contains(typeof(Editors.PropertyObjects.IPropertyEnabled))
                       select oProperty.Name;
            return list.ToList();
        }

        public virtual string GetIsEnabledPropertyName()
        {
            var listPropNameToEnable = from oProperty in GetType().GetProperties().Cast<System.Reflection.PropertyInfo>()
                                       where oProperty.PropertyType == typeof(Editors.PropertyObjects.PropBool)
                                       select oProperty.Name;
            var list = listPropNameToEnable.ToList();
            // Exactly one public property declared as PropBool must exist. In this class that is
            // IsDeviationEnabled, and it is returned. With zero or several matches, for example in
            // a derived class, the method returns an empty string.
            if (list.Count != 1)
                return "";

            return list[0];
        }
        [Browsable(false)]
        public bool IsEnabled
        {
            get
            {
                return IsDeviationEnabled.Value;
            }
            set
            {
                // Sets the shared flag's Value, then reads it back and toggles the four value
                // wrappers' IsEnabled to match.
                IsDeviationEnabled.Value = value;
                if(!IsDeviationEnabled.Value)
                {
                    Message.IsEnabled = false;
                    DtcPriority.IsEnabled = false;
                    DtcTimeToLevelUp.IsEnabled = false;
                    DtcVariance.IsEnabled = false;
                    return;
                }
                Message.IsEnabled = true;
                DtcPriority.IsEnabled = true;
                DtcTimeToLevelUp.IsEnabled = true;
                DtcVariance.IsEnabled = true;
            }
        }
        public virtual void Dispose()
        {
            // Disposes managed resources and then suppresses finalization for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // When not called from Dispose(), the object is only marked disposed, and no managed
            // objects are touched.
            if (disposing == false)
            {
                disposed = true;
                return;
            }
            // Callbacks are removed from the alarm only while DeviationAlarm is non-null, that is,
            // while the tag still has the deviation alarm enabled.
            if (DeviationAlarm != null)
            {
                DeviationAlarm.Variance.UnregisterOnChanging(AlarmEnabled_OnChanged);
                DeviationAlarm.TimeToLevelUp.UnregisterOnChanging(AlarmEnabled_OnChanged);
                ((Kernel.Alarm.IAlarmEnabled)DeviationAlarm).IsEnabled.UnregisterOnChanging(AlarmEnabled_OnChanged);
                DeviationAlarm.UnregisterOnChanged(IAlarm_OnPropertyChanged);
            }
            // Each wrapper is disposed and then cleared.
            m_IsEnabledAlarm.Dispose();
            m_IsEnabledAlarm = null;
            ((IDisposable)DtcVariance).Dispose();
            DtcVariance = null;
            DtcPriority.Dispose();
            DtcPriority = null;
            DtcTimeToLevelUp.Dispose();
            DtcTimeToLevelUp = null;
            Message.Dispose();
            Message = null;
            
            disposed = true; // Ensure that Dispose can be called only once
        }
    }
}
