/*
 * Runs the application's background monitoring and window housekeeping. A background worker
 * resolves the project and install drives, then keeps posting RunStartupTasks to the UI dispatcher
 * until ConfigHelper.threadState is cleared, which closing the main window does. MonitorResources
 * compares memory and drive occupancy against thresholds and arms one-shot timers whose callbacks
 * queue alert handlers back onto the dispatcher; falling below a threshold disposes the matching
 * timer. Other handlers keep the main window on a screen, release the single-instance mutex on
 * exit, and absorb two known COM errors before anything else reaches the crash window.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Messages;
using WPFHelpers;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using Screen = System.Windows.Forms.Screen;

namespace Suite
{
    public partial class App : Application
    {
        // CLIPBRD_E_CANT_OPEN
        private const int ClipboardCannotOpen = -2147221040;
        // DWM_E_COMPOSITIONDISABLED
        private const int CompositionDisabled = -2144980991;

        private void DetectDrives(object sender, DoWorkEventArgs e)
        {
            if (!string.IsNullOrEmpty(Paths.Project))
            {
                // If the project DriveInfo cannot be built, the failure is logged and
                // projectDriver stays null, so MonitorResources retries it later.
                try
                {
                    projectDriver = new DriveInfo(Paths.ProjectPath);
                }
                catch (Exception)
                {
                    MessageData message = new MessageData(StringTable.ProjectDriver_Error, "");
                    Logger.Log(MessageSeverity.Error, message);
                }
            }

            if (!string.IsNullOrEmpty(Paths.InstallPath))
                installDriver = new DriveInfo(Paths.InstallPath);

            // Polls every IntervalCPUUsage milliseconds until threadState turns false or
            // threadStateMessage turns true. ThreadHelper.CanExecuteSecondaryThreads gates each
            // post, so a tick can be skipped without ending the loop.
            while (ConfigHelper.threadState && !ConfigHelper.threadStateMessage)
            {
                if (ThreadHelper.CanExecuteSecondaryThreads)
                    Dispatcher.BeginInvoke(new Action(RunStartupTasks));
                Thread.Sleep(IntervalCPUUsage);
            }
        }

        private void MonitorResources()
        {
            try
            {
                PerformanceInfo.GetCpuUsage();
                decimal memoryPercent = PerformanceInfo.GetMemoryOccupiedPercent();

                // Drives missing at startup are resolved here. A failed project lookup is
                // swallowed, and the method returns at the null check until a later call succeeds.
                if (projectDriver == null)
                {
                    try
                    {
                        projectDriver = new DriveInfo(Paths.ProjectPath);
                    }
                    catch (Exception)
                    {
                    }
                }

                if (installDriver == null)
                    installDriver = new DriveInfo(Paths.InstallPath);

                if (projectDriver == null || installDriver == null)
                    return;

                // When both paths share a drive, only the project check below runs, so a full disk
                // raises one alert rather than two.
                bool sameDrive = projectDriver.Name == installDriver.Name;
                decimal projectPercent = PerformanceInfo.GetDriverMemoryOccupiedPercent(projectDriver);
                decimal installPercent = PerformanceInfo.GetDriverMemoryOccupiedPercent(installDriver);

                if (memoryPercent > 95)
                {
                    // Timers are one-shot (period -1) and are created only while none exists. The
                    // delay therefore stays fixed until usage drops and the timer is disposed.
                    if (memoryAlertTimer == null)
                    {
                        memoryAlertTimer = new Timer(OnMemoryTimerElapsed);
                        memoryAlertTimer.Change(memoryAlertDelay, -1);
                    }
                }
                else if (memoryAlertTimer != null)
                {
                    memoryAlertTimer.Dispose();
                    memoryAlertTimer = null;
                }

                if (projectPercent > 90)
                {
                    // Above 95 percent the alert fires after 180000 ms (3 minutes), otherwise
                    // after 3600000 ms (1 hour); for example, 93 percent waits an hour. The delay
                    // is chosen only when the timer is created, so crossing 95 percent later does
                    // not shorten it.
                    int projectDelay = projectPercent > 95 ? 180000 : 3600000;
                    if (driveAlertTimer == null)
                    {
                        driveAlertTimer = new Timer(OnDriveTimerElapsed);
                        driveAlertTimer.Change(projectDelay, -1);
                    }
                }
                else if (driveAlertTimer != null)
                {
                    driveAlertTimer.Dispose();
                    driveAlertTimer = null;
                }

                if (!sameDrive && installPercent > 90)
                {
                    int installDelay = installPercent > 95 ? 180000 : 3600000;
                    // The install drive alert uses cpuUsageTimer, whose callback OnCpuTimerElapsed
                    // runs HandleInstallFolderMemory.
                    if (cpuUsageTimer == null)
                    {
                        cpuUsageTimer = new Timer(OnCpuTimerElapsed);
                        cpuUsageTimer.Change(installDelay, -1);
                    }
                }
                else if (cpuUsageTimer != null)
                {
                    cpuUsageTimer.Dispose();
                    cpuUsageTimer = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Timer callbacks run on a thread-pool thread, so each handler is queued onto the UI
        /// dispatcher.
        /// </summary>
        private void OnDriveTimerElapsed(object state)
        {
            Dispatcher.BeginInvoke(new Action(HandleProjectFolderMemory));
        }

        private void OnCpuTimerElapsed(object state)
        {
            Dispatcher.BeginInvoke(new Action(HandleInstallFolderMemory));
        }

        private void OnMemoryTimerElapsed(object state)
        {
            Dispatcher.BeginInvoke(new Action(HandleSystemResourceMemory));
        }

        private void EnsureWindowOnScreen()
        {
            bool horizontalVisible = false;
            bool verticalVisible = false;

            // The left and top edges are tested separately and may be matched by different
            // screens. For a single 1920-wide screen at the origin, a Left of 2500 finds no match
            // and is reset to 10.
            foreach (Screen screen in Screen.AllScreens)
            {
                var bounds = screen.Bounds;
                if (!horizontalVisible && bounds.Left <= MainWindow.Left && bounds.Right > MainWindow.Left)
                    horizontalVisible = true;
                if (!verticalVisible && bounds.Top <= MainWindow.Top && bounds.Bottom > MainWindow.Top)
                    verticalVisible = true;
            }

            if (!horizontalVisible)
                MainWindow.Left = 10d;
            if (!verticalVisible)
                MainWindow.Top = 10d;
        }

        private void MaximizeMainWindow(object sender, RoutedEventArgs e)
        {
            MainWindow.WindowState = WindowState.Maximized;
        }

        private void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
            // If another handler has cancelled the close, the background loops keep running.
            // Otherwise, clearing threadState ends the DetectDrives loop.
            if (e.Cancel)
                return;
            ConfigHelper.threadState = false;
        }

        private void OnSessionEnded(object sender, EventArgs e)
        {
            PositionMainWindow();
        }

        private void OnStateRefreshed(object sender, EventArgs e)
        {
            PositionMainWindow();
        }

        private void OnApplicationExit(object sender, ExitEventArgs e)
        {
            // WaitOne acquires the mutex before ReleaseMutex, which throws unless the calling
            // thread owns it.
            if (singleInstanceMutex != null && singleInstanceMutex.WaitOne())
                singleInstanceMutex.ReleaseMutex();
        }

        public static double IncrementProgressBar(double nValue, int nIncr)
        {
            // For example, 40 with an increment of 5 returns 45. The caller must keep the returned
            // value.
            nValue += nIncr;
            return nValue;
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            COMException comException = e.Exception as COMException;

            // Clipboard open failures are logged as warnings and marked handled, so the
            // application keeps running.
            if (comException != null && comException.ErrorCode == ClipboardCannotOpen)
            {
                RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Suite, StringTable.Clipboard_Error, e.Exception);
                e.Handled = true;
                return;
            }

            if (comException != null && comException.ErrorCode == CompositionDisabled)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Suite, e.Exception);
                e.Handled = true;
                return;
            }

            // Any other exception goes to the shared crash window for the Suite application, with
            // the main window passed in.
            WpfCrashWindowService.HandleDispatcherUnhandledException(e, AppCrashWindow.CrashAppName.Suite, "Suite.exe", AppVersionText, null, MainWindow, true);
        }
    }
}
