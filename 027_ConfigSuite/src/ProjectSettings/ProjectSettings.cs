/*
 * Holds one project's settings in private fields that DataContractSerializer reads and writes
 * under the fixed element names given in each DataMember attribute, so the XML layout follows
 * those names and not the C# field or property names. One routine, SetDefaults, fills every field.
 * Both the public constructor and the OnDeserializing callback call it, so new and loaded objects
 * start from the same values before any stored value replaces them. Every public accessor touches
 * exactly one field and sets Changed to true on every write, whether it is a property, a same-name
 * method overload pair, a Get/Set pair, a ...Set method or a numbered option setter. Changed has
 * no DataMember, so it is never stored, and nothing in this class sets it back to false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ConfigSuite.Notifications;
using ConfigSuite.ProjectSettings.LogLevel;
using ConfigSuite.Security;
namespace ConfigSuite.ProjectSettings
{
    /// <summary>
    /// The settings of one project, stored as XML by ProjectSettingsHandler through the
    /// DataContractSerializer. The handler wraps each value in a static property.
    /// </summary>
    [DataContract(Name = "ProjectSettings", Namespace = "ConfigSuite.ProjectSettings")]
    public partial class ProjectSettings
    {
        /// <summary>
        /// Each DataMember sits on a private field, so the serializer stores the fields and ignores
        /// the public properties and methods below. The Name string is the XML element name, and
        /// members without an Order are written sorted by that name rather than in this declaration
        /// order. Renaming the C# field changes nothing on disk. Changing a Name string means
        /// values saved under the old name are no longer read, and the field keeps its SetDefaults
        /// value on load.
        /// </summary>
        [DataMember(Name = "AlarmEnumerationConfig")]
        private List<string> _alarmEnumerationConfig;
        [DataMember(Name = "AppEntry")]
        private string _appEntry;
        [DataMember(Name = "AuditDatabase")]
        private string _auditDatabase;
        [DataMember(Name = "AuditEnabled")]
        private bool _auditEnabled;
        [DataMember(Name = "BackupProjectOnLoad")]
        private bool _backupProjectOnLoad;
        [DataMember(Name = "Background")]
        private string _background;
        [DataMember(Name = "CertType")]
        private int _certType;
        /// <summary>
        /// DataBaseConnections, a dictionary of string lists, and DatabaseConnection, a single
        /// string, are separate elements whose names differ only in letter case and the plural.
        /// Each must keep its exact spelling or the stored value is lost on load.
        /// </summary>
        [DataMember(Name = "DataBaseConnections")]
        private Dictionary<string, List<string>> _dataBaseConnections;
        [DataMember(Name = "DatabaseConnection")]
        private string _databaseConnection;
        [DataMember(Name = "DaysToKeepDumpFiles")]
        private int _daysToKeepDumpFiles;
        /// <summary>
        /// Nullable, so null is a valid stored state and also the default. The serializer writes
        /// null as a nil element and reads it back as null, so readers need a HasValue check rather
        /// than treating a missing value as zero. NeverDeleteEventsHistory is a separate bool
        /// element with its own default.
        /// </summary>
        [DataMember(Name = "DaysToKeepEvents")]
        private int? _daysToKeepEvents;
        [DataMember(Name = "DefaultMainServer")]
        private string _defaultMainServer;
        [DataMember(Name = "DicCacheWindows")]
        private Dictionary<string, string> _dicCacheWindows;
        [DataMember(Name = "DriverStructureHelper")]
        private List<string> _driverStructureHelper;
        /// <summary>
        /// Most string fields here default to the empty string, but this one defaults to null.
        /// Callers that compare, trim or concatenate it must therefore handle null.
        /// </summary>
        [DataMember(Name = "EPHC")]
        private string _ePHC;
        [DataMember(Name = "Emails")]
        private List<EmailSetting> _emails;
        /// <summary>
        /// The element name is HasEngineeringAccess, while the field and the EngineeringAccess
        /// property drop the Has. Files are matched by the element name, so that attribute string
        /// is the one that must stay stable.
        /// </summary>
        [DataMember(Name = "HasEngineeringAccess")]
        private bool _engineeringAccess;
        [DataMember(Name = "EngineeringAccessPassword")]
        private string _engineeringAccessPassword;
        [DataMember(Name = "EngineeringNumberOfTags")]
        private string _engineeringNumberOfTags;
        [DataMember(Name = "EventFallThroughObjects")]
        private bool _eventFallThroughObjects;
        /// <summary>
        /// Kept as a string, not a System.Guid, so whatever text a file holds is accepted as it is.
        /// Nothing here checks that the text is a well-formed identifier.
        /// </summary>
        [DataMember(Name = "Guid")]
        private string _guid;
        [DataMember(Name = "HashCode")]
        private string _hashCode;
        [DataMember(Name = "ImportedNetControls")]
        private List<string> _importedNetControls;
        [DataMember(Name = "InitialUser")]
        private string _initialUser;
        [DataMember(Name = "IsAppRedundant")]
        private bool _isAppRedundant;
        [DataMember(Name = "IsDefaultResolution")]
        private bool _isDefaultResolution;
        [DataMember(Name = "IsFullScreen")]
        private bool _isFullScreen;
        [DataMember(Name = "IsHttps")]
        private bool _isHttps;
        /// <summary>
        /// A bool? with three states: true, false and null, and null is the default. Code that
        /// tests it must say which state it means, for example == true, because null counts as
        /// neither true nor false.
        /// </summary>
        [DataMember(Name = "IsLocalTagServer")]
        private bool? _isLocalTagServer;
        /// <summary>
        /// Starts as the version constant of the running build. It differs from that constant only
        /// when a loaded file supplied its own value, or when a caller assigns one.
        /// </summary>
        [DataMember(Name = "JalleTixVersion")]
        private string _jalleTixVersion;
        [DataMember(Name = "KeepAspectRatio")]
        private bool _keepAspectRatio;
        [DataMember(Name = "KioskLanguage")]
        private string _kioskLanguage;
        [DataMember(Name = "KioskMode")]
        private bool _kioskMode;
        /// <summary>
        /// Holds a MessageSeverity value rather than a number. SetDefaults sets it to Error.
        /// </summary>
        [DataMember(Name = "LogLevel")]
        private MessageSeverity _logLevel;
        [DataMember(Name = "NeverDeleteEventsHistory")]
        private bool _neverDeleteEventsHistory;
        [DataMember(Name = "NumberOfEngineeringLogFilesToKeep")]
        private int _numberOfEngineeringLogFilesToKeep;
        [DataMember(Name = "NumberOfRuntimeLogFilesToKeep")]
        private int _numberOfRuntimeLogFilesToKeep;
        [DataMember(Name = "PathCrt")]
        private string _pathCrt;
        [DataMember(Name = "PathKey")]
        private string _pathKey;
        [DataMember(Name = "PathPfx")]
        private string _pathPfx;
        [DataMember(Name = "PathPfxPassword")]
        private string _pathPfxPassword;
        [DataMember(Name = "RedundancyLoggerPath")]
        private string _redundancyLoggerPath;
        [DataMember(Name = "RedundancyProjectPath")]
        private string _redundancyProjectPath;
        [DataMember(Name = "RedundancyWrongIps")]
        private bool _redundancyWrongIps;
        [DataMember(Name = "RemoteToolsSetting")]
        private Classes.RemoteToolsSetting _remoteToolsSetting;
        /// <summary>
        /// The resolution is held as double, so fractional sizes survive a save and load.
        /// SetDefaults sets 1920 wide by 1080 high.
        /// </summary>
        [DataMember(Name = "ResolutionHeight")]
        private double _resolutionHeight;
        [DataMember(Name = "ResolutionWidth")]
        private double _resolutionWidth;
        [DataMember(Name = "SaveDumpFiles")]
        private bool _saveDumpFiles;
        [DataMember(Name = "SaveEngineeringLogFiles")]
        private bool _saveEngineeringLogFiles;
        [DataMember(Name = "SaveHtmlWithDocument")]
        private bool _saveHtmlWithDocument;
        [DataMember(Name = "SaveRuntimeLogFiles")]
        private bool _saveRuntimeLogFiles;
        [DataMember(Name = "SaveType")]
        private int _saveType;
        [DataMember(Name = "ScalingModifierHeight")]
        private double _scalingModifierHeight;
        [DataMember(Name = "ScalingModifierWidth")]
        private double _scalingModifierWidth;
        [DataMember(Name = "ScriptReferences")]
        private Dictionary<string, string> _scriptReferences;
        [DataMember(Name = "SearchHelper")]
        private Dictionary<string, List<string>> _searchHelper;
        [DataMember(Name = "SecuritySettings")]
        private SecuritySettings _securitySettings;
        [DataMember(Name = "Server1")]
        private string _server1;
        [DataMember(Name = "Server2")]
        private string _server2;
        [DataMember(Name = "SetTagsOnReadAsync")]
        private bool _setTagsOnReadAsync;
        [DataMember(Name = "ShowGrid")]
        private bool _showGrid;
        [DataMember(Name = "ShowLanguagesInTrayIcon")]
        private bool _showLanguagesInTrayIcon;
        [DataMember(Name = "ShowLocalTime")]
        private bool _showLocalTime;
        [DataMember(Name = "ShowScreensInTrayIcon")]
        private bool _showScreensInTrayIcon;
        [DataMember(Name = "ShowTooltip")]
        private bool _showTooltip;
        [DataMember(Name = "StartupScreen")]
        private string _startupScreen;
        [DataMember(Name = "TrendPointsMultipliers")]
        private string _trendPointsMultipliers;
        [DataMember(Name = "UserLogin")]
        private string _userLogin;
        [DataMember(Name = "UsersDomain")]
        private string _usersDomain;
        [DataMember(Name = "UsingScalingModifier")]
        private bool _usingScalingModifier;
        [DataMember(Name = "WebPort")]
        private int _webPort;
        [DataMember(Name = "WhatsApps")]
        private List<WhatsAppSetting> _whatsApps;
        /// <summary>
        /// From here down, the fields are reached through methods instead of properties. The
        /// serializer works only on the fields, so the accessor style makes no difference to the
        /// stored XML.
        /// </summary>
        [DataMember(Name = "Decimals")]
        private int _decimals;
        [DataMember(Name = "ExportSeparator")]
        private string _exportSeparator;
        /// <summary>
        /// This port is nullable and starts null. WebPort is a plain int that defaults to 80, and
        /// RedundancyPort below is a plain int that starts at 0.
        /// </summary>
        [DataMember(Name = "Port")]
        private int? _port;
        [DataMember(Name = "RedundancyPort")]
        private int _redundancyPort;
        [DataMember(Name = "RefreshRate")]
        private int? _refreshRate;
        [DataMember(Name = "RefreshRateWeb")]
        private int? _refreshRateWeb;
        [DataMember(Name = "SaveEventsToDisk")]
        private bool _saveEventsToDisk;
        [DataMember(Name = "SecurityOff")]
        private string _securityOff;
        [DataMember(Name = "ServiceType")]
        private int? _serviceType;
        [DataMember(Name = "TimeoutWebViewer")]
        private int? _timeoutWebViewer;
        [DataMember(Name = "UseNumericDll")]
        private bool _useNumericDll;
        [DataMember(Name = "AutomaticOPCServerInit")]
        private bool _automaticOPCServerInit;
        [DataMember(Name = "DefaultWebFolder")]
        private string _defaultWebFolder;
        [DataMember(Name = "IntRGBList")]
        private List<int> _intRGBList;
        [DataMember(Name = "IsCustomModResolution")]
        private bool _isCustomModResolution;
        [DataMember(Name = "IsCustomResolution")]
        private bool _isCustomResolution;
        [DataMember(Name = "IsDefaultModResolution")]
        private bool _isDefaultModResolution;
        [DataMember(Name = "OpcUaAnonymous")]
        private bool _opcUaAnonymous;
        [DataMember(Name = "OpcUaSecurityModes")]
        private string _opcUaSecurityModes;
        [DataMember(Name = "OpcUaSecurityPolicies")]
        private string _opcUaSecurityPolicies;
        [DataMember(Name = "OpcUaServerPort")]
        private int _opcUaServerPort;
        [DataMember(Name = "OpcUaUsernamePassword")]
        private bool _opcUaUsernamePassword;
        [DataMember(Name = "RuntimeLoggerEnableOPC")]
        private bool _runtimeLoggerEnableOPC;
        [DataMember(Name = "RuntimeSplashColor")]
        private string _runtimeSplashColor;
        [DataMember(Name = "RuntimeSplashImage")]
        private string _runtimeSplashImage;
        [DataMember(Name = "UseOPCUA")]
        private bool _useOPCUA;
        /// <summary>
        /// The all-sources flag defaults to true, while every single RuntimeLoggerSource flag after
        /// it defaults to false. The per-source values are stored on their own and are kept
        /// whatever this flag holds.
        /// </summary>
        [DataMember(Name = "RuntimeLoggerSourceAll")]
        private bool _runtimeLoggerSourceAll;
        /// <summary>
        /// The three configured collections hold names as strings. The two dictionaries below map a
        /// string key to a list of strings, and all three start empty rather than null.
        /// </summary>
        [DataMember(Name = "RuntimeLoggerSourceTagsConfigured")]
        private List<string> _runtimeLoggerSourceTagsConfigured;
        [DataMember(Name = "RuntimeLoggerSourceDriversConfigured")]
        private Dictionary<string, List<string>> _runtimeLoggerSourceDriversConfigured;
        [DataMember(Name = "RuntimeLoggerSourceRbsConfigured")]
        private Dictionary<string, List<string>> _runtimeLoggerSourceRbsConfigured;
        [DataMember(Name = "RuntimeLoggerSourceAlarm")]
        private bool _runtimeLoggerSourceAlarm;
        [DataMember(Name = "RuntimeLoggerSourceAudit")]
        private bool _runtimeLoggerSourceAudit;
        [DataMember(Name = "RuntimeLoggerSourceDatabase")]
        private bool _runtimeLoggerSourceDatabase;
        [DataMember(Name = "RuntimeLoggerSourceDriver")]
        private bool _runtimeLoggerSourceDriver;
        [DataMember(Name = "RuntimeLoggerSourceDriverProtocolAnalyzer")]
        private bool _runtimeLoggerSourceDriverProtocolAnalyzer;
        [DataMember(Name = "RuntimeLoggerSourceDriverRead")]
        private bool _runtimeLoggerSourceDriverRead;
        [DataMember(Name = "RuntimeLoggerSourceDriverWrite")]
        private bool _runtimeLoggerSourceDriverWrite;
        [DataMember(Name = "RuntimeLoggerSourceGraphics")]
        private bool _runtimeLoggerSourceGraphics;
        [DataMember(Name = "RuntimeLoggerSourceHistory")]
        private bool _runtimeLoggerSourceHistory;
        [DataMember(Name = "RuntimeLoggerSourceOPC")]
        private bool _runtimeLoggerSourceOPC;
        [DataMember(Name = "RuntimeLoggerSourceOPCHDA")]
        private bool _runtimeLoggerSourceOPCHDA;
        [DataMember(Name = "RuntimeLoggerSourceOPCRead")]
        private bool _runtimeLoggerSourceOPCRead;
        [DataMember(Name = "RuntimeLoggerSourceOPCWrite")]
        private bool _runtimeLoggerSourceOPCWrite;
        [DataMember(Name = "RuntimeLoggerSourceOpcUaClient")]
        private bool _runtimeLoggerSourceOpcUaClient;
        [DataMember(Name = "RuntimeLoggerSourceOpcUaServer")]
        private bool _runtimeLoggerSourceOpcUaServer;
        [DataMember(Name = "RuntimeLoggerSourcePI")]
        private bool _runtimeLoggerSourcePI;
        [DataMember(Name = "RuntimeLoggerSourcePIRead")]
        private bool _runtimeLoggerSourcePIRead;
        [DataMember(Name = "RuntimeLoggerSourcePIWrite")]
        private bool _runtimeLoggerSourcePIWrite;
        [DataMember(Name = "RuntimeLoggerSourceRecipe")]
        private bool _runtimeLoggerSourceRecipe;
        [DataMember(Name = "RuntimeLoggerSourceReport")]
        private bool _runtimeLoggerSourceReport;
        [DataMember(Name = "RuntimeLoggerSourceRuleBasedSystem")]
        private bool _runtimeLoggerSourceRuleBasedSystem;
        [DataMember(Name = "RuntimeLoggerSourceRuleBasedSystemAdvanced")]
        private bool _runtimeLoggerSourceRuleBasedSystemAdvanced;
        [DataMember(Name = "RuntimeLoggerSourceSecurity")]
        private bool _runtimeLoggerSourceSecurity;
        [DataMember(Name = "RuntimeLoggerSourceService")]
        private bool _runtimeLoggerSourceService;
        [DataMember(Name = "RuntimeLoggerSourceSystem")]
        private bool _runtimeLoggerSourceSystem;
        [DataMember(Name = "RuntimeLoggerSourceTags")]
        private bool _runtimeLoggerSourceTags;
        [DataMember(Name = "RuntimeLoggerSourceTrigger")]
        private bool _runtimeLoggerSourceTrigger;
        [DataMember(Name = "RuntimeLoggerSourceTunneling")]
        private bool _runtimeLoggerSourceTunneling;
        [DataMember(Name = "RuntimeLoggerSourceUserMessage")]
        private bool _runtimeLoggerSourceUserMessage;
        [DataMember(Name = "RuntimeLoggerSourceVXL")]
        private bool _runtimeLoggerSourceVXL;
        [DataMember(Name = "RuntimeLoggerSourceViewer")]
        private bool _runtimeLoggerSourceViewer;
        [DataMember(Name = "RuntimeLoggerSourceWeb")]
        private bool _runtimeLoggerSourceWeb;
        /// <summary>
        /// User and Profile objects are stored inline inside this settings element. Saving the
        /// settings therefore writes every user and profile along with them, and loading reads them
        /// back as new objects.
        /// </summary>
        [DataMember(Name = "Users")]
        private List<User> _users;
        [DataMember(Name = "UserProfiles")]
        private List<Profile> _userProfiles;
        /// <summary>
        /// The date and time formats are plain strings. Nothing in this class checks that they are
        /// valid format patterns.
        /// </summary>
        [DataMember(Name = "DateFormat")]
        private string _dateFormat;
        [DataMember(Name = "DateSeparator")]
        private string _dateSeparator;
        [DataMember(Name = "LastDateSeparator")]
        private string _lastDateSeparator;
        [DataMember(Name = "TimeFormat")]
        private string _timeFormat;
        /// <summary>
        /// Defaults to null, not to the empty string used by most string fields here.
        /// </summary>
        [DataMember(Name = "ArchivablePassword")]
        private string _archivablePassword;
        /// <summary>
        /// These two dictionaries default to null, unlike the other dictionaries here, which start
        /// empty. A file that never stored them loads with null, so readers must test for null
        /// before enumerating.
        /// </summary>
        [DataMember(Name = "RuntimeLoggerSourceSelection")]
        private Dictionary<string, List<string>> _runtimeLoggerSourceSelection;
        [DataMember(Name = "RuntimeLoggerSourceOverrides")]
        private Dictionary<string, List<string>> _runtimeLoggerSourceOverrides;

        /// <summary>
        /// Only SetDefaults runs, and it writes fields without going through the setters. A fresh
        /// object therefore has Changed false even though every field was just assigned.
        /// </summary>
        public ProjectSettings()
        {
            this.SetDefaults();
        }

        // The serializer runs no constructor: the defaults are set before the stored values are read,
        // so a value missing from an older file keeps its default.
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Because this runs on every load, a file without a collection element still yields a
            // new empty collection instead of null. Changed is neither stored nor touched here, so
            // a loaded object always starts with Changed false.
            this.SetDefaults();
        }

        /// <summary>
        /// Must assign every DataMember field. The serializer creates loaded objects without
        /// running constructors or field initializers, so a field added later but left out here
        /// ends up null, zero or false after loading a file that lacks it. Writing the fields
        /// directly instead of the properties keeps Changed untouched. Each call allocates new
        /// lists, dictionaries and settings objects, so no two instances share them by default.
        /// </summary>
        private void SetDefaults()
        {
            this._alarmEnumerationConfig = new List<string>();
            this._appEntry = "";
            this._auditDatabase = "";
            this._auditEnabled = false;
            // One of the few flags that starts true. ShowTooltip, IsDefaultResolution,
            // IsDefaultModResolution, OpcUaAnonymous, both log-file flags and
            // RuntimeLoggerSourceAll also start true.
            this._backupProjectOnLoad = true;
            this._background = "";
            this._certType = 0;
            this._dataBaseConnections = new Dictionary<string, List<string>>();
            this._databaseConnection = "";
            // The retention defaults are 30 days for dump files and, further down, 10 engineering
            // and 10 runtime log files. SaveDumpFiles starts false, while SaveEngineeringLogFiles
            // and SaveRuntimeLogFiles start true.
            this._daysToKeepDumpFiles = 30;
            this._daysToKeepEvents = null;
            this._defaultMainServer = "";
            this._dicCacheWindows = new Dictionary<string, string>();
            this._driverStructureHelper = new List<string>();
            // Null rather than empty; the EPHC property passes it through unchanged.
            this._ePHC = null;
            this._emails = new List<EmailSetting>();
            this._engineeringAccess = false;
            this._engineeringAccessPassword = "";
            this._engineeringNumberOfTags = "";
            this._eventFallThroughObjects = false;
            // Inside this class the simple name Guid means the string property, so the type is
            // written as System.Guid. NewGuid().ToString() gives the 36-character hyphenated form.
            // During a load this runs first and the stored Guid then replaces it, so a file
            // without a Guid element gets a different random value on every load until it is
            // saved.
            this._guid = System.Guid.NewGuid().ToString();
            this._hashCode = "";
            this._importedNetControls = new List<string>();
            this._initialUser = "";
            this._isAppRedundant = false;
            this._isDefaultResolution = true;
            this._isFullScreen = false;
            this._isHttps = false;
            this._isLocalTagServer = null;
            // A file that stores its own version keeps it, because the stored value overwrites
            // this one during a load. Only a new object, or a file without the element, picks up
            // the version of the running build.
            this._jalleTixVersion = ConfigSuite.Configuration.Version.JalleTixVersion;
            this._keepAspectRatio = false;
            this._kioskLanguage = "";
            this._kioskMode = false;
            // Error is the starting severity both for new projects and for files that have no
            // LogLevel element.
            this._logLevel = MessageSeverity.Error;
            this._neverDeleteEventsHistory = false;
            this._numberOfEngineeringLogFilesToKeep = 10;
            this._numberOfRuntimeLogFilesToKeep = 10;
            this._pathCrt = "";
            this._pathKey = "";
            this._pathPfx = "";
            this._pathPfxPassword = "";
            this._redundancyLoggerPath = "";
            this._redundancyProjectPath = "";
            this._redundancyWrongIps = false;
            this._remoteToolsSetting = new Classes.RemoteToolsSetting();
            // The default size is 1920 by 1080, with IsDefaultResolution true and
            // IsCustomResolution false set further down.
            this._resolutionHeight = 1080;
            this._resolutionWidth = 1920;
            this._saveDumpFiles = false;
            this._saveEngineeringLogFiles = true;
            this._saveHtmlWithDocument = false;
            this._saveRuntimeLogFiles = true;
            this._saveType = 0;
            // Both modifiers start at 1, and UsingScalingModifier starts false.
            this._scalingModifierHeight = 1;
            this._scalingModifierWidth = 1;
            this._scriptReferences = new Dictionary<string, string>();
            this._searchHelper = new Dictionary<string, List<string>>();
            this._securitySettings = new SecuritySettings();
            this._server1 = "";
            this._server2 = "";
            this._setTagsOnReadAsync = false;
            this._showGrid = false;
            this._showLanguagesInTrayIcon = false;
            this._showLocalTime = false;
            this._showScreensInTrayIcon = false;
            this._showTooltip = true;
            this._startupScreen = "";
            this._trendPointsMultipliers = "";
            this._userLogin = "";
            this._usersDomain = "";
            this._usingScalingModifier = false;
            // The port defaults are WebPort 80, Port null, RedundancyPort 0 and OpcUaServerPort 0.
            // The four live in separate fields, and none is computed from another.
            this._webPort = 80;
            this._whatsApps = new List<WhatsAppSetting>();
            // Two decimals by default, read and written through the Decimals method pair.
            this._decimals = 2;
            // Null, not an empty string, so code reading ExportSeparator() must handle null as
            // well as any stored text.
            this._exportSeparator = null;
            this._port = null;
            this._redundancyPort = 0;
            this._refreshRate = null;
            this._refreshRateWeb = null;
            this._saveEventsToDisk = false;
            this._securityOff = "";
            this._serviceType = null;
            this._timeoutWebViewer = null;
            this._useNumericDll = false;
            this._automaticOPCServerInit = false;
            this._defaultWebFolder = "";
            this._intRGBList = new List<int>();
            // Of the four resolution flags, only IsDefaultResolution and IsDefaultModResolution
            // start true. Nothing in this class keeps the default and custom flags mutually
            // exclusive when they are set later.
            this._isCustomModResolution = false;
            this._isCustomResolution = false;
            this._isDefaultModResolution = true;
            // Anonymous OPC UA access starts on and username/password access starts off. The
            // security mode and policy strings start empty.
            this._opcUaAnonymous = true;
            this._opcUaSecurityModes = "";
            this._opcUaSecurityPolicies = "";
            this._opcUaServerPort = 0;
            this._opcUaUsernamePassword = false;
            this._runtimeLoggerEnableOPC = false;
            this._runtimeSplashColor = "";
            this._runtimeSplashImage = "";
            this._useOPCUA = false;
            // The all-sources flag starts true, and every single source flag below starts false.
            this._runtimeLoggerSourceAll = true;
            this._runtimeLoggerSourceTagsConfigured = new List<string>();
            this._runtimeLoggerSourceDriversConfigured = new Dictionary<string, List<string>>();
            this._runtimeLoggerSourceRbsConfigured = new Dictionary<string, List<string>>();
            this._runtimeLoggerSourceAlarm = false;
            this._runtimeLoggerSourceAudit = false;
            this._runtimeLoggerSourceDatabase = false;
            this._runtimeLoggerSourceDriver = false;
            this._runtimeLoggerSourceDriverProtocolAnalyzer = false;
            this._runtimeLoggerSourceDriverRead = false;
            this._runtimeLoggerSourceDriverWrite = false;
            this._runtimeLoggerSourceGraphics = false;
            this._runtimeLoggerSourceHistory = false;
            this._runtimeLoggerSourceOPC = false;
            this._runtimeLoggerSourceOPCHDA = false;
            this._runtimeLoggerSourceOPCRead = false;
            this._runtimeLoggerSourceOPCWrite = false;
            this._runtimeLoggerSourceOpcUaClient = false;
            this._runtimeLoggerSourceOpcUaServer = false;
            this._runtimeLoggerSourcePI = false;
            this._runtimeLoggerSourcePIRead = false;
            this._runtimeLoggerSourcePIWrite = false;
            this._runtimeLoggerSourceRecipe = false;
            this._runtimeLoggerSourceReport = false;
            this._runtimeLoggerSourceRuleBasedSystem = false;
            this._runtimeLoggerSourceRuleBasedSystemAdvanced = false;
            this._runtimeLoggerSourceSecurity = false;
            this._runtimeLoggerSourceService = false;
            this._runtimeLoggerSourceSystem = false;
            this._runtimeLoggerSourceTags = false;
            this._runtimeLoggerSourceTrigger = false;
            this._runtimeLoggerSourceTunneling = false;
            this._runtimeLoggerSourceUserMessage = false;
            this._runtimeLoggerSourceVXL = false;
            this._runtimeLoggerSourceViewer = false;
            this._runtimeLoggerSourceWeb = false;
            this._users = new List<User>();
            this._userProfiles = new List<Profile>();
            // Read as .NET custom format strings, MM and dd pad to two digits, yyyy is the
            // four-digit year, and HH below is the 24-hour clock. So month 3, day 5 renders as
            // 03/05/ followed by the year, and 2 p.m. shows as 14. In such a pattern, an unescaped
            // "/" stands for the culture's date separator.
            this._dateFormat = "MM/dd/yyyy";
            this._dateSeparator = "/";
            // LastDateSeparator starts null, while DateSeparator starts as "/".
            this._lastDateSeparator = null;
            this._timeFormat = "HH:mm:ss";
            this._archivablePassword = null;
            // Left null rather than empty, unlike the three configured logger collections above.
            this._runtimeLoggerSourceSelection = null;
            this._runtimeLoggerSourceOverrides = null;
        }

        /// <summary>True while changes are not saved.</summary>
        public bool Changed { get; set; }

        /// <summary>
        /// Every setter here assigns the value and then sets Changed to true, even when the new
        /// value equals the old one. Getters return the live collection. Calling Add or Remove on
        /// the returned list changes what is saved but leaves Changed false; only assigning a list
        /// through the setter sets it.
        /// </summary>
        public List<string> AlarmEnumerationConfig
        {
            get { return this._alarmEnumerationConfig; }
            set { this._alarmEnumerationConfig = value; this.Changed = true; }
        }

        public string AppEntry
        {
            get { return this._appEntry; }
            set { this._appEntry = value; this.Changed = true; }
        }

        public string AuditDatabase
        {
            get { return this._auditDatabase; }
            set { this._auditDatabase = value; this.Changed = true; }
        }

        public bool AuditEnabled
        {
            get { return this._auditEnabled; }
            set { this._auditEnabled = value; this.Changed = true; }
        }

        public bool BackupProjectOnLoad
        {
            get { return this._backupProjectOnLoad; }
            set { this._backupProjectOnLoad = value; this.Changed = true; }
        }

        public string Background
        {
            get { return this._background; }
            set { this._background = value; this.Changed = true; }
        }

        public int CertType
        {
            get { return this._certType; }
            set { this._certType = value; this.Changed = true; }
        }

        /// <summary>
        /// The same live-reference rule applies one level deeper: editing an inner list through the
        /// returned dictionary also leaves Changed false.
        /// </summary>
        public Dictionary<string, List<string>> DataBaseConnections
        {
            get { return this._dataBaseConnections; }
            set { this._dataBaseConnections = value; this.Changed = true; }
        }

        public string DatabaseConnection
        {
            get { return this._databaseConnection; }
            set { this._databaseConnection = value; this.Changed = true; }
        }

        public int DaysToKeepDumpFiles
        {
            get { return this._daysToKeepDumpFiles; }
            set { this._daysToKeepDumpFiles = value; this.Changed = true; }
        }

        /// <summary>
        /// Null and a number are different stored states. Assigning null marks Changed just as any
        /// number does.
        /// </summary>
        public int? DaysToKeepEvents
        {
            get { return this._daysToKeepEvents; }
            set { this._daysToKeepEvents = value; this.Changed = true; }
        }

        public string DefaultMainServer
        {
            get { return this._defaultMainServer; }
            set { this._defaultMainServer = value; this.Changed = true; }
        }

        public Dictionary<string, string> DicCacheWindows
        {
            get { return this._dicCacheWindows; }
            set { this._dicCacheWindows = value; this.Changed = true; }
        }

        public List<string> DriverStructureHelper
        {
            get { return this._driverStructureHelper; }
            set { this._driverStructureHelper = value; this.Changed = true; }
        }

        public string EPHC
        {
            get { return this._ePHC; }
            set { this._ePHC = value; this.Changed = true; }
        }

        public List<EmailSetting> Emails
        {
            get { return this._emails; }
            set { this._emails = value; this.Changed = true; }
        }

        public bool EngineeringAccess
        {
            get { return this._engineeringAccess; }
            set { this._engineeringAccess = value; this.Changed = true; }
        }

        public string EngineeringAccessPassword
        {
            get { return this._engineeringAccessPassword; }
            set { this._engineeringAccessPassword = value; this.Changed = true; }
        }

        public string EngineeringNumberOfTags
        {
            get { return this._engineeringNumberOfTags; }
            set { this._engineeringNumberOfTags = value; this.Changed = true; }
        }

        public bool EventFallThroughObjects
        {
            get { return this._eventFallThroughObjects; }
            set { this._eventFallThroughObjects = value; this.Changed = true; }
        }

        /// <summary>
        /// Assigning replaces the identifier that SetDefaults generated or a file supplied. No
        /// format check is made on the new text.
        /// </summary>
        public string Guid
        {
            get { return this._guid; }
            set { this._guid = value; this.Changed = true; }
        }

        public string HashCode
        {
            get { return this._hashCode; }
            set { this._hashCode = value; this.Changed = true; }
        }

        public List<string> ImportedNetControls
        {
            get { return this._importedNetControls; }
            set { this._importedNetControls = value; this.Changed = true; }
        }

        public string InitialUser
        {
            get { return this._initialUser; }
            set { this._initialUser = value; this.Changed = true; }
        }

        public bool IsAppRedundant
        {
            get { return this._isAppRedundant; }
            set { this._isAppRedundant = value; this.Changed = true; }
        }

        public bool IsDefaultResolution
        {
            get { return this._isDefaultResolution; }
            set { this._isDefaultResolution = value; this.Changed = true; }
        }

        public bool IsFullScreen
        {
            get { return this._isFullScreen; }
            set { this._isFullScreen = value; this.Changed = true; }
        }

        public bool IsHttps
        {
            get { return this._isHttps; }
            set { this._isHttps = value; this.Changed = true; }
        }

        /// <summary>
        /// Assigning null marks Changed too, so putting the value back to the unset state counts as
        /// a change.
        /// </summary>
        public bool? IsLocalTagServer
        {
            get { return this._isLocalTagServer; }
            set { this._isLocalTagServer = value; this.Changed = true; }
        }

        /// <summary>
        /// Writable, so a caller can stamp a different version string. The setter marks Changed
        /// like all the others.
        /// </summary>
        public string JalleTixVersion
        {
            get { return this._jalleTixVersion; }
            set { this._jalleTixVersion = value; this.Changed = true; }
        }

        public bool KeepAspectRatio
        {
            get { return this._keepAspectRatio; }
            set { this._keepAspectRatio = value; this.Changed = true; }
        }

        public string KioskLanguage
        {
            get { return this._kioskLanguage; }
            set { this._kioskLanguage = value; this.Changed = true; }
        }

        public bool KioskMode
        {
            get { return this._kioskMode; }
            set { this._kioskMode = value; this.Changed = true; }
        }

        /// <summary>
        /// The setter accepts any MessageSeverity value and marks Changed. It has no link to the
        /// per-source logger flags further down.
        /// </summary>
        public MessageSeverity LogLevel
        {
            get { return this._logLevel; }
            set { this._logLevel = value; this.Changed = true; }
        }

        public bool NeverDeleteEventsHistory
        {
            get { return this._neverDeleteEventsHistory; }
            set { this._neverDeleteEventsHistory = value; this.Changed = true; }
        }

        public int NumberOfEngineeringLogFilesToKeep
        {
            get { return this._numberOfEngineeringLogFilesToKeep; }
            set { this._numberOfEngineeringLogFilesToKeep = value; this.Changed = true; }
        }

        public int NumberOfRuntimeLogFilesToKeep
        {
            get { return this._numberOfRuntimeLogFilesToKeep; }
            set { this._numberOfRuntimeLogFilesToKeep = value; this.Changed = true; }
        }

        public string PathCrt
        {
            get { return this._pathCrt; }
            set { this._pathCrt = value; this.Changed = true; }
        }

        public string PathKey
        {
            get { return this._pathKey; }
            set { this._pathKey = value; this.Changed = true; }
        }

        public string PathPfx
        {
            get { return this._pathPfx; }
            set { this._pathPfx = value; this.Changed = true; }
        }

        public string PathPfxPassword
        {
            get { return this._pathPfxPassword; }
            set { this._pathPfxPassword = value; this.Changed = true; }
        }

        public string RedundancyLoggerPath
        {
            get { return this._redundancyLoggerPath; }
            set { this._redundancyLoggerPath = value; this.Changed = true; }
        }

        public string RedundancyProjectPath
        {
            get { return this._redundancyProjectPath; }
            set { this._redundancyProjectPath = value; this.Changed = true; }
        }

        public bool RedundancyWrongIps
        {
            get { return this._redundancyWrongIps; }
            set { this._redundancyWrongIps = value; this.Changed = true; }
        }

        public Classes.RemoteToolsSetting RemoteToolsSetting
        {
            get { return this._remoteToolsSetting; }
            set { this._remoteToolsSetting = value; this.Changed = true; }
        }

        /// <summary>
        /// Height and width have separate setters. Changing the resolution takes two assignments,
        /// and Changed is already true after the first.
        /// </summary>
        public double ResolutionHeight
        {
            get { return this._resolutionHeight; }
            set { this._resolutionHeight = value; this.Changed = true; }
        }

        public double ResolutionWidth
        {
            get { return this._resolutionWidth; }
            set { this._resolutionWidth = value; this.Changed = true; }
        }

        public bool SaveDumpFiles
        {
            get { return this._saveDumpFiles; }
            set { this._saveDumpFiles = value; this.Changed = true; }
        }

        public bool SaveEngineeringLogFiles
        {
            get { return this._saveEngineeringLogFiles; }
            set { this._saveEngineeringLogFiles = value; this.Changed = true; }
        }

        public bool SaveHtmlWithDocument
        {
            get { return this._saveHtmlWithDocument; }
            set { this._saveHtmlWithDocument = value; this.Changed = true; }
        }

        public bool SaveRuntimeLogFiles
        {
            get { return this._saveRuntimeLogFiles; }
            set { this._saveRuntimeLogFiles = value; this.Changed = true; }
        }

        public int SaveType
        {
            get { return this._saveType; }
            set { this._saveType = value; this.Changed = true; }
        }

        /// <summary>
        /// The height and width modifiers are independent. Setting one leaves the other and
        /// UsingScalingModifier unchanged.
        /// </summary>
        public double ScalingModifierHeight
        {
            get { return this._scalingModifierHeight; }
            set { this._scalingModifierHeight = value; this.Changed = true; }
        }

        public double ScalingModifierWidth
        {
            get { return this._scalingModifierWidth; }
            set { this._scalingModifierWidth = value; this.Changed = true; }
        }

        public Dictionary<string, string> ScriptReferences
        {
            get { return this._scriptReferences; }
            set { this._scriptReferences = value; this.Changed = true; }
        }

        public Dictionary<string, List<string>> SearchHelper
        {
            get { return this._searchHelper; }
            set { this._searchHelper = value; this.Changed = true; }
        }

        /// <summary>
        /// Replacing the whole SecuritySettings object marks Changed. Changing members on the
        /// object this getter returns does not set this class's Changed.
        /// </summary>
        public SecuritySettings SecuritySettings
        {
            get { return this._securitySettings; }
            set { this._securitySettings = value; this.Changed = true; }
        }

        public string Server1
        {
            get { return this._server1; }
            set { this._server1 = value; this.Changed = true; }
        }

        public string Server2
        {
            get { return this._server2; }
            set { this._server2 = value; this.Changed = true; }
        }

        public bool SetTagsOnReadAsync
        {
            get { return this._setTagsOnReadAsync; }
            set { this._setTagsOnReadAsync = value; this.Changed = true; }
        }

        public bool ShowGrid
        {
            get { return this._showGrid; }
            set { this._showGrid = value; this.Changed = true; }
        }

        public bool ShowLanguagesInTrayIcon
        {
            get { return this._showLanguagesInTrayIcon; }
            set { this._showLanguagesInTrayIcon = value; this.Changed = true; }
        }

        public bool ShowLocalTime
        {
            get { return this._showLocalTime; }
            set { this._showLocalTime = value; this.Changed = true; }
        }

        public bool ShowScreensInTrayIcon
        {
            get { return this._showScreensInTrayIcon; }
            set { this._showScreensInTrayIcon = value; this.Changed = true; }
        }

        public bool ShowTooltip
        {
            get { return this._showTooltip; }
            set { this._showTooltip = value; this.Changed = true; }
        }

        public string StartupScreen
        {
            get { return this._startupScreen; }
            set { this._startupScreen = value; this.Changed = true; }
        }

        public string TrendPointsMultipliers
        {
            get { return this._trendPointsMultipliers; }
            set { this._trendPointsMultipliers = value; this.Changed = true; }
        }

        public string UserLogin
        {
            get { return this._userLogin; }
            set { this._userLogin = value; this.Changed = true; }
        }

        public string UsersDomain
        {
            get { return this._usersDomain; }
            set { this._usersDomain = value; this.Changed = true; }
        }

        public bool UsingScalingModifier
        {
            get { return this._usingScalingModifier; }
            set { this._usingScalingModifier = value; this.Changed = true; }
        }

        /// <summary>
        /// Accepts any int; no range check is made here.
        /// </summary>
        public int WebPort
        {
            get { return this._webPort; }
            set { this._webPort = value; this.Changed = true; }
        }

        public List<WhatsAppSetting> WhatsApps
        {
            get { return this._whatsApps; }
            set { this._whatsApps = value; this.Changed = true; }
        }

        /// <summary>
        /// The getter and setter share one name as method overloads, chosen by argument count.
        /// Decimals() reads; Decimals(3) writes 3 and sets Changed, after which Decimals() returns
        /// 3. Property syntax cannot be used with them.
        /// </summary>
        public int Decimals()
        {
            return this._decimals;
        }

        public void Decimals(int value)
        {
            this._decimals = value;
            this.Changed = true;
        }

        public string ExportSeparator()
        {
            return this._exportSeparator;
        }

        public void ExportSeparator(string value)
        {
            this._exportSeparator = value;
            this.Changed = true;
        }

        /// <summary>
        /// Port(null) stores null and still sets Changed, so clearing the value counts as a change.
        /// </summary>
        public int? Port()
        {
            return this._port;
        }

        public void Port(int? value)
        {
            this._port = value;
            this.Changed = true;
        }

        /// <summary>
        /// RedundancyPort is a plain int, so it has no unset state apart from the default 0.
        /// </summary>
        public int RedundancyPort()
        {
            return this._redundancyPort;
        }

        public void RedundancyPort(int value)
        {
            this._redundancyPort = value;
            this.Changed = true;
        }

        public int? RefreshRate()
        {
            return this._refreshRate;
        }

        public void RefreshRate(int? value)
        {
            this._refreshRate = value;
            this.Changed = true;
        }

        public int? RefreshRateWeb()
        {
            return this._refreshRateWeb;
        }

        public void RefreshRateWeb(int? value)
        {
            this._refreshRateWeb = value;
            this.Changed = true;
        }

        /// <summary>
        /// SaveEventsToDisk(true) writes the flag and SaveEventsToDisk() reads it, following the
        /// same overload pattern as Decimals.
        /// </summary>
        public bool SaveEventsToDisk()
        {
            return this._saveEventsToDisk;
        }

        public void SaveEventsToDisk(bool value)
        {
            this._saveEventsToDisk = value;
            this.Changed = true;
        }

        /// <summary>
        /// SecurityOff holds a string rather than a bool and starts as the empty string.
        /// </summary>
        public string SecurityOff()
        {
            return this._securityOff;
        }

        public void SecurityOff(string value)
        {
            this._securityOff = value;
            this.Changed = true;
        }

        public int? ServiceType()
        {
            return this._serviceType;
        }

        public void ServiceType(int? value)
        {
            this._serviceType = value;
            this.Changed = true;
        }

        public int? TimeoutWebViewer()
        {
            return this._timeoutWebViewer;
        }

        public void TimeoutWebViewer(int? value)
        {
            this._timeoutWebViewer = value;
            this.Changed = true;
        }

        public bool UseNumericDll()
        {
            return this._useNumericDll;
        }

        public void UseNumericDll(bool value)
        {
            this._useNumericDll = value;
            this.Changed = true;
        }

        /// <summary>
        /// This group uses Get/Set prefixes instead of overloads. The behavior is the same: each
        /// pair touches one field, and every Set call marks Changed.
        /// </summary>
        public bool GetAutomaticOPCServerInit()
        {
            return this._automaticOPCServerInit;
        }

        public void SetAutomaticOPCServerInit(bool value)
        {
            this._automaticOPCServerInit = value;
            this.Changed = true;
        }

        public string GetDefaultWebFolder()
        {
            return this._defaultWebFolder;
        }

        public void SetDefaultWebFolder(string value)
        {
            this._defaultWebFolder = value;
            this.Changed = true;
        }

        /// <summary>
        /// Returns the live list. Values added to it are saved but leave Changed false; only
        /// SetIntRGBList marks the change.
        /// </summary>
        public List<int> GetIntRGBList()
        {
            return this._intRGBList;
        }

        public void SetIntRGBList(List<int> value)
        {
            this._intRGBList = value;
            this.Changed = true;
        }

        /// <summary>
        /// The custom and custom-mod flags are separate fields with separate accessors. Setting one
        /// does not change the other or the default flags.
        /// </summary>
        public bool GetIsCustomModResolution()
        {
            return this._isCustomModResolution;
        }

        public void SetIsCustomModResolution(bool value)
        {
            this._isCustomModResolution = value;
            this.Changed = true;
        }

        public bool GetIsCustomResolution()
        {
            return this._isCustomResolution;
        }

        public void SetIsCustomResolution(bool value)
        {
            this._isCustomResolution = value;
            this.Changed = true;
        }

        public bool GetIsDefaultModResolution()
        {
            return this._isDefaultModResolution;
        }

        public void SetIsDefaultModResolution(bool value)
        {
            this._isDefaultModResolution = value;
            this.Changed = true;
        }

        /// <summary>
        /// Anonymous and username/password access are two independent flags. Turning one on does
        /// not turn the other off.
        /// </summary>
        public bool GetOpcUaAnonymous()
        {
            return this._opcUaAnonymous;
        }

        public void SetOpcUaAnonymous(bool value)
        {
            this._opcUaAnonymous = value;
            this.Changed = true;
        }

        /// <summary>
        /// The modes and policies are single strings that start empty. Nothing here splits or
        /// checks their content.
        /// </summary>
        public string GetOpcUaSecurityModes()
        {
            return this._opcUaSecurityModes;
        }

        public void SetOpcUaSecurityModes(string value)
        {
            this._opcUaSecurityModes = value;
            this.Changed = true;
        }

        public string GetOpcUaSecurityPolicies()
        {
            return this._opcUaSecurityPolicies;
        }

        public void SetOpcUaSecurityPolicies(string value)
        {
            this._opcUaSecurityPolicies = value;
            this.Changed = true;
        }

        /// <summary>
        /// Starts at 0 and accepts any int; no range check is made here.
        /// </summary>
        public int GetOpcUaServerPort()
        {
            return this._opcUaServerPort;
        }

        public void SetOpcUaServerPort(int value)
        {
            this._opcUaServerPort = value;
            this.Changed = true;
        }

        public bool GetOpcUaUsernamePassword()
        {
            return this._opcUaUsernamePassword;
        }

        public void SetOpcUaUsernamePassword(bool value)
        {
            this._opcUaUsernamePassword = value;
            this.Changed = true;
        }

        /// <summary>
        /// This enable flag is a different field from the OPC source flag read by
        /// GetRuntimeLoggerSourceOPC. Setting one leaves the other as it was.
        /// </summary>
        public bool GetRuntimeLoggerEnableOPC()
        {
            return this._runtimeLoggerEnableOPC;
        }

        public void SetRuntimeLoggerEnableOPC(bool value)
        {
            this._runtimeLoggerEnableOPC = value;
            this.Changed = true;
        }

        public string GetRuntimeSplashColor()
        {
            return this._runtimeSplashColor;
        }

        public void SetRuntimeSplashColor(string value)
        {
            this._runtimeSplashColor = value;
            this.Changed = true;
        }

        public string GetRuntimeSplashImage()
        {
            return this._runtimeSplashImage;
        }

        public void SetRuntimeSplashImage(string value)
        {
            this._runtimeSplashImage = value;
            this.Changed = true;
        }

        public bool GetUseOPCUA()
        {
            return this._useOPCUA;
        }

        public void SetUseOPCUA(bool value)
        {
            this._useOPCUA = value;
            this.Changed = true;
        }

        /// <summary>
        /// The all-sources flag is stored on its own. SetRuntimeLoggerSourceAll(false) clears no
        /// single source flag, and turning a single source on does not clear this one.
        /// </summary>
        public bool GetRuntimeLoggerSourceAll()
        {
            return this._runtimeLoggerSourceAll;
        }

        public void SetRuntimeLoggerSourceAll(bool value)
        {
            this._runtimeLoggerSourceAll = value;
            this.Changed = true;
        }

        /// <summary>
        /// Returns the live list, while the drivers and rule-based collections below are
        /// dictionaries. All three need their setter to mark Changed.
        /// </summary>
        public List<string> GetRuntimeLoggerSourceTagsConfigured()
        {
            return this._runtimeLoggerSourceTagsConfigured;
        }

        public void SetRuntimeLoggerSourceTagsConfigured(List<string> value)
        {
            this._runtimeLoggerSourceTagsConfigured = value;
            this.Changed = true;
        }

        /// <summary>
        /// Returns the live dictionary. Adding a key or editing one of its lists is saved but does
        /// not set Changed.
        /// </summary>
        public Dictionary<string, List<string>> GetRuntimeLoggerSourceDriversConfigured()
        {
            return this._runtimeLoggerSourceDriversConfigured;
        }

        public void SetRuntimeLoggerSourceDriversConfigured(Dictionary<string, List<string>> value)
        {
            this._runtimeLoggerSourceDriversConfigured = value;
            this.Changed = true;
        }

        public Dictionary<string, List<string>> GetRuntimeLoggerSourceRbsConfigured()
        {
            return this._runtimeLoggerSourceRbsConfigured;
        }

        public void SetRuntimeLoggerSourceRbsConfigured(Dictionary<string, List<string>> value)
        {
            this._runtimeLoggerSourceRbsConfigured = value;
            this.Changed = true;
        }

        /// <summary>
        /// The alarm flag can be written only through this Set method; no numbered option writes
        /// it.
        /// </summary>
        public bool GetRuntimeLoggerSourceAlarm()
        {
            return this._runtimeLoggerSourceAlarm;
        }

        public void SetRuntimeLoggerSourceAlarm(bool value)
        {
            this._runtimeLoggerSourceAlarm = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceAudit()
        {
            return this._runtimeLoggerSourceAudit;
        }

        public void SetRuntimeLoggerSourceAudit(bool value)
        {
            this._runtimeLoggerSourceAudit = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceDatabase()
        {
            return this._runtimeLoggerSourceDatabase;
        }

        public void SetRuntimeLoggerSourceDatabase(bool value)
        {
            this._runtimeLoggerSourceDatabase = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceGraphics()
        {
            return this._runtimeLoggerSourceGraphics;
        }

        public void SetRuntimeLoggerSourceGraphics(bool value)
        {
            this._runtimeLoggerSourceGraphics = value;
            this.Changed = true;
        }

        /// <summary>
        /// Reads the OPC source flag, which is separate from the OPC read and write flags that
        /// follow.
        /// </summary>
        public bool GetRuntimeLoggerSourceOPC()
        {
            return this._runtimeLoggerSourceOPC;
        }

        public void SetRuntimeLoggerSourceOPC(bool value)
        {
            this._runtimeLoggerSourceOPC = value;
            this.Changed = true;
        }

        /// <summary>
        /// The OPC read and write flags also have numbered setters, SetRuntimeLoggerOption08 and
        /// 09, which write these same fields.
        /// </summary>
        public bool GetRuntimeLoggerSourceOPCRead()
        {
            return this._runtimeLoggerSourceOPCRead;
        }

        public void SetRuntimeLoggerSourceOPCRead(bool value)
        {
            this._runtimeLoggerSourceOPCRead = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceOPCWrite()
        {
            return this._runtimeLoggerSourceOPCWrite;
        }

        public void SetRuntimeLoggerSourceOPCWrite(bool value)
        {
            this._runtimeLoggerSourceOPCWrite = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceOpcUaClient()
        {
            return this._runtimeLoggerSourceOpcUaClient;
        }

        public void SetRuntimeLoggerSourceOpcUaClient(bool value)
        {
            this._runtimeLoggerSourceOpcUaClient = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceOpcUaServer()
        {
            return this._runtimeLoggerSourceOpcUaServer;
        }

        public void SetRuntimeLoggerSourceOpcUaServer(bool value)
        {
            this._runtimeLoggerSourceOpcUaServer = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceSecurity()
        {
            return this._runtimeLoggerSourceSecurity;
        }

        public void SetRuntimeLoggerSourceSecurity(bool value)
        {
            this._runtimeLoggerSourceSecurity = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceService()
        {
            return this._runtimeLoggerSourceService;
        }

        public void SetRuntimeLoggerSourceService(bool value)
        {
            this._runtimeLoggerSourceService = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceSystem()
        {
            return this._runtimeLoggerSourceSystem;
        }

        public void SetRuntimeLoggerSourceSystem(bool value)
        {
            this._runtimeLoggerSourceSystem = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceTags()
        {
            return this._runtimeLoggerSourceTags;
        }

        public void SetRuntimeLoggerSourceTags(bool value)
        {
            this._runtimeLoggerSourceTags = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceTrigger()
        {
            return this._runtimeLoggerSourceTrigger;
        }

        public void SetRuntimeLoggerSourceTrigger(bool value)
        {
            this._runtimeLoggerSourceTrigger = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceTunneling()
        {
            return this._runtimeLoggerSourceTunneling;
        }

        public void SetRuntimeLoggerSourceTunneling(bool value)
        {
            this._runtimeLoggerSourceTunneling = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceUserMessage()
        {
            return this._runtimeLoggerSourceUserMessage;
        }

        public void SetRuntimeLoggerSourceUserMessage(bool value)
        {
            this._runtimeLoggerSourceUserMessage = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceVXL()
        {
            return this._runtimeLoggerSourceVXL;
        }

        public void SetRuntimeLoggerSourceVXL(bool value)
        {
            this._runtimeLoggerSourceVXL = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceViewer()
        {
            return this._runtimeLoggerSourceViewer;
        }

        public void SetRuntimeLoggerSourceViewer(bool value)
        {
            this._runtimeLoggerSourceViewer = value;
            this.Changed = true;
        }

        public bool GetRuntimeLoggerSourceWeb()
        {
            return this._runtimeLoggerSourceWeb;
        }

        public void SetRuntimeLoggerSourceWeb(bool value)
        {
            this._runtimeLoggerSourceWeb = value;
            this.Changed = true;
        }

        /// <summary>
        /// A third naming style: LoggerSourceX() reads and LoggerSourceXSet(bool) writes. These
        /// fields have no Get/Set pair. The driver flags can also be written through
        /// SetRuntimeLoggerOption02 to 05.
        /// </summary>
        public bool LoggerSourceDriver()
        {
            return this._runtimeLoggerSourceDriver;
        }

        public void LoggerSourceDriverSet(bool value)
        {
            this._runtimeLoggerSourceDriver = value;
            this.Changed = true;
        }

        /// <summary>
        /// The protocol analyzer flag is a separate field from the driver flag above. Setting the
        /// driver flag leaves it unchanged.
        /// </summary>
        public bool LoggerSourceDriverProtocolAnalyzer()
        {
            return this._runtimeLoggerSourceDriverProtocolAnalyzer;
        }

        public void LoggerSourceDriverProtocolAnalyzerSet(bool value)
        {
            this._runtimeLoggerSourceDriverProtocolAnalyzer = value;
            this.Changed = true;
        }

        public bool LoggerSourceDriverRead()
        {
            return this._runtimeLoggerSourceDriverRead;
        }

        public void LoggerSourceDriverReadSet(bool value)
        {
            this._runtimeLoggerSourceDriverRead = value;
            this.Changed = true;
        }

        public bool LoggerSourceDriverWrite()
        {
            return this._runtimeLoggerSourceDriverWrite;
        }

        public void LoggerSourceDriverWriteSet(bool value)
        {
            this._runtimeLoggerSourceDriverWrite = value;
            this.Changed = true;
        }

        public bool LoggerSourceHistory()
        {
            return this._runtimeLoggerSourceHistory;
        }

        public void LoggerSourceHistorySet(bool value)
        {
            this._runtimeLoggerSourceHistory = value;
            this.Changed = true;
        }

        /// <summary>
        /// The OPCHDA flag is also written by SetRuntimeLoggerOption07, and the history flag above
        /// by SetRuntimeLoggerOption06.
        /// </summary>
        public bool LoggerSourceOPCHDA()
        {
            return this._runtimeLoggerSourceOPCHDA;
        }

        public void LoggerSourceOPCHDASet(bool value)
        {
            this._runtimeLoggerSourceOPCHDA = value;
            this.Changed = true;
        }

        /// <summary>
        /// PI, PIRead and PIWrite are three separate flags. Setting the PI flag leaves the read and
        /// write flags as they were.
        /// </summary>
        public bool LoggerSourcePI()
        {
            return this._runtimeLoggerSourcePI;
        }

        public void LoggerSourcePISet(bool value)
        {
            this._runtimeLoggerSourcePI = value;
            this.Changed = true;
        }

        public bool LoggerSourcePIRead()
        {
            return this._runtimeLoggerSourcePIRead;
        }

        public void LoggerSourcePIReadSet(bool value)
        {
            this._runtimeLoggerSourcePIRead = value;
            this.Changed = true;
        }

        public bool LoggerSourcePIWrite()
        {
            return this._runtimeLoggerSourcePIWrite;
        }

        public void LoggerSourcePIWriteSet(bool value)
        {
            this._runtimeLoggerSourcePIWrite = value;
            this.Changed = true;
        }

        public bool LoggerSourceRecipe()
        {
            return this._runtimeLoggerSourceRecipe;
        }

        public void LoggerSourceRecipeSet(bool value)
        {
            this._runtimeLoggerSourceRecipe = value;
            this.Changed = true;
        }

        public bool LoggerSourceReport()
        {
            return this._runtimeLoggerSourceReport;
        }

        public void LoggerSourceReportSet(bool value)
        {
            this._runtimeLoggerSourceReport = value;
            this.Changed = true;
        }

        /// <summary>
        /// The advanced rule-based flag is its own field. Setting this flag does not set it.
        /// </summary>
        public bool LoggerSourceRuleBasedSystem()
        {
            return this._runtimeLoggerSourceRuleBasedSystem;
        }

        public void LoggerSourceRuleBasedSystemSet(bool value)
        {
            this._runtimeLoggerSourceRuleBasedSystem = value;
            this.Changed = true;
        }

        public bool LoggerSourceRuleBasedSystemAdvanced()
        {
            return this._runtimeLoggerSourceRuleBasedSystemAdvanced;
        }

        public void LoggerSourceRuleBasedSystemAdvancedSet(bool value)
        {
            this._runtimeLoggerSourceRuleBasedSystemAdvanced = value;
            this.Changed = true;
        }

        // The numbered options are the source flags that the "all" switch clears besides the ones it
        // names, in the order it calls them.
        public void SetRuntimeLoggerOption01(bool value)
        {
            // Writes the same field as SetRuntimeLoggerSourceAudit, so either path changes the
            // stored audit flag. For example, SetRuntimeLoggerOption01(true) makes
            // GetRuntimeLoggerSourceAudit() return true and sets Changed.
            this._runtimeLoggerSourceAudit = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption02(bool value)
        {
            // Options 02 to 05 write the four driver flags. These are the same fields that
            // LoggerSourceDriverSet, LoggerSourceDriverProtocolAnalyzerSet,
            // LoggerSourceDriverReadSet and LoggerSourceDriverWriteSet write.
            this._runtimeLoggerSourceDriver = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption03(bool value)
        {
            this._runtimeLoggerSourceDriverProtocolAnalyzer = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption04(bool value)
        {
            this._runtimeLoggerSourceDriverRead = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption05(bool value)
        {
            this._runtimeLoggerSourceDriverWrite = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption06(bool value)
        {
            this._runtimeLoggerSourceHistory = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption07(bool value)
        {
            this._runtimeLoggerSourceOPCHDA = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption08(bool value)
        {
            // Options 08 to 11 write the OPC read, OPC write, OPC UA client and OPC UA server
            // flags. Their Get/Set accessors read and write the same fields.
            this._runtimeLoggerSourceOPCRead = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption09(bool value)
        {
            this._runtimeLoggerSourceOPCWrite = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption10(bool value)
        {
            this._runtimeLoggerSourceOpcUaClient = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption11(bool value)
        {
            this._runtimeLoggerSourceOpcUaServer = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption12(bool value)
        {
            // Options 12 to 14 write the PI, PI read and PI write flags, the same fields as the
            // LoggerSourcePI...Set methods.
            this._runtimeLoggerSourcePI = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption13(bool value)
        {
            this._runtimeLoggerSourcePIRead = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption14(bool value)
        {
            this._runtimeLoggerSourcePIWrite = value;
            this.Changed = true;
        }

        /// <summary>
        /// Options 15 to 18 write the recipe, report, rule-based and advanced rule-based flags,
        /// shared with their LoggerSource...Set methods.
        /// </summary>
        public void SetRuntimeLoggerOption15(bool value)
        {
            this._runtimeLoggerSourceRecipe = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption16(bool value)
        {
            this._runtimeLoggerSourceReport = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption17(bool value)
        {
            this._runtimeLoggerSourceRuleBasedSystem = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption18(bool value)
        {
            this._runtimeLoggerSourceRuleBasedSystemAdvanced = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption19(bool value)
        {
            // Option 19 writes the web flag even though it comes between the rule-based and tags
            // options. The numbering does not follow field order or name order.
            this._runtimeLoggerSourceWeb = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption20(bool value)
        {
            // Options 20 to 23 write the tags, trigger, user message and viewer flags, each shared
            // with its Get/Set pair.
            this._runtimeLoggerSourceTags = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption21(bool value)
        {
            this._runtimeLoggerSourceTrigger = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption22(bool value)
        {
            this._runtimeLoggerSourceUserMessage = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerOption23(bool value)
        {
            // No numbered option writes the alarm, database, graphics, OPC, security, service,
            // system, tunneling, VXL or all flags. Those have only their own setters.
            this._runtimeLoggerSourceViewer = value;
            this.Changed = true;
        }

    }
}
