/*
 * Exposes the backup-service port, log path and projects path as get/set pairs over the static
 * properties of Kernel.Helpers.RedundancyHelper, and starts the redundancy server process. On
 * Linux it launches an install-folder executable through bash. On other platforms it starts the
 * first executable it finds among three candidate paths, passing the stored port. Return codes are
 * 0 when a process was started, -1 when the Linux launch throws, and 3 when no candidate exists.
 */
using Kernel.Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace RemoteToolsService.Helpers
{
    public class RedundancyHelper
    {
        #region RedundancyPort

        /// <summary>
        /// دریافت شماره پورت ارتباط با سرویس بکاپ
        /// </summary>
        public static string GetRedundancyPort()
        {
            return Kernel.Helpers.RedundancyHelper.RedundancyPort;
        }

        /// <summary>
        /// تنظیم شماره پورت ارتباط با سرویس بکاپ
        /// </summary>
        public static void SetRedundancyPort(string newValue)
        {
            // The value stored here is what IsFileExists later appends as the final launch
            // argument on non-Linux platforms.
            Kernel.Helpers.RedundancyHelper.RedundancyPort = newValue;
        }

        #endregion

        #region RedundancyLoggerPath

        /// <summary>
        /// دریافت مسیر ذخیره لاگ های بکاپ
        /// </summary>
        public static string GetRedundancyLoggerPath()
        {
            return Kernel.Helpers.RedundancyHelper.RedundancyLoggerPath;
        }

        /// <summary>
        /// تنظیم مسیر ذخیره لاگ های بکاپ
        /// </summary>
        public static void SetRedundancyLoggerPath(string newValue)
        {
            Kernel.Helpers.RedundancyHelper.RedundancyLoggerPath = newValue;
        }

        #endregion

        #region RedundancyProjectsPath

        /// <summary>
        /// دریافت مسیر سرویس بکاپ
        /// </summary>
        public static string GetRedundancyProjectPath()
        {
            return Kernel.Helpers.RedundancyHelper.RedundancyProjectsPath;

        }

        /// <summary>
        /// تنظیم مسیر سرویس بکاپ
        /// </summary>
        public static void SetRedundancyProjectPath(string newValue)
        {
            Kernel.Helpers.RedundancyHelper.RedundancyProjectsPath = newValue;
        }

        #endregion

        /// <summary>
        /// اجرای سرور بکاپ
        /// </summary>
        public static int RunRedundancyRemote()
        {
            var path = "";
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                try
                {
                    var targetDotnetCore = Paths.AppendInstallPath("RunTimeLnx");

                    // The file must be executable before bash can run it.
                    LinuxHelper.SetFileExecutablePermission(targetDotnetCore);

                    // The path is wrapped in single quotes and each embedded quote becomes '\'' so
                    // bash treats it as one word; for example /opt/a'b becomes '/opt/a'\''b'.
                    var command = "'" + targetDotnetCore.Replace("'", "'\\''") + "' IsRedundancyServer=true";
                    if (Program.IsDebugContext)
                        command += $" IsDebugContext={Program.IsDebugContext}";

                    var processInfo = new ProcessStartInfo("bash", "-c \"" + command + "\"");
                    var psi = processInfo;
                    var process = new Process { StartInfo = psi };
                    // The process is not awaited, so success only means it started, not that the
                    // server is running.
                    process.Start();

                    Console.ForegroundColor = ConsoleColor.Green;
                    Console.WriteLine("\n" + ConfigSuite.Internationalization.StringTable.RMT_Started_Successfully + "\n");
                    Console.ResetColor();
                }
                catch (Exception ex)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    // Any exception, from setting permissions or from starting, is reported with
                    // its message and turned into the -1 code.
                    Console.WriteLine(string.Format("\n" + ConfigSuite.Internationalization.StringTable.RMT_Started_Failed + "\n", ex.Message));
                    Console.ResetColor();
                    return -1;
                }

                return 0;
            }

            // The relative path is built with the platform separator and is tried under Program
            // Files (x86), then Program Files, then the install folder, and the first existing
            // file wins.
            var runTimePath = "QUAMELIN" + Path.DirectorySeparatorChar + "Quamelin SmartView" + Path.DirectorySeparatorChar + "Bin" + Path.DirectorySeparatorChar + "RunTime.exe";

            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), runTimePath);
            if (IsFileExists(path))
                return 0;

            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), runTimePath);
            if (IsFileExists(path))
                return 0;

            path = Paths.AppendInstallPath("RunTime.exe");
            if (IsFileExists(path))
                return 0;

            // 3 means none of the candidate executables exists.
            return 3;
        }

        /// <summary>
        /// Besides checking existence, this starts the file with an empty quoted argument, "false"
        /// and the port; a non-string argument throws on the cast.
        /// </summary>
        private static bool IsFileExists(object o)
        {
            if (File.Exists((string)o))
            {
                var proc = Process.Start((string)o, " \"\" false " + Kernel.Helpers.RedundancyHelper.RedundancyPort);
                return true;
            }

            return false;
        }

        public static void SaveRedundancyLog(string message)
        {
            Kernel.Helpers.RedundancyHelper.WriteToRedundancyLogFile(message);
        }
    }
}
