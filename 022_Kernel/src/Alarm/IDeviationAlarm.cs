using Kernel.Tag;

namespace Kernel.Alarm
{
    /// <summary>
    /// An alarm that comes when the tag value moves away from its set point by more than Variance.
    /// </summary>
    public interface IDeviationAlarm : ITagAlarm
    {
        ITag ParentTag { get; set; }

        ITagProperty Variance { get; }

        ITagProperty TimeToLevelUp { get; }

        ITagProperty PropLastValidValue { get; }
    }
}
