/*
 * Partial DatabaseManager code that probes for tables, creates them with provider-specific DDL,
 * and writes id/name rows, branching on the _storagePath and dataSource strings. CheckTableExists
 * and UpdateGoals first call ConnectToDatabase and poll until IsConnected, while both CreateTable
 * overloads and InsertGoals work only with a connection that is already open. Each statement runs
 * inside a lock on the connection's ConnectionString, which serializes callers that share that
 * string instance. Failures are caught and reported as false or -1 instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using MySqlConnector;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using System.Data.OleDb;
using ConfigSuite.ProjectSettings;
using Kernel.Messages;
using Kernel.Helpers;

namespace Kernel.DataBaseHelper {
    public partial class DatabaseManager {

        /// <summary>
        /// Returns true as soon as a probe query against the table succeeds, and false on any
        /// exception, so a missing table, a connection error or bad SQL all read as "does not
        /// exist". Names that probed successfully are cached in _tablesCreated and never probed again.
        /// </summary>
        public bool CheckTableExists(string tableName) {
            // A cache hit returns at once, without connecting or touching the database.
            if (_tablesCreated.Contains(tableName)) {
                return true;
            }

            bool c = false;

            try {
                ConnectToDatabase(_connectionString, _storagePath);

                // Blocks the calling thread in one-second polls until the connection reports open;
                // there is no timeout.
                while (!IsConnected) {
                    System.Threading.Thread.Sleep(1000);
                }

                lock (_dbConnection.ConnectionString) {
                    IDbCommand command = _dbConnection.CreateCommand();
                    // The table name goes straight into the SQL text. The count is never read:
                    // success here only means the statement ran without throwing.
                    command.CommandText = string.Format("SELECT COUNT(*) FROM {0}", tableName);
                    command.ExecuteNonQuery();
                    command.Dispose();
                    // Only names whose probe completed are cached, so a failed probe is retried on
                    // the next call.
                    _tablesCreated.Add(tableName);
                }
                c = true;
            } catch {
                c = false;
            }

            return c;
        }


        /// <summary>
        /// Returns an empty string for null, and wraps the name in brackets for Access. Oracle
        /// turns a column named COMMENT, in any letter case, into commentary. The Access check runs
        /// first, so an Access name is never renamed.
        /// </summary>
        private string EscapeColumnName(string c) {
            if (c == null) {
                return "";
            }
            if (dataSource == "MicrosoftAccess") {
                return "[" + c + "]";
            }
            if (c.ToUpper() == "COMMENT" && IsOracle) {
                return "commentary";
            }
            return c;
        }


        /// <summary>
        /// Maps VARCHAR to VARCHAR2(1000) on Oracle, VARCHAR(MAX) on SqlClient, and TEXT on Odbc or
        /// MySQL. DECIMAL becomes DECIMAL(20,0) on Odbc or MySQL. Any other type or provider passes
        /// through unchanged; for example, INTEGER stays INTEGER everywhere.
        /// </summary>
        private string MapColumnType(string c) {
            if (c == "VARCHAR") {
                if (IsOracle) {
                    return "VARCHAR2(1000)";
                }
                if (_storagePath == "System.Data.SqlClient") {
                    return "VARCHAR(MAX)";
                }
                if (_storagePath == "System.Data.Odbc" || _storagePath == "MySQL") {
                    return "TEXT";
                }
            } else if (c == "DECIMAL") {
                if (_storagePath == "System.Data.Odbc" || _storagePath == "MySQL") {
                    return "DECIMAL(20,0)";
                }
            }
            return c;
        }

        public bool CreateTable(string tableName, List<DataBaseItems> item) {
            // Unlike CheckTableExists, this overload does not try to connect; it simply gives up.
            if (!IsConnected)
                return false;


            try {
                lock (_dbConnection.ConnectionString) {
                    IDbCommand command = _dbConnection.CreateCommand();
                    // Each item becomes one definition through GetColumnDefinitionKeyType. Items
                    // giving "a TEXT" and "b INT" produce "CREATE TABLE t (id INTEGER PRIMARY KEY,
                    // a TEXT, b INT)". An empty list leaves o empty, so the table gets only id.
                    string o = string.Join(", ", item.Select(GetColumnDefinitionKeyType));
                    string s = string.IsNullOrEmpty(o) ?
                        "CREATE TABLE " + tableName + " (id INTEGER PRIMARY KEY)" :
                        $"CREATE TABLE {tableName} (id INTEGER PRIMARY KEY, {o})";
                    command.CommandText = s;
                    command.ExecuteNonQuery();
                    command.Dispose();
                    return true;
                }
            } catch (Exception ex) {
                LogError(ex);
            }

            return false;
        }

        /// <summary>
        /// Returns -1 when there is no connection or any step throws. Otherwise it returns the
        /// ExecuteNonQuery result of the last statement run, which for an Oracle identity key is
        /// the trigger creation.
        /// </summary>
        public int CreateTable(string tableName, DataBaseItems pk, string fk, List<DataBaseItems> items0) {
            int result = -1;
            try {
                if (_dbConnection == null) {
                    return result;
                }
                lock (_dbConnection.ConnectionString) {
                    IDbCommand command = null;
                    string identityClause = "";
                    string sequenceTrigger = "";
                    string pkType = pk.ColumnType;

                    // Postgres declares the identity inline. Oracle gets no inline clause; it
                    // creates a sequence here, before the table, and builds a trigger to run after
                    // it.
                    if (pk.IsIdentity) {
                        if (_storagePath == "PostgresSQL") {
                            identityClause = "GENERATED ALWAYS AS IDENTITY";
                        } else if (_storagePath == "Oracle.ManagedDataAccess.Client") {
                            identityClause = "";
                            string sequenceCommand = $"CREATE SEQUENCE {tableName}_seq START WITH 1 INCREMENT BY 1 NOCACHE";
                            command = _dbConnection.CreateCommand();
                            command.CommandText = sequenceCommand;
                            result = command.ExecuteNonQuery();
                            command.Dispose();
                            // The trigger fills id from the sequence only when an insert leaves id
                            // null. It is executed after CREATE TABLE, because a trigger needs its
                            // table to exist.
                            sequenceTrigger = $@"CREATE OR REPLACE TRIGGER {tableName}_trigger
                                        BEFORE INSERT ON {tableName}
                                        FOR EACH ROW
                                    BEGIN
                                        IF :NEW.id IS NULL THEN
                                            SELECT {tableName}_seq.NEXTVAL
                                            INTO :NEW.id
                                            FROM dual;
                                        END IF;
                                    END;";
                        } else if (_storagePath == "MySQL" || IsOdbcMySql()) {
                            // Checked before the plain Odbc branch, so an ODBC connection to MySQL
                            // gets AUTO_INCREMENT rather than AUTOINCREMENT.
                            identityClause = "AUTO_INCREMENT";
                        } else if (_storagePath == "System.Data.Odbc") {
                            identityClause = "AUTOINCREMENT";
                        } else {
                            // Fallback for SqlClient and any provider not matched above.
                            identityClause = "IDENTITY(1,1)";
                        }
                    } else {
                        // A non-identity VARCHAR key gets a bounded length of 255 on SqlClient,
                        // Odbc and MySQL, or VARCHAR2(255) on Oracle. Other key types are left as
                        // given.
                        if (_storagePath == "System.Data.SqlClient" || _storagePath == "System.Data.Odbc" || _storagePath == "MySQL") {
                            if (pkType == "VARCHAR") {
                                pkType = "VARCHAR(255)";
                            }
                        } else if (_storagePath == "Oracle.ManagedDataAccess.Client" && pkType == "VARCHAR") {
                            pkType = "VARCHAR2(255)";
                        }
                    }

                    command = _dbConnection.CreateCommand();
                    // The parenthesis stays open so that columns can be appended, each with a
                    // leading comma. For example, an INTEGER identity key on SqlClient plus a NOT
                    // NULL VARCHAR column "name" and an empty fk give "CREATE TABLE t (id INTEGER
                    // PRIMARY KEY IDENTITY(1,1), name VARCHAR(255) NOT NULL)".
                    string commandText = $"CREATE TABLE {tableName} ({pk.ColumnName} {pkType} PRIMARY KEY {identityClause}";

                    foreach (DataBaseItems item in items0) {
                        string columnName = item.ColumnName;

                        // For a column named ts, ColumnValue is replaced with its parsed long.
                        // This changes the caller's item but not the DDL.
                        if(columnName== "ts" && long.TryParse(item.ColumnValue.ToString(), out long tsValue)) {
                            item.ColumnValue = tsValue;
                        }

                        if (dataSource == "MicrosoftAccess") {
                            columnName = "[" + columnName + "]";
                        }
                        string columnType = item.ColumnType;
                        if (item.ColumnType == "DECIMAL") {
                            if (_storagePath == "System.Data.Odbc" || _storagePath == "MySQL") {
                                columnType = "DECIMAL(20,0)";
                            }
                        }
                        // VARCHAR becomes 255 characters on SqlClient, MySQL and ODBC-MySQL, 1000
                        // on other ODBC, and VARCHAR2(1000) on Oracle. On any other provider, such
                        // as Postgres, it stays bare VARCHAR.
                        if (item.ColumnType == "VARCHAR") {
                            if (_storagePath == "System.Data.SqlClient" || _storagePath == "MySQL" || IsOdbcMySql()) {
                                columnType = "VARCHAR(255)";
                            } else if (_storagePath == "System.Data.Odbc") {
                                columnType = "VARCHAR(1000)";
                            } else if (_storagePath == "Oracle.ManagedDataAccess.Client") {
                                columnType = "VARCHAR2(1000)";
                            }
                        } else if (item.ColumnType == "Boolean") {
                            if (_storagePath == "System.Data.SqlClient") {
                                columnType = "BIT";
                            } else if (_storagePath == "Oracle.ManagedDataAccess.Client") {
                                columnType = "NUMBER(1)";
                            }
                        }
                        commandText += ", " + columnName + " " + columnType + (item.IsNotNull ? " NOT NULL" : "");
                    }

                    // fk is appended directly before the closing parenthesis, so a non-empty fk
                    // must supply its own leading comma, e.g. ", FOREIGN KEY (x) REFERENCES
                    // y(id)".
                    commandText += fk + ")";
                    command.CommandText = commandText;
                    result = command.ExecuteNonQuery();
                    command.Dispose();

                    // sequenceTrigger is non-empty only in the Oracle identity branch.
                    if (!string.IsNullOrEmpty(sequenceTrigger)) {
                        command = _dbConnection.CreateCommand();
                        command.CommandText = sequenceTrigger;
                        result = command.ExecuteNonQuery();
                        command.Dispose();
                    }
                }
            } catch (Exception e) {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Database, e);
            }
            return result;
        }

        /// <summary>
        /// Connects and waits like CheckTableExists, then sets Name on rows whose Id matches.
        /// Returns the affected row count, or -1 on error or a null connection.
        /// </summary>
        public int UpdateGoals(string tableGoals, string id, string name) {
            int result = -1;
            try {
                ConnectToDatabase(_connectionString, _storagePath);
                while (!IsConnected) {
                    System.Threading.Thread.Sleep(1000);
                }

                if (_dbConnection != null) {
                    lock (_dbConnection.ConnectionString) {
                        IDbCommand command = _dbConnection.CreateCommand();
                        // The placeholder and prefix helpers keep the parameter syntax in step
                        // with the provider. Both values, including id, are bound as strings.
                        string commandText = $"UPDATE {tableGoals} SET Name = {GetParameterPlaceholder("name")} WHERE Id = {GetParameterPlaceholder("id")}";

                        // Parameters are added in the same order as they appear in the SQL (name,
                        // then id). Providers that bind by position, such as ODBC and OleDb,
                        // depend on that order.
                        IDbDataParameter nameParam = command.CreateParameter();
                        nameParam.DbType = DbType.String;
                        nameParam.ParameterName = GetParameterPrefix() + "name";
                        nameParam.Value = name;
                        command.Parameters.Add(nameParam);

                        IDbDataParameter idParam = command.CreateParameter();
                        idParam.DbType = DbType.String;
                        idParam.ParameterName = GetParameterPrefix() + "id";
                        idParam.Value = id;
                        command.Parameters.Add(idParam);

                        command.CommandText = commandText;
                        result = command.ExecuteNonQuery();
                        command.Dispose();
                    }
                }
            } catch (Exception e) {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Database, e);
            }

            return result;
        }

        /// <summary>
        /// Does not connect or wait. With a null connection it returns -1 without logging anything.
        /// </summary>
        public int InsertGoals(string table, string id, string name) {
            int result = -1;
            string sqlLockObject = "";

            try {
                if (_dbConnection != null) {
                    sqlLockObject = _dbConnection.ConnectionString;
                    lock (sqlLockObject) {
                        IDbCommand command = _dbConnection.CreateCommand();
                        string commandText = $"INSERT INTO {table} (id, name) VALUES ({GetParameterPlaceholder("id")}, {GetParameterPlaceholder("name")})";

                        // id is added before name to match the VALUES order for positional
                        // binding.
                        IDbDataParameter idParam = command.CreateParameter();
                        idParam.DbType = DbType.String;
                        idParam.ParameterName = GetParameterPrefix() + "id";
                        idParam.Value = id;
                        command.Parameters.Add(idParam);

                        IDbDataParameter nameParam = command.CreateParameter();
                        nameParam.DbType = DbType.String;
                        nameParam.ParameterName = GetParameterPrefix() + "name";
                        nameParam.Value = name;
                        command.Parameters.Add(nameParam);

                        command.CommandText = commandText;
                        // Usually 1 row. If the insert throws, for instance on a duplicate id, the
                        // error is logged and -1 is returned.
                        result = command.ExecuteNonQuery();
                        command.Dispose();
                    }
                }
            } catch (Exception e) {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Database, e);
            }

            return result;
        }
    }
}
