// Written from SVOpcUAServer's call: the LibUA logger the OPC UA server's Master writes to, handing its messages
// to the runtime log under the OPC UA server source.
using Kernel.Helpers;
using Kernel.Messages;
using LibUA.Core;

namespace QuaveTo
{
    public class ServerLogger : ILogger
    {
        public bool HasLevel(LibUA.Core.LogLevel level)
        {
            return level != LibUA.Core.LogLevel.None;
        }

        public void Log(LibUA.Core.LogLevel level, string message)
        {
            ConfigSuite.ProjectSettings.LogLevel.MessageSeverity severity = level == LibUA.Core.LogLevel.Error
                ? ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error
                : level == LibUA.Core.LogLevel.Warn ? ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning
                : ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info;
            RuntimeLogger.Log(severity, RuntimeSource.OPCUA_Server, message);
        }
    }
}
