using System;

namespace Kernel.Alarm
{
    /// <summary>
    /// An alarm or event shown in time order.
    /// </summary>
    public interface IOrderedAlarmEvent
    {
        DateTime OrderTime { get; }

        DateTime OnlineOrderTime { get; }
    }
}
