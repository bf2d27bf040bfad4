/*
 * Brings the runtime application up and takes it down again. MainServer_ApplicationStartup
 * registers listener callbacks, pauses the named engines, runs every engine in _engines, starts
 * the optional OPC and Web API servers and then unpauses the engines. It then kills any uaPLUS
 * processes, starts the background timers and the system-tag thread, and finally opens the viewer.
 * KillRuntimeThread counts down to KillRuntime, which ends the process with Environment.Exit.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Kernel.Helpers;
using Kernel.Engine;
using Kernel.Tag;
using Kernel.Messages;
using Kernel.ProjectInfo;
using Kernel.Security;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Configuration;
using Editors.Controls;
using WebAppServerApi;
using GrpcService.Services;

namespace RunTime
{
    public partial class App : Application
    {
        /// <summary>
        /// Blocks its thread for the whole countdown, so it must run on its own thread. With
        /// minutesToClose = 120 it sleeps (120 - 1) * 60 * 1000 = 7,140,000 ms, logs the one-minute
        /// warning, sleeps another 60,000 ms and then shuts down without closing the splash.
        /// </summary>
        private void KillRuntimeThread()
        {
            int minutesToClose = 120;
            RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, RuntimeSource.RUNTIME, string.Format(StringTable.LicenseEngineering_Runtime_Warning, minutesToClose));
            Thread.Sleep((minutesToClose - 1) * 60 * 1000);
            RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, RuntimeSource.RUNTIME, StringTable.LicenseEngineering_Runtime_OneMinute);
            Thread.Sleep(60000);
            KillRuntime(string.Format(StringTable.LicenseEngineering_Runtime_Shutdown, minutesToClose), false, LogLevel.MessageSeverity.ALERT);
        }

        /// <summary>
        /// The 500 ms pauses separate the log write, the Application_Exit handler (called with null
        /// sender and args) and the termination. Environment.Exit(0) ends the process even if
        /// foreground threads are still running.
        /// </summary>
        private void KillRuntime(string message, bool closeSplash, LogLevel.MessageSeverity severity = LogLevel.MessageSeverity.ALERT)
        {
            if (closeSplash)
            {
                CloseSplash();
            }
            Thread.Sleep(500);
            RuntimeLogger.Log(severity, RuntimeSource.RUNTIME, message);
            Application_Exit(null, null);
            Thread.Sleep(500);
            System.Environment.Exit(0);
        }

        /// <summary>
        /// Has the TimerCallback signature; param is ignored and each tick forces a full
        /// collection.
        /// </summary>
        private void GarbageCollectorTimer(object param)
        {
            GC.Collect();
        }

        private void AppCrashWindowExecute(MessageData msg)
        {
            new WPFHelpers.AppCrashWindow(msg, WPFHelpers.AppCrashWindow.CrashAppName.RUNTIME).ShowDialog();
        }

        /// <summary>
        /// Non-Exception throw objects are dropped without logging. Logging here does not stop the
        /// process from terminating.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception == false)
            {
                return;
            }
            RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.RUNTIME, (Exception)e.ExceptionObject);
        }

        private void MainServer_ApplicationStartup(bool owned, bool isTestContext = false, bool openViewer = true)
        {
            MasterListenerService.RegisterOnGetDiscrepantHistory(GetDiscrepantHistory);
            MasterListenerService.RegisterOnGetDiscrepantAlarm(GetDiscrepantAlarm);
            MasterListenerService.RegisterOnGetDiscrepantEvent(GetDiscrepantEvent);
            PermissionHandler.IsInitializingTagManager = false;
            TagPickerFeeder.Instance.AddTagsToTagsPickerFeeder(TagManager.Managers, null, null);
            TagPicker.CanCreateNewTag += TagPicker_CanCreateNewTag;
            // The engines are paused by name before the engine list is run; the single Unpause
            // call below releases them after the OPC and Web API servers have been set up.
            AbstractEngine.Pause("Trigger");
            AbstractEngine.Pause("Tunneling");
            AbstractEngine.Pause("History");
            AbstractEngine.Pause("OPC Client");
            // PI is paused only when ConfigHelper reports it installed.
            if (ConfigHelper.HasPIInstalled == true)
            {
                AbstractEngine.Pause("PI");
            }
            AbstractEngine.Pause("Driver");
            AbstractEngine.Pause("Database");
            AbstractEngine.Pause("Alarms");
            AbstractEngine.Pause("Report");
            TagPickerFeeder.Instance.AddTagsToTagsPickerFeeder(TagManager.Managers, null, null);
            TagPicker.CanCreateNewTag += TagPicker_CanCreateNewTag;
            SetSystemTags(false, false, false, false);
            foreach (IEngine engine in _engines)
            {
                engine.Run(EngType.ExternalProcess);
            }
            CheckAllEnginesStartedAsync();
            if (ProjectSettingsHandler.AutomaticOPCServerInit)
            {
                StartPhiOPCServer();
            }
            WebApiServer.InitWebApiServer();
            AbstractEngine.Unpause();
            Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
            CreateIcon();
            // Releases the startup mutex only if this call owns it, because releasing an unowned
            // mutex throws.
            if (owned)
            {
                _runningSignal.ReleaseMutex();
                owned = false;
            }
            // The ref-bool form of Monitor.Enter sets gotLock only once the lock is taken, so the
            // finally block exits only a lock that was actually acquired.
            bool gotLock = false;
            try
            {
                Monitor.Enter(ConfigSuite.RuntimeConfiguration.Program._processLock, ref gotLock);
                try
                {
                    // Kills every running process named uaPLUS while holding the shared process
                    // lock; any failure is swallowed.
                    System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName("uaPLUS");
                    if (procs.Length != 0)
                    {
                        for (int i = 0; i < procs.Length; i++)
                        {
                            procs[i].Kill();
                        }
                    }
                }
                catch
                {
                }
            }
            finally
            {
                if (gotLock)
                {
                    Monitor.Exit(ConfigSuite.RuntimeConfiguration.Program._processLock);
                }
            }
            if (ProjectSettingsHandler.UseOPCUA == true)
            {
                QuaveTo.SVOpcUAServer.Init();
            }
            // Test runs skip the mutex timer, the performance worker, the update thread and the
            // viewer.
            if (!isTestContext)
            {
                // checkOnMutex first fires after 500 ms and then every 1000 ms.
                m_timerStop = new System.Threading.Timer(checkOnMutex, null, 500, 1000);
                Dispatcher.BeginInvoke(new Action(StartPerformanceWorker), DispatcherPriority.ApplicationIdle);
                // The null check keeps repeated startups from creating a second update thread; the
                // token lets the thread be cancelled later.
                if (updateSystemTagsThread == null)
                {
                    updateSystemTagsCancellationTokenSource = new CancellationTokenSource();
                    updateSystemTagsCancellationToken = updateSystemTagsCancellationTokenSource.Token;
                    updateSystemTagsThread = new Thread(RefreshSystemTagUpdates);
                    updateSystemTagsThread.Name = "Update System Tags";
                    updateSystemTagsThread.Start();
                }
            }
            RedundancyHelper.MasterInfo = new MasterInfo(projectInfo, NetworkHelper.GetRedundancyLocalIp(), Convert.ToInt32(RedundancyHelper.RedundancyPort));
            RuntimeLogger.Log(LogLevel.MessageSeverity.INFORM, RuntimeSource.RUNTIME, StringTable.Runtime_Started);
            if (!isTestContext && openViewer)
            {
                // The viewer opens only when the runtime is on Windows.
                if (CrossPlataformHelper.IsRuntimeWindows(true))
                {
                    OpenViewer();
                }
            }
        }

        /// <summary>
        /// Returns at once; the thread is not marked as background, so it can keep the process
        /// alive until Environment.Exit runs.
        /// </summary>
        private static void StartPhiOPCServer()
        {
            new Thread(StartPhiOPCServerThread).Start();
        }
    }
}
