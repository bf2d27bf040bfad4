/*
 * Connects the viewer to a runtime server and brings it to a working state, reporting progress on
 * an optional splash screen. Connect first checks reachability, then runs TryConnect, optionally
 * saves the connection data, and sets up the engines, the tag manager and the graphics engine in a
 * fixed order before refreshing the UI and starting the timers. When a runtime process is passed,
 * IsProcessAlive is checked between the main stages and closes the splash once that process has
 * exited. The splash field is shared by the helpers and is set to null only when CloseSplash finds
 * it running.
 */
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using Editors.Controls;
using GraphicsEngine;
using Kernel.AppClient;
using Kernel.Clients;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.ProjectInfo;
using Kernel.Security;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using WPFHelpers.Dialogs;
using Viewer.Splash;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;


namespace Viewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Largest length of a connection error message shown without cutting; a longer message is
        /// shortened and gets "[...]" appended.
        /// </summary>
        const int MAXLEN_ERROR_DESCRIPTION = 275;

        #region Connect to server/client
        /// <summary>
        /// Returns nothing to report success or failure; each failure path closes the splash and
        /// returns early, and exceptions are caught and logged, not rethrown.
        /// </summary>
        public void Connect(bool showSplash = false, Process rtProcess = null)
        {
            try
            {
                // RUN THE SPLASH SCREEN
                if (showSplash)
                {
                    splash = new SplashHelper();
                    splash.Start(StringTable.Viewer_Splash_InitConnection);
                }
                else
                {
                    CloseSplash();
                }

                // Points the gRPC client port at this window's Port before any connection attempt.
                SmartViewPorts.GrpcServerPort = Port;

                UpdateSplashDescription(StringTable.Viewer_Splash_TryConnecting);

                // A non-null result means the server cannot be reached; the redundancy info
                // decides whether that is fatal.
                var connectError = TagsClientEngine.CanConnectError();
                if (connectError != null)
                {
                    string extraInfo = RedundancyHelper.GetRedundancyInfo();
                    // Only an empty redundancy info aborts here; otherwise control falls through
                    // to TryConnect despite the error.
                    if (string.IsNullOrEmpty(extraInfo))
                    {
                        UpdateSplashDescription(StringTable.Viewer_Splash_ErrorOnConnection);

                        // Close splash
                        CloseSplash();

                        // With no process named "RunTime" running, it returns silently, with no
                        // dump and no message box.
                        if (Process.GetProcessesByName("RunTime").Length == 0)
                            return;

                        Logger.LogDumpFile(connectError, "TagsClientEngine.CanConnect");

                        var errorDescription = connectError.Message;
                        // Example: a 300-character message with the debug marker at index 120
                        // becomes those 120 characters plus "[...]"; without the marker it becomes
                        // 275 characters plus "[...]", 280 in all.
                        if (errorDescription.Length > MAXLEN_ERROR_DESCRIPTION)
                        {
                            // Cut the description before the debug exception, if any
                            if ((errorDescription.Contains(", DebugException=\"")))
                            {
                                errorDescription = errorDescription.Substring(0, errorDescription.IndexOf(", DebugException=\""));
                            }
                            else
                            {
                                errorDescription = errorDescription.Substring(0, MAXLEN_ERROR_DESCRIPTION);
                            }
                            errorDescription += "[...]";
                        }

                        string shortErrorDescription = string.Format(StringTable.Viewer_FailedConnectionError, errorDescription);
                        CustomMessageBox.Show(shortErrorDescription);

                        return;
                    }
                }

                if (!TryConnect())
                {
                    UpdateSplashDescription(StringTable.Viewer_FailedConnection);
                    CloseSplash();
                    return;
                }

                UpdateSplashDescription(StringTable.Viewer_Splash_RuntimeConnected);

                // Saving happens only after a successful TryConnect, so only connection data that
                // worked is stored.
                if (SaveConfiguration)
                {
                    if (!IsProcessAlive(rtProcess))
                        return;

                    UpdateSplashDescription(StringTable.Viewer_Splash_SaveIpPort);
                    SaveConnectionData();
                }

                UpdateCursor(true);

                LicenseInfo.LicenseSerialNumber = HelpersServiceClients.GetLicenseSerialNumber();

                #region Setup
                // Clears the abort flag before the engines are prepared, so that graphics threads
                // started later are not stopped at once.
                ConfigSuite.RuntimeConfiguration.Program.AbortAllGraphicsThreads = false;
                if (!IsProcessAlive(rtProcess))
                    return;

                PrepareEngines();
                AbstractEngine.StartEngine += new StartEngineDelegate(OnEngineStarted);
                AbstractEngine.StopEngine += new StopEngineDelegate(OnEngineStopped);

                ConfigSuite.RuntimeConfiguration.Program.IsRuntime = true;
                ConfigSuite.RuntimeConfiguration.Program.IsRemote = true;
                TagManager.CreateDummyTag();

                // The flag is raised only around ViewerTagManager.Init; if Init throws, it stays
                // true because the catch block does not reset it.
                PermissionHandler.IsInitializingTagManager = true;
                UpdateSplashDescription(StringTable.Viewer_Splash_InitTagManager);

                if (!IsProcessAlive(rtProcess))
                    return;

                ViewerTagManager.Init(TagEventType.Asynchronous);
                PermissionHandler.IsInitializingTagManager = false;

                PermissionHandler.IsSecurityOff(true);

                // Too many viewers for the license makes it disconnect and return before the
                // graphics engine is created.
                if (!ViewerTagManager.CheckNumberOfViewers())
                {
                    CustomMessageBox.Show(StringTable.Runtime_license_error_viewers, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Warning);
                    Disconnect(true);
                    return;
                }

                TagPickerFeeder.Instance.AddTagsToTagsPickerFeeder(TagManager.Managers, null, null);
                TagPicker.CanCreateNewTag += new CanCreateNewTagHandler(OnCanCreateNewTag);

                // The "Graphics" engine is paused while the graphics engine is built and started;
                // it is resumed once all engines have been run.
                AbstractEngine.Pause("Graphics");
                UpdateSplashDescription(StringTable.Viewer_Splash_InitGraphicsEngine);

                if (!IsProcessAlive(rtProcess))
                    return;

                m_graphicsEngine = new GEngine();
                // m_engines keeps any engines already present, and each of them is run again with
                // the graphics type along with the new one.
                if (m_engines == null)
                    m_engines = new List<IEngine>();
                m_engines.Add(m_graphicsEngine);

                foreach (var engine in m_engines)
                {
                    engine.Run(EngType.graphics);
                }

                AbstractEngine.Unpause();
                #endregion

                RuntimeLogger.Log(MessageSeverity.minor, RuntimeSource.Viewer, string.Format(StringTable.RemoteViewer_Connected, NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress, this.Port));

                // check cached changes
                HelpersServiceClients.CheckProjectSettingsChanged();
                LoggerServiceClientHelper.CheckLoggerInfoChanged();

                RebuildGraphicsMenu(true);
                UpdateCursor(false);

                // Blocks the calling thread for one second before the tag manager's connection
                // state is copied into isConnected.
                Thread.Sleep(1000);
                isConnected = ViewerTagManager.IsConnected;

                if (m_destroyTimer != null)
                    m_destroyTimer.Dispose();

                m_destroyTimer = null;

                // The cache timer is created only once, fires immediately and then every 1000 ms,
                // and is left running on later connects.
                if (cacheTimer == null)
                    cacheTimer = new Timer(OnCacheTimerTick, null, 0, 1000);

                GEngine.UpdateEditDoActionComponents();
                GEngine.UpdateReadOnlyObjects();
                SetViewerState(true);
                RefreshViews();
                RefreshCommands();

                if (!IsProcessAlive(rtProcess))
                    return;

                // The runtime process is watched only after setup is complete and the process has
                // been confirmed alive.
                WatchRuntimeProcess(rtProcess);
                CloseSplash();
            }
            catch (Exception e)
            {
                // The exception text stays visible on the splash for three seconds before it
                // closes and the error is logged.
                UpdateSplashDescription(e.Message);

                // Give Viewer a chance to close
                Thread.Sleep(3000);

                CloseSplash();

                RuntimeLogger.Log(MessageSeverity.minor, RuntimeSource.Viewer, string.Format(StringTable.Viewer_Connect_Exception, e.Message));
            }
            return;
        }

        /// <summary>
        /// A null process counts as alive, so callers with no runtime process never stop at these
        /// checks.
        /// </summary>
        private bool IsProcessAlive(Process rtProcess)
        {
            if (rtProcess == null)
                return true;

            if (rtProcess.HasExited)
            {
                CloseSplash();
                return false;
            }

            return true;
        }

        private void UpdateSplashDescription(string description)
        {
            if (splash != null)
                splash.UpdateDescription(description);
        }

        /// <summary>
        /// splash is set to null only when it is still running; a splash that is no longer running
        /// stays referenced and keeps receiving description updates.
        /// </summary>
        void CloseSplash()
        {
            if (splash != null)
            {
                if (splash.IsRunning)
                {
                    splash.Close();
                    splash = null;
                }
            }
                
        }
        #endregion
    }
}
