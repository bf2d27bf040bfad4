/*
 * Part of a WPF dialog that polls a remote tools client for log messages, keeps the logger
 * checkbox label in step with the global log pause flag, and drives the redundancy tab. Message
 * polling can run off the UI thread and marshals its UI work through Dispatcher.BeginInvoke.
 * syncLock ensures that only one poll runs at a time. For redundancy, setting
 * TargetRedundancyStatus derives RedundancyStatus, which raises change notifications and refreshes
 * the Run/Stop button. Port reads and writes only reach remoteToolsClient while controlsEnabled is
 * true.
 */
using Kernel.AppClient;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Suite.RemoteTools;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.Log;
using static Kernel.Helpers.RedundancyHelper;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for RemoteToolsDialog.xaml
    /// </summary>
    public partial class RemoteToolsDialog : Window, IDisposable
    {
        #region No Public

        #region Privates Methods

        #region Loggers

        /// <summary>
        /// The state argument is ignored. This does nothing until the dialog is initialized and a
        /// client exists.
        /// </summary>
        private void ProcessMessages(object state)
        {
            if (!isInitialized || remoteToolsClient == null)
            {
                return;
            }

            // TryEnter makes an overlapping call skip its turn instead of blocking, so polls never
            // queue up behind each other.
            if (!Monitor.TryEnter(syncLock))
            {
                return;
            }

            try
            {
                // Messages are fetched first and then dropped when logging is paused or no runtime
                // callback is registered.
                MessageData[] messages = remoteToolsClient.getMessages();

                if (messages == null || LogHelper.PauseLog || MessageData.RuntimeMessageCallback == null)
                {
                    return;
                }

                MessageData[] actualMessages = messages;

                for (int i = 0; i < actualMessages.Length; i++)
                {
                    // Each message gets a fresh context, so each queued BeginInvoke delivers its
                    // own message rather than whichever one the loop reached last.
                    MessageCallbackContext context = new MessageCallbackContext();
                    context.Message = actualMessages[i];

                    // Only Error messages are forwarded one by one. Other types reach the user
                    // only through the show callback and RefreshLog.
                    if (context.Message.m_Type == MessageType.Error)
                    {
                        this.Dispatcher.BeginInvoke(new Action(context.InvokeMessageCallback));
                    }
                }

                // The callback is copied to a local, so a concurrent unassignment between the null
                // check and the call cannot cause a null invocation.
                MessageData.RuntimeLoggerShow showCallback = MessageData.RuntimeLoggerShowCallback;
                if (showCallback != null)
                {
                    showCallback();
                }

                // The log refresh is queued on the UI thread after every poll that passed the
                // early checks.
                this.Dispatcher.BeginInvoke(new Action(RefreshLog));
            }
            finally
            {
                // Releasing in finally keeps a throwing getMessages or callback from leaving the
                // lock held, which would make every later poll skip.
                Monitor.Exit(syncLock);
            }
        }

        private void RefreshRuntimeLogger()
        {
            if (remoteToolsClient != null)
            {
                remoteToolsClient.UpdateRuntimeLogger();
            }
        }

        private void HandleLoggerToggle()
        {
            UpdateLoggerCheckbox();
        }

        private void UpdateLoggerCheckbox()
        {
            if (!LogHelper.PauseLog)
            {
                ckbLoggerActive.Content = StringTable.RemoteTools_Active;
            }
            else
            {
                // A null (indeterminate) IsChecked is treated as unchecked. The paused suffix
                // appears only when logging is paused and the box is checked.
                bool? active = ckbLoggerActive.IsChecked;
                if (active != null && active.Value)
                {
                    ckbLoggerActive.Content = StringTable.RemoteTools_Active + StringTable.DockPaused;
                }
                else
                {
                    ckbLoggerActive.Content = StringTable.RemoteTools_Active;
                }
            }
        }
        #endregion

        #region Redundancy

        public void OpenRedundancyClient()
        {
            // The ?? only covers a null Text. An empty text box yields an empty hostname, not
            // "localhost".
            string hostname = tbHostIp.Text ?? "localhost";

            int port;
            // Non-numeric port text such as "abc" falls back to SmartViewPorts.GrpcServerPort.
            if (!int.TryParse(tbRedundancyTargetPort.Text, out port))
            {
                port = SmartViewPorts.GrpcServerPort;
            }

            // The previous client is closed before it is replaced, so the dialog holds at most one
            // listener.
            masterListenerClient?.Close();

            masterListenerClient = new MasterListenerClientHelper(hostname, port);
        }

        #region Attributes

        /// <summary>
        /// While controls are disabled or no client exists, the getter returns an empty string and
        /// the setter silently discards the value without raising a change notification.
        /// </summary>
        public string RedundancyPort
        {
            get
            {
                if (controlsEnabled && remoteToolsClient != null)
                {
                    return remoteToolsClient.GetRedundancyPort();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                if (!controlsEnabled || remoteToolsClient == null)
                    return;

                remoteToolsClient.SetRedundancyPort(value);

                RaisePropertyChanged("RedundancyPort");
            }
        }

        public StatusOfRedundancy RedundancyStatus
        {
            get { return redundancyStatus; }

            protected set
            {
                redundancyStatus = value;

                // Toggle is derived from RedundancyStatus, so it must be notified as well or its
                // bindings would go stale.
                RaisePropertyChanged("RedundancyStatus");
                RaisePropertyChanged("Toggle");

                UpdateRunStopButton();
            }
        }

        private void UpdateRunStopButton()
        {
            // Setters can run off the UI thread, so the call re-posts itself to the Dispatcher
            // before touching the button.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(UpdateRunStopButton));
                return;
            }

            RunStopRedundancy.Content = RedundancyStatus == StatusOfRedundancy.Stop ? StringTable.RedundancyServer_btnRun : StringTable.RedundancyServer_btnStop;
        }

        public StatusOfServer TargetRedundancyStatus
        {
            get { return serverStatus; }

            set
            {
                serverStatus = value;

                // A server status with no stable mapping yields Stop. Toggle then becomes false
                // and the button reads Run.
                this.RedundancyStatus = GetStableRedundancyState(serverStatus);
            }
        }
        public bool Toggle
        {
            get { return RedundancyStatus != StatusOfRedundancy.Stop; }
        }

        private StatusOfRedundancy GetStableRedundancyState(StatusOfServer targetRedundancyStatus)
        {
            StatusOfRedundancy result = default(StatusOfRedundancy);

            // A false result from the helper discards any value it wrote to result and forces
            // Stop.
            if (!TryGetStableRedundancyStatus(targetRedundancyStatus, ref result))
            {
                return StatusOfRedundancy.Stop;
            }

            return result;
        }
        private void RefreshRedundancyControls()
        {
            tiRedundancy.IsEnabled = controlsEnabled;
            gridRedundancy.IsEnabled = controlsEnabled;
        }

        /// <summary>
        /// Hiding the info border also disables the button panel, so the buttons cannot be used
        /// while the info is collapsed.
        /// </summary>
        private void SetRedundancyInfoVisible(bool visible)
        {
            if (visible)
            {
                bdRedundancyInfo.Visibility = System.Windows.Visibility.Visible;
                spButtons.IsEnabled = true;
            }
            else
            {
                bdRedundancyInfo.Visibility = System.Windows.Visibility.Collapsed;
                spButtons.IsEnabled = false;
            }

            UpdateRunStopButton();
        }

        private void UpdateServerIndicators(StatusOfServer targetRedundancyStatus, object[] infRedundancy)
        {
            // Six entries are required: indices 2 and 3 hold the server names, and index 5 holds
            // the partner status.
            if (infRedundancy == null || infRedundancy.Length <= 5)
            {
                return;
            }

            tbServer1.Text = infRedundancy[2]?.ToString();
            tbServer2.Text = infRedundancy[3]?.ToString();

            int partnerStatus;

            // The server whose name matches the host IP is the local one. With a Master status,
            // the local light is blue and the other is light green.
            if (targetRedundancyStatus == StatusOfServer.Master)
            {
                if (tbHostIp.Text == tbServer1.Text)
                {
                    elServer1.Fill = Brushes.Blue;
                    elServer2.Fill = Brushes.LightGreen;
                }
                else
                {
                    elServer1.Fill = Brushes.LightGreen;
                    elServer2.Fill = Brushes.Blue;
                }
            }
            else if (targetRedundancyStatus == StatusOfServer.Online)
            {
                // With an Online status, the local light is green, and the partner is blue only if
                // entry 5 parses to the Master value. A null or non-numeric entry shows red. Any
                // other status leaves both fills unchanged.
                if (tbHostIp.Text == tbServer1.Text)
                {
                    elServer1.Fill = Brushes.LightGreen;
                    elServer2.Fill = infRedundancy[5] != null && int.TryParse(infRedundancy[5].ToString(), out partnerStatus) ? partnerStatus == (int)StatusOfServer.Master ? Brushes.Blue : Brushes.Red : Brushes.Red;
                }
                else
                {
                    elServer1.Fill = infRedundancy[5] != null && int.TryParse(infRedundancy[5].ToString(), out partnerStatus) ? partnerStatus == (int)StatusOfServer.Master ? Brushes.Blue : Brushes.Red : Brushes.Red;
                    elServer2.Fill = Brushes.LightGreen;
                }
            }
        }

        #endregion

        #endregion

        #endregion

        #endregion
    }
}
