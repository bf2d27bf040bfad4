using Kernel.Tag;

namespace Kernel.Alarm
{
    /// <summary>
    /// An alarm of a boolean tag, active while the value is true (or false).
    /// </summary>
    public interface IBooleanAlarm : ITagAlarm
    {
        ITag ParentTag { get; }

        void updateBooleanAlarm();
    }
}
