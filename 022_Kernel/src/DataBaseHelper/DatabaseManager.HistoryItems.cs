/*
 * Schema checks and history reads for the connection held in _dbConnection, which is shared with
 * other parts of DatabaseManager and configured by _connectionString and _storagePath. Each
 * history reader rebuilds the connection through CreateHMIConnectionString and tests it. If the
 * test fails, it waits one second and tests once more. It then calls ReadHistory and maps the raw
 * object rows into result types. Locks are taken on connection-string objects to serialize access.
 * GetHistItems and GetHistSingleTableItems close and dispose the connection after reading, while
 * GetHistoryEngItem does so only when asked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.Threading;
using Kernel.History;

namespace Kernel.DataBaseHelper
{
    public partial class DatabaseManager
    {
        /// <summary>
        /// Compares column names case-insensitively and picks a strategy by connection type: an OLE
        /// DB schema rowset, ODBC result metadata, or a query against USER_TAB_COLUMNS or
        /// INFORMATION_SCHEMA. Any exception yields false.
        /// </summary>
        public bool CheckColumnExists(string tableName, string columnName)
        {
            try
            {
                if (_dbConnection != null)
                {
                    lock (_dbConnection.ConnectionString)
                    {
                        if (_dbConnection is OleDbConnection oledbConnection)
                        {
                            // The restriction array is catalog, schema, table, column, and only
                            // the table is restricted, so columns of any table with that name in
                            // any schema are returned.
                            var schemaTable = oledbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns,
                                new object[] { null, null, tableName, null });

                            if (schemaTable != null)
                                foreach (DataRow row in schemaTable.Rows)
                                    if (row["Column_Name"] != null &&
                                        row["Column_Name"].ToString().ToLower() == columnName.ToLower())
                                        return true;

                            return false;
                        }

                        var command = _dbConnection.CreateCommand();

                        // The ODBC branch splices tableName into the SQL text, so a name that
                        // fails IsValidIdentifier returns false without running anything.
                        if (command is OdbcCommand)
                        {
                            if (!IsValidIdentifier(tableName))
                            {
                                command.Dispose();
                                return false;
                            }

                            // LIMIT 0 returns no rows, but the reader still exposes column
                            // metadata through GetSchemaTable.
                            command.CommandText = string.Format("SELECT * FROM {0} LIMIT 0", tableName);

                            var schemaTable = command.ExecuteReader().GetSchemaTable();
                            command.Dispose();

                            if (schemaTable != null)
                            {
                                var rowCount = schemaTable.Rows.Count;

                                for (var i = 0; i < rowCount; i++)
                                    if (schemaTable.Rows[i]["ColumnName"].ToString().ToLower() ==
                                        columnName.ToLower())
                                        return true;

                                return false;
                            }

                            return false;
                        }

                        // The Oracle branch uses colon-prefixed bind names and lowercases both
                        // sides on the server. The other branch lowercases the arguments in C# and
                        // compares them with LOWER of the stored names.
                        if (_storagePath == "Oracle.ManagedDataAccess.Client")
                        {
                            command.CommandText =
                                "SELECT 1 FROM USER_TAB_COLUMNS WHERE LOWER(TABLE_NAME) = LOWER(:tableName) AND LOWER(COLUMN_NAME) = LOWER(:columnName)";
                            AddParameter(command, "tableName", tableName);
                            AddParameter(command, "columnName", columnName);
                        }
                        else
                        {
                            command.CommandText =
                                "SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE LOWER(TABLE_NAME) = @tableName AND LOWER(COLUMN_NAME) = @columnName";
                            AddParameter(command, "@tableName", tableName.ToLower());
                            AddParameter(command, "@columnName", columnName.ToLower());
                        }

                        var result = command.ExecuteScalar();
                        command.Dispose();
                        // ExecuteScalar gives null when no row matches, so any returned row means
                        // the column exists.
                        return result != null;
                    }
                }

                // Without a connection object the check is skipped and the column is reported as
                // present.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns -1 when configuration is missing, the name is invalid or both connection tests
        /// fail. Exceptions are logged and not rethrown, so they also leave -1.
        /// </summary>
        public long GetMaxId(string tableName)
        {
            var id = -1L;
            // The lock below uses _connectionString, so an empty-but-non-null value still works while a
            // null value would throw.
            if (string.IsNullOrEmpty(_connectionString) && string.IsNullOrEmpty(_storagePath)) return id;
            // tableName is formatted into the SQL text, so it must pass the identifier check
            // first.
            if (!IsValidIdentifier(tableName)) return id;

            lock (_connectionString)
            {
                CreateHMIConnectionString(_connectionString, _storagePath);

                // Allows one retry: a failed first test waits a second, and a second failure gives
                // up with -1.
                if (!TestConnection()) Thread.Sleep(1000);

                if (!TestConnection()) return id;

                IDbCommand cmd = null;
                IDataReader dr = null;

                try
                {
                    cmd = _dbConnection.CreateCommand();
                    cmd.CommandText = string.Format("SELECT max(id) FROM {0}", tableName);
                    dr = cmd.ExecuteReader();
                    object value = null;

                    if (dr.Read())
                    {
                        value = dr.GetValue(0);

                        // An empty table makes max(id) NULL, which arrives as DBNull and leaves id
                        // at -1. A value of 42 becomes "42" and parses to 42. An unparseable value
                        // makes TryParse set id to 0.
                        if (!(value is DBNull)) long.TryParse(value.ToString(), out id);
                    }

                    dr.Close();
                    dr.Dispose();
                    // Nulling dr and cmd after disposal stops the finally block from disposing
                    // them a second time; finally only cleans up on the exception path.
                    dr = null;

                    cmd.Dispose();
                    cmd = null;
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
                finally
                {
                    if (dr != null)
                    {
                        dr.Close();
                        dr.Dispose();
                    }

                    if (cmd != null) cmd.Dispose();
                }
            }

            return id;
        }

        /// <summary>
        /// Returns an empty list when the connection cannot be established. Every item gets the
        /// caller's tagName, and column 0 of each row is ignored.
        /// </summary>
        public List<HistoryItem> GetHistItems(string tableName, string tagName, DateTime start, DateTime end)
        {
            var rows = new List<HistoryItem>();

            CreateHMIConnectionString(_connectionString, _storagePath);

            // The one-second retry pause is skipped when ConnectionError already holds text.
            if (!TestConnection() && string.IsNullOrEmpty(ConnectionError)) Thread.Sleep(1000);

            if (TestConnection())
            {
                var historyItems = ReadHistory(tableName, start, end, true, false);

                // The casts require column 2 to be a boxed int and column 3 a boxed DateTime; any
                // other type throws InvalidCastException to the caller.
                foreach (var historyItem in historyItems)
                    rows.Add(new HistoryItem
                    {
                        TagName = tagName,
                        Value = historyItem[1].ToString(),
                        Quality = (int)historyItem[2],
                        Timestamp = (DateTime)historyItem[3]
                    });

                // Because the connection is disposed here, the next call depends on
                // CreateHMIConnectionString to supply a usable one.
                _dbConnection.Close();
                _dbConnection.Dispose();
            }

            return rows;
        }

        /// <summary>
        /// Returns null, not an empty list, when no connection object exists or the connection test
        /// fails twice.
        /// </summary>
        public List<object[]> GetHistSingleTableItems(string tableName, DateTime start, DateTime end)
        {
            // A connection is created before locking because the lock needs
            // _dbConnection.ConnectionString.
            if (_dbConnection == null) CreateHMIConnectionString(_connectionString, _storagePath);

            if (_dbConnection != null)
                lock (_dbConnection.ConnectionString)
                {
                    CreateHMIConnectionString(_connectionString, _storagePath);

                    if (!TestConnection() && string.IsNullOrEmpty(ConnectionError)) Thread.Sleep(1000);

                    if (TestConnection())
                    {
                        var rows = ReadHistory(tableName, start, end, true, true);

                        _dbConnection.Close();
                        _dbConnection.Dispose();

                        return rows;
                    }
                }

            return null;
        }

        public List<HistoryEngItem> GetHistoryEngItem(string tableName, DateTime start, DateTime end,
            bool closeConnection, bool setToLocalTime)
        {
            var historyEngItem = new List<HistoryEngItem>();

            if (_dbConnection == null) CreateHMIConnectionString(_connectionString, _storagePath);

            if (_dbConnection != null)
                lock (_dbConnection.ConnectionString)
                {
                    CreateHMIConnectionString(_connectionString, _storagePath);

                    if (!TestConnection()) Thread.Sleep(1000);

                    if (TestConnection())
                    {
                        var rows = ReadHistory(tableName, start, end, false, false);

                        foreach (var row in rows)
                        {
                            var value = row[1].ToString();
                            var quality = (int)row[2];
                            // Column 3 is read as a long tick count. The resulting DateTime has
                            // Unspecified kind, which ToLocalTime treats as UTC, so the ticks are
                            // shifted by the local offset.
                            var recDate = new DateTime((long)row[3]);

                            if (setToLocalTime) recDate = recDate.ToLocalTime();

                            historyEngItem.Add(new HistoryEngItem
                            {
                                Value = value,
                                Quality = quality,
                                Timestamp = recDate.Ticks
                            });
                        }

                        // When closeConnection is false the connection stays open, and closing it
                        // is left to a later caller.
                        if (closeConnection)
                        {
                            _dbConnection.Close();
                            _dbConnection.Dispose();
                        }
                    }
                }

            return historyEngItem;
        }

        private static void AddParameter(IDbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            // A null argument becomes DBNull.Value, so it is sent as SQL NULL.
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        private static bool IsValidIdentifier(string name)
        {
            // Allows letters, digits, underscore, dot, square brackets, double quote and backtick.
            // Names like dbo.Hist or [Hist] pass, while spaces, semicolons, dashes and parentheses
            // fail.
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, "^[A-Za-z0-9_.\\[\\]\"`]+$");
        }
    }
}
