/*
 * Part of the remote tools dialog that connects to a remote host, copies saved settings into the
 * input fields and switches the controls between connected and disconnected states. A connect
 * click checks the host and port, replaces the client, opens the redundancy client if there is
 * none, connects, reads the platform line from the connect output and then starts one-second
 * polling timers. The shared controlsEnabled flag holds the connection state. RefreshView and
 * SetControlsEnabledState read it, and CheckRemoteRunning updates it from a timer thread, sending
 * UI changes through the Dispatcher. Disconnecting releases the timers and clients and resets the
 * view.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for RemoteToolsDialog.xaml
    /// </summary>
    public partial class RemoteToolsDialog : Window
    {
        private void RestoreSettingsToView()
        {
            tbHostIp.Text = settings.TargetHost;
            tbHostPort.Text = settings.TargetPort;
            tbHostUser.Text = settings.TargetUser;
            pbPasswordUser.Password = settings.TargetPassword;

            // When no upload local path was saved, Paths.ProjectPath is used instead. Every other
            // field takes its settings value as it is.
            tbUploadLocalProjectPath.Text = settings.UploadLocalPath ?? Paths.ProjectPath;
            tbUploadTargetProjectPath.Text = settings.UploadTargetPath;
            tbSendFilesPath.Text = settings.UploadSendFilesPath;

            tbDownloadTargetProjectPath.Text = settings.DownloadTargetPath;
            tbDownloadLocalProjectPath.Text = settings.DownloadLocalPath;
            tbGetFilesPath.Text = settings.DownloadGetFilesPath;
        }

        private void RefreshView()
        {
            // Connection-based enablement is applied first, then the other control groups are
            // updated and the selected tab's content is loaded.
            SetControlsEnabledState();
            UpdateProjectControlsEnabled();
            UpdateLicenseControlsEnabled();
            SetLogsEnabled();
            RefreshRedundancyControls();
            UpdateInstallControlsVisibility();
            LoadTabContent(tabControl.SelectedItem);
        }

        private void SetConnectionLostVisible(bool act)
        {
            if (act)
            {
                tbConnectionLost.Visibility = Visibility.Visible;
                // With no storyboard, only the visibility changes and nothing is animated.
                if (connectionLostStoryboard != null)
                {
                    connectionLostStoryboard.Begin(tbConnectionLost);
                }
            }
            else
            {
                tbConnectionLost.Visibility = Visibility.Collapsed;
                if (connectionLostStoryboard != null)
                {
                    connectionLostStoryboard.Stop();
                }
            }
            tbConnectionLost.UpdateLayout();
        }

        private void SetControlsEnabledState()
        {
            // The mapping is inverted: host, port, user, password and Connect are editable only
            // while disconnected, and Disconnect, install and logs only while connected.
            tbHostIp.IsEnabled = !controlsEnabled;
            tbHostPort.IsEnabled = !controlsEnabled;
            tbHostUser.IsEnabled = !controlsEnabled;
            pbPasswordUser.IsEnabled = !controlsEnabled;

            btnConnect.IsEnabled = !controlsEnabled;
            btnDisconnect.IsEnabled = controlsEnabled;
            btnInstall.IsEnabled = controlsEnabled;
            ckbIncludePrerequisites.IsEnabled = controlsEnabled;
            gbInstallLogs.IsEnabled = controlsEnabled;

            tbStatus.Foreground = controlsEnabled ? Brushes.Green : Brushes.Red;
        }

        /// <summary>
        /// Read file log to get the remote OS 
        /// </summary>
        /// <param name="output"></param>
        private void GetRemotePlataForm(string output)
        {
            int index, lastIndex;
            // Takes the text after the marker up to the next newline, trims it and stores it in
            // currentProjectPath. For example, "Operating System Platform: Linux\n" gives "Linux".
            // If the marker or the following newline is missing, currentProjectPath keeps its old
            // value.
            index = output.IndexOf("Operating System Platform:");

            if (index < 0)
                return;

            index += "Operating System Platform:".Length;

            lastIndex = output.IndexOf('\n', index);

            if (lastIndex >= 0)
                currentProjectPath = output.Substring(index, lastIndex - index).Trim();
        }

        private void OnConnectClick(object sender, RoutedEventArgs e)
        {
            string host;
            int port;

            // The port must parse as an integer and the host must not be empty. Otherwise an error
            // box is shown and no state changes.
            if (!int.TryParse(tbHostPort.Text, out port) || string.IsNullOrEmpty(tbHostIp.Text))
            {
                CustomMessageBox.Show(
                    this,
                    StringTable.RemoteTools_Connect_EmptyParam,
                    StringTable.Error,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // The popup opened here is closed in the finally block however the try block ends.
            ProgressBarPopup.Start(StringTable.RemoteTools_Connecting);

            try
            {
                host = tbHostIp.Text ?? "localhost";

                SetConnectionLostVisible(false);

                // A new client is built on each connect, so the current host and port are used.
                if (remoteToolsClient != null)
                    remoteToolsClient.Dispose();
                remoteToolsClient = new Suite.RemoteTools.RemoteToolsClient(host, port);

                // The redundancy client is opened only when none exists, so it stays open across
                // reconnects until DisconnectRemote closes it.
                if (masterListenerClient == null)
                    OpenRedundancyClient();

                string output = "";
                string error = "";
                bool result;

                // Connect fills output, error and lastMessage by reference. lastMessage is later
                // shown after the version label.
                result = remoteToolsClient.Connect(
                  tbHostUser.Text,
                  pbPasswordUser.Password,
                  ref output,
                  ref error,
                  ref lastMessage);

                // CheckRemoteRunning later reads this flag as the previous connection state.
                controlsEnabled = result;

                //Get remote operating system platform
                GetRemotePlataForm(output);

                // On failure any error text is added in parentheses, for example "Disconnected
                // (timeout)".
                tbStatus.Text = result ? StringTable.RemoteTools_Connected : StringTable.RemoteTools_Disconnected + (string.IsNullOrEmpty(error)
                    ? ""
                    : " (" + error + ")");
                tbPlataform.Text = controlsEnabled
                    ? $"{StringTable.RemoteTools_QuamelinSmartViewVersion} {lastMessage}\n"
                    : "";
                tbPlataform.Text += output;
                logWindow.RemoteIp = tbHostIp.Text;

                RefreshView();

                // Each timer first fires after 1000 ms and then every 1000 ms on a thread-pool
                // thread. elapsedTimer is created only once, and DisconnectRemote does not dispose
                // it.
                if (result)
                {
                    monitorTimer = new Timer(new TimerCallback(CheckRemoteRunning), null, 1000, 1000);
                    redundancyTimer = new Timer(new TimerCallback(UpdateStatusAsync), null, 1000, 1000);

                    if (elapsedTimer == null)
                        elapsedTimer = new Timer(new TimerCallback(PollRemoteStatus), null, 1000, 1000);
                }
            }
            catch { /* NOP */ }
            finally
            {
                ProgressBarPopup.Close();
            }
        }

        private void OnDisconnectClick(object sender, RoutedEventArgs e)
        {
            DisconnectRemote();
        }

        void DisconnectRemote()
        {
            // Tab loading is cancelled and both polling timers are stopped before the client that
            // CheckRemoteRunning calls is disposed.
            CancelTabLoad();

            if (monitorTimer != null)
            {
                monitorTimer.Dispose();
                monitorTimer = null;
            }

            if (redundancyTimer != null)
            {
                redundancyTimer.Dispose();
                redundancyTimer = null;
            }

            if (remoteToolsClient != null)
            {
                remoteToolsClient.Dispose();
                remoteToolsClient = null;
            }
            if (masterListenerClient != null)
            {
                masterListenerClient.Close();
                masterListenerClient = null;
            }

            SetConnectionLostVisible(false);

            logWindow.RemoteIp = null;

            // With the flag false, RefreshView puts every control group into its disconnected
            // state.
            this.controlsEnabled = false;

            lastMessage = "";

            tbStatus.Text = StringTable.RemoteTools_Disconnected;

            tbPlataform.Text = "";

            RefreshView();
        }

        private void CheckRemoteRunning(object state)
        {
            // The flag hasPendingRestart makes a tick return at once while an earlier tick is
            // still inside IsRunning, so ticks never overlap.
            if (remoteToolsClient == null)
                return;

            if (hasPendingRestart)
                return;

            hasPendingRestart = true;

            bool connected = controlsEnabled;

            // The new IsRunning result is compared with the previous flag, and only a change
            // triggers a UI update.
            controlsEnabled = remoteToolsClient.IsRunning();

            if (controlsEnabled)
            {
                if (!connected)
                {
                    // This callback runs off the UI thread, so UI changes are queued through the
                    // Dispatcher.
                    Dispatcher.BeginInvoke(new Action(ShowConnected));
                }
            }
            else
            {
                if (connected)
                {
                    Dispatcher.BeginInvoke(new Action(ShowDisconnected));
                }

                // When the connection is lost, both polling timers stop, so no further checks run
                // until the next connect.
                if (monitorTimer != null)
                {
                    monitorTimer.Dispose();
                    monitorTimer = null;
                }

                if (redundancyTimer != null)
                {
                    redundancyTimer.Dispose();
                    redundancyTimer = null;
                }
            }

            hasPendingRestart = false;
        }
    }
}
