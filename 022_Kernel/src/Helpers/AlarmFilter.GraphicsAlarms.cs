namespace Kernel.Helpers
{
    /// <summary>
    /// The kinds of filter an alarm viewer's saved filter items take (GAlarmEventFilterItem.Type, the
    /// list the Suite's filter editor offers): the keys the viewer's row filter reads, case ignored
    /// (009 GAlarm.Contains: tag, type, priority, group, message, status); written from those
    /// callers.
    /// </summary>
    public enum AlarmFilter
    {
        Tag,
        Type,
        Priority,
        Group,
        Message,
        Status,
    }
}
