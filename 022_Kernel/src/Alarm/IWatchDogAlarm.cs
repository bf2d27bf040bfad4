using Kernel.Tag;

namespace Kernel.Alarm
{
    /// <summary>
    /// An alarm that comes when the tag value does not change within Time.
    /// </summary>
    public interface IWatchDogAlarm : ITagAlarm, ITimeCheckedAlarm
    {
        ITag ParentTag { get; }

        ITagProperty Time { get; }

        ITagProperty PropLastValidValue { get; }
    }
}
