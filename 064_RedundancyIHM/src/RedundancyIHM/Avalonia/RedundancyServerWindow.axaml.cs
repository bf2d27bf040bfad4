/*
 * Shows and controls the local side of a redundant server pair. The constructor ends the process
 * if another one with the same name is running, reads the command line into an ArgumentsInfo, and
 * enables the controls only when the local redundancy status is Primary. When the window loads, it
 * copies the RedundancyHelper settings, lets non-empty command-line values replace them, and
 * starts a run if "run" was passed. UpdateServerIndicators turns a status array into server names,
 * indicator colours and the listening port.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using Kernel.AppClient;
using Kernel.Helpers;
using RedundancyIHM.Avalonia.Classes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using static Kernel.Helpers.RedundancyHelper;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace RedundancyIHM.Avalonia
{
    public partial class RedundancyServerWindow : Window, INotifyPropertyChanged
    {
        private Timer monitorTimer;
        private Timer refreshTimer;
        private ArgumentsInfo mArgumentsInfo;
        private readonly ObservableCollection<RedundancyLoggerItem> loggerItems;
        private static MasterListenerClientHelper localClient;
        private int listenPort;
        private StatusOfRedundancy redundancyStatus;
        private List<string> localIpAddresses;
        private static Process serverProcess;
        private static StatusOfServer serverStatus;
        private PropertyChangedEventHandler propertyChangedHandler;
        private static Action<object> onLoaded;

        public ObservableCollection<RedundancyLoggerItem> lLoggerItems => loggerItems;

        public RedundancyServerWindow()
        {
            // 9002 is the starting port, and UpdateServerIndicators falls back to it when the
            // status array holds no valid port.
            listenPort = 9002;
            // The controls must exist before SetLocalMode, LoggerGrid and the indicators are used
            // below.
            InitializeComponent(true);
            // Exiting here stops the process before any handlers or bindings are set up.
            if (IsAnotherInstanceRunning())
            {
                Environment.Exit(0);
            }

            Loaded += OnLoaded;
            Closing += OnWindowClosing;
            DataContext = this;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ParseArguments(Environment.GetCommandLineArgs());

            SetLocalMode(LocalRedundancyStatus == StatusOfRedundancy.Primary);
        
            // This must come before the ItemsSource binding, because lLoggerItems returns this
            // field and would otherwise give null.
            loggerItems = new ObservableCollection<RedundancyLoggerItem>();
            LoggerGrid.ItemsSource = lLoggerItems;
            localIpAddresses = NetworkHelper.GetLocalIpAddresses();

            if (IsRunning)
            {
                ReloadServices();
            }
        }

        /// <summary>
        /// The client is created on first access and then shared through a static field by every
        /// window instance.
        /// </summary>
        public static MasterListenerClientHelper ClientLocal
        {
            get
            {
                if (localClient == null)
                {
                    localClient = new MasterListenerClientHelper(NetworkHelper.LocalIPAddress);
                }
                return localClient;
            }
        }
        /// <summary>
        /// Arguments are sorted by shape rather than position. For example,
        /// ["x/RedundancyServerIHM.dll", "run", "9100", "C:\p", "C:\l"] gives Run=true,
        /// Port="9100", ProjectPath="C:\p" and LogPath="C:\l". mArgumentsInfo stays null if no
        /// usable argument appears.
        /// </summary>
        private void ParseArguments(string[] args)
        {
            if (args == null)
            {
                return;
            }

            for (int index = 0; index < args.Length; index++)
            {
                string argument = args[index];
                if (argument == null)
                {
                    continue;
                }
                else if (argument.EndsWith("RedundancyServerIHM.dll"))
                {
                    continue;
                }

                if (mArgumentsInfo == null)
                {
                    mArgumentsInfo = new ArgumentsInfo();
                }

                if (argument.Equals("run", StringComparison.OrdinalIgnoreCase))
                {
                    mArgumentsInfo.Run = true;
                }
                else if (int.TryParse(argument, out int port))
                {
                    mArgumentsInfo.Port = argument;
                }
                else if (mArgumentsInfo.ProjectPath == null)
                {
                    mArgumentsInfo.ProjectPath = argument;
                }
                else if (mArgumentsInfo.LogPath == null)
                {
                    mArgumentsInfo.LogPath = argument;
                }
            }
        }
        private bool IsAnotherInstanceRunning()
        {
            // A single match is taken to be this process, so only more than one match counts as
            // another instance.
            Process[] processes = Process.GetProcessesByName("RedundancyServerIHM");
            if (processes != null)
            {
                return processes.Length > 1;
            }
            return false;
        }
        /// <summary>
        /// Index 2 and index 3 hold the two server addresses, index 4 holds the port and index 5
        /// holds the remote state. With six or fewer entries nothing changes.
        /// </summary>
        private void UpdateServerIndicators(StatusOfRedundancy status, object[] values)
        {
            if (values.Length <= 5)
            {
                return;
            }

            Server1Text.Text = values[2]?.ToString();
            Server2Text.Text = values[3]?.ToString();

            // On Primary, the server whose address is local is painted blue and the other light
            // green.
            if (status == StatusOfRedundancy.Primary)
            {
                if (localIpAddresses.Contains(Server1Text.Text))
                {
                    Server1Indicator.Fill = Brushes.Blue;
                    Server2Indicator.Fill = Brushes.LightGreen;
                }
                else
                {
                    Server1Indicator.Fill = Brushes.LightGreen;
                    Server2Indicator.Fill = Brushes.Blue;
                }
            }
            else if (status == StatusOfRedundancy.Standby)
            {
                // On Standby, the local server is light green and the remote one is blue only when
                // index 5 parses to 6. Null or any other value paints it red.
                IBrush remoteBrush = values[5] != null && int.TryParse(values[5].ToString(), out int remoteState) && remoteState == 6 ? Brushes.Blue : Brushes.Red;
                if (localIpAddresses.Contains(Server1Text.Text))
                {
                    Server1Indicator.Fill = Brushes.LightGreen;
                    Server2Indicator.Fill = remoteBrush;
                }
                else
                {
                    Server1Indicator.Fill = remoteBrush;
                    Server2Indicator.Fill = Brushes.LightGreen;
                }
            }
            // Only the first indicator decides this. Under any status other than Primary or
            // Standby, the colours set earlier are kept.
            DownloadButton.IsEnabled = Server1Indicator.Fill != Brushes.Red;

            // If index 4 is null or not an integer, the port resets to 9002 instead of keeping the
            // previous value.
            if (values[4] != null && int.TryParse(values[4].ToString(), out int port))
            {
                listenPort = port;
            }
            else
            {
                listenPort = 9002;
            }
        }
        private void SetLocalMode(bool isPrimary)
        {
            if (isPrimary)
            {
                InfoGrid.IsVisible = true;
                ButtonPanel.IsEnabled = true;
            }
            else
            {
                InfoGrid.IsVisible = false;
                ButtonPanel.IsEnabled = false;
            }
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            RedundancyIP1 = Kernel.Helpers.RedundancyHelper.RedundancyIP1;
            RedundancyIP2 = Kernel.Helpers.RedundancyHelper.RedundancyIP2;
            RedundancyLastProject = Kernel.Helpers.RedundancyHelper.RedundancyLastProject;

            string mRPort = Kernel.Helpers.RedundancyHelper.RedundancyPort;
            string mRProjectsPath = Kernel.Helpers.RedundancyHelper.RedundancyProjectsPath;
            string mRLogFiles = Kernel.Helpers.RedundancyHelper.RedundancyLoggerPath;

            // For each setting, a non-empty command-line value takes precedence over the
            // RedundancyHelper value.
            if (mArgumentsInfo != null)
            {
                mRProjectsPath = string.IsNullOrEmpty(mArgumentsInfo.ProjectPath) ? mRProjectsPath : mArgumentsInfo.ProjectPath;
                mRLogFiles = string.IsNullOrEmpty(mArgumentsInfo.LogPath) ? mRLogFiles : mArgumentsInfo.LogPath;
                mRPort = string.IsNullOrEmpty(mArgumentsInfo.Port) ? mRPort : mArgumentsInfo.Port;
            }

            RedundancyProjectsPath = mRProjectsPath;
            RedundancyLoggerPath = mRLogFiles;
            RedundancyPort = mRPort;

            // Auto-start happens only when "run" was given and nothing is already running. It
            // reuses the click handler with null sender and arguments.
            if (mArgumentsInfo != null && mArgumentsInfo.Run && !IsRunning)
            {
                OnRunClicked(null, null);
            }
        }
    }
}
