/*
 * Fills the log window's settings controls from project settings, picks the culture used for
 * dates, and handles grid events. Incoming messages are disposed after handling and are added to
 * the log only if their severity passes the LogLevel filter. Ctrl+C copies selected rows, cell
 * editing is always blocked, and ClearLog empties the entries.
 */
namespace OutputTabs
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel;
    using System.Windows.Input;
    using ConfigSuite.ProjectSettings;
    using Kernel.Messages;
    using WPFHelpers.Controls;
    using System.Globalization;
    using System.Threading;

    public partial class LogWindow : DataGridFix, INotifyPropertyChanged
    {

        private void LoadSettings()
        {
            this.chkSaveDumpFiles.IsChecked = ProjectSettingsHandler.SaveDumpFiles;
            txtDaysToKeepDumpFiles.Text = ProjectSettingsHandler.DaysToKeepDumpFiles.ToString();
            this.chkSaveRuntimeLogFiles.IsChecked = ProjectSettingsHandler.SaveRuntimeLogFiles;
            txtNumberOfRuntimeLogFilesToKeep.Text = ProjectSettingsHandler.NumberOfRuntimeLogFilesToKeep.ToString();
            // When a project is loaded and its date format contains the AM/PM specifier "tt",
            // en-US is used so the designator is rendered. Otherwise, including when no project is
            // loaded, the thread's current culture is used.
            if (ProjectSettingsHandler.CurrentProjectSetting != null
                && ProjectSettingsHandler.DateTimeFormatWithSeparator.IndexOf("tt", 0, ProjectSettingsHandler.DateTimeFormatWithSeparator.Length) != -1)
                this.culture = CultureInfo.CreateSpecificCulture("en-US");
            else
                this.culture = Thread.CurrentThread.CurrentCulture;
        }
        public void CheckBoxLoad(object sender, RoutedEventArgs e)
        {
            this.chkSaveDumpFiles.IsChecked = ProjectSettingsHandler.SaveDumpFiles;
            this.chkSaveRuntimeLogFiles.IsChecked = ProjectSettingsHandler.SaveRuntimeLogFiles;
        }
        public void TextBoxLoad(object sender, RoutedEventArgs e)
        {
            // This handler serves both text boxes. Any sender other than the dump-days box
            // refreshes the runtime-log-count box.
            if (sender == txtDaysToKeepDumpFiles)
            {
                txtDaysToKeepDumpFiles.Text = ProjectSettingsHandler.DaysToKeepDumpFiles.ToString();
                return;
            }
            txtNumberOfRuntimeLogFilesToKeep.Text = ProjectSettingsHandler.NumberOfRuntimeLogFilesToKeep.ToString();
        }

        private void OnDataGridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C)
            {
                // Only plain Ctrl counts, so Ctrl+Shift+C is left unhandled.
                if (Keyboard.Modifiers != ModifierKeys.Control)
                    return;
                DataGrid item = (DataGrid)sender;
                CopySelectedRows(item,new EventArgs());
                e.Handled = true;
                return;
            }
        }
        private void OnMessageReceived(MessageData messageData)
        {
            using (messageData)
            {
                // The using block disposes the message on both paths. A message is dropped when
                // its severity's integer value exceeds LogLevel, so with LogLevel 2 a severity 3
                // message is skipped and a severity 2 message is kept.
                if((int)messageData.m_Severity > (int)LogLevel)
                    return;
                this.AddLog(messageData.m_sMessage,messageData.m_Severity,messageData.m_Reference,messageData.m_dtMessageDate);
            }
        }
        private void CancelCellEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Cancelling every edit keeps the grid read-only.
            e.Cancel = true;
        }
        public void ClearLog()
        {
            this.logEntries.Clear();
        }
        private void ClearLog(object sender, EventArgs args)
        {
            ClearLog();
        }

    }
}
