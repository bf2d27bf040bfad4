/*
 * Keeps a limit alarm on a tag: it compares the tag's current real value with a limit and raises
 * or clears the alarm, using "above" for Hi and HiHi and "below" for Lo and LoLo. Two serialized
 * TagProperty fields hold the state, an enabled flag and a string limit. The limit is created when
 * the alarm is enabled and disposed when it is disabled. After loading or cloning, initProperties
 * and SetTag attach the parent tag to properties that lack one. Parameters travel as two extra
 * columns, enabled then limit, after the base columns.
 */
namespace Kernel.Alarm
{
    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings;
    using Kernel.Helpers;
    using Kernel.Messages;
    using Kernel.Security;
    using Kernel.Tag;
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace="Kernel.Alarm", Name="LimitAlarm")]
    public partial class LimitAlarm : AbstractAlarm, ILimitAlarm, IAlarm, ICloneable, IDisposable, IAlarmEnabled
    {
        public ITag ParentTag
        {
            get
            {
                return this.parentTag;
            }
            set
            {
                this.parentTag = value;
            }
        }

        /// <summary>
        /// Creates neither property, so Limit and IsEnabled stay null until they are assigned, for
        /// example by deserialization.
        /// </summary>
        public LimitAlarm()
        {
            this.CanPush = true;
        }

        public LimitAlarm(ITag tag, bool bUpper, AlarmFields alarmType, bool isEnabled) : base(tag)
        {
            this.CanPush = true;

            AlarmType = alarmType;

            // The limit property takes index base.NumParams, the first index after the base
            // class's own parameters. The enabled flag takes the next index and is always created,
            // so it can be toggled later.
            if (isEnabled)
            {
                this.limitProperty = new TagProperty(tag);
                this.limitProperty.Init(EnumTagType.String, base.NumParams);
            }

            this.enabledProperty = new TagProperty(tag);
            this.enabledProperty.Init(EnumTagType.Boolean, (byte)(base.NumParams + 1));
            this.enabledProperty.ValueBool = isEnabled;

            this.ParentTag = tag;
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
        /// Runs the base setup first, then binds the parent tag and any unbound properties.
        /// </summary>
        public override void initProperties(ITag tag)
        {
            base.initProperties(tag);
            this.ParentTag = tag;
            this.InitTagProperties(tag);
        }

        /// <summary>
        /// Only fills in missing tags; properties already bound to a tag keep it.
        /// </summary>
        public override void SetTag(ITag tag)
        {
            if (this.ParentTag == null)
            {
                this.ParentTag = tag;
            }
            if (this.enabledProperty != null)
            {
                if (this.enabledProperty.Tag == null)
                {
                    this.enabledProperty.Tag = tag;
                }
            }
            if (this.limitProperty != null)
            {
                if (this.limitProperty.Tag == null)
                {
                    this.limitProperty.Tag = tag;
                }
            }
            base.SetTag(tag);
        }

        /// <summary>
        /// Sets the index together with the tag, and only for a property that has no tag yet.
        /// </summary>
        private void InitTagProperties(ITag c)
        {
            if (this.limitProperty != null)
            {
                if (this.limitProperty.Tag == null)
                {
                    this.limitProperty.Tag = c;
                    this.limitProperty.Index = base.NumParams;
                }
            }
            if (this.enabledProperty == null)
            {
                return;
            }
            if (this.enabledProperty.Tag == null)
            {
                this.enabledProperty.Tag = c;
                this.enabledProperty.Index = (byte)(base.NumParams + 1);
            }
            // For numeric tags the enabled flag is reloaded from the tag's own per-level flag, so
            // the tag's setting overrides the stored one; other alarm types keep their value.
            if (!(c is TagNumeric))
            {
                return;
            }
            switch (base.AlarmType)
            {
                case AlarmFields.Hi:
                    this.enabledProperty.ValueBool = ((TagNumeric)c).IsLimitAlarmHiEnabled;
                    return;

                case AlarmFields.HiHi:
                    this.enabledProperty.ValueBool = ((TagNumeric)c).IsLimitAlarmHiHiEnabled;
                    return;

                case AlarmFields.Lo:
                    this.enabledProperty.ValueBool = ((TagNumeric)c).IsLimitAlarmLoEnabled;
                    return;

                case AlarmFields.LoLo:
                    this.enabledProperty.ValueBool = ((TagNumeric)c).IsLimitAlarmLoLoEnabled;
                    return;
            }
        }

        /// <summary>
        /// Applies the current enabled flag. When enabled, it makes sure a limit exists and
        /// re-registers the alarm on the parent tag. When disabled, it drops the limit and calls
        /// updateAlarm with no tag.
        /// </summary>
        public void updateLimits()
        {
            if (this.enabledProperty.ValueBool)
            {
                if (this.limitProperty == null)
                {
                    this.limitProperty = new TagProperty(this.ParentTag);
                    this.limitProperty.Init(EnumTagType.String, base.NumParams);
                }
                this.updateAlarm(this.ParentTag, true);
            }
            else
            {
                if (this.limitProperty != null)
                {
                    this.limitProperty.Dispose();
                    this.limitProperty = null;
                }
                this.updateAlarm(null, false);
            }
        }

        protected override void Deserialized(StreamingContext context)
        {
            // A limit stored as Float is turned into String, the type GetParams, SetParams and the
            // percent check read, before the base handling runs.
            if ((this.limitProperty != null) && (this.limitProperty.Type == EnumTagType.Float))
            {
                this.limitProperty.ChangeTypeToString();
            }
            base.Deserialized(context);
        }

        public ITagProperty Limit
        {
            get
            {
                return this.limitProperty;
            }
        }

        public ITagProperty IsEnabled
        {
            get
            {
                return this.enabledProperty;
            }
        }

        public bool UpperLimit
        {
            get
            {
                return ((base.AlarmType == AlarmFields.Hi) || (base.AlarmType == AlarmFields.HiHi));
            }
        }

        public override string Type
        {
            get
            {
                return base.AlarmType.ToString("g");
            }
        }

        /// <summary>
        /// Both values are read as reals. Exceptions, including null properties, are logged and the
        /// alarm state is left as it was.
        /// </summary>
        public override void Check()
        {
            double d2;
            double d3;
            try
            {
                if (this.ParentTag == null)
                {
                    return;
                }
                d2 = this.ParentTag.Value.ValueReal;
                d3 = this.Limit.ValueReal;
                // A limit such as "80%" is taken as a share of the numeric tag's set point. With a
                // set point of 50, the limit becomes 80 * 50 / 100 = 40. If the tag is not numeric
                // or the text does not parse, d3 keeps the limit's own real value.
                if (this.Limit.ValueString.Contains("%"))
                {
                    ITagNumeric parentTag = this.ParentTag as ITagNumeric;
                    double percent;
                    if ((parentTag != null) && double.TryParse(this.Limit.ValueString.Replace("%", ""), out percent))
                    {
                        d3 = (percent * parentTag.SetPoint.ValueReal) / 100.0;
                    }
                }
                // The comparisons are strict, so a value equal to the limit clears the alarm in
                // both directions. For example, a Hi limit of 40 with value 40 clears, and 40.1
                // raises.
                if (this.UpperLimit)
                {
                    if (d2 > d3)
                    {
                        this.setAlarm(true, d2.ToString());
                    }
                    else
                    {
                        this.setAlarm(false, d2.ToString());
                    }
                }
                else if (d2 < d3)
                {
                    this.setAlarm(true, d2.ToString());
                }
                else
                {
                    this.setAlarm(false, d2.ToString());
                }
            }
            catch (Exception exception2)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Alarm, "LimitAlarm Check " + exception2.Message, exception2);
            }
        }

        /// <summary>
        /// Adds the enabled and limit columns to the base count. Callers inside the class use
        /// base.NumParams to find where these two start.
        /// </summary>
        internal override byte NumParams
        {
            get
            {
                return (byte)(base.NumParams + 2);
            }
        }

        internal override void GetParams(StringLine sl)
        {
            base.GetParams(sl);
            sl.Add(this.IsEnabled.ValueString);
            sl.Add(this.Limit.ValueString);
        }

        /// <summary>
        /// Reads the enabled flag at offSet + base.NumParams and the limit just after it. This is
        /// the same order GetParams writes and GetHeader labels.
        /// </summary>
        internal override void SetParams(StringLine sl, int offSet)
        {
            base.SetParams(sl, offSet);
            this.IsEnabled.ValueString = sl.GetElement(offSet + base.NumParams);
            this.Limit.ValueString = sl.GetElement(offSet + base.NumParams + 1);
        }

        internal override void GetHeader(StringLine sl)
        {
            base.GetHeader(sl);
            sl.Add(StringTable.LimitAlarm_Header_Enable);
            sl.Add(StringTable.LimitAlarm_Header_Limit);
        }

        /// <summary>
        /// The alreadyDisposed guard makes repeated calls do nothing. Owned properties are released
        /// only when disposing is true, but base disposal always runs.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (this.alreadyDisposed)
            {
                return;
            }
            if (disposing)
            {
                if (this.limitProperty != null)
                {
                    this.limitProperty.Dispose();
                    this.limitProperty = null;
                }
                if (this.enabledProperty != null)
                {
                    this.enabledProperty.Dispose();
                    this.enabledProperty = null;
                }
                this.parentTag = null;
            }
            base.Dispose(disposing);
            this.alreadyDisposed = true;
        }

        /// <summary>
        /// Each property is cloned against the new tag, so the copy does not share TagProperty
        /// instances with the original.
        /// </summary>
        public override object Clone(object tag)
        {
            LimitAlarm alarm = base.Clone(tag) as LimitAlarm;
            if (this.limitProperty != null)
            {
                alarm.limitProperty = this.limitProperty.Clone(tag) as TagProperty;
            }
            if (this.enabledProperty != null)
            {
                alarm.enabledProperty = this.enabledProperty.Clone(tag) as TagProperty;
            }
            return alarm;
        }


        /// <summary>
        /// The DataMember orders fix the serialized names and positions of the two persisted
        /// properties.
        /// </summary>
        [DataMember(Name="Limit", Order=5)]
        private TagProperty limitProperty;
        [DataMember(Name="IsEnabled", Order=7)]
        private TagProperty enabledProperty;
        /// <summary>
        /// Not serialized; initProperties or SetTag must restore it after loading.
        /// </summary>
        private ITag parentTag;
        private bool canPush;
        private bool alreadyDisposed;
    }
}
