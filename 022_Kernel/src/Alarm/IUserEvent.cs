using System;
using Kernel.Tag;

namespace Kernel.Alarm
{
    /// <summary>
    /// An event of the event log: its time, message, priority and group.
    /// </summary>
    public interface IUserEvent
    {
        DateTime EventTime { get; }

        ITagProperty Message { get; }

        string MessageString { get; }

        ITagProperty Priority { get; }

        int PriorityInt { get; }

        ITagProperty Group { get; }

        string GroupString { get; }
    }
}
