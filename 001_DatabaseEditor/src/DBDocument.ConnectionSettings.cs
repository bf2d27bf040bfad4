/*
 * Holds a database document's connection settings and column-naming options, and routes every
 * setter through SetChanging/SetChanged so that edits can be tracked. The constructor seeds the
 * defaults. CopyStateTo pushes the current settings and queries onto another document and can save
 * it. Subscribe hands engine subscription on to each stored query. Setting the connection string
 * also marks the connection dirty, may close it, and refreshes the first query's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Kernel.Tag;
using Kernel.Logic;
using Editors;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;

namespace DatabaseEditor
{
    public partial class DBDocument : AbstractDocument, IReferencedObject, IDriverAsDeviceDocument
    {
        /// <summary>
        /// Does nothing when the target is null. Otherwise it overwrites the target's settings
        /// through its public properties, so the target raises its own change notifications for
        /// each one.
        /// </summary>
        private void CopyStateTo(DBDocument document, bool isChanged)
        {
            if (document == null)
                return;
            document.ConnectionItem = connectionItem;
            document.ConnectionString = connectionString;
            document.RetryInterval = RetryInterval2;
            document.TimeOut = timeOut;
            document.ColumnPrefix = columnPrefix;
            document.ColumnSuffix = columnSuffix;
            document.VarName = _varName;
            document.VarIncrement = varIncrement;
            document.SupportMS = _supportMS;
            document.DBFilePath = dbFilePath;
            document.IsRelativePath = relativePath;
            document.SelectedSource = selectedSource;
            document.SelectedProvider = selectedProvider;
            // Queries go through CopyQueries instead of a dictionary assignment, so the two
            // documents do not end up sharing this document's _queries instance.
            document.CopyQueries(_queries);
            if (isChanged)
            {
                // The flag is raised only around Save and is cleared once Save returns.
                document.IsUpdateingDeviceInfo = true;
                document.Save();
                document.IsUpdateingDeviceInfo = false;
            }
        }
        /// <summary>
        /// Passes the engine and the activate flag unchanged to every query. With no queries
        /// stored, nothing is subscribed.
        /// </summary>
        public override void Subscribe(IEngine eng, bool activate)
        {
            foreach (var q in _queries.Values)
            {
                q.Subscribe(eng, activate);
            }
        }
        public void ClearExpression()
        {
            // Unload is called only when a compiler exists, so calling this twice or before any
            // compile is harmless.
            if (logicalCompiler != null)
                logicalCompiler.Unload();
        }
        public bool Expression
        {
            get
            {
                // Yields false when enableLogic is null. Otherwise it runs the logic with a null
                // argument and returns its bool result.
                return enableLogic?.Execute<bool>(null) ?? false;
            }
        }

        /// <summary>
        /// Defaults: retry interval and timeout of 10, an enable value of "TRUE", a variable name
        /// of "?", the OleDB provider, an unspecified source and an empty query dictionary.
        /// </summary>
        public DBDocument()
        {
            connectionItem = "";
            connectionString = "";
            RetryInterval2 = 10;
            timeOut = 10;
            EnableValue = "TRUE";
            columnPrefix = "";
            columnSuffix = "";
            _varName = "?";
            dbFilePath = "";
            _queries = new Dictionary<string, DBQuery>();
            selectedSource = DBSource.Unspecified;
            selectedProvider = DBProvider.OleDB;
            isBusy = true;
            auxiliaryText = "";
            auxiliaryName = "";
        }
        public string ConnectionString
        {
            set
            {
                // The equality test runs before trimming. If the current value is "abc", setting
                // "abc " passes this check, is trimmed back to "abc", and still raises
                // notifications.
                if (connectionString == value)
                    return;

                value = value.Trim();
                // Begin and end batch events are paired, and both are skipped during undo/redo.
                if (!_isUndoRedo)
                    WPFHelpers.Utils.Events.RaiseBeginPropertiesChanged(true);
                SetChanging("ConnectionString");
                connectionString = value;
                // Clearing timeoutCounter lets the new connection string start with a fresh
                // timeout state.
                timeoutCounter = null;

                // An empty string closes any open connection at once, and a non-empty one only
                // marks the connection dirty for later.
                if (string.IsNullOrEmpty(connectionString))
                    CloseConnection(false);

                isConnectionDirty = true;
                if (_queries.Count > 0)
                {
                    // Only the first entry of the dictionary is told to refresh its query list.
                    var q = _queries.ElementAt(0);
                    if (q.Value != null)
                        q.Value.UpdateQueriesList();
                }
                SetChanged("ConnectionString");
                // Tables, DBFilePath and the path-related properties are notified too, since the
                // UI reads them from the connection string.
                SetChanged("Tables");
                SetChanged("DBFilePath");
                SetChanged("IsRelativePath");
                SetChanged("RelativePathVisibility");
                if (!_isUndoRedo)
                    WPFHelpers.Utils.Events.RaiseEndPropertiesChanged(true);
            }
            get { return connectionString; }
        }
        public string Provider
        {
            // Maps the provider enum to a provider name. Any value not listed, OleDB included,
            // falls through to System.Data.OleDb, and PostgresSQL and MySQL return bare names
            // rather than namespaces.
            get
            {
                switch (SelectedProvider)
                {
                    case DBProvider.SqlClient:
                        return "System.Data.SqlClient";
                    case DBProvider.OracleClient:
                        return "Oracle.ManagedDataAccess.Client";
                    case DBProvider.Odbc:
                        return "System.Data.Odbc";
                    case DBProvider.PostgresSQL:
                        return "PostgresSQL";
                    case DBProvider.MySQL:
                        return "MySQL";
                    default:
                        return "System.Data.OleDb";
                }
            }
        }
        public DBProvider SelectedProvider
        {
            get
            {
                return selectedProvider;
            }
            set
            {
                // Unlike VarName and the column settings, there is no equality check here, so
                // setting the same provider still raises change notifications, and so does
                // SelectedSource.
                SetChanging("SelectedProvider");
                selectedProvider = value;
                SetChanged("SelectedProvider");
            }
        }
        public DBSource SelectedSource
        {
            set
            {
                SetChanging("SelectedSource");
                selectedSource = value;
                SetChanged("SelectedSource");
            }
            get { return selectedSource ; }
        }
        public string VarName
        {
            get { return _varName; }
            set
            {
                // Assigning an identical name is ignored, so no change is recorded.
                if (_varName != value)
                {
                    SetChanging("VarName");
                    _varName = value;
                    SetChanged("VarName");
                }
            }
        }
        public bool VarIncrement
        {
            get
            {
                return varIncrement;
            }

            set
            {
                if (varIncrement == value)
                    return;

                SetChanging("VarIncrement");
                varIncrement = value;
                SetChanged("VarIncrement");
            }
        }
        public string ColumnPrefix
        {
            get { return columnPrefix; }
            set
            {
                if (columnPrefix != value)
                {
                    SetChanging("ColumnPrefix");
                    columnPrefix = value;
                    SetChanged("ColumnPrefix");
                }
            }
        }
        public string ColumnSuffix
        {
            get { return columnSuffix; }
            set
            {
                if (columnSuffix != value)
                {
                    SetChanging("ColumnSuffix");
                    columnSuffix = value;
                    SetChanged("ColumnSuffix");
                }
            }
        }
        public bool SupportMS
        {
            get { return _supportMS; }
            set
            {
                if (_supportMS != value)
                {
                    SetChanging("SupportMS");
                    _supportMS = value;
                    SetChanged("SupportMS");
                }
            }
        }
    }
}
