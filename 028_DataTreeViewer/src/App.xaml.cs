/*
 * Sets the thread culture when the app is built, and on startup checks run permission. It can take
 * a remote target and port from the arguments, loads project paths and settings through the
 * runtime service clients, and opens the main window. The window is told whether to show all
 * inputs (false when a target was given) and whether paths were loaded. Closing the window ends
 * the process. Unhandled exceptions are logged once a project file is known, and crashes reported
 * through the logger open a crash dialog.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using Kernel;
using Kernel.Clients;
using Kernel.Helpers;
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace DataTreeViewer
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // InitPaths reads this culture back later to apply the project's date and time
            // formats.
            ConfigSuite.Internationalization.StringTable.Culture = ConfigSuite.Internationalization.InternationalizationHelper.GetCulture();
            Thread.CurrentThread.CurrentCulture = ConfigSuite.Internationalization.StringTable.Culture;
            Thread.CurrentThread.CurrentUICulture = ConfigSuite.Internationalization.StringTable.Culture;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Without permission, startup returns before any window is created.
            if (!Kernel.Helpers.ProcessHelper.HasPermissionToRun(e.Args))
                return;
            
            bool showAllInputs = true;

            // Two or more arguments select a remote target: argument 0 is the address and argument
            // 1 the port. A port such as "abc" falls back to the configured gRPC port, so the
            // assignment below keeps that value.
            if (e.Args.Length > 1)
            {
                string target = e.Args[0];

                int port = 0;
                if (!Int32.TryParse(e.Args[1], out port))
                    port = ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort;

                ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort = port;
                ConfigSuite.RuntimeConfiguration.Program.RemoteIP = target;

                showAllInputs = false;
            }

            // False when there is no runtime connection or no project file; the window opens
            // either way.
            bool pathsInitialized = InitPaths();
           
            MainWindow window = new MainWindow(showAllInputs, pathsInitialized);
            // The MainWindow property refers to the window built above, since WPF assigns the
            // first window created to it.
            MainWindow.Closed += OnClosed;
            WPFHelpers.ConfigurationHelper.SetWindowImage(window, "DataWatcher");
            MainWindow.Show();

            AppDomain.CurrentDomain.UnhandledException += HandleException;
            Logger.RegisterOnAppCrash(OnAppCrash);
        }

        private bool InitPaths()
        {
            CultureInfo culture = ConfigSuite.Internationalization.StringTable.Culture;

            if (!HelpersServiceClients.HasRuntimeConnection())
                return false;

            Kernel.Helpers.RedundancyHelper.SetRemoteIPBasedOnRedundancy();

            Paths.ProjectPath = HelpersServiceClients.GetAppPath();
            Paths.ProjectFile = HelpersServiceClients.GetProjectFile();
            if (string.IsNullOrEmpty(Paths.ProjectFile))
                return false;

            // A false result only shows the hash-mismatch message; InitPaths still goes on and
            // returns true.
            if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.initProjectSettings(Paths.Project))
            {
                CustomMessageBox.Show(ConfigSuite.Internationalization.StringTable.Error_HashDoesntMatch_DlgMsg, ConfigSuite.Internationalization.StringTable.Error_HashDoesntMatch_DlgTitle, MessageBoxButton.OK);
            }

            // Empty project values leave the culture's own patterns unchanged.
            if (culture != null && ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting != null)
            {
                if (!string.IsNullOrEmpty(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat))
                    culture.DateTimeFormat.ShortDatePattern = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat;

                if (!string.IsNullOrEmpty(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateSeparator))
                    culture.DateTimeFormat.DateSeparator = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateSeparator;

                if (!string.IsNullOrEmpty(ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat))
                    culture.DateTimeFormat.LongTimePattern = ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat;
            }

            return true;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            Process.GetCurrentProcess().Kill();
            Application.Current.Shutdown();
        }

        private void OnAppCrash(Kernel.Messages.MessageData messageData)
        {
            new AppCrashWindow(messageData, WPFHelpers.AppCrashWindow.CrashAppName.DataWatcher).ShowDialog();
        }

        private void HandleException(object sender, UnhandledExceptionEventArgs e)
        {
            // Until a project file is known, exceptions are not logged.
            if (string.IsNullOrEmpty(Paths.ProjectFile))
                return;

            // Thrown objects that are not Exception instances are ignored.
            if (!(e.ExceptionObject is Exception))
                return;

            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.DataWatcher, e.ExceptionObject as Exception);

        }
    }
}
