namespace Kernel.Engine
{
    /// <summary>
    /// Execution mode of an engine. <see cref="AbstractEngine.Run"/> sets up a timer for Timed, a
    /// thread for Threaded, and only calls Starting for Passive; the other modes are recorded only.
    /// </summary>
    public enum EngType
    {
        Timed,
        Threaded,
        Passive,
        Driver,
        ExternalProcess,
        Internal_1,
        Runtime,
        SERVER,
        SPLASH,
        Screen,
        graphics
    }
}
