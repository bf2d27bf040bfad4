namespace Kernel.Tag
{
    using System;
    using System.Runtime.Serialization;
    using ProtoBuf;
    using ConfigSuite;
    using Kernel.Alarm;

    /// <summary>
    /// Abstraction class for all integer and float tags.
    /// </summary>
    [DataContract(Name = "TagNumeric", Namespace = "Kernel.Tag")]
    [ProtoInclude(1007, typeof(Kernel.Tag.TagInteger))]
    [ProtoInclude(1008, typeof(Kernel.Tag.TagFloat))]
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
    {
        //// Fields --------------------------------------

        /// <summary>
        /// Tag value lower limit.
        /// </summary>
        [DataMember(Name = "MinValue", Order = 11)]
        protected TagProperty _minValue;

        /// <summary>
        /// Tag value upper limit.
        /// </summary>
        [DataMember(Name = "MaxValue", Order = 12)]
        protected TagProperty _maxValue;

        /// <summary>
        /// Engineering Units.
        /// </summary>
        [DataMember(Name = "EngUnits", Order = 15)]
        private TagProperty _engUnits;

        /// <summary>
        /// Alarm Object for LoLo Limit.
        /// </summary>
        [DataMember(Name = "LimitAlarmLoLo", Order = 16)]
        private LimitAlarm _limitAlarmLoLo;

        /// <summary>
        /// Alarm Object for Lo Limit.
        /// </summary>
        [DataMember(Name = "LimitAlarmLo", Order = 32)]
        private LimitAlarm _limitAlarmLo;

        /// <summary>
        /// Alarm Object for calculation watchdog of tag.
        /// </summary>
        [DataMember(Name = "WatchdogAlarm", Order = 33)]
        private WatchDogAlarm _watchdogAlarm;

        /// <summary>
        /// Alarm Object for freeze detection of tag.
        /// </summary>
        [DataMember(Name = "FreezeAlarm", Order = 34)]
        private FreezeAlarm _freezeAlarm;

        /// <summary>
        /// Alarm Object for Deviation.
        /// </summary>
        [DataMember(Name = "DeviationAlarm", Order = 35)]
        private DeviationAlarm _deviationAlarm;

        /// <summary>
        /// Alarm Object for Hi Limit.
        /// </summary>
        [DataMember(Name = "LimitAlarmHi", Order = 36)]
        private LimitAlarm _limitAlarmHi;

        /// <summary>
        /// Alarm Object for HiHi Limit.
        /// </summary>
        [DataMember(Name = "LimitAlarmHiHi", Order = 37)]
        private LimitAlarm _limitAlarmHiHi;

        /// <summary>
        /// Setpoint for the Loops.
        /// </summary>
        private ITagProperty _setpointIface;

        /// <summary>
        /// Setpoint for the Loops.
        /// </summary>
        [DataMember(Name = "SetPoint", Order = 38)]
        private TagProperty _setpoint;

        /// <summary>
        /// Enumeration Alarm Processing.
        /// </summary>
        [DataMember(Name = "EnumerationAlarm", Order = 39)]
        private EnumerationAlarm _enumerationAlarm;

        /// <summary>
        /// Runtime creation flag.
        /// </summary>
        private bool _runtime;

        /// <summary>
        /// default instance for reset purposed.
        /// </summary>
        private static TagNumeric _default;

        /// <summary>
        /// initializes a new instance of the TagNumeric.
        /// </summary>
        /// <param name="bInit">local initialization flag.</param>
        public TagNumeric(bool bInit)
            : base(bInit)
        {
            // With bInit false the tag starts without local initialization, as when it is about to
            // be filled by loading.
            if (bInit)
            {
                InitLocal();
            }
        }

        /// <summary>
        /// Serializing Procedure.
        /// </summary>
        /// <param name="context"> Streaming Context.</param>
        protected override void Serializing(StreamingContext context)
        {
            // Every alarm is created on demand before saving so the saved data always holds all
            // eight alarm objects, even for tags that never configured one.
            if (_limitAlarmLoLo == null)
            {
                _limitAlarmLoLo = new LimitAlarm(this, false, AlarmFields.LoLo, false);
            }

            if (_limitAlarmLo == null)
            {
                _limitAlarmLo = new LimitAlarm(this, false, AlarmFields.Lo, false);
            }

            if (_limitAlarmHi == null)
            {
                // Hi and HiHi pass true where Lo and LoLo pass false, matching the side of the
                // range each alarm watches.
                _limitAlarmHi = new LimitAlarm(this, true, AlarmFields.Hi, false);
            }

            if (_limitAlarmHiHi == null)
            {
                _limitAlarmHiHi = new LimitAlarm(this, true, AlarmFields.HiHi, false);
            }

            if (_deviationAlarm == null)
            {
                _deviationAlarm = new DeviationAlarm(this, false);
            }

            if (_watchdogAlarm == null)
            {
                _watchdogAlarm = new WatchDogAlarm(this, false);
            }

            if (_freezeAlarm == null)
            {
                _freezeAlarm = new FreezeAlarm(this, false);
            }

            if (_enumerationAlarm == null)
            {
                _enumerationAlarm = new EnumerationAlarm(this, false);
            }

            // Outside runtime the optional parts are initialized before saving, so the saved
            // configuration includes them.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                InitOptional(null);
            }
        }

        /// <summary>
        /// Deserialized Procedure.
        /// </summary>
        /// <param name="context"> Streaming Context.</param>
        protected override void Deserialized(StreamingContext context)
        {
            // Base state is restored first so Type reflects the loaded tag before the limits are
            // checked against it.
            base.Deserialized(context);

            //// Converte _minValue and _maxValue for int.
            if (Type == Kernel.Tag.EnumTagType.Integer)
            {
                // A saved integer tag may carry limits stored as floating point; they are rebuilt
                // as integer properties so limit type matches the tag type. The cast truncates
                // toward zero, so a stored limit of 9.7 becomes 9 and -9.7 becomes -9. A value
                // outside the int range does not convert to a usable limit.
                if (_minValue.Type == Kernel.Tag.EnumTagType.Float)
                {
                    // The value is read before Dispose so it survives replacing the property.
                    double vd = (double)_minValue.ValueScript;
                    _minValue.Dispose();
                    _minValue = null;
                    _minValue = new TagProperty(this);
                    // Index 0 marks the lower limit; the upper limit uses index 1.
                    _minValue.Init(Type, 0);
                    _minValue.ValueInt = (int)vd;
                }

                if (_maxValue.Type == Kernel.Tag.EnumTagType.Float)
                {
                    double vd = (double)_maxValue.ValueScript;
                    _maxValue.Dispose();
                    _maxValue = null;
                    _maxValue = new TagProperty(this);
                    _maxValue.Init(Type, 1);
                    _maxValue.ValueInt = (int)vd;
                }
            }

            // Data saved without an enumeration alarm would otherwise leave this field null after
            // loading.
            if (_enumerationAlarm == null)
            {
                _enumerationAlarm = new EnumerationAlarm(this, false);
            }

            // Local initialization runs after the limits are replaced, so it sees the integer
            // limit properties.
            InitLocal();

            // Optional parts are initialized on load only at runtime; outside runtime they are
            // initialized before saving instead.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                InitOptional(null);
            }
        }
    }
}
