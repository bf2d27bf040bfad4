/*
 * Maps numeric-tag property indexes to upper-case names and exposes the tag's range, units, set
 * point and optional alarms. GetPropertyName asks the base tag first and only falls back to its
 * own table, so a base name wins for any index both know. Each alarm switch property creates or
 * tears down one alarm object held in a field. Its getter reads that object's IsEnabled flag, and
 * a missing object reads as false. Every setter ends by copying its value into the tag-wide
 * IsAlarmEnabled, so the latest toggle of any alarm decides that flag.
 */
using Kernel.Alarm;
using System.Data.Odbc;
using System.Net.Http.Headers;
using System.ServiceModel.Channels;

namespace Kernel.Tag
{
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
    {
        /// <summary>
        /// Returns the property name for an index, or an empty string when neither the base tag nor
        /// this table knows it. Names are not unique: LIMIT, ISENABLED, MESSAGE and the other alarm
        /// field names repeat for every alarm. The result names a field within its alarm, not the
        /// alarm itself, so callers need the index to tell the LoLo LIMIT from the Hi LIMIT.
        /// </summary>
        public override string GetPropertyName(int index)
        {
            // The base result takes precedence; an empty string from it is the signal to try the
            // numeric-tag names below.
            string ret = base.GetPropertyName(index);
            if (ret != "")
                return ret;

            // Indexes are cast from the PropertyName enum. Placing default first has no effect,
            // because every case label is tested before default is taken, and default only breaks
            // out to the empty-string return.
            switch (index)
            {
                default:
                    break;

                case (int)PropertyName.MinValue:
                    return "MINVALUE";

                case (int)PropertyName.MaxValue:
                    return "MAXVALUE";

                case (int)PropertyName.EngUnits:
                    return "ENGUNITS";

                case (int)PropertyName.SetPoint:
                    return "SETPOINT";
                         
                // The LoLo, Lo, Hi and HiHi groups each return the same eleven names, so
                // LimitAlarmHi_Limit and LimitAlarmLoLo_Limit both yield LIMIT.
                case (int)PropertyName.LimitAlarmLoLo_Limit: return "LIMIT";
                case (int)PropertyName.LimitAlarmLoLo_IsEnabled: return "ISENABLED";
                case (int)PropertyName.LimitAlarmLoLo_Message: return "MESSAGE";
                case (int)PropertyName.LimitAlarmLoLo_Priority: return "PRIORITY";
                case (int)PropertyName.LimitAlarmLoLo_State: return "STATE";
                case (int)PropertyName.LimitAlarmLoLo_LastState: return "LASTSTATE";
                case (int)PropertyName.LimitAlarmLoLo_Ack: return "ACK";
                case (int)PropertyName.LimitAlarmLoLo_StartTime: return "STARTTIME";
                case (int)PropertyName.LimitAlarmLoLo_ReturnTime: return "RETURNTIME";
                case (int)PropertyName.LimitAlarmLoLo_AckTime: return "ACKTIME";
                case (int)PropertyName.LimitAlarmLoLo_Group: return "GROUP";

                case (int)PropertyName.LimitAlarmLo_Limit: return "LIMIT";
                case (int)PropertyName.LimitAlarmLo_IsEnabled: return "ISENABLED";
                case (int)PropertyName.LimitAlarmLo_Message: return "MESSAGE";
                case (int)PropertyName.LimitAlarmLo_Priority: return "PRIORITY";
                case (int)PropertyName.LimitAlarmLo_State: return "STATE";
                case (int)PropertyName.LimitAlarmLo_LastState: return "LASTSTATE";
                case (int)PropertyName.LimitAlarmLo_Ack: return "ACK";
                case (int)PropertyName.LimitAlarmLo_StartTime: return "STARTTIME";
                case (int)PropertyName.LimitAlarmLo_ReturnTime: return "RETURNTIME";
                case (int)PropertyName.LimitAlarmLo_AckTime: return "ACKTIME";
                case (int)PropertyName.LimitAlarmLo_Group: return "GROUP";

                case (int)PropertyName.LimitAlarmHi_Limit: return "LIMIT";
                case (int)PropertyName.LimitAlarmHi_IsEnabled: return "ISENABLED";
                case (int)PropertyName.LimitAlarmHi_Message: return "MESSAGE";
                case (int)PropertyName.LimitAlarmHi_Priority: return "PRIORITY";
                case (int)PropertyName.LimitAlarmHi_State: return "STATE";
                case (int)PropertyName.LimitAlarmHi_LastState: return "LASTSTATE";
                case (int)PropertyName.LimitAlarmHi_Ack: return "ACK";
                case (int)PropertyName.LimitAlarmHi_StartTime: return "STARTTIME";
                case (int)PropertyName.LimitAlarmHi_ReturnTime: return "RETURNTIME";
                case (int)PropertyName.LimitAlarmHi_AckTime: return "ACKTIME";
                case (int)PropertyName.LimitAlarmHi_Group: return "GROUP";

                case (int)PropertyName.LimitAlarmHiHi_Limit: return "LIMIT";
                case (int)PropertyName.LimitAlarmHiHi_IsEnabled: return "ISENABLED";
                case (int)PropertyName.LimitAlarmHiHi_Message: return "MESSAGE";
                case (int)PropertyName.LimitAlarmHiHi_Priority: return "PRIORITY";
                case (int)PropertyName.LimitAlarmHiHi_State: return "STATE";
                case (int)PropertyName.LimitAlarmHiHi_LastState: return "LASTSTATE";
                case (int)PropertyName.LimitAlarmHiHi_Ack: return "ACK";
                case (int)PropertyName.LimitAlarmHiHi_StartTime: return "STARTTIME";
                case (int)PropertyName.LimitAlarmHiHi_ReturnTime: return "RETURNTIME";
                case (int)PropertyName.LimitAlarmHiHi_AckTime: return "ACKTIME";
                case (int)PropertyName.LimitAlarmHiHi_Group: return "GROUP";

                // The watchdog names its time field TIMETOLEVELUP, while the freeze and deviation
                // alarms use TIME. Watchdog, freeze and deviation also carry LASTVALIDVALUE, which
                // the limit and set point groups lack.
                case (int)PropertyName.WatchdogAlarm_Variance: return "VARIANCE";
                case (int)PropertyName.WatchdogAlarm_TimeValidation: return "TIMETOLEVELUP";
                case (int)PropertyName.WatchdogAlarm_IsEnabled: return "ISENABLED";
                case (int)PropertyName.WatchdogAlarm_Message: return "MESSAGE";
                case (int)PropertyName.WatchdogAlarm_Priority: return "PRIORITY";
                case (int)PropertyName.WatchdogAlarm_State: return "STATE";
                case (int)PropertyName.WatchdogAlarm_LastState: return "LASTSTATE";
                case (int)PropertyName.WatchdogAlarm_Ack: return "ACK";
                case (int)PropertyName.WatchdogAlarm_LastValidValue: return "LASTVALIDVALUE";
                case (int)PropertyName.WatchdogAlarm_StartTime: return "STARTTIME";
                case (int)PropertyName.WatchdogAlarm_ReturnTime: return "RETURNTIME";
                case (int)PropertyName.WatchdogAlarm_AckTime: return "ACKTIME";
                case (int)PropertyName.WatchdogAlarm_Group: return "GROUP";

                // The freeze alarm's threshold is DEADBAND where the watchdog uses VARIANCE; the
                // remaining fields match the watchdog's names.
                case (int)PropertyName.FreezeAlarm_Deadband: return "DEADBAND";
                case (int)PropertyName.FreezeAlarm_TimeValidation: return "TIME";
                case (int)PropertyName.FreezeAlarm_IsEnabled: return "ISENABLED";
                case (int)PropertyName.FreezeAlarm_Message: return "MESSAGE";
                case (int)PropertyName.FreezeAlarm_Priority: return "PRIORITY";
                case (int)PropertyName.FreezeAlarm_State: return "STATE";
                case (int)PropertyName.FreezeAlarm_LastState: return "LASTSTATE";
                case (int)PropertyName.FreezeAlarm_Ack: return "ACK";
                case (int)PropertyName.FreezeAlarm_LastValidValue: return "LASTVALIDVALUE";
                case (int)PropertyName.FreezeAlarm_StartTime: return "STARTTIME";
                case (int)PropertyName.FreezeAlarm_ReturnTime: return "RETURNTIME";
                case (int)PropertyName.FreezeAlarm_AckTime: return "ACKTIME";
                case (int)PropertyName.FreezeAlarm_Group: return "GROUP";


                // The deviation group starts with its time field and otherwise repeats the freeze
                // alarm's names, with no threshold entry of its own.
                case (int)PropertyName.DeviationAlarm_TimeValidation: return "TIME";
                case (int)PropertyName.DeviationAlarm_IsEnabled: return "ISENABLED";
                case (int)PropertyName.DeviationAlarm_Message: return "MESSAGE";
                case (int)PropertyName.DeviationAlarm_Priority: return "PRIORITY";
                case (int)PropertyName.DeviationAlarm_State: return "STATE";
                case (int)PropertyName.DeviationAlarm_LastState: return "LASTSTATE";
                case (int)PropertyName.DeviationAlarm_Ack: return "ACK";
                case (int)PropertyName.DeviationAlarm_LastValidValue: return "LASTVALIDVALUE";
                case (int)PropertyName.DeviationAlarm_StartTime: return "STARTTIME";
                case (int)PropertyName.DeviationAlarm_ReturnTime: return "RETURNTIME";
                case (int)PropertyName.DeviationAlarm_AckTime: return "ACKTIME";
                case (int)PropertyName.DeviationAlarm_Group: return "GROUP";


                // NAME is a tag-level property listed among the alarm cases; where a case sits
                // does not change the lookup.
                case (int)PropertyName.Name:
                    return "NAME";

                // The set point alarm group has ten names, with neither LIMIT nor LASTVALIDVALUE.
                case (int)PropertyName.SetPointAlarm_IsEnabled: return "ISENABLED";
                case (int)PropertyName.SetPointAlarm_Message: return "MESSAGE";
                case (int)PropertyName.SetPointAlarm_Priority: return "PRIORITY";
                case (int)PropertyName.SetPointAlarm_State: return "STATE";
                case (int)PropertyName.SetPointAlarm_LastState: return "LASTSTATE";
                case (int)PropertyName.SetPointAlarm_Ack: return "ACK";
                case (int)PropertyName.SetPointAlarm_StartTime: return "STARTTIME";
                case (int)PropertyName.SetPointAlarm_ReturnTime: return "RETURNTIME";
                case (int)PropertyName.SetPointAlarm_AckTime: return "ACKTIME";
                case (int)PropertyName.SetPointAlarm_Group: return "GROUP";

                // IsAlarmEnabled is exposed as ALARMACTIVE rather than a name derived from the
                // property, so anything matching by name must use ALARMACTIVE.
                case (int)PropertyName.IsAlarmEnabled:
                    return "ALARMACTIVE";
            }

            // Reached for any index unknown to both the base tag and the switch above.
            return "";
        }

        /// <summary>
        /// _minValue
        /// </summary>
        public ITagProperty MinValue { get => _minValue; }

        /// <summary>
        /// _maxValue
        /// </summary>
        public ITagProperty MaxValue { get => _maxValue; }

        /// <summary>
        /// _engUnits
        /// </summary>
        public ITagProperty EngUnits { get => _engUnits; }

        /// <summary>
        /// _setpoint
        /// </summary>
        public ITagProperty SetPoint { get => _setpoint; }


        // Limit Hi
        /// <summary>
        /// check, set _limitAlarmHi
        /// </summary>
        public bool IsLimitAlarmHiEnabled
        {
            // Returns false both when no Hi alarm object exists and when one exists but its own
            // IsEnabled property is false.
            get { if (_limitAlarmHi != null) return _limitAlarmHi.IsEnabled.ValueBool; else return false; }
            set
            {
                // Enabling always builds a fresh LimitAlarm and assigns it to the field, replacing
                // whatever reference was there; InitOptional then sets the new alarm up on this
                // tag.
                if (value)
                {
                    // Hi and HiHi pass true as the second constructor argument, while Lo and LoLo
                    // pass false; all four pass true as the last argument.
                    _limitAlarmHi = new LimitAlarm(this, true, AlarmFields.Hi, true);
                    InitOptional(_limitAlarmHi);
                }
                else
                {
                    // Disabling when no alarm exists is a no-op apart from the IsAlarmEnabled
                    // assignment below.
                    if (_limitAlarmHi != null)
                    {
                        // The alarm is removed from the tag before it is disposed. The field is
                        // cleared afterwards so the getter reports false and a second disable
                        // finds null.
                        RemoveAlarm(_limitAlarmHi);
                        _limitAlarmHi.Dispose();
                        _limitAlarmHi = null;
                    }
                }
                // The tag-wide flag simply follows this call: setting Hi to false sets
                // IsAlarmEnabled to false even while other alarm objects still exist.
                IsAlarmEnabled = value;
            }
        }

        // Limit HiHi
        /// <summary>
        /// check, set _limitAlarmHiHi
        /// </summary>
        public bool IsLimitAlarmHiHiEnabled
        {
            // Reads the HiHi alarm's IsEnabled flag, giving false when the alarm has not been
            // created.
            get { if (_limitAlarmHiHi != null) return _limitAlarmHiHi.IsEnabled.ValueBool; else return false; }
            set
            {
                if (value)
                {
                    // Same creation pattern as the Hi alarm, but with AlarmFields.HiHi.
                    _limitAlarmHiHi = new LimitAlarm(this, true, AlarmFields.HiHi, true);
                    InitOptional(_limitAlarmHiHi);
                }
                else
                {
                    if (_limitAlarmHiHi != null)
                    {
                        // Same teardown order as the Hi alarm: remove, dispose, then clear the
                        // field.
                        RemoveAlarm(_limitAlarmHiHi);
                        _limitAlarmHiHi.Dispose();
                        _limitAlarmHiHi = null;
                    }
                }
                // Overwrites the tag-wide flag with this value, whatever the state of the other
                // alarms.
                IsAlarmEnabled = value;
            }
        }

        // Limit Lo
        /// <summary>
        /// check, set _limitAlarmLo
        /// </summary>
        public bool IsLimitAlarmLoEnabled
        {
            // Reads the Lo alarm's IsEnabled flag, giving false when the alarm has not been
            // created.
            get { if (_limitAlarmLo != null) return _limitAlarmLo.IsEnabled.ValueBool; else return false; }
            set
            {
                if (value)
                {
                    // Lo passes false as the second argument, unlike Hi and HiHi, together with
                    // AlarmFields.Lo.
                    _limitAlarmLo = new LimitAlarm(this, false, AlarmFields.Lo, true);
                    InitOptional(_limitAlarmLo);
                }
                else
                {
                    if (_limitAlarmLo != null)
                    {
                        // Removal comes before disposal, and the null assignment lets the getter
                        // fall back to false.
                        RemoveAlarm(_limitAlarmLo);
                        _limitAlarmLo.Dispose();
                        _limitAlarmLo = null;
                    }
                }
                // As with every alarm switch, the last call decides IsAlarmEnabled.
                IsAlarmEnabled = value;
            }
        }

        // Limit LoLo
        /// <summary>
        /// check, set _limitAlarmLoLo
        /// </summary>
        public bool IsLimitAlarmLoLoEnabled
        {
            // Reads the LoLo alarm's IsEnabled flag, giving false when the alarm has not been
            // created.
            get { if (_limitAlarmLoLo != null) return _limitAlarmLoLo.IsEnabled.ValueBool; else return false; }
            set
            {
                if (value)
                {
                    // Same constructor arguments as Lo apart from AlarmFields.LoLo.
                    _limitAlarmLoLo = new LimitAlarm(this, false, AlarmFields.LoLo, true);
                    InitOptional(_limitAlarmLoLo);
                }
                else
                {
                    if (_limitAlarmLoLo != null)
                    {
                        // Same remove, dispose and clear sequence as the other limit alarms.
                        RemoveAlarm(_limitAlarmLoLo);
                        _limitAlarmLoLo.Dispose();
                        _limitAlarmLoLo = null;
                    }
                }
                IsAlarmEnabled = value;
            }
        }

        /// <summary>
        /// Switches the deviation alarm on or off. The getter gives false while the field is null,
        /// otherwise it reads the alarm's IsEnabled flag.
        /// </summary>
        public bool IsDeviationAlarmEnabled
        {
            get { if (_deviationAlarm != null) return _deviationAlarm.IsEnabled.ValueBool; else return false; }
            set
            {
                if (value)
                {
                    // The deviation alarm takes only the tag and a flag, with no AlarmFields
                    // value, because one instance covers the whole group.
                    _deviationAlarm = new Kernel.Alarm.DeviationAlarm(this, true);
                    InitOptional(_deviationAlarm);
                }
                else
                {
                    if (_deviationAlarm != null)
                    {
                        // Remove before dispose, then clear the field so later reads and disables
                        // see null.
                        RemoveAlarm(_deviationAlarm);
                        _deviationAlarm.Dispose();
                        _deviationAlarm = null;
                    }
                }
                IsAlarmEnabled = value;
            }
        }

        /// <summary>
        /// Switches the freeze alarm on or off, following the same create-or-dispose pattern as the
        /// deviation alarm.
        /// </summary>
        public bool IsFreezeAlarmEnabled
        {
            get { if (_freezeAlarm != null) return _freezeAlarm.IsEnabled.ValueBool; else return false; }
            set
            {
                if (value)
                {
                    // Enabling always replaces the field with a new FreezeAlarm before
                    // InitOptional sets it up.
                    _freezeAlarm = new Kernel.Alarm.FreezeAlarm(this, true);
                    InitOptional(_freezeAlarm);
                }
                else
                {
                    if (_freezeAlarm != null)
                    {
                        // Remove before dispose, then clear the field.
                        RemoveAlarm(_freezeAlarm);
                        _freezeAlarm.Dispose();
                        _freezeAlarm = null;
                    }
                }
                IsAlarmEnabled = value;
            }
        }

        /// <summary>
        /// Switches the watchdog alarm on or off, following the same create-or-dispose pattern.
        /// </summary>
        public bool IsWatchDogAlarmEnabled
        {
            get { if (_watchdogAlarm != null) return _watchdogAlarm.IsEnabled.ValueBool; else return false; }
            set
            {
                if (value)
                {
                    // Enabling always replaces the field with a new WatchDogAlarm before
                    // InitOptional sets it up.
                    _watchdogAlarm = new Kernel.Alarm.WatchDogAlarm(this, true);
                    InitOptional(_watchdogAlarm);
                }
                else
                {
                    if (_watchdogAlarm != null)
                    {
                        // Remove before dispose, then clear the field so the getter returns false.
                        RemoveAlarm(_watchdogAlarm);
                        _watchdogAlarm.Dispose();
                        _watchdogAlarm = null;
                    }
                }
                // The watchdog toggle also overwrites the tag-wide IsAlarmEnabled flag.
                IsAlarmEnabled = value;
            }
        }
    }
}
