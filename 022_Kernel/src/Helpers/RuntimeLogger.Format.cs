using ConfigSuite;
using Kernel.Messages;

namespace Kernel.Helpers
{
    /// <summary>
    /// A runtime message given as a format and its arguments (the viewer's tag lookups log so).
    /// </summary>
    public abstract partial class RuntimeLogger
    {
        public static object Log(LogLevel.MessageSeverity severity, RuntimeSource source, string format, params object[] args)
        {
            return Log(severity, source, string.Format(format, args));
        }
    }
}
