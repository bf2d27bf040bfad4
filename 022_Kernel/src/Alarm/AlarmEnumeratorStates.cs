namespace Kernel.Alarm
{
    /// <summary>
    /// State an entry of an alarm enumeration gives its value; EnumerationAlarm parses the name
    /// as an EnumAlarmState.
    /// </summary>
    public enum AlarmEnumeratorStates
    {
        Active,
        Normal,
    }
}
