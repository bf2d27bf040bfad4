using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;

using Kernel.Alarm;
using Kernel.Helpers;

namespace Kernel.DataBaseHelper
{
    /// <summary>
    /// Implements a database management unit.
    /// </summary>
    public partial class DatabaseManager
    {
        #region Fields

        /// <summary>
        /// Holds a reference to the internal database connection object.
        /// </summary>
        private IDbConnection _dbConnection;

        private TimeoutCounter _timeout;
        public bool _isUndoRedo;

        private bool _connectingToDatabase;

        private int _connectTimeout = 60000;

        private string _connectionString;

        public string dataSource;

        private string _storagePath;

        private string _errorPath;

        private HashSet<string> _tablesCreated = new HashSet<string>();

        private readonly string _databaseConnection;

        private Thread _databaseConnectionCheckLoop;

        private static DatabaseManager _instance;

        #endregion

        public string DatabaseConnection => _databaseConnection;

        public DatabaseManager(string conn)
        {
            _tablesCreated.Clear();

            if (string.IsNullOrEmpty(conn))
                return;

            // Only a key that equals conn exactly (ordinal, case-sensitive) is used. If none
            // matches, every setting stays null or at its default and _databaseConnection stays
            // null.
            foreach (var key in ProjectSettingsHandler.DataBaseConnections.Keys)
            {
                if (!conn.Equals(key))
                    continue;

                if (ProjectSettingsHandler.DataBaseConnections.TryGetValue(key, out var settings))
                {
                    // The settings list is positional: [0] is the connection string, [1] the data
                    // source and [2] the storage path. Missing entries become empty strings, so a
                    // short list turns saving off through the storage-path check instead of
                    // throwing.
                    _connectionString = settings.Count > 0 ? settings[0] : "";
                    dataSource = settings.Count > 1 ? settings[1] : "";
                    _storagePath = settings.Count > 2 ? settings[2] : "";
                    ParseConnectTimeout(_connectionString);
                }

                _databaseConnection = conn;
                return;
            }
        }

        private static void LogException(object error)
        {
            if (Program.IsRuntime)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, Messages.RuntimeSource.Database, (Exception)error);
                return;
            }

            Logger.Log(LogLevel.MessageSeverity.Error, (Exception)error);
        }

        private static void LogMessage(object message, LogLevel.MessageSeverity severity = LogLevel.MessageSeverity.Error, Messages.RuntimeSource source = Messages.RuntimeSource.Database)
        {
            if (Program.IsRuntime)
            {
                RuntimeLogger.Log(severity, source, (string)message);
                return;
            }

            Logger.Log(severity, (string)message);
        }

        /// <summary>
        /// Reads the Connect timeout inside the connection string.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        private void ParseConnectTimeout(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                return;

            // The cheap substring test skips the split for strings with no timeout key. The check
            // is case-sensitive, so "connect timeout" keeps the 60000 ms default.
            if (connectionString.IndexOf("Connect Timeout") == -1)
                return;

            var foo = connectionString.Split(';');
            for (var i = 0; i < foo.Length; i++)
            {
                // A key with leading spaces after ';' is not matched. When the key appears more
                // than once, the last parsable value wins.
                if (!foo[i].StartsWith("Connect Timeout"))
                    continue;

                // The value is taken in seconds and stored in milliseconds; "Connect Timeout=30"
                // gives 30000. A value that cannot be parsed keeps the previous timeout.
                if (int.TryParse(foo[i].Split('=').Last(), out var n))
                    _connectTimeout = n * 1000;
            }
        }

        /// <summary>
        /// Saves a single line item to the current database.
        /// </summary>
        /// <param name="tagName">The name fo the table where the items will be saved.</param>
        ///<param name="item">The item to be saved to the database.</param>
        ///<param name="prefix">The prefix to be appended to the table name.</param>
        /// <param name="databaseName">The database name used for the table name suffix.</param>
        ///<returns>True if saving was successful, False if 
        ///processing has failed.</returns>
        public bool SaveItem(string tagName, List<DataBaseItems> item, string prefix, string databaseName)
        {
            if (string.IsNullOrEmpty(_storagePath))
                return false;
            // Locking on the connection string serialises every save on this instance; it must be
            // non-null here, and nothing above checks it, so an unconfigured instance throws
            // instead of returning false.
            lock (_connectionString)
            {
                if (!CheckConnection())
                {
                    Connect(_connectionString, _storagePath);
                    if (!CheckConnection())
                        return false;
                }

                // Table name is prefix + tag, plus "_" and the suffix only when a database name is
                // given; for example prefix "H_", tag "Temp" and database "Db1" give "H_Temp_"
                // followed by GetSuffix("Db1").
                var tname = prefix + tagName + (string.IsNullOrEmpty(databaseName) ? "" : "_" + GetSuffix(databaseName));
                InsertItem(tname, item);
            }

            return true;
        }

        /// <summary>
        /// Saves a single line item to the current database.
        /// </summary>
        /// <param name="tagName">The name of the table where the items will be saved.</param>
        ///<param name="items">The items to be saved to the database.</param>
        ///<param name="prefix">The prefix to be appended to the table name.</param>
        ///<returns>True if saving was successful, False if 
        ///processing has failed.</returns>
        public bool SaveItem(string tagName, List<List<DataBaseItems>> items, string prefix, string databaseName, bool insertTogether = false, bool tryConnect = true)
        {
            if (string.IsNullOrEmpty(_connectionString) || string.IsNullOrEmpty(_storagePath))
                return false;

            lock (_connectionString)
            {
                if (!CheckConnection())
                {
                    if (tryConnect)
                    {
                        Connect(_connectionString, _storagePath);
                        if (!CheckConnection())
                            Thread.Sleep(1000);
                    }
                    else
                        Connect(_connectionString, _storagePath);

                    // With tryConnect true the code makes one connection attempt and waits one
                    // second before rechecking; with it false it reconnects without the pause. In
                    // both cases a second failed check returns false without saving.
                    if (!CheckConnection())
                        return false;
                }

                var tname = prefix + tagName + (string.IsNullOrEmpty(databaseName) ? "" : "_" + GetSuffix(databaseName));
                // Multiple insert within one query
                if (insertTogether)
                    InsertItems(tname, items, 149);
                else
                    foreach (var itemRow in items)
                        InsertItem(tname, itemRow);
            }

            return true;
        }

        /// <summary>
        /// Check whether a table exists in the database.
        /// </summary>
        /// <param name="prefix">The type of the table.</param>
        /// <param name="name">The table name</param>
        public bool HasTable(string prefix, string name)
        {
            string k;
            var r = false;
            // This returns early only when both values are empty, so an empty storage path alone
            // still reaches the lock and Connect.
            if (string.IsNullOrEmpty(_connectionString) && string.IsNullOrEmpty(_storagePath))
                return false;

            lock (_connectionString)
            {
                try
                {
                    Connect(_connectionString, _storagePath);
                    if (!CheckConnection())
                        Thread.Sleep(1000);

                    if (!CheckConnection())
                        return r;

                    // Unlike SaveItem, the suffix always comes from the configured connection
                    // name, and the "_" separator is always added.
                    k = prefix + name + "_" + GetSuffix(_databaseConnection);
                    r = CheckTableExists(k);
                }
                catch
                {
                }

                return r;
            }
        }

        /// <summary>
        /// Splits the list into consecutive chunks of at most nSize items; 300 items with the
        /// default size give 149, 149 and 2. An empty list gives an empty result.
        /// </summary>
        public static List<List<Tuple<string, AlarmFields>>> SplitList(List<Tuple<string, AlarmFields>> listToBeSplited, int nSize = 149)
        {
            var l = new List<List<Tuple<string, AlarmFields>>>();
            for (var i = 0; i < listToBeSplited.Count; i += nSize)
                l.Add(listToBeSplited.GetRange(i, Math.Min(nSize, listToBeSplited.Count - i)));

            return l;
        }

        /// <summary>
        /// Alters the name of the historic table (appends a sufix)
        /// </summary>
        /// <param name="prefix">The prefix of the table name.</param>
        /// <param name="name">The table name.</param>
        /// <param name="newSufix">The new name sufix.</param>
        public void RenameTable(string prefix, string name, string newSufix)
        {
            if (string.IsNullOrEmpty(_connectionString) && string.IsNullOrEmpty(_storagePath))
                return;

            lock (_connectionString)
            {
                try
                {
                    Connect(_connectionString, _storagePath);
                    if (!CheckConnection())
                        Thread.Sleep(1000);

                    if (CheckConnection())
                    {
                        string sql;
                        var tableName = prefix + name + "_" + GetSuffix(_databaseConnection);
                        var command = _dbConnection.CreateCommand();
                        // PostgreSQL renames through ALTER TABLE with the names inserted unquoted.
                        // The other provider branch goes through sp_rename, where single quotes
                        // are doubled to stay inside the string literals.
                        if (_dbConnection is Npgsql.NpgsqlConnection)
                            sql = string.Format("ALTER TABLE {0} RENAME TO {1}", tableName, tableName + "_" + newSufix);
                        else
                            sql = string.Format("EXEC sp_rename '{0}', '{1}'", tableName.Replace("'", "''"), (tableName + "_" + newSufix).Replace("'", "''"));

                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                        command.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }

                // The connection is closed and disposed even after a failure, so the next
                // operation has to reconnect through Connect; a failed connect leaves none to close.
                _dbConnection?.Close();
                _dbConnection?.Dispose();
            }
        }


        /// <summary>
        /// Creates a new table using on this information.
        /// </summary>
        /// <param name="item">The columns of the table.</param>
        /// <param name="prefix">
        /// The type of the table.
        /// </param>
        /// <param name="databaseConnection">The database name used for the table name suffix.</param>
        public void CreateTable(List<DataBaseItems> item, string prefix, string databaseConnection)
        {
            if (string.IsNullOrEmpty(_connectionString) && string.IsNullOrEmpty(_storagePath))
                return;

            // This takes the lock on the connection string, like the save, check and rename
            // methods.
            lock (_connectionString)
            {
                Connect(_connectionString, _storagePath);

                if (!CheckConnection())
                    Thread.Sleep(1000);

                if (!CheckConnection())
                    return;

                // The table name here is prefix + "_" + suffix; no tag name is part of it.
                var k = prefix + "_" + GetSuffix(databaseConnection);
                if (!CheckTableExists(k))
                {
                    // The table is created only when it is absent, so repeated calls for the same name
                    // do not fail on an existing table.
                    CreateTable(k, item);
                }

                _dbConnection.Close();
                _dbConnection.Dispose();
            }
        }
    }
}
