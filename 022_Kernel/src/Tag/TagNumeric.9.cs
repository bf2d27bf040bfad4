/*
 * Copies the state of one of a numeric tag's alarms into the tag's named properties by calling
 * UpdateProperty once per field. The alarm passed in is matched against the tag's alarm fields in
 * turn: LoLo, Lo, Hi and HiHi limits, then watchdog, freeze, deviation and enumeration. Only the
 * first matching branch runs. Each branch sends the fields every alarm has, such as state,
 * acknowledgement, message, priority, group and the start, acknowledge and return times, plus the
 * fields only that kind of alarm has. An alarm that is null or matches none of the fields leaves
 * every property unchanged.
 */
using System;
using System.ServiceModel;
using ProtoBuf;
using Kernel.Alarm;

namespace Kernel.Tag
{
    /// <summary>
    /// Class to manage all types of numerical tags.
    /// </summary>
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
    {
        #region Notification properties

        /// <summary>
        /// Update properties of Alarm
        /// </summary>
        public void UpdatePropertiesAlarm(IAlarm alarm)
        {
            // A null alarm falls straight through, so no property is touched and no error is
            // raised.
            if (alarm != null)
            {
                // The checks run in a fixed order and stop at the first match. If one alarm object
                // were stored in two of these fields, only the earlier branch would run.
                if (alarm == _limitAlarmLoLo)
                {
                    // The state and acknowledgement values go through Convert.ToInt32, so they are
                    // published as integers and not in their own types.
                    UpdateProperty("LastAlarmState", Convert.ToInt32(_limitAlarmLoLo.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(_limitAlarmLoLo.Ack));
                    // String.Format("{0}", x) turns a null into an empty string and anything else
                    // into its ToString text, so Message never reaches UpdateProperty as null.
                    UpdateProperty("Message", String.Format("{0}", _limitAlarmLoLo.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(_limitAlarmLoLo.AlarmState));
                    UpdateProperty("Priority", _limitAlarmLoLo.Priority);
                    UpdateProperty("Group", _limitAlarmLoLo.Group);
                    UpdateProperty("StartTime", _limitAlarmLoLo.StartTime);
                    UpdateProperty("AckTime", _limitAlarmLoLo.AckTime);
                    UpdateProperty("ReturnTime", _limitAlarmLoLo.ReturnTime);
                    // Limit is published as text formatted with the current culture, so a limit of
                    // 12.5 may show as "12.5" or "12,5" depending on the machine's settings.
                    UpdateProperty("Limit", String.Format("{0}", _limitAlarmLoLo.Limit));

                }
                else if (alarm == _limitAlarmLo)
                {
                    // The Lo branch sends the same property names and conversions as LoLo. Nothing
                    // in the names themselves tells which limit alarm the values came from.
                    UpdateProperty("LastAlarmState", Convert.ToInt32(_limitAlarmLo.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(_limitAlarmLo.Ack));
                    UpdateProperty("Message", String.Format("{0}", _limitAlarmLo.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(_limitAlarmLo.AlarmState));
                    UpdateProperty("Priority", _limitAlarmLo.Priority);
                    UpdateProperty("Group", _limitAlarmLo.Group);
                    UpdateProperty("StartTime", _limitAlarmLo.StartTime);
                    UpdateProperty("AckTime", _limitAlarmLo.AckTime);
                    UpdateProperty("ReturnTime", _limitAlarmLo.ReturnTime);
                    UpdateProperty("Limit", String.Format("{0}", _limitAlarmLo.Limit));
                }
                else if (alarm == _limitAlarmHi)
                {
                    // Each limit branch, Hi included, differs only in which field it reads.
                    UpdateProperty("LastAlarmState", Convert.ToInt32(_limitAlarmHi.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(_limitAlarmHi.Ack));
                    UpdateProperty("Message", String.Format("{0}", _limitAlarmHi.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(_limitAlarmHi.AlarmState));
                    UpdateProperty("Priority", _limitAlarmHi.Priority);
                    UpdateProperty("Group", _limitAlarmHi.Group);
                    UpdateProperty("StartTime", _limitAlarmHi.StartTime);
                    UpdateProperty("AckTime", _limitAlarmHi.AckTime);
                    UpdateProperty("ReturnTime", _limitAlarmHi.ReturnTime);
                    UpdateProperty("Limit", String.Format("{0}", _limitAlarmHi.Limit));
                }
                else if (alarm == _limitAlarmHiHi)
                {
                    // HiHi is the last of the four limit alarms. Only these four send a Limit
                    // property.
                    UpdateProperty("LastAlarmState", Convert.ToInt32(_limitAlarmHiHi.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(_limitAlarmHiHi.Ack));
                    UpdateProperty("Message", String.Format("{0}", _limitAlarmHiHi.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(_limitAlarmHiHi.AlarmState));
                    UpdateProperty("Priority", _limitAlarmHiHi.Priority);
                    UpdateProperty("Group", _limitAlarmHiHi.Group);
                    UpdateProperty("StartTime", _limitAlarmHiHi.StartTime);
                    UpdateProperty("AckTime", _limitAlarmHiHi.AckTime);
                    UpdateProperty("ReturnTime", _limitAlarmHiHi.ReturnTime);
                    UpdateProperty("Limit", String.Format("{0}", _limitAlarmHiHi.Limit));
                }
                else if (alarm == _watchdogAlarm)
                {
                    // The watchdog branch sends no Limit. In its place it sends Time and the
                    // alarm's last valid value.
                    UpdateProperty("LastAlarmState", Convert.ToInt32(_watchdogAlarm.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(_watchdogAlarm.Ack));
                    UpdateProperty("Message", String.Format("{0}", _watchdogAlarm.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(_watchdogAlarm.AlarmState));
                    UpdateProperty("Priority", _watchdogAlarm.Priority);
                    UpdateProperty("Group", _watchdogAlarm.Group);
                    UpdateProperty("StartTime", _watchdogAlarm.StartTime);
                    UpdateProperty("AckTime", _watchdogAlarm.AckTime);
                    UpdateProperty("ReturnTime", _watchdogAlarm.ReturnTime);
                    // Time is passed through as it is, without conversion.
                    UpdateProperty("Time", _watchdogAlarm.Time);
                    // The last valid value is formatted to text in the same way as Message, so a
                    // null becomes an empty string.
                    UpdateProperty("PropLastValidValue", String.Format("{0}", _watchdogAlarm.PropLastValidValue));
                }
                else if (alarm == _freezeAlarm)
                {
                    // The freeze branch sends the common fields, then the last valid value,
                    // DeadBand and Time.
                    UpdateProperty("LastAlarmState", Convert.ToInt32(_freezeAlarm.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(_freezeAlarm.Ack));
                    UpdateProperty("Message", String.Format("{0}", _freezeAlarm.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(_freezeAlarm.AlarmState));
                    UpdateProperty("Priority", _freezeAlarm.Priority);
                    UpdateProperty("Group", _freezeAlarm.Group);
                    UpdateProperty("StartTime", _freezeAlarm.StartTime);
                    UpdateProperty("AckTime", _freezeAlarm.AckTime);
                    UpdateProperty("ReturnTime", _freezeAlarm.ReturnTime);
                    UpdateProperty("PropLastValidValue", String.Format("{0}", _freezeAlarm.PropLastValidValue));
                    // DeadBand and Time are passed unconverted, unlike the last valid value, which
                    // is turned into a string just above.
                    UpdateProperty("DeadBand", _freezeAlarm.DeadBand);
                    UpdateProperty("Time", _freezeAlarm.Time);
                }
                else if (alarm == _deviationAlarm)
                {
                    // The deviation branch sends the common fields plus Variance, the last valid
                    // value and TimeToLevelUp.
                    UpdateProperty("LastAlarmState", Convert.ToInt32(_deviationAlarm.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(_deviationAlarm.Ack));
                    UpdateProperty("Message", String.Format("{0}", _deviationAlarm.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(_deviationAlarm.AlarmState));
                    UpdateProperty("Priority", _deviationAlarm.Priority);
                    UpdateProperty("Group", _deviationAlarm.Group);
                    UpdateProperty("StartTime", _deviationAlarm.StartTime);
                    UpdateProperty("AckTime", _deviationAlarm.AckTime);
                    UpdateProperty("ReturnTime", _deviationAlarm.ReturnTime);
                    // Variance and TimeToLevelUp are passed as they are. Only the last valid value
                    // is formatted to a string.
                    UpdateProperty("Variance", _deviationAlarm.Variance);
                    UpdateProperty("PropLastValidValue", String.Format("{0}", _deviationAlarm.PropLastValidValue));
                    UpdateProperty("TimeToLevelUp", _deviationAlarm.TimeToLevelUp);
                }
                else if (alarm == _enumerationAlarm)
                {
                    // The enumeration branch sends the common fields plus Name and IsEnabled, and
                    // sends no Limit, Time or last valid value.
                    UpdateProperty("LastAlarmState", Convert.ToInt32(_enumerationAlarm.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(_enumerationAlarm.Ack));
                    UpdateProperty("Message", String.Format("{0}", _enumerationAlarm.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(_enumerationAlarm.AlarmState));
                    UpdateProperty("Priority", _enumerationAlarm.Priority);
                    UpdateProperty("Group", _enumerationAlarm.Group);
                    UpdateProperty("StartTime", _enumerationAlarm.StartTime);
                    UpdateProperty("AckTime", _enumerationAlarm.AckTime);
                    UpdateProperty("ReturnTime", _enumerationAlarm.ReturnTime);
                    // Name and IsEnabled are passed unconverted. This last branch has no else, so
                    // any alarm that is not one of the eight fields is ignored.
                    UpdateProperty("Name", _enumerationAlarm.Name);
                    UpdateProperty("IsEnabled", _enumerationAlarm.IsEnabled);
                }
 
            }
        }

        #endregion
    }
}
