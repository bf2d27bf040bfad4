namespace Kernel.Engine
{
    /// <summary>
    /// Execution mode of an engine. <see cref="AbstractEngine.Run"/> sets up a timer for Timed, a
    /// thread for Threaded, and only calls Starting for Passive. The runtime's names (004 App, 047
    /// RunTimeManager: the start, standby, failover, restart) stand for Threaded, the mode its engines
    /// run in; graphics is the viewer's (GEngine overrides Run for it).
    /// </summary>
    public enum EngType
    {
        Timed,
        Threaded,
        Passive,
        Driver = Threaded,
        ExternalProcess = Threaded,
        Internal_1 = Threaded,
        Runtime = Threaded,
        SERVER = Threaded,
        SPLASH = Threaded,
        Screen = Threaded,
        graphics = 3
    }
}
