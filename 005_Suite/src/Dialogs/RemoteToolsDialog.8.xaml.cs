/*
 * Event handlers and helpers for the license and logging parts of the remote tools window. They
 * write a hardware request number to a file, pick and activate a license file, switch hard-key
 * mode, and write a deactivation code to a file. They also start and stop a one-second polling
 * timer. Most license handlers return silently when remoteToolsClient is null, and after changing
 * the client's state they call RefreshLicenseTab so the tab shows the new state.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;

using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;
using Microsoft.Win32;
using Window = System.Windows.Window;
using MessageBox = System.Windows.MessageBox;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for RemoteToolsDialog.xaml
    /// </summary>
    public partial class RemoteToolsDialog : Window, IDisposable
    {
        #region Private Events

        /// <summary>
        /// Writes the hardware request number to the output file.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event data</param>
        private void GenerateRequestFile(object sender, RoutedEventArgs e)
        {
            // The version check runs before the path and client checks, so its prompt can appear
            // even when nothing would be written.
            if (!CheckRemoteToolsVersion(StringTable.RemoteTools_CheckVersion_GenerateHardwareFile))
                return;
            if (String.IsNullOrEmpty(this.tbOutputPath.Text))
                return;
            if (remoteToolsClient == null)
                return;

            string requestNumber = remoteToolsClient.GetRequestNumber();
            // The client reports a missing dongle as this literal string rather than an exception;
            // that case shows an error and writes no file.
            if (requestNumber == "DongleNotFound")
            {
                CustomMessageBox.Show(StringTable.LicenseCode_Error_NoHardkey, StringTable.Error);
                return;
            }

            // An existing file is deleted rather than appended to, and writing happens only if no
            // file exists at the path afterwards.
            if (File.Exists(this.tbOutputPath.Text))
                File.Delete(this.tbOutputPath.Text);
            if (!File.Exists(this.tbOutputPath.Text))
            {
                using (StreamWriter writer = File.CreateText(this.tbOutputPath.Text))
                {
                    // The file holds just the request number followed by a line break.
                    writer.WriteLine(requestNumber);
                }
            }
            CustomMessageBox.Show(StringTable.License_JalleTixCode_Success, StringTable.Success);
        }

        /// <summary>
        /// Lets the user pick the license file.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event data</param>
        private void BrowseLicenseFileClick(object sender, RoutedEventArgs e)
        {
            if (remoteToolsClient == null)
                return;

            OpenFileDialog dialog = new OpenFileDialog();
            // A status of 5 selects the reactivation filter; the same value also changes behaviour
            // in ActivateLicenseClick and DeactivateLicenseClick.
            if (remoteToolsClient.GetLicenseStatus() == 5)
                dialog.Filter = StringTable.License_FilterReactivation;
            else
                dialog.Filter = StringTable.License_FilterLicense;

            // ShowDialog returns a nullable bool, so a cancelled dialog leaves tbLicense
            // unchanged.
            if (dialog.ShowDialog() == true)
                this.tbLicense.Text = dialog.FileName;
        }

        private void DisableHardKeyClick(object sender, RoutedEventArgs e)
        {
            // Acts only while hard-key mode is on, so repeated clicks after the first do nothing.
            if (remoteToolsClient != null && remoteToolsClient.GetIsHardKey())
            {
                remoteToolsClient.SetIsHardKey(false);
                RefreshLicenseTab();
            }
        }

        private void ToggleHardKeyClick(object sender, RoutedEventArgs e)
        {
           
            if (remoteToolsClient != null)
            {
                if (!remoteToolsClient.GetIsHardKey())
                {
                    remoteToolsClient.SetIsHardKey(true);
                    // Pen drive info is queried after enabling hard-key mode and before the
                    // refresh; its return value is not used.
                    remoteToolsClient.GetPenDriveInfo();
                    RefreshLicenseTab();
                }

            }

        }

        private void ActivateLicenseClick(object sender, RoutedEventArgs e)
        {
            if (remoteToolsClient == null)
                return;
            string file = this.tbLicense.Text;
            // An empty path or a file that doesn't exist ends the handler without any message.
            if (String.IsNullOrEmpty(file))
                return;
            if (!File.Exists(file))
                return;

            // Unless the status is 5, an existing license needs the user's confirmation, and
            // answering No abandons activation.
            if (remoteToolsClient.GetLicenseStatus() != 5 && remoteToolsClient.HasLicense())
            {
                MessageBoxResult result = CustomMessageBox.Show(StringTable.License_AlreadyFound, StringTable.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.No)
                    return;
            }
            byte[] arrayInBytes = File.ReadAllBytes(file);
            // Only a result of 1 gets a warning; any other result is shown to the user only
            // through the refreshed tab.
            if (remoteToolsClient.ValidateLicense(arrayInBytes) == 1)
            {
                CustomMessageBox.Show(this, StringTable.License_Validate_Error_DongleNotFound, StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            RefreshLicenseTab();
        }

        private void ToggleAdvancedClick(object sender, RoutedEventArgs e)
        {
            // Flips between Visible and Collapsed; a group box that starts Hidden becomes Visible.
            this.gbAdvanced.Visibility = this.gbAdvanced.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        private void btnFileDirectoryBlock_Click(object sender, RoutedEventArgs e)
        {
            string path;
            if (Ookii.Dialogs.Wpf.VistaFolderBrowserDialog.IsVistaFolderDialogSupported == false)
                return;

            // An empty box gets a default file on the desktop, so GetDirectoryName below yields
            // the desktop folder to preselect; that default stays even if the dialog is cancelled.
            if (this.tbOutputBlockPath.Text == "")
                this.tbOutputBlockPath.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "QuamelinSmartViewDeactivateLicenseCode.code");

            Ookii.Dialogs.Wpf.VistaFolderBrowserDialog vistaFolderBrowserDialog = new Ookii.Dialogs.Wpf.VistaFolderBrowserDialog();

            path = Path.GetDirectoryName(this.tbOutputBlockPath.Text);
            vistaFolderBrowserDialog.SelectedPath = path;

            if (vistaFolderBrowserDialog.ShowDialog() != true)
                return;

            // The user chooses only the folder; the file name is always the same fixed name.
            this.tbOutputBlockPath.Text = Path.Combine(vistaFolderBrowserDialog.SelectedPath, "QuamelinSmartViewDeactivateLicenseCode.code");
        }

        private void DeactivateLicenseClick(object sender, RoutedEventArgs e)
        {
            if (remoteToolsClient == null)
                return;
            string file = this.tbOutputBlockPath.Text;
            if (String.IsNullOrEmpty(file))
                return;

            // Starts as Yes so that status 5 skips the confirmation and proceeds directly.
            MessageBoxResult result = MessageBoxResult.Yes;
            if (remoteToolsClient.GetLicenseStatus() != 5)
                result = CustomMessageBox.Show(Window.GetWindow(this), StringTable.License_Deactivate_Confirm, StringTable.License_Deactivate, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result != MessageBoxResult.Yes)
                return;

            // The license is blocked before the file is written, so the early return below can
            // leave it blocked with no code file and no refresh.
            string code = remoteToolsClient.BlockLicense(true);
            if (File.Exists(file))
                File.Delete(file);
            if (File.Exists(file))
                return;

            using (StreamWriter writer = File.CreateText(file))
            {
                writer.WriteLine(code);
            }

            // The button label changes so that further clicks read as regenerating the file.
            this.btnBlock.Content = StringTable.LicenseRegister_Advanced_Regenerate_File;
            RefreshLicenseTab();

            string message = String.Format(StringTable.License_Deactivate_Code, Kernel.Helpers.Paths.AppendInstallPath(file));
            CustomMessageBox.Show(Window.GetWindow(this), message, StringTable.License_Deactivate, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Both timer handlers update the logger checkbox before touching the timer.
        /// </summary>
        private void StartPollTimer(object sender, RoutedEventArgs e)
        {
            UpdateLoggerCheckbox();
            if (this.pollTimer != null)
            {
                // Disposing the old timer first keeps repeated starts from leaving two timers
                // calling ProcessMessages.
                this.pollTimer.Dispose();
            }
            // ProcessMessages first runs after 1000 ms and then every 1000 ms, on a thread-pool
            // thread rather than the UI thread.
            this.pollTimer = new Timer(ProcessMessages, null, 1000, 1000);
        }

        private void StopPollTimer(object sender, RoutedEventArgs e)
        {
            UpdateLoggerCheckbox();
            if (this.pollTimer == null)
                return;
            this.pollTimer.Dispose();
            // Clearing the field makes a second stop return early and lets the next start create a
            // new timer.
            this.pollTimer = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The logs tab and its grid are both enabled or disabled together, following
        /// controlsEnabled.
        /// </summary>
        private void SetLogsEnabled()
        {
            this.tiLogs.IsEnabled = this.controlsEnabled;
            this.gridLogs.IsEnabled = this.controlsEnabled;
        }

        private void UpdateInstallControlsVisibility()
        {
            // The install controls are hidden only when currentProjectPath equals "Unix", ignoring
            // case; Hidden keeps their layout space. Any other value, including null or empty,
            // shows them.
            if (!String.IsNullOrEmpty(currentProjectPath) && currentProjectPath.Equals("Unix", StringComparison.OrdinalIgnoreCase))
            {
                this.btnInstall.Visibility = Visibility.Hidden;
                this.ckbIncludePrerequisites.Visibility = Visibility.Hidden;
                this.gbInstallLogs.Visibility = Visibility.Hidden;
                return;
            }
            this.btnInstall.Visibility = Visibility.Visible;
            this.ckbIncludePrerequisites.Visibility = Visibility.Visible;
            this.gbInstallLogs.Visibility = Visibility.Visible;
        }

        #endregion
    }
}
