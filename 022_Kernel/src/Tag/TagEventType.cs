namespace Kernel.Tag
{
    /// <summary>
    /// How an engine takes a tag event: queued and handled on its own thread (Asynchronous), or
    /// handled at once on the writer's thread (Synchronous); DataWatcher events come from the
    /// data watcher's subscriptions.
    /// </summary>
    public enum TagEventType
    {
        Asynchronous = 0,
        Synchronous = 1,
        DataWatcher = 2,
        PROPERTIESCHANGED = 3,
        ExternalCallRequest = 4,
        // The events the tags service (033) subscribes for its clients, after the values above.
        PLC,
        Value,
        // The client engines' own kinds (042 OPCUAItem, 061 VXLItem, 066), after the values above, and their names
        // of the first two.
        ON_VALUE_SET,
        Change,
        EngineEvent,
        // The web API (086): its pages are told of every change of the property.
        Any,
        // The alarms engine's (025) subscription to a tag's alarm properties, after the values above.
        Alarm,
        SYNC_COMMAND = Synchronous,
        ASYNC_COMMAND = Asynchronous,
        // The history engine's (035) names of the queued kind.
        ValueUpdate = Asynchronous,
        STATUS_CHANGE = Asynchronous,
    }
}
