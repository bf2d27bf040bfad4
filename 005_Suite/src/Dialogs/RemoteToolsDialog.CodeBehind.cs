/*
 * A WPF window that manages one remote target machine through a RemoteToolsClient. From it the
 * user connects, installs, uploads and downloads projects and loose files, exports graphics to
 * HTML and sends them, manages the remote license, follows runtime log messages and starts or
 * watches a redundant server pair through a MasterListenerClientHelper. Button handlers call the
 * client synchronously on the UI thread. System.Threading timers poll connection, project and
 * redundancy state on pool threads and post changes back through the Dispatcher. The flags
 * isConnected_Value and isProjectRunningValue decide which tabs and buttons are enabled, and
 * UpdateStatus re-applies them after connecting, disconnecting and each detected loss or return of
 * the link.
 */
using ConfigSuite;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.Log;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.Classes;
using ConfigSuite.ProjectSettings.LogLevel;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Graphics;
using Graphics.Objects;
using Kernel.AppClient;
using Kernel.Helpers;
using static Kernel.License.LicenseApi;
using Kernel.Messages;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;
using OutputTabs;
using Suite.RemoteTools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;
using static Kernel.Helpers.RedundancyHelper;
using StaTaskScheduler = ReportEditor.Utils.StaTaskScheduler;

namespace Suite.Dialogs
{
    public partial class RemoteToolsDialog : Window, IDisposable
    {
        /// <summary>
        /// Connection to the remote tools service. It stays null until Connect is clicked. It is
        /// reset to null on disconnect, on dispose and whenever the host or port field changes, so
        /// the next connect builds a new client from the current fields.
        /// </summary>
        RemoteToolsClient client;
        /// <summary>
        /// Client for the redundancy listener on the target, opened against the host field and the
        /// redundancy port field. It is rebuilt when the host or the redundancy port changes, or
        /// when the run button finds a different port typed in.
        /// </summary>
        private MasterListenerClientHelper masterClient;

        #region private Timers
        /// <summary>
        /// Calls RemoteProjectTimer once a second to check the connection. It runs from a
        /// successful connect until the link is found down or Disconnection disposes it.
        /// </summary>
        Timer timerIsSmartViewRunning;
        /// <summary>
        /// Calls UpdateRedundancyTimer once a second. It is created and disposed together with
        /// timerIsSmartViewRunning.
        /// </summary>
        Timer timerisRedundancyRunning;

        /// <summary>
        /// Calls RemoteProjectIsFinished once a second. It is created on the first connect attempt
        /// and kept across disconnects until Dispose; while client is null its callback returns at
        /// once.
        /// </summary>
        Timer timerIsRemoteLocalRunning;
        /// <summary>
        /// Drives UpdateRuntimeLogger while the show-all logger option is on. It is replaced each
        /// time that option is turned on and disposed when it is turned off.
        /// </summary>
        Timer timerLoggerContinously;
        #endregion

        /// <summary>
        /// Last known connection state. Connect sets it, the one-second poll updates it and
        /// Disconnection clears it. Every update* method reads it to enable or disable its tab.
        /// </summary>
        private bool isConnected_Value = false;
        /// <summary>
        /// Operating system name that getOSPlatform parses from the platform report. The value
        /// Unix, in any case, hides the install controls and makes uploaded zip entries use forward
        /// slashes.
        /// </summary>
        string platform;
        /// <summary>
        /// Version string reported by the remote side when connecting. checkVersion compares it
        /// with the local version before most remote operations, and Disconnection empties it.
        /// </summary>
        string remoteVersion;

        /// <summary>
        /// Set whenever a path or connection setting is changed through a picker or a field. The OK
        /// button saves the project settings only when it is true.
        /// </summary>
        bool projectIsDirty;
        /// <summary>
        /// Settings object read by Load and updated field by field as the user edits values in the
        /// dialog.
        /// </summary>
        RemoteToolsSetting rts;

        //projectPlay or local/phantom
        bool isProjectRunningValue;

        /// <summary>
        /// Is redundancy running(local/phantom)
        /// </summary>
        bool isRedundancyRunning = false;
        /// <summary>
        /// Static re-entrancy guard for RemoteProjectTimer. A tick that finds it set returns at
        /// once, so a slow IsRunning call is not overlapped by the next tick. Because it is static,
        /// all open instances of the dialog share it.
        /// </summary>
        static bool isToUpdateNoConnectionBlinkEffect;
        /// <summary>
        /// Animation for the connection-lost text. It is built once by the constructor, started and
        /// stopped by AskForConnectionLost, and set to null in Dispose.
        /// </summary>
        Storyboard sb;
        /// <summary>
        /// Non-null only while an HTML export is running. CanCloseWebHtml and the cancel button use
        /// it both as the busy flag and to cancel the export.
        /// </summary>
        private CancellationTokenSource CTS;

        /// <summary>
        /// Redundancy log entries shown in dgRedundancyLogger; SendRedundancyLog inserts at index
        /// 0, so the newest entry comes first.
        /// </summary>
        private ObservableCollection<RedundancyLoggerItem> logsToDownload;

        /// <summary>
        /// Trial expiry taken from the license info. clearLicenseFields does not reset it, so a
        /// value read earlier remains until a new EXPIRATIONDATE entry replaces it.
        /// </summary>
        DateTime? trailExpirationDate;
        bool isTrial_Value;
        string reactivationCode;
        string trailExipirationCode;

        /// <summary>
        /// Lock that keeps runtime-log polling ticks from overlapping; Dispose sets it to null.
        /// </summary>
        object syncDownloadLogsObject;

        /// <summary>
        /// Static guard against overlapping UpdateRedundancyTimer runs, shared by all dialog
        /// instances. It is cleared when a run ends or throws.
        /// </summary>
        static bool redundacyRunning;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The log collection, the lock object and the starting redundancy status are set before
        /// InitializeComponent. Load and UpdateStatus read and write named controls, so they run
        /// after it.
        /// </summary>
        public RemoteToolsDialog()
        {
            remoteVersion = "";
            platform = "";
            logsToDownload = new ObservableCollection<RedundancyLoggerItem>();
            syncDownloadLogsObject = new object();
            targetRedundancyStatusValue = StatusOfServer.MasterSleeping;
            InitializeComponent();

            // The settings must be fetched before Load copies them into the fields.
            rts = ProjectSettingsHandler.RemoteToolsSetting;
            Load();
            UpdateStatus();
            tabControl.SelectionChanged += TabControl_SelectionChanged;
            // Closing runs the Close handler below, which can cancel the close while an HTML
            // export is running.
            this.Closing += Close;

            // These static registrations keep a reference to this window. Dispose removes each of
            // them again.
            logWindow.RegisterStaticEvents();
            LogWindow.RegisterUpdateRuntimeLoggerEvent(LogsUpdate);
            LogWindow.PauseChangedEvent += UpdateLoggerPauseStatus;

            BuildIsConnectionLostBlinkTimer();
            // The grid is bound to the same collection that SendRedundancyLog fills, so new
            // entries appear without further code.
            dgRedundancyLogger.ItemsSource = logsToDownload;
        }

        /// <summary>
        /// Vetoes the close when the user declines to stop a running HTML export. Otherwise it
        /// releases timers, clients and static events through Dispose before the window goes away.
        /// </summary>
        private void Close(object sender, CancelEventArgs e)
        {
            if (!CanCloseWebHtml())
            {
                e.Cancel = true;
            }
            else
            {
                Dispose();
            }
        }

        /// <summary>
        /// Returns true when no export is running, or when the user agrees to stop it. Agreeing
        /// cancels the token that was handed to the export task and to each SaveHTML call.
        /// </summary>
        private bool CanCloseWebHtml()
        {
            if (CTS != null)
            {
                if (WPFHelpers.Dialogs.CustomMessageBox.Show(StringTable.RemoteTools_CloseSavingHtml, StringTable.Question, MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return false;
                }
                CTS.Cancel();
            }
            return true;
        }

        /// <summary>
        /// Builds a storyboard holding two one-second opacity animations (1 to 0 and 0 to 1) on the
        /// connection-lost text. The storyboard repeats forever and auto-reverses. Target names are
        /// resolved when AskForConnectionLost passes tbConnectionLost to Begin.
        /// </summary>
        private void BuildIsConnectionLostBlinkTimer()
        {
            var opacity1 = new DoubleAnimation
            {
                From = 1.0,
                To = 0.0,
                Duration = new Duration(TimeSpan.FromMilliseconds(1000))
            };
            Storyboard.SetTargetName(opacity1, tbConnectionLost.Name);
            Storyboard.SetTargetProperty(opacity1, new PropertyPath(UIElement.OpacityProperty));

            var opacity2 = new DoubleAnimation
            {
                From = 0.0,
                To = 1.0,
                Duration = new Duration(TimeSpan.FromMilliseconds(1000))
            };
            Storyboard.SetTargetName(opacity2, tbConnectionLost.Name);
            Storyboard.SetTargetProperty(opacity2, new PropertyPath(UIElement.OpacityProperty));

            sb = new Storyboard();
            sb.RepeatBehavior = RepeatBehavior.Forever;
            sb.AutoReverse = true;
            sb.Children.Add(opacity1);
            sb.Children.Add(opacity2);
        }

        /// <summary>
        /// SelectionChanged is a bubbling routed event, so selections made in lists or combo boxes
        /// inside a tab also arrive here. Comparing the first added item with the tab items makes
        /// only real tab switches reload the license data or sync the web target folder.
        /// </summary>
        private void TabControl_SelectionChanged(object source, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0] == tiLicense)
                {
                    UpdateGetLicense();
                }
                else if (e.AddedItems[0] == tiProject)
                {
                    UpdateWebTargetFolder();
                }
            }
        }

        /// <summary>
        /// Copies the saved connection and path settings into the fields. The local upload path
        /// falls back to the current project path when none is saved.
        /// </summary>
        private void Load()
        {
            tbHostIp.Text = rts.TargetHost;
            tbHostPort.Text = rts.TargetPort;
            tbHostUser.Text = rts.TargetUser;
            pbPasswordUser.Password = rts.TargetPassword;

            tbUploadLocalProjectPath.Text = rts.UploadLocalPath ?? Paths.ProjectPath;
            tbUploadTargetProjectPath.Text = rts.UploadTargetPath;
            tbSendFilesPath.Text = rts.UploadSendFilesPath;

            tbDownloadLocalProjectPath.Text = rts.DownloadLocalPath;
            tbDownloadTargetProjectPath.Text = rts.DownloadTargetPath;
            tbGetFilesPath.Text = rts.DownloadGetFilesPath;
        }

        /// <summary>
        /// Re-applies connection-dependent enabling and visibility to every tab.
        /// updateRedundanceyRunningStatus is async void, so its remote reads finish after this
        /// method has returned.
        /// </summary>
        private void UpdateStatus()
        {
            updateInstallationOptions();
            updatePreLoadProjectTab();
            updatePreLicense();
            updateLogsTab();
            updateRedundanceyRunningStatus();
            updateInstallationVisibility();
        }

        private void updatePreLoadProjectTab()
        {
            tiProject.IsEnabled = isConnected_Value;
            gridProject.IsEnabled = isConnected_Value;
        }

        #region Quamelin Manager
        #region ParamEvents

        /// <summary>
        /// Connects with the typed host, port, user and password. The port must parse as an int and
        /// the host must be non-empty; otherwise only an error box is shown. On success it starts
        /// the connection and redundancy polls. Any exception is swallowed, so the progress popup
        /// is always closed.
        /// </summary>
        private void ButtonConnect_Click(object sender, RoutedEventArgs e)
        {
            if (int.TryParse(tbHostPort.Text, out int hostPort) && !string.IsNullOrEmpty(tbHostIp.Text))
            {
                ProgressBarPopup.Start(StringTable.RemoteTools_Connecting);

                string iP = tbHostIp.Text ?? "localhost";
                // Connect
                try
                {
                    // Hides a connection-lost banner left from an earlier drop before trying
                    // again.
                    AskForConnectionLost(false);

                    // A client from an earlier attempt is reused. Editing the host or port field
                    // sets it to null, so a new client is built here with the new values.
                    if (client == null)
                    {
                        client = new RemoteToolsClient(iP, hostPort);
                    }

                    if (masterClient == null)
                    {
                        OpenRedundancyClient();
                    }
                    // Connect
                    string strReport_platform = "";
                    string strExceptionMessage = "";
                    // Connect fills the platform report, the error text and remoteVersion through
                    // its ref arguments. Its result becomes the connection state at once.
                    bool response = client.Connect(tbHostUser.Text, pbPasswordUser.Password, ref strReport_platform, ref strExceptionMessage, ref remoteVersion);
                    isConnected_Value = response;

                    getOSPlatform(strReport_platform);

                    // Example: a failed connect with error text "timeout" shows the disconnected
                    // text followed by " (timeout)". With no error text, only the disconnected
                    // text is shown.
                    tbStatus.Text = response ? StringTable.RemoteTools_Connected : StringTable.RemoteTools_Disconnected + (string.IsNullOrEmpty(strExceptionMessage) ? "" : (" (" + strExceptionMessage) + ")");
                    tbPlataform.Text = isConnected_Value ? StringTable.RemoteTools_QuamelinSmartViewVersion + " " + remoteVersion + "\n" : "";
                    tbPlataform.Text += strReport_platform;

                    logWindow.RemoteIp = tbHostIp.Text;

                    // Enabling is refreshed before the timers start, so the tabs follow the new
                    // isConnected_Value.
                    UpdateStatus();
                    if (response)
                    {
                        //Enable timer
                        timerIsSmartViewRunning = new Timer(RemoteProjectTimer, null, 1000, 1000);
                        timerisRedundancyRunning = new Timer(UpdateRedundancyTimer, null, 1000, 1000);
                    }
                    // The project-running poll is created only once and survives disconnects; only
                    // Dispose removes it.
                    if (timerIsRemoteLocalRunning == null)
                    {
                        timerIsRemoteLocalRunning = new Timer(RemoteProjectIsFinished, null, 1000, 1000);
                    }
                }
                catch
                {
                }
                ProgressBarPopup.Close();
            }
            else
            {
                MessageBox.Show(StringTable.RemoteTools_Connect_EmptyParam, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ButtonDisconnect_Click(object sender, RoutedEventArgs e)
        {
            Disconnection();
        }

        /// <summary>
        /// Stops the two connection polls, releases both clients, resets the connection fields and
        /// texts, and re-applies enabling. The project-running poll stays alive but idles because
        /// client is now null.
        /// </summary>
        private void Disconnection()
        {
            if (timerIsSmartViewRunning != null)
            {
                timerIsSmartViewRunning.Dispose();
                timerIsSmartViewRunning = null;
            }
            if (timerisRedundancyRunning != null)
            {
                timerisRedundancyRunning.Dispose();
                timerisRedundancyRunning = null;
            }

            if (client != null)
            {
                client.Dispose();
                client = null;
            }
            if (masterClient != null)
            {
                masterClient.Close();
                masterClient = null;
            }

            AskForConnectionLost(false);
            logWindow.RemoteIp = null;
            isConnected_Value = false;
            remoteVersion = "";
            tbStatus.Text = StringTable.RemoteTools_Disconnected;
            tbPlataform.Text = "";
            UpdateStatus();

        }

        /// <summary>
        /// Timer callback on a pool thread. It asks the client whether the remote side still
        /// answers and compares the answer with the last known state. UI work for a change is
        /// posted through the Dispatcher. When the link is down, both polling timers are disposed
        /// from inside this callback, which ends connection and redundancy polling.
        /// </summary>
        private void RemoteProjectTimer(object d)
        {
            if (client == null)
                return;

            if (isToUpdateNoConnectionBlinkEffect)
                return;

            isToUpdateNoConnectionBlinkEffect = true;

            // Only a change between the old and new state posts UI work. Repeated ticks with the
            // same answer change nothing visible.
            var oldValue = isConnected_Value;
            isConnected_Value = client.IsRunning();
            if (isConnected_Value)
            {
                if (!oldValue)
                {
                    Dispatcher.BeginInvoke(new Action(connection_FoundAgainUI));
                }
            }
            else
            {
                if (oldValue)
                {
                    Dispatcher.BeginInvoke(new Action(connection_LostUI));
                }

                //Disable timer
                if (timerIsSmartViewRunning != null)
                {
                    timerIsSmartViewRunning.Dispose();
                    timerIsSmartViewRunning = null;
                }

                if (timerisRedundancyRunning != null)
                {
                    timerisRedundancyRunning.Dispose();
                    timerisRedundancyRunning = null;
                }
            }
            isToUpdateNoConnectionBlinkEffect = false;
        }

        /// <summary>
        /// Runs on the UI thread after the poll sees the remote side answer again. It hides the
        /// banner and re-enables the connected-only controls.
        /// </summary>
        private void connection_FoundAgainUI()
        {
            AskForConnectionLost(false);
            tbStatus.Text = StringTable.RemoteTools_Connected;
            UpdateStatus();
        }

        /// <summary>
        /// Runs on the UI thread after a detected loss. It starts the blinking banner, disables the
        /// connected-only controls and clears the platform text.
        /// </summary>
        private void connection_LostUI()
        {
            AskForConnectionLost(true);
            tbStatus.Text = StringTable.RemoteTools_Disconnected;
            UpdateStatus();
            tbPlataform.Text = "";
        }

        /// <summary>
        /// Runs the remote install and passes whether prerequisites are included. The call blocks
        /// the UI thread behind the progress popup until it returns.
        /// </summary>
        private void CkbIncludePrerequisites_Click(object sender, RoutedEventArgs e)
        {
            if (client != null)
            {
                ProgressBarPopup.Start(StringTable.RemoteTools_Installing);
                client.Install(ckbIncludePrerequisites.IsChecked.Value);
                ProgressBarPopup.Close();
            }
        }

        /// <summary>
        /// Picks the local folder for install logs. The dialog starts at the current value, or at a
        /// fixed folder under Documents when the field is empty. The path is stored and the
        /// settings marked dirty only when the choice differs from the field.
        /// </summary>
        private void ButtonFIlePath_Click(object sender, RoutedEventArgs e)
        {
            if (VistaFolderBrowserDialog.IsVistaFolderDialogSupported)
            {
                VistaFolderBrowserDialog dlg = new VistaFolderBrowserDialog();
                string placeHolderPath = string.IsNullOrEmpty(tbLogsPath.Text) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "QUAMELIN SmartView" : tbLogsPath.Text;
                // A trailing separator is added before the path is handed to the dialog.
                if (!placeHolderPath.EndsWith(Path.DirectorySeparatorChar))
                {
                    placeHolderPath += Path.DirectorySeparatorChar;
                }
                dlg.SelectedPath = placeHolderPath;
                if (dlg.ShowDialog().Value)
                {
                    if (tbLogsPath.Text != dlg.SelectedPath)
                    {
                        tbLogsPath.Text = dlg.SelectedPath;
                        rts.InstallLogPath = tbLogsPath.Text;
                        projectIsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Downloads the remote install logs into the chosen local folder after a version check.
        /// Return codes 1 and 2 show the no-log warning and -1 shows the unexpected-error box. Any
        /// other value, 0 included, shows nothing.
        /// </summary>
        private void ButtonDownloadLogs_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(tbLogsPath.Text) && client != null)
            {
                if (!checkVersion(StringTable.RemoteTools_CheckVersion_GetLogs))
                    return;

                ProgressBarPopup.Start(StringTable.RemoteTools_DownloadingLogs);
                var resp = client.GetLogs(tbLogsPath.Text);
                ProgressBarPopup.Close();

                if (resp == 2 || resp == 1)
                {
                    MessageBox.Show(StringTable.RemoteTools_DownloadLog_NoLog, StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                if (resp == -1)
                {
                    MessageBox.Show(StringTable.RemoteTools_DownloadLog_UnexpectedError, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        #endregion

        /// <summary>
        /// The connection fields and Connect are editable only while disconnected. Disconnect,
        /// Install, the prerequisites box and the log group are usable only while connected. The
        /// status text turns green or red to match.
        /// </summary>
        private void updateInstallationOptions()
        {
            tbHostIp.IsEnabled = !isConnected_Value;
            tbHostPort.IsEnabled = !isConnected_Value;
            tbHostUser.IsEnabled = !isConnected_Value;
            pbPasswordUser.IsEnabled = !isConnected_Value;
            btnConnect.IsEnabled = !isConnected_Value;
            btnDisconnect.IsEnabled = isConnected_Value;
            btnInstall.IsEnabled = isConnected_Value;
            ckbIncludePrerequisites.IsEnabled = isConnected_Value;
            gbInstallLogs.IsEnabled = isConnected_Value;
            // UI
            tbStatus.Foreground = isConnected_Value ? Brushes.Green : Brushes.Red;
        }

        /// <summary>
        /// Hides the install controls when the parsed platform is Unix, compared
        /// case-insensitively. They are shown for any other platform and for an empty one.
        /// </summary>
        private void updateInstallationVisibility()
        {
            if (!string.IsNullOrEmpty(platform) && platform.Equals("Unix", StringComparison.OrdinalIgnoreCase))
            {
                btnInstall.Visibility = Visibility.Hidden;
                ckbIncludePrerequisites.Visibility = Visibility.Hidden;
                gbInstallLogs.Visibility = Visibility.Hidden;
                return;
            }

            btnInstall.Visibility = Visibility.Visible;
            ckbIncludePrerequisites.Visibility = Visibility.Visible;
            gbInstallLogs.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Takes the text after the label "Operating System Platform:" up to the next newline and
        /// trims it. Example: "...Operating System Platform: Unix\n..." sets platform to "Unix".
        /// When the label or the newline after it is missing, platform keeps its earlier value.
        /// </summary>
        private void getOSPlatform(string Info)
        {
            var indexOsPlatform = Info.IndexOf("Operating System Platform:");
            if (indexOsPlatform >= 0)
            {
                indexOsPlatform += "Operating System Platform:".Length;
                var indexEndOsPlatform = Info.IndexOf('\n', indexOsPlatform);
                if (indexEndOsPlatform >= 0)
                {
                    platform = Info.Substring(indexOsPlatform, indexEndOsPlatform - indexOsPlatform).Trim();
                }
            }
        }        
        #endregion

        #region Project

        #region Send project
        /// <summary>
        /// Same folder picker as for install logs, used here for the local project folder to
        /// upload.
        /// </summary>
        private void ButtonLocalFileDialog_Click(object sender, RoutedEventArgs e)
        {
            if (VistaFolderBrowserDialog.IsVistaFolderDialogSupported)
            {
                VistaFolderBrowserDialog dlg = new VistaFolderBrowserDialog();
                string placeHolderPath = string.IsNullOrEmpty(tbUploadLocalProjectPath.Text) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "QUAMELIN SmartView" : tbUploadLocalProjectPath.Text;
                if (!placeHolderPath.EndsWith(Path.DirectorySeparatorChar))
                {
                    placeHolderPath += Path.DirectorySeparatorChar;
                }
                dlg.SelectedPath = placeHolderPath;
                if (dlg.ShowDialog().Value)
                {
                    if (tbUploadLocalProjectPath.Text != dlg.SelectedPath)
                    {
                        tbUploadLocalProjectPath.Text = dlg.SelectedPath;
                        rts.UploadLocalPath = tbUploadLocalProjectPath.Text;
                        projectIsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Browses folders on the target through RemoteOpenFileDialog to choose the upload
        /// destination. The choice is stored in the settings only when it changed.
        /// </summary>
        private void ButtonProjectFolderDialog_Click(object sender, RoutedEventArgs e)
        {
            RemoteOpenFileDialog remoteFisOpen = new RemoteOpenFileDialog(client, tbUploadTargetProjectPath.Text, false, false);
            if (remoteFisOpen.ShowDialog().Value)
            {
                if (tbUploadTargetProjectPath.Text != remoteFisOpen.SelectedPath)
                {
                    tbUploadTargetProjectPath.Text = remoteFisOpen.SelectedPath;
                    rts.UploadTargetPath = tbUploadTargetProjectPath.Text;
                    projectIsDirty = true;
                }
            }
        }

        /// <summary>
        /// Remote folder picker for the destination of the loose files that SendSomeFiles sends.
        /// </summary>
        private void SendFilesPathChangedUI(object sender, RoutedEventArgs e)
        {
            RemoteOpenFileDialog remoteFisOpen = new RemoteOpenFileDialog(client, tbSendFilesPath.Text, false, false);
            if (remoteFisOpen.ShowDialog().Value)
            {
                if (tbSendFilesPath.Text != remoteFisOpen.SelectedPath)
                {
                    tbSendFilesPath.Text = remoteFisOpen.SelectedPath;
                    rts.UploadSendFilesPath = tbSendFilesPath.Text;
                    projectIsDirty = true;
                }
            }
        }

        /// <summary>
        /// Asks for one or more local files, opening at the upload project folder when it exists.
        /// The files are sent to the remote send-files folder and the result is shown. An exception
        /// from the file dialog is treated like a cancel.
        /// </summary>
        private void SendSomeFiles(object sender, RoutedEventArgs e)
        {
            if (!checkVersion(StringTable.RemoteTools_CheckVersion_SendFiles))
                return;

            if (VistaFileDialog.IsVistaFileDialogSupported)
            {
                VistaOpenFileDialog saveFileDialog = new VistaOpenFileDialog();

                saveFileDialog.Multiselect = true;
                string placeHolderPath = string.IsNullOrEmpty(tbUploadLocalProjectPath.Text) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "QUAMELIN SmartView" : tbUploadLocalProjectPath.Text;
                if (!placeHolderPath.EndsWith(Path.DirectorySeparatorChar))
                {
                    placeHolderPath += Path.DirectorySeparatorChar;
                }

                if (Directory.Exists(placeHolderPath))
                {
                    saveFileDialog.InitialDirectory = placeHolderPath;
                }

                bool dialogReturn = false;
                try
                {
                    dialogReturn = saveFileDialog.ShowDialog().Value;
                }
                catch
                {
                }

                if (!dialogReturn)
                {
                    return;
                }

                // The popup runs in determinate mode from 0 to 1, and SendUploadsPerChunk moves it
                // by the fraction of bytes sent.
                ProgressBarPopup.Start(0, 1);
                bool ret = SendUploadsPerChunk(saveFileDialog.FileNames);
                ProgressBarPopup.Close();

                string messageBox_Message = ret ? StringTable.RemoteTools_SendFiles_Success : StringTable.RemoteTools_SendFiles_Error;
                string messageBox_Title = ret ? StringTable.Success : StringTable.Error;
                MessageBoxImage messageIcon = ret ? MessageBoxImage.Information : MessageBoxImage.Error;
                CustomMessageBox.Show(messageBox_Message, messageBox_Title, MessageBoxButton.OK, messageIcon);
            }
        }

        /// <summary>
        /// Sends each existing file to the remote folder by size. Files up to 2 MiB go in one
        /// SendFiles call keyed by file name; larger files go through a remote stream in 64 KiB
        /// chunks. Any failed call stops the loop and returns false. An empty target path or an
        /// empty file list returns true without sending anything.
        /// </summary>
        private bool SendUploadsPerChunk(string[] filesPath)
        {
            var targetPath = tbSendFilesPath.Text;

            if (string.IsNullOrEmpty(targetPath) || filesPath == null || filesPath.Length == 0)
            {
                //No file to send
                return true;
            }

            #region Get Size Files

            // A first pass totals the bytes and the count of the files that exist, so progress can
            // be shown as a fraction of all bytes. Missing paths are skipped in both passes.
            long totalSize = 0;
            long totalFiles = 0;

            foreach (var file in filesPath)
            {
                if (File.Exists(file))
                {
                    var fis = new FileInfo(file);
                    totalSize += fis.Length;
                    totalFiles++;
                }
            }

            #endregion Get Size Files

            long acc = 0;
            long cnt = 0;
            // The first message counts against all selected paths; later messages count against
            // the existing files only.
            string progressBarMsg = string.Format(StringTable.RemoteTools_SendFiles_ProgressMessage, cnt, filesPath.Length);
            ProgressBarPopup.Update(0, progressBarMsg);

            foreach (var filePath in filesPath)
            {
                if (File.Exists(filePath))
                {
                    var fi = new FileInfo(filePath);

                    progressBarMsg = string.Format(StringTable.RemoteTools_SendFiles_ProgressMessage, ++cnt, totalFiles);
                    // 2 * 1024 * 1024 is 2,097,152 bytes, so a file of exactly that size still
                    // takes the single-call path.
                    if (fi.Length <= 2 * 1024 * 1024)
                    {
                        var fileToSend = File.ReadAllBytes(filePath);

                        // The map carries one entry: the file name without its folder, mapped to a
                        // copy of its bytes.
                        MapField<string, ByteString> filesMapField = new MapField<string, ByteString>() { { fi.Name, ByteString.CopyFrom(fileToSend) } };
                        if (!client.SendFiles(targetPath, filesMapField))
                            return false;

                        acc += fileToSend.Length;
                        // Example: after sending a 1 MiB file out of 4 MiB in total, the bar reads
                        // 0.25.
                        ProgressBarPopup.Update((double)acc / totalSize, progressBarMsg);
                    }
                    else
                    {
                        // BIG FILE
                        var ptr = client.OpenFileStream(targetPath, fi.Name, fi.Length);
                        // A result of -1 ends the whole send with false. Any other value is passed
                        // to every SendFileChunk call for this file.
                        if (ptr == -1)
                            return false;

                        const int CHUNK_SIZE = 64 * 1024;
                        using (var file = File.Open(filePath, FileMode.Open, FileAccess.Read))
                        {
                            var data = new byte[CHUNK_SIZE];
                            while (true)
                            {
                                var read = file.Read(data, 0, data.Length);
                                if (read == 0)
                                    break;

                                // A read shorter than the buffer replaces data with data.Split(0,
                                // read), and the length added to acc is taken from that result.
                                // Example: a 200 KiB file goes out as three 64 KiB chunks and one
                                // of 8 KiB.
                                if (read < CHUNK_SIZE)
                                    data = data.Split(0, read);

                                if (!client.SendFileChunk(ptr, data))
                                    return false;

                                acc += data.Length;
                                ProgressBarPopup.Update((double)acc / totalSize, progressBarMsg);
                            }
                        }
                    }
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Asks the remote side to create a shortcut for the uploaded project, named after the last
        /// segment of the local project folder. Result 0 reports success, 1 and 2 show their own
        /// errors, and any other value shows the unexpected error.
        /// </summary>
        private void ButtonShortCutCreate_Click(object sender, RoutedEventArgs e)
        {
            if (client == null)
                return;

            if (!checkVersion("shortcut"))
                return;

            string projectPath = tbUploadTargetProjectPath.Text;
            string uploadPath = tbUploadLocalProjectPath.Text;

            if (!string.IsNullOrEmpty(projectPath) && !string.IsNullOrEmpty(uploadPath))
            {
                DirectoryInfo localProject = new DirectoryInfo(uploadPath);
                int ret = client.Shortcut(projectPath, localProject.Name);
                if (ret == 0)
                {
                    CustomMessageBox.Show(StringTable.RemoteTools_ShortcutCreated, StringTable.Success, MessageBoxButton.OK);
                }
                else
                {
                    string message = ret == 1 ? StringTable.RemoteTools_ShortcutError_NoProject : ret == 2 ? StringTable.RemoteTools_ShortcutError_NoSupportPlatform : StringTable.RemoteTools_ShortcutError_Unexpected;
                    CustomMessageBox.Show(message, StringTable.RemoteTools_Shortcut, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }


        /// <summary>
        /// Uploads the local project folder. It needs at least one .prj file directly in the folder
        /// and a remote target path. CanUpload returns 1 when the remote folder already exists,
        /// which becomes 0 if the user agrees to overwrite. With 0 the project is zipped and sent
        /// and the web target folder is synced. Results 2 and -1 show messages; other results, a
        /// declined overwrite, or no .prj show nothing.
        /// </summary>
        private void ButtonLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string uploadPath = tbUploadLocalProjectPath.Text;
                if (!string.IsNullOrEmpty(uploadPath) && Directory.Exists(uploadPath))
                {
                    string[] fieldXmlPathInEverySmartViewProject = Directory.GetFiles(uploadPath, "*.prj");

                    // With no .prj file in the folder, nothing is uploaded and no message is
                    // shown.
                    if (fieldXmlPathInEverySmartViewProject.Length > 0)
                    {
                        string projectPath = tbUploadTargetProjectPath.Text;
                        if (!string.IsNullOrEmpty(projectPath))
                        {
                            if (!checkVersion(StringTable.RemoteTools_CheckVersion_Upload))
                                return;

                            DirectoryInfo localProject = new DirectoryInfo(uploadPath);

                            int r = client.CanUpload(projectPath, localProject.Name);

                            if (r == 1 && MessageBox.Show(StringTable.RemoteTools_UploadProject_FolderAlreadyExists, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                r = 0;
                            }

                            if (r == 0)
                            {
                                try
                                {
                                    ProgressBarPopup.Start(StringTable.RemoteTools_UploadingProject, 0, 1, false);
                                    sendSmartViewProject(uploadPath, projectPath, localProject.Name, true);
                                    UpdateWebTargetFolder();
                                }
                                catch (Exception ex)
                                {
                                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Runtime, ex);
                                    MessageBox.Show(StringTable.RemoteTools_UploadProject_UnexpectedError, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                                finally
                                {
                                    ProgressBarPopup.Close();
                                }
                            }
                            else
                            {
                                var errmsg = r == 2 ? StringTable.RemoteTools_UploadProject_RuntimeRunning : r == -1 ? StringTable.RemoteTools_UploadProject_UnexpectedError : null;
                                if (!string.IsNullOrEmpty(errmsg))
                                {
                                    MessageBox.Show(errmsg, StringTable.Question, MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(StringTable.RemoteTools_FileNotFound_Error, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(StringTable.RemoteTools_FileNotFound_Error, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // Exceptions outside the upload block, such as a failure while listing the folder,
                // are only logged.
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Runtime, ex);
            }
        }

        /// <summary>
        /// Zips every file under uploadPath into memory, skipping the Backups and web subfolders,
        /// then sends the archive in pieces through UploadProject. The first half of the progress
        /// bar tracks compression by file count, the second half sending by bytes. It is used for
        /// project upload and, with includeRootFolder false, for sending the exported HTML folder.
        /// </summary>
        private void sendSmartViewProject(string uploadPath, string projectPath, string remoteExternalProjectName_FolderName, bool includeRootFolder)
        {
            // Trailing separators are trimmed before the path is used as the archive root and for
            // the folder name.
            uploadPath = uploadPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            if (!string.IsNullOrEmpty(projectPath) && !string.IsNullOrEmpty(uploadPath) && Directory.Exists(uploadPath))
            {
                // The 4095-byte buffer uses two header bytes for the length of the data that
                // follows. That leaves at most 4093 data bytes per call.
                byte[] buf = new byte[4095];
                string[] filesPath = Directory.GetFiles(uploadPath, "*", SearchOption.AllDirectories);
                string[] fileNames = BackupHelper.GetEntryNames(filesPath, uploadPath, includeRootFolder);

                DirectoryInfo localProject = new DirectoryInfo(uploadPath);
                // The skip prefixes are built from the folder's own name plus Backups or web,
                // joined with the local directory separator.
                string backupsPath = Path.Combine(localProject.Name, "Backups") + Path.DirectorySeparatorChar;
                string webPath = Path.Combine(localProject.Name, "web") + Path.DirectorySeparatorChar;
                //When uploading, we do not copy the backup path, nor the HTML files.
                using (var outStream = new MemoryStream())

                {
                    // leaveOpen is true, so disposing the archive finishes writing the zip while
                    // outStream stays open for sending.
                    using (var archive = new ZipArchive(outStream, ZipArchiveMode.Create, true))
                    {
                        for (int i = 0; i < filesPath.Length; i++)
                        {
                            if (!fileNames[i].StartsWith(backupsPath) && !fileNames[i].StartsWith(webPath))
                            {
                                // For a Unix target, both source paths and entry names are
                                // switched to forward slashes before each entry is added.
                                if (!string.IsNullOrEmpty(platform) && platform.Equals("Unix", StringComparison.OrdinalIgnoreCase))
                                {
                                    filesPath[i] = filesPath[i].Replace("\\", "/");
                                    fileNames[i] = fileNames[i].Replace("\\", "/");
                                }

                                archive.CreateEntryFromFile(filesPath[i], fileNames[i], CompressionLevel.Fastest);
                                // Example: at file 25 of 100 the bar stands at 0.125. Compression
                                // never passes the halfway mark.
                                double porcent = (i / (double)filesPath.Length) * 0.5;
                                string msg = string.Format(StringTable.RemoteTools_ProjectUpload_CompressingProgress, i, filesPath.Length, filesPath[i]);
                                ProgressBarPopup.Update(porcent, msg);
                            }
                        }
                    }

                    // Rewinds so the finished zip can be read back in pieces.
                    outStream.Position = 0;
                    bool cont = false;
                    bool finished = false;

                    var total = outStream.Length;
                    long accu = 0;
                    while (!finished)
                    {
                        // Sending is mapped onto 0.5 to 1.0. Example: 30 KiB sent of 60 KiB in
                        // total gives 0.75.
                        var porcent = (accu / (double)total) * 0.5 + 0.5;
                        var msg = string.Format(StringTable.RemoteTools_ProjectUpload_SendingProgress, accu / 1024, total / 1024);
                        ProgressBarPopup.Update(porcent, msg);

                        // Data is read into the buffer after the two header bytes.
                        int read = outStream.Read(buf, 2, buf.Length - 2);
                        accu += read;

                        // Big-endian length header. Example: reading 4093 bytes stores 15 and 253,
                        // since 15 * 256 + 253 = 4093.
                        buf[0] = (byte)(read >> 8);
                        buf[1] = (byte)(read & 0xFF);

                        // Every piece is sent, including the last one whose header says 0. The
                        // loop ends after a zero-length read or a false result.
                        cont = client.UploadProject(buf, projectPath, remoteExternalProjectName_FolderName);

                        if (read == 0 || !cont)
                        {
                            finished = true;
                        }
                    }
                    // The bar text reports success or a lost connection, depending on the last
                    // send result.
                    ProgressBarPopup.Update(1, cont ? StringTable.RemoteTools_ProjectUpload_Success : StringTable.RedudancyServer_Lost_Communication);

                    // A failed send is written to the runtime log but is not raised to the caller.
                    if (!cont)
                    {
                        var logmessage = string.Format(StringTable.Redundancy_ErrorSendProject, StringTable.RedudancyServer_Lost_Communication);
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Diverse, logmessage);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the uploaded project on the remote side, identified by the target path and the
        /// local folder's name. A nonzero result shows its error text, and only 0 marks the project
        /// as running.
        /// </summary>
        private void ButtonPlayIdentifiedSmartViewProject_Click(object sender, RoutedEventArgs e)
        {
            if (client == null)
                return;

            if (!checkVersion(StringTable.RemoteTools_CheckVersion_Run))
                return;

            var projectPath = tbUploadTargetProjectPath.Text;
            var localPath = tbUploadLocalProjectPath.Text;
            if (!string.IsNullOrEmpty(projectPath) && !string.IsNullOrEmpty(localPath))
            {
                DirectoryInfo localProject = new DirectoryInfo(localPath);
                int r = client.PlayRemote(projectPath, localProject.Name);

                var errmsg = getRunError(r);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    MessageBox.Show(errmsg, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                isProjectRunningValue = r == 0;
                elIsRunning.Fill = isProjectRunningValue ? Brushes.Green : Brushes.Red;
            }
        }

        /// <summary>
        /// Maps remote run results to messages: 1, 2, 3 and -1 have texts. Zero and any other value
        /// give an empty string, which callers treat as no error.
        /// </summary>
        private string getRunError(int r)
        {
            switch (r)
            {
                case 1:
                    return StringTable.RemoteTools_Run_WrongTargetPath;
                case 2:
                    return StringTable.RemoteTools_Run_AnotherRuntimeRunning;
                case 3:
                    return StringTable.RemoteTools_Run_RuntimeNotFound;
                case -1:
                    return StringTable.RemoteTools_Run_UnexpectedError;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// One-second poll on a pool thread. It posts UI updates only when the remote running state
        /// differs from isProjectRunningValue, then stores the new state. This is how a project
        /// stopped by the redundancy button, or started or stopped outside this dialog, is picked
        /// up.
        /// </summary>
        private void RemoteProjectIsFinished(object d)
        {
            if (client == null)
                return;

            var check = client.IsRunningRemote();
            if (check)
            {
                if (!isProjectRunningValue)
                {
                    Dispatcher.BeginInvoke(new Action(client_ProjectRunningStarted));
                }
            }
            else
            {
                if (isProjectRunningValue)
                {
                    Dispatcher.BeginInvoke(new Action(client_ProjectRunningStopped));
                }
            }
            isProjectRunningValue = check;
        }

        /// <summary>
        /// Runs on the UI thread when the poll sees the project start.
        /// </summary>
        private void client_ProjectRunningStarted()
        {
            UpdateRedundancyStatusLabel();
            elIsRunning.Fill = Brushes.Green;
        }

        /// <summary>
        /// Runs on the UI thread when the poll sees the project stop. The raw redundancy status
        /// drops back to MasterSleeping, which maps to Building, and the server info is hidden.
        /// </summary>
        private void client_ProjectRunningStopped()
        {
            TargetRedundancyStatus = StatusOfServer.MasterSleeping;
            ShowRedundancyInfo(false);
            UpdateRedundancyStatusLabel();
            elIsRunning.Fill = Brushes.Red;
        }

        /// <summary>
        /// Stops the remote project and clears the flag at once, so the next poll does not post a
        /// stop transition.
        /// </summary>
        private void ButtonStopIdentifiedSmartViewProject_Click(object sender, RoutedEventArgs e)
        {
            if (client != null)
            {
                client.StopRemote();
                isProjectRunningValue = false;
                elIsRunning.Fill = Brushes.Red;
            }
        }


        /// <summary>
        /// Launches a tool executable from the install folder, passing the host and the remote gRPC
        /// port. Nothing happens when the tool is not installed, no host is set or no client
        /// exists.
        /// </summary>
        private void ButtonDataWatcher_Click(object sender, RoutedEventArgs e)
        {
            if (client == null || string.IsNullOrEmpty(tbHostIp.Text))
                return;

            if (!File.Exists(Paths.AppendInstallPath("DataWatcher.exe")))
                return;

            var grpcPort = client.GetGrpcPort();
            Process.Start(Paths.AppendInstallPath("DataWatcher.exe"), tbHostIp.Text + " " + grpcPort.ToString());
        }
        #endregion

        #region Project Box

        /// <summary>
        /// Syncs the web target folder with the remote project. An empty field is filled from the
        /// remote side; a filled one is pushed to it. Without both project paths the field is
        /// cleared, and without a client nothing changes.
        /// </summary>
        private void UpdateWebTargetFolder()
        {
            if (client != null)
            {
                string projectPath = tbUploadTargetProjectPath.Text;
                string uploadPath = tbUploadLocalProjectPath.Text;
                if (!string.IsNullOrEmpty(projectPath) && !string.IsNullOrEmpty(uploadPath))
                {
                    if (!checkVersion("get web target path"))
                        return;

                    DirectoryInfo localProject = new DirectoryInfo(uploadPath);
                    if (string.IsNullOrEmpty(tbWebTargetFolder.Text))
                    {
                        tbWebTargetFolder.Text = client.GetWebTargetPath(projectPath, localProject.Name);
                    }
                    else
                    {
                        client.SetWebTargetPath(projectPath, localProject.Name, tbWebTargetFolder.Text);
                    }
                    return;
                }
                tbWebTargetFolder.Text = "";
            }
        }

        /// <summary>
        /// Lets the user pick a remote folder for the web export. A changed choice is stored on the
        /// remote side right away.
        /// </summary>
        private void BtnChangeWebTargetFolder_Click(object sender, RoutedEventArgs e)
        {
            if (client != null)
            {
                string projectPath = tbUploadTargetProjectPath.Text;
                string uploadPath = tbUploadLocalProjectPath.Text;
                if (!string.IsNullOrEmpty(projectPath) && !string.IsNullOrEmpty(uploadPath))
                {
                    if (!checkVersion("set web target path"))
                        return;

                    RemoteOpenFileDialog remoteFisOpen = new RemoteOpenFileDialog(client, tbWebTargetFolder.Text, false, false);
                    if (remoteFisOpen.ShowDialog().Value)
                    {
                        if (tbWebTargetFolder.Text != remoteFisOpen.SelectedPath)
                        {
                            tbWebTargetFolder.Text = remoteFisOpen.SelectedPath;

                            DirectoryInfo localProject = new DirectoryInfo(uploadPath);
                            client.SetWebTargetPath(projectPath, localProject.Name, remoteFisOpen.SelectedPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens a picker limited to .gra and .tplt files, starting in the Graphics subfolder of
        /// the local project path. The selection goes into the HTML export field.
        /// </summary>
        private void ButtonGrafFile_Click(object sender, RoutedEventArgs e)
        {
            if (client != null)
            {
                string projectPath = tbUploadTargetProjectPath.Text;
                string uploadPath = tbUploadLocalProjectPath.Text;
                if (!string.IsNullOrEmpty(projectPath) && !string.IsNullOrEmpty(uploadPath))
                {
                    string graphicsfolder = Path.Combine(uploadPath, "Graphics");

                    RemoteOpenFileDialog remoteFisOpen = new RemoteOpenFileDialog(client, graphicsfolder, true, true, new string[] { ".gra", ".tplt" }, true);
                    if (remoteFisOpen.ShowDialog().Value)
                    {
                        if (tbWebToSave.Text != remoteFisOpen.SelectedPath)
                        {
                            tbWebToSave.Text = remoteFisOpen.SelectedPath;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports graphics to HTML and sends the result to the remote web folder. The field may
        /// hold one path or several quoted paths. All paths must contain the open project's path.
        /// The export runs as a task on a StaTaskScheduler with four threads, so the UI stays free
        /// and is updated through the Dispatcher.
        /// </summary>
        private void BtnRunWeb_Click(object sender, RoutedEventArgs e)
        {
            if (client == null)
                return;

            string filePath = tbWebToSave.Text;
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            if (!filePath.Contains(Paths.ProjectPath, StringComparison.InvariantCultureIgnoreCase))
            {
                CustomMessageBox.Show(StringTable.RemoteTool_OpenTheSameProject, StringTable.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (!checkVersion("save in html"))
                return;

            // Wrapping an unquoted path in quotes lets the same regex handle single and multiple
            // paths. Example: C:\p\a.gra becomes "C:\p\a.gra" and gives one match; "C:\p\g"
            // "C:\p\b.tplt" gives two.
            if (!filePath.StartsWith("\""))
            {
                filePath = "\"" + filePath;
            }

            if (!filePath.EndsWith("\""))
            {
                filePath += "\"";
            }

            // The lazy pattern takes the shortest quoted spans from left to right, so each quoted
            // path becomes its own match.
            var regex = new Regex("\".*?\"");
            MatchCollection matches = regex.Matches(filePath);

            var graphicsListForWebFull = new List<string>();
            var graphicsListForWeb = new List<string>();

            foreach (Match match in matches)
            {
                string g = match.Value;
                if (string.IsNullOrEmpty(g))
                {
                    continue;
                }

                if (g.StartsWith("\""))
                {
                    g = g.Substring(1);
                }

                if (g.EndsWith("\""))
                {
                    g = g.Substring(0, g.Length - 1);
                }

                // A folder adds every .gra file below it to the full list and every .tplt file to
                // the template list. A file ending in .gra goes to the full list, and any other
                // existing file to the template list.
                if (Directory.Exists(g))
                {
                    try
                    {
                        graphicsListForWebFull.AddRange(Directory.GetFiles(g, "*.gra", SearchOption.AllDirectories).ToList());
                        graphicsListForWeb.AddRange(Directory.GetFiles(g, "*.tplt", SearchOption.AllDirectories).ToList());

                        continue;
                    }
                    catch (Exception ex)
                    {
                        // A folder that cannot be listed stops the whole export before any work
                        // starts.
                        CustomMessageBox.Show(string.Format(StringTable.RMT_SaveHtml_Folder_Error, g, ex.Message), StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                if (File.Exists(g))
                {
                    if (g.EndsWith(".gra"))
                    {
                        graphicsListForWebFull.Add(g);
                    }
                    else
                    {
                        graphicsListForWeb.Add(g);
                    }
                }
            }
            spWebProgressBar.Visibility = Visibility.Visible;
            tbStatusWeb.Text = StringTable.RemoteTool_PreparingToSaveHtml;

            // From here CTS is non-null, which CanCloseWebHtml and the cancel button treat as an
            // export in progress.
            CTS = new CancellationTokenSource();
            StaTaskScheduler taskScheduler = new StaTaskScheduler(4);
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The temporary RemoteWebHtml folder under the project is deleted first, so
                    // only files from this run are sent.
                    var tempDirectory = Paths.AppendProjectPath("RemoteWebHtml");
                    //Remove folder
                    if (Directory.Exists(tempDirectory))
                        Directory.Delete(tempDirectory, true);

                    GDocument.CopyAllImages(tempDirectory);

                    foreach (string plt in graphicsListForWebFull)
                    {
                        DirectoryInfo plt_DirectoryInfo = new DirectoryInfo(plt);

                        // Status text is set through Dispatcher.Invoke because the task runs off
                        // the UI thread.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            string msg = string.Format(StringTable.RemoteTool_SavingHtml, plt_DirectoryInfo.Name);
                            tbStatusWeb.Text = msg;
                        }));

                        try
                        {
                            SaveWebHtml(tempDirectory, plt, false);
                        }
                        catch (Exception ex)
                        {
                            // Cancellation is rethrown so that it ends the whole export. Other
                            // errors for one graphic are logged as warnings, and the loop moves on
                            // to the next graphic.
                            if (ex is OperationCanceledException)
                                throw;

                            Logger.Log(MessageSeverity.Warning, new MessageData(string.Format(StringTable.SaveHTML_Error, plt, ex.Message), plt));
                        }
                    }

                    foreach (string tplt in graphicsListForWeb)
                    {
                        DirectoryInfo plt_DirectoryInfo = new DirectoryInfo(tplt);

                        Dispatcher.Invoke(new Action(() =>
                        {
                            string msg = string.Format(StringTable.RemoteTool_SavingHtml, plt_DirectoryInfo.Name);
                            tbStatusWeb.Text = msg;
                        }));

                        try
                        {
                            SaveWebHtml(tempDirectory, tplt, true);
                        }
                        catch (Exception ex)
                        {
                            if (ex is OperationCanceledException)
                                throw;

                            Logger.Log(MessageSeverity.Warning, new MessageData(string.Format(StringTable.SaveHTML_Error, tplt, ex.Message), tplt));
                        }
                    }
                    var files = Directory.GetFiles(tempDirectory, "*", SearchOption.AllDirectories);

                    string targetFolder = "";
                    // The target folder is read on the UI thread because it is the text of a
                    // control.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        tbStatusWeb.Text = StringTable.RemoteTool_SendingFilesRemote;
                        targetFolder = tbWebTargetFolder.Text;
                    }));

                    DirectoryInfo upf = new DirectoryInfo(targetFolder);
                    // The export folder is sent with includeRootFolder false, under the name of
                    // the target folder's last segment.
                    sendSmartViewProject(tempDirectory, targetFolder, upf.Name, false);

                    if (Directory.Exists(tempDirectory))
                        Directory.Delete(tempDirectory, true);

                    Dispatcher.Invoke(new Action(() =>
                    {
                        spWebProgressBar.Visibility = Visibility.Collapsed;
                    }));
                }
                catch (Exception)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        spWebProgressBar.Visibility = Visibility.Collapsed;
                    }));
                }
                // Clearing CTS marks the export as finished for CanCloseWebHtml and the cancel
                // button.
                this.CTS = null;
            }, CTS.Token, TaskCreationOptions.None, taskScheduler);
        }

        /// <summary>
        /// Cancels the running export; without one it does nothing.
        /// </summary>
        private void BtnWebProgressBarCancel_Click(object sender, RoutedEventArgs e)
        {
            if (CTS != null)
            {
                CTS.Cancel();
            }
        }

        /// <param name="prefix">initial folder that corresponds to a tmp folder</param>
        private void SaveWebHtml(string prefix, string plt, bool template)
        {
            // Loads one graphic or template through a GEditor and writes its HTML under prefix,
            // passing CTS to SaveHTML. A null or empty path, or a document that is not a
            // GDocument, is skipped.
            if (string.IsNullOrEmpty(plt))
            {
                return;
            }
            var editor = new GEditor(template);
            GDocument grafic = editor.CreateDocument(plt) as GDocument;

            if (grafic == null)
            {
                return;
            }

            // Only full documents get the template web list; templates pass null.
            var templateWebList = template ? null : GDocument.FillTemplateWebList();
            grafic.SaveHTML(prefix, null, null, null, CTS, template, templateWebList);
        }
        #endregion

        #region Get

        /// <summary>
        /// Remote folder picker for the project to download.
        /// </summary>
        private void ButtonExternalFolderDialog_Click(object sender, RoutedEventArgs e)
        {
            RemoteOpenFileDialog remoteFisOpen = new RemoteOpenFileDialog(client, tbDownloadTargetProjectPath.Text, false, false);
            if (remoteFisOpen.ShowDialog().Value)
            {
                if (tbDownloadTargetProjectPath.Text != remoteFisOpen.SelectedPath)
                {
                    tbDownloadTargetProjectPath.Text = remoteFisOpen.SelectedPath;
                    rts.DownloadTargetPath = tbDownloadTargetProjectPath.Text;
                    projectIsDirty = true;
                }
            }
        }

        /// <summary>
        /// Local folder picker for where downloaded projects are placed, with the same start folder
        /// rules as the other local pickers.
        /// </summary>
        private void ButtonLocalFileDownloadDialog_Click(object sender, RoutedEventArgs e)
        {
            if (VistaFolderBrowserDialog.IsVistaFolderDialogSupported)
            {
                VistaFolderBrowserDialog dlg = new VistaFolderBrowserDialog();
                string placeHolderPath = string.IsNullOrEmpty(tbDownloadLocalProjectPath.Text) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "QUAMELIN SmartView" : tbDownloadLocalProjectPath.Text;
                if (!placeHolderPath.EndsWith(Path.DirectorySeparatorChar))
                {
                    placeHolderPath += Path.DirectorySeparatorChar;
                }
                dlg.SelectedPath = placeHolderPath;
                if (dlg.ShowDialog().Value)
                {
                    if (tbDownloadLocalProjectPath.Text != dlg.SelectedPath)
                    {
                        tbDownloadLocalProjectPath.Text = dlg.SelectedPath;
                        rts.DownloadLocalPath = tbDownloadLocalProjectPath.Text;
                        projectIsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Downloads the remote project into a subfolder of the local path named after the remote
        /// folder's last segment. It asks first when that subfolder already holds a .prj file.
        /// Example: remote /srv/Plant and local C:\Work checks C:\Work\Plant.
        /// </summary>
        private void GetIdentifiedSmartViewProjectDialog(object sender, RoutedEventArgs e)
        {
            string localPath = tbDownloadLocalProjectPath.Text;
            string externalPath = tbDownloadTargetProjectPath.Text;
            if (!string.IsNullOrEmpty(localPath) && !string.IsNullOrEmpty(externalPath))
            {
                if (!checkVersion(StringTable.RemoteTools_CheckVersion_Download))
                    return;

                if (client != null)
                {
                    DirectoryInfo externalProject = new DirectoryInfo(externalPath);
                    string localfolderPath = Path.Combine(localPath, externalProject.Name);

                    bool downloadFiles = true;
                    if (Directory.Exists(localfolderPath) && Directory.GetFiles(localfolderPath, "*.prj").Length > 0)
                    {
                        if (MessageBox.Show(StringTable.RemoteTools_Download_FolderAlreadyExists, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        {
                            downloadFiles = false;
                        }
                    }

                    if (downloadFiles)
                    {
                        ProgressBarPopup.Start(StringTable.RemoteTools_DownloadingProject);
                        client.DownloadRemoteProject(localPath, externalPath);
                        ProgressBarPopup.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Local folder picker for files fetched with GetSomeFiles.
        /// </summary>
        private void ButtonGetFilesFileDownload_Click(object sender, RoutedEventArgs e)
        {
            if (VistaFolderBrowserDialog.IsVistaFolderDialogSupported)
            {
                VistaFolderBrowserDialog dlg = new VistaFolderBrowserDialog();
                string placeHolderPath = string.IsNullOrEmpty(tbGetFilesPath.Text) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "QUAMELIN SmartView" : tbGetFilesPath.Text;
                if (!placeHolderPath.EndsWith(Path.DirectorySeparatorChar))
                {
                    placeHolderPath += Path.DirectorySeparatorChar;
                }
                dlg.SelectedPath = placeHolderPath;
                if (dlg.ShowDialog().Value)
                {
                    if (tbGetFilesPath.Text != dlg.SelectedPath)
                    {
                        tbGetFilesPath.Text = dlg.SelectedPath;
                        rts.DownloadGetFilesPath = tbGetFilesPath.Text;
                        projectIsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Splits a selection into file or folder paths. Text starting with a quote is read as
        /// quoted items: the regex takes an empty pair or a quoted run whose last character is not
        /// a backslash. Quotes are trimmed, blanks dropped and duplicates removed by a HashSet.
        /// Example: "a.txt" "b.txt" "a.txt" gives a.txt and b.txt. Text without a leading quote
        /// gives a one-item list, and null or empty text gives an empty list.
        /// </summary>
        private static List<string> fetchFiles(string stringToFetch)
        {
            bool isMultiplePath = !string.IsNullOrEmpty(stringToFetch) && stringToFetch.Contains('"') && stringToFetch.StartsWith('"');

            if (isMultiplePath)
            {
                var regex = new Regex("\"\"|\"(.*?[^\\\\])\"");
                var files = regex.Matches(stringToFetch);

                HashSet<string> ftfF = new HashSet<string>();
                foreach (Match match in files.Cast<Match>())
                {
                    string fileOrFolderPath = match.Value.Trim('"');
                    if (!string.IsNullOrWhiteSpace(fileOrFolderPath))
                        ftfF.Add(fileOrFolderPath);
                }

                return ftfF.ToList();
            }
            else if (!string.IsNullOrEmpty(stringToFetch))
            {
                return new List<string>() { stringToFetch };
            }

            return new List<string>();
        }

        /// <summary>
        /// Lets the user choose remote files, then copies them into the local folder from
        /// tbGetFilesPath. The result is reported with the same messages as sending files.
        /// </summary>
        private void GetSomeFiles(object sender, RoutedEventArgs e)
        {
            if (!checkVersion(StringTable.RemoteTools_CheckVersion_GetFiles))
                return;

            string externalPath = tbGetFilesPath.Text;
            if (string.IsNullOrEmpty(externalPath))
                return;

            RemoteOpenFileDialog remoteFisOpen = new RemoteOpenFileDialog(client, "", true, false);
            if (!remoteFisOpen.ShowDialog().Value)
                return;
            
            List<string> filesNames = fetchFiles(remoteFisOpen.SelectedPath);
            if (filesNames.Count == 0)
                return;

            var ret = client.GetRemoteFiles(externalPath, filesNames);
            string messageBox_Message = ret ? StringTable.RemoteTools_SendFiles_Success : StringTable.RemoteTools_SendFiles_Error;
            string messageBox_Title = ret ? StringTable.Success : StringTable.Error;
            MessageBoxImage messageIcon = ret ? MessageBoxImage.Information : MessageBoxImage.Error;
            CustomMessageBox.Show(messageBox_Message, messageBox_Title, MessageBoxButton.OK, messageIcon);
        }
        #endregion

        #region License

        /// <summary>
        /// Enables the license tab only when connected and sets the key-type radio buttons from the
        /// remote setting. Setting IsChecked raises the Checked handlers, which leave the remote
        /// side alone because its setting already matches.
        /// </summary>
        private void updatePreLicense()
        {
            tiLicense.IsEnabled = isConnected_Value;
            gridLicense.IsEnabled = isConnected_Value;

            if (!isConnected_Value || client == null)
            {
                return;
            }

            if (client.GetIsHardKey())
            {
                rbHardkey.IsChecked = true;
            }
            else
            {
                rbSoftkey.IsChecked = true;
            }
        }

        /// <summary>
        /// Reloads license data from the remote side. It clears the fields, reads pen-drive info
        /// first when a hard key is in use, then walks the returned key/value pairs and finally
        /// colours the status. With no STATUS entry, or one that does not parse, the status stays
        /// DongleNotFound. A null result leaves the loading text shown.
        /// </summary>
        private void UpdateGetLicense()
        {
            if (client == null)
            {
                return;
            }

            clearLicenseFields();

            var isPenDrive = client.GetIsHardKey();
            if (isPenDrive)
            {
                client.GetPenDriveInfo();
            }

            /// 1- Start with some defaults (DongleNotFound)
            elStatusLicense.Fill = Brushes.Red;
            tbStatusLicense.Text = StringTable.License_Loading;
            
            var retInfo = client.GetLicenseInfo();
            if (retInfo != null)
            {
                Status licenseStatus = Status.LMSeats_DongleNotFound;
                foreach (var item in retInfo)
                {
                    // ActivationCode is matched case-sensitively before the switch; every other
                    // key is compared in upper case.
                    if (item.Key == "ActivationCode")
                    {
                        reactivationCode = item.Value;
                        continue;
                    }

                    switch (item.Key.ToUpper())
                    {
                        case "STATUS":
                            // Enum.TryParse accepts either a member name or a numeric string.
                            if (Enum.TryParse(typeof(Status), item.Value, out var status))
                            {
                                licenseStatus = (Status)status;
                            }
                            continue;
                        case "TAGS":
                            tbLicenseFieldTags.Text = item.Value;
                            continue;
                        case "CLIENTS":
                            tbLicenseFieldClients.Text = item.Value;
                            continue;
                        case "TYPE":
                            tbLicenseFieldType.Text = item.Value;
                            continue;
                        case "SERIALNUMBER":
                            tbLicenseFieldSerialNumber.Text = item.Value;
                            continue;
                        case "VERSION":
                            // An empty version falls back to the same 4.0.X.Y placeholder that
                            // clearLicenseFields sets.
                            tbLicenseFieldVersion.Text = string.IsNullOrEmpty(item.Value) ? "4.0.X.Y" : item.Value;
                            continue;
                        case "EDUCATIONAL":
                            // Values that do not parse as a boolean count as false.
                            if (!bool.TryParse(item.Value, out var bEducational))
                            {
                                bEducational = false;
                            }
                            tbLicenseFieldEducational.Visibility = bEducational ? Visibility.Visible : Visibility.Collapsed;
                            continue;
                        case "TRIAL":
                            if (!bool.TryParse(item.Value, out var bIsTrial))
                            {
                                bIsTrial = false;
                            }
                            isTrial_Value = bIsTrial;
                            continue;
                        case "EXPIRATIONCODE":
                        // Both spellings of the key store the same value.
                        case "EXPIRTATIONCODE":
                            trailExipirationCode = item.Value;
                            continue;
                        case "EXPIRATIONDATE":
                            {
                                // The value is read as DateTime ticks. Such a DateTime has
                                // Unspecified kind, which ToLocalTime treats as UTC before
                                // converting to local time.
                                if (long.TryParse(item.Value, out var dateValue))
                                {
                                    trailExpirationDate = new DateTime(dateValue).ToLocalTime();
                                }
                            }
                            // break only leaves the switch, so the loop continues just as with
                            // continue.
                            break;
                        default:
                            continue;
                    }
                }

                ConfigLicenseText(licenseStatus, isPenDrive);
            }
        }

        /// <summary>
        /// Sets the status colour, text, field visibility and trial text for a parsed status.
        /// Unknown values fall into the DongleNotFound branch.
        /// </summary>
        private void ConfigLicenseText(Status status, bool isPenDrive)
        {
            switch (status)
            {
                case Status.LMSeats_DongleNotFound:
                default:
                    {
                        elStatusLicense.Fill = Brushes.Red;
                        tbStatusLicense.Text = isPenDrive ? StringTable.LicenseStatus_NoHardkey : StringTable.LicenseStatus_Unlicensed;
                        spLicenseFields.Visibility = Visibility.Collapsed;
                        tbTrialExpiration.Text = string.Empty;
                        break;
                    }
                case Status.Dongle_LicenseFound:
                    {
                        elStatusLicense.Fill = Brushes.Green;
                        tbStatusLicense.Text = StringTable.LicenseStatus_Dongle;
                        spLicenseFields.Visibility = Visibility.Visible;
                        tbTrialExpiration.Text = string.Empty;
                        break;
                    }
                case Status.Hardkey_DongleNotFound:
                    {
                        elStatusLicense.Fill = Brushes.Red;
                        tbStatusLicense.Text = StringTable.LicenseStatus_Hardkey_NoLicense;
                        spLicenseFields.Visibility = Visibility.Collapsed;
                        tbTrialExpiration.Text = string.Empty;
                        break;
                    }
                case Status.Trial_StatusAvailable:
                    {
                        elStatusLicense.Fill = Brushes.Green;
                        tbStatusLicense.Text = StringTable.LicenseStatus_Activate;
                        spLicenseFields.Visibility = Visibility.Visible;
                        tbTrialExpiration.Text = string.Empty;
                        break;
                    }
                case Status.Trial_LicenseFound:
                case Status.Trial_LicenseValid:
                    {
                        // Trial colouring: orange when expiry is within five days, yellow when it
                        // is further off, red when no date is known. Example: for an expiry three
                        // days away, now plus five days is past it, so the colour is orange.
                        if (trailExpirationDate.HasValue)
                        {
                            DateTime exp = trailExpirationDate.Value;
                            if (DateTime.Now.AddDays(5) > exp)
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
                        tbStatusLicense.Text = StringTable.LicenseStatus_Trial;
                        spLicenseFields.Visibility = Visibility.Visible;
                        tbTrialExpiration.Text = trailExpirationDate.HasValue ? StringTable.LicenseRegister_Expires + trailExpirationDate.ToString() : "";
                        break;
                    }
                case Status.Trial_LicenseAlreadyExpired:
                    {
                        elStatusLicense.Fill = Brushes.Red;
                        tbStatusLicense.Text = StringTable.LicenseStatus_TrialExpired;
                        spLicenseFields.Visibility = Visibility.Collapsed;
                        tbTrialExpiration.Text = trailExpirationDate.HasValue ? StringTable.LicenseRegister_Expired + trailExpirationDate.ToString() : "";
                        break;
                    }
                case Status.Blocked:
                    {
                        elStatusLicense.Fill = Brushes.Red;
                        tbStatusLicense.Text = StringTable.LicenseStatus_Deactivated;
                        spLicenseFields.Visibility = Visibility.Visible;
                        tbTrialExpiration.Text = string.Empty;
                        break;
                    }
            }
        }

        /// <summary>
        /// Resets the visible license fields before a reload. The reactivation code, trial flag and
        /// expiry fields are left unchanged.
        /// </summary>
        private void clearLicenseFields()
        {
            tbLicenseFieldTags.Text = "";
            tbLicenseFieldClients.Text = "";
            tbLicenseFieldType.Text = "";
            tbLicenseFieldSerialNumber.Text = "";
            tbLicenseFieldEducational.Visibility = Visibility.Collapsed;
            tbLicenseFieldVersion.Text = "4.0.X.Y";
        }
        #endregion

        #region Event Handler

        #region License
        /// <summary>
        /// Request a license status refresh
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        public void Refresh_Click(object sender, RoutedEventArgs e)
        {
            UpdateGetLicense();
        }

        /// <summary>
        /// Chooses the folder for the request file. The file name is always license.code, and the
        /// Desktop is used when the field is empty.
        /// </summary>
        private void ButtonLicenseOutputFolder_Click(object sender, RoutedEventArgs e)
        {
            if (tbOutputPath.Text == "")
            {
                tbOutputPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + Path.DirectorySeparatorChar + "license.code";
            }

            if (VistaFolderBrowserDialog.IsVistaFolderDialogSupported)
            {
                string placeHolderPath = Path.GetDirectoryName(tbOutputPath.Text);
                VistaFolderBrowserDialog dlg = new VistaFolderBrowserDialog();
                dlg.SelectedPath = placeHolderPath;
                if (dlg.ShowDialog(this).Value)
                {
                    tbOutputPath.Text = dlg.SelectedPath + Path.DirectorySeparatorChar + "license.code";
                }
            }
        }


        /// <summary>
        /// Writes the remote license request number into the chosen file, replacing any existing
        /// file. A request number equal to the text DongleNotFound is treated as no hard key, and
        /// nothing is written.
        /// </summary>
        private void ButtonLicense_Click(object sender, RoutedEventArgs e)
        {
            if (!checkVersion(StringTable.RemoteTools_CheckVersion_GenerateHardwareFile))
                return;

            if (!string.IsNullOrEmpty(tbOutputPath.Text) && client != null)
            {
                string licenseRequestNumber = client.GetRequestNumber();
                if (licenseRequestNumber == "DongleNotFound")
                {
                    CustomMessageBox.Show(StringTable.LicenseCode_Error_NoHardkey, StringTable.Error);
                    return;
                }

                if (File.Exists(tbOutputPath.Text))
                {
                    File.Delete(tbOutputPath.Text);
                }

                if (!File.Exists(tbOutputPath.Text))
                {
                    using (StreamWriter sw = File.CreateText(tbOutputPath.Text))
                    {
                        sw.WriteLine(licenseRequestNumber);
                    }
                }

                CustomMessageBox.Show(StringTable.License_JalleTixCode_Success, StringTable.Success);
            }
        }

        /// <summary>
        /// Picks a license or reactivation file; the filter depends on whether the remote license
        /// is blocked.
        /// </summary>
        private void ButtonLicenseBrowse_Click(object sender, RoutedEventArgs e)
        {
            if (client != null)
            {
                OpenFileDialog saveFileDialog = new OpenFileDialog();
                if (client.GetLicenseStatus() == (int)Status.Blocked)
                {
                    saveFileDialog.Filter = StringTable.License_FilterReactivation;
                }
                else
                {
                    saveFileDialog.Filter = StringTable.License_FilterLicense;
                }

                var dialog = saveFileDialog.ShowDialog();
                if (dialog.HasValue && dialog.Value)
                {
                    tbLicense.Text = saveFileDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Sends the chosen license file's bytes for validation. If the license is not blocked and
        /// one already exists, the user must confirm replacing it. A result of 1 shows the dongle
        /// warning. The license view is reloaded after every validation attempt.
        /// </summary>
        private void ButtonLicenseActivate_Click(object sender, RoutedEventArgs e)
        {
            if (client != null)
            {
                var path = tbLicense.Text;
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    if (client.GetLicenseStatus() != (int)Status.Blocked && client.HasLicense() &&
                        CustomMessageBox.Show(StringTable.License_AlreadyFound, StringTable.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        return;
                    }

                    byte[] data = File.ReadAllBytes(path);

                    if (client.ValidateLicense(data) == 1)
                    {
                        System.Windows.MessageBox.Show(StringTable.License_Validate_Error_DongleNotFound, StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    UpdateGetLicense();
                }
            }
        }

        /// <summary>
        /// A null IsChecked counts as unchecked and hides the advanced group.
        /// </summary>
        private void Advanced_Click(object sender, RoutedEventArgs e)
        {
            gbAdvanced.Visibility = ((tbAdvanced.IsChecked ?? false) == true) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Chooses the folder for the deactivation code file, whose name is fixed; the Desktop is
        /// used when the field is empty.
        /// </summary>
        private void ButtonLicenseOutputBlockFolder_Click(object sender, RoutedEventArgs e)
        {
            if (VistaFolderBrowserDialog.IsVistaFolderDialogSupported)
            {
                if (tbOutputBlockPath.Text == "")
                {
                    tbOutputBlockPath.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "QuamelinSmartViewDeactivateLicenseCode.code");
                }

                VistaFolderBrowserDialog dlg = new VistaFolderBrowserDialog();
                string placeHolderPath = Path.GetDirectoryName(tbOutputBlockPath.Text);
                dlg.SelectedPath = placeHolderPath;
                if (dlg.ShowDialog().Value)
                {
                    tbOutputBlockPath.Text = Path.Combine(dlg.SelectedPath, "QuamelinSmartViewDeactivateLicenseCode.code");
                }
            }
        }

        /// <summary>
        /// Deactivates the remote license and writes the returned code to the chosen file. An
        /// already blocked license skips the confirmation, so the code can be written again; the
        /// button text then offers to regenerate the file.
        /// </summary>
        private void ButtonBlock_Click(object sender, RoutedEventArgs e)
        {
            if (client != null)
            {
                var path = tbOutputBlockPath.Text;
                if (!string.IsNullOrEmpty(path))
                {
                    var deactivateMessage = client.GetLicenseStatus() == (int)Status.Blocked ? MessageBoxResult.Yes : CustomMessageBox.Show(Window.GetWindow(this), StringTable.License_Deactivate_Confirm, StringTable.License_Deactivate, MessageBoxButton.YesNo, MessageBoxImage.Warning);

                    if (deactivateMessage == MessageBoxResult.Yes)
                    {
                        var text = client.BlockLicense(true);
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }

                        if (!File.Exists(path))
                        {
                            using (StreamWriter sw = File.CreateText(path))
                            {
                                sw.WriteLine(text);
                            }

                            btnBlock.Content = StringTable.LicenseRegister_Advanced_Regenerate_File;
                            UpdateGetLicense();

                            var message = string.Format(StringTable.License_Deactivate_Code, Paths.AppendInstallPath(path));
                            CustomMessageBox.Show(Window.GetWindow(this), message, StringTable.License_Deactivate, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switches the remote key type only when it differs, so checking the button from code in
        /// updatePreLicense causes no remote change.
        /// </summary>
        private void RbSoftkey_Checked(object sender, RoutedEventArgs e)
        {
            if (client != null && client.GetIsHardKey())
            {
                client.SetIsHardKey(false);
                UpdateGetLicense();
            }
        }

        /// <summary>
        /// Same rule as the soft-key handler. Switching to a hard key also reads the pen-drive info
        /// before reloading.
        /// </summary>
        private void RbHardkey_Checked(object sender, RoutedEventArgs e)
        {
            if (client != null)
            {
                if (!client.GetIsHardKey())
                {
                    client.SetIsHardKey(true);
                    client.GetPenDriveInfo();
                    UpdateGetLicense();
                }
            }
        }

        #endregion

        #region Logging

        private void updateLogsTab()
        {
            tiLogs.IsEnabled = isConnected_Value;
            gridLogs.IsEnabled = isConnected_Value;
        }

        #region Logger Update

        /// <summary>
        /// Starts polling runtime messages once a second, replacing any earlier poll timer.
        /// </summary>
        private void ButtonShowAllToCopy(object sender, RoutedEventArgs e)
        {
            UpdateLoggerContinously();
            if (timerLoggerContinously != null)
            {
                timerLoggerContinously.Dispose();
            }

            timerLoggerContinously = new Timer(UpdateRuntimeLogger, null, 1000, 1000);
        }

        /// <summary>
        /// Stops the runtime message poll after refreshing the checkbox label.
        /// </summary>
        private void ButtonHideAllToCopy(object sender, RoutedEventArgs e)
        {
            UpdateLoggerContinously();
            if (timerLoggerContinously != null)
            {
                timerLoggerContinously.Dispose();
                timerLoggerContinously = null;
            }
        }

        /// <summary>
        /// Timer callback that pulls queued runtime messages from the remote side. It runs only
        /// while a project is running and skips the tick when another tick still holds the lock.
        /// Only Command messages go to the runtime callback on the UI thread, and then the logger
        /// window is refreshed.
        /// </summary>
        private void UpdateRuntimeLogger(object d)
        {
            if (!isProjectRunningValue || client == null || !Monitor.TryEnter(syncDownloadLogsObject))
            {
                return;
            }

            // The lock object is copied because Dispose sets the field to null. Exit must release
            // the same object that was entered.
            var syncObject = syncDownloadLogsObject;
            try
            {
                MessageData[] messages = client.getMessages();
                // When logging is paused or no callback is registered, the fetched batch is
                // dropped.
                if (messages == null || LogHelper.PauseLog || MessageData.RuntimeMessageCallback == null)
                {
                    return;
                }

                foreach (MessageData msg in messages)
                {
                    if (msg.m_Type == MessageType.Command)
                    {
                        Dispatcher.BeginInvoke(delegate ()
                        {
                            MessageData.RuntimeMessageCallback(msg);
                        });
                    }
                }
                MessageData.RuntimeLoggerShowCallback?.Invoke();

                Dispatcher.BeginInvoke(delegate ()
                {
                    logWindow.RefreshWindow();
                });
            }
            finally
            {
                Monitor.Exit(syncObject);
            }
        }

        /// <summary>
        /// Handler for the static runtime-logger update event; it asks the client to refresh when a
        /// client exists.
        /// </summary>
        private void LogsUpdate()
        {
            if (isConnected_Value && client == null)
                return;

            client?.UpdateRuntimeLogger();
        }

        private void UpdateLoggerPauseStatus()
        {
            UpdateLoggerContinously();
        }

        /// <summary>
        /// Adds the paused suffix to the checkbox text only when logging is paused and the checkbox
        /// is checked.
        /// </summary>
        private void UpdateLoggerContinously()
        {
            if (LogHelper.PauseLog)
            {
                if (ckbLoggerActive.IsChecked.Value)
                {
                    ckbLoggerActive.Content = StringTable.RemoteTools_Active + StringTable.DockPaused;
                }
                else
                {
                    ckbLoggerActive.Content = StringTable.RemoteTools_Active;
                }
            }
            else
            {
                ckbLoggerActive.Content = StringTable.RemoteTools_Active;
            }
        }
        #endregion
        #endregion

        #region Mult-Redundancy UI Redundancy

        /// <summary>
        /// Opens the redundancy client against the host field and the redundancy port field. When
        /// the field is not a number, the default gRPC server port is used. Any earlier client is
        /// closed first.
        /// </summary>
        public void OpenRedundancyClient()
        {
            masterClient?.Close();
            string iP = tbHostIp.Text ?? "localhost";

            var hostPort = int.TryParse(tbRedundancyTargetPort.Text, out var redundancy) ? redundancy : SmartViewPorts.GrpcServerPort;
            masterClient = new MasterListenerClientHelper(iP, hostPort);
        }

        private string GetRedundancyPort()
        {
            return client.GetRedundancyPort();
        }

        private string GetRedundancyProjectsPath()
        {
            return client.GetRedundancyProjectsPath();
        }

        private string GetRedundancyLoggerPath()
        {
            return client.GetRedundancyLoggerPath();
        }

        /// <summary>
        /// Called through Task.Run from UpdateRedundancyTimer, which has already checked that
        /// masterClient is set.
        /// </summary>
        private StatusOfServer GetServerStatus()
        {
            return masterClient.ServerStatus(3000);
        }

        /// <summary>
        /// Returns null when there is no redundancy client; UpdateRunStopState treats null as not
        /// running.
        /// </summary>
        private object[] GetRunningProjectInfo()
        {
            return masterClient?.GetRunningProjectInfo();
        }

        /// <summary>
        /// Remote redundancy port. It reads as empty while disconnected, and writes are sent on and
        /// announced through PropertyChanged only while connected.
        /// </summary>
        public string RedundancyPort
        {
            get
            {
                if (!isConnected_Value || client == null)
                    return string.Empty;

                return client.GetRedundancyPort();
            }
            set
            {
                if (isConnected_Value && client != null)
                {
                    client.SetRedundancyPort(value);
                    OnPropertyChanged(nameof(RedundancyPort));
                }
            }
        }
        StatusOfRedundancy redundancyStatus;
        /// <summary>
        /// Redundancy status for Layout
        /// </summary>
        public StatusOfRedundancy RedundancyStatus
        {
            get
            {
                return redundancyStatus;
            }
            // Toggle is raised as well, because it is derived from this status.
            protected set
            {
                redundancyStatus = value;
                OnPropertyChanged(nameof(RedundancyStatus));
                OnPropertyChanged(nameof(Toggle));
            }
        }

        StatusOfServer targetRedundancyStatusValue;

        /// <summary>
        /// Redundancy raw status
        /// </summary>
        public StatusOfServer TargetRedundancyStatus
        {
            get
            {
                return targetRedundancyStatusValue;
            }
            // Every raw status write recomputes the layout status, so the two values always agree.
            set
            {
                targetRedundancyStatusValue = value;
                RedundancyStatus = MapToRedundancyStatus(targetRedundancyStatusValue);
            }
        }

        /// <summary>
        /// False only while the mapped status is Building, for example while the master is
        /// sleeping.
        /// </summary>
        public bool Toggle
        {
            get
            {
                return RedundancyStatus != StatusOfRedundancy.Building;
            }
        }

        /// <summary>
        /// MasterSleeping and any unlisted value map to Building, MasterAlone to
        /// AloneWithoutLogger, Phantom to Redundant and Master to Party.
        /// </summary>
        private StatusOfRedundancy MapToRedundancyStatus(StatusOfServer startStatus)
        {
            switch (startStatus)
            {
                case StatusOfServer.MasterSleeping:
                    return StatusOfRedundancy.Building;

                case StatusOfServer.MasterAlone:
                    return StatusOfRedundancy.AloneWithoutLogger;

                case StatusOfServer.Phantom:
                    return StatusOfRedundancy.Redundant;

                case StatusOfServer.Master:
                    return StatusOfRedundancy.Party;

                default:
                    return StatusOfRedundancy.Building;
            }
        }

        /// <summary>
        /// The handler is copied first, so an unsubscribe between the check and the call cannot
        /// leave it null.
        /// </summary>
        private void OnPropertyChanged(params string[] propertyNames)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                foreach (string propertyName in propertyNames)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
        #endregion

        #region Mult-Redundancy Close Open connection

        /// <summary>
        /// Starts redundancy on the remote side when no project is running; otherwise it stops the
        /// running project.
        /// </summary>
        private void runStopRedundancy_Click(object sender, RoutedEventArgs e)
        {
            if (!isProjectRunningValue)
            {
                if (client != null)
                {
                    if (!checkVersion(StringTable.RemoteTools_CheckVersion_Run))
                        return;

                    // The redundancy client is opened when missing, or rebuilt when the port typed in
                    // differs from the one it was opened with. A non-numeric field keeps the current client.
                    if (masterClient == null || (int.TryParse(tbRedundancyTargetPort.Text, out var redundancyPort) && masterClient.Port != redundancyPort))
                    {
                        OpenRedundancyClient();
                    }

                    // Only result 0 marks the project as running. A nonzero result is logged and
                    // shown before the started entry is logged.
                    var r = client.RunRedundancyRemote();
                    var errmsg = getRunError(r);
                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        SendRedundancyLog(string.Format(StringTable.RedundancyServer_Failed, errmsg));
                        MessageBox.Show(errmsg, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    SendRedundancyLog(StringTable.RedundancyServer_Started);
                    isProjectRunningValue = r == 0;
                }
            }
            else
            {
                if (client != null)
                {
                    // The running flag is not changed here; RemoteProjectIsFinished clears it on
                    // its next tick.
                    client.StopRemote();
                    if (isRedundancyRunning)
                    {
                        SendRedundancyLog(StringTable.RedundancyServer_Stopped);
                    }
                }
            }
        }

        /// <summary>
        /// Redundancy poll on a pool thread. It returns at once when no project runs, another run
        /// is in progress or there is no redundancy client. Status and project info are fetched
        /// through Task.Run, then UpdateRunStopState applies them on the UI thread. The guard is
        /// cleared at the end or on any exception.
        /// </summary>
        private async void UpdateRedundancyTimer(object d)
        {
            try
            {
                if (!isProjectRunningValue || redundacyRunning || masterClient == null)
                {
                    return;
                }

                redundacyRunning = true;
                // The previous status is kept so that UpdateRunStopState can log a change.
                var oldStatus = TargetRedundancyStatus;

                TargetRedundancyStatus = masterClient == null ? StatusOfServer.MasterSleeping : await Task.Run(() => GetServerStatus());
                object[] runningProjectInfo = await Task.Run(() => GetRunningProjectInfo());

                await Dispatcher.BeginInvoke(new Action(() => UpdateRunStopState(oldStatus, runningProjectInfo)));
                redundacyRunning = false;
            }
            catch
            {
                redundacyRunning = false;
            }
        }

        /// <summary>
        /// Updates the run/stop button and status label, then reads element 0 of the server info as
        /// a boolean to decide whether redundancy is running. While running it refreshes the server
        /// display, logs status changes and shows the info only for Master or Phantom. Otherwise it
        /// hides the info and reloads the redundancy settings. Exceptions are swallowed, leaving
        /// the UI as far as it got.
        /// </summary>
        private void UpdateRunStopState(StatusOfServer previousStatus, object[] serverInfo)
        {
            try
            {
                RunStopRedundancy.Content = isProjectRunningValue ? StringTable.RedundancyServer_btnStop : StringTable.RedundancyServer_btnRun;
                UpdateRedundancyStatusLabel();

                // bool.TryParse ignores case. Example: element 0 of true or "True" counts as
                // running; null, an empty array or "False" does not.
                isRedundancyRunning = serverInfo != null && serverInfo.Length > 0
                    && bool.TryParse(serverInfo[0]?.ToString(), out var check) && check;

                if (isRedundancyRunning)
                {
                    updateRunningProjectInfo(TargetRedundancyStatus, serverInfo);
                    // Changes into Loading or StandBy are not logged. Example: Master to Phantom
                    // logs one entry, while MasterAlone to Loading logs none.
                    if (previousStatus != TargetRedundancyStatus && TargetRedundancyStatus != StatusOfServer.Loading && TargetRedundancyStatus != StatusOfServer.StandBy)
                    {
                        SendRedundancyLog(string.Format(StringTable.RedundancyServer_StatusChange, RedundancyHelper.Localize(previousStatus), RedundancyHelper.Localize(TargetRedundancyStatus)));
                    }
                    bool isRedundancyRunningUI = isProjectRunningValue &&
                        (TargetRedundancyStatus == StatusOfServer.Master || TargetRedundancyStatus == StatusOfServer.Phantom);
                    ShowRedundancyInfo(isRedundancyRunningUI);
                }
                else
                {
                    ShowRedundancyInfo(false);
                    updateRedundanceyRunningStatus();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts a viewer executable from the install folder in redundancy mode with the host and
        /// the redundancy port, if it is installed.
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            string redundancyBinFile = Paths.AppendInstallPath("Viewer.exe");
            if (File.Exists(redundancyBinFile))
            {
                Process.Start(redundancyBinFile, tbHostIp.Text + " " + tbRedundancyTargetPort.Text + " redundancy");
            }
        }
        #endregion

        #region Mult-Redundancy - Running - Server 1 / Server 2

        /// <summary>
        /// Shows the server info, enables its buttons and labels the run button as Stop; false does
        /// the opposite.
        /// </summary>
        private void ShowRedundancyInfo(bool running)
        {
            if (running)
            {
                gridInfo.Visibility = Visibility.Visible;
                spButtons.IsEnabled = true;
                RunStopRedundancy.Content = StringTable.RedundancyServer_btnStop;
                return;
            }

            gridInfo.Visibility = Visibility.Collapsed;
            spButtons.IsEnabled = false;
            RunStopRedundancy.Content = StringTable.RedundancyServer_btnRun;
        }

        /// <summary>
        /// Fills the two server names from elements 2 and 3 of the info array, which must have at
        /// least six elements. Comparing the host field with server 1 shows which ellipse is this
        /// machine. As Phantom it is blue and the other light green; as Master it is light green
        /// and the partner blue when element 5 parses to the Phantom value, red otherwise. Other
        /// statuses change only the names.
        /// </summary>
        private void updateRunningProjectInfo(StatusOfServer status, object[] runningProjectInfo)
        {
            if (runningProjectInfo == null || runningProjectInfo.Length <= 5)
                return;

            tbServer1.Text = runningProjectInfo[2]?.ToString();
            tbServer2.Text = runningProjectInfo[3]?.ToString();

            if (status == StatusOfServer.Phantom)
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
            else if (status == StatusOfServer.Master)
            {
                Brush partnerBrush = runningProjectInfo[5] != null && int.TryParse(runningProjectInfo[5].ToString(), out var partnerStatus) && partnerStatus == (int)StatusOfServer.Phantom
                    ? Brushes.Blue
                    : Brushes.Red;

                if (tbHostIp.Text == tbServer1.Text)
                {
                    elServer1.Fill = Brushes.LightGreen;
                    elServer2.Fill = partnerBrush;
                }
                else
                {
                    elServer1.Fill = partnerBrush;
                    elServer2.Fill = Brushes.LightGreen;
                }
            }
        }

        /// <summary>
        /// Picks the colour for the current raw status and posts the text and colour update through
        /// the Dispatcher, so it can be called from any thread.
        /// </summary>
        private void UpdateRedundancyStatusLabel()
        {
            Brush brush;
            switch (TargetRedundancyStatus)
            {
                case StatusOfServer.Master:
                    brush = Brushes.LightGreen;
                    break;
                case StatusOfServer.MasterAlone:
                    brush = Brushes.Yellow;
                    break;
                case StatusOfServer.Phantom:
                    brush = Brushes.Blue;
                    break;
                default:
                    brush = Brushes.Red;
                    break;
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                lblStatus.Content = RedundancyStatus.ToString();
                elRunningRedundancy.Fill = brush;
            }));
        }

        /// <summary>
        /// Shows and starts the blinking banner, or hides it and stops the animation. sb is null
        /// after Dispose, hence the null checks.
        /// </summary>
        private void AskForConnectionLost(bool show)
        {
            if (show)
            {
                tbConnectionLost.Visibility = Visibility.Visible;
                sb?.Begin(tbConnectionLost);
            }
            else
            {
                tbConnectionLost.Visibility = Visibility.Collapsed;
                sb?.Stop();
            }
            tbConnectionLost.UpdateLayout();
        }

        /// <summary>
        /// Compares the remote version with the local one. On a mismatch it writes the message to
        /// the redundancy log and asks the user; only No cancels the operation. Matching versions
        /// pass without a prompt.
        /// </summary>
        private bool checkVersion(string errorPrefix)
        {
            if (remoteVersion != ConfigSuite.Configuration.Version.JalleTixVersion)
            {
                var str = string.Format(StringTable.RemoteTools_CheckVersion, errorPrefix);
                SendRedundancyLog(str);
                if (MessageBox.Show(str, StringTable.Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Remote folder picker for the redundancy project path; a changed value is sent to the
        /// remote side at once.
        /// </summary>
        private void ChangeRedundancyProjectPath_ClickAsync(object sender, RoutedEventArgs e)
        {
            if (client != null)
            {
                RemoteOpenFileDialog remoteFisOpen = new RemoteOpenFileDialog(client, tbRedundancyTargetProjectPath.Text, false, false);
                if (remoteFisOpen.ShowDialog().Value)
                {
                    if (tbRedundancyTargetProjectPath.Text != remoteFisOpen.SelectedPath)
                    {
                        tbRedundancyTargetProjectPath.Text = remoteFisOpen.SelectedPath;
                        client.SetRedundancyProjectPath(tbRedundancyTargetProjectPath.Text);
                    }
                }
            }
        }

        /// <summary>
        /// Remote folder picker for the redundancy logger path; a changed value is sent to the
        /// remote side at once.
        /// </summary>
        private void ChangeRedundancyLoggerPath_ClickAsync(object sender, RoutedEventArgs e)
        {
            if (client != null)
            {
                RemoteOpenFileDialog remoteFisOpen = new RemoteOpenFileDialog(client, tbRedundancyTargetLoggerPath.Text, false, false);
                if (remoteFisOpen.ShowDialog().Value)
                {
                    if (tbRedundancyTargetLoggerPath.Text != remoteFisOpen.SelectedPath)
                    {
                        tbRedundancyTargetLoggerPath.Text = remoteFisOpen.SelectedPath;
                        client.SetRedundancyLoggerPath(tbRedundancyTargetLoggerPath.Text);
                    }
                }
            }
        }

        #endregion

        #region Mult-Logger

        /// <summary>
        /// Adds the message at the top of the local grid and sends it to the remote side to be
        /// saved. A client must exist.
        /// </summary>
        public void SendRedundancyLog(string message)
        {
            RedundancyLoggerItem loggerItem = new RedundancyLoggerItem(message);
            logsToDownload.Insert(0, loggerItem);
            client.SendRedundancyLogToBeSaved(message);
        }

        /// <summary>
        /// Clears only the local list.
        /// </summary>
        private void ClearLogger_Click(object sender, RoutedEventArgs e)
        {
            logsToDownload.Clear();
        }
        #endregion
        #endregion

        #region Common
        /// <summary>
        /// OK button. It stops if an export runs and the user declines to cancel it, saves the
        /// settings only when something changed, then disposes and closes. Dispose has already
        /// removed the Closing handler, so Close does not run it again.
        /// </summary>
        private void doOkClicked(object sender, RoutedEventArgs e)
        {
            if (!CanCloseWebHtml())
                return;

            if (projectIsDirty)
            {
                ProjectSettingsHandler.saveProjectSettings();
            }
            Dispose();
            Close();
        }
        #endregion

        #region Mult-Redundancy - Server 1 / Server 2
        /// <summary>
        /// Enables the redundancy tab when connected, then reads the port and both paths from the
        /// remote side through Task.Run, one after the other. As async void called on the UI
        /// thread, the assignments after each await run on the UI thread after UpdateStatus has
        /// returned. It ends by hiding the server info and resetting the raw status to
        /// MasterSleeping.
        /// </summary>
        private async void updateRedundanceyRunningStatus()
        {
            tiRedundancy.IsEnabled = isConnected_Value;
            gridRedundancy.IsEnabled = isConnected_Value;

            if (!isConnected_Value || client == null || masterClient == null)
                return;

            tbRedundancyTargetPort.Text = await Task.Run(() => GetRedundancyPort());
            tbRedundancyTargetProjectPath.Text = await Task.Run(() => GetRedundancyProjectsPath());
            tbRedundancyTargetLoggerPath.Text = await Task.Run(() => GetRedundancyLoggerPath());

            ShowRedundancyInfo(false);
            TargetRedundancyStatus = StatusOfServer.MasterSleeping;
        }
        #endregion Mult-Redundancy - Server 1 / Server 2

        /// <summary>
        /// Standard dispose pattern: releases managed resources and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool disposedValue;
        /// <summary>
        /// Runs once, guarded by disposedValue. Disconnection is called only when connected, so the
        /// clients are released again further down in case one exists without a connection. The
        /// static LogWindow events are unregistered because they would otherwise keep this window
        /// reachable.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The project-running poll is stopped before the client it polls is released.
                    if (timerIsRemoteLocalRunning != null)
                    {
                        timerIsRemoteLocalRunning.Dispose();
                        timerIsRemoteLocalRunning = null;
                    }
                    if (isConnected_Value)
                    {
                        Disconnection();
                    }

                    if (sb != null)
                    {
                        sb.Stop();
                        sb = null;
                    }

                    logWindow.UnregisterStaticEvents();
                    LogWindow.UnregisterUpdateRuntimeLoggerEvent(LogsUpdate);
                    LogWindow.PauseChangedEvent -= UpdateLoggerPauseStatus;
                    tabControl.SelectionChanged -= TabControl_SelectionChanged;
                    this.Closing -= Close;

                    if (client != null)
                    {
                        client.Dispose();
                        client = null;
                    }

                    if (masterClient != null)
                    {
                        masterClient.Close();
                        masterClient = null;
                    }

                    syncDownloadLogsObject = null;
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Save some configurations
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void updatedConfigurationField_LostFocus(object sender, RoutedEventArgs e)
        {
            // Copies an edited field into the settings when it differs and marks them dirty,
            // choosing the case by control name. A new host drops both clients and a new port only
            // the tools client, so the next connect uses the new values. A redundancy port change
            // reopens the redundancy client only when one was open.
            if (sender is TextBox item)
            {
                switch (item.Name)
                {
                    case nameof(tbHostIp):
                        {
                            if (rts.TargetHost != item.Text)
                            {
                                if (client != null)
                                {
                                    client.Dispose();
                                    client = null;
                                }
                                if (masterClient != null)
                                {
                                    masterClient.Close();
                                    masterClient = null;
                                }
                                rts.TargetHost = item.Text;
                                projectIsDirty = true;
                            }
                            break;
                        }
                    case nameof(tbHostPort):
                        {
                            if (rts.TargetPort != item.Text)
                            {
                                if (client != null)
                                {
                                    client.Dispose();
                                    client = null;
                                }
                                rts.TargetPort = item.Text;
                                projectIsDirty = true;
                            }
                            break;
                        }
                    case nameof(tbHostUser):
                        {
                            if (rts.TargetUser != item.Text)
                            {
                                rts.TargetUser = item.Text;
                                projectIsDirty = true;
                            }
                            break;
                        }
                    // Debug - Install Log
                    case nameof(tbLogsPath):
                        {
                            if (rts.InstallLogPath != item.Text)
                            {
                                rts.InstallLogPath = item.Text;
                                projectIsDirty = true;
                            }
                            break;
                        }
                    // Project
                    case nameof(tbUploadLocalProjectPath):
                        {
                            if (rts.UploadLocalPath != item.Text)
                            {
                                rts.UploadLocalPath = item.Text;
                                projectIsDirty = true;
                            }
                            break;
                        }
                    case nameof(tbUploadTargetProjectPath):
                        {
                            if (rts.UploadTargetPath != item.Text)
                            {
                                rts.UploadTargetPath = item.Text;
                                projectIsDirty = true;
                            }
                            break;
                        }
                    case nameof(tbSendFilesPath):
                        {
                            if (rts.UploadSendFilesPath != item.Text)
                            {
                                rts.UploadSendFilesPath = item.Text;
                                projectIsDirty = true;
                            }
                            break;
                        }
                    case nameof(tbDownloadTargetProjectPath):
                        {
                            if (rts.DownloadTargetPath != item.Text)
                            {
                                rts.DownloadTargetPath = item.Text;
                                projectIsDirty = true;
                            }
                            break;
                        }
                    case nameof(tbDownloadLocalProjectPath):
                        {
                            if (rts.DownloadLocalPath != item.Text)
                            {
                                rts.DownloadLocalPath = item.Text;
                                projectIsDirty = true;
                            }
                            break;
                        }
                    case nameof(tbGetFilesPath):
                        {
                            if (rts.DownloadGetFilesPath != item.Text)
                            {
                                rts.DownloadGetFilesPath = item.Text;
                                projectIsDirty = true;
                            }
                            break;
                        }
                    // Mult-Redundancy
                    case nameof(tbRedundancyTargetPort):
                        {
                            if (masterClient != null)
                            {
                                masterClient.Close();
                                masterClient = null;
                                OpenRedundancyClient();
                            }
                            break;
                        }
                }
            }
            else
            {
                // PasswordBox is not a TextBox, so it arrives here. It is saved only when it
                // differs from the stored password.
                if (sender is PasswordBox itemPassword && itemPassword.Name == nameof(pbPasswordUser) && itemPassword.Password != rts.TargetPassword)
                {
                    rts.TargetPassword = itemPassword.Password;
                    projectIsDirty = true;
                }
            }
        }
    }
}
