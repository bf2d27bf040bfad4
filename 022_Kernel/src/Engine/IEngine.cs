using Kernel.Tag;

namespace Kernel.Engine
{
    /// <summary>
    /// An engine of the runtime (driver, OPC client, database, events, graphics, ...): it is run in
    /// one of the <see cref="EngType"/> modes, receives tag events and hands them to their handlers.
    /// </summary>
    public interface IEngine
    {
        string EngineName { get; }

        string TrueEngineName { get; }

        bool Run(EngType type);

        void Stop();

        bool IsRunning { get; }

        bool Started { get; }

        bool ReloadPending { get; }

        EnginePauseState EnginePauseState { get; }

        bool SetEvent(IEvent ev);

        IEvent CreateEvent(EngEventType type, TagEventType tagEventType = TagEventType.Asynchronous);

        void ProcessEvents();

        void ProcessTasks();

        void OnEvent(IEvent ev);

        bool IsCommEngine();

        bool IsSyncUpdate { get; }

        bool ListensTagManagerChanges { get; }

        IListenerRule ListenerRule { get; }
    }
}
