using System.Text;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using Kernel.Messages;

namespace WPFHelpers
{
    /// <summary>
    /// The window a program shows when it meets an error it cannot go on from: which program, the
    /// message and the exception (with its inner exceptions' stack), in a box the user can copy
    /// from, and a button that closes it.
    /// </summary>
    public partial class AppCrashWindow : Window
    {
        /// <summary>The program that crashed (shown in the title).</summary>
        public enum CrashAppName
        {
            Suite,
            SuiteGrowth,
            RUNTIME,
            DataWatcher,
            SharedCore,
            ConfigSuite
        }

        public AppCrashWindow(MessageData message, CrashAppName application)
        {
            Title = application + " - " + StringTable.Error;
            Width = 640;
            Height = 420;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = true;
            Topmost = true;

            var details = new TextBox
            {
                Text = Describe(message),
                IsReadOnly = true,
                TextWrapping = TextWrapping.Wrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Margin = new Thickness(10)
            };
            var close = new Button
            {
                Content = "OK",
                MinWidth = 90,
                Margin = new Thickness(10),
                HorizontalAlignment = HorizontalAlignment.Right,
                IsDefault = true,
                IsCancel = true
            };
            close.Click += (sender, e) => Close();

            var layout = new DockPanel();
            DockPanel.SetDock(close, Dock.Bottom);
            layout.Children.Add(close);
            layout.Children.Add(details);
            Content = layout;
        }

        private static string Describe(MessageData message)
        {
            if (message == null)
                return string.Empty;
            var text = new StringBuilder();
            text.AppendLine(message.m_sMessage);
            if (!string.IsNullOrEmpty(message.m_sExceptionMessage))
            {
                text.AppendLine();
                text.AppendLine(message.m_sExceptionMessage);
            }
            if (!string.IsNullOrEmpty(message.m_sExceptionStackTrace))
            {
                text.AppendLine();
                text.AppendLine(message.m_sExceptionStackTrace);
            }
            return text.ToString();
        }
    }
}
