/*
 * Extends the tag contract for integer and float tags. Minimum, maximum, engineering units, set
 * point and alarm-active are added as ITagProperty members, alongside the ones ITag already has.
 * Each numeric alarm kind is exposed twice: once as its alarm object, to read its settings, and
 * once as a settable enable flag. InitOptional takes any IAlarm of the tag, and UpdateAlarmActive
 * takes no argument and returns nothing.
 */
using Kernel.Alarm;

namespace Kernel.Tag
{
    /// <summary>
    /// A numeric tag (integer or float) with limits, engineering units and its numeric alarms.
    /// </summary>
    public partial interface ITagNumeric : ITag
    {
        ITagProperty MinValue { get; }

        ITagProperty MaxValue { get; }

        ITagProperty EngUnits { get; }

        ITagProperty SetPoint { get; }

        ITagProperty AlarmActive { get; }

        ILimitAlarm LimitAlarmHiHi { get; }

        ILimitAlarm LimitAlarmHi { get; }

        ILimitAlarm LimitAlarmLo { get; }

        ILimitAlarm LimitAlarmLoLo { get; }

        IDeviationAlarm DeviationAlarm { get; }

        IFreezeAlarm FreezeAlarm { get; }

        IWatchDogAlarm WatchDogAlarm { get; }

        IEnumerationAlarm EnumerationAlarm { get; }

        bool IsLimitAlarmHiHiEnabled { get; set; }

        bool IsLimitAlarmHiEnabled { get; set; }

        bool IsLimitAlarmLoEnabled { get; set; }

        bool IsLimitAlarmLoLoEnabled { get; set; }

        bool IsDeviationAlarmEnabled { get; set; }

        bool IsFreezeAlarmEnabled { get; set; }

        bool IsWatchDogAlarmEnabled { get; set; }

        bool IsEnumerationAlarmEnabled { get; set; }

        void InitOptional(IAlarm alarm);

        void UpdateAlarmActive();
    }
}
