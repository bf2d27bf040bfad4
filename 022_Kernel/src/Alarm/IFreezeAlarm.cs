using Kernel.Tag;

namespace Kernel.Alarm
{
    /// <summary>
    /// An alarm that comes when the tag value moves no more than DeadBand within Time.
    /// </summary>
    public interface IFreezeAlarm : ITagAlarm, ITimeCheckedAlarm
    {
        ITag ParentTag { get; }

        ITagProperty DeadBand { get; }

        ITagProperty Time { get; }

        ITagProperty PropLastValidValue { get; }
    }
}
