/*
 * Pre-caches graphics engines while the splash screen is shown and tears down a viewer connection.
 * InitializeEngines reads a table of engine names and repeat counts, asks GEngine to cache each
 * engine that many times, and polls for completion while pumping UI events. It stops early
 * whenever the watched process has exited. Disconnect runs under a non-blocking lock on the window
 * and unwinds the connection: tag subscriptions, timers, caches, screens, engine handlers and
 * engines, then project settings, remote tags and the service clients closed by
 * CloseServiceClients.
 */
using ConfigSuite.Internationalization;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;
using ConfigSuite.ProjectSettings;
using Kernel.Engine;
using Kernel;
using Kernel.Tag;
using Kernel.Helpers;
using Kernel.Security;
using Graphics.Helpers;
using System.ComponentModel;
using WPFHelpers;
using System.Runtime.CompilerServices;
using System.Threading;
using Viewer.Splash;
using Kernel.Messages;
using GraphicsEngine;
using Kernel.AppClient;
using System.Runtime.Loader;
using Editors.Controls;
using Kernel.Clients;
using Graphics;
using System.Diagnostics.Contracts;
using Kernel.Exceptions;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Gives up silently as soon as the process p is found dead, so the splash may be left
        /// showing the last "starting" message for an engine.
        /// </summary>
        private void InitializeEngines(Process p)
        {
            Dictionary<string, int> enginesCache = Graphics.Helpers.CacheWindowsHelper.GetPreCacheWindows();

            // A null or empty table skips everything, including the splash update.
            if (enginesCache != null && enginesCache.Count > 0)
            {
                UpdateSplashDescription(StringTable.Viewer_Splash_InitPreCaching);

                int i = 0;
                int engineCount = enginesCache.Count;
                int delaySpan = 50;

                foreach (KeyValuePair<string, int> item in enginesCache)
                {
                    string engineName = item.Key;
                    // For the second of three engines this yields " (2/3)", since i is zero-based.
                    string counter = " (" + (i + 1) + "/" + engineCount + ")";

                    splash.UpdateDescription(string.Format(StringTable.PreCaching_Starting, engineName) + counter);
                    if (!IsProcessAlive(p)) return;

                    // item.Value is how many times the engine is cached; zero or a negative value
                    // caches nothing but still posts the ending message.
                    for (int pageCount = 0; pageCount < item.Value; pageCount++)
                    {
                        GEngine.cacheGraphic(engineName);
                        // Waits with no timeout, leaving only when caching reports finished or the
                        // process dies. DoEvents keeps the splash responsive, and each poll sleeps
                        // 50 ms.
                        while (!GEngine.cacheFinished(engineName))
                        {
                            WPFHelper.DoEvents();
                            Thread.Sleep(delaySpan);
                            if (!IsProcessAlive(p)) return;
                        }
                    }

                    splash.UpdateDescription(string.Format(StringTable.PreCaching_Ending, engineName) + counter);
                    if (!IsProcessAlive(p)) return;
                    i++;
                }
            }
        }

        private void CloseServiceClients()
        {
            Kernel.Clients.HelpersServiceClients.Close();

            Paths.FinalizeClient();

            EngineClientHelper.Close();
            HistoryClientHelper.Close();
            RecipeClientHelper.Close();
            ReportsClientHelper.Close();
            RunServiceClientHelper.Close();
            DriversClientHelper.Close();
        }

        /// <summary>
        /// Returns false without doing anything if another thread holds the lock on this window. It
        /// also returns false if any step throws, in which case the later teardown steps are
        /// skipped.
        /// </summary>
        public bool Disconnect(bool runtimeRunning = true)
        {
            bool result = true;
            bool lockAcquired = false;

            // TryEnter with no timeout returns immediately instead of waiting for the lock.
            if ((lockAcquired = Monitor.TryEnter(this)) == false)
                return false;

            try
            {
                ViewerTagManager.Disconnecting();

                CloseSplash();
                CacheWindowsHelper.ClearCachedWindows();

                // With runtimeRunning false there are no subscriptions to drop and no runtime to
                // leave, so the token source is cancelled instead at the step below.
                if (runtimeRunning)
                {
                    ViewerTagManager.UnsubscribeAll();
                }

                buttonLabel = null;

                Kernel.Clients.HelpersServiceClients.CloseCheckProjectSettingsChanged();

                LoggerServiceClientHelper.CloseCheckLoggerInfoChanged();

                if (runtimeRunning)
                {
                    LeaveRuntime();
                }
                else
                {
                    cancelSource.Cancel();
                }

                StopDestroyTimer();

                if (cacheTimer != null)
                {
                    cacheTimer.Dispose();
                    cacheTimer = null;
                }

                LanguageEditor.LanguageEditor.ResetLanguageDocument();
                RStream.ClearImagesCache();

                Paths.FinalizeCacheThread();
                // Invoke runs CloseScreens synchronously on the UI thread before the connection
                // flags are cleared.
                base.Dispatcher.Invoke(new Action(CloseScreens));

                isConnected = false;
                SetChanged(nameof(IsConnectedEnable));
                SetChanged(nameof(ButtonContent));

                UpdateCursor(true);

                AbstractEngine.StartEngine -= OnEngineStarted;
                AbstractEngine.StopEngine -= OnEngineStopped;

                if (m_engines != null)
                {
                    // Each engine is stopped before its removal from the front of the list, so an
                    // exception from Stop leaves it and the later engines in the list.
                    while (m_engines.Count > 0)
                    {
                        m_engines[0].Stop();
                        m_engines.RemoveAt(0);
                    }
                }
                m_engines = null;

                // The disconnect is logged with this machine's name, its IP address and Port only
                // when the runtime was running.
                if (runtimeRunning)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Information, RuntimeSource.Viewer,
                        string.Format(StringTable.RemoteViewer_Disconnected, NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress, Port));
                }

                ConfigSuite.RuntimeConfiguration.Program.IsRuntime = false;
                ConfigSuite.RuntimeConfiguration.Program.IsRemote = false;

                TagPicker.CanCreateNewTag -= OnCanCreateNewTag;
                AbstractEngine.StartEngine -= OnEngineStarted;
                AbstractEngine.StopEngine -= OnEngineStopped;

                ProjectSettingsHandler.CloseProjectSettings(false);

                ViewerTagManager.StopRemote(runtimeRunning);
                TagManager.FinalizeDummyTag();
                TagPickerFeeder.Dispose();

                CloseServiceClients();
                GrpcCertificateHelper.CloseGrpcChannel();

                SecurityHandler.EnableTaskManager(true);
                SecurityHandler.EnableTaskSwitch(true);

                RebuildGraphicsMenu(false);
                m_graphicsEngine = null;
                SetViewerState(false);
            }
            catch (Exception)
            {
                RedundancyInfo = null;
                result = false;
            }
            finally
            {
                // Runs on both success and failure: RedundancyInfo is cleared, the cursor is
                // restored and the lock is released.
                RedundancyInfo = null;
                UpdateCursor(false);
                if (lockAcquired)
                    Monitor.Exit(this);
            }
            return result;
        }
    }
}
