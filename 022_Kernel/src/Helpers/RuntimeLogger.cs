/*
 * Routes runtime log messages, filtered by the project's log level and per-source switches, to the
 * shared Logger, to the console on Linux, and optionally to daily text files. Every Log overload
 * wraps its input in a MessageData tagged with a RuntimeReference and passes it to Log(severity,
 * MessageData), which applies the filters. File output is asynchronous: AddLogToRunTimeLogFile
 * formats a line and enqueues it with a remote key, and LogWritingTask drains the queue on a
 * thread-pool task. The queue, the header set and the writer counter are static and shared by all
 * threads. Producers and any number of drain tasks coordinate only through concurrent collections,
 * Interlocked and a lock taken on the remote string.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Messages;
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Kernel.Helpers
{
    public abstract partial class RuntimeLogger
    {
        /// <summary>
        /// Message type passed to Logger.Publish for every published entry, including the
        /// queue-threshold warning.
        /// </summary>
        internal static MessageType s_LogMessageType;
        /// <summary>
        /// Forwarded as the third argument of each Logger.Publish call; the static constructor sets
        /// it to true.
        /// </summary>
        internal static bool s_PublishToLogger;
        /// <summary>
        /// Culture for file timestamps. It is chosen on the first file write and then kept for the
        /// life of the process, so later changes to the date settings do not alter it.
        /// </summary>
        private static CultureInfo s_LogCulture;
        /// <summary>
        /// Pending file lines, each paired with its remote key (empty string for local runtime
        /// logs). AddLogToRunTimeLogFile fills it and LogWritingTask drains it.
        /// </summary>
        private static ConcurrentQueue<(string remote, string message)> s_LogQueue;
        /// <summary>
        /// Remote keys that have already received the version header in this process. It is keyed
        /// by remote rather than by path, so a file for a later day under the same key gets no
        /// header.
        /// </summary>
        private static ConcurrentBag<string> s_LogFilesWithHeader;
        /// <summary>
        /// Number of queue items currently being written; AddLogToRunTimeLogFile starts a drain
        /// task only when it reads zero.
        /// </summary>
        private static int s_ActiveWriters;

        static RuntimeLogger()
        {
            s_LogMessageType = MessageType.RuntimeLog;
            s_PublishToLogger = true;
            s_LogCulture = null;
            s_LogQueue = new ConcurrentQueue<(string remote, string message)>();
            s_LogFilesWithHeader = new ConcurrentBag<string>();
            s_ActiveWriters = 0;
        }

        /// <summary>
        /// Wraps the exception with the given source and applies the common filters in
        /// Log(severity, MessageData).
        /// </summary>
        public static object Log(LogLevel.MessageSeverity severity, RuntimeSource source, Exception e)
        {
            RuntimeReference reference = new RuntimeReference { Source = source };
            MessageData data = new MessageData(e, "", reference);
            return Log(severity, data);
        }

        /// <summary>
        /// Same as the exception overload, but the prefix is also passed into the MessageData.
        /// </summary>
        public static object Log(LogLevel.MessageSeverity severity, RuntimeSource source, string prefix, Exception e)
        {
            RuntimeReference reference = new RuntimeReference { Source = source };
            MessageData data = new MessageData(prefix, e, "", reference);
            return Log(severity, data);
        }

        public static object Log(LogLevel.MessageSeverity severity, RuntimeSource source, Kernel.Engine.IEngine engine, object data, string msg)
        {
            RuntimeReference reference = new RuntimeReference { Source = source };
            // Builds the text from StringTable.Logger_Format1, passing the engine's module name,
            // the message and the data as arguments 0, 1 and 2; engine must not be null.
            MessageData messageData = new MessageData(string.Format(StringTable.Logger_Format1, engine.GetType().Module.Name, msg, data), "", reference);
            return Log(severity, messageData);
        }

        /// <summary>
        /// Reports an event using the sender engine's module name, the receiver's module name and
        /// the event id. The sender name is empty when the event has no sender or the sender has no
        /// engine, while ev and ev.To must be non-null.
        /// </summary>
        public static object LogInvalidEvent(LogLevel.MessageSeverity severity, RuntimeSource source, Tag.IEvent ev)
        {
            string engineName = "";
            if (ev.From != null && ev.From.Engine != null)
            {
                engineName = ev.From.Engine.GetType().Module.Name;
            }
            return Log(severity, new MessageData(string.Format(StringTable.Logger_Format2, engineName, ev.To.GetType().Module.Name, ev.Id.ToString()), "", new RuntimeReference { Source = source }));
        }

        public static object Log(LogLevel.MessageSeverity severity, RuntimeSource source, string msg)
        {
            RuntimeReference reference = new RuntimeReference { Source = source };
            MessageData data = new MessageData(msg, "", reference);
            return Log(severity, data);
        }

        /// <summary>
        /// Central path for every overload. A null message is ignored, and the method returns null
        /// in every case. A message passes only when the configured LogLevel compares at or above
        /// its severity in the enum's numeric order and its source is enabled.
        /// </summary>
        public static object Log(LogLevel.MessageSeverity severity, MessageData msg)
        {
            if (msg != null)
            {
                RuntimeReference runtimeReference = msg.m_Reference as RuntimeReference;
                // Messages whose reference is not a RuntimeReference are filtered and printed as
                // System.
                RuntimeSource source = RuntimeSource.System;
                if (runtimeReference != null)
                {
                    source = runtimeReference.Source;
                }
                if (ProjectSettingsHandler.LogLevel >= severity && IsSourceEnabled(source))
                {
                    // Severity is stored on the message before publishing because the console and
                    // file writers read it from there.
                    msg.m_Severity = severity;
                    Logger.Publish(msg, s_LogMessageType, s_PublishToLogger);
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    {
                        // The console echo runs only on Linux and is not awaited, so two quickly
                        // logged messages may reach the console in either order.
                        Task.Run(() => ShowRunTimeLogOnConsoleAsync(msg, source));
                    }
                    if (ProjectSettingsHandler.SaveRuntimeLogFiles)
                    {
                        // Local entries pass a null remote, which the queue stores as an empty
                        // key.
                        AddLogToRunTimeLogFile(msg.m_sMessage, msg.m_Severity, source, msg.m_dtMessageDate, null);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Prints a colored tag, then the source and message timestamp, then the message on its own
        /// line indented by six spaces. Both error and fail print "fail", and only error gets a
        /// dark red background. Severities without a case print "info" in green.
        /// </summary>
        public static async Task ShowRunTimeLogOnConsoleAsync(MessageData msg, RuntimeSource runtimeSource)
        {
            ConsoleColor foreground = ConsoleColor.Black;
            ConsoleColor background = ConsoleColor.Black;
            string empty = string.Empty;
            switch (msg.m_Severity)
            {
                case LogLevel.MessageSeverity.error:
                {
                    foreground = ConsoleColor.Black;
                    background = ConsoleColor.DarkRed;
                    empty = "fail";
                    break;
                }
                case LogLevel.MessageSeverity.fail:
                {
                    foreground = ConsoleColor.Red;
                    empty = "fail";
                    break;
                }
                case LogLevel.MessageSeverity.warn:
                {
                    foreground = ConsoleColor.Yellow;
                    empty = "warn";
                    break;
                }
                case LogLevel.MessageSeverity.info:
                {
                    foreground = ConsoleColor.Blue;
                    empty = "info";
                    break;
                }
                case LogLevel.MessageSeverity.debug:
                {
                    foreground = ConsoleColor.DarkYellow;
                    empty = "dbug";
                    break;
                }
                default:
                {
                    foreground = ConsoleColor.Green;
                    empty = "info";
                    break;
                }
            }
            Console.BackgroundColor = background;
            Console.ForegroundColor = foreground;
            Console.Write(empty);
            // Colors are reset before the rest of the line, so only the tag is colored.
            Console.ResetColor();
            Console.WriteLine($": {runtimeSource} [{msg.m_dtMessageDate}]");
            Console.WriteLine(string.Concat("      ", msg.m_sMessage));
            // Nothing real is awaited, so the whole method runs synchronously on the thread-pool
            // thread that Task.Run supplies.
            await Task.CompletedTask;
        }

        /// <summary>
        /// The global "all sources" switch overrides every per-source setting. Sources without a
        /// case, Logger among them, are always enabled.
        /// </summary>
        private static bool IsSourceEnabled(RuntimeSource source)
        {
            if (ProjectSettingsHandler.RuntimeLoggerSourceAll)
            {
                return true;
            }
            switch (source)
            {
                case RuntimeSource.Alarm:
                    return ProjectSettingsHandler.RuntimeLoggerSourceAlarm;
                case RuntimeSource.Database:
                    return ProjectSettingsHandler.RuntimeLoggerSourceDatabase;
                case RuntimeSource.Graphics:
                    return ProjectSettingsHandler.RuntimeLoggerSourceGraphics;
                case RuntimeSource.OPC:
                    return ProjectSettingsHandler.RuntimeLoggerSourceOPC;
                case RuntimeSource.Security:
                    return ProjectSettingsHandler.RuntimeLoggerSourceSecurity;
                case RuntimeSource.Service:
                    return ProjectSettingsHandler.RuntimeLoggerSourceService;
                case RuntimeSource.System:
                    return ProjectSettingsHandler.RuntimeLoggerSourceSystem;
                case RuntimeSource.Tunneling:
                    return ProjectSettingsHandler.RuntimeLoggerSourceTunneling;
                case RuntimeSource.VXL:
                    return ProjectSettingsHandler.RuntimeLoggerSourceVXL;
                case RuntimeSource.OPCHDA:
                    return ProjectSettingsHandler.RuntimeLoggerSourceOPCHDA;
                case RuntimeSource.History:
                    return ProjectSettingsHandler.RuntimeLoggerSourceHistory;
                case RuntimeSource.Reports:
                    return ProjectSettingsHandler.RuntimeLoggerSourceReport;
                case RuntimeSource.Recipe:
                    return ProjectSettingsHandler.RuntimeLoggerSourceRecipe;
                case RuntimeSource.PI:
                    return ProjectSettingsHandler.RuntimeLoggerSourcePI;
                case RuntimeSource.PIRead:
                    return ProjectSettingsHandler.RuntimeLoggerSourcePIRead;
                case RuntimeSource.PIWrite:
                    return ProjectSettingsHandler.RuntimeLoggerSourcePIWrite;
                case RuntimeSource.Driver:
                    return ProjectSettingsHandler.RuntimeLoggerSourceDriver;
                case RuntimeSource.DriverRead:
                    return ProjectSettingsHandler.RuntimeLoggerSourceDriverRead;
                case RuntimeSource.DriverWrite:
                    return ProjectSettingsHandler.RuntimeLoggerSourceDriverWrite;
                case RuntimeSource.DriverProtocolAnalyzer:
                    return ProjectSettingsHandler.RuntimeLoggerSourceDriverProtocolAnalyzer;
                case RuntimeSource.OPCRead:
                    return ProjectSettingsHandler.RuntimeLoggerSourceOPCRead;
                case RuntimeSource.OPCWrite:
                    return ProjectSettingsHandler.RuntimeLoggerSourceOPCWrite;
                case RuntimeSource.Trigger:
                    return ProjectSettingsHandler.RuntimeLoggerSourceTrigger;
                case RuntimeSource.Viewer:
                    return ProjectSettingsHandler.RuntimeLoggerSourceViewer;
                case RuntimeSource.Web:
                    return ProjectSettingsHandler.RuntimeLoggerSourceWeb;
                case RuntimeSource.OPCUA_Client:
                    return ProjectSettingsHandler.RuntimeLoggerSourceOpcUaClient;
                case RuntimeSource.OPCUA_Server:
                    return ProjectSettingsHandler.RuntimeLoggerSourceOpcUaServer;
                case RuntimeSource.UserMessage:
                    return ProjectSettingsHandler.RuntimeLoggerSourceUserMessage;
                case RuntimeSource.Tags:
                    return ProjectSettingsHandler.RuntimeLoggerSourceTags;
                case RuntimeSource.Audit:
                    return ProjectSettingsHandler.RuntimeLoggerSourceAudit;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Creates the log root, then either the runtime or the remote subfolder depending on
        /// whether remote is empty. Any I/O failure is swallowed here; the StreamWriter that
        /// follows then fails inside the writer's catch.
        /// </summary>
        private static void EnsureLogFolders(string remote)
        {
            try
            {
                if (!Directory.Exists(Paths.DefaultLogFolderPath))
                {
                    Directory.CreateDirectory(Paths.DefaultLogFolderPath);
                }
                if (string.IsNullOrEmpty(remote))
                {
                    if (!Directory.Exists(Paths.DefaultRuntimeLogPath))
                    {
                        Directory.CreateDirectory(Paths.DefaultRuntimeLogPath);
                    }
                }
                else if (!Directory.Exists(Paths.DefaultRemoteLogPath))
                {
                    Directory.CreateDirectory(Paths.DefaultRemoteLogPath);
                }
            }
            catch
            {
            }
        }

        private static string GetLogFilePath(DateTime date, string remote)
        {
            // Replaces the project date separator with hyphens so the date part of the file name
            // contains no slashes. For example, format dd/MM/yyyy with separator "/" becomes
            // dd-MM-yyyy.
            string text = ProjectSettingsHandler.DateFormat.Replace(ProjectSettingsHandler.DateSeparator, "-");
            string path = string.IsNullOrEmpty(remote) ? Paths.DefaultRuntimeLogPath : Paths.DefaultRemoteLogPath;
            string text2 = string.IsNullOrEmpty(remote) ? "RuntimeLog" : ("RemoteLog_" + remote);
            string text3 = date.ToString(text);
            // Local logs become RuntimeLog_<date>.txt in the runtime folder. A remote key R gives
            // RemoteLog_R_<date>.txt in the remote folder, which yields one file per day per key.
            return Path.Combine(path, string.Format("{0}_{1}.{2}", text2, text3, "txt"));
        }

        /// <summary>
        /// Drains the queue until TryDequeue finds it empty and appends each entry to today's file
        /// for its remote key. Several drain tasks can run at once because the counter can fall to
        /// zero between items. The lock on the remote string keeps writes that use the same string
        /// instance from interleaving.
        /// </summary>
        public static void LogWritingTask()
        {
            while (s_LogQueue.TryDequeue(out var result))
            {
                // Raised before the write and lowered after it, so producers see a nonzero count
                // while an item is in progress.
                Interlocked.Increment(ref s_ActiveWriters);
                try
                {
                    string item = result.remote;
                    string item2 = result.message;
                    lock (item)
                    {
                        // The path uses the time of writing rather than the entry's timestamp, so
                        // an entry queued just before midnight can land in the next day's file.
                        string path = GetLogFilePath(DateTime.Now, item);
                        StreamWriter streamWriter;
                        if (s_LogFilesWithHeader.Contains(item))
                        {
                            streamWriter = new StreamWriter(path, append: true);
                        }
                        else
                        {
                            // Folders are ensured only on the first write for a key. The header is
                            // a version line, a blank line and a rule.
                            EnsureLogFolders(item);
                            streamWriter = new StreamWriter(path, append: true);
                            streamWriter.WriteLine("Version: " + ConfigSuite.Configuration.Version.JalleTixVersion);
                            streamWriter.WriteLine("");
                            streamWriter.WriteLine("---------------------------------------------------------------------------");
                            s_LogFilesWithHeader.Add(item);
                        }
                        // Each entry is followed by a separator rule. The writer is opened and
                        // closed for every entry, so the file is not held open between entries.
                        streamWriter.WriteLine(item2);
                        streamWriter.WriteLine("---------------------------------------------------------------------------");
                        streamWriter.Close();
                    }
                }
                catch
                {
                }
                // Reached after the catch, so an entry whose write throws is lost but the counter
                // is still restored.
                Interlocked.Decrement(ref s_ActiveWriters);
            }
        }

        /// <summary>
        /// Producer side of file logging: formats one entry and queues it. When more than 5000
        /// entries are pending, the entry is dropped. If the warn level and the Logger source pass
        /// the filters, a threshold warning is published and echoed instead, and that warning is
        /// not written to file.
        /// </summary>
        public static void AddLogToRunTimeLogFile(string message, LogLevel.MessageSeverity severity, RuntimeSource source, DateTime timestamp, string remoteIp)
        {
            if (s_LogQueue.Count > 5000)
            {
                MessageData thresholdMessage = new MessageData(StringTable.RuntimeLogger_LogThresholdReached, "", new RuntimeReference { Source = RuntimeSource.Logger });
                thresholdMessage.m_Severity = LogLevel.MessageSeverity.warn;
                if (ProjectSettingsHandler.LogLevel >= thresholdMessage.m_Severity && IsSourceEnabled(RuntimeSource.Logger))
                {
                    Logger.Publish(thresholdMessage, s_LogMessageType, s_PublishToLogger);
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    {
                        Task.Run(() => ShowRunTimeLogOnConsoleAsync(thresholdMessage, RuntimeSource.Logger));
                    }
                }
                return;
            }
            if (s_LogCulture == null)
            {
                // The .NET AM/PM specifier "tt" in the project format selects en-US so the
                // designator is rendered consistently. Otherwise the calling thread's culture at
                // the first call is kept.
                if (ProjectSettingsHandler.CurrentProjectSetting != null && ProjectSettingsHandler.DateTimeFormatWithSeparator.IndexOf("tt", 0, ProjectSettingsHandler.DateTimeFormatWithSeparator.Length) != -1)
                {
                    s_LogCulture = CultureInfo.CreateSpecificCulture("en-US");
                }
                else
                {
                    s_LogCulture = Thread.CurrentThread.CurrentCulture;
                }
            }
            // Joins the date format and the millisecond time format with a space. For example,
            // yyyy-MM-dd and HH:mm:ss.fff give yyyy-MM-dd HH:mm:ss.fff.
            string dateTimeString = timestamp.ToString(ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormatWithMillisecond, s_LogCulture);
            // The resource format receives message, severity, source and timestamp as arguments 0
            // to 3.
            string item = string.Format(StringTable.RuntimeLogSaveWithTime, message, severity, source, dateTimeString);
            s_LogQueue.Enqueue((remote: remoteIp ?? string.Empty, message: item));
            // A new drain task starts only when no entry is being written. An active writer will
            // pick up this entry, because it keeps looping until the queue is empty.
            if (s_ActiveWriters == 0)
            {
                Task.Run(LogWritingTask);
            }
        }
    }
}
