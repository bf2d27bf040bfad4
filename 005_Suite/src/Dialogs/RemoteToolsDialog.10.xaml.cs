/*
 * Drives the redundancy side of a remote tools window. It starts and stops a redundancy server
 * through `remoteToolsClient` and reads its state through `masterListenerClient`.
 * `UpdateStatusAsync` polls that state into `TargetRedundancyStatus` and hands it to the UI
 * thread. `OnServerStatusChanged` turns stable changes into log lines, and `UpdateStatusIndicator`
 * turns them into a status bar colour. Every log line goes both into the newest-first
 * `loggerItems` list and to the remote client. `Dispose` releases the timer, clients, storyboard
 * and event subscriptions; `UpdateStatusAsync` does nothing once `isDisposed` is set.
 */
using Kernel.Helpers;
using System;
using System.Windows;
using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;
using OutputTabs;
using System.Diagnostics;
using System.IO;

namespace Suite.Dialogs
{
    public partial class RemoteToolsDialog : Window, IDisposable
    {
        #region Events
        /// <summary>
        /// Acts as a start/stop toggle keyed on `isInitialized`. When it is false the server is
        /// started; otherwise `StopRemote` is called. In the stop case the stop is logged only
        /// while `isSelectionLocked` is set.
        /// </summary>
        private void ToggleRedundancyServer(object a, RoutedEventArgs b)
        {
            int result;
            string message;
            if (!isInitialized)
            {
                if (this.remoteToolsClient == null)
                    return;
                // A version mismatch shows a Yes/No warning, and answering No abandons the start.
                if (!CheckRemoteToolsVersion(StringTable.RemoteTools_CheckVersion_Run))
                    return;
                // The listener client is opened when missing, or reopened when the port box no longer
                // matches its port, so the start and the status polling both use the entered port.
                // A non-numeric box keeps the current client.
                if (this.masterListenerClient == null || (int.TryParse(this.tbRedundancyTargetPort.Text, out int redundancyPort) && this.masterListenerClient.Port != redundancyPort))
                {
                    OpenRedundancyClient();
                }
                // The returned code is turned into text by `GetRunErrorMessage`. A null or empty
                // message counts as success, so it is logged as started and no error box appears.
                result = this.remoteToolsClient.RunRedundancyRemote();
                message = GetRunErrorMessage(result);
                if (!string.IsNullOrEmpty(message))
                {
                    SendRedundancyLog(string.Format(StringTable.RedundancyServer_Failed, message));
                    CustomMessageBox.Show(this, message, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    SendRedundancyLog(StringTable.RedundancyServer_Started);
                }
                // Only a zero result marks the server as started. After a failed start, the next
                // click takes the start path again.
                isInitialized = (result == 0);
            }
            else
            {
                if (this.remoteToolsClient == null)
                    return;
                this.remoteToolsClient.StopRemote();
                if (isSelectionLocked)
                    SendRedundancyLog(StringTable.RedundancyServer_Stopped);
            }
        }

        /// <summary>
        /// Refreshes `TargetRedundancyStatus` from the listener client and opens that client first
        /// if none exists. Any exception from opening or querying is swallowed, so the previous
        /// status is kept.
        /// </summary>
        private async void UpdateStatusAsync(object a)
        {
            if (isDisposed)
                return;
            try
            {
                var formerRedundancyStatus = TargetRedundancyStatus;

                try
                {
                    if (masterListenerClient != null)
                    {
                        TargetRedundancyStatus = (RedundancyHelper.StatusOfServer)masterListenerClient.GetRedundancyStatus();
                    }
                    else
                    {
                        OpenRedundancyClient();
                        // The check is repeated because `OpenRedundancyClient` may still leave the
                        // client null, in which case the status stays unchanged.
                        if (masterListenerClient != null)
                        {
                            TargetRedundancyStatus = (RedundancyHelper.StatusOfServer)masterListenerClient.GetRedundancyStatus();
                        }
                    }
                }
                catch (Exception ex)
                {
                }

                // `CheckTargetRedundancyStatus` must run on the application's UI thread. It is
                // called directly when already there and queued through the dispatcher otherwise.
                if (Application.Current.Dispatcher.CheckAccess())
                    CheckTargetRedundancyStatus();
                else
                    await Application.Current.Dispatcher.BeginInvoke((Action)(() => CheckTargetRedundancyStatus()));
            }
            catch (Exception err)
            {
            }
        }
        
        /// <summary>
        /// A version conflict is only logged and leaves `currentRedundancyStatus` as it was.
        /// </summary>
        private void OnServerStatusChanged(RedundancyHelper.StatusOfServer status)
        {
            RedundancyHelper.StatusOfRedundancy @from = default(RedundancyHelper.StatusOfRedundancy);
            if (status == RedundancyHelper.StatusOfServer.VersionConflit)
            {
                SendRedundancyLog(StringTable.RedundancyServer_VersionConflit);
                return;
            }
            // Logs only when the helper maps the server status to a redundancy status that differs
            // from the current one. The message names the old and the new state, then stores the
            // new one, so a repeated status writes nothing.
            if (RedundancyHelper.TryGetStableRedundancyStatus(status, ref @from) && @from != currentRedundancyStatus)
            {
                SendRedundancyLog(string.Format(StringTable.RedundancyServer_StatusChange, RedundancyHelper.Localize(currentRedundancyStatus.ToString()), RedundancyHelper.Localize(@from.ToString())));
                currentRedundancyStatus = @from;
            }
        }
        
        public void SendRedundancyLog(string message)
        {
            // Inserting at index 0 keeps the newest entry at the top of the list.
            loggerItems.Insert(0, new RedundancyLoggerItem(message));

            // The same text is passed to the remote client, whereas `OnClearLogClick` empties only
            // the local list.
            remoteToolsClient.SendRedundancyLogToBeSaved(message);
        }

        /// <summary>
        /// Red is the fallback colour, so any status other than the four cast values leaves the
        /// indicator red.
        /// </summary>
        private void UpdateStatusIndicator()
        {
            System.Windows.Media.Brush runningBrush = System.Windows.Media.Brushes.Red;
            switch (TargetRedundancyStatus)
            {
                case (RedundancyHelper.StatusOfServer)4:
                    runningBrush = System.Windows.Media.Brushes.Yellow;
                    break;
                case (RedundancyHelper.StatusOfServer)5:
                    runningBrush = System.Windows.Media.Brushes.Red;
                    break;
                case (RedundancyHelper.StatusOfServer)6:
                    runningBrush = System.Windows.Media.Brushes.Blue;
                    break;
                case (RedundancyHelper.StatusOfServer)7:
                    runningBrush = System.Windows.Media.Brushes.LightGreen;
                    break;
            }
            System.Action system_Action = new Action(() =>
            {
                this.StatusBarItem.Background = runningBrush;
            });
            
            // The brush is applied through the window's dispatcher so this method may be called
            // from a thread other than the UI thread.
            base.Dispatcher.BeginInvoke(system_Action);
        }

        #region Controls Events
        private void OnBrowseProjectClick(object a, RoutedEventArgs b)
        {
            RemoteOpenFileDialog remoteOpenFileDialog;
            bool? flag;
            if (this.remoteToolsClient != null)
            {
                // The dialog browses paths through the remote tools client, starting from the
                // current box text.
                remoteOpenFileDialog = new RemoteOpenFileDialog(this.remoteToolsClient, this.tbRedundancyTargetProjectPath.Text, false, false, null, false);
                flag = remoteOpenFileDialog.ShowDialog();
                if (flag.Value)
                {
                    // The remote project path is sent only when the dialog is confirmed and the
                    // selection differs from the box, so an unchanged pick makes no remote call.
                    if (this.tbRedundancyTargetProjectPath.Text != remoteOpenFileDialog.SelectedPath)
                    {
                        this.tbRedundancyTargetProjectPath.Text = remoteOpenFileDialog.SelectedPath;
                        this.remoteToolsClient.SetRedundancyProjectPath(this.tbRedundancyTargetProjectPath.Text);
                    }
                }
            }
        }

        private void OnBrowseLoggerClick(object a, RoutedEventArgs b)
        {
            if (this.remoteToolsClient == null)
                return;
            // Mirrors `OnBrowseProjectClick` for the logger path: it needs a client, a confirmed
            // dialog and a changed selection before calling `SetRedundancyLoggerPath`.
            RemoteOpenFileDialog remoteOpenFileDialog = new RemoteOpenFileDialog(this.remoteToolsClient, this.tbRedundancyTargetLoggerPath.Text, false, false, null, false);
            bool? flag = remoteOpenFileDialog.ShowDialog();
            if (!flag.Value)
                return;
            if (this.tbRedundancyTargetLoggerPath.Text != remoteOpenFileDialog.SelectedPath)
            {
                this.tbRedundancyTargetLoggerPath.Text = remoteOpenFileDialog.SelectedPath;
                this.remoteToolsClient.SetRedundancyLoggerPath(this.tbRedundancyTargetLoggerPath.Text);
            }
        }
        
        private void OnClearLogClick(object a, RoutedEventArgs b)
        {
            loggerItems.Clear();
        }
        
        private void OnOpenViewerClick(object a, RoutedEventArgs b)
        {
            // If `Viewer.exe` is not under the install path, the click silently does nothing.
            string text = Paths.AppendInstallPath("Viewer.exe");
            if (!File.Exists(text))
            {
                return;
            }
            ProcessStartInfo startInfo = new ProcessStartInfo(text);
            // Host IP, port box text and the literal `redundancy` are passed as three separate
            // arguments. `ArgumentList` quotes each one, so spaces in a value do not split it.
            startInfo.ArgumentList.Add(this.tbHostIp.Text);
            startInfo.ArgumentList.Add(this.tbRedundancyTargetPort.Text);
            startInfo.ArgumentList.Add("redundancy");
            Process.Start(startInfo);
        }
        
        /// <summary>
        /// Passes at once when `lastMessage` equals the configured version. Otherwise it puts the
        /// caller's text into a warning, logs it and asks the user; any answer except No lets the
        /// caller continue.
        /// </summary>
        private bool CheckRemoteToolsVersion(string message)
        {
            string message2 = "";
            if (this.lastMessage == ConfigSuite.Configuration.Version.JalleTixVersion)
            {
                return true;
            }
            message2 = string.Format(StringTable.RemoteTools_CheckVersion, message);
            this.SendRedundancyLog(message2);
            return MessageBoxResult.No != CustomMessageBox.Show(this, message2, StringTable.Warning, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
        }

        private void OnCloseClick(object sender, RoutedEventArgs args)
        {
            Close();
        }
        #endregion Controls Events

        #region IDisposable
        /// <inheritdoc/>
        public void Dispose()
        {
           // Standard dispose pattern: managed cleanup runs, then finalization is suppressed.
           Dispose(true);
           GC.SuppressFinalize(this);
        }

        /// <inheritdoc/>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so clients and timers are released once. `isDisposed` is
            // set only at the end, after cleanup.
            if (isDisposed) return;
            if (disposing)
            {
                CancelTabLoad();
                // The timer is disposed before the clients are closed. This presumably keeps
                // status polls from starting while the clients go away, and `UpdateStatusAsync`
                // also returns early once `isDisposed` is set.
                if (elapsedTimer != null)
                {
                    elapsedTimer.Dispose();
                    elapsedTimer = null;
                }
                if (controlsEnabled)
                {
                    DisconnectRemote();
                }
                if (connectionLostStoryboard != null)
                {
                    connectionLostStoryboard.Stop();
                    connectionLostStoryboard = null;
                }
                // The static `LogWindow` events are unsubscribed so they no longer reference this
                // window after it is disposed.
                logWindow.UnregisterStaticEvents();
                LogWindow.UnregisterUpdateRuntimeLoggerEvent(RefreshRuntimeLogger);
                LogWindow.PauseChangedEvent -= HandleLoggerToggle;
                tabControl.SelectionChanged -= HandleTabSelectionChanged;
                Closing -= HandleWindowClosing;
                Closed -= HandleWindowClosed;
                if (remoteToolsClient != null)
                {
                    // Each client is released and then set to null, so the null checks in the
                    // handlers see it as gone.
                    remoteToolsClient.Dispose();
                    remoteToolsClient = null;
                }
                if (masterListenerClient != null)
                {
                    masterListenerClient.Close();
                    masterListenerClient = null;
                }
                syncLock = null;
            }
            isDisposed = true;
        }
        #endregion IDisposable
        #endregion Events
    }
}
