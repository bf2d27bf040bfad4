using System;
using Kernel.Tag;

namespace Kernel.Alarm
{
    /// <summary>
    /// An alarm of a tag (limit, boolean, deviation, freeze, watchdog, enumeration), or a stored
    /// occurrence of one (AlarmHistItem): its settings and its state as tag properties and as
    /// plain values.
    /// </summary>
    public interface IAlarm
    {
        string Type { get; }

        AlarmFields AlarmType { get; }

        ITagProperty Priority { get; }

        ITagProperty Message { get; }

        ITagProperty Group { get; }

        ITagProperty Ack { get; }

        ITagProperty AlarmState { get; }

        ITagProperty LastAlarmState { get; }

        ITagProperty StartTime { get; }

        ITagProperty ReturnTime { get; }

        ITagProperty AckTime { get; }

        string TagName { get; }

        string TagDescription { get; }

        string TagValue { get; }

        DateTime StartTimeDate { get; }

        DateTime? ReturnTimeDate { get; }

        DateTime? AckTimeDate { get; }

        int PriorityInt { get; set; }

        string MessageString { get; set; }

        string GroupString { get; set; }

        EnumAlarmState AlarmStateEnum { get; }

        EnumAlarmState LastAlarmStateEnum { get; }

        string Commentary { get; }

        void initProperties(ITag tag);

        void Check();

        void doAck();

        void RegisterOnChanged(PropertyChangedAlarmHandler handler);

        void UnregisterOnChanged(PropertyChangedAlarmHandler handler);
    }
}
