/*
 * Static access to the open project's Data Exchange settings, held in CurrentProjectSetting. Each
 * getter falls back when no project is loaded: false, an empty string, an empty list, or the value
 * a freshly built ProjectSettings holds. Scalar setters write and call saveProjectSettings only
 * when the new value differs from the stored one. The six ISA-95 levels are read-only here and are
 * written together, trimmed, by one method with a single save. The connection and write-rule lists
 * are replaced whole with nulls filtered out, and two helpers turn blank rule fields into a
 * wildcard.
 */
using System.Collections.Generic;
using System.Linq;
using ConfigSuite.ProjectSettings.Classes;

namespace ConfigSuite.ProjectSettings
{
    /// <summary>
    /// The Data Exchange settings of the open project. Without a project the reads give the
    /// defaults and the writes are dropped; a changed value is saved at once.
    /// </summary>
    public abstract partial class ProjectSettingsHandler
    {
        /// <summary>
        /// Reads false when no project is open, whatever the stored or default setting would be.
        /// </summary>
        public static bool DataExchangeBrokerEnabled
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return false;
                }
                return CurrentProjectSetting.DataExchangeBrokerEnabled;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                // The inequality guard skips the save when the value is unchanged, so writing true
                // over a stored true does no disk work.
                if (value != CurrentProjectSetting.DataExchangeBrokerEnabled)
                {
                    CurrentProjectSetting.DataExchangeBrokerEnabled = value;
                    // The assignment comes first so the save persists the new value.
                    saveProjectSettings();
                }
            }
        }

        public static string DataExchangeApplicationName
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    // Without a project callers get an empty string, not null.
                    return "";
                }
                return CurrentProjectSetting.DataExchangeApplicationName;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                // String inequality compares content, so changing only the case ("App" to "app")
                // still counts as a change and saves. The name is stored as given, with no
                // trimming or null replacement, unlike the ISA-95 levels.
                if (value != CurrentProjectSetting.DataExchangeApplicationName)
                {
                    CurrentProjectSetting.DataExchangeApplicationName = value;
                    saveProjectSettings();
                }
            }
        }

        public static int DataExchangePollIntervalMs
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    // A throwaway ProjectSettings is built only to read its default for this
                    // field, so the no-project value follows the class's own initializer. Every
                    // such read allocates a new instance.
                    return new ProjectSettings().DataExchangePollIntervalMs;
                }
                return CurrentProjectSetting.DataExchangePollIntervalMs;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                // No range check is made here: zero or negative intervals are stored and saved as
                // given.
                if (value != CurrentProjectSetting.DataExchangePollIntervalMs)
                {
                    CurrentProjectSetting.DataExchangePollIntervalMs = value;
                    saveProjectSettings();
                }
            }
        }

        public static int DataExchangeWritePollIntervalMs
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    // Same default lookup as the read poll interval, applied to the write
                    // interval.
                    return new ProjectSettings().DataExchangeWritePollIntervalMs;
                }
                return CurrentProjectSetting.DataExchangeWritePollIntervalMs;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                if (value != CurrentProjectSetting.DataExchangeWritePollIntervalMs)
                {
                    CurrentProjectSetting.DataExchangeWritePollIntervalMs = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Reads false without a project rather than taking ProjectSettings' default.
        /// </summary>
        public static bool DataExchangeAdaptivePollingEnabled
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return false;
                }
                return CurrentProjectSetting.DataExchangeAdaptivePollingEnabled;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                if (value != CurrentProjectSetting.DataExchangeAdaptivePollingEnabled)
                {
                    CurrentProjectSetting.DataExchangeAdaptivePollingEnabled = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Nothing here ties this maximum to DataExchangePollIntervalMs, so a maximum below the
        /// base interval is stored as given.
        /// </summary>
        public static int DataExchangeMaxAdaptivePollIntervalMs
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return new ProjectSettings().DataExchangeMaxAdaptivePollIntervalMs;
                }
                return CurrentProjectSetting.DataExchangeMaxAdaptivePollIntervalMs;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                if (value != CurrentProjectSetting.DataExchangeMaxAdaptivePollIntervalMs)
                {
                    CurrentProjectSetting.DataExchangeMaxAdaptivePollIntervalMs = value;
                    saveProjectSettings();
                }
            }
        }

        public static int DataExchangeMaxWriteBatchSize
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    // Without a project the batch size comes from a fresh ProjectSettings.
                    return new ProjectSettings().DataExchangeMaxWriteBatchSize;
                }
                return CurrentProjectSetting.DataExchangeMaxWriteBatchSize;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                // Any int is accepted, including zero and negatives, and saved when it differs.
                if (value != CurrentProjectSetting.DataExchangeMaxWriteBatchSize)
                {
                    CurrentProjectSetting.DataExchangeMaxWriteBatchSize = value;
                    saveProjectSettings();
                }
            }
        }

        public static int DataExchangeMaxPendingWritesPerSession
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return new ProjectSettings().DataExchangeMaxPendingWritesPerSession;
                }
                return CurrentProjectSetting.DataExchangeMaxPendingWritesPerSession;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                // Stored as given, with no lower or upper bound.
                if (value != CurrentProjectSetting.DataExchangeMaxPendingWritesPerSession)
                {
                    CurrentProjectSetting.DataExchangeMaxPendingWritesPerSession = value;
                    saveProjectSettings();
                }
            }
        }

        public static int DataExchangeDefaultRemoteTimeoutMs
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    // The no-project timeout comes from a fresh ProjectSettings.
                    return new ProjectSettings().DataExchangeDefaultRemoteTimeoutMs;
                }
                return CurrentProjectSetting.DataExchangeDefaultRemoteTimeoutMs;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                if (value != CurrentProjectSetting.DataExchangeDefaultRemoteTimeoutMs)
                {
                    CurrentProjectSetting.DataExchangeDefaultRemoteTimeoutMs = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// The ISA-95 levels have no setters; they change only through
        /// SaveDataExchangeIsa95TemplateSettings, which writes all six together.
        /// </summary>
        public static string DataExchangeIsa95Enterprise
        {
            get { return CurrentProjectSetting is null ? "" : CurrentProjectSetting.DataExchangeIsa95Enterprise; }
        }

        public static string DataExchangeIsa95Site
        {
            get { return CurrentProjectSetting is null ? "" : CurrentProjectSetting.DataExchangeIsa95Site; }
        }

        public static string DataExchangeIsa95Area
        {
            get { return CurrentProjectSetting is null ? "" : CurrentProjectSetting.DataExchangeIsa95Area; }
        }

        public static string DataExchangeIsa95Line
        {
            get { return CurrentProjectSetting is null ? "" : CurrentProjectSetting.DataExchangeIsa95Line; }
        }

        public static string DataExchangeIsa95Cell
        {
            get { return CurrentProjectSetting is null ? "" : CurrentProjectSetting.DataExchangeIsa95Cell; }
        }

        public static string DataExchangeIsa95Asset
        {
            get { return CurrentProjectSetting is null ? "" : CurrentProjectSetting.DataExchangeIsa95Asset; }
        }

        /// <summary>
        /// The saved connections. Without a project, a fresh empty list each read.
        /// </summary>
        public static List<DataExchangeConnection> DataExchangeConnections
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    // A new list on every read, so items added to it are lost. With a project the
                    // stored list itself is returned, so edits to it change the settings in memory
                    // but are not saved by this getter.
                    return new List<DataExchangeConnection>();
                }
                return CurrentProjectSetting.DataExchangeConnections;
            }
        }

        public static void SaveDataExchangeConnections(List<DataExchangeConnection> connections)
        {
            if (CurrentProjectSetting is null)
            {
                return;
            }
            // A null argument becomes an empty list and null entries are dropped; ToList copies,
            // so later edits to the caller's list do not reach the settings. For example [a, null,
            // b] is stored as [a, b]. Unlike the scalar setters, this always saves, even if
            // nothing changed.
            CurrentProjectSetting.DataExchangeConnections = (connections ?? new List<DataExchangeConnection>()).Where(c => c != null).ToList();
            saveProjectSettings();
        }

        public static List<DataExchangeWriteAclRule> DataExchangeWriteAclRules
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return new List<DataExchangeWriteAclRule>();
                }
                // Returns the stored list, not a copy, so in-place edits skip the save that the
                // setter performs.
                return CurrentProjectSetting.DataExchangeWriteAclRules;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                // Same filtering as SaveDataExchangeConnections: null becomes empty and null rules
                // are removed before storing a new list. It saves on every assignment, with no
                // comparison against the current rules.
                CurrentProjectSetting.DataExchangeWriteAclRules = (value ?? new List<DataExchangeWriteAclRule>()).Where(r => r != null).ToList();
                saveProjectSettings();
            }
        }

        /// <summary>
        /// Stores the ISA-95 levels that new namespace paths are built from, trimmed. False when no
        /// project is open.
        /// </summary>
        public static bool SaveDataExchangeIsa95TemplateSettings(string enterprise, string site, string area, string line, string cell, string asset)
        {
            if (CurrentProjectSetting is null)
            {
                // False tells the caller nothing was stored, since no project is open.
                return false;
            }
            // Each level is made non-null and trimmed: null becomes "" and " Plant 1 " becomes
            // "Plant 1".
            CurrentProjectSetting.DataExchangeIsa95Enterprise = (enterprise ?? "").Trim();
            CurrentProjectSetting.DataExchangeIsa95Site = (site ?? "").Trim();
            CurrentProjectSetting.DataExchangeIsa95Area = (area ?? "").Trim();
            CurrentProjectSetting.DataExchangeIsa95Line = (line ?? "").Trim();
            CurrentProjectSetting.DataExchangeIsa95Cell = (cell ?? "").Trim();
            CurrentProjectSetting.DataExchangeIsa95Asset = (asset ?? "").Trim();
            // One save after all six assignments, so the levels are persisted together.
            saveProjectSettings();
            return true;
        }

        /// <summary>
        /// A rule's source or target role, trimmed; blank means every role, "*".
        /// </summary>
        public static string NormalizeDataExchangeWriteRuleIdentity(string identity)
        {
            // Null and whitespace both end up empty after trimming.
            string text = (identity ?? "").Trim();
            // A blank identity widens to "*": "  " gives "*", while " ops " gives "ops".
            return text.Length == 0 ? "*" : text;
        }

        /// <summary>
        /// An ISA-95 level of a rule, trimmed; blank gives the fallback, "*" (every value) unless
        /// the caller names another.
        /// </summary>
        public static string NormalizeDataExchangeIsa95Wildcard(string wildcard, string fallback = "*")
        {
            // Same trimming as the identity normalizer, but the blank result is the caller's
            // choice.
            string text = (wildcard ?? "").Trim();
            // With the default fallback, "" gives "*"; with fallback "" a blank level stays "",
            // and " Line2 " gives "Line2" either way.
            return text.Length == 0 ? fallback : text;
        }
    }
}
