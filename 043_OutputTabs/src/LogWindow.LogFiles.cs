/*
 * Manages the log window's log-retention settings and its log export. The days-to-keep and
 * file-count boxes are parsed as integers. A positive value is written to ProjectSettingsHandler
 * and the optional updateRuntimeLogger callback is invoked; zero, negative or non-numeric text is
 * replaced by the stored setting. Enter or losing focus commits an edit and Escape reverts it. The
 * export writes each entry of logEntries as a formatted line to a file chosen through a save
 * dialog, and CloseMenu shuts the context menu that holds the clicked element.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using System.IO;
using WPFHelpers.Utils;
using WPFHelpers.MockHelper;
using Kernel.Helpers;
using Microsoft.Win32;

namespace OutputTabs
{
    /// <summary>
    /// Interaction logic for LogWindow.xaml
    /// </summary>
    public partial class LogWindow : WPFHelpers.Controls.DataGridFix, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// LoadDaysToKeepSetting
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadDaysToKeepSetting(object sender, RoutedEventArgs e)
        {
            // Important to call txtDaysToKeepDumpFiles.Text based on ProjectSettingsHandler.DaysToKeepDumpFiles
            // If you look at the logic, when the incorrect value has been set then the ProjectSettingsHandler.DaysToKeepDumpFiles will have a valid value and then updates txtDaysToKeepDumpFiles
            if (int.TryParse(txtDaysToKeepDumpFiles.Text, out int value))
            {
                // Zero and negatives are rejected: "0" or "-3" take the else branch, and the box
                // shows the stored value again.
                if (value > 0)
                {
                    ProjectSettingsHandler.DaysToKeepDumpFiles = value;

                    // The callback is optional; when it is null the setting is stored but nothing
                    // is refreshed.
                    if (updateRuntimeLogger != null)
                        updateRuntimeLogger.Invoke();
                }
                else
                    txtDaysToKeepDumpFiles.Text = ProjectSettingsHandler.DaysToKeepDumpFiles.ToString();
            }
            else
                txtDaysToKeepDumpFiles.Text = ProjectSettingsHandler.DaysToKeepDumpFiles.ToString();
        }

        /// <summary>
        /// DaysToKeepPreviewKeyDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DaysToKeepPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape discards the edit by restoring the stored setting, without saving anything.
            if (e.Key == Key.Escape)
            {
                txtDaysToKeepDumpFiles.Text = ProjectSettingsHandler.DaysToKeepDumpFiles.ToString();
                return;
            }

            // Only Enter commits, so every other key passes through and typing works normally.
            if (e.Key != Key.Enter)
                return;

            // Same validation as LoadDaysToKeepSetting: "abc" fails TryParse and the stored value
            // is restored.
            if (int.TryParse(txtDaysToKeepDumpFiles.Text, out int value))
            {
                if (value > 0)
                {
                    ProjectSettingsHandler.DaysToKeepDumpFiles = value;

                    if (updateRuntimeLogger != null)
                        updateRuntimeLogger.Invoke();
                }
                else
                    txtDaysToKeepDumpFiles.Text = ProjectSettingsHandler.DaysToKeepDumpFiles.ToString();
            }
            else
                txtDaysToKeepDumpFiles.Text = ProjectSettingsHandler.DaysToKeepDumpFiles.ToString();
        }

        /// <summary>
        /// txtNumberOfRuntimeLogFilesToKeep
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void txtNumberOfRuntimeLogFilesToKeep_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus commits the typed value by the same path as pressing Enter.
            UpdateNumberOfRuntimeLogFilesToKeep();
        }

        /// <summary>
        /// txtNumberOfRuntimeLogFilesToKeep_PreviewKeyDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void txtNumberOfRuntimeLogFilesToKeep_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits and Escape reverts to the stored count; all other keys are ignored.
            if (e.Key == Key.Enter)
                UpdateNumberOfRuntimeLogFilesToKeep();
            else if (e.Key == Key.Escape)
                txtNumberOfRuntimeLogFilesToKeep.Text = ProjectSettingsHandler.NumberOfRuntimeLogFilesToKeep.ToString();
        }

        /// <summary>
        /// SaveRuntimeLogFilesClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SaveRuntimeLogFilesClick(object sender, RoutedEventArgs e)
        {
            // Only a CheckBox sender updates the setting; any other sender returns before the
            // callback is invoked.
            if (sender is CheckBox)
                ProjectSettingsHandler.SaveRuntimeLogFiles = (bool)((CheckBox)sender).IsChecked;
            else
                return;

            if (updateRuntimeLogger != null)
                updateRuntimeLogger.Invoke();
        }

        /// <summary>
        /// UpdateNumberOfRuntimeLogFilesToKeep
        /// </summary>
        public void UpdateNumberOfRuntimeLogFilesToKeep()
        {
            // Shared by the LostFocus and Enter handlers: "5" stores 5 and refreshes the logger,
            // while "0" or "" puts the stored count back.
            if (int.TryParse(txtNumberOfRuntimeLogFilesToKeep.Text, out int value))
            {
                if (value > 0)
                {
                    ProjectSettingsHandler.NumberOfRuntimeLogFilesToKeep = value;
                    if (updateRuntimeLogger != null)
                        updateRuntimeLogger.Invoke();
                }
                else
                    txtNumberOfRuntimeLogFilesToKeep.Text = ProjectSettingsHandler.NumberOfRuntimeLogFilesToKeep.ToString();
            }
            else
                txtNumberOfRuntimeLogFilesToKeep.Text = ProjectSettingsHandler.NumberOfRuntimeLogFilesToKeep.ToString();
        }

        /// <summary>
        /// ExportLogToFile
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportLogToFile(object sender, EventArgs e)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog saveFileDlg = new Microsoft.Win32.SaveFileDialog();
                saveFileDlg.InitialDirectory = Paths.ProjectPath;
                saveFileDlg.Filter = StringTable.FilterText;
                saveFileDlg.FileName = "Log";
                // The dialog is assigned to Mock.notification before SaveFileShowDialog is called,
                // and the file is later opened from this same instance.
                WPFHelpers.MockHelper.Mock.notification.saveFileDlg = saveFileDlg;
                bool? result = WPFHelpers.MockHelper.Mock.notification.SaveFileShowDialog();
                // A false result ends the export before any file is opened.
                if (!result.Value)
                    return;

                // OpenFile opens the file selected in the dialog, so the log goes exactly where
                // the dialog points.
                System.IO.StreamWriter logwriter = new System.IO.StreamWriter(saveFileDlg.OpenFile());

                foreach (LogDataSet log in logEntries)
                {
                    // StringTable.LogSave is the format string, with description, severity, source
                    // and timestamp as arguments 0 to 3.
                    string s = System.String.Format(StringTable.LogSave, log.Description, log.Severity, log.Source, log.TimeStamp);
                    logwriter.WriteLine(s);
                }
                logwriter.Close();
                // The success message appears only after every entry is written and the writer is
                // closed.
                WPFHelpers.MockHelper.Mock.notification.Show(WPFHelpers.MockHelper.Mock.MainWindow, StringTable.FileSaveSuccessfully);
            }
            catch (Exception ex)
            {
                // An exception from the dialog, opening or writing ends up here, and its message
                // is appended to the FileSaveError text.
                WPFHelpers.MockHelper.Mock.notification.Show(WPFHelpers.MockHelper.Mock.MainWindow, StringTable.FileSaveError + ex.Message);
            }

        }

        /// <summary>
        /// Walks up the logical Parent chain from the clicked element until it reaches a
        /// ContextMenu, then closes that menu.
        /// </summary>
        protected void CloseMenu(object sender, MouseButtonEventArgs e)
        {

            FrameworkElement fe = sender as FrameworkElement;
            while(fe != null)
            {
                if(fe is ContextMenu)
                {
                    ((ContextMenu)fe).IsOpen = false;
                    return;
                }
                // If the chain ends with no ContextMenu found, the loop stops at null and nothing
                // is closed.
                fe = fe.Parent as FrameworkElement;
            }
        }
    }
}
