namespace Kernel.Alarm
{
    /// <summary>
    /// State of an alarm, as AbstractAlarm stores it in its AlarmState property: acknowledging
    /// moves Active to ActiveAck and ReturnedUnack to ReturnedAck; the value going back to normal
    /// moves Active to ReturnedUnack and ActiveAck to ReturnedAck. Normal (never raised) is also
    /// named None, Active also ActiveUnack; state names are parsed, never printed.
    /// </summary>
    public enum EnumAlarmState
    {
        None = 0,
        Active = 1,
        ReturnedUnack = 2,
        ActiveAck = 3,
        ReturnedAck = 4,

        Normal = None,
        ActiveUnack = Active,
    }
}
