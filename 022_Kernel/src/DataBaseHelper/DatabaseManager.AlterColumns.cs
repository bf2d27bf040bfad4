/*
 * Adds and drops table columns and reads column lists on whichever database engine the manager is
 * set up for, and also converts tag names to table names and closes the connection. CreateColumn
 * and DeleteColumn follow the same path: connect, wait one second once if still offline, confirm
 * the table exists, read its columns through GetTableColumns, then run ALTER TABLE under a lock on
 * the connection string object with up to three tries. GetTableColumns picks its query by the
 * provider string held in _storagePath. Close clears the shared _dbConnection, and the next call
 * reconnects through ConnectToTheDataBase.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using Npgsql;
using System.Text;
using System.Threading;
using System.Data.Odbc;

using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.LogLevel;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;

namespace Kernel.DataBaseHelper
{
    public partial class DatabaseManager
    {
        /// <summary>
        /// Creates the column.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="dataType">Type of the data.</param>
        public int CreateColumn(string tableName, string columnName, string dataType)
        {
            // int.MinValue marks failure here: no connection, no table, a null connection or three
            // failed tries. 0 means the column was already there.
            int num = int.MinValue;

            try
            {
                ConnectToTheDataBase(this._connectionString, this._storagePath);

                bool flag = false;

                // Waits one second once to let the connection come up; if it is still down the
                // method gives up.
                if (!IsConnected)
                    Thread.Sleep(1000);

                if (!IsConnected)
                    return num;

                if (!CheckTableExists(tableName))
                    return num;

                // The match ignores case, so asking for "Speed" when "SPEED" exists returns 0 and
                // runs no ALTER.
                if (GetTableColumns(tableName).Contains(columnName, StringComparer.InvariantCultureIgnoreCase))
                {
                    return 0;
                }

                if (this._dbConnection == null)
                    return num;

                string text = this._dbConnection.ConnectionString;

                try
                {
                    // flag is set only if Enter takes the lock, so the finally block releases only
                    // a lock this thread holds.
                    Monitor.Enter(text, ref flag);

                    int tries2 = 1;

                    IDbCommand command = _dbConnection.CreateCommand();

                    // The Oracle provider string gets no trailing semicolon; every other provider
                    // gets "ALTER TABLE t ADD c type;".
                    command.CommandText = "ALTER TABLE " + tableName + " ADD " + columnName + " " + dataType + ((this._storagePath == "Oracle.ManagedDataAccess.Client") ? "" : ";");

                    // Tries 1 and 2 log the failure and wait 500 ms. Try 3 rethrows to the outer
                    // catch, which hands it to HandleError, so num keeps its failure value.
                    while (tries2 <= 3)
                    {
                        try
                        {
                            num = command.ExecuteNonQuery();

                            break;
                        }
                        catch (Exception)
                        {
                            if (tries2 == 3)
                                throw;

                            InternalLogMessages("Couldn't create column on " + tableName + " Attempt:" + tries2, MessageSeverity.High, RuntimeSource.System);
                            Thread.Sleep(500);
                        }

                        ++tries2;
                    }

                    // Reached only when a try succeeded; after the rethrow the command is not
                    // disposed here.
                    command.Dispose();
                }
                finally
                {
                    if (flag)
                    {
                        Monitor.Exit(text);
                    }
                }
            }
            catch (Exception e)
            {
                HandleError(e);
            }

            return num;
        }

        /// <summary>
        /// Deletes the column.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="columnName">Name of the column.</param>
        public int DeleteColumn(string tableName, string columnName)
        {
            // -1 marks failure, and 0 means the column was not found, so nothing was dropped.
            int result = -1;

            try
            {
                ConnectToTheDataBase(this._connectionString, this._storagePath);

                if (!IsConnected)
                    Thread.Sleep(1000);

                if (!IsConnected)
                    return result;

                if (!CheckTableExists(tableName))
                {
                    return result;
                }

                bool found = false;

                // Matches with ToLower and then uses the stored spelling. Asking to drop "temp"
                // from a table whose column is "Temp" runs "ALTER TABLE t DROP COLUMN Temp;".
                foreach (string current in GetTableColumns(tableName))
                {
                    if (current.ToLower() == columnName.ToLower())
                    {
                        columnName = current;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    return 0;
                }

                if (this._dbConnection == null)
                {
                    return result;
                }

                string connectionString = this._dbConnection.ConnectionString;

                bool flag = false;

                try
                {
                    Monitor.Enter(connectionString, ref flag);

                    IDbCommand command = _dbConnection.CreateCommand();

                    // Uses IsOracle to leave out the semicolon, while CreateColumn compares the
                    // provider string directly.
                    command.CommandText = "ALTER TABLE " + tableName + " DROP COLUMN " + columnName + (this.IsOracle ? "" : ";");

                    int tries = 1;

                    while (tries <= 3)
                    {
                        try
                        {
                            result = command.ExecuteNonQuery();

                            break;
                        }
                        catch (Exception)
                        {
                            // Unlike CreateColumn, every failed try is logged, the third included,
                            // before it rethrows.
                            InternalLogMessages("Couldn't drop column on " + tableName + " Attempt:" + tries, MessageSeverity.High, RuntimeSource.System);

                            if (tries == 3) throw;

                            Thread.Sleep(500);
                        }

                        ++tries;
                    }

                    command.Dispose();
                }
                finally
                {
                    if (flag)
                    {
                        Monitor.Exit(connectionString);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }

            return result;
        }

        /// <summary>Gets the table columns header information.</summary>
        /// <param name="tableName">Referencia de la tabla.</param>
        private List<string> GetTableColumns(string tableName)
        {
            // Comes back empty, not null, when there is no connection or the lookup throws. To
            // callers that looks like a table with no columns.
            var NombreColumna = new List<string>();
            try
            {
                if (this._dbConnection != null)
                {
                    // The lock is on the same connection string object that CreateColumn and
                    // DeleteColumn lock. Monitor locks are reentrant, so a nested call on one
                    // thread does not block.
                    lock (this._dbConnection.ConnectionString)
                    {
                        // Olebd
                        if (_dbConnection is OleDbConnection oledata)
                        {
                            // The restriction array follows the OLE DB Columns schema order of
                            // catalog, schema, table and column. Only the table name is set, so
                            // every column of that table comes back.
                            var oleDbSchemaTable = oledata.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, tableName, null });
                            if (oleDbSchemaTable != null)
                            {
                                foreach (DataRow dataRow in oleDbSchemaTable.Rows)
                                {
                                    if (dataRow["Column_Name"] != null)
                                    {
                                        NombreColumna.Add(dataRow["Column_Name"].ToString());
                                    }
                                }
                            }
                        }
                        else
                        {
                            bool flag = this._storagePath == "System.Data.Odbc";
                            // Single quotes are doubled because the name goes inside a quoted SQL
                            // literal in the Oracle and INFORMATION_SCHEMA queries.
                            string escapedTableName = (tableName ?? string.Empty).Replace("'", "''");

                            IDbCommand idbCommand = this._dbConnection.CreateCommand();
                            // Oracle's user_tab_cols covers only the current user's tables; UPPER
                            // on both sides makes the name match regardless of case.
                            if (this._storagePath == "Oracle.ManagedDataAccess.Client")
                            {
                                idbCommand.CommandText = $"SELECT column_name FROM user_tab_cols WHERE UPPER(table_name) = UPPER ('{escapedTableName}')";
                            }
                            else if (flag || this._storagePath == "MySQL")
                            {
                                // For ODBC and MySQL, no rows are fetched, and the names come from
                                // the reader's schema table instead. The table name goes in
                                // unquoted because it is not a literal here.
                                idbCommand.CommandText = $"SELECT * FROM {tableName} LIMIT 0";
                            }
                            else
                            {
                                idbCommand.CommandText = $"SELECT column_name FROM INFORMATION_SCHEMA.COLUMNS WHERE LOWER(TABLE_NAME) = LOWER('{escapedTableName}')";
                            }

                            using (IDataReader dataReader = idbCommand.ExecuteReader())
                            {
                                // This test must match the one that chose the query: the LIMIT 0
                                // form returns no rows, so only its schema table has names.
                                if (flag || this._storagePath == "MySQL")
                                {
                                    DataTable schemaTable = dataReader.GetSchemaTable();
                                    if (schemaTable != null)
                                    {
                                        int count = schemaTable.Rows.Count;
                                        for (int i = 0; i < count; i++)
                                            NombreColumna.Add(schemaTable.Rows[i]["ColumnName"].ToString());
                                    }
                                }
                                else
                                {
                                    // The Oracle and INFORMATION_SCHEMA queries return one name
                                    // per row in column 0.
                                    while (dataReader.Read())
                                        NombreColumna.Add(dataReader.GetString(0));
                                }
                            }
                            idbCommand.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
            return NombreColumna;
        }

        /// <summary>
        /// Checks if is a correct (valid) table name
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>true if is correct</returns>
        public static bool ValidateTableName(string tableName)
        {
            // Returns whether the name matches the shared ValidPathSintax pattern.
            if (!RegularExpressions.ValidPathSintax.IsMatch(tableName))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tag name to table name
        /// </summary>
        public static string TagNameToTableName(string tagName)
        {
            return tagName.Replace(" ", "").Replace('.', '_').Replace('[', '_').Replace(']', '_').Replace(',', '_');
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            if (this._dbConnection != null)
            {
                try
                {
                    // Empties the Npgsql pool for this connection's string, so pooled PostgreSQL
                    // connections are dropped as well as this one.
                    if (this._dbConnection is NpgsqlConnection)
                    {
                        NpgsqlConnection.ClearPool(this._dbConnection as NpgsqlConnection);
                    }

                    this._dbConnection.Close();
                    this._dbConnection.Dispose();

                    // Setting the field to null makes the null checks in the other methods fail
                    // until ConnectToTheDataBase sets a connection again. Errors here are
                    // swallowed and leave the field as it was.
                    this._dbConnection = null;
                }
                catch
                {
                    // Empty
                }
            }
        }

        /// <summary>
        /// Gets the suffix for the manager's own DatabaseConnection; the overload below takes any
        /// connection text.
        /// </summary>
        public string GetSuffix()
        {
            return GetSuffixDatabaseConnection(DatabaseConnection);
        }

        public string GetSuffix(string connection)
        {
            return GetSuffixDatabaseConnection(connection);
        }
    }
}
