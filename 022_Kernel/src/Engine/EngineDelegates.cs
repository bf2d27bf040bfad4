namespace Kernel.Engine
{
    /// <summary>Asks the host to start the engine of that name (AbstractEngine.OnStartEngine).</summary>
    public delegate void StartEngineDelegate(string engine);

    /// <summary>Asks the host to stop the engine of that name (AbstractEngine.OnStopEngine).</summary>
    public delegate void StopEngineDelegate(string engine);

    /// <summary>Asks the engine of that name to reload (AbstractEngine.OnRestartEngine).</summary>
    public delegate void RestartEngineDelegate(string engine);

    /// <summary>Asks the host to stop the whole program, with the reason.</summary>
    public delegate void StopAppDelegate(string message);
}

namespace Kernel.Engine
{
    /// <summary>What happened to a trigger of an events document.</summary>
    public enum UpdateEventsEnum
    {
        Save,
        Remove
    }

    /// <summary>
    /// Tells the events engine that a trigger was saved or removed: the document, the trigger
    /// alias and its index in the document (-1 on removal).
    /// </summary>
    public delegate void UpdateEventsDelegate(UpdateEventsEnum action, string docName, string alias, int index);
}
