using Kernel.Tag;

namespace Kernel.Alarm
{
    /// <summary>
    /// What the alarms of a tag share beyond IAlarm: the tag, whether the alarm may be pushed to
    /// clients, the alarm's own settings and its tag name for the alarm list.
    /// </summary>
    public interface ITagAlarm : IAlarm, IAlarmEnabled
    {
        bool CanPush { get; set; }

        void SetParentTag(string ParentName);

        void SetTag(ITag tag);
    }
}
