/*
 * Runs the runtime's startup sequence. It registers the discrepant history, alarm and event
 * callbacks and loads tags into the tag picker. It pauses the named engines, runs every engine,
 * then resumes them once the OPC, web API and icon setup is done. It also releases the instance
 * mutex, starts periodic timers, publishes redundancy information and finally opens the viewer.
 * Killing and launching external processes is done under the shared _processLock, so the uaPLUS
 * cleanup and the separate OPC server thread never overlap their process work.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using Kernel.ProjectInfo;
using Kernel.AppClient;
using Kernel.Tag;

using Editors.Controls;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using ConfigSuite.Configuration;
using System.Windows.Threading;
using System.Threading;
using GrpcService.Services;

namespace SharedRunTimeLibrary
{
    public partial class RunTimeManager
    {
        /// <summary>
        /// Every engine in this list is started with EngType.Screen during startup.
        /// </summary>
        private IList<IEngine>  _engines;
        private Mutex           _runningSignal;
        private Timer           m_timerStop;

        private Timer			m_timerSystemTags;

        private ProjectInfo     projectInfo;

        private static MasterListenerClientHelper Client;

        private void MainServer_ApplicationStartup(bool owned,
                                                   bool isTestContext = false,
                                                   bool openViewer = true)
        {
            MasterListenerService.RegisterOnGetDiscrepantHistory(GetDiscrepantHistory);
            MasterListenerService.RegisterOnGetDiscrepantAlarm(GetDiscrepantAlarm);
            MasterListenerService.RegisterOnGetDiscrepantEvent(GetDiscrepantEvent);

            PermissionHandler.IsInitializingTagManager = false;
            Editors.Controls.TagPickerFeeder.Instance.AddTagsToTagsPickerFeeder(
                TagManager.Managers, null, null);
            TagPicker.CanCreateNewTag += TagPicker_CanCreateNewTag;

            // These engines are paused before any engine runs, and the parameterless Unpause below
            // resumes them after the OPC and web API setup. The PI engine is paused only when PI
            // is installed.
            AbstractEngine.Pause("Trigger");
            AbstractEngine.Pause("Tunneling");
            AbstractEngine.Pause("History");
            AbstractEngine.Pause("OPC Client");
            if (ConfigHelper.HasPIInstalled)
                AbstractEngine.Pause("PI");
            AbstractEngine.Pause("Driver");
            AbstractEngine.Pause("Database");
            AbstractEngine.Pause("Alarms");
            AbstractEngine.Pause("Report");

            Editors.Controls.TagPickerFeeder.Instance.AddTagsToTagsPickerFeeder(
                TagManager.Managers, null, null);
            TagPicker.CanCreateNewTag += TagPicker_CanCreateNewTag;

            SetSystemTags(false, false, false, false);

            foreach (IEngine e in _engines)
                e.Run(EngType.Screen);

            CheckAllEnginesStartedAsync();

			if (ProjectSettingsHandler.AutomaticOPCServerInit)
				StartRenrivanOPCServer();

            WebAppServerApi.WebApiServer.InitWebApiServer();
            AbstractEngine.Unpause();

            System.Windows.Application.Current.Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
            CreateIcon();

            // The mutex is released only when the caller acquired it, because releasing a Mutex
            // the thread does not own throws ApplicationException.
            if (owned)
                _runningSignal.ReleaseMutex();

            owned = false;

            // Any running uaPLUS processes are killed under the shared process lock. Failures,
            // such as a process that already exited or access being denied, are ignored.
            lock (ConfigSuite.RuntimeConfiguration.Program._processLock)
            {
                try
                {
                    foreach (Process uaPlusProcess in Process.GetProcessesByName("uaPLUS"))
                        uaPlusProcess.Kill();
                }
                catch { }
            }

            if (ProjectSettingsHandler.UseOPCUA)
                QuaveTo.SVOpcUAServer.Init();

            // Test runs skip the mutex polling timer and the performance worker. The worker is
            // queued at ApplicationIdle priority, so it runs after pending dispatcher work.
            if (!isTestContext)
            {
                // The timer first fires after 500 ms and then every 1000 ms.
                m_timerStop = new Timer(new TimerCallback(checkOnMutex), null, 500, 1000);

                System.Windows.Application.Current.Dispatcher.BeginInvoke(
                    new Action(StartPerformanceWorker), DispatcherPriority.ApplicationIdle);
            }

            // Unlike the stop timer, the system tag timer also runs in test contexts, using the
            // same 500 ms delay and 1000 ms period.
            m_timerSystemTags = new Timer(new TimerCallback(timerTagsTime), null, 500, 1000);
            SetSystemTags(true, false, false, true);

            RedundancyHelper.MasterInfo = new MasterInfo(projectInfo,
                                                         NetworkHelper.GetRedundancyLocalIp(),
                                                         Convert.ToInt32(RedundancyHelper.RedundancyPort));

            RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.Client, StringTable.Runtime_Started);

            // The viewer opens only outside tests, when openViewer is true, and only on Windows.
            if (isTestContext || !openViewer)
                return;

            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return;

            OpenViewer();
        }

        private static void StartRenrivanOPCServer()
        {
            // The launch runs on its own thread because it may block for up to two minutes waiting
            // on the semaphore.
            new System.Threading.Thread(StartRenrivanOPCServerThread).Start();
        }

        private static void StartRenrivanOPCServerThread()
        {
            lock (ConfigSuite.RuntimeConfiguration.Program._processLock)
            {
                try
                {
                    foreach (Process renrivanOpcServerProcess in Process.GetProcessesByName("SVOPCServer"))
                        renrivanOpcServerProcess.Kill();
                }
                catch { }
            }

            // msvcr100.dll is copied from the install folder into the system directory only if it
            // is absent there. Copy failures are swallowed and the launch still proceeds.
            string system32Dll64StoragePath = Paths.FormPath(
                Environment.SystemDirectory, "msvcr100.dll");

            try
            {
                if (!File.Exists(system32Dll64StoragePath))
                    File.Copy(Paths.FormPath(Paths.InstallPath, "msvcr100.dll"), system32Dll64StoragePath);
            }
            catch { }

            string OPCServerBinPath = Paths.FormPath(Paths.InstallPath, "SVOPCServer.exe");

            // The method returns without any error if the server executable is not installed.
            if (!File.Exists(OPCServerBinPath))
                return;

            ProcessStartInfo startInfo = new ProcessStartInfo(OPCServerBinPath);
			startInfo.WindowStyle = ProcessWindowStyle.Hidden;
			startInfo.UseShellExecute = true;
			startInfo.CreateNoWindow = true;

			// The named semaphore starts at count 0 with a maximum of 1, so WaitOne blocks until
			// some process releases the same name. If that never happens, the wait gives up after
			// two minutes.
			Semaphore semaphore = new Semaphore(0, 1, "WaitRenrivanOpcServerStarted");

			lock (ConfigSuite.RuntimeConfiguration.Program._processLock)
			{
				// The process is started under the shared lock so it cannot interleave with the
				// kill loops.
				new Process() { StartInfo = startInfo }.Start();
			}

			// The return value of WaitOne is ignored, so a timeout and a signal are handled the
			// same way.
			semaphore.WaitOne(new TimeSpan(0, 2, 0));
            semaphore.Close();
            semaphore = null;
            GC.Collect();
        }
    }
}
