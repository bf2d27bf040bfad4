namespace Kernel.Tag
{
    /// <summary>
    /// Receives the events (IEvent) it subscribed to tag properties.
    /// </summary>
    public interface IEventHandler
    {
        void ProcessEvent(IEvent ev);
    }
}
