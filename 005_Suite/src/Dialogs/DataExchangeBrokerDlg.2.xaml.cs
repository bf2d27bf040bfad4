/*
 * Builds the data-exchange broker dialog: the constructor creates every backing collection and
 * lookup first, then loads the XAML, sizes the window, loads connections, copies the write ACL
 * rules from project settings, fills the view and hooks text-box events. Two dispatcher timers are
 * created with Tick handlers, but neither is started here. Loaded, Closing and Closed handlers are
 * attached last. FitWindowToWorkArea sizes the window to the screen's work area within fixed caps.
 */
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.Classes;
using Kernel.DataExchange;
using ServiceCommonTypes.DataExchange;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using WPFHelpers;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        public DataExchangeBrokerDlg()
        {
            ActiveConnections = new ObservableCollection<DataExchangeConnection>();
            ConnectionLabels = new Dictionary<DataExchangeConnection, string>();
            ActivityRecords = new ObservableCollection<ConnectionStatusRow>();
            activityEntries = new ObservableCollection<ActivityEntry>();
            BulkPlanItems = new ObservableCollection<DataExchangeBulkPlanItem>();
            BrowseRows = new ObservableCollection<BrowseNode>();
            AclRuleRows = new ObservableCollection<BrokerRow>();
            ActivityRows = new ObservableCollection<ActivityRow>();
            FilterRows = new ObservableCollection<ConsumeMappingRow>();
            AclRows = new ObservableCollection<ValidationRow>();
            NamespacePaths = new ObservableCollection<string>();
            SearchTags = new ObservableCollection<string>();
            PublishTags = new ObservableCollection<string>();
            BrowseNodes = Array.Empty<NamespaceNodeMetadata>();
            // Several string-keyed maps and sets here use OrdinalIgnoreCase, so keys that differ
            // only in letter case resolve to the same entry.
            NamespaceAliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            publishSearchText = "";
            existingSearchText = "";
            LocalSummary = "";
            ErrorText = "";
            SelectedConnectionName = "";
            ExportSummary = "";
            BulkItemResults = new Dictionary<DataExchangeBulkPlanItem, ActionContext>();
            ItemsByKey = new Dictionary<string, DataExchangeBulkPlanItem>(StringComparer.OrdinalIgnoreCase);
            ConnectionStatuses = new(StringComparer.OrdinalIgnoreCase);
            ChannelItems = new Dictionary<string, ByteRange>(StringComparer.OrdinalIgnoreCase);
            ResolvedNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            SelectedKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            ScopeFilter = "All";
            UserFilter = "";
            LastQuery = "";

            // The collections above are created before InitializeComponent, so XAML bindings made
            // during loading find them non-null.
            InitializeComponent();

            FitWindowToWorkArea();
            ConfigurationHelper.SetWindowImage(this, "Suite");

            // Ticks every 1.2 seconds once started; it is created but not started here.
            StatusTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(1200)
            };
            StatusTimer.Tick += OnRefreshRequested;

            Connections = new ObservableCollection<DataExchangeConnection>();
            Connections2 = new ObservableCollection<DataExchangeConnection>();

            LoadConnections();

            // A null rule list from settings gives an empty collection, and each rule is passed
            // through Clone() rather than adding the settings handler's objects.
            writeAclRules = new ObservableCollection<DataExchangeWriteAclRule>((ProjectSettingsHandler.DataExchangeWriteAclRules ?? new List<DataExchangeWriteAclRule>()).Select(r => r.Clone()).ToList());

            PopulateView();
            HookTextBoxEvents();

            // Second timer at a one-second interval, also not started here.
            PollTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            PollTimer.Tick += OnTimerTickAsync;

            // Handlers are attached only after all state above exists.
            Loaded += OnLoadedAsync;
            Closing += OnClosing;
            Closed += OnClosed;
        }

        private void FitWindowToWorkArea()
        {
            Rect workArea = SystemParameters.WorkArea;
            // Work-area size minus a 32-pixel margin, raised to MinWidth/MinHeight if smaller.
            // With a 1920x1040 work area, 1888 is capped to 1700 and 1008 to 1000.
            double width = Math.Max(MinWidth, workArea.Width - 32);
            double height = Math.Max(MinHeight, workArea.Height - 32);
            Width = Math.Min(1700, width);
            Height = Math.Min(1000, height);
        }
    }
}
