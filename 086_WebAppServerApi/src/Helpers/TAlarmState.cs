using Kernel.Alarm;

namespace WebAppServerApi.Helpers
{
    /// <summary>
    /// The alarm states AlarmHelper.MergeHistItems folds a history occurrence by, under the names it uses,
    /// numbered as the history rows' AlarmState (Kernel's EnumAlarmState): a returned state carries the
    /// return time, an acknowledged one the ack time.
    /// </summary>
    public enum TAlarmState : uint
    {
        alarmNone = EnumAlarmState.None,
        alarmIn = EnumAlarmState.Active,
        alarmInWait = EnumAlarmState.ReturnedUnack,
        alarmInOut = EnumAlarmState.ActiveAck,
        alarmExceedOut = EnumAlarmState.ReturnedAck,
    }
}
