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
        // The client engines' names (042 OPCUAItem, 061 VXLItem) and their own kinds.
        SYNC_COMMAND = Synchronous,
        ASYNC_COMMAND = Asynchronous,
        ON_VALUE_SET,
        Change,
        EngineEvent,
    }
}
