/*
 * Stores and reads timestamped tag values in one database table per tag, with columns id,
 * tagValue, quality and ts, over an ADO.NET connection chosen by provider name. The constructor
 * looks up the connection string, database name, provider and a flag under a key in
 * ProjectSettingsHandler.DataBaseConnections. DropTable, GetLastId, GetHistItems,
 * GetHistoryEngItem and GetFirstHistoricDate open the shared connection themselves through
 * OpenConnection. CreateTable, Read, ReadFirstHistoricDate, RemoveItemByTimestamp and InsertItem
 * use the connection field as it stands, so the caller must open it first. Timestamps are kept as
 * DateTime ticks in a DECIMAL column, and database errors are logged and turned into -1, empty
 * results or a default DateTime.
 */
using ConfigSuite.ProjectSettings;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Kernel.History
{
    public class DatabaseManager
    {
        /// <summary>
        /// Shared by every method; replaced on each fresh open and set to null by Close.
        /// </summary>
        private IDbConnection connection;
        /// <summary>
        /// Null whenever no waiting period is running; OpenConnection creates it on demand and
        /// clears it on success or timeout.
        /// </summary>
        private TimeoutCounter openningTimeoutCounter;

        /// <summary>
        /// Indicates whether this instance is handling UNDO/REDO or not.
        /// </summary>
        public bool _isUndoRedo=false;
        /// <summary>
        /// Set to false just before Open and to true only after Open succeeds; OpenConnection
        /// returns true for a live connection only when this flag and the connection state are both
        /// true.
        /// </summary>
        bool isConnected;
        /// <summary>
        /// Passed to TimeoutCounter as the length of the waiting period.
        /// </summary>
        int waitingTimeout = 10;

        /// <summary>
        /// These four settings stay null or false when no key matches in the constructor; the
        /// methods that check them then return early.
        /// </summary>
        string connString;
        string providerName;
        string dbName;
        bool useDBName = false;
        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseManager"/> class.
        /// </summary>
        public DatabaseManager(string conn)
        {
            // Keys are compared with string.Equals, so matching is exact and case-sensitive; a
            // null conn throws NullReferenceException here.
            foreach (string key in ProjectSettingsHandler.DataBaseConnections.Keys)
            {
                if (conn.Equals(key))
                {
                    List<string> connSettings = new List<string>();
                    if (ProjectSettingsHandler.DataBaseConnections.TryGetValue(key, out connSettings))
                    {
                        // The settings list is positional: index 0 is the connection string, 1 the
                        // database name, 2 the provider name; a list of two entries leaves
                        // providerName as "".
                        connString =  connSettings.Count > 0 ? connSettings[0] : "";
                        dbName = connSettings.Count > 1 ? connSettings[1] : "";
                        providerName = connSettings.Count > 2 ? connSettings[2] : "";
                        // A fourth entry that does not parse as a bool leaves useDBName false,
                        // because TryParse sets its out value to false on failure.
                        if(connSettings.Count > 3)
                            _ = bool.TryParse(connSettings[3], out useDBName);
                        else
                            _ = bool.TryParse("false", out useDBName);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the connection.
        /// </summary>
        /// <param name="_connString">The connection string.</param>
        /// <param name="providerName">The base provider name.</param>
        public bool OpenConnection(string _connString, string providerName)
        {
            // An empty string returns at once without starting or clearing the waiting period.
            if (string.IsNullOrEmpty(_connString))
            {
                return false;
            }

            // The counter is created with waitingTimeout (10) and cleared after a successful open
            // or a timeout, so a later OpenConnection call starts a new waiting period.
            if (openningTimeoutCounter == null)
            {
                openningTimeoutCounter = new TimeoutCounter(waitingTimeout);
            }

            if (openningTimeoutCounter.IsTimedOut)
            {
                openningTimeoutCounter = null;
                return false;
            }

            // A connection already open returns true without replacing the connection; if the
            // state is Open but the flag is false, control falls through to return false.
            if (IsConnected)
            {
                if (isConnected)
                {
                    openningTimeoutCounter = null;
                    return true;
                }
            }
            else
            {
                try
                {
                    // Each fresh open builds a new connection object from the provider name passed
                    // in, not from the providerName field.
                    connection = DataProvider.GetDbConnection(providerName, _connString);
                    if (connection != null)
                    {
                        isConnected = false;
                        connection.Open();
                        isConnected = true;
                        openningTimeoutCounter = null;
                        return true;
                    }
                }
                catch (Exception)
                {
                    // A failed Open leaves the counter running, so repeated failing calls reach
                    // IsTimedOut and then start a new period.
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// True only for a non-null connection whose State is Open; a closed or disposed connection
        /// reports false.
        /// </summary>
        private bool IsConnected
        {
            get
            {
                if (connection != null) return (connection.State == ConnectionState.Open);
                return false;
            }
        }

        /// <summary>
        /// Uses the current connection without opening it; the pattern test also catches a null
        /// connection and returns an empty array.
        /// </summary>
        public string[] GetTables(string provider)
        {
            string[] restrictions;
            DataTable schemaTable;
            string[] TableNames;

            if (!(connection is DbConnection))
            {
                return new string[]
                {
                };
            }
            try
            {
                // For SqlClient the Tables restrictions are catalog, schema, table name and table
                // type, so "BASE TABLE" leaves out views; for MySQL the second entry limits
                // results to the current database, and the Oracle and Odbc arrays of nulls filter
                // nothing.
                switch (provider)
                {
                    case "SqlClient":
                    case "System.Data.SqlClient":
                        {
                            restrictions = new string[] { null, null, null, "BASE TABLE" };
                            break;
                        }
                    case "MySQL":
                        {
                            restrictions = new string[] { null, connection.Database, null, "BASE TABLE" };
                            break;
                        }
                    case "OracleClient":
                    case "System.Data.OracleClient":
                        {
                            restrictions = new string[2];
                            break;
                        }
                    case "Odbc":
                    case "System.Data.Odbc":
                    case "PostgresSQL":
                        {
                            restrictions = new string[3];
                            break;
                        }
                    case "OleDb":
                    case "System.Data.OleDb":
                    default:
                        {
                            restrictions = new string[] { null, null, null, "TABLE" };
                            break;
                        }
                }
                // Each row's TABLE_NAME is cast to string; a missing column or a non-string value
                // throws, is logged, and yields an empty array.
                schemaTable = ((DbConnection)connection).GetSchema("Tables", restrictions);
                TableNames = new string[schemaTable.Rows.Count];
                for (int i = 0; i < schemaTable.Rows.Count; i++)
                    TableNames[i] = (string)schemaTable.Rows[i]["TABLE_NAME"];
                return TableNames;
            }
            catch (Exception e)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e);
                return new string[]
                {
                };
            }
        }

        /// <summary>
        /// Returns early only when both the connection string and the provider are empty; otherwise
        /// OpenConnection decides.
        /// </summary>
        public void DropTable(string tableName)
        {
            if (string.IsNullOrEmpty(connString) && string.IsNullOrEmpty(providerName))
                return;
            if (OpenConnection(connString, providerName))
            {
                try
                {
                    IDbCommand cmd = connection.CreateCommand();
                    string sCommand = string.Format("DROP TABLE {0}", tableName);
                    cmd.CommandText = sCommand;
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
                catch (Exception e)
                {
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e);
                }
                // Runs whether or not the DROP succeeded, because the catch swallows the error;
                // the next method that calls OpenConnection gets a new connection.
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// Creates the table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public int CreateTable(string tableName)
        {
            // Needs an open connection; returns -1 on any error, otherwise ExecuteNonQuery's
            // result. The column order created here is the one Read relies on: id, tagValue,
            // quality, ts.
            int i = -1;
            try
            {
                IDbCommand cmd = connection.CreateCommand();
                string sCommand = string.Format("CREATE TABLE {0} (id INTEGER PRIMARY KEY, tagValue CHAR(255), quality INTEGER, ts DECIMAL)", tableName);
                cmd.CommandText = sCommand;
                i = cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception e)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e);
            }
            return i;
        }

        /// <summary>
        /// Gets the last id.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public int GetLastId(string tableName)
        {
            // Returns -1 when settings are missing, the open fails or the query fails. On an empty
            // table MAX yields NULL, ret stays -1 and InsertItem then uses id 0; with max 41 it
            // returns 41 and InsertItem uses 42. The connection stays open afterwards.
            int ret = -1;
            if (string.IsNullOrEmpty(connString) && string.IsNullOrEmpty(providerName))
            {
                return ret;
            }
            if (OpenConnection(connString, providerName))
            {
                IDbCommand cmd = null;
                IDataReader r = null;
                object lastIdObj = null;
                try
                {
                    cmd = connection.CreateCommand();
                    string wCommand = string.Format("SELECT max(id) FROM {0}", tableName);
                    cmd.CommandText = wCommand;
                    r = cmd.ExecuteReader();
                    if (r.Read())
                    {
                        lastIdObj = r.GetValue(0);
                        if (!(lastIdObj is System.DBNull))
                        {
                            // If the value's text is not an integer, TryParse sets ret to 0 rather
                            // than leaving -1.
                            int.TryParse(lastIdObj.ToString(), out ret);
                        }
                    }
                    r.Close();
                    r.Dispose();
                    cmd.Dispose();
                }
                catch (Exception e)
                {
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e);
                }
                finally
                {
                    if (r != null)
                    {
                        r.Close();
                        r.Dispose();
                        r = null;
                    }
                    if (cmd != null)
                    {
                        cmd.Dispose();
                        cmd = null;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads with tsAsDate true so row[3] is a DateTime; row[2] unboxes to int because Read
        /// stores it from GetInt32. The connection is closed and disposed afterwards.
        /// </summary>
        public List<HistoryItem> GetHistItems(string tableName, DateTime start, DateTime end)
        {
            var vList = new List<HistoryItem>();

            if (OpenConnection(connString, providerName))
            {
                foreach (var row in Read(tableName, start, end, true))
                {
                    var hi = new HistoryItem();
                    hi.Value = row[1].ToString();
                    hi.Quality = (int)row[2];
                    hi.Timestamp = (DateTime)row[3];
                    vList.Add(hi);
                }
                connection.Close();
                connection.Dispose();
            }
            return vList;
        }


        /// <summary>
        /// Same as GetHistItems but with tsAsDate false, so row[3] holds the raw long ticks.
        /// </summary>
        public List<HistoryEngItem> GetHistoryEngItem(string tableName, DateTime start, DateTime end)
        {
            var vList = new List<HistoryEngItem>();

            if (OpenConnection(connString, providerName))
            {
                foreach (var row in Read(tableName, start, end, false))
                {
                    var hi = new HistoryEngItem();
                    hi.Value = row[1].ToString();
                    hi.Quality = (int)row[2];
                    hi.Timestamp = (long)row[3];
                    vList.Add(hi);
                }
                connection.Close();
                connection.Dispose();
            }
            return vList;
        }

        public List<object[]> Read(string tableName, DateTime? start, DateTime? end, bool tsAsDate)
        {
            var vReturn = new List<object[]>();
            IDbCommand cmd = null;
            IDataReader rdr = null;
            try
            {
                cmd = connection.CreateCommand();

                var cmdTxt = string.Format("SELECT * FROM {0}", tableName);
                if (start != null || end != null)
                {
                    cmdTxt += " WHERE ";
                    if (start != null)
                    {
                        // Start is added before end so that with the positional "?" names of
                        // System.Data.Odbc the parameter order matches the placeholders.
                        var parName = GetParameterName("startDate");
                        cmdTxt += "ts >= " + parName;

                        var par = cmd.CreateParameter();
                        par.DbType = DbType.Decimal;
                        par.ParameterName = parName;
                        par.Value = start.Value.Ticks;
                        cmd.Parameters.Add(par);
                    }
                    if (end != null)
                    {
                        if (start != null)
                        {
                            cmdTxt += " and ";
                        }

                        var parName = GetParameterName("endDate");
                        cmdTxt += "ts <= " + parName;


                        var par = cmd.CreateParameter();
                        par.DbType = DbType.Decimal;
                        par.ParameterName = parName;
                        par.Value = end.Value.Ticks;
                        cmd.Parameters.Add(par);
                    }
                }

                cmd.CommandText = cmdTxt;
                rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    // SELECT * is read by position, so the table must have the column layout
                    // CreateTable creates.
                    var id = rdr.GetInt32(0);
                    var value = rdr.GetString(1);
                    var quality = rdr.GetInt32(2);
                    var ts = rdr.GetDecimal(3);
                    var row = new object[]
                    {
                        id, value, quality, null
                    };

                    long numbers;
                    // The decimal goes through its text form, so a value with a scale such as 5.0
                    // prints as "5.0", fails TryParse and the row is skipped.
                    bool isSuccess = long.TryParse(ts.ToString(), out numbers);
                    if (isSuccess)
                    {
                        if (tsAsDate)
                        {
                            // Ticks outside the DateTime range throw here; the outer catch ends
                            // the loop and the rows gathered so far are returned.
                            row[3] = new DateTime(numbers);
                        }
                        else
                        {
                            row[3] = numbers;
                        }
                        vReturn.Add(row);
                    }
                }
                rdr.Close();
                rdr.Dispose();
                cmd.Dispose();
            }
            catch (Exception e)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e);
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                    rdr = null;
                }
                if (cmd != null)
                {
                    cmd.Dispose();
                    cmd = null;
                }
            }
            return vReturn;
        }

        /// <summary>
        /// Needs an open connection. An empty table gives NULL for MIN, which the IsDBNull test
        /// turns into the default DateTime.
        /// </summary>
        public DateTime ReadFirstHistoricDate(string tableName)
        {
            var date = new DateTime();
            IDbCommand cmd = null;
            IDataReader rdr = null;
            decimal ts;
            long numbers = 0;
            try
            {
                cmd = connection.CreateCommand();

                // MIN is standard SQL; where the query fails, the catch logs the error and the
                // default DateTime (ticks 0) is returned.
                var cmdTxt = string.Format("SELECT MIN(ts) FROM {0}", tableName);

                cmd.CommandText = cmdTxt;
                rdr = cmd.ExecuteReader();
                if (rdr.Read() && !rdr.IsDBNull(0))
                {
                    ts = rdr.GetDecimal(0);
                    bool success = long.TryParse(ts.ToString(), out numbers);
                    if (success)
                    {
                        date = new DateTime(numbers);
                    }
                }

                rdr.Close();
                rdr.Dispose();
                cmd.Dispose();
            }
            catch (Exception e)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e);
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                    rdr = null;
                }
                if (cmd != null)
                {
                    cmd.Dispose();
                    cmd = null;
                }
            }
            return date;
        }

        /// <summary>
        /// Opens the connection and leaves it open after delegating.
        /// </summary>
        public DateTime GetFirstHistoricDate(string tableName)
        {
            var date = new DateTime();
            if (OpenConnection(connString, providerName))
            {
                return ReadFirstHistoricDate(tableName);
            }
            return date;
        }

        /// <summary>
        /// Needs an open connection. Deletes rows strictly older than the tick value written into
        /// the text, e.g. DateTime.Now.AddDays(-7).Ticks drops rows older than a week; returns the
        /// affected count or -1.
        /// </summary>
        public int RemoveItemByTimestamp(string tableName, long timestamp)
        {
            int i = -1;
            try
            {
                IDbCommand cmd = connection.CreateCommand();
                string sCommand = string.Format("DELETE FROM {0} WHERE ts < {1}", tableName, timestamp);
                cmd.CommandText = sCommand;
                i = cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception e)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e);
            }
            return i;
        }

        /// <summary>
        /// Takes the next id from GetLastId, which opens the connection when settings exist; if
        /// there are none it returns -1, giving id 0. Returns ExecuteNonQuery's count or -1 on
        /// error.
        /// </summary>
        public int InsertItem(string tableName, HistoryEngItem item)
        {
            int ret = -1;
            try
            {
                int id = GetLastId(tableName) + 1;

                var cmd = connection.CreateCommand();

                var parTagValue = cmd.CreateParameter();
                parTagValue.DbType = DbType.String;
                parTagValue.ParameterName = GetParameterName("tagValue");
                parTagValue.Value = item.Value;

                var parQuallity = cmd.CreateParameter();
                parQuallity.DbType = DbType.Int32;
                parQuallity.ParameterName = GetParameterName("quality");
                parQuallity.Value = item.Quality;

                var parId = cmd.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = GetParameterName("id");
                parId.Value = id;

                var parTS = cmd.CreateParameter();
                parTS.DbType = DbType.Decimal;
                parTS.ParameterName = GetParameterName("ts");
                // The long tick value is written to the DECIMAL ts column, matching what Read
                // converts back.
                parTS.Value = item.Timestamp;

                // GetParameterName is deterministic, so these names equal the ones set on the
                // parameters above.
                var idName = GetParameterName("id");
                var tagValueName = GetParameterName("tagValue");
                var qualityName = GetParameterName("quality");
                var tsName = GetParameterName("ts");

                string sCommand = string.Concat(
                    "INSERT INTO ", tableName, " (id, tagValue, quality, ts) Values (",
                    idName, ", ", tagValueName, ", ", qualityName, ", ", tsName, ");");

                cmd.CommandText = sCommand;

                // Parameters are added in the same order as the placeholders in the text, which
                // the positional "?" names of System.Data.Odbc require.
                cmd.Parameters.Add(parId);
                cmd.Parameters.Add(parTagValue);
                cmd.Parameters.Add(parQuallity);
                cmd.Parameters.Add(parTS);

                ret = cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception e)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e);
            }
            return ret;
        }
        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // After this, GetTables returns an empty array and methods that call
            // connection.CreateCommand without opening fail with an exception that is logged,
            // until OpenConnection runs again.
            if (connection != null)
            {
                connection.Close();
                connection.Dispose();
            }
            connection = null;
        }

        private string GetParameterName(string secifParName)
        {
            if (providerName == "Oracle.ManagedDataAccess.Client") return ":" + secifParName;
            if (providerName == "System.Data.Odbc") return "?";
            return "@" + secifParName;
        }
    }
}
