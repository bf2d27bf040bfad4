/*
 * Adds provider detection, table listing and table dropping to DatabaseManager. The provider flags
 * compare the stored dataSource or _storagePath string. Test and the table methods call TryConnect
 * first and wait one second when no connection results. GetTables() hands _storagePath to the
 * overload, which builds provider-specific schema restrictions and reads the TABLE_NAME column.
 * DropTable runs DROP TABLE on a name that passes SafeTableName. Failures go to LogException and
 * give an empty array or no effect.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.Threading;

namespace Kernel.DataBaseHelper
{
    public partial class DatabaseManager
    {
        /// <summary>
        /// A name matches only if every character is a word character, $, # or a dot, or sits
        /// inside a bracketed, double-quoted or backtick-quoted run, so "dbo.[Order Lines]" passes
        /// while "a;b" or "a b" fails.
        /// </summary>
        private static readonly Regex SafeTableName = new Regex(@"^(?:[\w$#.]|\[[^\]]+\]|""[^""]+""|`[^`]+`)+$");

        /// <summary>
        /// Returns true only for an "OdbcDsn" source whose connection is MySqlConnector when p is
        /// "myodbc", or whose ODBC driver name contains p as a case-sensitive substring.
        /// </summary>
        private bool Test(string p)
        {
            if (dataSource != "OdbcDsn")
            {
                return false;
            }
            if (!IsConnected)
            {
                // After this connect attempt and one-second wait, IsConnected is not checked
                // again; the type checks below simply see whatever _dbConnection now holds.
                TryConnect(_connectionString, _storagePath);
                Thread.Sleep(1000);
            }
            if (p == "myodbc" && _dbConnection is MySqlConnector.MySqlConnection)
            {
                return true;
            }
            OdbcConnection odbcConnection = _dbConnection as OdbcConnection;
            if (odbcConnection != null)
            {
                if (odbcConnection.Driver != null)
                {
                    return odbcConnection.Driver.Contains(p);
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Access is recognised by dataSource, whereas the three flags below test _storagePath with
        /// exact string equality.
        /// </summary>
        public bool IsMicrosoftAccess
        {
            get
            {
                return dataSource == "MicrosoftAccess";
            }
        }

        public bool IsOracle
        {
            get
            {
                return _storagePath == "Oracle.ManagedDataAccess.Client";
            }
        }

        public bool IsSqlClient
        {
            get
            {
                return _storagePath == "System.Data.SqlClient";
            }
        }

        public bool IsPostgresSQL
        {
            get
            {
                return _storagePath == "PostgresSQL";
            }
        }

        /// <summary>
        /// Connects, waits one second if that failed, then checks again; still unconnected gives an
        /// empty array rather than an exception.
        /// </summary>
        public string[] GetTables()
        {
            TryConnect(_connectionString, _storagePath);
            if (!IsConnected)
            {
                Thread.Sleep(1000);
            }
            if (IsConnected)
            {
                return GetTables(_storagePath);
            }
            return new string[0];
        }

        public string[] GetTables(string provider)
        {
            if (!(_dbConnection is DbConnection))
            {
                return new string[0];
            }
            try
            {
                string connectionString = _dbConnection.ConnectionString;
                // Serializes schema reads among callers that lock this same string instance.
                lock (connectionString)
                {
                    string[] restrictions;
                    // Slots follow the provider's Tables restriction order (catalog, owner or
                    // schema, table, type); for example "System.Data.SqlClient" yields {null,
                    // null, null, "BASE TABLE"}, limiting results to base tables, and MySQL also
                    // restricts the schema slot to the current database.
                    switch (provider)
                    {
                        case "SqlClient":
                        case "System.Data.SqlClient":
                            restrictions = new string[] { null, null, null, "BASE TABLE" };
                            break;
                        case "MySQL":
                            restrictions = new string[] { null, _dbConnection.Database, null, "BASE TABLE" };
                            break;
                        case "OracleClient":
                        case "Oracle.ManagedDataAccess.Client":
                            restrictions = new string[2];
                            break;
                        case "Odbc":
                        case "System.Data.Odbc":
                        case "PostgresSQL":
                            restrictions = new string[3];
                            break;
                        default:
                            // Unlisted providers, OleDb sources such as Access included, filter on
                            // the type "TABLE".
                            restrictions = new string[] { null, null, null, "TABLE" };
                            break;
                    }

                    DataTable schema;
                    // OleDb connections read the same table list through GetOleDbSchemaTable.
                    if (_dbConnection is OleDbConnection oleDbConnection)
                    {
                        schema = oleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, restrictions);
                    }
                    else
                    {
                        schema = ((DbConnection)_dbConnection).GetSchema("Tables", restrictions);
                    }

                    string[] tables = new string[schema.Rows.Count];
                    for (int i = 0; i < schema.Rows.Count; i++)
                    {
                        object value = schema.Rows[i]["TABLE_NAME"];
                        // A DBNull cell is not null, so it becomes an empty string rather than
                        // null.
                        tables[i] = (value == null) ? null : value.ToString();
                    }
                    return tables;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a provider rejecting the restriction count, is logged and
                // yields an empty array.
                LogException(ex);
                return new string[0];
            }
        }

        public void DropTable(string tableName)
        {
            // With no connection string and no storage path there is nothing to connect to, so the
            // call returns silently.
            if (string.IsNullOrEmpty(_connectionString) && string.IsNullOrEmpty(_storagePath))
            {
                return;
            }
            TryConnect(_connectionString, _storagePath);
            if (!IsConnected)
            {
                Thread.Sleep(1000);
            }
            if (!IsConnected)
            {
                return;
            }
            lock (_connectionString)
            {
                try
                {
                    // A null name or one failing the pattern is skipped without any log entry.
                    if (tableName != null && SafeTableName.IsMatch(tableName))
                    {
                        IDbCommand dbCommand = _dbConnection.CreateCommand();
                        string text2 = dbCommand.CommandText = string.Format("DROP TABLE {0}", tableName);
                        dbCommand.ExecuteNonQuery();
                        dbCommand.Dispose();
                        // The created-tables record is updated only after the drop ran without
                        // throwing.
                        if (_tablesCreated.Contains(tableName))
                        {
                            _tablesCreated.Remove(tableName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
                // The connection is closed and disposed whether the drop worked or threw, so later
                // calls depend on TryConnect opening it again.
                _dbConnection.Close();
                _dbConnection.Dispose();
            }
        }
    }
}
