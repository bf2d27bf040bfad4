namespace Kernel.Alarm
{
    /// <summary>
    /// State of an alarm, as AbstractAlarm stores it in its AlarmState property: 0 never raised,
    /// 1 active and not acknowledged, 2 returned and not acknowledged, 3 active and acknowledged,
    /// 4 returned and acknowledged. Acknowledging moves 1 to 3 and 2 to 4; returning moves 1 to 2
    /// and 3 to 4. The other names are spellings of the same states used by the code.
    /// </summary>
    public enum EnumAlarmState
    {
        None = 0,
        ActiveUnack = 1,
        ReturnedUnack = 2,
        ActiveAck = 3,
        ReturnedAck = 4,

        Normal = None,
        NORMAL = None,
        Active = ActiveUnack,
        ACTIVE = ActiveUnack,
        CAME = ActiveUnack,
        CAME_AND_RETURNED = ReturnedUnack,
        CAME_AND_ACKED = ActiveAck,
        Acknowledged = ActiveAck,
        ACKED = ActiveAck,
        CAME_AND_ACKED_AND_RETURNED = ReturnedAck,
        ACKED_NORMALIZED = ReturnedAck,
    }
}
