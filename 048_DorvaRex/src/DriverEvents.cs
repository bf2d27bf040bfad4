namespace DorvaRex
{
    // The events every driver Runtime raises. The engine binds its handlers to these by
    // reflection (Delegate.CreateDelegate on the event's handler type): Driver_ReadFinishEvent
    // and Driver_WriteFinishEvent take the item as object, Driver_SendLogEvent takes (int, string).

    /// <summary>
    /// Raised when a read of the item has finished; Status holds the result and Values the data.
    /// </summary>
    public delegate void ReadFinishHandler(DriverItem item);

    /// <summary>
    /// Raised when a write of the item has finished; Status holds the result.
    /// </summary>
    public delegate void WriteFinishHandler(DriverItem item);

    /// <summary>
    /// A log line for the host; log_type is one of the LogType levels.
    /// </summary>
    public delegate void SendLogHandler(int log_type, string log);
}
