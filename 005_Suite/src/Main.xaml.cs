using Editors.PropertyObjects.DecimalValidation;
using Kernel.AppClient;
using Kernel.Clients;
using Kernel.Helpers;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon;
using Suite.Controls;
using Suite.Controls.RibbonControls;
using Suite.DockableWindows;
using Suite.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using WPFHelpers.Controls;
using WPFHelpers.Json;

namespace Suite
{
    /// <summary>
    /// MainWindow application logic
    /// </summary>
    public partial class Main : RibbonWindow, global::Editors.IViewContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Static readonly, so it is assigned once per process, in a static initializer or the
        /// static constructor. Every window instance reads the same value.
        /// </summary>
        private static readonly string ProductTitle;

        private global::Editors.IView currentView;

        private DatabaseEditor.DBEditor DatabaseEditorView;

        private HistoryEditor.HistEditor HistoryEditorView;

        private AlarmsEditor.AEditor AlarmsEditorView;
        private FunctionLibrary.FunctionLibraryEditor FunctionLibraryView;
        private ZentaDex.PHIFunctionLibraryEditor PhiFunctionLibraryView;

        private IInputElement FocusedElement;

        private bool HasPendingChanges;

        /// <summary>
        /// Static, so one runtime process reference is shared by every Main instance in this
        /// process, not held per window.
        /// </summary>
        private static Process RuntimeProcess;
        /// <summary>
        /// Static, sharing its lifetime with RuntimeProcess, so it stays set when a window is
        /// closed and another is opened.
        /// </summary>
        private static string RuntimeArguments;

        private TagsClientEngine TagsClient;
        /// <summary>
        /// FileSystemWatcher raises its events on thread-pool threads. Handlers that touch WPF
        /// controls must go through the window's Dispatcher.
        /// </summary>
        private FileSystemWatcher ProjectWatcher;
        /// <summary>
        /// A System.Threading.Timer callback runs on a thread-pool thread, never on the UI thread.
        /// Holding the timer in a field keeps it reachable, so it is not collected while it should
        /// still fire.
        /// </summary>
        private System.Threading.Timer AutoSaveTimer;

        private RibbonTab ApplicationRibbonTab;
        private RibbonTab StartRibbonTab;
        private RibbonTab ConfigRibbonTab;
        private RibbonTab GeneralRibbonTab;
        private RibbonTab DisplayRibbonTab;
        private RibbonTab ExtraRibbonTab;
        private RibbonTab MonitorRibbonTab;
        private RibbonTab DiagnosticsRibbonTab;
        private RibbonTab NetworkRibbonTab;
        private RibbonTab StorageRibbonTab;
        private RibbonTab AssetsRibbonTab;
        private RibbonTab ScriptingRibbonTab;
        private RibbonTab LayoutRibbonTab;
        private RibbonTab ToolsRibbonTab;
        private RibbonTab ControlRibbonTab;
        private RibbonTab MaintenanceRibbonTab;
        private RibbonTab IntegrationRibbonTab;
        private RibbonTab SupportRibbonTab;
        private RibbonTab UtilityRibbonTab;
        private RibbonTab HelpRibbonTab;
        private RibbonTab OptionsRibbonTab;

        private TreeViewDock treeViewDock;
        private StudioTreeView MyTree;
        private LogicalTreeViewDock logicalTreeViewDock;
        private bool IsPropertiesVisible;
        private PropertyViewDock PropertyDock;
        private Suite.Controls.GridProperty.PropertyGrid PropertiesSection;
        private OutputDock OutputDockPanel;
        private BuildDock BuildDockPanel;
        /// <summary>
        /// Static, so a single find panel instance is shared across Main instances.
        /// </summary>
        private static FindDock FindDockPanel;
        private LogDock LogDockPanel;

        /// <summary>
        /// Same threading rule as AutoSaveTimer: UI updates from this callback need the Dispatcher.
        /// </summary>
        private System.Threading.Timer RefreshTimer;
        /// <summary>
        /// Callbacks can overlap if one tick takes longer than the period, because a
        /// System.Threading.Timer does not wait for the previous callback to finish.
        /// </summary>
        private System.Threading.Timer TagRefreshTimer;

        //used to track opened editor, so we can handle saving them when shuting down
        Dictionary<string, global::Editors.IEditor> Editors;

        //used to track files modified outside studio
        List<FileSystemWatcher> FileWatchers;

        List<string> PendingTagFiles;

        /// <summary>
        /// Like the other System.Threading.Timer fields, its callback runs off the UI thread, while
        /// the splash window may live on its own thread.
        /// </summary>
        private System.Threading.Timer SplashCloseTimer;

        /// <summary>
        /// Protected, so derived window classes can install or invoke the view-document change
        /// handler.
        /// </summary>
        protected ViewDocChangedDelegate ViewDocChangedHandler;
        protected ViewDocDeletedDelegate ViewDocDeletedHandler;

        /// <summary>
        /// Public and mutable, so code outside this class can change the current project name
        /// without any notification.
        /// </summary>
        public string project;

        List<System.Windows.Controls.ComboBoxItem> ComboBoxItems;

        /// <summary>
        /// Readonly, so it can only be assigned in a field initializer or a constructor of Main.
        /// </summary>
        private readonly JsonPropertyMonitor JsonMonitor;
        private int SavedWindowWidth;
        private Window ChildWindow;
        private int PendingCount;
        private string LastErrorMessage;
        private int MessageCount;
        private Visibility PageVisibility;
        private int ActiveIndex;
        private string SelectedTagName;
        private int TotalTags;
        private Visibility ToolbarVisibility;
        private int ZoomPercent;
        private string FilterText;
        private Visibility LogVisibility;
        private int ColumnCount;
        private int RowCount;
        private PropertyChangedEventHandler PropertyChangedHandler;

        private bool IsLoaded;
        private bool IsClosing;

        /// <summary>
        /// Static readonly like ProductTitle, so it is the same for every instance and cannot
        /// change after type initialization.
        /// </summary>
        private static readonly string StartupMessage;
        private bool IsInitialized;

        /// <summary>
        /// Public and static so code outside this class can reach the splash screen without a Main
        /// reference.
        /// </summary>
        public static SuiteSplashScreen spl;

        /// <summary>
        /// Starts false for the whole process. Being static, it is not reset when a new Main is
        /// created.
        /// </summary>
        public static bool SplashInit = false;
        /// <summary>
        /// Public so other classes can start, check or join the splash thread.
        /// </summary>
        public Thread threadSplash;
        /// <summary>
        /// Work on this thread that touches WPF objects created on the UI thread must marshal
        /// through the Dispatcher.
        /// </summary>
        public Thread threadReplaceTags;
        /// <summary>
        /// Same rule as threadReplaceTags: UI access from here needs the Dispatcher.
        /// </summary>
        public Thread threadValidateApp;

        /// <summary>
        /// Holds one CancellationTokenSource per started validation, so a cancel can reach every
        /// run in the list.
        /// </summary>
        public List<CancellationTokenSource> listValidateTokenSource;

        private static long LastActivityTicks;
        /// <summary>
        /// Static flag shared by every instance, so it reflects the process and not one window.
        /// </summary>
        private static bool IsSplashShown;
        private bool IsShuttingDown;

        public bool m_bCallFromCloseProject;

        private bool IsPaused;
        private List<Size> WindowSizeHistory;
        private Brush NormalBrush;
        private Brush HighlightBrush;

        /// <summary>
        /// Static dialog reference, shared by every Main instance in the process.
        /// </summary>
        private static ReplaceTagsProgressDialog ReplaceTagsDialog;
        private bool IsReplacingTags;
        private bool IsValidating;
        private bool HasValidationErrors;

        /// <summary>
        /// Static, like ReplaceTagsDialog, so at most one reference is held per process.
        /// </summary>
        private static ValidateAppDialog ValidateAppDialog;
        private bool IsSaving;

        private List<Thread> BackgroundThreads;

        private bool IsUpdatingUi;
        private int ProgressPercent;
        private Stopwatch StartupStopwatch;
        private bool IsConnected;
        private MasterListenerClientHelper MasterListenerHelper;
        private DecimalValidation DecimalValidator;
        /// <summary>
        /// WPF objects may only be touched from the thread that owns them. This dispatcher is the
        /// route back to that thread from timers, watchers and background threads.
        /// </summary>
        private Dispatcher UiDispatcher;
        private Thread LoadingThread;
        private bool IsCancelRequested;
        private SearchTagsDelegate SearchTagsHandler;
        /// <summary>
        /// BackgroundWorker raises ProgressChanged and RunWorkerCompleted through the
        /// synchronization context that was current when RunWorkerAsync was called. Starting it
        /// from the UI thread lets those handlers update controls directly.
        /// </summary>
        private BackgroundWorker SearchWorker;

        /// <summary>
        /// Public delegate field, so any holder of a Main reference can replace or invoke it, not
        /// only subscribe.
        /// </summary>
        public SystemResourcesChangedDelegate SystemResourcesChanged;

        private bool? DialogResult;
        private List<string> PendingFileNames;

#if false // repeat of Main.LayoutElements.cs (the named elements of the window)
        internal Main ribbonWindow;
        internal DockPanel oDockPanel;
        internal NoWheelRibbon m_oRibbonDock;
        internal RibbonTab m_oRibbonTabRuntime;
        internal RibbonTab m_oRibbonTabBuild;
        internal RibbonButton rbValidate;
        internal RibbonCheckBox rbChkDetailedValidtion;
        internal RibbonTab m_oRibbonTabView;
        internal RibbonToggleButton NavTree;
        internal RibbonToggleButton LogTree;
        internal RibbonToggleButton OutWindow;
        internal RibbonToggleButton LogWindow;
        internal RibbonToggleButton BuildWindow;
        internal RibbonToggleButton SerWindow;
        internal RibbonToggleButton ProWindow;
        internal RibbonButton Reset;
        internal RibbonTab m_oRibbonTabProjectSettings;
        internal RibbonComboBox cmbStartupScreen;
        internal RibbonCheckBox ckbShowScreensInTrayIcon;
        internal RibbonCheckBox ckbShowLanguagesInTrayIcon;
        internal RibbonCheckBox ckbSaveHTMLWithDocument;
        internal RibbonCheckBox ckbEventsFallThrough;
        internal RibbonComboBox cbTrendPointsMultipliers;
        internal RibbonCheckBox ckbIsFullScreen;
        internal RadioButton SingleResolutionRadio;
        internal ComboBox cmbDefaultResolution;
        internal RadioButton CustomResolutionRadio;
        internal Grid stkCustomResolution;
        internal PhiTextBox txtResolutionWidth;
        internal PhiTextBox txtResolutionHeight;
        internal CheckBox cbUsingScalingModifier;
        internal RadioButton rMod3;
        internal CheckBox keepAspectRatio;
        internal RadioButton rMod1;
        internal ComboBox cmbDefaultModResolution;
        internal RadioButton rMod2;
        internal Grid stkCustomModResolution;
        internal PhiTextBox txtModResolutionWidth;
        internal PhiTextBox txtModResolutionHeight;
        internal RibbonGroup DateTimeSettings;
        internal RibbonGroup Events;
        internal RibbonCheckBox chkSaveEventsToDisk;
        internal RibbonCheckBox chkNeverDeleteEventsHistory;
        internal RibbonTextBox txtDaysToKeepEvents;
        internal ComboBox cbSaveType;
        internal Label lConn;
        internal ComboBox cbConnItem;
        internal RibbonGroup Settings;
        internal Graphics.Objects.Properties.BrushControl.BasicColorPicker oBasicColors;
        internal PhiTextBox txtExportSeparator;
        internal RibbonGroup opcServer;
        internal RibbonGroup Numbers;
        internal PhiTextBox txtNumberOfDecimals;
        internal RibbonGroup rbRuntime;
        internal PhiTextBox txtTimeoutWebViewer;
        internal RibbonGroup Viewer;
        internal PhiTextBox txtPort;
        internal PhiTextBox txtRefreshRate;
        internal RibbonCheckBox ckbKioskMode;
        internal ComboBox cbKioskLanguage;
        internal RibbonGroup Web;
        internal PhiTextBox txtWebPort;
        internal PhiTextBox txtRefreshRateWeb;
        internal RadioButton rbTagServerLocal;
        internal RadioButton rbTagServerRemote;
        internal CheckBox httpsCheckbox;
        internal StackPanel httpsOptions;
        internal PasswordBox pfxPassword;
        internal RibbonGroup AddScriptReference;
        internal RibbonGroup DataBaseConnections;
        internal RibbonGroup Notifications;
        internal RibbonGroup Tags;
        internal ComboBox cbEngineeringNumberOfTags;
        internal RibbonGroup RemoteTools;
        internal RibbonGroup Redundancy;
        internal PhiTextBox txtServer1;
        internal PhiTextBox txtServer2;
        internal RibbonGroup BackupProject;
        internal RibbonGroup AlarmsConfig;
        internal RibbonGroup Drivers;
        internal RibbonTab m_oRibbonTabSecurity;
        internal RibbonGroup m_oRibbonGroupProjectSettings;
        internal RibbonComboBox cbIntialUser;
        internal RibbonCheckBox ckbSecurityOff;
        internal RibbonCheckBox ckbEngineeringSecurity;
        internal TextBlock tbEngineeringSecurity;
        internal RibbonTab m_oRibbonTabEdit;
        internal TagFinder m_oTagFinder;
        internal RibbonTab m_oRibbonTabLicense;
        internal RibbonTab m_oRibbonTabTags;
        internal RibbonGroup m_oRibbonGroupTags;
        internal RibbonTab m_oRibbonTabTagsGroup;
        internal RibbonGroup m_oRibbonGroupTagsGroup;
        internal RibbonButton rbImportTagsGroup;
        internal RibbonButton rbExportTagsGroup;
        internal RibbonTab m_oRibbonTabAlarms;
        internal RibbonGroup m_oRibbonGroupAlarms;
        internal RibbonTab m_oRibbonTabEvents;
        internal RibbonGroup m_oRibbonGroupEvents;
        internal RibbonButton rbImportTriggers;
        internal RibbonButton rbExportTriggers;
        internal RibbonTab m_oRibbonTabPI;
        internal RibbonGroup m_oRibbonGroupPI;
        internal RibbonButton rbInsertPIITem;
        internal RibbonButton rbRemovePIITem;
        internal RibbonTab m_oRibbonTabDriver;
        internal RibbonGroup m_oRibbonGroupDriver;
        internal RibbonButton rbRemoveDriverITem;
        internal RibbonGroup m_oRibbonGroupTagIntegration;
        internal RibbonButton rbDriverTagIntegration;
        internal RibbonTab m_oRibbonTabOpcUa;
        internal RibbonGroup m_oRibbonGroupOpcUaTagIntegration;
        internal RibbonButton rbOpcUaTagIntegration;
        internal RibbonTab m_oRibbonTabRecipe;
        internal RibbonGroup m_oRibbonGroupRecipe;
        internal RibbonButton rbImport;
        internal RibbonButton rbExport;
        internal RibbonTab m_oRibbonTabLanguage;
        internal RibbonGroup m_oRibbonGroupLanguage;
        internal RibbonButton rbInsertLanguage;
        internal RibbonButton rbRemoveLanguage;
        internal RibbonButton rbImportLanguage;
        internal RibbonButton rbExportLanguage;
        internal RibbonTab m_oRibbonTabReports;
        internal RibbonGroup m_oRibbonGroupReportsChartCommands;
        internal RibbonGroup m_oRibbonGroupReportsTableCommands;
        internal RibbonGroup m_oRibbonGroupReportsDataGridCommands;
        internal RibbonGroup m_oRibbonGroupReportsImageCommands;
        internal RibbonGroup m_oRibbonGroupReportsRTBCommands;
        internal RibbonToggleButton SetBold;
        internal RibbonToggleButton SetItalic;
        internal RibbonToggleButton SetUnderline;
        internal RibbonButton AlignLeft;
        internal RibbonButton AlignCenter;
        internal RibbonButton AlignRight;
        internal RibbonToggleButton SetBullets;
        internal RibbonToggleButton SetNumbering;
        internal RibbonComboBox cmbFontFamily;
        internal RibbonComboBox cmbFontSize;
        internal RibbonButton rb_FontColor;
        internal RibbonTab m_oRibbonTabDataTypes;
        internal RibbonGroup m_oRibbonGroupDataTypes;
        internal RibbonTab m_oRibbonTabGraphics;
        internal RibbonGroup m_oRibbonGroupGraphicsObjBasicos;
        internal RibbonToggleButton InsBitmap;
        internal RibbonToggleButton InsButton;
        internal RibbonToggleButton InsChBox;
        internal RibbonToggleButton InsCbBox;
        internal RibbonToggleButton InsLabel;
        internal RibbonToggleButton InsRdButton;
        internal RibbonToggleButton InsEdBox;
        internal RibbonToggleButton insSymbol;
        internal RibbonToggleButton InsSlider;
        internal RibbonToggleButton InsListBox;
        internal RibbonGroup m_oRibbonGroupGraphicsObjGeometricos;
        internal RibbonToggleButton insRect;
        internal RibbonToggleButton insPolygon;
        internal RibbonToggleButton insLine;
        internal RibbonToggleButton insEllipse;
        internal RibbonToggleButton insPolLine;
        internal RibbonGroup m_oRibbonGroupGraphicsObjInterface;
        internal RibbonToggleButton insGrpBox;
        internal RibbonToggleButton insGrpScr;
        internal RibbonToggleButton insMenu;
        internal RibbonToggleButton insTab;
        internal RibbonGroup m_oRibbonGroupGraphicsObjAvancados;
        internal RibbonToggleButton insNetControl;
        internal RibbonToggleButton insAlarm;
        internal RibbonToggleButton insMTV;
        internal RibbonToggleButton insTrendScottPlot;
        internal RibbonToggleButton insMatrixGrid;
        internal RibbonToggleButton insUserObject;
        internal RibbonToggleButton insDataGrid;
        internal RibbonToggleButton insDashboard;
        internal RibbonToggleButton insVideoPlayer;
        internal RibbonToggleButton InsBrowser;
        internal RibbonToggleButton InsDateTimePicker;
        internal RibbonToggleButton InsSmartMessage;
        internal RibbonGroup m_oRibbonGroupGraphicsObjGraficos;
        internal RibbonToggleButton InsBarGraph;
        internal RibbonToggleButton InsScatterGraph;
        internal RibbonToggleButton InsPieGraph;
        internal RibbonGroup m_oRibbonGroupGraphicsAgrupamento;
        internal RibbonGroup m_oRibbonGroupResizeTools;
        internal RibbonGroup m_oRibbonGroupGraphicsZIndexTools;
        internal RibbonGroup m_oRibbonGroupGraphicsAlignTools;
        internal RibbonGroup m_oRibbonGroupGraphicsSpacingTools;
        internal RibbonTab m_oRibbonTabOPC;
        internal RibbonGroup m_oRibbonGroupOPC;
        internal RibbonTab m_oRibbonTabUserFunction;
        internal RibbonGroup m_oRibbonGroupUserFunction;
        internal RibbonButton rbImportUserFunction;
        internal RibbonButton rbExportUserFunction;
        internal RibbonTab m_oRibbonTabScripts;
        internal RibbonGroup m_oRibbonGroupScripts;
        internal RibbonTab m_oRibbonTabTunneling;
        internal RibbonGroup m_oRibbonGroupTunneling;
        internal RibbonTab m_oRibbonTabHistory;
        internal RibbonGroup m_oRibbonGroupHistory;
        internal RibbonTab m_oRibbonTabImages;
        internal RibbonGroup m_oRibbonGroupImages;
        internal RibbonTab m_oRibbonTabResources;
        internal System.Windows.Shapes.Ellipse eCpuUsage;
        internal ProgressBar pbCpuUsage;
        internal System.Windows.Shapes.Ellipse eMemoryUsage;
        internal ProgressBar pbMemoryUsage;
        internal RibbonTab m_oRibbonTabRbs;
        internal RibbonGroup m_oRibbonGroupRbsReuse;
        internal RibbonGroup m_oRibbonGroupRbsFact;
        internal RibbonGroup m_oRibbonGroupRbsAssertion;
        internal RibbonGroup m_oRibbonGroupRbsRules;
        internal RibbonHighlightingList lstRecentItems;
        internal RibbonCommand ApplicationMenuCommand;
        internal RibbonApplicationMenuItem Skin;
        internal RibbonApplicationMenuItem Default;
        internal RibbonApplicationMenuItem Alternative;
        internal RibbonApplicationMenuItem Languages;
        internal RibbonApplicationMenuItem Deutsch;
        internal RibbonApplicationMenuItem English;
        internal RibbonApplicationMenuItem Francais;
        internal RibbonApplicationMenuItem Portugues;
        internal RibbonApplicationMenuItem AlwaysRunAsAdminMenuItem;
        internal RibbonQuickAccessToolBar quickAccessToolBar;
        internal System.Windows.Shapes.Ellipse Flags;
        internal RibbonButton Undo;
        internal RibbonButton Redo;
        internal System.Windows.Controls.Primitives.StatusBar stb_main;
        internal Label lblDescriptionSaveHTMLDocs;
        internal ProgressBar prgBarSaveHTMLDocs;
        internal Label lblDescriptionValidating;
        internal ProgressBar prgBarValidating;
        internal Button btCancelSaveHTMLValidate;
        internal Label lblDescriptionFindTags;
        internal ProgressBar prgBarFindTags;
        internal AvalonDock.DockingManager dockManager;
#endif

        private bool HasUnsavedChanges;

        /// <summary>
        /// Win32 entry point from user32. The caller must set the DEVMODE size field before the
        /// call, and devMode is filled in place through the ref. A null deviceName means the
        /// display device the calling thread runs on. A modeNum of -1 (ENUM_CURRENT_SETTINGS) reads
        /// the active mode, and 0 and up walk the supported modes. The call returns false once
        /// modeNum passes the last one.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "EnumDisplaySettings")]
        public static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        /// <summary>
        /// Dump files are cleared before log files. Nothing here catches an exception, so if
        /// CleanDumpFiles throws, CleanLogFiles is not reached and the exception goes to the
        /// caller.
        /// </summary>
        private void ClearDumpAndLogFiles()
        {
            Logger.CleanDumpFiles();
            Logger.CleanLogFiles();
        }
    }
}
