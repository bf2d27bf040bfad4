/*
 * Handles the runtime's shutdown and runs a one-second system-tag refresh loop. When the
 * dispatcher starts shutting down, the stop timer is disposed and the tag loop's token is
 * cancelled. Control then passes to Application_Exit, which the alreadyExit flag limits to a
 * single run. Teardown saves retentive tags, kills named processes under a shared lock, and
 * restores task manager and task switching. It then stops the gRPC and web servers and the
 * engines, disposes timers and releases both mutexes. Timer callbacks watch the running-signal
 * mutex and prune viewer connections, while CanKillRuntime and StartEngineHandler query and start
 * entries in _engines.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using ConfigSuite;
using Kernel.Tag;
using Kernel.Engine;
using Kernel.Helpers;
using System.Windows.Forms;
using Kernel.Security;
using ConfigSuite.Internationalization;
using System.Diagnostics;

namespace RunTime
{
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Nulls the stop timer and the token source here so that Application_Exit's matching null
        /// checks skip them.
        /// </summary>
        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            if (m_timerStop != null)
            {
                m_timerStop.Dispose();
                m_timerStop = null;
            }

            if (updateSystemTagsThread != null)
            {
                // Cancelling sets the token's wait handle, which wakes UpdateSystemTagsLoop from
                // its WaitOne so the loop returns.
                updateSystemTagsCancellationTokenSource.Cancel();

                updateSystemTagsCancellationTokenSource.Dispose();
                updateSystemTagsCancellationTokenSource = null;

                updateSystemTagsThread = null;
            }

            // Application_Exit never reads its e argument, so the result of this cast is not used.
            Application_Exit(sender, e as ExitEventArgs);
        }

        void checkOnMutex(object param)
        {
            // The mutex check runs only once a project setting is loaded; before that, ticks do
            // nothing.
            bool closeGrpcError = ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting != null;
            if (closeGrpcError)
            {
                // The running signal, free while the runtime runs, is taken and passed back at once; held by
                // another process, it asks the runtime to shut down, if permissions allow (one try a tick).
                if ( _runningSignal.WaitOne(100))
                    _runningSignal.ReleaseMutex();
                else if (PermissionHandler.CanShutdownApp())
                    Dispatcher.InvokeShutdown();
            }
        }

        void VerifyClientsAlive(object param)
        {
            Kernel.ProjectInfo.LicenseInfo.tryRemoveViewerConnected();
        }

        /// <summary>
        /// Calls SetSystemTags about once a second, aligned near the start of each wall-clock
        /// second. For example, started at .400, millisecond 400 &gt; 150, so it waits 610 ms and
        /// begins near .010 of the next second.
        /// </summary>
        private void UpdateSystemTagsLoop()
        {
            var now = DateTime.Now;
            int millisecond = now.Millisecond;
            int timeToWait;

            // Within the first 150 ms of a second it starts at once; WaitOne returns true only
            // when cancellation is signalled, ending the thread.
            if (millisecond > 150)
            {
                if (updateSystemTagsCancellationToken.WaitHandle.WaitOne(1010 - millisecond))
                    return;
            }

            var next = DateTime.Now;

            while (true)
            {
                next += TimeSpan.FromSeconds(1);

                SetSystemTags(true, false, false, false);

                // The wait is measured against a fixed deadline, so time spent in SetSystemTags is
                // subtracted. If next is .010 and the call takes 30 ms, it waits about 970 ms and
                // no drift builds up.
                var d = next - DateTime.Now;

                timeToWait = (int)d.TotalMilliseconds;

                if (updateSystemTagsCancellationToken.IsCancellationRequested)
                    break;

                if (timeToWait > 0)
                {
                    if (updateSystemTagsCancellationToken.WaitHandle.WaitOne(timeToWait))
                        break;
                }
                else
                {
                    // After an overrun the schedule restarts from now instead of firing
                    // back-to-back ticks to catch up.
                    next = DateTime.Now;
                }
            }
        }

        void Application_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                // Repeat calls return at once. The flag is set before any step, so an exception
                // partway through still prevents a second run.
                if (alreadyExit)
                {
                    return;
                }

                alreadyExit = true;

                // Retentive tag values are saved first, while engines are still running.
                Kernel.Tag.TagManager.SaveRetentive(true, true);

                var processLock = ConfigSuite.RuntimeConfiguration.Program._processLock;
                var taken = false;

                try
                {
                    // The ref overload sets taken only if the lock was actually acquired, so the
                    // finally block exits only a lock it holds.
                    Monitor.Enter(processLock, ref taken);

                    try
                    {
                        // Failures listing or killing these processes, such as one that has
                        // already exited, are swallowed by the empty catch.
                        var g1 = Process.GetProcessesByName("uaPLUS");

                        if (g1.Length > 0)
                        {
                            foreach (var f in g1)
                                f.Kill();
                        }
                    }
                    catch
                    { 
                    }
                }
                finally
                {
                    if (taken)
                        Monitor.Exit(processLock);
                }

                SecurityHandler.EnableTaskManager(true);
                SecurityHandler.EnableTaskSwitch(true);

                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug, Kernel.Messages.RuntimeSource.Generic, StringTable.Runtime_Exiting);

                GrpcService.Program.StopServer();

                WebAppServerApi.Program.StopServer();

                int i = _engines.Count;
                // Stop the engines in REVERSE order
                while (i > 0)
                {
                    i--;
                    _engines[i].Stop();
                }

                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug, Kernel.Messages.RuntimeSource.Generic, StringTable.Runtime_Exited);

                Thread.Sleep(1000);

                if (m_tGarbageCollector != null)
                {
                    m_tGarbageCollector.Dispose();
                    m_tGarbageCollector = null;
                }

                if (m_timerLicense != null)
                {
                    m_timerLicense.Dispose();
                    m_timerLicense = null;
                }

                if (m_timerStop != null)
                {
                    m_timerStop.Dispose();
                    m_timerStop = null;
                }

                if (m_timerClientsAlive != null)
                {
                    m_timerClientsAlive.Dispose();
                    m_timerClientsAlive = null;
                }

                Kernel.Helpers.Paths.FinalizeCacheThread();

                if (updateSystemTagsThread != null)
                {
                    updateSystemTagsCancellationTokenSource.Cancel();

                    updateSystemTagsCancellationTokenSource.Dispose();
                    updateSystemTagsCancellationTokenSource = null;

                    updateSystemTagsThread = null;
                }

                if (_runningSignal != null)
                {
                    try
                    {
                        // ReleaseMutex throws unless the calling thread owns the mutex, so it is
                        // acquired briefly first. Exceptions such as an abandoned mutex are
                        // ignored.
                        if (_runningSignal.WaitOne(1))
                            _runningSignal.ReleaseMutex();
                    }
                    catch
                    {
                    }
                }

                if (_singleInstance != null)
                {
                    try
                    {
                        // Waits up to 10 seconds to own the single-instance mutex before releasing
                        // it.
                        if (_singleInstance.WaitOne(10000))
                            _singleInstance.ReleaseMutex();
                    }
                    catch
                    {
                    }
                }

                if (m_oNotifyIcon != null)
                {
                    m_oNotifyIcon.Dispose();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Checks whether runtime can be killed
        /// </summary>
        public bool CanKillRuntime
        {
            // Returns false if any engine is running, except running OPCDAEngine instances, which
            // are skipped. An empty engine list returns true.
            get
            {
                bool normalEngines = true;
                foreach (IEngine eng in _engines)
                {
                    if (eng.IsRunning && eng is OPCDAClientEngine.OPCDAEngine)
                        continue;

                    if (eng.IsRunning)
                    {
                        normalEngines = false;
                        break;
                    }
                }

                return normalEngines;
            }
        }

        void StartEngineHandler(string engine)
        {
            switch (engine)
            {
                default:
                    // The switch has only a default branch, so every name comes here. It matches
                    // the engine's runtime type name without namespace, the first match wins, and
                    // no match is logged as an error.
                    var n = _engines.FirstOrDefault(w => w.GetType().Name == engine);

                    if (n != null)
                    {
                        n.Run(EngType.Driver);
                        return;
                    }

                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Generic, String.Format(StringTable.RuntimeApp_StartUnknownEngine, engine));
                    break;
            }
        }
    } // End class App
} // End namespace RunTime
