namespace ConfigTypeHandler
{
    /// <summary>
    /// An object that names its own kind: an event's StringType is its kind's display name
    /// (EventFactory.EventTypes), which ItemAllocator compares to swap the event for another kind.
    /// </summary>
    public interface ITypeString
    {
        string StringType { get; }
    }
}
