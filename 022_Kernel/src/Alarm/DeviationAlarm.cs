/*
 * Implements a deviation alarm for a tag. Check raises the alarm when the tag's real value moves
 * by more than Variance between two consecutive checks. TimeCheck clears the alarm once more than
 * TimeToLevelUp seconds pass without a check. The enabled flag, variance and time are TagProperty
 * objects stored in parameter slots after the base alarm's, and only these three are serialized.
 * The parent tag, last valid value and timing state are rebuilt by SetTag and initProperties after
 * loading. updateDeviation creates or disposes the variance, time and last-value properties when
 * the enabled flag changes.
 */
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Runtime.Serialization;

namespace Kernel.Alarm
{
    /// <summary>
    /// Serialized members use Order values 5 to 7, so they follow whatever the base alarm contract
    /// writes.
    /// </summary>
    [DataContract(Name = nameof(DeviationAlarm), Namespace = "Kernel.Alarm")]
    public class DeviationAlarm : AbstractAlarm, IDeviationAlarm, ITimeCheckedAlarm
    {
        #region fields

        /// <summary>
        /// Tolerance in the tag's real units. Created only while the alarm is enabled, so it may be
        /// null.
        /// </summary>
        [DataMember(Name = nameof(Variance), Order = 5)]
        private TagProperty varianceProperty;

        [DataMember(Name = nameof(TimeToLevelUp), Order = 6)]
        private TagProperty timeToLevelUpProperty;

        [DataMember(Name = nameof(IsEnabled), Order = 7)]
        private TagProperty isEnabledProperty;

        /// <summary>
        /// Not serialized, so it must be restored through SetTag or initProperties before Check can
        /// compare anything.
        /// </summary>
        private ITag parentTag;

        /// <summary>
        /// Runtime mirror of the last baseline value. It is not serialized and is recreated when
        /// the alarm is enabled.
        /// </summary>
        private TagProperty propLastValidValue;

        /// <summary>
        /// Baseline value for the next comparison. Null means the next Check only records a
        /// baseline and raises nothing.
        /// </summary>
        private double? lastChange;
        /// <summary>
        /// Time of the last baseline update or clear. TimeCheck measures elapsed time from here.
        /// </summary>
        private DateTime? lastCheck;

        private bool canPush;
        private bool disposed;

        #endregion fields


        #region properties

        public ITag ParentTag { get => parentTag; set => parentTag = value; }

        #endregion properties


        #region constructor
        /// <summary>
        /// The parameterless constructor creates no properties. They are attached later by
        /// setProperties or SetTag.
        /// </summary>
        public DeviationAlarm()
        {
            this.canPush = true;
        }

        public bool CanPush
        {
            get
            {
                return this.canPush;
            }

            set
            {
                this.canPush = value;
            }
        }

        /// <summary>
        /// Slot layout relative to base.NumParams: +0 variance, +1 time to level up, +2 last valid
        /// value, +3 enabled flag.
        /// </summary>
        public DeviationAlarm(ITag tag, bool isEnabled) : base(tag)
        {
            this.canPush = true;

            // A disabled alarm carries only the enabled flag. The other properties appear when
            // setProperties or updateDeviation sees it enabled.
            if (isEnabled)
            {
                this.varianceProperty = new TagProperty(tag);
                this.varianceProperty.Init(EnumTagType.Float, base.NumParams);

                this.timeToLevelUpProperty = new TagProperty(tag);
                this.timeToLevelUpProperty.Init(EnumTagType.Integer, (byte)(base.NumParams + 1));

                this.propLastValidValue = new TagProperty(tag);
                this.propLastValidValue.Init(EnumTagType.Float, (byte)(base.NumParams + 2));
            }

            // The enabled flag is always created, so later code reads IsEnabled without a null
            // check.
            this.isEnabledProperty = new TagProperty(tag);
            this.isEnabledProperty.Init(EnumTagType.Boolean, (byte)(base.NumParams + 3));
            this.isEnabledProperty.ValueBool = isEnabled;

            this.parentTag = tag;
        }

        #endregion constructor

        #region Methods

        /// <summary>
        /// Seeds the baseline with the tag's current value, so the first Check after init already
        /// compares against it.
        /// </summary>
        public override void initProperties(ITag tag)
        {
            base.initProperties(tag);

            this.parentTag = tag;
            this.lastChange = (this.parentTag.Value.ValueReal);
            this.lastCheck = DateTime.Now;

            setProperties(tag);
        }

        /// <summary>
        /// Only fills references that are still null. A tag already attached to the alarm or a
        /// property is never replaced.
        /// </summary>
        public override void SetTag(ITag tag)
        {
            if (this.parentTag == null) { this.parentTag = tag; }

            if (this.isEnabledProperty != null && this.isEnabledProperty.Tag == null) { this.isEnabledProperty.Tag = tag; }
            if (this.varianceProperty != null && this.varianceProperty.Tag == null) { this.varianceProperty.Tag = tag; }
            if (this.timeToLevelUpProperty != null && this.timeToLevelUpProperty.Tag == null) { this.timeToLevelUpProperty.Tag = tag; }

            base.SetTag(tag);
        }

        /// <summary>
        /// Binds deserialized properties that have no tag yet to their slot index and tag, then
        /// creates any properties still missing.
        /// </summary>
        private void setProperties(ITag tag)
        {
            if (this.varianceProperty != null && this.varianceProperty.Tag == null)
            {
                this.varianceProperty.Index = base.NumParams;
                this.varianceProperty.Tag = tag;
            }

            if (this.timeToLevelUpProperty != null && this.timeToLevelUpProperty.Tag == null)
            {
                this.timeToLevelUpProperty.Index = (byte)(base.NumParams + 1);
                this.timeToLevelUpProperty.Tag = tag;
            }

            if (this.isEnabledProperty != null)
            {
                if (this.propLastValidValue == null && this.isEnabledProperty.ValueBool)
                {
                    this.propLastValidValue = new TagProperty(tag);
                    this.propLastValidValue.Init(EnumTagType.Float, (byte)(base.NumParams + 2));
                }

                if (this.isEnabledProperty.Tag == null)
                {
                    this.isEnabledProperty.Index = (byte)(base.NumParams + 3);
                    this.isEnabledProperty.Tag = tag;
                }

                // For numeric tags, the tag's own setting overrides the stored enabled flag. This
                // happens after the last-value property may already have been created from the old
                // flag.
                if (tag is TagNumeric)
                {
                    this.isEnabledProperty.ValueBool = ((TagNumeric)tag).IsDeviationAlarmEnabled;
                }

                // Once enabled, all three value properties exist, so Variance and TimeToLevelUp
                // are non-null for Check and TimeCheck.
                if (this.isEnabledProperty.ValueBool)
                {
                    if (this.varianceProperty == null)
                    {
                        this.varianceProperty = new TagProperty(tag);
                        this.varianceProperty.Init(EnumTagType.Float, base.NumParams);
                    }

                    if (this.timeToLevelUpProperty == null)
                    {
                        this.timeToLevelUpProperty = new TagProperty(tag);
                        this.timeToLevelUpProperty.Init(EnumTagType.Integer, (byte)(base.NumParams + 1));
                    }

                    if (this.propLastValidValue == null)
                    {
                        this.propLastValidValue = new TagProperty(tag);
                        this.propLastValidValue.Init(EnumTagType.Float, (byte)(base.NumParams + 2));
                    }
                }
            }

            this.AlarmType = AlarmFields.Deviation;
        }

        /// <summary>
        /// Brings the property set in line with the enabled flag. Enabling creates missing
        /// properties; disabling disposes and nulls them before handing over to updateAlarm.
        /// </summary>
        public void updateDeviation()
        {
            if (this.isEnabledProperty.ValueBool)
            {
                if (this.varianceProperty == null)
                {
                    this.varianceProperty = new TagProperty(this.parentTag);
                    this.varianceProperty.Init(EnumTagType.Float, base.NumParams);
                }

                if (this.timeToLevelUpProperty == null)
                {
                    this.timeToLevelUpProperty = new TagProperty(this.parentTag);
                    this.timeToLevelUpProperty.Init(EnumTagType.Integer, (byte)(base.NumParams + 1));
                }

                if (this.propLastValidValue == null)
                {
                    this.propLastValidValue = new TagProperty(this.parentTag);
                    this.propLastValidValue.Init(EnumTagType.Float, (byte)(base.NumParams + 2));
                }

                updateAlarm(this.parentTag, true);
            }
            else
            {
                // Each property is disposed before its reference is dropped, so repeated disabling
                // finds nulls and skips Dispose.
                if (this.varianceProperty != null) { this.varianceProperty.Dispose(); }
                this.varianceProperty = null;

                if (this.timeToLevelUpProperty != null) { this.timeToLevelUpProperty.Dispose(); }
                this.timeToLevelUpProperty = null;

                if (this.propLastValidValue != null) { this.propLastValidValue.Dispose(); }
                this.propLastValidValue = null;

                updateAlarm(null, false);
            }
        }

        /// <summary>
        /// Adds nothing beyond the base handling. Tag binding after load happens in SetTag and
        /// initProperties.
        /// </summary>
        protected override void Deserialized(StreamingContext context)
        {
            base.Deserialized(context);
        }

        /// <summary>
        /// Get the type of this alarm.
        /// </summary>
        public override string Type { get { return "Deviation"; } }

        /// <summary>
        /// Compares the tag value with the last valid value and raises the alarm when the variance is exceeded.
        /// </summary>
        public override void Check()
        {
            double tagValue = default;

            try
            {
                if (this.IsEnabled.ValueBool)
                {
                    // With no baseline, this pass only stores the current value, so a first
                    // reading can never raise the alarm.
                    if (!this.lastChange.HasValue)
                    {
                        if (this.parentTag != null)
                        {
                            updatePropLastValidValue(this.parentTag.Value.ValueReal);
                        }
                    }
                    else if (this.parentTag != null)
                    {
                        tagValue = this.parentTag.Value.ValueReal;

                        // Compares against the previous reading, not a fixed setpoint. Example:
                        // baseline 10, variance 2, value 13 gives |3| > 2 and raises the alarm;
                        // value 12 gives 2, which is not greater, so nothing happens.
                        if (Math.Abs(tagValue - getValue()) > this.Variance.ValueReal)
                        {
                            setAlarm(active: true, value: tagValue.ToString());
                        }

                        // The baseline moves to the current value whether or not the alarm fired,
                        // so each check measures only the step since the last one.
                        updatePropLastValidValue(this.parentTag.Value.ValueReal);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the check, including one from an absent property, is logged
                // and not rethrown.
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Exception, RuntimeSource.Alarm, "DeviationAlarm Check " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Clears an active deviation once the alarm has been quiet long enough.
        /// </summary>
        public void TimeCheck()
        {
            if (!getDate().HasValue || this.IsEnabled.ValueBool == false)
            {
                return;
            }

            DateTime dateTimeNow = DateTime.Now;

            // Check stamps lastCheck on every enabled pass, so this is effectively the time since
            // the last Check or clear.
            long elapsedTicks = dateTimeNow.Ticks - getDate().Value.Ticks;

            // A DateTime tick is 100 ns, so TimeToLevelUp is in seconds. Example: 5 gives
            // 50,000,000 ticks, and the alarm clears only after more than 5 s.
            if (elapsedTicks <= (this.TimeToLevelUp.ValueInt * Math.Pow(10, 7)))
            {
                return;
            }

            // After clearing, lastCheck restarts the interval, so the next clear waits another
            // full period.
            setAlarm(false, null);
            this.lastCheck = DateTime.Now;
        }

        /// <summary>
        /// Get the deviation variance.
        /// </summary>
        public ITagProperty Variance
        {
            get { return this.varianceProperty; }
        }
        /// <summary>
        /// Get the deviation time level up.
        /// </summary>
        public ITagProperty TimeToLevelUp
        {
            get { return this.timeToLevelUpProperty; }
        }

        public ITagProperty PropLastValidValue
        {
            get { return this.propLastValidValue; }
        }

        /// <summary>
        /// Get the deviation alarm is enabled.
        /// </summary>
        public ITagProperty IsEnabled
        {
            get { return this.isEnabledProperty; }
        }

        /// <summary>
        /// Three extra slots are reported on top of the base alarm's parameters.
        /// </summary>
        internal override byte NumParams
        {
            get { return (byte)(base.NumParams + 3); }
        }
        /// <summary>
        /// Row order is enabled, time, variance, matching GetHeader. A missing property writes an
        /// empty cell so later columns keep their positions.
        /// </summary>
        internal override void GetParams(StringLine sl)
        {
            base.GetParams(sl);
            sl.Add(this.isEnabledProperty.ValueString);
            sl.Add(this.timeToLevelUpProperty != null ? this.timeToLevelUpProperty.ValueString : string.Empty);
            sl.Add(this.varianceProperty != null ? this.varianceProperty.ValueString : string.Empty);
        }

        /// <summary>
        /// Reads the same column order GetParams writes: enabled at +0, time at +1, variance at +2,
        /// counted from offSet plus the base parameter count.
        /// </summary>
        internal override void SetParams(StringLine sl, int offSet)
        {
            base.SetParams(sl, offSet);
            this.isEnabledProperty.ValueString = sl.GetElement(offSet + base.NumParams);
            // Values for properties that do not exist, because the alarm was disabled, are skipped
            // rather than creating the property here.
            if (this.varianceProperty != null) { this.varianceProperty.ValueString = sl.GetElement(offSet + base.NumParams + 2); }
            if (this.timeToLevelUpProperty != null) { this.timeToLevelUpProperty.ValueString = sl.GetElement(offSet + base.NumParams + 1); }
        }

        /// <summary>
        /// Header cells must stay in the same order as GetParams and SetParams use.
        /// </summary>
        internal override void GetHeader(StringLine sl)
        {
            base.GetHeader(sl);
            sl.Add(StringTable.DeviationAlarm_Header_Enable);
            sl.Add(StringTable.DeviationAlarm_Header_Time);
            sl.Add(StringTable.DeviationAlarm_Header_Variance);
        }

        /// <summary>
        /// Releases the four properties and timing state, then the base alarm.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls no-ops.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.isEnabledProperty != null) { this.isEnabledProperty.Dispose(); }
                this.isEnabledProperty = null;

                if (this.varianceProperty != null) { this.varianceProperty.Dispose(); }
                this.varianceProperty = null;

                if (this.timeToLevelUpProperty != null) { this.timeToLevelUpProperty.Dispose(); }
                this.timeToLevelUpProperty = null;

                if (this.propLastValidValue != null) { this.propLastValidValue.Dispose(); }
                this.propLastValidValue = null;

                this.lastChange = null;
                this.lastCheck = null;

                this.parentTag = null;
            }

            // The base is disposed even when disposing is false; only managed fields are released
            // conditionally.
            base.Dispose(disposing);

            this.disposed = true;
        }

        #region ICloneable Members

        /// <summary>
        /// Replaces the three serialized properties on the base clone with clones bound to the
        /// given tag. Properties that are null here are left as base.Clone produced them.
        /// </summary>
        public override object Clone(object tag)
        {
            DeviationAlarm clone = base.Clone(tag) as DeviationAlarm;

            if (this.isEnabledProperty != null)
            {
                clone.isEnabledProperty = this.isEnabledProperty.Clone(tag) as TagProperty;
            }

            if (this.varianceProperty != null)
            {
                clone.varianceProperty = this.varianceProperty.Clone(tag) as TagProperty;
            }

            if (this.timeToLevelUpProperty != null)
            {
                clone.timeToLevelUpProperty = this.timeToLevelUpProperty.Clone(tag) as TagProperty;
            }

            return clone;
        }

        #endregion

        /// <summary>
        /// Returns 0 when no baseline exists. Check only calls it after confirming lastChange has a
        /// value.
        /// </summary>
        private double getValue()
        {
            return this.lastChange.GetValueOrDefault();
        }

        /// <summary>
        /// Stores the new baseline, mirrors it into the last-value property when present, and
        /// restarts the TimeCheck interval.
        /// </summary>
        private void updatePropLastValidValue(double tagCurrentValue)
        {
            this.lastChange = tagCurrentValue;

            if (this.propLastValidValue != null)
            {
                this.propLastValidValue.ValueReal = getValue();
            }

            this.lastCheck = DateTime.Now;
        }

        /// <summary>
        /// Null until initProperties or a Check sets a baseline. TimeCheck does nothing while this
        /// is null.
        /// </summary>
        private DateTime? getDate()
        {
            return this.lastCheck;
        }
        #endregion Methods

    }
}
