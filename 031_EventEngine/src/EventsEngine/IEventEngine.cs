using Kernel.Engine;

namespace EventsEngine
{
    /// <summary>
    /// The engine of one event of an events document (EventEngineFactory.CreateEngine): EvEngine adds
    /// its logic to the events library, subscribes it to the tags it reads and runs it when its
    /// trigger fires.
    /// </summary>
    public interface IEventEngine
    {
        IEvent Ev { get; }

        bool CheckCondition();

        void Execute();

        void Subscribe(IEngine eng, object data, int id, bool activate);

        void AddLogics();

        void RemoveLogics();

        void StopEngine();
    }

    /// <summary>
    /// Runs the service named by an event whose action is a service (AbstractEventEngine.RunService).
    /// </summary>
    public delegate void ExecuteService(string serviceName);
}
