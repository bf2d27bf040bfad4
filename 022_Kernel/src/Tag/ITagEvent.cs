namespace Kernel.Tag
{
    /// <summary>
    /// An event that carries the tag (or tag key) it was raised for.
    /// </summary>
    public interface ITagEvent : IEvent
    {
        object Tag { get; set; }

        TagEventType TagEventType { get; }
    }
}
