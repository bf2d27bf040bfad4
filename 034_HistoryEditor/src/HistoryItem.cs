/*
 * Holds one tag's history-logging settings as a bindable, data-contract-serialized object: the
 * tag, the save mode flags, the time frequency or trigger, retention days, file or database
 * storage and the timestamp format. Defaults come from either constructor, and the second one
 * copies the settings of a document's DefaultItem. OnDeserialized repairs values after loading.
 * Most setters raise PropertyChanging and then PropertyChanged, and some also notify computed
 * properties such as DaysToKeepEnable, DatabaseVisibility, ConfigEnable and ConfigVisibility so
 * bound views refresh. Paired Register/Unregister helpers manage the events, and a static
 * GetItemIndex event supplies the list index used to build UI automation IDs. Fields without
 * DataMember, such as LastValue, LastQuality and TimeCounter, hold runtime state and are not
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Runtime.Serialization;
using Kernel.Tag;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.Logic;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Messages;

namespace HistoryEditor
{
    /// <summary>
    /// Only fields marked DataMember are written and read. DataContractSerializer runs no
    /// constructor on load, so unmarked fields such as lastQuality and lastTimeFrequency come back
    /// as type defaults, and OnDeserialized patches the ones that matter.
    /// </summary>
    [DataContract(Name = "HistoryItem", Namespace = "HistoryEditor")]
    public class HistoryItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IDataErrorInfo, IReferencedObject, IDisposable, IHistoryItem
    {
        [DataMember(Name = "TagName")]
        private string tagName;

        [DataMember(Name = "NeverDeleteHistory")]
        private bool neverDeleteHistory;

        [DataMember(Name = "CheckTablesOnStart")]
        private bool checkTablesOnStart;

        [DataMember(Name = "SaveToDisk")]
        private bool saveToDisk;

        [DataMember(Name = "DaysToKeep")]
        private int daysToKeep;

        /// <summary>
        /// SaveMode sits next to the three flags IsOnTagChanged, IsTimeFrequency and IsTrigger.
        /// OnDeserialized keeps them in step for the "0" frequency case, and no setter here ties
        /// them together.
        /// </summary>
        [DataMember(Name = "SaveMode")]
        private HistorySaveMode saveMode;

        [DataMember(Name = "IsOnTagChanged")]
        private bool isOnTagChanged;

        [DataMember(Name = "IsTimeFrequency")]
        private bool isTimeFrequency;

        [DataMember(Name = "IsTrigger")]
        private bool isTrigger;

        [DataMember(Name = "TagChangeDeadBand")]
        private double tagChangeDeadBand;

        [DataMember(Name = "SaveTrigger")]
        private string saveTrigger;

        /// <summary>
        /// Stored as a string so that an "@"-prefixed value can be kept as is. The TimeFrequency
        /// setter replaces any other value that is not a positive integer with "1".
        /// </summary>
        [DataMember(Name = "TimeFrequency")]
        private string timeFrequency;

        /// <summary>
        /// ExistsOldFile and DatabaseVisibility treat 0 as file storage in the project's History
        /// folder and any other value as database storage through DatabaseConnection.
        /// </summary>
        [DataMember(Name = "HistoryType")]
        private int historyType;

        [DataMember(Name = "DatabaseConnection")]
        private string databaseConnection;

        [DataMember(Name = "VisibilityDB")]
        private Visibility visibilityDB;

        [DataMember(Name = "VisibilityTF")]
        private Visibility visibilityTF;

        /// <summary>
        /// Passed to GetEditorReference. OnDeserialized replaces an empty Guid, and Dispose resets
        /// it to empty.
        /// </summary>
        [DataMember(Name = "HistoryID")]
        private Guid historyID;

        [DataMember(Name = "DefaultConfig")]
        private bool defaultConfig;

        [DataMember(Name = "SaveTsFormatted")]
        private bool saveTsFormatted;

        [DataMember(Name = "TsFormatIndex")]
        private int tsFormatIndex;

        /// <summary>
        /// Nullable so that data saved before this member existed loads as null. OnDeserialized and
        /// the getter then derive it from saveTsFormatted: true gives 1, false gives 0.
        /// </summary>
        [DataMember(Name = "TsFormatTypeIndex")]
        private int? tsFormatTypeIndex;

        /// <summary>
        /// Never serialized. When it is null or empty, ConnectionItems falls back to the project's
        /// database connection names.
        /// </summary>
        private List<string> connectionItems;
        private string lastTimeFrequency;

        /// <summary>
        /// Static, so both lists are shared by every item, and the static setters replace them for
        /// all items at once.
        /// </summary>
        private static List<string> tsFormatComboBoxItems = new List<string> { ConfigSuite.Internationalization.StringTable.HistoryItem_TsType_None, ConfigSuite.Internationalization.StringTable.HistoryItem_TsType_TsGmt0, ConfigSuite.Internationalization.StringTable.HistoryItem_TsType_TsLocal };
        private static List<string> tsComboBoxItems = new List<string> { ConfigSuite.Internationalization.StringTable.HistoryView_TsFormatComboBox_24HourFormat, ConfigSuite.Internationalization.StringTable.HistoryView_TsFormatComboBox_12HourFormat };

        private bool isDefaultItem = false;
        /// <summary>
        /// Snapshot of historyType taken at load. CheckOldHistories compares against it to tell
        /// whether the storage type changed since then.
        /// </summary>
        private int historyTypeSaved;
        private bool saved = false;
        /// <summary>
        /// Three-state answer with null meaning "not decided". It is read only through
        /// CheckOldHistories and DeleteOldHistory.
        /// </summary>
        private bool? deleteOldHistory = null;
        private bool isValid = false;
        private bool isNew = false;
        private string lastErrorMessage;
        private string lastValue;
        private int lastQuality;
        /// <summary>
        /// Exposed as LastEngItem.
        /// </summary>
        private object rawValue;
        private int timeCounter;

        /// <summary>
        /// Runs after the fields are filled from the stream and before the object is handed back.
        /// No handlers can be subscribed yet, so the property setters used here notify nobody.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            ChangeVState();
            if (HistoryID == Guid.Empty)
            {
                HistoryID = Guid.NewGuid();
            }
            if (tagName == null)
            {
                tagName = "";
            }
            // Every loaded item ends up with SaveToDisk true, whatever value was stored.
            if (!saveToDisk)
            {
                saveToDisk = true;
            }
            // A stored frequency of exactly "0" turns the item into an on-change item. It clears
            // the time flag and sets the change flag and SaveMode. The string itself stays "0"
            // because it is assigned to the field, not through the setter.
            if (timeFrequency == "0")
            {
                isTimeFrequency = false;
                isOnTagChanged = true;
                SaveMode = HistorySaveMode.OnTagChange;
            }
            if (lastErrorMessage == null)
            {
                lastErrorMessage = string.Empty;
            }
            if (!tsFormatTypeIndex.HasValue)
            {
                tsFormatTypeIndex = saveTsFormatted ? 1 : 0;
            }
            // A fresh snapshot means CheckOldHistories returns null until HistoryType is changed
            // after loading.
            historyTypeSaved = historyType;
        }

        /// <summary>
        /// Defaults: a time-frequency item saving every "10" with a fresh Guid, default config on,
        /// quality 192, and SaveMode Null until a mode is chosen.
        /// </summary>
        public HistoryItem()
        {
            tagName = "";
            checkTablesOnStart = true;
            saveToDisk = true;
            daysToKeep = 1;
            saveMode = HistorySaveMode.Null;
            isTimeFrequency = true;
            timeFrequency = "10";
            historyID = Guid.NewGuid();
            defaultConfig = true;
            tsFormatTypeIndex = 0;
            lastTimeFrequency = "";
            lastErrorMessage = string.Empty;
            lastQuality = 192;
        }

        /// <summary>
        /// doc must not be null, because doc.DefaultItem is read unguarded. The same defaults are
        /// set first. When the document has a default item, its settings are copied through the
        /// setters, so TimeFrequency is normalized and IsNew runs ChangeVState. TagName, HistoryID
        /// and TagChangeDeadBand are not copied, and SaveToDisk is forced true.
        /// </summary>
        public HistoryItem(HistoryDocument doc)
        {
            this.tagName = string.Empty;
            checkTablesOnStart = true;
            saveToDisk = true;
            daysToKeep = 1;
            saveMode = HistorySaveMode.Null;
            isTimeFrequency = true;
            timeFrequency = "10";
            historyID = Guid.NewGuid();
            defaultConfig = true;
            tsFormatTypeIndex = 0;
            lastTimeFrequency = "";
            lastErrorMessage = string.Empty;
            lastQuality = 192;
            if (doc.DefaultItem != null)
            {
                IsNew = true;
                NeverDeleteHistory = doc.DefaultItem.NeverDeleteHistory;
                CheckTablesOnStart = doc.DefaultItem.CheckTablesOnStart;
                SaveToDisk = true;
                DaysToKeep = doc.DefaultItem.DaysToKeep;
                IsOnTagChanged = doc.DefaultItem.IsOnTagChanged;
                IsTimeFrequency = doc.DefaultItem.IsTimeFrequency;
                IsTrigger = doc.DefaultItem.IsTrigger;
                SaveTrigger = doc.DefaultItem.SaveTrigger;
                TimeFrequency = doc.DefaultItem.TimeFrequency;
                HistoryType = doc.DefaultItem.HistoryType;
                DatabaseConnection = doc.DefaultItem.DatabaseConnection;
                SaveTsFormatted = doc.DefaultItem.SaveTsFormatted;
                TsFormatTypeIndex = doc.DefaultItem.TsFormatTypeIndex;
                TsFormatIndex = doc.DefaultItem.TsFormatIndex;
            }
        }

        public string TagName
        {
            get { return tagName; }
            set
            {
                if (tagName != value)
                {
                    // tagName is null only after Dispose. In that case PropertyChanged fires
                    // without a preceding PropertyChanging.
                    if (tagName != null)
                    {
                        OnPropertyChanging("TagName");
                    }
                    tagName = value;
                    // Setting any tag name resets both visibility flags to Visible.
                    ChangeVState();
                    OnPropertyChanged("TagName");
                }
            }
        }

        public bool NeverDeleteHistory
        {
            get { return neverDeleteHistory; }
            set
            {
                if (neverDeleteHistory != value)
                {
                    OnPropertyChanging("NeverDeleteHistory");
                    neverDeleteHistory = value;
                    OnPropertyChanged("NeverDeleteHistory");
                    // DaysToKeepEnable is computed from this flag, so views bound to it must be
                    // told as well.
                    OnPropertyChanged("DaysToKeepEnable");
                }
            }
        }

        public bool CheckTablesOnStart
        {
            get { return checkTablesOnStart; }
            set
            {
                // Notifies even when the value is unchanged, unlike most setters here.
                OnPropertyChanging("CheckTablesOnStart");
                checkTablesOnStart = value;
                OnPropertyChanged("CheckTablesOnStart");
            }
        }

        public bool SaveToDisk
        {
            get { return saveToDisk; }
            set
            {
                if (saveToDisk != value)
                {
                    OnPropertyChanging("SaveToDisk");
                    saveToDisk = value;
                    OnPropertyChanged("SaveToDisk");
                    // Also notifies DaysToKeepEnable, although that property reads only
                    // NeverDeleteHistory.
                    OnPropertyChanged("DaysToKeepEnable");
                }
            }
        }

        public int DaysToKeep
        {
            get { return daysToKeep; }
            set
            {
                if (daysToKeep != value)
                {
                    OnPropertyChanging("DaysToKeep");
                    daysToKeep = value;
                    OnPropertyChanged("DaysToKeep");
                }
            }
        }

        public HistorySaveMode SaveMode
        {
            get { return saveMode; }
            set
            {
                // No equality check and no PropertyChanging event. Every assignment raises
                // PropertyChanged.
                saveMode = value;
                OnPropertyChanged("SaveMode");
            }
        }

        /// <summary>
        /// Unconditionally shows both the database and time-frequency parts of the view. TagName,
        /// IsNew and OnDeserialized call it.
        /// </summary>
        public void ChangeVState()
        {
            VisibilityDB = Visibility.Visible;
            VisibilityTF = Visibility.Visible;
        }

        public bool IsOnTagChanged
        {
            get { return isOnTagChanged; }
            set
            {
                if (isOnTagChanged != value)
                {
                    OnPropertyChanging("IsOnTagChanged");
                    isOnTagChanged = value;
                    OnPropertyChanged("IsOnTagChanged");
                }
            }
        }

        public bool IsTimeFrequency
        {
            get { return isTimeFrequency; }
            set
            {
                if (isTimeFrequency != value)
                {
                    OnPropertyChanging("IsTimeFrequency");
                    isTimeFrequency = value;
                    OnPropertyChanged("IsTimeFrequency");
                }
            }
        }

        public bool IsTrigger
        {
            get { return isTrigger; }
            set
            {
                if (isTrigger != value)
                {
                    OnPropertyChanging("IsTrigger");
                    isTrigger = value;
                    OnPropertyChanged("IsTrigger");
                }
            }
        }

        public double TagChangeDeadBand
        {
            get { return tagChangeDeadBand; }
            set
            {
                if (tagChangeDeadBand != value)
                {
                    OnPropertyChanging("TagChangeDeadBand");
                    tagChangeDeadBand = value;
                    OnPropertyChanged("TagChangeDeadBand");
                }
            }
        }

        public string SaveTrigger
        {
            get { return saveTrigger; }
            set
            {
                if (saveTrigger != value)
                {
                    // Like TagName, PropertyChanging is skipped while the old value is null, for
                    // example on the first assignment or after Dispose.
                    if (saveTrigger != null)
                    {
                        OnPropertyChanging("SaveTrigger");
                    }
                    saveTrigger = value;
                    OnPropertyChanged("SaveTrigger");
                }
            }
        }

        public List<string> ConnectionItems
        {
            // Without a stored list, each call builds a new list from the keys of
            // ProjectSettingsHandler.DataBaseConnections. Edits to that returned list are
            // therefore not kept, and an empty stored list behaves like none.
            get
            {
                if (connectionItems == null || connectionItems.Count == 0)
                {
                    List<string> destinations = new List<string>();
                    foreach (string s in ProjectSettingsHandler.DataBaseConnections.Keys)
                    {
                        destinations.Add(s);
                    }
                    return destinations;
                }
                else
                {
                    return connectionItems;
                }
            }
            set
            {
                // Also notifies DatabaseConnection, so a bound selector re-reads its current value
                // against the new item list.
                connectionItems = value;
                OnPropertyChanged("ConnectionItems");
                OnPropertyChanged("DatabaseConnection");
            }
        }

        public string LastTimeFrequency
        {
            // Holds the value TimeFrequency had before its last change, including a value the
            // setter later replaced.
            get 
            {
                return lastTimeFrequency;
            }

            set
            {
                if (lastTimeFrequency != value)
                {
                    lastTimeFrequency = value;
                    OnPropertyChanged("LastTimeFrequency");
                }
            }
        }

        public string TimeFrequency
        {
            get { return timeFrequency; }
            // value must not be null, because StartsWith is called on it. A failed TryParse leaves
            // d at 0. Examples: "@Freq" is kept; "15" is kept; "0", "-5" and "abc" all become "1".
            // The previous value moves to lastTimeFrequency before the new one is stored.
            set
            {
                if (timeFrequency != value)
                {
                    int d;
                    OnPropertyChanging("TimeFrequency");
                    int.TryParse(value, out d);
                    lastTimeFrequency = timeFrequency;
                    timeFrequency = value.StartsWith("@") ? value : (d <= 0 ? "1" : value);
                    // lastTimeFrequency was written to the field directly, so its notification is
                    // raised here by hand.
                    OnPropertyChanged("LastTimeFrequency");
                    OnPropertyChanged("TimeFrequency");
                }
            }
        }

        public int HistoryType
        {
            get { return historyType; }
            set
            {
                if (historyType != value)
                {
                    OnPropertyChanging("HistoryType");
                    historyType = value;
                    OnPropertyChanged("HistoryType");
                    // DatabaseVisibility depends on HistoryType, so bound views need this second
                    // notification.
                    OnPropertyChanged("DatabaseVisibility");
                }
            }
        }

        public string DatabaseConnection
        {
            get { return databaseConnection; }
            set
            {
                if (databaseConnection != value)
                {
                    OnPropertyChanging("DatabaseConnection");
                    databaseConnection = value;
                    OnPropertyChanged("DatabaseConnection");
                }
            }
        }

        public bool SaveTsFormatted
        {
            get { return saveTsFormatted; }
            set
            {
                if (saveTsFormatted != value)
                {
                    OnPropertyChanging("SaveTsFormatted");
                    saveTsFormatted = value;
                    OnPropertyChanged("SaveTsFormatted");
                }
            }
        }

        public static List<string> TsFormatComboBoxItems
        {
            get { return tsFormatComboBoxItems; }
            set { tsFormatComboBoxItems = value; }
        }

        public static List<string> TsComboBoxItems
        {
            get { return tsComboBoxItems; }
            set { tsComboBoxItems = value; }
        }

        public int TsFormatTypeIndex
        {
            // Same fallback as OnDeserialized, in case the field is still null.
            get
            {
                if (tsFormatTypeIndex == null)
                {
                    return saveTsFormatted ? 1 : 0;
                }
                return (int)tsFormatTypeIndex;
            }
            set
            {
                // The comparison is between an int? and an int, so a null field always counts as
                // different.
                if (tsFormatTypeIndex != value)
                {
                    OnPropertyChanging("TsFormatTypeIndex");
                    tsFormatTypeIndex = value;
                    OnPropertyChanged("TsFormatTypeIndex");
                }
            }
        }

        public int TsFormatIndex
        {
            get { return tsFormatIndex; }
            set
            {
                if (tsFormatIndex != value)
                {
                    OnPropertyChanging("TsFormatIndex");
                    tsFormatIndex = value;
                    OnPropertyChanged("TsFormatIndex");
                }
            }
        }
        /// <summary>
        /// Returns false for an empty tag. For HistoryType 0 it scans the project History folder,
        /// which must exist or GetFiles throws. Only names ending in ".HF" (case-sensitive) count,
        /// and a match is any such name that starts with the tag name, compared in upper case. For
        /// other types it looks in the database through DatabaseConnection, and with no connection
        /// set it returns false.
        /// </summary>
        public bool ExistsOldFile()
        {
            bool ret = false;
            if (string.IsNullOrEmpty(TagName))
            {
                return false;
            }
            if (HistoryType == 0)
            {
                string[] files = System.IO.Directory.GetFiles(Paths.AppendProjectPath("History"));
                foreach (string filePath in files)
                {
                    string fileName = System.IO.Path.GetFileName(filePath);
                    if (!fileName.EndsWith(".HF"))
                    {
                        continue;
                    }
                    if (fileName.ToUpper().StartsWith(Tag.ToUpper()))
                    {
                        ret = true;
                        break;
                    }
                }
            }
            else if (!string.IsNullOrEmpty(DatabaseConnection))
            {
                DatabaseManager manager = new DatabaseManager(DatabaseConnection);
                // The tag is used as the table name when it passes ValidateTableName and is
                // converted otherwise. A tag "Tank" with a connection suffix S gives the table
                // name "hist_Tank_S".
                string storageName = DatabaseManager.ValidateTableName(Tag) ? Tag : DatabaseManager.TagNameToTableName(Tag);
                string tableName = "hist_" + storageName + "_" + manager.GetSuffix(DatabaseConnection);
                if (manager.CheckTableExists(tableName))
                {
                    // History is considered present only if the table exists and GetMaxId on it is
                    // 0 or more.
                    ret = manager.GetMaxId(tableName) >= 0;
                }
                manager.Close();
            }
            return ret;
        }

        public Visibility DatabaseVisibility
        {
            get
            {
                // 0 hides the database controls; every other type shows them.
                switch (HistoryType)
                {
                    case 0:
                        return Visibility.Collapsed;
                    default:
                        return Visibility.Visible;
                }
            }
        }

        public Visibility VisibilityDB
        {
            get { return visibilityDB; }
            set
            {
                visibilityDB = value;
                OnPropertyChanged("VisibilityDB");
            }
        }

        public Visibility VisibilityTF
        {
            get { return visibilityTF; }
            set
            {
                visibilityTF = value;
                OnPropertyChanged("VisibilityTF");
            }
        }

        /// <summary>
        /// No change notification; views are not told when the id changes.
        /// </summary>
        public Guid HistoryID
        {
            get { return historyID; }
            set
            {
                historyID = value;
            }
        }

        /// <summary>
        /// No equality check. Every assignment notifies the two computed properties that depend on
        /// it.
        /// </summary>
        public bool DefaultConfig
        {
            get { return defaultConfig; }
            set
            {
                OnPropertyChanging("DefaultConfig");
                defaultConfig = value;
                OnPropertyChanged("DefaultConfig");
                OnPropertyChanged("ConfigEnable");
                OnPropertyChanged("ConfigVisibility");
            }
        }

        /// <summary>
        /// Plain flag with no notification; nothing in this class reads it.
        /// </summary>
        public bool IsDefaultItem
        {
            get { return isDefaultItem; }
            set
            {
                isDefaultItem = value;
            }
        }

        public bool DaysToKeepEnable
        {
            get { return !NeverDeleteHistory; }
        }

        public bool? DeleteOldHistory
        {
            get { return deleteOldHistory; }
            set { deleteOldHistory = value; }
        }

        public string Tag
        {
            get { return TagName; }
            set
            {
                string tagPath;
                if (value.StartsWith("@"))
                {
                    tagPath = value;
                    value = value.Substring(1);
                }
                else
                {
                    tagPath = "@" + value;
                }
                GeneralTagEnumerator enumerator = new GeneralTagEnumerator(tagPath, null);
                // The tag path resolves to nothing, so the item is marked invalid and TagName is
                // left as it was.
                if (!enumerator.MoveNext())
                {
                    IsValid = false;
                    return;
                }
                // Validity is refreshed even when the name is unchanged, so re-entering the same
                // tag still updates the error state.
                IsValid = enumerator.Current.IsValid;
                if (TagName == value)
                {
                    return;
                }
                // TagName raises its own change events before the tag object is looked up. "Tag"
                // is announced last.
                TagName = value;
                object target = enumerator.FindTag(enumerator.Current);

                // Only a warning is logged for these target types; the tag name is still accepted.
                if (target is AbstractVector || target is TagManager)
                {
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, StringTable.HistoryWarning);
                }
                OnPropertyChanged("Tag");
            }
        }

        public bool IsValid
        {
            get { return isValid; }
            // Only Tag can set it. The indexer reads it to report the tag error.
            private set
            {
                if (isValid != value)
                {
                    isValid = value;
                    OnPropertyChanged("IsValid");
                }
            }
        }

        public bool IsNew
        {
            get { return isNew; }
            // A change runs ChangeVState, which resets both visibility flags to Visible.
            set
            {
                if (isNew != value)
                {
                    isNew = value;
                    ChangeVState();
                    OnPropertyChanged("IsNew");
                }
            }
        }

        /// <summary>
        /// Collapsed while the default configuration is in use; DefaultConfig raises its change
        /// notification.
        /// </summary>
        public Visibility ConfigVisibility
        {
            get
            {
                if (DefaultConfig)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public bool ConfigEnable
        {
            get { return !DefaultConfig; }
        }

        /// <summary>
        /// Maps an item to its position in the host's list. Because GetItemIndex is static, one
        /// subscriber serves every item. With several subscribers, the invocation returns the last
        /// one's result.
        /// </summary>
        public delegate int GetItemIndexHandler(HistoryItem item);

        public static event GetItemIndexHandler GetItemIndex;

        /// <summary>
        /// Index 3 gives "3ExpHistory". With no subscriber this and the other automation ID
        /// properties return an empty string.
        /// </summary>
        public string ExpHistoryAutomationID
        {
            get
            {
                if (GetItemIndex != null)
                {
                    int index = GetItemIndex(this);
                    return string.Format("{0}ExpHistory", index.ToString());
                }
                else
                {
                    return "";
                }
            }
        }

        public string HistoryTagPickerAutomationID
        {
            get
            {
                if (GetItemIndex != null)
                {
                    int index = GetItemIndex(this);
                    return string.Format("{0}History", index.ToString());
                }
                else
                {
                    return "";
                }
            }
        }

        public string SaveToDiskAutomationID
        {
            get
            {
                if (GetItemIndex != null)
                {
                    int index = GetItemIndex(this);
                    return string.Format("{0}SaveToDisk", index.ToString());
                }
                else {
                    return "";
                }
            }
        }

        public string NeverDeleteHistoryAutomationID
        {
            get
            {
                if (GetItemIndex != null)
                {
                    int index = GetItemIndex(this);
                    return string.Format("{0}NeverDeleteHistory", index.ToString());
                }
                else
                {
                    return "";
                }
            }
        }

        public string DaysToKeepAutomationID
        {
            get
            {
                if (GetItemIndex != null)
                {
                    int index = GetItemIndex(this);
                    return string.Format("{0}DaysToKeep", index.ToString());
                }
                else
                {
                    return "";
                }
            }
        }

        public string IsOnTagChangedAutomationID
        {
            get
            {
                if (GetItemIndex != null)
                {
                    int index = GetItemIndex(this);
                    return string.Format("{0}IsOnTagChanged", index.ToString());
                }
                else
                {
                    return "";
                }
            }
        }

        public string IsTimeFrequencyAutomationID
        {
            get
            {
                if (GetItemIndex != null)
                {
                    int index = GetItemIndex(this);
                    return string.Format("{0}IsTimeFrequency", index.ToString());
                }
                else
                {
                    return "";
                }
            }
        }

        public string IsTriggerAutomationID
        {
            get
            {
                if (GetItemIndex != null)
                {
                    int index = GetItemIndex(this);
                    return string.Format("{0}IsTrigger", index.ToString());
                }
                else
                {
                    return "";
                }
            }
        }

        public string DeadBandAutomationID
        {
            get
            {
                if (GetItemIndex != null)
                {
                    int index = GetItemIndex(this);
                    return string.Format("{0}DeadBand", index.ToString());
                }
                else
                {
                    return "";
                }
            }
        }

        public string TimeFreqAutomationID
        {
            get
            {
                if (GetItemIndex != null)
                {
                    int index = GetItemIndex(this);
                    return string.Format("{0}TimeFreq", index.ToString());
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Does nothing while LogicalCompiler.ValidatingApplication is set. Before adding the
        /// handler it removes any subscriber with the same method, so registering the same method
        /// twice leaves one. The match is by method only, so a subscriber with that method on
        /// another instance is removed too.
        /// </summary>
        public static void RegisterGetItemIndex(GetItemIndexHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            if (GetItemIndex != null)
            {
                UnregisterGetItemIndex(handler);
            }
            GetItemIndex += handler;
        }

        /// <summary>
        /// Removes every subscriber whose method equals the handler's method, whatever its target
        /// instance.
        /// </summary>
        public static void UnregisterGetItemIndex(GetItemIndexHandler handler)
        {
            if (GetItemIndex != null)
            {
                foreach (Delegate d in GetItemIndex.GetInvocationList())
                {
                    if (d.Method == handler.Method)
                    {
                        GetItemIndex -= (GetItemIndexHandler)d;
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies nothing before invoking, so a subscriber removed on another thread between the
        /// check and the call can still be invoked or hit null.
        /// </summary>
        private void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Same guard and same method-based deduplication as RegisterGetItemIndex, applied to this
        /// item's PropertyChanged.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            if (PropertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
            }
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
            {
                foreach (Delegate d in PropertyChanged.GetInvocationList())
                {
                    if (d.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)d;
                    }
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        private void OnPropertyChanging(string prop)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(prop));
            }
        }

        /// <summary>
        /// Same pattern for PropertyChanging: skipped during validation, and any earlier subscriber
        /// with the same method is removed first.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            if (PropertyChanging != null)
            {
                UnregisterOnPropertyChanging(handler);
            }
            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                foreach (Delegate d in PropertyChanging.GetInvocationList())
                {
                    if (d.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)d;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the copy through the setters, so the clone starts with no subscribers and
        /// TimeFrequency goes through normalization again. It keeps the same HistoryID. Members not
        /// listed keep the parameterless defaults, for example HistoryType 0, CheckTablesOnStart
        /// true and an empty LastValue. A null tsFormatTypeIndex is resolved with the same fallback
        /// as the getter.
        /// </summary>
        public object Clone()
        {
            return new HistoryItem()
            {
                DaysToKeep = this.DaysToKeep,
                NeverDeleteHistory = this.NeverDeleteHistory,
                SaveMode = this.SaveMode,
                IsOnTagChanged = this.IsOnTagChanged,
                IsTimeFrequency = this.IsTimeFrequency,
                IsTrigger = this.IsTrigger,
                SaveToDisk = this.SaveToDisk,
                SaveTrigger = this.SaveTrigger,
                TagChangeDeadBand = this.TagChangeDeadBand,
                TagName = this.TagName,
                TimeFrequency = this.TimeFrequency,
                HistoryID = this.HistoryID,
                DefaultConfig = this.DefaultConfig,
                SaveTsFormatted = this.saveTsFormatted,
                TsFormatTypeIndex = this.tsFormatTypeIndex == null ? (saveTsFormatted ? 1 : 0) : (int)this.tsFormatTypeIndex,
                TsFormatIndex = this.tsFormatIndex
            };
        }

        /// <summary>
        /// The setter returns early on an equal value, so PropertyChanged("Error") fires only on a
        /// real change.
        /// </summary>
        public string Error
        {
            get
            {
                return lastErrorMessage;
            }
            set
            {
                if (lastErrorMessage == value)
                {
                    return;
                }
                lastErrorMessage = value;
                OnPropertyChanged("Error");
            }
        }

        /// <summary>
        /// Data-error lookup for bound views. Only the "Tag" column can report an error, and only
        /// while IsValid is false; all other columns return null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (!IsValid && columnName == "Tag")
                {
                    return StringTable.HistoryView_TagError;
                }
                return null;
            }
        }

        /// <summary>
        /// Asked by EvaluateSaveTrigger whether the save trigger holds.
        /// </summary>
        public delegate bool CheckDocumentStatusHandler();

        public event CheckDocumentStatusHandler OnCheckDocumentStatus;

        /// <summary>
        /// Runtime-only values with plain accessors and no notification. They are not serialized.
        /// </summary>
        public string LastValue
        {
            get
            {
                return lastValue;
            }
            set
            {
                lastValue = value;
            }
        }

        public int LastQuality
        {
            get
            {
                return lastQuality;
            }
            set
            {
                lastQuality = value;
            }
        }
        public object LastEngItem
        {
            get
            {
                return rawValue;
            }
            set
            {
                rawValue = value;
            }
        }

        public int TimeCounter
        {
            get
            {
                return timeCounter;
            }
            set
            {
                timeCounter = value;
            }
        }

        /// <summary>
        /// Equal values return early. Assigning HistoryType here re-arms the "no change" state that
        /// CheckOldHistories reports.
        /// </summary>
        public int HistoryTypeSaved
        {
            get
            {
                return historyTypeSaved;
            }
            set
            {
                if (historyTypeSaved == value)
                {
                    return;
                }
                historyTypeSaved = value;
            }
        }

        /// <summary>
        /// Returns null when the storage type equals the snapshot, meaning there is nothing to
        /// decide. Otherwise it returns the user's choice, which may still be null. Loaded with 0,
        /// switched to 1, with DeleteOldHistory true, it returns true.
        /// </summary>
        public bool? CheckOldHistories()
        {
            if (historyType == historyTypeSaved)
            {
                return null;
            }
            return deleteOldHistory;
        }

        /// <summary>
        /// With no subscriber the trigger counts as false. With several, the last one's result is
        /// returned.
        /// </summary>
        public bool EvaluateSaveTrigger()
        {
            if(OnCheckDocumentStatus != null)
            {
                return OnCheckDocumentStatus();
            }
            else
            {
               return false;
            }
        }
       
        /// <summary>
        /// Unlike the other Register helpers, this one has no ValidatingApplication check. It
        /// removes any subscriber with the same method before adding.
        /// </summary>
        public void RegisterOnCheckDocumentStatus(CheckDocumentStatusHandler handler)
        {
            if (OnCheckDocumentStatus != null)
            {
                UnregisterOnCheckDocumentStatus(handler);
            }
            OnCheckDocumentStatus += handler;
        }

        public void UnregisterOnCheckDocumentStatus(CheckDocumentStatusHandler handler)
        {
            if (OnCheckDocumentStatus != null)
            {
                foreach (Delegate d in OnCheckDocumentStatus.GetInvocationList())
                {
                    if (d.Method == handler.Method)
                    {
                        OnCheckDocumentStatus -= (CheckDocumentStatusHandler)d;
                    }
                }
            }
        }

        /// <summary>
        /// The reference carries only the item's id, so after Dispose it would carry Guid.Empty.
        /// </summary>
        public EditorReference GetEditorReference()
        {
            return new HistoryEditorReference(historyID);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The saved flag lets the cleanup run only once. With disposing true it clears the id, the
        /// last raw value, the trigger and the tag name. After that, TagName is null, and the next
        /// tag assignment skips PropertyChanging.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!saved)
            {
                if (disposing)
                {
                    historyID = Guid.Empty;
                    rawValue = null;
                    saveTrigger = null;
                    tagName = null;
                }
                saved = true;
            }
        }
    }
}
