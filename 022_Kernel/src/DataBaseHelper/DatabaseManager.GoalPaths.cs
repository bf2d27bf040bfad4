/*
 * Each method here runs one SQL statement on the shared connection held by DatabaseManager: it
 * inserts a goal path step, deletes goal history rows older than a tick value, or runs a given
 * query for a single value. All three use the same sequence: call TryConnect with the stored
 * connection string and database type, wait one second if not yet connected, then run the command
 * only if the connection exists and is connected, while holding a Monitor lock on the connection's
 * connection string. Exceptions are caught and logged at Debug severity, so callers see a failure
 * only through the return value.
 */
namespace Kernel.DataBaseHelper
{
    using ConfigSuite.ProjectSettings.LogLevel;

    using Kernel.Helpers;

    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Threading;



    /// <summary>
    /// In this file we manipulate those functions which we use to work with database.
    /// </summary>
    public partial class DatabaseManager
    {
        /// <summary>
        /// Save goal path to database
        /// </summary>
        public int InsertGoalPath(string table, int historyId, int stepOrder, string stepType, string stepDescription, string nextStep, string fact)
        {
            // -1 is returned when the connection is still unavailable after the wait or when any
            // step throws; otherwise this holds the count reported by ExecuteNonQuery.
            int rows = -1;
            try
            {
                TryConnect(_connectionString, _databaseType);

                // There is only one wait, and TryConnect is not called again; if the second
                // Connected check still fails, no insert is attempted.
                if (!Connected())
                {
                    Thread.Sleep(1000);
                }

                if (Connected() && !(_connection is null))
                {
                    string connectionString = _connection.ConnectionString;
                    bool lockWasTaken = false;
                    try
                    {
                        // The lock object is the connection string instance taken from the
                        // connection, so this section is serialized only against code that locks
                        // on that same string object; lockWasTaken lets the finally block release
                        // the lock only if Enter succeeded.
                        System.Threading.Monitor.Enter(connectionString, ref lockWasTaken);

                        IDbCommand sqlCmd = _connection.CreateCommand();

                        IDbDataParameter paramHistId = sqlCmd.CreateParameter();
                        paramHistId.DbType = DbType.Int32;
                        // Each parameter name gets the prefix from AtParameterSign, while the text
                        // placed in the SQL comes from ParameterPlaceholder below; the two must
                        // name the same parameter for the provider to bind the values.
                        paramHistId.ParameterName = AtParameterSign() + "historyId";
                        paramHistId.Value = historyId;
                        sqlCmd.Parameters.Add(paramHistId);

                        IDbDataParameter paramStepOrder = sqlCmd.CreateParameter();
                        paramStepOrder.DbType = DbType.Int32;
                        paramStepOrder.ParameterName = AtParameterSign() + "stepOrder";
                        paramStepOrder.Value = stepOrder;
                        sqlCmd.Parameters.Add(paramStepOrder);

                        IDbDataParameter paramStepType = sqlCmd.CreateParameter();
                        paramStepType.DbType = DbType.String;
                        paramStepType.ParameterName = AtParameterSign() + "stepType";
                        paramStepType.Value = stepType;
                        sqlCmd.Parameters.Add(paramStepType);

                        IDbDataParameter paramStepDescription = sqlCmd.CreateParameter();
                        paramStepDescription.DbType = DbType.String;
                        paramStepDescription.ParameterName = AtParameterSign() + "stepDescription";
                        paramStepDescription.Value = stepDescription;
                        sqlCmd.Parameters.Add(paramStepDescription);

                        IDbDataParameter paramNextStep = sqlCmd.CreateParameter();
                        paramNextStep.DbType = DbType.String;
                        paramNextStep.ParameterName = AtParameterSign() + "nextStep";
                        paramNextStep.Value = nextStep;
                        sqlCmd.Parameters.Add(paramNextStep);

                        IDbDataParameter paramFact = sqlCmd.CreateParameter();
                        paramFact.DbType = DbType.String;
                        paramFact.ParameterName = AtParameterSign() + "fact";
                        paramFact.Value = fact;
                        sqlCmd.Parameters.Add(paramFact);

                        // {0} is filled with the table name as raw text, while {1} to {6} become
                        // parameter placeholders, so the table name is the only value spliced
                        // directly into the SQL.
                        string query = "INSERT INTO {0} (historyId, stepOrder, stepType, stepDescription, nextStep, fact) VALUES ({1}, {2}, {3}, {4}, {5}, {6})";

                        string param1 = ParameterPlaceholder("historyId");
                        string param2 = ParameterPlaceholder("stepOrder");
                        string param3 = ParameterPlaceholder("stepType");
                        string param4 = ParameterPlaceholder("stepDescription");
                        string param5 = ParameterPlaceholder("nextStep");
                        string param6 = ParameterPlaceholder("fact");

                        // For example, table GoalPaths yields INSERT INTO GoalPaths (historyId,
                        // ...) VALUES followed by the six placeholders in column order.
                        string xqry = string.Format(query, table, param1, param2, param3, param4, param5, param6);
                        sqlCmd.CommandText = xqry;

                        rows = sqlCmd.ExecuteNonQuery();

                        sqlCmd.Dispose();
                    }
                    finally
                    {
                        if (lockWasTaken)
                        {
                            System.Threading.Monitor.Exit(connectionString);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures, including a failed connect, are logged under the Database runtime
                // source, and the method then returns -1.
                RuntimeLogger.Log(MessageSeverity.Debug, Messages.RuntimeSource.Database, e);
            }
            return rows;
        }

        /// <summary>
        /// Deletes each row of tableName whose ticks column is below timestamp and returns the
        /// affected row count, or -1 if no connection was available or the statement threw.
        /// </summary>
        public int RemoveGoalHistoryByTimestamp(string tableName, long timestamp)
        {
            int rows = -1;

            try
            {
                TryConnect(_connectionString, _databaseType);

                if (!Connected())
                {
                    Thread.Sleep(1000);
                }

                if (Connected() && !(_connection is null))
                {
                    string connectionString = _connection.ConnectionString;
                    bool lockWasTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(connectionString, ref lockWasTaken);

                        IDbCommand sqlCmd = _connection.CreateCommand();

                        string query = "DELETE FROM {0} WHERE ticks < {1} ";

                        // The timestamp is written into the SQL as literal text, so a value of 500
                        // produces DELETE FROM T WHERE ticks < 500; rows whose ticks equal the
                        // timestamp are kept.
                        string xqry = string.Format(query, tableName, timestamp);

                        sqlCmd.CommandText = xqry;

                        rows = sqlCmd.ExecuteNonQuery();
                        sqlCmd.Dispose();
                    }
                    finally
                    {
                        if (lockWasTaken)
                        {
                            System.Threading.Monitor.Exit(connectionString);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike the other two methods, this one logs the error through Logger without a
                // runtime source.
                Logger.Log(MessageSeverity.Debug, e);
            }

            return rows;
        }


        /// <summary>
        /// Runs query exactly as given and returns the first column of the first row as text, using
        /// the caller's runtimeSource when logging errors.
        /// </summary>
        public String ExecuteQuery(String query, Messages.RuntimeSource runtimeSource)
        {
            Object result = null;

            try
            {
                TryConnect(_connectionString, _databaseType);

                if (!Connected())
                {
                    Thread.Sleep(1000);
                }

                if (Connected() && !(_connection is null))
                {
                    string connectionString = _connection.ConnectionString;
                    bool lockWasTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(connectionString, ref lockWasTaken);

                        IDbCommand sqlCmd = _connection.CreateCommand();

                        sqlCmd.CommandText = query;

                        // ExecuteScalar yields null when the query returns no rows; a database
                        // NULL comes back as DBNull, whose ToString is an empty string.
                        result = sqlCmd.ExecuteScalar();

                        sqlCmd.Dispose();
                    }
                    finally
                    {
                        if (lockWasTaken)
                        {
                            System.Threading.Monitor.Exit(connectionString);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.Debug, runtimeSource, e);
            }

            // Callers therefore get an empty string for no connection, an exception, no rows or a
            // NULL value, and cannot tell these cases apart from a stored empty value.
            if (result is not null)
            {
                return result.ToString();
            }

            return "";
        }

    }
}
