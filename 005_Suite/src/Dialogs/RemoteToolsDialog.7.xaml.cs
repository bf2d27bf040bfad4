/*
 * Handles part of the remote tools dialog: choosing a local download folder, picking remote files
 * and requesting them, showing the license state, and choosing where a license code file goes. The
 * Get Files handlers read and write tbGetFilesPath: the browse handler saves a changed folder to
 * settings and sets isClosePending, and OnSendFiles downloads into that folder through
 * remoteToolsClient after ParseQuotedFileNames turns the remote dialog's selection into a list of
 * names. The license methods read the shared controlsEnabled and lastCheckTime fields and set the
 * license tab's controls from a LicenseApi status.
 */
using Kernel;
using Kernel.License;
using Ookii.Dialogs.Wpf;
using Suite.Classes.TraceExportModel;
using Suite.Contracts;
using Suite.Contracts.RemoteTools;
using Suite.RemoteTools;
using Suite.Statics;
using Suite.TunnelingAppManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using WPFHelpers.Ookii;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for RemoteToolsDialog.xaml
    /// </summary>
    public partial class RemoteToolsDialog : Window, IDisposable
    {
        #region GetFiles

        private void btnGetFilesBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Without folder dialog support the click does nothing, with no message.
            if (!VistaFolderBrowserDialog.IsVistaFolderDialogSupported)
                return;

            VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog();

            string selectedPath;

            // An empty box starts the dialog in a fixed subfolder of the user's Documents folder.
            if (string.IsNullOrEmpty(tbGetFilesPath.Text))
            {
                selectedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "QUAMELIN SmartView";
            }
            else
            {
                selectedPath = tbGetFilesPath.Text;
            }

            // A trailing separator makes the dialog open inside the folder rather than on it in
            // its parent.
            if (!selectedPath.EndsWith(Path.DirectorySeparatorChar))
            {
                selectedPath = selectedPath + Path.DirectorySeparatorChar;
            }

            dialog.SelectedPath = selectedPath;

            bool? result = dialog.ShowDialog();

            if (result == null || result == false)
                return;

            // Settings are written and isClosePending is set only when the chosen folder differs
            // from the current text, so picking the same folder changes nothing.
            if (tbGetFilesPath.Text != dialog.SelectedPath)
            {
                tbGetFilesPath.Text = dialog.SelectedPath;

                settings.DownloadGetFilesPath = tbGetFilesPath.Text;
                isClosePending = true;
            }
        }

        /// <summary>
        /// Splits a selection into file names. Text that does not start with a double quote is one
        /// name, so "a.txt" gives [a.txt] and x "y" gives [x "y"]. Quoted input is matched piece by
        /// piece: "a.txt" "b.txt" "a.txt" gives a.txt and b.txt, as the HashSet drops duplicates.
        /// Null or empty input gives an empty list.
        /// </summary>
        private static List<string> ParseQuotedFileNames(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return new List<string>();
            }

            // Return as is if there are no double quotes
            if (!input.Contains('"') || !input.StartsWith('"'))
            {
                return new List<string> { input };
            }

            // Pattern to match double quotes and the content they contain
            Regex regex = new Regex(@"""""|""(.*?[^\\])""");
            MatchCollection matches = regex.Matches(input);
            HashSet<string> results = new HashSet<string>();

            foreach (Match match in matches.Cast<Match>())
            {
                // Trim the quotes from the match value
                string value = match.Value.Trim('"');
                // An empty pair of quotes trims to an empty string and is skipped here.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    results.Add(value);
                }
            }

            return results.ToList();
        }

        private void OnSendFiles(object sender, RoutedEventArgs e)
        {
            // The remote side's version is checked before any dialog opens; on failure the handler
            // stops.
            if (!CheckRemoteToolsVersion(ConfigSuite.Internationalization.StringTable.RemoteTools_CheckVersion_GetFiles))
                return;

            var path = tbGetFilesPath.Text;

            // A local target folder must already be set; with an empty box the handler returns
            // without any message.
            if (string.IsNullOrEmpty(path))
                return;

            RemoteOpenFileDialog dialog = new RemoteOpenFileDialog(remoteToolsClient, "", true, false, null, false);

            var resultDialog = dialog.ShowDialog();

            if (resultDialog == null || resultDialog.Value == false)
                return;

            var files = ParseQuotedFileNames(dialog.SelectedPath);

            // A confirmed dialog with no usable names ends here without contacting the remote
            // side.
            if (files.Count == 0)
                return;

            // The boolean result of the transfer selects the message text, title and icon
            // together.
            var result = remoteToolsClient.GetRemoteFiles(path, files);
            var msg = result ? ConfigSuite.Internationalization.StringTable.RemoteTools_SendFiles_Success : ConfigSuite.Internationalization.StringTable.RemoteTools_SendFiles_Error;
            var title = result ? ConfigSuite.Internationalization.StringTable.Success : ConfigSuite.Internationalization.StringTable.Error;
            var icon = result ? MessageBoxImage.Information : MessageBoxImage.Error;

            WPFHelpers.Dialogs.CustomMessageBox.Show(msg, title, MessageBoxButton.OK, icon);
        }
        #endregion


        #region License
        /// <summary>
        /// The tab item and its grid both follow the shared controlsEnabled flag, so neither can
        /// stay usable while the other is disabled.
        /// </summary>
        private void UpdateLicenseControlsEnabled()
        {
            tiLicense.IsEnabled = controlsEnabled;
            gridLicense.IsEnabled = controlsEnabled;
        }

        /// <summary>
        /// Public so the markup can bind it; it reloads the whole license tab rather than only the
        /// status.
        /// </summary>
        public void Refresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshLicenseTab();
        }

        private void RefreshLicenseTab()
        {
            LoadTabContent(tiLicense);
        }

        /// <summary>
        /// Maps a license status to the status dot colour, status text, field panel visibility and
        /// expiry text. The field panel is visible for deactivated, activated, trial and dongle
        /// states, and collapsed for expired, invalid hardkey, no hardkey and any unlisted status.
        /// </summary>
        private void UpdateLicenseStatus(Kernel.License.LicenseApi.Status status, bool isHardkeyInstalled)
        {
            switch (status)
            {
                case LicenseApi.Status.Deactivated:
                    {
                        //Deactivated
                        elStatusLicense.Fill = Brushes.Red;
                        tbStatusLicense.Text = ConfigSuite.Internationalization.StringTable.LicenseStatus_Deactivated;
                        spLicenseFields.Visibility = Visibility.Visible;
                        tbTrialExpiration.Text = string.Empty;
                        break;
                    }
                case LicenseApi.Status.Activated:
                    {
                        //Activated
                        elStatusLicense.Fill = Brushes.Green;
                        tbStatusLicense.Text = ConfigSuite.Internationalization.StringTable.LicenseStatus_Activate;
                        spLicenseFields.Visibility = Visibility.Visible;
                        tbTrialExpiration.Text = string.Empty;
                        break;
                    }
                // A timer error is shown the same way as a running trial.
                case LicenseApi.Status.EvaluationVersion:
                case LicenseApi.Status.TimerError:
                    {
                        //Trial version
                        if (lastCheckTime.HasValue)
                        {
                            var date = lastCheckTime.Value;

                            DateTime currentTime = DateTime.Now;

                            // Orange when lastCheckTime is less than five days ahead of now or
                            // already past; for example, with a date ten days ahead, now plus five
                            // days is earlier, so the dot is yellow.
                            if (currentTime.AddDays(5) > date)
                            {
                                elStatusLicense.Fill = Brushes.Orange;
                            }
                            else
                            {
                                elStatusLicense.Fill = Brushes.Yellow;
                            }
                        }
                        else
                        {
                            elStatusLicense.Fill = Brushes.Red;
                        }

                        tbStatusLicense.Text = ConfigSuite.Internationalization.StringTable.LicenseStatus_Trial;
                        spLicenseFields.Visibility = Visibility.Visible;
                        tbTrialExpiration.Text = lastCheckTime.HasValue ? ConfigSuite.Internationalization.StringTable.LicenseRegister_Expires + lastCheckTime.ToString() : "";
                        break;
                    }
                case LicenseApi.Status.HardkeySuccess:
                    {
                        //Dongle
                        elStatusLicense.Fill = Brushes.Green;
                        tbStatusLicense.Text = ConfigSuite.Internationalization.StringTable.LicenseStatus_Dongle;
                        spLicenseFields.Visibility = Visibility.Visible;
                        tbTrialExpiration.Text = string.Empty;
                        break;
                    }
                case LicenseApi.Status.EvaluationExpired:
                    {
                        elStatusLicense.Fill = Brushes.Red;
                        tbStatusLicense.Text = ConfigSuite.Internationalization.StringTable.LicenseStatus_TrialExpired;
                        spLicenseFields.Visibility = Visibility.Collapsed;
                        // The expired state shows the same date field as the trial, under the
                        // expired label.
                        tbTrialExpiration.Text = lastCheckTime.HasValue ? ConfigSuite.Internationalization.StringTable.LicenseRegister_Expired + lastCheckTime.ToString() : "";
                        break;
                    }
                case LicenseApi.Status.InvalidHardkey:
                    {
                        elStatusLicense.Fill = Brushes.Red;
                        tbStatusLicense.Text = ConfigSuite.Internationalization.StringTable.LicenseStatus_Hardkey_NoLicense;
                        spLicenseFields.Visibility = Visibility.Collapsed;
                        tbTrialExpiration.Text = string.Empty;
                        break;
                    }
                case LicenseApi.Status.NoHardkey:
                // Unlisted statuses fall through with NoHardkey, and the text then depends on
                // whether a hardkey is installed.
                default:
                    {
                        elStatusLicense.Fill = Brushes.Red;
                        tbStatusLicense.Text = isHardkeyInstalled ? ConfigSuite.Internationalization.StringTable.LicenseStatus_NoHardkey : ConfigSuite.Internationalization.StringTable.LicenseStatus_Unlicensed;
                        spLicenseFields.Visibility = Visibility.Collapsed;
                        tbTrialExpiration.Text = string.Empty;
                        break;
                    }
            }
        }

        /// <summary>
        /// Resets the license detail fields: the version box gets its placeholder text, the other
        /// text boxes are emptied and the educational marker is hidden.
        /// </summary>
        private void ClearLicenseFields()
        {
            tbLicenseFieldVersion.Text = "4.0.X.Y";
            tbLicenseFieldTags.Text = "";
            tbLicenseFieldSerialNumber.Text = "";
            tbLicenseFieldEducational.Visibility = Visibility.Collapsed;
            tbLicenseFieldClients.Text = "";
            tbLicenseFieldType.Text = "";
        }

        #endregion

        private void OnBrowseOutputPath(object sender, RoutedEventArgs e)
        {
            // The default of license.code on the Desktop is written into the box even when the
            // dialog is unsupported or cancelled later.
            if (tbOutputPath.Text == "")
            {
                tbOutputPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + Path.DirectorySeparatorChar + "license.code";
            }

            if (VistaFolderBrowserDialog.IsVistaFolderDialogSupported)
            {
                // The dialog opens on the folder part of the current path, dropping the file name.
                var dirName = Path.GetDirectoryName(tbOutputPath.Text);

                VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog();
                dialog.SelectedPath = dirName;

                bool? result = dialog.ShowDialog(this);

                if (result == null || result == false)
                    return;

                // The file name is always reset to license.code, so a different name typed earlier
                // is replaced once a folder is picked.
                tbOutputPath.Text = dialog.SelectedPath + Path.DirectorySeparatorChar + "license.code";
            }
        }

    }
}
