using Kernel.Alarm;

namespace Kernel.Tag
{
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
    {
        protected void InitLocal()
        {
            // The flag is read before AddProperty reassigns the field, so defaults go only to a
            // limit that was null on entry and loaded limits are kept.
            bool created = _minValue == null;
            _minValue = (TagProperty)GetProperty(AddProperty(TagPropertyType.MinValue, _minValue, Type));
            if (created)
            {
                // Float limits default to the float range through Value and integer limits to the
                // int range through ValueInt; any other Type gets no default.
                if (Type == EnumTagType.Float)
                    _minValue.Value = float.MinValue;
                else if (Type == EnumTagType.Integer)
                    _minValue.ValueInt = int.MinValue;
            }

            // Same rule as the minimum: the flag must be taken before the field is reassigned.
            created = _maxValue == null;
            _maxValue = (TagProperty)GetProperty(AddProperty(TagPropertyType.MaxValue, _maxValue, Type));
            if (created)
            {
                if (Type == EnumTagType.Float)
                    _maxValue.Value = float.MaxValue;
                else if (Type == EnumTagType.Integer)
                    _maxValue.ValueInt = int.MaxValue;
            }

            OAuQNf8Fkx = (TagProperty)GetProperty(AddProperty(TagPropertyType.EngUnits, OAuQNf8Fkx, EnumTagType.String));

            // The set point is stored as a String property, so emptiness is tested on ValueString;
            // a null or empty string is replaced by 0.
            knUQ5at4on = (TagProperty)GetProperty(AddProperty(TagPropertyType.SetPoint, knUQ5at4on, EnumTagType.String));
            if (string.IsNullOrEmpty(knUQ5at4on.ValueString))
                knUQ5at4on.Value = 0;
            // Handlers are registered after the limit defaults are written, so those writes do not
            // pass through the handlers registered here.
            Value.RegisterOnChanging(ValueChanging);

            _maxValue.RegisterOnChanging(MinMaxValueChanging);
            _minValue.RegisterOnChanging(MinMaxValueChanging);

            // Each alarm follows one pattern: initProperties runs whenever the alarm exists,
            // SetTag only in runtime mode and only when the alarm is enabled, and AlarmType is set
            // in every mode after SetTag.
            if (oCWQwwKvYJ != null)
            {
                oCWQwwKvYJ.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (oCWQwwKvYJ.IsEnabled.ValueBool)
                    {
                        oCWQwwKvYJ.SetTag(this);
                    }
                }
                oCWQwwKvYJ.AlarmType = AlarmFields.LoLo;
            }

            if (pWkQQHUDrf != null)
            {
                pWkQQHUDrf.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (pWkQQHUDrf.IsEnabled.ValueBool)
                    {
                        pWkQQHUDrf.SetTag(this);
                    }
                }
                pWkQQHUDrf.AlarmType = AlarmFields.Lo;
            }

            if (IWGQHB2BVc != null)
            {
                IWGQHB2BVc.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (IWGQHB2BVc.IsEnabled.ValueBool)
                    {
                        IWGQHB2BVc.SetTag(this);
                    }
                }
                IWGQHB2BVc.AlarmType = AlarmFields.Hi;
            }

            if (UXPQju9OUf != null)
            {
                UXPQju9OUf.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (UXPQju9OUf.IsEnabled.ValueBool)
                    {
                        UXPQju9OUf.SetTag(this);
                    }
                }
                UXPQju9OUf.AlarmType = AlarmFields.HiHi;
            }

            if (ehWQd6GEHD != null)
            {
                ehWQd6GEHD.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (ehWQd6GEHD.IsEnabled.ValueBool)
                    {
                        ehWQd6GEHD.SetTag(this);
                    }
                }
                ehWQd6GEHD.AlarmType = AlarmFields.Deviation;
            }

            if (XQeQuxNwhg != null)
            {
                XQeQuxNwhg.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (XQeQuxNwhg.IsEnabled.ValueBool)
                    {
                        XQeQuxNwhg.SetTag(this);
                    }
                }
                XQeQuxNwhg.AlarmType = AlarmFields.Freeze;
            }

            // The enabled check here reads WatchDogAlarm, not the field it guards.
            if (Oa8QJqHpKP != null)
            {
                Oa8QJqHpKP.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (WatchDogAlarm.IsEnabled.ValueBool)
                    {
                        Oa8QJqHpKP.SetTag(this);
                    }
                }
                Oa8QJqHpKP.AlarmType = AlarmFields.WatchDog;
            }

            if (G8gQLjmHtm != null)
            {
                G8gQLjmHtm.initProperties(this);
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (G8gQLjmHtm.IsEnabled.ValueBool)
                    {
                        G8gQLjmHtm.SetTag(this);
                    }
                }
                G8gQLjmHtm.AlarmType = AlarmFields.Enumeration;
            }

            // AlarmActive is created as a Boolean property after all alarms are prepared, and its
            // handler is attached right away.
            mOhQ8bGhQx = GetProperty(AddProperty(TagPropertyType.AlarmActive, mOhQ8bGhQx, EnumTagType.Boolean));
            mOhQ8bGhQx.RegisterOnChanging(AlarmActiveChanging);
        }
    }
}
