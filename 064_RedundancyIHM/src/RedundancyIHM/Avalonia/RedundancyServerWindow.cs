/*
 * Tracks the local redundancy status for UI binding and starts, watches and stops a separate
 * server process. StartServerAsync does nothing under NUnit; otherwise it waits two seconds, makes
 * sure the projects folder exists and then calls ReloadServices. ReloadServices closes the local
 * client and replaces two one-second timers, one that schedules UI updates and one that polls the
 * server status. Stopping depends on the platform: on Linux the server is killed with pkexec and
 * killall, and elsewhere the shared static serverProcess is asked to close its main window and is
 * waited on.
 */
#nullable enable

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using static Kernel.Helpers.RedundancyHelper;

namespace RedundancyIHM.Avalonia;

    public partial class RedundancyServerWindow : Window, INotifyPropertyChanged
    {
        public StatusOfRedundancy   LocalRedundancyStatus
        {
            get => redundancyStatus;
            // Each assignment raises change notifications for "Status", Toggle and the three
            // LocalRedundancyStatus properties, so bindings to the derived string and color
            // refresh together with the raw value.
            protected set
            {
                redundancyStatus            = value;
                RaisePropertyChanged(new[] { "Status" });
                RaisePropertyChanged(new[] { nameof(Toggle) });
                RaisePropertyChanged(new[] { nameof(LocalRedundancyStatus) });
                RaisePropertyChanged(new[] { nameof(LocalRedundancyStatusString) });
                RaisePropertyChanged(new[] { nameof(LocalRedundancyStatusColor) });
            }
        }

        public string               LocalRedundancyStatusString
        {
            get
            {
                // An enum value not listed here shows the Stopped text.
                var statusText = LocalRedundancyStatus switch
                {
                    StatusOfRedundancy.Stopped  => StringTable.StatusOfRedundancy_Stopped,
                    StatusOfRedundancy.Waiting  => StringTable.StatusOfRedundancy_Waiting,
                    StatusOfRedundancy.StandBy  => StringTable.StatusOfRedundancy_StandBy,
                    StatusOfRedundancy.Active   => StringTable.StatusOfRedundancy_Active,
                    _                           => StringTable.StatusOfRedundancy_Stopped
                };
                return statusText;
            }
        }

        private async Task StartServerAsync()
        {
            if (UnitTestDetector.IsRunningFromNUnit)
            {
                return;
            }
            await Task.Delay(TimeSpan.FromSeconds(2.0));
            // If the folder cannot be made, the server is not started and no timers are created.
            if (!EnsureProjectsFolder())
                return;
            SendLog(StringTable.RedundancyServer_Started);
            ReloadServices();
        }

        private bool EnsureProjectsFolder()
        {
            try
            {
                if (Directory.Exists(RedundancyProjectsPath))
                    return true;

                // The directory is checked again after creation, and a missing folder or any
                // exception logs "folder not created" and then "stopped" before returning false.
                Directory.CreateDirectory(RedundancyProjectsPath);
                if (Directory.Exists(RedundancyProjectsPath))
                    return true;

                SendLog(StringTable.RedundancyServer_FolderNotCreated);
                SendLog(StringTable.RedundancyServer_Stopped);
                return false;
            }
            catch
            {
                SendLog(StringTable.RedundancyServer_FolderNotCreated);
                SendLog(StringTable.RedundancyServer_Stopped);
                return false;
            }
        }

        private static string BuildServerArguments(bool isRedundancyServer)
        {
            if (isRedundancyServer)
                return "IsRedundancyServer=true";

            // A client gets an empty quoted argument, the quoted IsUnitTest value and the unquoted
            // port, e.g. "" "False" 5000 when IsUnitTest renders as False and the port is 5000.
            return $"\"\" \"{ProjectSettingsHandler.IsUnitTest}\" {RedundancyHelper.RedundancyPort}";
        }

        private static Process StartProcess(bool useLinuxTerminal, object fileName, object arguments)
        {
            try
            {
                if (!useLinuxTerminal)
                    return Process.Start((string)fileName, (string)arguments);

                // On Linux the command runs in a terminal through bash -c, and the trailing exec
                // bash keeps a shell open after the command finishes.
                var command = (string)fileName + " " + (string)arguments;
                var terminal = LinuxHelper.GetTerminalCommand();
                var startInfo = new ProcessStartInfo
                {
                    FileName = terminal,
                    Arguments = "-- bash -c \"" + command + "; exec bash\"",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                var process = new Process() { StartInfo = startInfo, EnableRaisingEvents = true };
                process.Start();
                // This call blocks until the terminal process ends.
                process.WaitForExit();
                return process;
            }
            catch (Exception)
            {
                // Any failure yields a new, unstarted Process instead of null.
                return new Process();
            }
        }

        private void WaitForSingleInstance()
        {
            // A named mutex is shared across processes.
            using (var mutex = new Mutex(false, "2B8997F1-23D0-4852-A968-340E2A9304DE"))
            {
                // The loop runs at most 100 times and stops early when the server has exited or
                // when the mutex cannot be taken within 100 ms. A successful take is released
                // right away, followed by a 10 ms pause.
                for (var attempt = 0; attempt < 100; attempt++)
                {
                    if (serverProcess.HasExited)
                        break;
                    if (!mutex.WaitOne(100))
                        break;
                    mutex.ReleaseMutex();
                    Thread.Sleep(10);
                }
            }
        }

        private static async Task StopServerAsync()
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                await Task.Run(() => TryCloseServerProcess());
                return;
            }
            // The kill runs on the thread pool through TaskScheduler.Default, so it does not use
            // the caller's scheduler.
            await Task.Factory.StartNew(KillServerProcessLinux, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        private static bool TryCloseServerProcess()
        {
            var attempts = 0;
            // After CloseMainWindow, the method waits up to ten one-second intervals. It returns
            // true when there is no process or the process has exited, and false if the process is
            // still running.
            if (serverProcess != null && !serverProcess.HasExited)
            {
                serverProcess.CloseMainWindow();
                while (!serverProcess.HasExited && attempts < 10)
                {
                    attempts++;
                    serverProcess.WaitForExit(1000);
                }
            }

            var process = serverProcess;
            if (process == null)
                return true;
            return process.HasExited;
        }

        private static void KillServerProcessLinux()
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = "pkexec",
                Arguments = "killall RunTimeLnx",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            try
            {
                // Failures to start pkexec or killall are ignored.
                var process = Process.Start(startInfo);
                if (process != null)
                    process.WaitForExit();
            }
            catch (Exception)
            {
            }
        }

        private void ReloadServices()
        {
            // If the port cannot be parsed, GrpcServerPort keeps its current value.
            if (int.TryParse(RedundancyPort, out var port))
                SmartViewPorts.GrpcServerPort = port;

            if (ClientLocal != null)
                ClientLocal.Close();
            // The backing field is cleared after the current client is closed. The
            // null-conditional calls below are skipped if ClientLocal returns null.
            localClient = null;

            // Each old timer is disposed before its replacement is created, so only one of each
            // runs. Both new timers first fire after 1000 ms and then every 1000 ms on thread-pool
            // threads.
            monitorTimer?.Dispose();
            monitorTimer = new Timer(ScheduleUiUpdate, null, 1000, 1000);

            refreshTimer?.Dispose();
            refreshTimer = new Timer(GetServerStatus, null, 1000, 1000);

            ClientLocal?.SetProjectsPath(RedundancyProjectsPath);
            ClientLocal?.SetLoggerPath(RedundancyLoggerPath);

            SendLog(StringTable.RedundancyServer_Started);
        }
    }
