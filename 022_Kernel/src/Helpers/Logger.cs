using System;
using System.Diagnostics;
using System.IO;
using ConfigSuite.Log;
using ConfigSuite.ProjectSettings;
using Kernel.Messages;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Kernel.Helpers
{
    /// <summary>
    /// Logger of the studio and the engines. A message passes when the project log level is at
    /// least its severity; it is then handed, by its <see cref="MessageType"/>, to the
    /// <see cref="MessageData"/> events that the output, build, find and runtime panes (and the
    /// gRPC logger service) listen to, and written to the log file when asked.
    /// </summary>
    public partial class Logger
    {
        public delegate void AppCrashHandler(MessageData messageData);

        private static event AppCrashHandler OnAppCrash;

        private static event GetActiveViewReferenceHandler OnGetActiveViewReference;

        private static readonly object s_fileLock = new object();

        public static void RegisterOnAppCrash(AppCrashHandler handler)
        {
            OnAppCrash -= handler;
            OnAppCrash += handler;
        }

        public static void RegisterOnGetActiveViewReference(GetActiveViewReferenceHandler handler)
        {
            OnGetActiveViewReference -= handler;
            OnGetActiveViewReference += handler;
        }

        /// <summary>
        /// Name of the method that called the logging method, as Type.Method.
        /// </summary>
        protected static string GetCurrentMethodName()
        {
            return MethodNameAt(3);
        }

        /// <summary>
        /// Same as GetCurrentMethodName, under the name the find-tag logger uses.
        /// </summary>
        protected static string GetCaller()
        {
            return MethodNameAt(3);
        }

        private static string MethodNameAt(int depth)
        {
            System.Reflection.MethodBase method = new StackFrame(depth, false).GetMethod();
            if (method == null)
                return "";
            return method.DeclaringType != null ? method.DeclaringType.Name + "." + method.Name : method.Name;
        }

        /// <summary>
        /// Logs the message at the severity it carries (Error unless set otherwise).
        /// </summary>
        public static object Log(MessageData msg)
        {
            return msg == null ? null : Log(msg.m_Severity, msg);
        }

        /// <summary>
        /// Logs a message about an engine: its module, the text and the data it is about.
        /// </summary>
        public static object Log(Kernel.Engine.IEngine engine, object data, string msg)
        {
            return Log(new MessageData(string.Format(ConfigSuite.Internationalization.StringTable.Logger_Format1, engine.GetType().Module.Name, msg, data), GetCaller()));
        }

        public static object Log(MessageSeverity severity, MessageData msg)
        {
            if (msg == null || ProjectSettingsHandler.LogLevel < severity)
                return null;

            msg.m_Severity = severity;
            // A message without a reference points at the view active in the studio, if any.
            if (msg.m_Reference == null && OnGetActiveViewReference != null)
                msg.m_Reference = OnGetActiveViewReference();

            Publish(msg, MessageType.OutputMessage, true);

            if (severity == MessageSeverity.CriticalError)
                OnAppCrash?.Invoke(msg);

            return null;
        }

        public static object Log(MessageSeverity severity, string msg)
        {
            return Log(severity, new MessageData(msg, GetCurrentMethodName()));
        }

        public static object Log(MessageSeverity severity, Exception ex)
        {
            return Log(severity, new MessageData(ex, GetCurrentMethodName()));
        }

        public static object Log(MessageSeverity severity, Exception ex, string source)
        {
            return Log(severity, new MessageData(ex, source));
        }

        public static object Log(MessageSeverity severity, string prefix, Exception ex)
        {
            return Log(severity, new MessageData(prefix, ex, GetCurrentMethodName()));
        }

        public static object Log(MessageSeverity severity, string msg, string file, string filePath, object line)
        {
            return Log(severity, new MessageData(msg, file, line?.ToString(), filePath));
        }

        public static object Log(Exception ex, string source)
        {
            return Log(MessageSeverity.Error, ex, source);
        }

        /// <summary>
        /// Hands the message on as the given type, with no level check; logToFile also appends it
        /// to the studio log file.
        /// </summary>
        public static void Log(MessageData msg, MessageType type, bool logToFile)
        {
            Publish(msg, type, logToFile);
        }

        internal static void Publish(MessageData msg, MessageType type, bool logToFile)
        {
            if (msg == null)
                return;

            msg.m_Type = type;

            switch (type)
            {
                case MessageType.Build:
                case MessageType.BuildOutput:
                    MessageData.onBuildMessage(msg);
                    break;
                case MessageType.FindTag:
                    MessageData.onFindTagMessage(msg);
                    break;
                case MessageType.FindAllRef:
                    MessageData.onFindAllRefMessage(msg);
                    break;
                case MessageType.RuntimeLog:
                case MessageType.RunTime:
                    MessageData.onRuntimeMessage(msg);
                    break;
                default:
                    MessageData.onOutputMessage(msg);
                    break;
            }

            if (logToFile && !LogHelper.PauseLog)
                AppendLine(() => Paths.DefaultLoggerPath, Format(msg));
        }

        /// <summary>
        /// Trace output for developers; the level is written in front of the text.
        /// </summary>
        public static void DebugLog(int level, string msg)
        {
            Debug.WriteLine($"[{level}] {DateTime.Now:HH:mm:ss.fff} {msg}");
        }

        /// <summary>
        /// Appends the exception, with its stack trace, to today's dump file.
        /// </summary>
        public static void LogDumpFile(Exception ex, string source)
        {
            AddExceptionToDumpFile(new MessageData(ex, source));
        }

        public static void AddExceptionToDumpFile(MessageData msg)
        {
            if (msg == null)
                return;
            string text = Format(msg);
            if (!string.IsNullOrEmpty(msg.m_sExceptionStackTrace))
                text += Environment.NewLine + msg.m_sExceptionStackTrace;
            AppendLine(() => Path.Combine(Paths.DumpFilesPath, $"Dump_{DateTime.Now:yyyyMMdd}.txt"), text);
        }

        public static void CleanDumpFiles()
        {
            if (!string.IsNullOrEmpty(Paths.ProjectPath))
                DeleteFiles(Paths.DumpFilesPath, "*.*");
        }

        public static void CleanLogFiles()
        {
            if (!string.IsNullOrEmpty(Paths.ProjectPath))
                DeleteFiles(Path.GetDirectoryName(Paths.DefaultLoggerPath), Path.GetFileName(Paths.DefaultLoggerPath));
        }

        private static string Format(MessageData msg)
        {
            return $"{msg.m_dtMessageDate:yyyy-MM-dd HH:mm:ss.fff}\t{msg.m_Severity}\t{msg.m_sFile}\t{msg.m_sMessage}";
        }

        /// <summary>
        /// Files are written only inside an opened project (an existing folder); failures to write
        /// are ignored so logging never throws.
        /// </summary>
        private static void AppendLine(Func<string> filePath, string text)
        {
            try
            {
                if (string.IsNullOrEmpty(Paths.ProjectPath) || !Directory.Exists(Paths.ProjectPath))
                    return;

                string file = filePath();

                lock (s_fileLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.AppendAllText(file, text + Environment.NewLine);
                }
            }
            catch
            {
            }
        }

        private static void DeleteFiles(string folder, string pattern)
        {
            try
            {
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                    return;
                foreach (string file in Directory.GetFiles(folder, pattern))
                    File.Delete(file);
            }
            catch
            {
            }
        }
    }
}
