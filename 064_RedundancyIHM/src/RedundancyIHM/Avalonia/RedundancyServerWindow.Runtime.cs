using System.Runtime.InteropServices;

namespace RedundancyIHM.Avalonia;

public partial class RedundancyServerWindow
{
    /// <summary>
    /// True while the redundancy server (the runtime process) is running; the Run/Stop button
    /// then stops it.
    /// </summary>
    private bool Runtime => IsRunning;

    /// <summary>
    /// Stops the server as the Stop confirmation does, without asking.
    /// </summary>
    private void StopRuntime()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            StopServerAsync().Wait();
        else
            KillServerProcessLinux();
    }
}
