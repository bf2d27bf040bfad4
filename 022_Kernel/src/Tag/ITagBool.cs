using Kernel.Alarm;

namespace Kernel.Tag
{
    /// <summary>
    /// A boolean tag with its on/off messages and its two boolean alarms.
    /// </summary>
    public interface ITagBool : ITag
    {
        ITagProperty OnMsg { get; }

        ITagProperty OffMsg { get; }

        ITagProperty AlarmActive { get; }

        IBooleanAlarm BooleanAlarm { get; }

        IBooleanAlarm BooleanAlarmFalse { get; }

        bool IsBooleanAlarmTrueEnabled { get; set; }

        bool IsBooleanAlarmFalseEnabled { get; set; }

        void InitOptional(IAlarm alarm);

        void UpdateAlarmActive();
    }
}
