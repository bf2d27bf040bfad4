using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ConfigSuite.ProjectSettings;
using GrpcProto.Protos;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Kernel.Helpers
{
    /// <summary>
    /// The runtime logger's settings as the logger service passes them between the runtime and its
    /// remote tools: the project log level and every RuntimeLogger* switch of ProjectSettingsHandler.
    /// </summary>
    public partial class Logger
    {
        /// <summary>
        /// The settings of the loaded project; empty when no project is loaded.
        /// </summary>
        public static UpdateRuntimeLoggerRequest CreateUpdateRuntimeLoggerRequest()
        {
            UpdateRuntimeLoggerRequest request = new UpdateRuntimeLoggerRequest();

            if (ProjectSettingsHandler.CurrentProjectSetting == null)
                return request;

            request.LogLevel = (int)ProjectSettingsHandler.LogLevel;
            foreach (PropertyInfo setting in RuntimeLoggerSettings())
                request.Sources[setting.Name] = (bool)setting.GetValue(null);

            return request;
        }

        /// <summary>
        /// Applies received settings to the loaded project. A request without settings (its sender
        /// had no project) and a side without a project change nothing.
        /// </summary>
        public static void UpdateRuntimeLogger(UpdateRuntimeLoggerRequest request)
        {
            if (request == null || request.Sources.Count == 0 || ProjectSettingsHandler.CurrentProjectSetting == null)
                return;

            ProjectSettingsHandler.LogLevel = (MessageSeverity)request.LogLevel;
            foreach (PropertyInfo setting in RuntimeLoggerSettings())
            {
                if (request.Sources.TryGetValue(setting.Name, out bool enabled))
                    setting.SetValue(null, enabled);
            }
        }

        private static IEnumerable<PropertyInfo> RuntimeLoggerSettings()
        {
            return typeof(ProjectSettingsHandler).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.Name.StartsWith("RuntimeLogger") && p.PropertyType == typeof(bool) && p.CanRead && p.CanWrite);
        }
    }
}
