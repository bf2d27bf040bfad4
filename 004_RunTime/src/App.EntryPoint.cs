/*
 * Wires up and runs the WPF application: a static constructor creates the shared Client from the
 * address that GetOtherServerIP returns, and Main builds the App, attaches the startup, exit and
 * unhandled-exception handlers, and starts the dispatcher with MainWnd.xaml as the first window.
 * Small wrappers send viewer, tray and system-tag requests on to OpenViewer, UpdateSystemTagsLoop
 * and KillRuntime. The nested classes hold state for callbacks: a name to match engines against, a
 * message for a deferred shutdown, and a step for the splash-screen progress bar.
 */
using System;
using System.Threading;
using ConfigSuite;
using Kernel;

namespace RunTime
{
    public partial class App : System.Windows.Application
    {
        static App()
        {
            // Runs once, before the first use of App, so Client exists before Main creates the
            // application instance.
            Client = new Kernel.AppClient.MasterListenerClientHelper(Kernel.AppClient.MasterListenerClientHelper.GetOtherServerIP());
        }

        public void InitializeComponent()
        {
            this.Startup += new System.Windows.StartupEventHandler(this.Application_Startup);
            this.StartupUri = new System.Uri("MainWnd.xaml", UriKind.Relative);
            this.Exit += new System.Windows.ExitEventHandler(this.Application_Exit);
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(this.Application_DispatcherUnhandledException);
        }

        [STAThread]
        public static void Main()
        {
            var app = new App();
            // Must run before Run, so the Startup handler and StartupUri are in place when the
            // dispatcher starts.
            app.InitializeComponent();
            app.Run();
        }

        void CheckLicenseValidity()
        {
            // Schedules KillRuntimeCallback to run first after 60000 ms and then every 60000 ms,
            // no matter what the dialog and the KillRuntime call that follow do.
            new System.Threading.Timer(KillRuntimeCallback, null, 60000, 60000);

            WPFHelpers.Dialogs.CustomMessageBox.Show(
                ConfigSuite.Internationalization.StringTable.License_NotValid_Anymore,
                "QUAMELIN SmartView",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Warning);

            // Passes false and ERROR severity, whereas a shutdown from the tray passes true with
            // INFO.
            KillRuntime(ConfigSuite.Internationalization.StringTable.Runtime_License_Changed, false, ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR);
        }

        void StartSystemTagUpdates()
        {
            UpdateSystemTagsLoop();
        }

        void CloseSplash2()
        {
            // In WPF, DialogResult can be set only on a window opened with ShowDialog, and setting
            // it already closes that window.
            splashScreen.DialogResult = true;
            splashScreen.Close();
        }

        void StartPerformanceWorker()
        {
            // PerformanceInfo is set up before worker_DoWork starts on the background worker.
            WPFHelpers.PerformanceInfo.Initialize();

            var worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.worker_DoWork);
            worker.RunWorkerAsync();
        }

        void RefreshSystemTagUpdates()
        {
            UpdateSystemTagsLoop();
        }

        void OnOpenViewerClicked(object s, EventArgs ev)
        {
            OpenViewer();
        }

        void OnOpenViewerRequested(object s, EventArgs ev)
        {
            OpenViewer();
        }
        void OnTrayExitRequested(object s, EventArgs ev)
        {
            // The tray exit does anything only when CanShutdownApp returns true; otherwise the
            // request is dropped with no message.
            if (Kernel.Security.PermissionHandler.CanShutdownApp())
                KillRuntime(ConfigSuite.Internationalization.StringTable.Runtime_Closed_SystemTray, true, ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO);
        }

        void StartMonitorWorker()
        {
            WPFHelpers.PerformanceInfo.Initialize();

            var worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.worker_DoWork);
            worker.RunWorkerAsync();
        }

        void CheckEnginesStarted()
        {
            CheckAllEnginesStarted();
        }

        void ResumeSystemTagUpdates()
        {
            UpdateSystemTagsLoop();
        }

        void DisposeClock()
        {
            // On a second call Clock is already null, so Dispose is skipped, but the warning below
            // is still logged on every call.
            if (Clock != null)
            {
                Clock.Dispose();
                Clock = null;
            }
            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARN, Kernel.Messages.RuntimeSource.UI, ConfigSuite.Internationalization.StringTable.SystemResourceMsg);
        }

        private sealed class EngineFilter
        {
            public string engine;

            /// <summary>
            /// Matches when either EngineName or TrueEngineName equals engine, using an ordinal
            /// string comparison.
            /// </summary>
            internal bool IsEngineMatch(Kernel.Engine.IEngine oEngine)
            {
                if (oEngine.EngineName == engine)
                    return true;
                return oEngine.TrueEngineName == engine;
            }
        }

        private sealed class EngineFilterAlt
        {
            public string engine;

            internal bool IsAltEngineMatch(Kernel.Engine.IEngine oEngine)
            {
                if (oEngine.EngineName == engine)
                    return true;
                return oEngine.TrueEngineName == engine;
            }
        }

        private sealed class AppStopRequest
        {
            public App app;
            public string message;

            /// <summary>
            /// Carries app and message so the shutdown can run later, logged at NOTICE severity.
            /// </summary>
            internal void ShutdownApp2()
            {
                app.KillRuntime(message, false, ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.NOTICE);
            }
        }

        private sealed class ProgressUpdater
        {
            public App app;
            public double increment;
            public string description;

            internal void UpdateProgress()
            {
                System.Windows.Controls.ProgressBar bar = app.splashScreen.LoadProgress;
                // Adds the step to the current value: at 40 with an increment of 15 the bar shows
                // 55, and WPF keeps Value within the bar's Minimum and Maximum.
                bar.Value = bar.Value + increment;
                app.splashScreen.StatusText.Text = description;
                WPFHelpers.WPFHelper.DoEvents();
            }
        }
    }
}
