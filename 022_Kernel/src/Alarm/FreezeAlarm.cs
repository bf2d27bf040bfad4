/*
 * Detects an analog tag whose value stops moving. Check compares each reading with a stored
 * reference value, and moves that reference and its timestamp only when the reading has drifted by
 * more than DeadBand. TimeCheck raises the alarm once that timestamp is older than Time seconds.
 * The settings are TagProperty objects at fixed indices after the base alarm's parameters:
 * DeadBand, Time, last valid value and IsEnabled at offsets 0 to 3. The two updateFreeze methods
 * create the DeadBand, Time and last-value properties when the alarm is enabled, and the public
 * one disposes them when it is disabled, so those three may be null.
 */
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Runtime.Serialization;

namespace Kernel.Alarm
{
    [DataContract(Name = "FreezeAlarm", Namespace = "Kernel.Alarm")]
    public class FreezeAlarm : AbstractAlarm, IFreezeAlarm, IWatchDogAlarm
    {
        /// <summary>
        /// Serialized settings, in data-contract order 5 to 7 after the base alarm's members. The
        /// last-valid-value property below is not serialized and is rebuilt by updateFreeze(ITag)
        /// after loading.
        /// </summary>
        [DataMember(Name = "DeadBand", Order = 5)]
        private TagProperty m_deadBand = null;

        [DataMember(Name = "Time", Order = 6)]
        private TagProperty m_time = null;

        [DataMember(Name = "IsEnabled", Order = 7)]
        private TagProperty m_isEnabled = null;

        private ITag m_theTag;
        private TagProperty m_propLastValidValue = null;
        /// <summary>
        /// Reference value for the freeze comparison; null until initProperties or the first Check
        /// seeds it.
        /// </summary>
        private double? m_lastValidValue = null;
        /// <summary>
        /// Time the reference value was last set. TimeCheck measures elapsed time from here, and
        /// every assignment through LastValidValue moves it to now.
        /// </summary>
        private DateTime m_timeLastValidValue;

        private bool m_canPush = true;
        /// <summary>
        /// Makes Dispose run its cleanup at most once.
        /// </summary>
        private bool m_Disposed = false;

        /// <summary>
        /// The analog tag to be monitored by the alarm.
        /// </summary>
        public ITag ParentTag
        {
            get
            {
                return m_theTag;
            }

            set
            {
                m_theTag = value;
            }
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public FreezeAlarm()
        {
            m_canPush = true;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="isEnabled"></param>
        public FreezeAlarm(ITag tag, bool isEnabled)
            : base(tag)
        {
            // A disabled alarm gets only the IsEnabled property; the other three are created later
            // by updateFreeze when the alarm becomes enabled.
            if (isEnabled)
            {
                m_deadBand = new TagProperty(tag);
                m_deadBand.Init(Kernel.Tag.EnumTagType.Float, base.NumParams);

                m_time = new TagProperty(tag);
                m_time.Init(Kernel.Tag.EnumTagType.Integer, (byte)(base.NumParams + 1));

                m_propLastValidValue = new TagProperty(tag);
                m_propLastValidValue.Init(Kernel.Tag.EnumTagType.Float, (byte)(base.NumParams + 2));
            }

            m_isEnabled = new TagProperty(tag);
            m_isEnabled.Init(Kernel.Tag.EnumTagType.Boolean, (byte)(base.NumParams + 3));
            // Stores the flag passed to the constructor; updateFreeze(ITag) later overwrites it
            // from a TagNumeric's IsFreezeAlarmEnabled.
            m_isEnabled.ValueBool = isEnabled;

            m_theTag = tag;
        }

        public bool CanPush
        {
            get
            {
                return m_canPush;
            }

            set
            {
                m_canPush = value;
            }
        }

        /// <summary>
        /// Initializes the properties of the specified tag. The Time tag
        /// establishes the length of the timeout, and the DeadBand tag
        /// establishes the threshold of value stasis.
        /// </summary>
        /// <param name="tag"></param>
        public override void initProperties(ITag tag)
        {
            base.initProperties(tag);
            m_theTag = tag;
            // Seeds the reference with the current reading and the timestamp with now, so freeze
            // timing starts at initialisation rather than at DateTime's default value.
            m_lastValidValue = m_theTag.Value.ValueReal;
            m_timeLastValidValue = DateTime.Now;
            updateFreeze(tag);
        }

        /// <summary>
        /// Sets the tag this alarm will monitor
        /// </summary>
        /// <param name="tag"></param>
        public override void SetTag(ITag tag)
        {
            // Only empty slots are filled: an existing tag or property binding is never replaced
            // here. The last-valid-value property is not rebound by this method.
            if (null == m_theTag)
            {
                m_theTag = tag;
            }

            if (null != m_isEnabled)
            {
                if (null == m_isEnabled.Tag)
                {
                    m_isEnabled.Tag = tag;
                }
            }

            if (null != m_deadBand)
            {
                if (null == m_deadBand.Tag)
                {
                    m_deadBand.Tag = tag;
                }
            }

            if (null != m_time)
            {
                if (null == m_time.Tag)
                {
                    m_time.Tag = tag;
                }
            }

            base.SetTag(tag);
        }

        /// <summary>
        /// Reattaches properties whose Tag is null at their fixed indices, for example after
        /// deserialization, and syncs IsEnabled from the tag. When enabled, it creates any missing
        /// property. It never disposes anything, unlike the public overload.
        /// </summary>
        private void updateFreeze(ITag c)
        {
            if (null != m_deadBand)
            {
                if (null == m_deadBand.Tag)
                {
                    m_deadBand.Index = base.NumParams;
                    m_deadBand.Tag = c;
                }
            }

            if (null != m_time)
            {
                if (null == m_time.Tag)
                {
                    m_time.Index = (byte)(base.NumParams + 1);
                    m_time.Tag = c;
                }
            }

            if (null != m_isEnabled)
            {
                // This block runs before IsEnabled is refreshed from the tag, so it acts on the
                // stored flag; the later block repeats the creation using the refreshed flag.
                if (null == m_propLastValidValue && m_isEnabled.ValueBool)
                {
                    m_propLastValidValue = new TagProperty(c);
                    m_propLastValidValue.Init(Kernel.Tag.EnumTagType.Float, (byte)(base.NumParams + 2));
                }

                if (null == m_isEnabled.Tag)
                {
                    m_isEnabled.Index = (byte)(base.NumParams + 3);
                    m_isEnabled.Tag = c;
                }

                // For numeric tags the tag's own setting wins over the value restored from
                // serialization or given to the constructor.
                if (c is TagNumeric)
                {
                    m_isEnabled.ValueBool = (c as TagNumeric).IsFreezeAlarmEnabled;
                }

                if (m_isEnabled.ValueBool)
                {
                    if (null == m_deadBand)
                    {
                        m_deadBand = new TagProperty(c);
                        m_deadBand.Init(Kernel.Tag.EnumTagType.Float, base.NumParams);
                    }

                    if (null == m_time)
                    {
                        m_time = new TagProperty(c);
                        m_time.Init(Kernel.Tag.EnumTagType.Integer, (byte)(base.NumParams + 1));
                    }

                    if (null == m_propLastValidValue)
                    {
                        m_propLastValidValue = new TagProperty(c);
                        m_propLastValidValue.Init(Kernel.Tag.EnumTagType.Float, (byte)(base.NumParams + 2));
                    }
                }
            }

            // Marks the alarm kind whether or not the alarm is enabled.
            AlarmType = AlarmFields.Freeze;
        }

        /// <summary>
        /// Creates the alarm properties when the alarm is enabled, or releases
        /// them and sets up failure conditions when it is disabled.
        /// </summary>
        public void updateFreeze()
        {
            // Call after IsEnabled changes: the enabled branch ensures all three properties exist
            // before updateAlarm, and the disabled branch disposes and nulls them before
            // updateAlarm.
            if (m_isEnabled.ValueBool)
            {
                if (null == m_deadBand)
                {
                    m_deadBand = new TagProperty(m_theTag);
                    m_deadBand.Init(Kernel.Tag.EnumTagType.Float, base.NumParams);
                }

                if (null == m_time)
                {
                    m_time = new TagProperty(m_theTag);
                    m_time.Init(Kernel.Tag.EnumTagType.Integer, (byte)(base.NumParams + 1));
                }

                if (null == m_propLastValidValue)
                {
                    m_propLastValidValue = new TagProperty(m_theTag);
                    m_propLastValidValue.Init(Kernel.Tag.EnumTagType.Float, (byte)(base.NumParams + 2));
                }

                updateAlarm(m_theTag, true);
            }
            else
            {
                if (null != m_deadBand)
                {
                    m_deadBand.Dispose();
                    m_deadBand = null;
                }

                if (null != m_time)
                {
                    m_time.Dispose();
                    m_time = null;
                }

                if (null != m_propLastValidValue)
                {
                    m_propLastValidValue.Dispose();
                    m_propLastValidValue = null;
                }

                //Set up failure conditions.
                updateAlarm(null, false);
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="context"></param>
        protected override void Deserialized(StreamingContext context)
        {
            base.Deserialized(context);
        }

        /// <summary>
        ///
        /// </summary>
        public override string Type
        {
            get
            {
                return "Freeze";
            }
        }
        /// <summary>
        /// Performs a check to see if the value of the analog tag has changed beyond
        /// the threshold established in the DeadBand tag. It does not measure the
        /// time since the last check was performed.
        /// </summary>
        public override void Check()
        {
            try
            {
                // Nothing is checked while disabled or without a tag; any exception is logged and
                // not rethrown, so one bad reading does not stop the caller.
                if (IsEnabled.ValueBool)
                {
                    if (null != m_theTag)
                    {
                        double currVal = m_theTag.Value.ValueReal;

                        // On the first call there is no reference yet, so the current reading
                        // becomes the reference and no comparison is made.
                        if (m_lastValidValue.HasValue)
                        {
                            // Example: reference 10.0 and DeadBand 0.5. A reading of 10.3 gives
                            // 0.3, so nothing changes and the timestamp keeps ageing. A reading of
                            // 10.7 gives 0.7 > 0.5, so setAlarm is called with false and the
                            // reading's text, and 10.7 becomes the new reference.
                            if (Math.Abs(currVal - LastValidValue) > DeadBand.ValueReal)
                            {
                                setAlarm(false, currVal.ToString());
                                // The reference value and its timestamp are refreshed only when
                                // the change exceeds DeadBand, so the comparison is against the
                                // value where the freeze began, not the previous sample.
                                LastValidValue = m_theTag.Value.ValueReal;
                            }
                        }
                        else
                        {
                            LastValidValue = m_theTag.Value.ValueReal;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, RuntimeSource.Alarm, "FreezeAlarm Check " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Raises the alarm when the value has not changed for longer than the Time setting.
        /// </summary>
        public void TimeCheck()
        {
            // Only time is checked here; Check is what moves the timestamp when the value changes.
            DateTime timeNow;

            if (!IsEnabled.ValueBool)
            {
                return;
            }

            timeNow = DateTime.Now;
            // DateTime ticks are 100 ns, so 10^7 ticks make one second and Time is in seconds.
            // Example: Time 30 gives a limit of 300,000,000 ticks, so the alarm fires once more
            // than 30 s have passed since the reference was last set.
            if (timeNow.Ticks - m_timeLastValidValue.Ticks > Time.ValueInt * Math.Pow(10, 7))
            {
                setAlarm(true, null);
                // Resetting the timestamp after firing means a value that stays frozen raises the
                // alarm again every Time seconds rather than on every call.
                m_timeLastValidValue = DateTime.Now;
            }
        }

        /// <summary>
        ///
        /// </summary>
        public ITagProperty DeadBand
        {
            get
            {
                return m_deadBand;
            }
        }

        /// <summary>
        /// Kept out of serialization; the backing field and the last-valid-value property carry the
        /// state.
        /// </summary>
        [IgnoreDataMember]
        private double LastValidValue
        {
            get
            {
                // Gives 0 when no reference exists; Check tests HasValue before relying on it.
                return m_lastValidValue.GetValueOrDefault();
            }

            set
            {
                m_lastValidValue = value;

                if (null != m_propLastValidValue)
                {
                    // Mirrors the new reference into its tag property when one exists (only while
                    // enabled).
                    m_propLastValidValue.ValueReal = LastValidValue;
                }

                m_timeLastValidValue = DateTime.Now;
            }
        }

        public ITagProperty PropLastValidValue
        {
            get
            {
                return m_propLastValidValue;
            }
        }

        public ITagProperty Time
        {
            get
            {
                return m_time;
            }
        }

        public ITagProperty IsEnabled
        {
            get
            {
                return this.m_isEnabled;
            }
        }

        /// <summary>
        /// Three extra text-line parameters: IsEnabled, DeadBand and Time, as written by GetParams
        /// and GetHeader.
        /// </summary>
        internal override byte NumParams
        {
            get
            {
                return (byte)(base.NumParams + 3);
            }
        }

        /// <summary>
        /// Writes IsEnabled, DeadBand, Time in that order, matching GetHeader's columns. A disabled
        /// alarm writes empty strings for the missing properties, so the column count stays fixed.
        /// </summary>
        internal override void GetParams(StringLine sl)
        {
            base.GetParams(sl);

            sl.Add(m_isEnabled.ValueString);
            sl.Add(null != m_deadBand ? m_deadBand.ValueString : string.Empty);
            sl.Add(null != m_time ? m_time.ValueString : string.Empty);
        }

        internal override void SetParams(StringLine sl, int offSet)
        {
            base.SetParams(sl, offSet);

            // Elements are read at the same offsets GetParams writes them: IsEnabled at
            // base.NumParams, DeadBand at +1, Time at +2. A disabled alarm has no DeadBand or Time
            // property, so those two are then skipped.
            if (null != m_time) { m_time.ValueString = sl.GetElement(offSet + base.NumParams + 2); }
            if (null != m_deadBand) { m_deadBand.ValueString = sl.GetElement(offSet + base.NumParams + 1); }
            m_isEnabled.ValueString = sl.GetElement(offSet + base.NumParams);
        }

        /// <summary>
        /// Header column order must match the value order in GetParams and the offsets read in
        /// SetParams.
        /// </summary>
        internal override void GetHeader(StringLine sl)
        {
            base.GetHeader(sl);

            sl.Add(StringTable.FreezeWatchDogAlarm_Header_Enable);
            sl.Add(StringTable.FreezeAlarm_Header_DeadBand);
            sl.Add(StringTable.FreezeWatchDogAlarm_Header_Time);
        }

        /// <summary>
        /// Disposes every owned property including IsEnabled and drops the tag and reference. A
        /// second call does nothing because of m_Disposed.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    if (null != m_deadBand)
                    {
                        m_deadBand.Dispose();
                        m_deadBand = null;
                    }
                    if (null != m_time)
                    {
                        m_time.Dispose();
                        m_time = null;
                    }

                    if (null != m_isEnabled)
                    {
                        m_isEnabled.Dispose();
                        m_isEnabled = null;
                    }
                    if (null != m_propLastValidValue)
                    {
                        m_propLastValidValue.Dispose();
                        m_propLastValidValue = null;
                    }
                    m_theTag = null;
                    m_lastValidValue = null;
                }

                base.Dispose(disposing);

                m_Disposed = true;
            }
        }

        /// <summary>
        /// Clones the three serialized properties against the new tag. The last-valid-value
        /// property, the reference value and its timestamp are left as base.Clone returns them.
        /// Properties that are null on this alarm are not cloned.
        /// </summary>
        public override object Clone(object tag)
        {
            FreezeAlarm alarm = base.Clone(tag) as FreezeAlarm;

            if (null != this.m_time)
            {
                alarm.m_time = this.m_time.Clone(tag) as TagProperty;
            }
            if (null != m_deadBand)
            {
                alarm.m_deadBand = this.m_deadBand.Clone(tag) as TagProperty;
            }
            if (null != m_isEnabled)
            {
                alarm.m_isEnabled = this.m_isEnabled.Clone(tag) as TagProperty;
            }
            return alarm;
        }
    }
}
