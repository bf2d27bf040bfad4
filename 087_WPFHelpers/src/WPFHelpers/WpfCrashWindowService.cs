using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Kernel.Messages;

namespace WPFHelpers
{
    /// <summary>
    /// How a program shows a crash: the crash is appended to the program's emergency crash file and
    /// shown in an AppCrashWindow over the program's main window, with a button that restarts the
    /// program unless the caller hides it.
    /// </summary>
    public static class WpfCrashWindowService
    {
        /// <summary>
        /// Writes the message to crashLogPath (when one is given) and shows it in the crash window,
        /// on the thread of the application's dispatcher, owned by owner when that window is shown.
        /// The restart button starts executableName again.
        /// </summary>
        public static void ShowCrash(MessageData message, AppCrashWindow.CrashAppName application, string executableName, string crashLogPath, Window owner, bool hideButtonRestartApplication)
        {
            WriteCrashLog(crashLogPath, application, executableName, message);

            Dispatcher dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(() => ShowCrash(message, application, executableName, null, owner, hideButtonRestartApplication));
                return;
            }

            var window = new AppCrashWindow(message, application, hideButtonRestartApplication ? string.Empty : executableName);
            if (owner != null && owner != window && owner.IsLoaded && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            window.ShowDialog();
        }

        /// <summary>
        /// The handler of Application.DispatcherUnhandledException: the exception is marked handled
        /// (the program goes on) and shown through ShowCrash; messagePrefix, when given, stands
        /// before the exception's message ("prefix -- message").
        /// </summary>
        public static void HandleDispatcherUnhandledException(DispatcherUnhandledExceptionEventArgs e, AppCrashWindow.CrashAppName application, string executableName, string crashLogPath, string messagePrefix, Window owner, bool hideButtonRestartApplication)
        {
            if (e == null || e.Exception == null)
                return;
            e.Handled = true;

            MessageData message = string.IsNullOrEmpty(messagePrefix)
                ? new MessageData(e.Exception, executableName)
                : new MessageData(messagePrefix, e.Exception, executableName);
            ShowCrash(message, application, executableName, crashLogPath, owner, hideButtonRestartApplication);
        }

        private static void WriteCrashLog(string crashLogPath, AppCrashWindow.CrashAppName application, string executableName, MessageData message)
        {
            if (string.IsNullOrEmpty(crashLogPath) || message == null)
                return;
            try
            {
                var lines = new[]
                {
                    "------------------------------- " + DateTime.Now.ToString("yyyy/MM/dd - HH:mm:ss") + " -------------------------------",
                    "Origin: " + application,
                    "Process: " + executableName,
                    message.m_sMessage,
                    message.m_sExceptionStackTrace,
                    "-------------------------------------------------------------------------------------",
                    string.Empty
                };
                File.AppendAllLines(crashLogPath, lines);
            }
            catch (Exception)
            {
                // The window is still shown when the file cannot be written.
            }
        }
    }
}
