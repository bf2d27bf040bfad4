using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Kernel.Messages;

namespace WPFHelpers
{
    /// <summary>
    /// The crash window with a button that starts the program again: the executable named (beside
    /// the running one) is started and the running program shut down. With no executable ("") the
    /// window has only its close button.
    /// </summary>
    public partial class AppCrashWindow
    {
        private readonly string restartExecutable;

        public AppCrashWindow(MessageData message, CrashAppName application, string executableName)
            : this(message, application)
        {
            restartExecutable = executableName;
            if (string.IsNullOrEmpty(executableName))
                return;

            // The close button stands at the bottom of the layout; the restart button goes beside it.
            var layout = Content as DockPanel;
            var close = layout?.Children.Count > 0 ? layout.Children[0] as Button : null;
            if (close == null)
                return;

            var restart = new Button
            {
                Content = "Restart",
                MinWidth = 90,
                Margin = new Thickness(10)
            };
            restart.Click += (sender, e) => RestartApplication();

            layout.Children.Remove(close);
            var buttons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            buttons.Children.Add(restart);
            buttons.Children.Add(close);
            DockPanel.SetDock(buttons, Dock.Bottom);
            layout.Children.Insert(0, buttons);
        }

        private void RestartApplication()
        {
            string executable = Path.IsPathRooted(restartExecutable)
                ? restartExecutable
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, restartExecutable);
            Process.Start(new ProcessStartInfo(executable) { UseShellExecute = true });
            Close();
            Application.Current?.Shutdown();
        }
    }
}
