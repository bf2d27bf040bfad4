/*
 * Holds the state of a WPF window that also implements IDisposable, and exposes two read-only
 * flags to callers. Most of that state is observable collections, dictionaries and sets, plus two
 * dispatcher timers, boolean flags, search strings and brushes. The remaining fields are
 * references to named controls: tabs, grids, text boxes, pickers, row definitions and splitters.
 * The two public properties let code outside the window read whether saved connections or saved
 * broker settings changed. Only members of this class can set those properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using ConfigSuite.ProjectSettings.Classes;
using Editors;
using Kernel.DataExchange;
using ServiceCommonTypes.DataExchange;
using DataExchangeWriteAclRule = ConfigSuite.ProjectSettings.Classes.DataExchangeWriteAclRule;
using MessageBox = System.Windows.MessageBox;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        /// <summary>
        /// Readonly fixes the collection reference once construction ends, so it can only be
        /// created in a field initializer or constructor. Items can still be added and removed, and
        /// each change raises CollectionChanged so bound controls refresh. If a collection is bound
        /// to a WPF control, it must be changed on the dispatcher thread; a change from another
        /// thread throws NotSupportedException unless collection synchronization has been enabled
        /// for it.
        /// </summary>
        private readonly ObservableCollection<DataExchangeConnection> Connections;
        private readonly ObservableCollection<DataExchangeConnection> Connections2;
        private readonly ObservableCollection<DataExchangeConnection> ActiveConnections;
        /// <summary>
        /// Lookups in this dictionary depend on how DataExchangeConnection defines Equals and
        /// GetHashCode. If the key type hashes on mutable fields, changing those fields after
        /// insertion leaves the entry unreachable by key.
        /// </summary>
        private readonly Dictionary<DataExchangeConnection, string> ConnectionLabels;
        private readonly ObservableCollection<DataExchangeWriteAclRule> writeAclRules;
        private readonly ObservableCollection<ConnectionStatusRow> ActivityRecords;
        private readonly ObservableCollection<ActivityEntry> activityEntries;
        private readonly ObservableCollection<DataExchangeBulkPlanItem> BulkPlanItems;
        /// <summary>
        /// Like the other readonly observable collections, this one keeps one instance for the
        /// window's lifetime. Refreshing it means Clear followed by Add, not reassignment. Each Add
        /// raises its own change notification, so adding 500 rows produces 500 separate
        /// CollectionChanged events.
        /// </summary>
        private readonly ObservableCollection<BrowseNode> BrowseRows;
        private readonly ObservableCollection<BrokerRow> AclRuleRows;
        private readonly ObservableCollection<ActivityRow> ActivityRows;
        private readonly ObservableCollection<ConsumeMappingRow> FilterRows;
        private readonly ObservableCollection<ValidationRow> AclRows;
        /// <summary>
        /// Plain strings in an ObservableCollection may repeat. Adding the same string twice yields
        /// two entries, unlike the HashSet fields further down.
        /// </summary>
        private readonly ObservableCollection<string> NamespacePaths;
        private readonly ObservableCollection<string> SearchTags;
        private readonly ObservableCollection<string> PublishTags;
        /// <summary>
        /// DispatcherTimer raises Tick on the dispatcher thread it was created on, so Tick handlers
        /// can read and write controls directly. A slow handler stalls the window, and a stopped
        /// timer raises no further ticks until Start is called again.
        /// </summary>
        private readonly DispatcherTimer PollTimer;
        private readonly DispatcherTimer StatusTimer;
        /// <summary>
        /// Not readonly, so the whole list can be swapped for a new result. It is null until first
        /// assigned, so readers must handle null as well as an empty list.
        /// </summary>
        private IReadOnlyList<NamespaceNodeMetadata> BrowseNodes;
        /// <summary>
        /// Unlike the readonly dictionaries below, this reference can be replaced and starts out
        /// null. With the default comparer, its string keys match ordinally and case-sensitively.
        /// </summary>
        private Dictionary<string, string> NamespaceAliases;
        private string publishSearchText;
        private string existingSearchText;
        /// <summary>
        /// These bool fields start false until assigned, so every flag begins in the off state when
        /// a window is constructed.
        /// </summary>
        private bool isPollingEnabled;
        private bool isAdaptiveActive;
        private bool isActivityLive;
        private bool isConnectionDirty;
        /// <summary>
        /// These string fields start null, not empty. Code that measures or concatenates them must
        /// allow for null.
        /// </summary>
        private string LocalSummary;
        private string ErrorText;
        private string SelectedConnectionName;
        private string ExportSummary;
        /// <summary>
        /// These instance brushes can be reassigned per window. Assigning a new Brush object to a
        /// field does not change a control that already holds the old object; the new brush must be
        /// set on the control again.
        /// </summary>
        private Brush ApplyBackgroundBrush;
        private Brush ApplyBorderBrush;
        private Brush ApplyForegroundBrush;
        private Brush ConsumeBackgroundBrush;
        private Brush ConsumeBorderBrush;
        private Brush ConsumeForegroundBrush;
        private Brush ApplyButtonBackground;
        private Brush ApplyButtonBorderBrush;
        private Brush ApplyButtonForeground;
        private Brush ReviewButtonBackground;
        private Brush ReviewButtonBorderBrush;
        private Brush ReviewButtonForeground;
        private Brush PrimaryBrush;
        private Brush SecondaryBrush;
        private Brush ThemeBrushPressed;
        private Brush ThemeBrushRunning;
        private Brush DefaultForeground;
        private bool IsNamespaceWarningVisible;
        /// <summary>
        /// Static readonly brushes are shared by every instance of this window and can be assigned
        /// only in a static initializer or static constructor. A Brush is a DispatcherObject, so
        /// one shared object can be used from windows on other threads only if it has been frozen.
        /// </summary>
        private static readonly Brush BrushOnline;
        private static readonly Brush BrushOffline;
        private static readonly Brush BrushPending;
        private static readonly Brush BrushFaulted;
        private static readonly Brush BrushStale;
        private static readonly Brush BrushSelected;
        private static readonly Brush BrushUnselected;
        private static readonly Brush BrushWrite;
        private static readonly Brush ActiveSectionBrush;
        private static readonly Brush BrushLink;
        private static readonly Brush BrushUnlink;
        private static readonly Brush BrushAlert;
        private static readonly Brush BrushNeutral;
        /// <summary>
        /// Keyed by plan item objects, so a result is found only through an item that compares
        /// equal under DataExchangeBulkPlanItem's own equality. Items rebuilt as new objects may
        /// not find earlier results.
        /// </summary>
        private readonly Dictionary<DataExchangeBulkPlanItem, ActionContext> BulkItemResults;
        /// <summary>
        /// With the default comparer, string keys are ordinal and case-sensitive, so "Tag1" and
        /// "tag1" are separate entries. Dictionary.Add throws on a duplicate key, while the indexer
        /// overwrites the existing value.
        /// </summary>
        private readonly Dictionary<string, DataExchangeBulkPlanItem> ItemsByKey;
        private readonly Dictionary<string, ConnectionStatusInfo> ConnectionStatuses;
        /// <summary>
        /// ByteRange values are looked up by string key. TryGetValue avoids the
        /// KeyNotFoundException that the indexer throws for an absent key.
        /// </summary>
        private readonly Dictionary<string, ByteRange> ChannelItems;
        private readonly Dictionary<string, string> ResolvedNames;
        /// <summary>
        /// Set semantics ignore duplicates: Add returns false when the key is already present. Keys
        /// compare ordinally and case-sensitively, as in the dictionaries above.
        /// </summary>
        private readonly HashSet<string> SelectedKeys;
        /// <summary>
        /// Static, so the reference is shared by all windows. Its contents stay mutable despite
        /// readonly, and HashSet gives no protection against concurrent writes from several
        /// threads.
        /// </summary>
        private static readonly HashSet<string> ReservedKeys;
        private string ScopeFilter;
        private bool connectionsDirty;
        private bool isDirty;
        private bool isBusy;
        private bool isLoadingSettings;
        private bool isLoading;
        /// <summary>
        /// Enum fields start at the underlying value 0, which is the member declared with value 0
        /// if there is one.
        /// </summary>
        private StructureMode structureMode;
        private CreateMode dataTypeMode;
        private string UserFilter;
        private string LastQuery;
        /// <summary>
        /// Backing stores for SavedConnectionsChanged and SavedBrokerSettingsChanged below. Both
        /// start false, so a window closed before either is set reports no change.
        /// </summary>
        private bool savedConnectionsChanged;
        private bool savedBrokerSettingsChanged;
        private bool isBusy2;

        /// <summary>
        /// These internal control references are visible to the whole assembly and stay null until
        /// assigned. Any code that touches them must run after that assignment has happened.
        /// </summary>
        internal System.Windows.Controls.TabControl tabBroker;
        internal System.Windows.Controls.Expander expConfigLocal;
        internal System.Windows.Controls.CheckBox ckBrokerEnabled;
        internal System.Windows.Controls.Label lblApplicationName;
        internal System.Windows.Controls.TextBox txtApplicationName;
        internal System.Windows.Controls.CheckBox ckAdaptivePolling;
        internal System.Windows.Controls.Label lblMaxAdaptivePoll;
        internal System.Windows.Controls.TextBox txtMaxAdaptivePollIntervalMs;
        internal System.Windows.Controls.TextBox txtDefaultRemoteTimeoutMs;
        internal System.Windows.Controls.Label lblPollInterval;
        internal System.Windows.Controls.TextBox txtPollIntervalMs;
        internal System.Windows.Controls.Label lblWritePollInterval;
        internal System.Windows.Controls.TextBox txtWritePollIntervalMs;
        internal System.Windows.Controls.TextBox txtMaxWriteBatchSize;
        internal System.Windows.Controls.TextBox txtMaxPendingWritesPerSession;
        internal System.Windows.Controls.Label lblBrokerEndpoint;
        internal System.Windows.Controls.Expander expConfigConnections;
        internal System.Windows.Controls.TextBlock txtConfigConnectionsHeader;
        internal System.Windows.Controls.TextBlock txtConnectionDraftHint;
        internal System.Windows.Controls.TextBlock txtConfigPublishTargetWarning;
        internal System.Windows.Controls.DataGrid dgConnections;
        internal System.Windows.Controls.Button btnConnectionSecurity;
        internal System.Windows.Controls.Button btnCancelConnectionChanges;
        internal System.Windows.Controls.Button btnSaveConnections;
        internal System.Windows.Controls.Button btnCheckConnectionSettings;
        internal System.Windows.Controls.Button btnCheckAllConnectionSettings;
        internal System.Windows.Controls.Button btnTestConnection;
        internal System.Windows.Controls.Button btnTestAllConnections;
        internal System.Windows.Controls.TextBlock txtValidationSummary;
        internal System.Windows.Controls.DataGrid dgValidation;
        internal System.Windows.Controls.Expander expConfigWriteAcl;
        internal System.Windows.Controls.TextBlock txtConfigAclTitle;
        internal System.Windows.Controls.TextBlock txtConfigAclHeader;
        internal System.Windows.Controls.TextBlock txtConfigAclHelp;
        internal System.Windows.Controls.TextBlock txtConfigAclMqttHelp;
        internal System.Windows.Controls.DataGrid dgWriteAcl;
        internal System.Windows.Controls.Button btnAclAllowConnection;
        internal System.Windows.Controls.Button btnAclAllowNamespacePrefix;
        internal System.Windows.Controls.Button btnAclDenyAllWrites;
        internal System.Windows.Controls.Button btnAclAllowAllWritesForTest;
        internal System.Windows.Controls.Button btnAclTestPermission;
        internal System.Windows.Controls.Button btnAclAddRule;
        internal System.Windows.Controls.Button btnAclRemoveRule;
        /// <summary>
        /// A RowDefinition's Height can be changed at runtime to resize or collapse a row. Setting
        /// it to an absolute 0 leaves the row taking no space.
        /// </summary>
        internal System.Windows.Controls.RowDefinition rowNamespacePublish;
        internal System.Windows.Controls.RowDefinition rowNamespacePublishSplitter;
        internal System.Windows.Controls.RowDefinition rowNamespaceBrowse;
        internal System.Windows.Controls.RowDefinition rowNamespaceBrowseSplitter;
        internal System.Windows.Controls.RowDefinition rowNamespaceReview;
        internal System.Windows.Controls.RowDefinition rowNamespaceAdvanced;
        internal System.Windows.Controls.TabControl tabNamespaceSections;
        internal System.Windows.Controls.TabItem tabNamespacePublishSection;
        internal System.Windows.Controls.TabItem tabNamespaceConsumeSection;
        internal System.Windows.Controls.TabItem tabNamespaceReviewSection;
        internal System.Windows.Controls.TabItem tabNamespaceAdvancedSection;
        internal System.Windows.Controls.Expander expNamespacePublish;
        internal System.Windows.Controls.TextBlock txtNamespacePublishTargetWarning;
        internal System.Windows.Controls.Label lblPublishAddLocalTag;
        internal Editors.Controls.TagPicker tpPublishLocalTag;
        internal System.Windows.Controls.Button btnAddAsPublish;
        internal System.Windows.Controls.TextBox txtIsaEnterprise;
        internal System.Windows.Controls.TextBox txtIsaSite;
        internal System.Windows.Controls.TextBox txtIsaArea;
        internal System.Windows.Controls.TextBox txtIsaLine;
        internal System.Windows.Controls.TextBox txtIsaCell;
        internal System.Windows.Controls.TextBox txtIsaAsset;
        internal System.Windows.Controls.Button btnPublishSelectAll;
        internal System.Windows.Controls.Button btnPublishClearAll;
        internal System.Windows.Controls.Button btnApplyPublishChanges;
        internal System.Windows.Controls.Label lblPublishSearch;
        internal System.Windows.Controls.TextBox txtPublishTagsSearch;
        internal System.Windows.Controls.DataGrid dgPublishLocalTags;
        internal System.Windows.Controls.Button btnDeleteSelectedPublish;
        internal System.Windows.Controls.Button btnSetPublishRule;
        /// <summary>
        /// A GridSplitter resizes by rewriting the Height of the rows on either side of it. User
        /// drags and code that sets the RowDefinition fields above therefore act on the same
        /// values, and whichever runs last wins.
        /// </summary>
        internal System.Windows.Controls.GridSplitter splitNamespacePublishBrowse;
        internal System.Windows.Controls.Expander expNamespaceBrowse;
        internal System.Windows.Controls.TextBlock txtNamespaceBrowseHeader;
        internal System.Windows.Controls.TabControl tabConsumeViews;
        internal System.Windows.Controls.TabItem tabConsumeExistingView;
        internal System.Windows.Controls.TextBlock txtExistingConsumeTagsTitle;
        internal System.Windows.Controls.Button btnEditSelectedConsume;
        internal System.Windows.Controls.Button btnUnlinkSelectedConsume;
        internal System.Windows.Controls.Button btnOpenManualConsumeMapping;
        internal System.Windows.Controls.Label lblExistingConsumeSearch;
        internal System.Windows.Controls.TextBox txtExistingConsumeSearch;
        internal System.Windows.Controls.DataGrid dgExistingConsumeTags;
        internal System.Windows.Controls.TabItem tabConsumeBrowseView;
        internal System.Windows.Controls.Label lblNamespaceConnection;
        internal System.Windows.Controls.ComboBox cbNamespaceConnection;
        internal System.Windows.Controls.Label lblNamespaceScope;
        internal System.Windows.Controls.ComboBox cbNamespaceBrowseScope;
        internal System.Windows.Controls.Label lblNamespaceFilter;
        internal System.Windows.Controls.TextBox txtNamespaceSearch;
        internal System.Windows.Controls.Button btnBrowseRemoteSource;
        internal System.Windows.Controls.Button btnConsumeOpenReview;
        internal System.Windows.Controls.TextBlock txtRemoteBrowseResultsTitle;
        internal System.Windows.Controls.Label lblBrowseResultsSearch;
        internal System.Windows.Controls.TextBox txtBrowseResultsSearch;
        internal System.Windows.Controls.DataGrid dgNamespaceBrowse;
        internal System.Windows.Controls.TextBlock txtBrowseActionsTitle;
        internal System.Windows.Controls.TextBlock txtBrowseActionSelectionHint;
        internal System.Windows.Controls.Border brdSelectedConsumeMappings;
        internal System.Windows.Controls.TextBlock txtSelectedConsumeMappingsTitle;
        internal System.Windows.Controls.TextBlock txtSelectedConsumeMappingsSummary;
        internal System.Windows.Controls.ItemsControl icSelectedConsumeMappings;
        internal System.Windows.Controls.TextBlock txtAddConsumeMappingTitle;
        internal System.Windows.Controls.Grid gridLeafActions;
        internal System.Windows.Controls.Label lblLinkLocalTag;
        internal Editors.Controls.TagPicker tpLinkLocalTag;
        internal System.Windows.Controls.Button btnLinkTagClear;
        internal System.Windows.Controls.TextBlock txtLinkDocumentLabel;
        internal System.Windows.Controls.TextBlock txtLinkDocumentValue;
        internal System.Windows.Controls.CheckBox ckLinkWriteEnabled;
        internal System.Windows.Controls.Button btnPreviewConsumeMapping;
        internal System.Windows.Controls.StackPanel pnlStructureActions;
        internal System.Windows.Controls.TextBlock txtStructureActionSummary;
        internal System.Windows.Controls.Button btnStructureUseExistingMode;
        internal System.Windows.Controls.Button btnStructureCreateMode;
        internal System.Windows.Controls.Button btnStructureUnlinkMode;
        internal System.Windows.Controls.StackPanel pnlStructureExistingFields;
        internal System.Windows.Controls.Label lblStructureExistingRoot;
        internal System.Windows.Controls.ComboBox cbStructureExistingRoot;
        internal System.Windows.Controls.Button btnPreviewStructureExisting;
        internal System.Windows.Controls.StackPanel pnlStructureCreateFields;
        internal System.Windows.Controls.Label lblStructureCreateLocalTag;
        internal System.Windows.Controls.TextBox txtStructureCreateLocalTag;
        internal System.Windows.Controls.Label lblStructureCreateDataTypeSource;
        internal System.Windows.Controls.Button btnStructureCreateNewDataTypeMode;
        internal System.Windows.Controls.Button btnStructureCreateExistingDataTypeMode;
        internal System.Windows.Controls.Label lblStructureCreateDataType;
        internal System.Windows.Controls.TextBox txtStructureCreateDataType;
        internal System.Windows.Controls.Label lblStructureCreateExistingDataType;
        internal System.Windows.Controls.ComboBox cbStructureCreateExistingDataType;
        internal System.Windows.Controls.Label lblStructureCreateDocument;
        internal System.Windows.Controls.ComboBox cbStructureCreateDocument;
        internal System.Windows.Controls.Button btnPreviewStructureCreate;
        internal System.Windows.Controls.StackPanel pnlStructureUnlinkFields;
        internal System.Windows.Controls.TextBlock txtStructureUnlinkSummary;
        internal System.Windows.Controls.Button btnPreviewStructureUnlink;
        internal System.Windows.Controls.Expander expSelectedRemotePoint;
        internal System.Windows.Controls.TextBlock txtSelectedRemotePointTitle;
        internal System.Windows.Controls.TextBlock txtSelectedRemotePointSummary;
        internal System.Windows.Controls.TextBlock txtRemotePointDetailsTitle;
        internal System.Windows.Controls.TextBlock txtBrowseNodePath;
        internal System.Windows.Controls.TextBlock txtBrowseNodeType;
        internal System.Windows.Controls.TextBlock txtBrowseNodeAccess;
        internal System.Windows.Controls.TextBlock txtBrowseNodeOnline;
        internal System.Windows.Controls.TextBlock txtBrowseNodeRetained;
        internal System.Windows.Controls.TextBlock txtBrowseNodeLastUpdate;
        internal System.Windows.Controls.TextBlock txtBrowseNodeProfile;
        internal System.Windows.Controls.TextBlock txtBrowseNodeSource;
        internal System.Windows.Controls.TextBlock txtBrowseNodeUnit;
        internal System.Windows.Controls.TextBlock txtBrowseNodeDescription;
        internal System.Windows.Controls.TextBlock txtCurrentMappingTitle;
        internal System.Windows.Controls.TextBlock txtCurrentMappingStatus;
        internal System.Windows.Controls.TextBlock txtCurrentMappedLocalTag;
        internal System.Windows.Controls.TextBlock txtCurrentMappedDocument;
        internal System.Windows.Controls.TextBlock txtCurrentMappedConnection;
        internal System.Windows.Controls.TextBlock txtCurrentMappedRemoteNamespace;
        internal System.Windows.Controls.TextBlock txtCurrentMappedRemoteSource;
        internal System.Windows.Controls.TextBlock txtCurrentMappedWriteEnabled;
        internal System.Windows.Controls.TextBlock txtCurrentMappedTimeout;
        internal System.Windows.Controls.TextBlock txtCurrentMappedQuality;
        internal System.Windows.Controls.TextBlock txtCurrentMappingWriteWarning;
        internal System.Windows.Controls.Button btnOpenCurrentMappedTag;
        internal System.Windows.Controls.Border brdManualConsumePopup;
        internal System.Windows.Controls.TextBlock txtManualConsumeTitle;
        internal System.Windows.Controls.Label lblManualLocalTag;
        internal Editors.Controls.TagPicker tpManualConsumeLocalTag;
        internal System.Windows.Controls.Label lblManualConnection;
        internal System.Windows.Controls.ComboBox cbManualConsumeConnection;
        internal System.Windows.Controls.Label lblManualRemoteNamespace;
        internal System.Windows.Controls.TextBox txtManualConsumeNamespace;
        internal System.Windows.Controls.Label lblManualRemoteSourceAddress;
        internal System.Windows.Controls.TextBox txtManualConsumeSourceAddress;
        internal System.Windows.Controls.CheckBox ckManualConsumeWriteEnabled;
        internal System.Windows.Controls.Label lblManualConsumeTimeout;
        internal System.Windows.Controls.TextBox txtManualConsumeTimeoutMs;
        internal System.Windows.Controls.Label lblManualConsumeQuality;
        internal System.Windows.Controls.ComboBox cbManualConsumeQualityBehavior;
        internal System.Windows.Controls.Label lblManualConsumeFallback;
        internal System.Windows.Controls.TextBox txtManualConsumeFallbackValue;
        internal System.Windows.Controls.Button btnAddManualConsumeMapping;
        internal System.Windows.Controls.Button btnCloseManualConsumePopup;
        internal System.Windows.Controls.GridSplitter splitNamespaceBrowseReview;
        internal System.Windows.Controls.Expander expNamespaceReview;
        internal System.Windows.Controls.TextBlock txtNamespaceReviewHeader;
        internal System.Windows.Controls.TextBlock txtReviewPendingSummary;
        internal System.Windows.Controls.TextBlock lblReviewFilter;
        internal System.Windows.Controls.ComboBox cbReviewFilterGroup;
        internal System.Windows.Controls.Button btnReviewSelectAll;
        internal System.Windows.Controls.Button btnReviewClearSelection;
        internal System.Windows.Controls.Button btnReviewSelectValid;
        internal System.Windows.Controls.Button btnReviewSelectPublish;
        internal System.Windows.Controls.Button btnReviewSelectConsume;
        internal System.Windows.Controls.Button btnReviewSelectAdvanced;
        internal System.Windows.Controls.TextBlock txtNamespaceSelectionSummary;
        internal System.Windows.Controls.DataGrid dgNamespace;
        internal System.Windows.Controls.Button btnReviewDiscardSelected;
        internal System.Windows.Controls.Button btnApplySelectedReview;
        internal System.Windows.Controls.Expander expNamespaceAdvanced;
        internal System.Windows.Controls.TextBlock txtNamespaceSummary;
        internal System.Windows.Controls.TabItem tabStatusMain;
        /// <summary>
        /// Ellipse comes from System.Windows.Shapes. Its Fill is a Brush, so it can take the same
        /// brush objects held in the fields above.
        /// </summary>
        internal System.Windows.Shapes.Ellipse ellStatusRuntimeRunning;
        internal System.Windows.Controls.TabControl tabStatusViews;
        internal System.Windows.Controls.TabItem tabStatusConnections;
        internal System.Windows.Controls.TextBlock txtStatusConnectionsTabHeader;
        internal System.Windows.Controls.RowDefinition rowStatusSummary;
        internal System.Windows.Controls.RowDefinition rowStatusConnection;
        internal System.Windows.Controls.RowDefinition rowStatusLastError;
        internal System.Windows.Controls.Expander expStatusSummary;
        internal System.Windows.Controls.TextBlock txtStatusSummaryHeader;
        internal System.Windows.Controls.TextBlock txtStatusSummary;
        internal System.Windows.Controls.Expander expStatusConnection;
        internal System.Windows.Controls.TextBlock txtStatusConnectionTitle;
        internal System.Windows.Controls.TextBlock txtStatusConnectionHeader;
        internal System.Windows.Controls.TextBlock txtStatusFriendlyHint;
        internal System.Windows.Controls.DataGrid dgStatus;
        internal System.Windows.Controls.Expander expStatusLastError;
        internal System.Windows.Controls.TextBlock txtStatusSelectedErrorTitle;
        internal System.Windows.Controls.TextBlock txtStatusLastErrorHeader;
        /// <summary>
        /// Run elements are inline text segments inside a TextBlock. Setting a Run's Text changes
        /// only that segment and leaves the surrounding inline content in place.
        /// </summary>
        internal System.Windows.Documents.Run runStatusDetailTargetLabel;
        internal System.Windows.Documents.Run runStatusDetailRoleLabel;
        internal System.Windows.Documents.Run runStatusDetailStatusLabel;
        internal System.Windows.Controls.TextBlock txtStatusDetailLastErrorLabel;
        internal System.Windows.Controls.Button btnRefreshStatus;
        internal System.Windows.Controls.TabItem tabStatusActivity;
        internal System.Windows.Controls.TextBlock txtStatusActivityTabHeader;
        internal System.Windows.Controls.TextBlock txtStatusActivityHint;
        internal System.Windows.Controls.Button btnActivityPause;
        internal System.Windows.Controls.Button btnActivityClear;
        internal System.Windows.Controls.Label lblActivitySearch;
        internal System.Windows.Controls.TextBox txtActivitySearch;
        internal System.Windows.Controls.Label lblActivityConnection;
        internal System.Windows.Controls.ComboBox cbActivityConnectionFilter;
        internal System.Windows.Controls.Label lblActivityType;
        internal System.Windows.Controls.ComboBox cbActivityTypeFilter;
        internal System.Windows.Controls.Label lblActivityLevel;
        internal System.Windows.Controls.ComboBox cbActivityLevelFilter;
        internal System.Windows.Controls.Button btnActivityClearFilters;
        internal System.Windows.Controls.DataGrid dgActivity;
        internal System.Windows.Controls.Border brdActivityEmptyState;
        internal System.Windows.Controls.TextBlock txtActivityEmptyState;
        /// <summary>
        /// Starts false until assigned, like the other bool fields.
        /// </summary>
        private bool isComponentInitialized;

        /// <summary>
        /// Callers outside the class can read this flag but cannot set it. The setter only stores
        /// the value and raises no property-change notification, so a binding that reads it once
        /// will not see later changes.
        /// </summary>
        public bool SavedConnectionsChanged
        {
            get
            {
                return savedConnectionsChanged;
            }
            private set
            {
                savedConnectionsChanged = value;
            }
        }

        /// <summary>
        /// Has the same access rules as SavedConnectionsChanged: public read, private write, and no
        /// change notification from the setter. It is backed by savedBrokerSettingsChanged, which
        /// starts false.
        /// </summary>
        public bool SavedBrokerSettingsChanged
        {
            get
            {
                return savedBrokerSettingsChanged;
            }
            private set
            {
                savedBrokerSettingsChanged = value;
            }
        }
    }
}
