using Kernel.Tag;

namespace Kernel.Alarm
{
    /// <summary>
    /// A limit alarm of a numeric tag (HiHi, Hi, Lo, LoLo): active while the value is beyond Limit.
    /// </summary>
    public partial interface ILimitAlarm : ITagAlarm
    {
        ITag ParentTag { get; }

        ITagProperty Limit { get; }

        bool UpperLimit { get; }

        void updateLimits();
    }
}
