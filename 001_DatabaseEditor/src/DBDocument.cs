/*
 * Holds a database connection document whose fields are saved under the fixed DataMember names,
 * with most settings exposed through properties that raise SetChanging/SetChanged only when the
 * value actually differs. Open loads through the base class and then repairs the opened document:
 * it fills a missing database file path from the connection string's Data Source entry, and it
 * rebuilds the connection string for relative paths, saving after each repair. Save first makes
 * sure the target folder exists, then either pushes or copies the device value depending on
 * IsDriverDevice, builds the DLL, and finally calls the base save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls;
using Editors;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Logic;
using Kernel.Tag;

namespace DatabaseEditor
{
    [DataContract(Namespace = "DatabaseEditor", Name = "DBDocument"), KnownType(typeof(LogicalExpr)),
     KnownType(typeof(DBQuery))]
    public partial class DBDocument : AbstractDocument, IReferencedObject, IDriverAsDeviceDocument
    {
        /// <summary>
        /// The serializer matches stored documents by the Name given in each DataMember, not by the
        /// field name, so changing a Name stops older saved documents from loading that value.
        /// </summary>
        [DataMember(Name = "ConnectionItem")] private string connectionItem;

        [DataMember(Name = "ConnectionString")]
        private string connectionString;

        /// <summary>
        /// Stored under the name "RetryInterval" and read and written only through the
        /// RetryInterval property.
        /// </summary>
        [DataMember(Name = "RetryInterval")] private int RetryInterval2;

        [DataMember(Name = "TimeOut")] private int timeOut;

        [DataMember(Name = "Enable")] private string EnableValue;

        [DataMember(Name = "EnableLogic")] private ILogicalExpr enableLogic;

        [DataMember(Name = "ColumnPrefix")] private string columnPrefix;

        [DataMember(Name = "ColumnSuffix")] private string columnSuffix;

        [DataMember(Name = "VarName")] private string _varName;

        [DataMember(Name = "VarIncrement")] private bool varIncrement;

        [DataMember(Name = "SupportMS")] private bool _supportMS;

        [DataMember(Name = "DBFilePath")] private string dbFilePath;

        [DataMember(Name = "RelativePath")] private bool relativePath;

        [DataMember(Name = "Queries")] private Dictionary<string, DBQuery> _queries;

        [DataMember(Name = "SelectedSource")] private DBSource selectedSource;

        [DataMember(Name = "SelectedProvider")]
        private DBProvider selectedProvider;

        // Diagnostics

        [DataMember(Name = "Status")] private string statusText;

        [DataMember(Name = "StatusRead")] private string statusRead;

        [DataMember(Name = "StatusWrite")] private string statusWriteValue;


        [DataMember(Name = "IsDriverDevice")]
        private bool isDriverDeviceValue;

        /// <summary>
        /// This flag has no DataMember, so it is not persisted; while it is set, Save skips
        /// CopyDeviceValue for documents that are not driver devices.
        /// </summary>
        private bool isUpdateingDeviceInfoValue;


        /// <summary>
        /// Fields from here on are not data members, so a deserialized document starts with their
        /// default values.
        /// </summary>
        private IDbConnection connection;
        private TimeoutCounter timeoutCounter;
        public bool _isUndoRedo;


        private bool isBusy;

        private bool isConnectionDirty;

        private bool? cachedEnableResult;

        private bool isInitialized;

        private DriverStatus driverStatus;

        private static readonly Dictionary<string, string> actionStringMap;

        private static LogicalFactory logicalFactory;
        private ILogicalCompiler logicalCompiler;
        private string auxiliaryText;

        private string auxiliaryName;

        private bool isConnectionChecked;
        public bool IsUpdateingDeviceInfo
        {
            get => isUpdateingDeviceInfoValue;
            set => isUpdateingDeviceInfoValue = value;
        }

        public bool IsDriverDevice
        {
            get => isDriverDeviceValue;
            set => isDriverDeviceValue = value;
        }

        public string Enable
        {
            // A null stored value reads as an empty string, so callers can compare the text
            // without checking for null.
            get => EnableValue ?? "";
            set
            {
                // Equal text returns early, so no change notifications are raised and the logic is
                // not refreshed.
                if (EnableValue != value)
                {
                    SetChanging("Enable");
                    EnableValue = value;
                    // The logic is refreshed after the new text is stored and before SetChanged
                    // fires, so listeners see the updated logic.
                    RefreshEnableLogic();
                    SetChanged("Enable");
                }
            }
        }

        public string ConnectionItem
        {
            get => connectionItem ?? "";
            set
            {
                if (connectionItem != value)
                {
                    SetChanging("ConnectionItem");
                    connectionItem = value;
                    SetChanged("ConnectionItem");
                }
            }
        }
        /// <summary>
        /// Any Action other than Read or Write shows the ReadWrite label.
        /// </summary>
        public string ActionString
        {
            get
            {
                if (base.Action == Actions.Read)
                    return ConfigSuite.Internationalization.StringTable.VXL_OPCDA_DB_ReadOption;
                if (base.Action == Actions.Write)
                    return ConfigSuite.Internationalization.StringTable.VXL_OPCDA_DB_WriteOption;
                return ConfigSuite.Internationalization.StringTable.VXL_OPCDA_DB_ReadWriteOption;
            }
            set
            {
                // Both sides are lowercased, so the match ignores case; text that matches none of
                // the three labels leaves Action unchanged.
                value = value.ToLower();
                if (value == ConfigSuite.Internationalization.StringTable.VXL_OPCDA_DB_WriteOption.ToLower())
                {
                    base.Action = Actions.Write;
                    return;
                }
                if (value == ConfigSuite.Internationalization.StringTable.VXL_OPCDA_DB_ReadWriteOption.ToLower())
                {
                    base.Action = Actions.ReadWrite;
                    return;
                }
                if (value == ConfigSuite.Internationalization.StringTable.VXL_OPCDA_DB_ReadOption.ToLower())
                {
                    base.Action = Actions.Read;
                }
            }
        }

        public int RetryInterval
        {
            get => RetryInterval2;
            set
            {
                // Assigning the current value returns early and raises no notifications.
                if (RetryInterval2 == value) return;
                SetChanging("RetryInterval");
                RetryInterval2 = value;
                SetChanged("RetryInterval");
            }
        }

        public string RetryIntervalString
        {
            get => RetryInterval.ToString();
            set
            {
                int newValue;
                // Text that does not parse is ignored: "abc" keeps the current interval, while
                // "30" sets it to 30 through RetryInterval.
                if (!Int32.TryParse(value, out newValue))
                    return;
                RetryInterval = newValue;
            }
        }

        public int TimeOut
        {
            get => timeOut;
            set
            {
                if (timeOut == value) return;
                SetChanging("TimeOut");
                timeOut = value;
                SetChanged("TimeOut");
            }
        }

        public string TimeOutString
        {
            get => TimeOut.ToString();
            set
            {
                // Parsing works the same way as in RetryIntervalString, so invalid text never
                // changes TimeOut.
                int newValue;
                if (!Int32.TryParse(value, out newValue))
                    return;
                TimeOut = newValue;
            }
        }

        public override IDocument Open(string path)
        {
            DBDocument doc = base.Open(path) as DBDocument;

            if (doc != null)
            {
                // Both the Access and the SqlServerFile tests read the opened document's
                // SelectedSource. Repair runs only when no file path is stored yet, so
                // a stored path is never overwritten.
                if ((doc.SelectedSource == DBSource.Access || doc.SelectedSource == DBSource.SqlServerFile)
                    && doc.ConnectionString.Contains("Data Source")
                    && string.IsNullOrEmpty(doc.DBFilePath))
                {
                    // Segments are not trimmed, so a segment must begin exactly with "Data
                    // Source=". For example, Data Source="db.mdb" becomes db.mdb once the prefix
                    // and quotes are removed.
                    string[] connectionStringParts = doc.ConnectionString.Split(';');
                    foreach (var item in connectionStringParts)
                    {
                        if (item.StartsWith("Data Source="))
                        {
                            doc.DBFilePath = item.Replace("Data Source=", "").Replace("\"", "");
                            // The repaired path is saved right away, and the loop stops at the
                            // first matching segment.
                            doc.Save();
                            break;
                        }
                    }
                }

                if (doc.IsRelativePath && !doc.ConnectionStringIsCorrect)
                {
                    // The document is saved only when UpdateConnectionString reports success, so a
                    // failed rebuild leaves the stored file untouched.
                    if (doc.UpdateConnectionString())
                    {
                        doc.Save();
                    }
                }
                return doc;
            }

            // A load that does not produce a DBDocument gives null rather than the base result.
            return null;
        }


        public override void Save()
        {
            // The parent folder is created before any writing takes place, so saving to a new
            // location does not fail for lack of a directory.
            if (Directory.Exists(System.IO.Path.GetDirectoryName(Path)) == false)
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));

            if (IsDriverDevice)
            {
                // A driver device sends its value only when there are unsaved changes; otherwise
                // the device value is copied into the document unless a device-info update is in
                // progress.
                if (IsDirty)
                {
                    SendDeviceValue();
                }
            }
            else
            {
                if (IsUpdateingDeviceInfo == false)
                {
                    CopyDeviceValue();
                }
            }

            // The DLL is built on every save, before the base class writes the document.
            BuildDll(false);
            base.Save();
        }
        public override void SaveAs()
        {
            // Driver devices go through SaveAsDevice instead of the ordinary SaveAs.
            if (!IsDriverDevice)
            {
                base.SaveAs();
            }
            else
                base.SaveAsDevice();
        }
    }
}
