using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using ConfigSuite.Configuration;
using Kernel.Helpers;
using Launch.Options;

namespace Suite
{
    /// <summary>
    /// The studio's start (App.EntryPoint.cs hooks Startup to AppStartup) and the App fields its pieces read, written from
    /// their callers: one studio a machine (the mutex OnApplicationExit releases), the resource monitor (DetectDrives),
    /// the main window created, placed and shown, and the dialog-style smoke window when asked for on the command line.
    /// </summary>
    public partial class App
    {
        /// <summary>The crash file the crash window and WriteCrashLog append to.</summary>
        private static string AppVersionText;
        /// <summary>Milliseconds between two rounds of the resource monitor.</summary>
        internal static int IntervalCPUUsage;
        private static DriveInfo projectDriver;
        private static DriveInfo installDriver;
        private bool contentLoaded;
        private LaunchOptions dialogStyleSource;
        private Mutex singleInstanceMutex;
        private Timer memoryAlertTimer;
        private Timer driveAlertTimer;
        private Timer cpuUsageTimer;
        /// <summary>The memory alert fires three minutes after the memory passed 95 percent.</summary>
        private int memoryAlertDelay = 180000;
        /// <summary>Runs while a headless run (the AI builder's, not built) is busy; stopped otherwise.</summary>
        private System.Timers.Timer progressTimer = new System.Timers.Timer();
        private static App instance;

        private enum AppBarEdge
        {
            Left,
            Top,
            Right,
            Bottom
        }

        [DllImport("shell32.dll")]
        private static extern uint SHAppBarMessage(uint dwMessage, ref AppBarData pData);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, int uFlags);

        private void AppStartup(object sender, StartupEventArgs e)
        {
            instance = this;
            // The language chosen in the studio (Config "Language") applies from its start on, as the runtime applies it.
            System.Globalization.CultureInfo culture = ConfigSuite.Internationalization.InternationalizationHelper.getCulture();
            ConfigSuite.Internationalization.StringTable.Culture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            // The scripts' and editors' assemblies are loaded from the install and project folders.
            AppDomain.CurrentDomain.AssemblyResolve += WPFHelpers.Utils.Events.currentDomain_AssemblyResolve;
            dialogStyleSource = LaunchOptions.Parse(e.Args);

            bool createdNew;
            singleInstanceMutex = new Mutex(true, "QUAMELIN SmartView Suite", out createdNew);
            if (!createdNew)
            {
                // Another studio runs: this one ends at once, without the Exit handler, whose wait for the mutex
                // would block until the running studio ends.
                Environment.Exit(0);
            }

            ConfigHelper.threadState = true;
            BackgroundWorker driveWorker = new BackgroundWorker();
            driveWorker.DoWork += DetectDrives;
            driveWorker.RunWorkerAsync();

            // Main registers itself as the application's main window.
            Main main = new Main();
            main.Closing += OnMainWindowClosing;
            main.Loaded += MaximizeMainWindow;
            main.StateChanged += OnStateRefreshed;
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += OnSessionEnded;
            EnsureWindowOnScreen();
            main.Show();

            if (dialogStyleSource.Enabled)
                ShowSmokeWindow();
        }
    }
}
