/*
 * Gives each alarm and property of the numeric tag several names that all reach one backing field,
 * and holds the property keys and the code that drops an alarm's properties by key. Every alias is
 * a plain get/set pass-through with no copy or check, so a value or null written through one name
 * is seen at once through all the others. For example, Dispose nulls _isAlarmActive and the null
 * checks in UpdateAlarmActive then see the same empty field. The key numbers here, the ranges in
 * RemoveOptional and the indexes GetPropertyIndex returns are the same numbers, so a change to one
 * must be made to all three.
 */
using Kernel.Alarm;

namespace Kernel.Tag
{
    /// <summary>
    /// The members the pieces of TagNumeric use and none declares. The pieces name each alarm
    /// and property of the tag under several names (the fields of TagNumeric.cs and the names
    /// of TagNumeric.InitOptional.cs, .AlarmProperties.cs and .CheckValueAlarm.cs); the other names are bound here to the fields of
    /// TagNumeric.cs.
    /// </summary>
    public abstract partial class TagNumeric
    {
        /// <summary>
        /// Keys of the numeric tag's own properties in the tag's property list.
        /// </summary>
        private static class TagPropertyType
        {
            /// <summary>
            /// These keys equal the indexes GetPropertyIndex returns for MINVALUE, MAXVALUE,
            /// ENGUNITS, ALARMACTIVE and SETPOINT, and InitLocal adds the properties under them. A
            /// new key must stay outside the alarm blocks 12 to 93 and 117 to 127.
            /// </summary>
            public const byte MinValue = 9;
            public const byte MaxValue = 10;
            public const byte EngUnits = 11;
            public const byte AlarmActive = 114;
            public const byte SetPoint = 115;
        }

        /// <summary>
        /// Keys of the properties of a numeric tag and of its alarms, in the order the alarms
        /// add them (InitOptional): the limit alarms 12 to 55, then the blocks 56 to 68, 69 to
        /// 81, 82 to 93 and 117 to 127.
        /// </summary>
        private enum PropertyName
        {
            /// <summary>
            /// The members are not declared in numeric order. Only their numeric values act as
            /// keys, so reordering the lines changes nothing, but renumbering one moves that
            /// property.
            /// </summary>
            MinValue = 9,
            MaxValue = 10,
            EngUnits = 11,
            SetPoint = 115,
            LimitAlarmLoLo_Limit = 12,
            LimitAlarmLoLo_IsEnabled = 13,
            LimitAlarmLoLo_Message = 14,
            LimitAlarmLoLo_Priority = 15,
            LimitAlarmLoLo_State = 16,
            LimitAlarmLoLo_LastState = 17,
            LimitAlarmLoLo_Ack = 18,
            LimitAlarmLoLo_StartTime = 19,
            LimitAlarmLoLo_ReturnTime = 20,
            LimitAlarmLoLo_AckTime = 21,
            LimitAlarmLoLo_Group = 22,
            LimitAlarmLo_Limit = 23,
            LimitAlarmLo_IsEnabled = 24,
            LimitAlarmLo_Message = 25,
            LimitAlarmLo_Priority = 26,
            LimitAlarmLo_State = 27,
            LimitAlarmLo_LastState = 28,
            LimitAlarmLo_Ack = 29,
            LimitAlarmLo_StartTime = 30,
            LimitAlarmLo_ReturnTime = 31,
            LimitAlarmLo_AckTime = 32,
            LimitAlarmLo_Group = 33,
            LimitAlarmHi_Limit = 34,
            LimitAlarmHi_IsEnabled = 35,
            LimitAlarmHi_Message = 36,
            LimitAlarmHi_Priority = 37,
            LimitAlarmHi_State = 38,
            LimitAlarmHi_LastState = 39,
            LimitAlarmHi_Ack = 40,
            LimitAlarmHi_StartTime = 41,
            LimitAlarmHi_ReturnTime = 42,
            LimitAlarmHi_AckTime = 43,
            LimitAlarmHi_Group = 44,
            LimitAlarmHiHi_Limit = 45,
            LimitAlarmHiHi_IsEnabled = 46,
            LimitAlarmHiHi_Message = 47,
            LimitAlarmHiHi_Priority = 48,
            LimitAlarmHiHi_State = 49,
            LimitAlarmHiHi_LastState = 50,
            LimitAlarmHiHi_Ack = 51,
            LimitAlarmHiHi_StartTime = 52,
            LimitAlarmHiHi_ReturnTime = 53,
            LimitAlarmHiHi_AckTime = 54,
            LimitAlarmHiHi_Group = 55,
            WatchdogAlarm_Variance = 56,
            WatchdogAlarm_TimeValidation = 57,
            WatchdogAlarm_IsEnabled = 58,
            WatchdogAlarm_Message = 59,
            WatchdogAlarm_Priority = 60,
            WatchdogAlarm_State = 61,
            WatchdogAlarm_LastState = 62,
            WatchdogAlarm_Ack = 63,
            WatchdogAlarm_LastValidValue = 64,
            WatchdogAlarm_StartTime = 65,
            WatchdogAlarm_ReturnTime = 66,
            WatchdogAlarm_AckTime = 67,
            WatchdogAlarm_Group = 68,
            FreezeAlarm_Deadband = 69,
            FreezeAlarm_TimeValidation = 70,
            FreezeAlarm_IsEnabled = 71,
            FreezeAlarm_Message = 72,
            FreezeAlarm_Priority = 73,
            FreezeAlarm_State = 74,
            FreezeAlarm_LastState = 75,
            FreezeAlarm_Ack = 76,
            FreezeAlarm_LastValidValue = 77,
            FreezeAlarm_StartTime = 78,
            FreezeAlarm_ReturnTime = 79,
            FreezeAlarm_AckTime = 80,
            FreezeAlarm_Group = 81,
            DeviationAlarm_TimeValidation = 82,
            DeviationAlarm_IsEnabled = 83,
            DeviationAlarm_Message = 84,
            DeviationAlarm_Priority = 85,
            DeviationAlarm_State = 86,
            DeviationAlarm_LastState = 87,
            DeviationAlarm_Ack = 88,
            DeviationAlarm_LastValidValue = 89,
            DeviationAlarm_StartTime = 90,
            DeviationAlarm_ReturnTime = 91,
            DeviationAlarm_AckTime = 92,
            DeviationAlarm_Group = 93,
            Name = 117,
            SetPointAlarm_IsEnabled = 118,
            SetPointAlarm_Message = 119,
            SetPointAlarm_Priority = 120,
            SetPointAlarm_State = 121,
            SetPointAlarm_LastState = 122,
            SetPointAlarm_Ack = 123,
            SetPointAlarm_StartTime = 124,
            SetPointAlarm_ReturnTime = 125,
            SetPointAlarm_AckTime = 126,
            SetPointAlarm_Group = 127,
            IsAlarmEnabled = 114,
        }

        /// <summary>
        /// States CheckAlarm writes into a disabled alarm (the values of EnumAlarmState).
        /// </summary>
        private enum AlarmState
        {
            ONGOING = 1,
            RETURNED = 2,
        }

        // The AlarmActive property.
        private ITagProperty _alarmActive;

        /// <summary>
        /// Dispose sets this only after the base class has been released. Once it is true, every
        /// later Dispose call returns at once, so nothing is released twice.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// _limitAlarm1, mTagLimitAlarmLoLo and LoLoAlarm all read and write _limitAlarmLoLo.
        /// GetPropertyIndex tests LoLoAlarm, so once this field is null every LoLo name gives -1.
        /// </summary>
        private LimitAlarm _limitAlarm1
        {
            get { return _limitAlarmLoLo; }
            set { _limitAlarmLoLo = value; }
        }

        private LimitAlarm mTagLimitAlarmLoLo
        {
            get { return _limitAlarmLoLo; }
            set { _limitAlarmLoLo = value; }
        }

        private LimitAlarm LoLoAlarm
        {
            get { return _limitAlarmLoLo; }
            set { _limitAlarmLoLo = value; }
        }

        /// <summary>
        /// _limitAlarm2, mTagLimitAlarmLo and LoAlarm share _limitAlarmLo, which GetPropertyIndex
        /// tests through LoAlarm before it gives keys 23 to 33.
        /// </summary>
        private LimitAlarm _limitAlarm2
        {
            get { return _limitAlarmLo; }
            set { _limitAlarmLo = value; }
        }

        private LimitAlarm mTagLimitAlarmLo
        {
            get { return _limitAlarmLo; }
            set { _limitAlarmLo = value; }
        }

        private LimitAlarm LoAlarm
        {
            get { return _limitAlarmLo; }
            set { _limitAlarmLo = value; }
        }

        /// <summary>
        /// _limitAlarm3, mTagLimitAlarmHi and HiAlarm share _limitAlarmHi, the alarm behind keys 34
        /// to 44.
        /// </summary>
        private LimitAlarm _limitAlarm3
        {
            get { return _limitAlarmHi; }
            set { _limitAlarmHi = value; }
        }

        private LimitAlarm mTagLimitAlarmHi
        {
            get { return _limitAlarmHi; }
            set { _limitAlarmHi = value; }
        }

        private LimitAlarm HiAlarm
        {
            get { return _limitAlarmHi; }
            set { _limitAlarmHi = value; }
        }

        /// <summary>
        /// _limitAlarm4, mTagLimitAlarmHiHi and HiHiAlarm share _limitAlarmHiHi, the alarm behind
        /// keys 45 to 55.
        /// </summary>
        private LimitAlarm _limitAlarm4
        {
            get { return _limitAlarmHiHi; }
            set { _limitAlarmHiHi = value; }
        }

        private LimitAlarm mTagLimitAlarmHiHi
        {
            get { return _limitAlarmHiHi; }
            set { _limitAlarmHiHi = value; }
        }

        private LimitAlarm HiHiAlarm
        {
            get { return _limitAlarmHiHi; }
            set { _limitAlarmHiHi = value; }
        }

        /// <summary>
        /// Both names reach _deviationAlarm, which the public DeviationAlarm property also returns
        /// directly.
        /// </summary>
        private DeviationAlarm _varianceAlarm
        {
            get { return _deviationAlarm; }
            set { _deviationAlarm = value; }
        }

        private DeviationAlarm mTagDeviationAlarm
        {
            get { return _deviationAlarm; }
            set { _deviationAlarm = value; }
        }

        /// <summary>
        /// Both names reach _freezeAlarm, so a null written by Dispose makes the freeze alarm count
        /// as inactive in HasActiveAlarm.
        /// </summary>
        private FreezeAlarm _deadBandAlarm
        {
            get { return _freezeAlarm; }
            set { _freezeAlarm = value; }
        }

        private FreezeAlarm mTagFreezeAlarm
        {
            get { return _freezeAlarm; }
            set { _freezeAlarm = value; }
        }

        /// <summary>
        /// _timeAlarm, mTagWatchDogAlarm and _watchDogAlarm, which differs from the field only in
        /// letter case, all reach _watchdogAlarm. InitLocal uses the field itself, while Dispose
        /// and the public WatchDogAlarm property go through _watchDogAlarm.
        /// </summary>
        private WatchDogAlarm _timeAlarm
        {
            get { return _watchdogAlarm; }
            set { _watchdogAlarm = value; }
        }

        private WatchDogAlarm mTagWatchDogAlarm
        {
            get { return _watchdogAlarm; }
            set { _watchdogAlarm = value; }
        }

        private WatchDogAlarm _watchDogAlarm
        {
            get { return _watchdogAlarm; }
            set { _watchdogAlarm = value; }
        }

        /// <summary>
        /// Both names reach _enumerationAlarm, the alarm behind keys 117 to 127.
        /// </summary>
        private EnumerationAlarm _namedAlarm
        {
            get { return _enumerationAlarm; }
            set { _enumerationAlarm = value; }
        }

        private EnumerationAlarm mTagEnumerationAlarm
        {
            get { return _enumerationAlarm; }
            set { _enumerationAlarm = value; }
        }

        /// <summary>
        /// Dispose releases the engineering-units property under this name. Its null write clears
        /// _engUnits, so a later InitLocal adds that property again.
        /// </summary>
        private TagProperty _auxiliaryObjectA
        {
            get { return _engUnits; }
            set { _engUnits = value; }
        }

        /// <summary>
        /// This name reaches the set-point property. Nulling it here clears _setpoint, which
        /// InitLocal refills and then sets to 0 when its string is empty.
        /// </summary>
        private TagProperty _auxiliaryObjectB
        {
            get { return _setpoint; }
            set { _setpoint = value; }
        }

        /// <summary>
        /// _isAlarmActive and mTagAlarmActive both reach _alarmActive, which InitLocal creates as a
        /// Boolean property. UpdateAlarmActive writes nothing while this field is null.
        /// </summary>
        private ITagProperty _isAlarmActive
        {
            get { return _alarmActive; }
            set { _alarmActive = value; }
        }

        private ITagProperty mTagAlarmActive
        {
            get { return _alarmActive; }
            set { _alarmActive = value; }
        }

        /// <summary>
        /// Gives the same answer HasActiveAlarm gives: true when any of the eight alarm fields
        /// holds an alarm in ActiveUnack or ActiveAck. Unlike UpdateAlarmActive, it does not write
        /// the result into the AlarmActive property.
        /// </summary>
        private bool ScanAlarmStatus()
        {
            return HasActiveAlarm();
        }

        /// <summary>
        /// Only forwards the alarm, so a null alarm or one held in no field removes nothing here
        /// either.
        /// </summary>
        private void RemoveAlarm(IAlarm alarm)
        {
            RemoveOptional(alarm);
        }

        /// <summary>
        /// Takes the properties of one alarm out of the tag's property list (the keys InitOptional
        /// gave them).
        /// </summary>
        private void RemoveOptional(IAlarm alarm)
        {
            // A null alarm returns before any comparison. Otherwise the alarm is compared by
            // reference against the fields in the order below, and the first match picks the
            // range.
            if (alarm == null)
                return;
            int first, last;
            // The ranges are the blocks GetPropertyIndex uses. For example, the Hi alarm gives
            // first 34 and last 44, and the loop removes the 11 keys 34 to 44. An alarm held in
            // none of these fields makes the method return without removing anything.
            if (alarm == _limitAlarmLoLo) { first = 12; last = 22; }
            else if (alarm == _limitAlarmLo) { first = 23; last = 33; }
            else if (alarm == _limitAlarmHi) { first = 34; last = 44; }
            else if (alarm == _limitAlarmHiHi) { first = 45; last = 55; }
            else if (alarm == _deviationAlarm) { first = 56; last = 68; }
            else if (alarm == _freezeAlarm) { first = 69; last = 81; }
            else if (alarm == _watchdogAlarm) { first = 82; last = 93; }
            else if (alarm == _enumerationAlarm) { first = 117; last = 127; }
            else return;
            // Both bounds are inclusive. Every key is at most 127, so the cast to byte keeps the
            // number unchanged. Only the properties are removed; the alarm object stays in its
            // field.
            for (int key = first; key <= last; key++)
                RemoveProperty((byte)key);
        }
    }
}
