namespace Kernel.Engine
{
    /// <summary>
    /// Pause state shared by all engines (see AbstractEngine.Pause/Unpause).
    /// </summary>
    public enum EnginePauseState
    {
        Running,
        Paused,
        Unpausing
    }
}
