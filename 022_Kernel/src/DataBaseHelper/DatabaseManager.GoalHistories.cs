/*
 * Inserts one goal-history row and returns its new id, or -1 when the row cannot be written.
 * InsertGoalHistories checks the table name, makes sure a connection is open, then builds an
 * INSERT whose id-returning clause and flag type depend on the provider string in _storagePath.
 * The new id comes back one of three ways: SQL Server's OUTPUT row, an output parameter filled by
 * RETURNING, or a follow-up LAST_INSERT query on the same connection while the lock is held.
 */
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Threading;

namespace Kernel.DataBaseHelper
{

    /// <summary>
    /// Manages database operations.
    /// </summary>
    public partial class DatabaseManager
    {
        /// <summary>
        /// Inserts goal histories into the specified table.
        /// </summary>
        /// <param name="table">The name of the table.</param>
        /// <param name="goalId">The goal ID.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="ticks">The ticks.</param>
        /// <param name="isSuccessful">Indicates whether the goal history is successful.</param>
        /// <returns>The result of the insert operation.</returns>
        public int InsertGoalHistories(string table, string goalId, string timestamp, long ticks, bool isSuccessful)
        {
            // Stays -1 when the table name is rejected or no connection is available.
            int result = -1;

            // The table name is put straight into the SQL text by string.Format, because
            // parameters cannot carry identifiers, so only names matching IsValidTableName get
            // through.
            if (!IsValidTableName(table))
            {
                return result;
            }

            try
            {
                ThinkAboutToLive(_connectionString, _storagePath);

                // Gives the connection one more chance after a one-second pause, which blocks the
                // calling thread.
                if (!IsConnectionAlive())
                {
                    Thread.Sleep(1000);
                }

                if (!IsConnectionAlive() || _dbConnection == null)
                {
                    return result;
                }

                // Calls that lock the same connection-string instance run one at a time, so the
                // insert and any follow-up id query cannot interleave with another insert.
                lock (_dbConnection.ConnectionString)
                {

                    IDbCommand cmd = _dbConnection.CreateCommand();

                    // The defaults suit engines that support RETURNING and a real boolean column.
                    string returningClause = "RETURNING id";
                    string outputClause = "";
                    DbType paramIsSuccessfulType = DbType.Boolean;

                    if (_storagePath == "System.Data.SqlClient")
                    {
                        returningClause = "";
                        // OUTPUT INSERTED.ID goes before VALUES and returns the new id as a
                        // one-column result row.
                        outputClause = "OUTPUT INSERTED.ID";
                    }
                    else if (_storagePath == "Oracle.ManagedDataAccess.Client")
                    {
                        // The flag is stored as 1 or 0 here, and the RETURNING clause gets an INTO
                        // target.
                        paramIsSuccessfulType = DbType.Int32;
                        returningClause = returningClause + " INTO :insertedId";
                    }
                    else if (_storagePath == "MySQL" || IsOdbcMySql() || IsOdbcSqlLite())
                    {
                        // These engines get no id clause, and the id is fetched afterwards with
                        // LAST_INSERT_ROWID or LAST_INSERT_ID.
                        returningClause = "";
                    }

                    // With table "Goals" and SQL Server, this gives INSERT INTO Goals (goalId,
                    // timestamp, ticks, isSuccessful) OUTPUT INSERTED.ID VALUES (...) with the
                    // four placeholders from SetParameterName.
                    string query = string.Format("INSERT INTO {0} (goalId, timestamp, ticks, isSuccessful) {1} VALUES ({2}, {3}, {4}, {5}) {6}",
                        table,
                        outputClause,
                        SetParameterName("goalId"),
                        SetParameterName("timestamp"),
                        SetParameterName("ticks"),
                        SetParameterName("isSuccessful"),
                        returningClause);


                    IDbDataParameter paramId = cmd.CreateParameter();
                    // Each name is the provider prefix plus the column name, which matches the
                    // placeholders in the query.
                    paramId.ParameterName = GetParameterPrefix() + "goalId";
                    paramId.DbType = DbType.String;
                    paramId.Value = goalId;
                    cmd.Parameters.Add(paramId);

                    IDbDataParameter paramTimestamp = cmd.CreateParameter();
                    paramTimestamp.ParameterName = GetParameterPrefix() + "timestamp";
                    paramTimestamp.DbType = DbType.String;
                    paramTimestamp.Value = timestamp;
                    cmd.Parameters.Add(paramTimestamp);

                    IDbDataParameter paramTicks = cmd.CreateParameter();
                    paramTicks.ParameterName = GetParameterPrefix() + "ticks";
                    paramTicks.DbType = DbType.Int64;
                    paramTicks.Value = ticks;
                    cmd.Parameters.Add(paramTicks);

                    IDbDataParameter paramIsSuccessful = cmd.CreateParameter();
                    paramIsSuccessful.DbType = paramIsSuccessfulType;
                    paramIsSuccessful.ParameterName = GetParameterPrefix() + "isSuccessful";

                    // Convert the value based on the underlying database system
                    if (paramIsSuccessfulType == DbType.Boolean)
                    {
                        paramIsSuccessful.Value = isSuccessful;
                    }
                    else
                    {
                        paramIsSuccessful.Value = isSuccessful ? 1 : 0;
                    }

                    cmd.Parameters.Add(paramIsSuccessful);

                    // This output parameter is added for every provider, but it is read only for
                    // the RETURNING engines below.
                    IDbDataParameter paramReturnId = cmd.CreateParameter();
                    paramReturnId.DbType = DbType.Int32;
                    paramReturnId.ParameterName = GetParameterPrefix() + "id";
                    paramReturnId.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(paramReturnId);

                    cmd.CommandText = query;

                    if (_storagePath == "System.Data.SqlClient")
                    {
                        // ExecuteScalar reads the first column of the OUTPUT row. For example, 42
                        // gives a result of 42, while a null or non-numeric value gives -1.
                        var returnedValue = cmd.ExecuteScalar();
                        if (returnedValue == null || !int.TryParse(returnedValue.ToString(), out result))
                        {
                            result = -1;
                        }
                    }
                    else
                    {
                        // For engines other than SQL Server this is the affected row count; below,
                        // the new id replaces it for PostgreSQL, Oracle, MySQL and SQLite.
                        result = cmd.ExecuteNonQuery();
                    }

                    // The row count is replaced with the output value, the id that RETURNING gave,
                    // for the provider strings "PostgresSQL" and "Oracle.ManagedDataAccess.Client",
                    // and only when the insert did not report a negative count.
                    if ((_storagePath == "PostgresSQL" || _storagePath == "Oracle.ManagedDataAccess.Client") && paramReturnId.Value != null && result >= 0)
                    {
                        // If parsing fails, TryParse sets result to 0. For example, a DBNull value
                        // has an empty string form and gives 0.
                        int.TryParse(paramReturnId.Value.ToString(), out result);
                    }

                    // LAST_INSERT_ROWID (SQLite) and LAST_INSERT_ID (MySQL) are tied to the
                    // connection, so they run on the same connection while the lock is still held.
                    if (IsOdbcSqlLite() || _storagePath == "MySQL" || IsOdbcMySql())
                    {
                        // The insert command is disposed before a fresh command is made for the id
                        // query.
                        cmd.Dispose();
                        cmd = _dbConnection.CreateCommand();
                        cmd.CommandText = IsOdbcSqlLite() ? "SELECT LAST_INSERT_ROWID()" : "SELECT LAST_INSERT_ID()";
                        var lastId = cmd.ExecuteScalar();
                        // The scalar may come back as a 64-bit value, and it is parsed through its
                        // string form. For example, 17 gives 17.
                        if (lastId == null || !int.TryParse(lastId.ToString(), out result))
                        {
                            result = -1;
                        }
                    }

                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, and result is returned as it stood,
                // which is -1 if the failure came before any execute.
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Database, ex);
            }

            return result;
        }

        /// <summary>
        /// Accepts letters, digits, underscore, dot, square brackets, double quotes and backticks,
        /// so a name like [dbo].[Goals] passes. Spaces, semicolons and null or empty names are
        /// rejected.
        /// </summary>
        private static bool IsValidTableName(string table)
        {
            return !string.IsNullOrEmpty(table) && Regex.IsMatch(table, "^[A-Za-z0-9_.\\[\\]\"`]+$");
        }
    }
}
