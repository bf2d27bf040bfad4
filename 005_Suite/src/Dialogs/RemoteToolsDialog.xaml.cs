/*
 * A dialog for remote tools that hosts a log window and a redundancy logger grid, restores its
 * view from the project's remote tools settings and reacts to tab changes and window closing.
 * Selecting a supported tab queues an async load at idle priority, guarded by a cancellation
 * source that is swapped out and cancelled on every new selection. Closing first asks for
 * confirmation while cancellationSource is set, cancels it when confirmed and saves the project
 * settings if a close is pending. After the window closes it disposes itself and reactivates its
 * owner.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using ConfigSuite;
using ConfigSuite.Factory;
using ConfigSuite.Internationalization;
using ConfigSuite.Log;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.Classes;
using EventsEditor;
using FunctionLibrary.MonitoringScreen;
using ImagesEditor;
using Kernel;
using Kernel.AppClient;
using Kernel.Helpers;
using LicenseRegister;
using MigratorVersionHelper;
using Ookii.Dialogs.Wpf;
using OutputTabs;
using WPFHelpers.Dialogs;
using ServiceCommonTypes;
using Suite.RemoteTools;
using WPFHelpers.Controls;
using ComboBox = System.Windows.Controls.ComboBox;
using Control = System.Windows.Controls.Control;
using Path = System.IO.Path;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for RemoteToolsDialog.xaml
    /// </summary>
    public partial class RemoteToolsDialog : Window, IDisposable
    {
        #region Properties
        /// <summary>
        /// Stays null until a client is assigned; LoadTabContent starts no load while it is null.
        /// </summary>
        RemoteToolsClient remoteToolsClient = null;
        MasterListenerClientHelper masterListenerClient = null;
        System.Threading.Timer monitorTimer, redundancyTimer, elapsedTimer, pollTimer;
        /// <summary>
        /// controlsEnabled gates tab loading; while false, no tab load is started and IsTabSelected
        /// reports false.
        /// </summary>
        bool controlsEnabled = false, isInitialized = false;
        string lastMessage = "", currentProjectPath = "";
        RemoteToolsSetting settings;
        bool isClosePending = false, isSelectionLocked = false;
        Storyboard connectionLostStoryboard;
        /// <summary>
        /// cancellationSource being non-null makes closing ask for confirmation;
        /// selectionCancellation holds the token source of the latest tab load, or null when none
        /// is pending.
        /// </summary>
        CancellationTokenSource cancellationSource, selectionCancellation;
        private static bool hasPendingRestart;
        private DateTime? lastCheckTime;
        private bool isRedundancyConnected;
        private string remoteHostIp;
        private string remoteHostUser;
        private object syncLock = new object();
        private RedundancyHelper.StatusOfRedundancy redundancyStatus;
        private RedundancyHelper.StatusOfServer serverStatus = RedundancyHelper.StatusOfServer.ServerDisabled;
        private RedundancyHelper.StatusOfRedundancy currentRedundancyStatus;
        private static bool isAutoRefreshEnabled;
        private bool isDisposed;
        private PropertyChangedEventHandler propertyChanged;
        private bool isConnectionLost;
        internal static RemoteToolsDialog instance;

        #region Redundancy
        /// <summary>
        /// Bound as the ItemsSource of dgRedundancyLogger at the end of the constructor, so items
        /// added here show in the grid.
        /// </summary>
        ObservableCollection<RedundancyLoggerItem> loggerItems = new ObservableCollection<RedundancyLoggerItem>();
        readonly LogWindow logWindow = new LogWindow();
        #endregion
        #endregion
        public RemoteToolsDialog()
        {
            // InitializeComponent must run first so that named elements such as gridLogHost,
            // tabControl and tbConnectionLost exist before they are used below.
            InitializeComponent();
            this.gridLogHost.Children.Add(logWindow);
            // settings is assigned before RestoreSettingsToView so the view is filled from the
            // current project's values.
            settings = ProjectSettingsHandler.RemoteToolsSetting;
            RestoreSettingsToView();
            RefreshView();
            this.tabControl.SelectionChanged += HandleTabSelectionChanged;
            this.Closing += HandleWindowClosing;
            this.Closed += HandleWindowClosed;
            logWindow.RegisterStaticEvents();
            LogWindow.RegisterUpdateRuntimeLoggerEvent(RefreshRuntimeLogger);
            LogWindow.PauseChangedEvent += HandleLoggerToggle;
            // Only builds the storyboard; nothing here begins it.
            StartConnectionLostAnimation();
            this.dgRedundancyLogger.ItemsSource = loggerItems;
        }
        #region Methods
        #region EventsMethods
        /// <summary>
        /// Confirms the close of the dialog and saves the project settings when a close is pending
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleWindowClosing(object sender, CancelEventArgs e)
        {
            // When the user declines, the close is cancelled and the settings are not saved.
            if (!MemoryCleanUp())
            {
                e.Cancel = true;
                return;
            }
            // The pending flag is reset after saving, so a later close does not save again unless
            // the flag is set once more.
            if (isClosePending)
            {
                ProjectSettingsHandler.saveProjectSettings();
                isClosePending = false;
            }
        }

        private void DispatchToOwner()
        {
            Window mainWindow = this.Owner;

            // Queued at ApplicationIdle priority, so activation waits until the owner's dispatcher
            // has finished higher-priority work.
            if (mainWindow != null)
                mainWindow.Dispatcher.BeginInvoke(new Action(() => mainWindow.Activate()), DispatcherPriority.ApplicationIdle);
        }

        private void HandleWindowClosed(object sender, EventArgs e)
        {
            // Disposal happens before the owner is reactivated.
            Dispose();
            DispatchToOwner();
        }

        /// <summary>
        /// Asks whether to close while a save is running and cancels it when confirmed
        /// </summary>
        /// <returns></returns>
        private bool MemoryCleanUp()
        {
            // Nothing to cancel, so the window may close without asking.
            if (cancellationSource == null)
                return true;
            if (CustomMessageBox.Show(StringTable.RemoteTools_CloseSavingHtml,
                StringTable.Question, MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.No)
                return false;
            // The source is cancelled but kept, and true lets the close continue.
            cancellationSource.Cancel();

            return true;
        }

        #endregion

        #region RedundancyMethods
        /// <summary>
        /// Connection Lost animation
        /// </summary>
        private void StartConnectionLostAnimation()
        {
            // Two one-second opacity animations on tbConnectionLost, fading 1 to 0 and 0 to 1.
            // AutoReverse with RepeatBehavior.Forever keeps the storyboard cycling once started.
            // Targeting by name needs tbConnectionLost to carry a Name in the window's name scope.
            DoubleAnimation f = new DoubleAnimation()
            {
                From = 1,
                To = 0,
                Duration = new Duration(new TimeSpan(0, 0, 0, 1, 0))
            };
            Storyboard.SetTargetProperty(f, new PropertyPath(UIElement.OpacityProperty));
            Storyboard.SetTargetName(f, tbConnectionLost.Name);
            DoubleAnimation r = new DoubleAnimation()
            {
                From = 0,
                To = 1,
                Duration = new Duration(new TimeSpan(0, 0, 0, 1, 0))
            };
            Storyboard.SetTargetProperty(r, new PropertyPath(UIElement.OpacityProperty));
            Storyboard.SetTargetName(r, tbConnectionLost.Name);
            connectionLostStoryboard = new Storyboard();
            connectionLostStoryboard.Children.Add(f);
            connectionLostStoryboard.Children.Add(r);
            connectionLostStoryboard.AutoReverse = true;
            connectionLostStoryboard.RepeatBehavior = RepeatBehavior.Forever;
        }
        /// <summary>
        /// When the selected tab changes, loads the content of the new tab or cancels the pending load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that also bubbles up from nested selectors inside
            // the tabs, so only events raised by tabControl itself are handled.
            if (!Equals(e.OriginalSource, tabControl))
                return;

            // An empty AddedItems means no tab is newly selected, so only the pending load is
            // cancelled.
            if (e.AddedItems.Count > 0)
                LoadTabContent(e.AddedItems[0]);
            else
                CancelTabLoad();
        }

        private void LoadTabContent(object selectedTab)
        {
            // The previous load is cancelled before any check, so even an unsupported or disabled
            // selection stops an older load.
            CancelTabLoad();
            if (!controlsEnabled || remoteToolsClient == null || !IsSupportedTab(selectedTab))
                return;

            // The local cts is captured by the lambda, so the queued call keeps its own token even
            // after selectionCancellation is replaced by a later selection.
            CancellationTokenSource cts = new CancellationTokenSource();
            selectionCancellation = cts;
            Dispatcher.BeginInvoke(new Action(async () => await SelectTabAsync(selectedTab, cts)), DispatcherPriority.ApplicationIdle);
        }

        private bool IsSupportedTab(object tab)
        {
            // Only the project, license and redundancy tabs start a load; any other tab just
            // cancels the pending one.
            return tab == tiProject || tab == tiLicense || tab == tiRedundancy;
        }

        private void CancelTabLoad()
        {
            // The field is cleared before Cancel is called, so it never points at a source that is
            // already cancelled, and a second call finds null and does nothing.
            CancellationTokenSource cts = selectionCancellation;
            selectionCancellation = null;
            cts?.Cancel();
        }

        private bool IsTabSelected(object tab, CancellationToken token)
        {
            // True only when the token is live, controls are enabled, a client exists and the tab
            // is still selected; for example, switching from tiProject to tiLicense cancels the
            // tiProject token, so a check for tiProject returns false.
            if (!token.IsCancellationRequested)
            {
                if (controlsEnabled)
                {
                    if (remoteToolsClient is not null)
                    {
                        return Equals(tabControl.SelectedItem, tab);
                    }
                    return false;
                }
            }
            return false;
        }
        #endregion
        #endregion
    }
}
