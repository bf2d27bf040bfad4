namespace Kernel.Alarm
{
    /// <summary>
    /// An alarm that is checked on a timer as well as on value changes.
    /// </summary>
    public interface ITimeCheckedAlarm
    {
        void TimeCheck();
    }
}
