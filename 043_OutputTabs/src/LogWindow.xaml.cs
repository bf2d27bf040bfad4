/*
 * Shows runtime log entries in a WPF data grid bound to an observable concurrent queue, while a
 * second concurrent queue of incoming entries tells the main window whether the tab has anything
 * to show. The log level reads and writes the project settings, then notifies bindings and raises
 * a static event for its subscribers. Static hooks for runtime messages and project-settings start
 * are attached by RegisterStaticEvents and detached by UnregisterStaticEvents, so the two calls
 * are meant to be paired. A date culture is fixed once, at construction.
 */
using ConfigSuite.ProjectSettings;
using Kernel.Messages;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using WPFHelpers.Controls;
using WPFHelpers.Utils;

namespace OutputTabs
{
    public partial class LogWindow : DataGridFix, INotifyPropertyChanged
    {
        /// <summary>
        /// The object with logging information
        /// </summary>
        private ObservableConcurrentQueue<LogDataSet> logEntries;
        /// <summary>
        /// Kept apart from logEntries, which the grid binds to; HasItemsToShow reads only this
        /// queue's count.
        /// </summary>
        private ConcurrentQueue<LogDataSet> incomingLogs;

        private string remoteIp;
        /// <summary>
        /// Plain field-backed property with no SetChanged call, so bindings are not told when it is
        /// set.
        /// </summary>
        public string RemoteIp
        {
            get { return remoteIp; }
            set { remoteIp = value; }
        }   

        /// <summary>
        /// Occurs when update runtime logger message is received
        /// </summary>
        public static event UpdateRuntimeLoggerDelegate UpdateRuntimeLoggerEvent;

        /// <summary>
        /// Applies the update runtime logger message to UI. 
        /// This is used under driver settings
        /// </summary>
        /// <param name="handler">handler to apply the message</param>
        public static void RegisterUpdateRuntimeLoggerEvent(UpdateRuntimeLoggerDelegate handler)
        {
            // Removing matching handlers before adding keeps a method from being subscribed twice;
            // registering the same method twice leaves a single subscription.
            if (null != UpdateRuntimeLoggerEvent)
            {
                UnregisterUpdateRuntimeLoggerEvent(handler);
            }

            UpdateRuntimeLoggerEvent += handler;
        }

        /// <summary>
        /// Unregisters the  update runtime logger message to UI. 
        /// This is used under driver settings
        /// </summary>
        /// <param name="handler">handler to remove</param>
        public static void UnregisterUpdateRuntimeLoggerEvent(UpdateRuntimeLoggerDelegate handler)
        {
            if (UpdateRuntimeLoggerEvent == null)
            {
                return;
            }

            // GetInvocationList returns a snapshot array, so removing handlers from the event
            // inside the loop does not disturb the iteration.
            var invocationList = UpdateRuntimeLoggerEvent.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                var handle = invocationList[i];

                // Only the Method is compared, not the Target, so handlers of the same method on
                // different instances are all removed.
                if (handle.Method == handler.Method)
                {
                    UpdateRuntimeLoggerEvent -= (UpdateRuntimeLoggerDelegate)handle;
                }
            }
        }

        /// <summary>
        /// Gets or sets the log level enum 
        /// </summary>
        public ConfigSuite.ProjectSettings.LogLevel.MessageSeverity LogLevel
        {
            get
            {
                return ProjectSettingsHandler.LogLevel;
            }
            set
            {
                // The value is stored in the project settings before the notification and the
                // event, so both see the new level.
                ProjectSettingsHandler.LogLevel = value;
                SetChanged("LogLevel");
                // Copying the event to a local means an unsubscribe between the null check and the
                // call cannot make the call hit null.
                UpdateRuntimeLoggerDelegate handler = UpdateRuntimeLoggerEvent;
                if (handler != null)
                {
                    handler();
                }
            }

        }

        /// <summary>
        /// Initializes a new instance of the LogWindow class.
        /// </summary>
        public LogWindow()
        {
            // Both queues are created before InitializeComponent and before ItemsSource is set, so
            // the grid never binds to null.
            logEntries = new ObservableConcurrentQueue<LogDataSet>();
            incomingLogs = new ConcurrentQueue<LogDataSet>();
            lastRefreshTime = DateTime.UtcNow;          
            InitializeComponent();
            BorderBrush = Brushes.Transparent;
            GridLinesVisibility = DataGridGridLinesVisibility.Horizontal;
            ItemsSource = logEntries;
            BeginningEdit += CancelCellEdit;
            PreviewKeyDown += OnDataGridKeyDown;
            System.Windows.Data.CollectionViewSource.GetDefaultView(logEntries);

            txtDaysToKeepDumpFiles.Loaded += this.TextBoxLoad;
            txtNumberOfRuntimeLogFilesToKeep.Loaded += this.TextBoxLoad;
            chkSaveDumpFiles.Loaded += this.CheckBoxLoad;
            chkSaveRuntimeLogFiles.Loaded += this.CheckBoxLoad;

            // In .NET format strings "tt" is the AM/PM designator; for a format such as "hh:mm:ss
            // tt" en-US is chosen so AM/PM text is produced, otherwise the current thread culture
            // is used.
            if (ProjectSettingsHandler.CurrentProjectSetting != null
                && ProjectSettingsHandler.DateTimeFormatWithSeparator.IndexOf("tt") != -1)
            {
                culture = CultureInfo.CreateSpecificCulture("en-US");
            }
            else
            {
                culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            }          

        }
        /// <summary>
        /// Set only in the constructor, so a later change of the date-time format does not change
        /// it.
        /// </summary>
        private CultureInfo culture;
        private DateTime lastRefreshTime;
        private bool enableOpc;
        private bool isContentLoaded;

        private static PauseChanged pauseChangedHandler;

        /// <summary>
        /// Project changed event to update properties and page.
        /// </summary>
        public void ProjectChanged()
        {
            // Raises change notifications for every source property and, last, IsPaused, so
            // bindings re-read their values after a project switch.
            SetChanged("SourceAll");
            SetChanged("SourceOPC");
            SetChanged("SourceOpcUaClient");
            SetChanged("SourceOpcUaServer");
            SetChanged("SourceDatabase");
            SetChanged("SourceVXL");
            SetChanged("SourceGraphics");
            SetChanged("SourceSecurity");
            SetChanged("SourceTunneling");
            SetChanged("SourceAlarm");
            SetChanged("SourceSystem");
            SetChanged("SourceService");
            SetChanged("SourceOPCHDA");
            SetChanged("SourceReport");
            SetChanged("SourceRuleBasedSystem");
            SetChanged("SourceRuleBasedSystemAdvanced");
            SetChanged("SourceRuleBasedSystemAll");
            SetChanged("SourceHistory");
            SetChanged("SourceRecipe");
            SetChanged("SourcePI");
            SetChanged("SourcePIRead");
            SetChanged("SourcePIWrite");
            SetChanged("SourceDriverAll");
            SetChanged("SourceDriver");
            SetChanged("SourceDriverRead");
            SetChanged("SourceDriverWrite");
            SetChanged("SourceDriverProtocolAnalyzer");
            SetChanged("SourceOPCRead");
            SetChanged("SourceOPCWrite");
            SetChanged("SourceTrigger");
            SetChanged("SourceUserMessage");
            SetChanged("SourceAudit");
            SetChanged("SourceTags");
            SetChanged("SourceViewer");
            SetChanged("SourceWeb");
            SetChanged("IsPaused");
        }

        /// <summary>
        /// Returns the log data set list has item to show
        /// used by main window to determine if log tab 
        /// should show the alert circle
        /// </summary>
        public bool HasItemsToShow()
        {
            // ConcurrentQueue.Count is a point-in-time value, so the answer may be stale once
            // other threads add or remove entries.
            return incomingLogs.Count > 0;
        }

        /// <summary>
        /// Registers all security class events
        /// </summary>
        public void RegisterStaticEvents()
        {
            // The same handler instance is used here and in LoadSettings registration;
            // UnregisterStaticEvents must be called to detach both, or the static sources keep
            // this window referenced.
            MessageData.RegisterOnRuntimeMessage(new MessageData.RuntimeMessage(OnMessageReceived));
            ProjectSettingsHandler.RegisterProjectSettingsStarted(this.LoadSettings);
        }

        /// <summary>
        /// Unregisters all secuirty class events
        /// </summary>
        public void UnregisterStaticEvents()
        {
            // A new delegate over the same method and instance is passed, matching the one built
            // at registration.
            MessageData.UnregisterOnRuntimeMessage(new MessageData.RuntimeMessage(OnMessageReceived));
            ProjectSettingsHandler.UnregisterProjectSettingsStarted(this.LoadSettings);
        }
    }
}
