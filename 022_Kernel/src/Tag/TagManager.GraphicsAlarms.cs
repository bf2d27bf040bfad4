using Kernel.Alarm;

namespace Kernel.Tag
{
    /// <summary>
    /// The kinds of alarm a tag has switched on, for an alarm viewer that reads them without the alarm
    /// service (009 GAlarm.LoadAlarmFields) and for the service that answers them (033
    /// AlarmsService.GetAlarmConfiguration); written from those callers.
    /// </summary>
    public partial class TagManager
    {
        /// <summary>
        /// The AlarmFields bits (as an int) of the alarms the tag of this name ("@Tag", "Tag" or
        /// "Document/Tag") has enabled; 0 for a tag without alarms, a string or date tag, or no tag.
        /// </summary>
        public static int GetAlarmFields(string tagName)
        {
            AlarmFields fields = AlarmFields.None;
            switch (GetITag(tagName))
            {
                case ITagNumeric numeric:
                    if (numeric.IsLimitAlarmHiHiEnabled) fields |= AlarmFields.HiHi;
                    if (numeric.IsLimitAlarmHiEnabled) fields |= AlarmFields.Hi;
                    if (numeric.IsLimitAlarmLoEnabled) fields |= AlarmFields.Lo;
                    if (numeric.IsLimitAlarmLoLoEnabled) fields |= AlarmFields.LoLo;
                    if (numeric.IsDeviationAlarmEnabled) fields |= AlarmFields.Deviation;
                    if (numeric.IsFreezeAlarmEnabled) fields |= AlarmFields.Freeze;
                    if (numeric.IsWatchDogAlarmEnabled) fields |= AlarmFields.WatchDog;
                    if (numeric.IsEnumerationAlarmEnabled) fields |= AlarmFields.Enumeration;
                    break;
                case ITagBool boolean:
                    if (boolean.IsBooleanAlarmTrueEnabled) fields |= AlarmFields.True;
                    if (boolean.IsBooleanAlarmFalseEnabled) fields |= AlarmFields.False;
                    break;
            }
            return (int)fields;
        }
    }
}
