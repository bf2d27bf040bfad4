/*
 * Sets up a numeric tag's own properties and the alarms attached to it. Minimum, maximum,
 * engineering units, setpoint and alarm-active properties are attached through AddProperty and
 * GetProperty, and min and max get type-based defaults only when the property did not exist yet.
 * Change handlers are then hooked to the value, min, max and alarm-active properties. Each alarm
 * that exists is initialised against this tag, given its fixed AlarmType, and in runtime mode is
 * bound to the tag only if enabled.
 */
using Kernel.Alarm;

namespace Kernel.Tag
{
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
    {
        protected void InitLocal()
        {
            // The null check is taken before the field is reassigned, so the defaults below go
            // only to a newly added property and an existing one keeps its value. Float gets
            // float.MinValue (about -3.4e38), Integer gets int.MinValue (-2147483648), and any
            // other type gets no default.
            bool created = _minValue == null;
            // The current field, possibly null, and the tag's Type go to AddProperty, and
            // GetProperty resolves the result. The explicit cast throws if that result is not a
            // TagProperty.
            _minValue = (TagProperty)GetProperty(AddProperty(TagPropertyType.MinValue, _minValue, Type));
            if (created)
            {
                if (Type == EnumTagType.Float)
                    _minValue.Value = float.MinValue;
                else if (Type == EnumTagType.Integer)
                    _minValue.ValueInt = int.MinValue;
            }

            created = _maxValue == null;
            _maxValue = (TagProperty)GetProperty(AddProperty(TagPropertyType.MaxValue, _maxValue, Type));
            if (created)
            {
                if (Type == EnumTagType.Float)
                    _maxValue.Value = float.MaxValue;
                else if (Type == EnumTagType.Integer)
                    _maxValue.ValueInt = int.MaxValue;
            }

            // Engineering units are always typed String whatever the tag's Type, and they get no
            // default.
            _engUnits = (TagProperty)GetProperty(AddProperty(TagPropertyType.EngUnits, _engUnits, EnumTagType.String));

            _setpoint = (TagProperty)GetProperty(AddProperty(TagPropertyType.SetPoint, _setpoint, EnumTagType.String));
            // A null or empty setpoint is replaced with 0, so the setpoint is never left empty
            // after this method.
            if (string.IsNullOrEmpty(_setpoint.ValueString))
                _setpoint.Value = 0;
            // By this point min, max and setpoint are already assigned for the value's change
            // handler.
            Value.RegisterOnChanging(ValueChanging);

            // These handlers are registered only after the defaults above are written, so seeding
            // a new min or max does not run MinMaxValueChanging. Both properties share the one
            // handler.
            _maxValue.RegisterOnChanging(MinMaxValueChanging);
            _minValue.RegisterOnChanging(MinMaxValueChanging);

            // Each alarm block follows the same pattern and skips alarms that are null.
            // initProperties always runs, SetTag runs only at runtime for an enabled alarm, and
            // AlarmType is set afterwards in every case.
            if (_limitAlarmLoLo != null)
            {
                _limitAlarmLoLo.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (_limitAlarmLoLo.IsEnabled.ValueBool)
                    {
                        _limitAlarmLoLo.SetTag(this);
                    }
                }
                _limitAlarmLoLo.AlarmType = AlarmFields.LoLo;
            }

            if (_limitAlarmLo != null)
            {
                _limitAlarmLo.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (_limitAlarmLo.IsEnabled.ValueBool)
                    {
                        _limitAlarmLo.SetTag(this);
                    }
                }
                _limitAlarmLo.AlarmType = AlarmFields.Lo;
            }

            if (_limitAlarmHi != null)
            {
                _limitAlarmHi.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (_limitAlarmHi.IsEnabled.ValueBool)
                    {
                        _limitAlarmHi.SetTag(this);
                    }
                }
                _limitAlarmHi.AlarmType = AlarmFields.Hi;
            }

            if (_limitAlarmHiHi != null)
            {
                _limitAlarmHiHi.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (_limitAlarmHiHi.IsEnabled.ValueBool)
                    {
                        _limitAlarmHiHi.SetTag(this);
                    }
                }
                _limitAlarmHiHi.AlarmType = AlarmFields.HiHi;
            }

            if (_deviationAlarm != null)
            {
                _deviationAlarm.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (_deviationAlarm.IsEnabled.ValueBool)
                    {
                        _deviationAlarm.SetTag(this);
                    }
                }
                _deviationAlarm.AlarmType = AlarmFields.Deviation;
            }

            if (_freezeAlarm != null)
            {
                _freezeAlarm.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (_freezeAlarm.IsEnabled.ValueBool)
                    {
                        _freezeAlarm.SetTag(this);
                    }
                }
                _freezeAlarm.AlarmType = AlarmFields.Freeze;
            }

            if (_watchdogAlarm != null)
            {
                _watchdogAlarm.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (WatchDogAlarm.IsEnabled.ValueBool)
                    {
                        _watchdogAlarm.SetTag(this);
                    }
                }
                _watchdogAlarm.AlarmType = AlarmFields.WatchDog;
            }

            if (_enumerationAlarm != null)
            {
                _enumerationAlarm.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (_enumerationAlarm.IsEnabled.ValueBool)
                    {
                        _enumerationAlarm.SetTag(this);
                    }
                }
                _enumerationAlarm.AlarmType = AlarmFields.Enumeration;
            }

            // Unlike the properties above, alarm-active is typed Boolean and kept without a cast
            // to TagProperty. Its handler is hooked last, after every alarm has been set up.
            _alarmActive = GetProperty(AddProperty(TagPropertyType.AlarmActive, _alarmActive, EnumTagType.Boolean));
            _alarmActive.RegisterOnChanging(AlarmActiveChanging);
        }
    }
}
