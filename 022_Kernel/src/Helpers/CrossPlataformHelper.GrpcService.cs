using System.Runtime.InteropServices;

namespace Kernel.Helpers
{
    /// <summary>
    /// The runtime's operating system, as the helpers and redundancy services (033) and the runtime's
    /// start (004 App.Startup) ask it; written from those callers. The runtime answers for
    /// the machine it runs on, so the flag the callers pass does not change the answer.
    /// </summary>
    public static partial class CrossPlataformHelper
    {
        public static bool IsRuntimeWindows(bool fromRuntime)
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        }

        public static bool IsRuntimeLinux(bool fromRuntime)
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
        }

        /// <summary>"Windows", "Linux" or "OSX".</summary>
        public static string GetRuntimeOperationalSystem(bool fromRuntime)
        {
            if (IsRuntimeWindows(fromRuntime))
                return "Windows";
            if (IsRuntimeLinux(fromRuntime))
                return "Linux";
            return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "OSX" : RuntimeInformation.OSDescription;
        }
    }
}
