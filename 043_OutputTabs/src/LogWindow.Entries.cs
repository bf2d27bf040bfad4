/*
 * Turns incoming messages into rows for the log window, decides which rows the window's current
 * level shows, and holds the pause and dump-file settings. AddLog maps the severity enum to
 * localized text and an icon, and maps the runtime source to a fixed display tag. It queues the
 * row in incomingLogs and, only when a remote address is known and runtime log files are enabled,
 * also writes the message to a file. IsSeverityEnabled compares a row's severity text against the
 * same StringTable values that AddLog wrote, so the two must keep using matching strings. The
 * pause flag lives in LogHelper.PauseLog, and the dump-file checkbox writes straight into the
 * project settings.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite;
using ConfigSuite.Log;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Messages;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace OutputTabs
{
    /// <summary>
	/// Interaktionslogik für LogWindow.xaml
	/// </summary>
	public partial class LogWindow
    {
        #region IsSeverityEnabled
        
        /// <summary>
        /// Acts as a threshold filter: a row passes when its severity is at or above LogLevel. For
        /// example, with LogLevel Warning, a row whose Severity equals LogLevel_Info gives false,
        /// and LogLevel_Error gives true. The match is by localized text, not by the enum stored in
        /// ESeverity.
        /// </summary>
        private bool IsSeverityEnabled(LogDataSet e)
        {
            var isActive = false;
            // Reads LogLevel once so that the whole switch tests a single value.
            var curentLogLevel = LogLevel;
            switch (curentLogLevel)
            {
                case MessageSeverity.Debug:
                    isActive = e.Severity == StringTable.LogLevel_Debug || e.Severity == StringTable.LogLevel_Info || e.Severity == StringTable.LogLevel_Warning || e.Severity == StringTable.LogLevel_Error || e.Severity == StringTable.LogLevel_CriticalError;
                    // ReSharper disable once ConvertIfStatementToReturnStatement
                    break;
                case MessageSeverity.Info:
                    isActive = e.Severity == StringTable.LogLevel_Info || e.Severity == StringTable.LogLevel_Warning || e.Severity == StringTable.LogLevel_Error || e.Severity == StringTable.LogLevel_CriticalError;
                    // ReSharper disable once ConvertIfStatementToReturnStatement
                    break;
                case MessageSeverity.Warning:
                    isActive = e.Severity == StringTable.LogLevel_Warning || e.Severity == StringTable.LogLevel_Error || e.Severity == StringTable.LogLevel_CriticalError;
                    // ReSharper disable once ConvertIfStatementToReturnStatement
                    break;
                case MessageSeverity.Error:
                    isActive = e.Severity == StringTable.LogLevel_Error || e.Severity == StringTable.LogLevel_CriticalError;
                    // ReSharper disable once ConvertIfStatementToReturnStatement
                    break;
                case MessageSeverity.CriticalError:
                    isActive = e.Severity == StringTable.LogLevel_CriticalError;
                    // ReSharper disable once ConvertIfStatementToReturnStatement
                    break;
                // A level outside the five named ones lets every row through, including rows whose
                // Severity text is empty.
                default:
                    isActive = true;
                    break;
            }
            return isActive;
        }
        
        #endregion
        #region AddLog
        /// <summary>
        /// This method generates Log entries
        /// </summary>
        /// <param name="description">The description</param>
        /// <param name="eSeverity">Severity type</param>
        /// <param name="reference">RuntimeReference</param>
        /// <param name="date">Timestamp</param>
        public void AddLog(string description, LogLevel.MessageSeverity eSeverity, EditorReference reference, DateTime date)
        {
            // Defaults to System. Only a RuntimeReference changes it, so a null reference or any
            // other EditorReference is logged as System.
            var source = RuntimeSource.System;
            // Stays empty when eSeverity is not one of the five handled values. That row then has
            // an empty Severity and Icon, and IsSeverityEnabled passes it only when the level
            // falls to its default case.
            var severity = "";
            var tag = "";
            string iconPath;
            var dataSet = new LogDataSet();
            dataSet.Description = description;
            // Builds the date format and the millisecond time format into one pattern with a space
            // between them, and formats the value with the culture field so the text does not
            // depend on the thread's culture.
            dataSet.TimeStamp = date.ToString($"{ProjectSettingsHandler.DateFormat} {ProjectSettingsHandler.TimeFormatWithMillisecond}", culture);
            // Keeps the raw enum next to the localized Severity text that is set further down.
            dataSet.ESeverity = eSeverity;
            if (reference is RuntimeReference r)
            {
                source = r.Source;
            }
            switch (eSeverity)
            {
                case MessageSeverity.Debug:
                    severity = StringTable.LogLevel_Debug;
                    // Icon paths are relative strings stored on the row as they are.
                    iconPath = "icons/bug_error.png";
                    break;
                case MessageSeverity.Error:
                    severity = StringTable.LogLevel_Error;
                    iconPath = "icons/error.png";
                    break;
                case MessageSeverity.Info:
                    severity = StringTable.LogLevel_Info;
                    iconPath = "icons/info.png";
                    break;
                case MessageSeverity.Warning:
                    severity = StringTable.LogLevel_Warning;
                    iconPath = "icons/warning.png";
                    break;
                case MessageSeverity.CriticalError:
                    severity = StringTable.LogLevel_CriticalError;
                    iconPath = "icons/critical_error.png";
                    break;
                default:
                    iconPath = "";
                    break;
            }
            // Source tags are fixed English strings, unlike the localized severity. Any source not
            // listed gets "System", the same tag as the default source.
            switch (source)
            {
                case RuntimeSource.OpcClient:
                    tag = "OPC Client";
                    break;
                case RuntimeSource.Web:
                    tag = "Web";
                    break;
                case RuntimeSource.Trigger:
                    tag = "Trigger";
                    break;
                case RuntimeSource.Graphics:
                    tag = "Graphics";
                    break;
                case RuntimeSource.System:
                    tag = "System";
                    break;
                case RuntimeSource.OpcUaClient:
                    tag = "OPC UA Client";
                    break;
                case RuntimeSource.FunctionLibrary:
                    tag = "FunctionLibrary";
                    break;
                case RuntimeSource.PiWrite:
                    tag = "PIWrite";
                    break;
                case RuntimeSource.Tunneling:
                    tag = "Tunneling";
                    break;
                case RuntimeSource.Security:
                    tag = "Security";
                    break;
                case RuntimeSource.OpcHdaClient:
                    tag = "OPC HDA Client";
                    break;
                case RuntimeSource.Tags:
                    tag = "Tags";
                    break;
                case RuntimeSource.OpcDaRead:
                    tag = "OPC DA Read";
                    break;
                case RuntimeSource.PiRead:
                    tag = "PIRead";
                    break;
                case RuntimeSource.Audit:
                    tag = "Audit";
                    break;
                case RuntimeSource.Driver:
                    tag = "Driver";
                    break;
                case RuntimeSource.Vxl:
                    tag = "VXL";
                    break;
                case RuntimeSource.Recipe:
                    tag = "Recipe";
                    break;
                case RuntimeSource.Viewer:
                    tag = "Viewer";
                    break;
                case RuntimeSource.DriverWrite:
                    tag = "DriverWrite";
                    break;
                case RuntimeSource.Redundancy:
                    tag = "Redundancy";
                    break;
                case RuntimeSource.DriverRead:
                    tag = "DriverRead";
                    break;
                case RuntimeSource.PI:
                    tag = "PI";
                    break;
                case RuntimeSource.DAW:
                    tag = "OPC DA Write";
                    break;
                case RuntimeSource.Alarms:
                    tag = "Alarms";
                    break;
                case RuntimeSource.UserMessage:
                    tag = "User Message";
                    break;
                case RuntimeSource.RuleBasedAdvancedSystem:
                    tag = "Rule Based Advanced System";
                    break;
                case RuntimeSource.RuleBasedSystem:
                    tag = "Rule Based System";
                    break;
                case RuntimeSource.DriverProtocolAnalyzer:
                    tag = "DriverProtocolAnalyzer";
                    break;
                case RuntimeSource.Report:
                    tag = "Report";
                    break;
                case RuntimeSource.Database:
                    tag = "Database";
                    break;
                case RuntimeSource.Service:
                    tag = "Service";
                    break;
                case RuntimeSource.History:
                    tag = "History";
                    break;
                case RuntimeSource.OpcUaServer:
                    tag = "OPC UA Server";
                    break;
                default:
                    tag = "System";
                    break;
            }
            dataSet.Severity = severity;
            dataSet.Icon = iconPath;
            dataSet.Source = tag;
            // The row is queued before the file checks, so the window receives it whether or not
            // it is written to disk.
            incomingLogs.Enqueue(dataSet);
            // Writing to the runtime log file needs both a non-empty remoteIp and
            // SaveRuntimeLogFiles. If either is missing, the method ends after queueing.
            if (string.IsNullOrEmpty(remoteIp))
            {
                return;
            }
            if (!ProjectSettingsHandler.SaveRuntimeLogFiles)
            {
                return;
            }
            // Passes the original enum, source and DateTime rather than the display strings built
            // above.
            RuntimeLogger.AddLogToRunTimeLogFile(description, eSeverity, source, date, remoteIp);
        }
        #endregion
        #region Event

        /// <summary>
        /// Reads and writes LogHelper.PauseLog instead of a field of the window, so this property
        /// reflects that value however it was set.
        /// </summary>
        public bool IsPaused
        {
            get => LogHelper.PauseLog;
            set
            {
                // Returns early on an unchanged value, so neither the handler nor the change
                // notification fires without a real change.
                if (LogHelper.PauseLog == value) return;
                LogHelper.PauseLog = value;
                // The pause handler is optional. When one is set, it runs after the new value is
                // stored, so it sees the updated flag.
                if (pauseChangedHandler != null)
                {
                    pauseChangedHandler();
                }
                // Raises the change notification last, after the state and the handler have both
                // been updated.
                SetChanged(nameof(IsPaused));
            }
        }

        #endregion
        
        #region Events
        private void OnSaveDumpFilesChanged(object sender, EventArgs e)
        {
            // Events from any sender that is not a CheckBox are ignored.
            if (!(sender is CheckBox checkBox))
            {
                return;
            }

            // IsChecked is a nullable bool. It is null for an indeterminate three-state box, and
            // .Value on the next line then throws.
            var boolean = checkBox.IsChecked;
            // ReSharper disable once PossibleInvalidOperationException
            ProjectSettingsHandler.SaveDumpFiles = boolean.Value;
            // Runs after the setting is stored, so the runtime logger update reads the new value.
            // It is skipped when no callback is set.
            updateRuntimeLogger?.Invoke();
        }
        #endregion
	}
}
