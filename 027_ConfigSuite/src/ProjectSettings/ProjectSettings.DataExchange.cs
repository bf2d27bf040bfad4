/*
 * Each setting is a serialized private field behind a public property. A getter supplies a default
 * when its field is null, and a setter stores the value as given and raises the shared Changed
 * flag of ProjectSettings. The DataMember names are the keys written to the saved project, so
 * renaming one leaves that value in older files unread.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ConfigSuite.ProjectSettings.Classes;

namespace ConfigSuite.ProjectSettings
{
    /// <summary>
    /// The Data Exchange settings of the project: the local broker, its polling and write limits,
    /// the connections to other brokers, the write rules and the ISA-95 namespace template. The
    /// numbers are stored as nullable so that a project saved before they existed reads the
    /// defaults.
    /// </summary>
    public partial class ProjectSettings
    {
        /// <summary>
        /// The two bools are not nullable, so a project file without their keys reads them as
        /// false.
        /// </summary>
        [DataMember(Name = "DataExchangeBrokerEnabled")]
        private bool _dataExchangeBrokerEnabled;
        [DataMember(Name = "DataExchangeApplicationName")]
        private string _dataExchangeApplicationName;
        /// <summary>
        /// Null means the key was absent. The getter then reports the default but writes nothing
        /// back, so the field stays null until a setter runs.
        /// </summary>
        [DataMember(Name = "DataExchangePollIntervalMs")]
        private int? _dataExchangePollIntervalMs;
        [DataMember(Name = "DataExchangeWritePollIntervalMs")]
        private int? _dataExchangeWritePollIntervalMs;
        [DataMember(Name = "DataExchangeAdaptivePollingEnabled")]
        private bool _dataExchangeAdaptivePollingEnabled;
        [DataMember(Name = "DataExchangeMaxAdaptivePollIntervalMs")]
        private int? _dataExchangeMaxAdaptivePollIntervalMs;
        [DataMember(Name = "DataExchangeMaxWriteBatchSize")]
        private int? _dataExchangeMaxWriteBatchSize;
        [DataMember(Name = "DataExchangeMaxPendingWritesPerSession")]
        private int? _dataExchangeMaxPendingWritesPerSession;
        [DataMember(Name = "DataExchangeDefaultRemoteTimeoutMs")]
        private int? _dataExchangeDefaultRemoteTimeoutMs;
        /// <summary>
        /// The lists stay null when absent, and their getters create them on first read.
        /// </summary>
        [DataMember(Name = "DataExchangeConnections")]
        private List<DataExchangeConnection> _dataExchangeConnections;
        [DataMember(Name = "DataExchangeWriteAclRules")]
        private List<DataExchangeWriteAclRule> _dataExchangeWriteAclRules;
        /// <summary>
        /// The six ISA-95 levels are separate strings, and each reads as empty when missing.
        /// </summary>
        [DataMember(Name = "DataExchangeIsa95Enterprise")]
        private string _dataExchangeIsa95Enterprise;
        [DataMember(Name = "DataExchangeIsa95Site")]
        private string _dataExchangeIsa95Site;
        [DataMember(Name = "DataExchangeIsa95Area")]
        private string _dataExchangeIsa95Area;
        [DataMember(Name = "DataExchangeIsa95Line")]
        private string _dataExchangeIsa95Line;
        [DataMember(Name = "DataExchangeIsa95Cell")]
        private string _dataExchangeIsa95Cell;
        [DataMember(Name = "DataExchangeIsa95Asset")]
        private string _dataExchangeIsa95Asset;

        public bool DataExchangeBrokerEnabled
        {
            get { return this._dataExchangeBrokerEnabled; }
            // Changed is set on every assignment, even when the new value equals the old one.
            set { this._dataExchangeBrokerEnabled = value; this.Changed = true; }
        }

        public string DataExchangeApplicationName
        {
            // A null name reads as "", but setting null stores null again, so "" is not what gets
            // saved.
            get { return this._dataExchangeApplicationName ?? ""; }
            set { this._dataExchangeApplicationName = value; this.Changed = true; }
        }

        public int DataExchangePollIntervalMs
        {
            // Example: a project saved without this key has a null field, so this returns 1000.
            // After an assignment of 1000 the field holds 1000, and that value is saved with the
            // project.
            get { return this._dataExchangePollIntervalMs ?? 1000; }
            // Values are stored with no range check, so 0 or a negative number is kept as given.
            set { this._dataExchangePollIntervalMs = value; this.Changed = true; }
        }

        public int DataExchangeWritePollIntervalMs
        {
            // Returns 100 when unset.
            get { return this._dataExchangeWritePollIntervalMs ?? 100; }
            set { this._dataExchangeWritePollIntervalMs = value; this.Changed = true; }
        }

        public bool DataExchangeAdaptivePollingEnabled
        {
            get { return this._dataExchangeAdaptivePollingEnabled; }
            set { this._dataExchangeAdaptivePollingEnabled = value; this.Changed = true; }
        }

        public int DataExchangeMaxAdaptivePollIntervalMs
        {
            // Returns 5000 when unset; nothing compares it with DataExchangePollIntervalMs.
            get { return this._dataExchangeMaxAdaptivePollIntervalMs ?? 5000; }
            set { this._dataExchangeMaxAdaptivePollIntervalMs = value; this.Changed = true; }
        }

        public int DataExchangeMaxWriteBatchSize
        {
            // Returns 100 when unset.
            get { return this._dataExchangeMaxWriteBatchSize ?? 100; }
            set { this._dataExchangeMaxWriteBatchSize = value; this.Changed = true; }
        }

        public int DataExchangeMaxPendingWritesPerSession
        {
            // Returns 1000 when unset.
            get { return this._dataExchangeMaxPendingWritesPerSession ?? 1000; }
            set { this._dataExchangeMaxPendingWritesPerSession = value; this.Changed = true; }
        }

        public int DataExchangeDefaultRemoteTimeoutMs
        {
            // Returns 5000 when unset.
            get { return this._dataExchangeDefaultRemoteTimeoutMs ?? 5000; }
            set { this._dataExchangeDefaultRemoteTimeoutMs = value; this.Changed = true; }
        }

        public List<DataExchangeConnection> DataExchangeConnections
        {
            // The first read creates and stores an empty list without setting Changed, so reading
            // alone never marks the project changed. Adding items to the returned list does not
            // set Changed either.
            get { return this._dataExchangeConnections ?? (this._dataExchangeConnections = new List<DataExchangeConnection>()); }
            // Null may be assigned; the next read then replaces it with a new empty list.
            set { this._dataExchangeConnections = value; this.Changed = true; }
        }

        public List<DataExchangeWriteAclRule> DataExchangeWriteAclRules
        {
            // This list follows the same rules as DataExchangeConnections: it is created on first
            // read, and changing its contents leaves Changed untouched.
            get { return this._dataExchangeWriteAclRules ?? (this._dataExchangeWriteAclRules = new List<DataExchangeWriteAclRule>()); }
            set { this._dataExchangeWriteAclRules = value; this.Changed = true; }
        }

        public string DataExchangeIsa95Enterprise
        {
            // Each of the six ISA-95 getters returns "" for null, as DataExchangeApplicationName
            // does.
            get { return this._dataExchangeIsa95Enterprise ?? ""; }
            set { this._dataExchangeIsa95Enterprise = value; this.Changed = true; }
        }

        public string DataExchangeIsa95Site
        {
            get { return this._dataExchangeIsa95Site ?? ""; }
            set { this._dataExchangeIsa95Site = value; this.Changed = true; }
        }

        public string DataExchangeIsa95Area
        {
            get { return this._dataExchangeIsa95Area ?? ""; }
            set { this._dataExchangeIsa95Area = value; this.Changed = true; }
        }

        public string DataExchangeIsa95Line
        {
            get { return this._dataExchangeIsa95Line ?? ""; }
            set { this._dataExchangeIsa95Line = value; this.Changed = true; }
        }

        public string DataExchangeIsa95Cell
        {
            get { return this._dataExchangeIsa95Cell ?? ""; }
            set { this._dataExchangeIsa95Cell = value; this.Changed = true; }
        }

        public string DataExchangeIsa95Asset
        {
            get { return this._dataExchangeIsa95Asset ?? ""; }
            set { this._dataExchangeIsa95Asset = value; this.Changed = true; }
        }
    }
}
