/*
 * Deletes and inserts rows for the database manager. RemoveItemByTimestamp deletes rows older than
 * a ts cutoff. InsertItem writes one row with a parameterised INSERT, and InsertItems writes many
 * rows in one multi-row INSERT; it splits large batches into chunks and hands single rows to
 * InsertItem. All three serialize access by locking on the connection's ConnectionString object,
 * and report failure by logging and returning -1 rather than throwing. The insert paths assign ids
 * themselves, starting at GetMaxId(table)+1, convert string values through ConvertParameterValue
 * and execute through ExecuteNonQueryWithRetry.
 */
using ConfigSuite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading;
using Kernel.Messages;

namespace Kernel.DataBaseHelper
{
    public partial class DatabaseManager
    {
        /// <summary>
        /// Deletes rows whose ts is below timestamp, limited to rows with a matching tagname when
        /// tag is non-empty. Returns the number of rows affected, or -1 when the connection is
        /// unavailable or the delete throws; the exception is passed to LogException rather than
        /// raised.
        /// </summary>
        public int RemoveItemByTimestamp(string tableName, long timestamp, string tag = null)
        {
            var result = -1;
            try
            {
                // Every method here locks the same ConnectionString instance, so deletes and
                // inserts through this manager never run on the connection at the same time.
                lock (_dbConnection.ConnectionString)
                {
                    // Unlike the insert methods, this makes one reconnect attempt and gives up
                    // with -1 only if that attempt also fails.
                    if (!IsConnected)
                    {
                        TryConnect(_connectionString,
                                   _storagePath);
                        if (!IsConnected)
                        {
                            return result;
                        }
                    }

                    using (var command = _dbConnection.CreateCommand())
                    {
                        if (string.IsNullOrEmpty(tag))
                        {
                            // The cutoff is a long, so it is interpolated as a plain numeric
                            // literal; only the tag value goes through a parameter.
                            command.CommandText = $"DELETE FROM {tableName} WHERE ts < {timestamp}";
                        }
                        else
                        {
                            // The same generated name serves both as the placeholder in the SQL
                            // text and as the parameter's name, so the two always match.
                            var tagParameterName = GetTableColumnPrefix("tagname");
                            command.CommandText =
                                $"DELETE FROM {tableName} WHERE ts < {timestamp} AND tagname = {tagParameterName}";
                            var tagParameter = command.CreateParameter();
                            tagParameter.ParameterName = tagParameterName;
                            tagParameter.DbType = DbType.String;
                            tagParameter.Value = tag;
                            command.Parameters.Add(tagParameter);
                        }

                        // The affected-row count replaces the -1 sentinel only when execution
                        // succeeds; if it throws, -1 is returned after logging.
                        result = command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(
                           ex
                          );
            }

            return result;
        }

        /// <summary>
        /// Only string values are converted, using the target DbType's TryParse; non-string values,
        /// unlisted DbTypes and unparsable text are all returned unchanged. For example, "42" with
        /// Int32 becomes the int 42, "abc" stays "abc", and "1" with Boolean stays "1" because
        /// bool.TryParse accepts only true/false text. Numeric parsing uses the current culture.
        /// </summary>
        private object ConvertParameterValue(System.Data.DbType dbType, object columnValue)
        {
            if (columnValue is string value)
            {
                if (dbType == DbType.Boolean)
                {
                    if (!bool.TryParse(value, out var result))
                    {
                        return columnValue;
                    }

                    return result;
                }

                if (dbType == DbType.Int32)
                {
                    if (!int.TryParse(value, out var result))
                    {
                        return columnValue;
                    }

                    return result;
                }

                if (dbType == DbType.UInt16)
                {
                    if (!ushort.TryParse(value, out var result))
                    {
                        return columnValue;
                    }

                    return result;
                }

                if (dbType == DbType.Int64)
                {
                    if (!long.TryParse(value, out var result))
                    {
                        return columnValue;
                    }

                    return result;
                }

                if (dbType == DbType.UInt32)
                {
                    if (!uint.TryParse(value, out var result))
                    {
                        return columnValue;
                    }

                    return result;
                }

                if (dbType == DbType.Byte)
                {
                    if (!byte.TryParse(value, out var result))
                    {
                        return columnValue;
                    }

                    return result;
                }

                if (dbType == DbType.Int16)
                {
                    if (!short.TryParse(value, out var result))
                    {
                        return columnValue;
                    }

                    return result;
                }

                if (dbType == DbType.UInt64)
                {
                    if (!ulong.TryParse(value, out var result))
                    {
                        return columnValue;
                    }

                    return result;
                }

                if (dbType == DbType.Double)
                {
                    if (!double.TryParse(value, out var result))
                    {
                        return columnValue;
                    }

                    return result;
                }

                if (dbType == DbType.Decimal)
                {
                    // For Odbc and MySQL storage, decimal values stay strings, in step with the
                    // insert methods' DbType handling.
                    if (_storagePath == "System.Data.Odbc")
                    {
                        return columnValue;
                    }

                    if (_storagePath == "MySQL")
                    {
                        return columnValue;
                    }

                    if (!decimal.TryParse(value, out var result))
                    {
                        return columnValue;
                    }

                    return result;
                }
            }

            return columnValue;
        }

        /// <summary>
        /// Makes up to three attempts, logging a warning for each failure with the attempt number
        /// filled into message's {0}, and sleeping 500 ms between attempts. The third failure is
        /// logged and then rethrown to the caller, so the worst case adds about one second of sleep
        /// before the exception surfaces.
        /// </summary>
        private static int ExecuteNonQueryWithRetry(IDbCommand command, string message)
        {
            var attempt = 1;
            var result = -1;
            while (attempt <= 3)
            {
                try
                {
                    result = command.ExecuteNonQuery();
                    // Leaves the loop at the first success, so later attempts never repeat a write
                    // that already succeeded.
                    break;
                }
                catch
                {
                    LogMessage(string.Format(message, attempt),
                               ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.warning,
                               RuntimeSource.System);
                    if (attempt == 3)
                    {
                        throw;
                    }

                    Thread.Sleep(500);
                }

                attempt++;
            }

            return result;
        }

        /// <summary>
        /// Builds "INSERT INTO table (id, cols) VALUES (idParam, params)" for one row, with the id
        /// set to the table's current maximum plus one. Returns the affected-row count, or -1 when
        /// disconnected or on any error, which is logged at error level.
        /// </summary>
        public int InsertItem(string tableName, List<DataBaseItems> item)
        {
            var result = -1;
            // No reconnect is tried here, so a dropped connection makes every insert return -1
            // until something else reconnects.
            if (!IsConnected)
            {
                return result;
            }

            try
            {
                lock (_dbConnection.ConnectionString)
                {
                    // Column naming depends on the provider: Access wraps each name in brackets,
                    // Oracle upper-cases names and maps COMMENT to COMMENTARY, and others use the
                    // names as given.
                    var columnNames = dataSource == "MicrosoftAccess"
                                     ? item.Select(
                                                   column => "[" + column.ColumnName + "]"
                                                  )
                                     : IsOracle
                                         ? item.Select(
                                                       column => column.ColumnName.ToUpper() == "COMMENT"
                                                                          ? "COMMENTARY"
                                                                          : column.ColumnName.ToUpper()
                                                      )
                                         : item.Select(
                                                       column => column.ColumnName
                                                      );
                    var columnList = string.Join(
                                             ", ", columnNames);
                    // Oracle placeholders come from GetTableColumnPrefix, while other providers
                    // use GetParamPrefix, both applied per item.
                    var parameterNames =
                        IsOracle
                            ? item.Select(GetTableColumnPrefix)
                            : item.Select(GetParamPrefix);
                    var idParameterName = GetTableColumnPrefix(
                                           "id");
                    var parameterList = string.Join(
                                             ", ", parameterNames);
                    var commandText =
                        $"INSERT INTO {tableName} (id, {columnList}) VALUES ({idParameterName}, {parameterList})";
                    using (var command = _dbConnection.CreateCommand())
                    {
                        command.CommandText = commandText;
                        // The id is read before the insert runs; the lock keeps this manager's own
                        // inserts from reading the same maximum at once.
                        var maxId =
                            GetMaxId(
                                     tableName);
                        var idParameter = command.CreateParameter();
                        idParameter.ParameterName = idParameterName;
                        idParameter.DbType = DbType.Int64;
                        idParameter.Value = ++maxId;
                        command.Parameters.Add(
                                              idParameter);
                        foreach (var dataBaseItem in item)
                        {
                            var columnName = dataBaseItem.ColumnName;
                            // Mirrors the COMMENT-to-COMMENTARY column renaming so the Oracle
                            // parameter name follows the renamed column.
                            if (IsOracle && columnName.ToUpper() == "COMMENT")
                            {
                                columnName =
                                    "commentary";
                            }

                            var parameter = command.CreateParameter();
                            // DbType is left unset only when storage is "System.Data.Odbc" and the
                            // item is Decimal; in every other case, including MySQL, the declared
                            // DbType is applied.
                            if (_storagePath !=
                                "System.Data.Odbc" || ((_storagePath ==
                                                                "System.Data.Odbc" || _storagePath == "MySQL") && dataBaseItem.DbType !=
                                                               DbType.Decimal))
                            {
                                parameter.DbType = dataBaseItem.DbType;
                            }

                            parameter.ParameterName = GetTableColumnPrefix(columnName);
                            // Converts string values to the declared type, so a value such as "3"
                            // sent as Int32 reaches the provider as a number.
                            parameter.Value = ConvertParameterValue(
                                                         dataBaseItem.DbType, dataBaseItem.ColumnValue);
                            command.Parameters.Add(parameter);
                        }

                        result = ExecuteNonQueryWithRetry(command,
                           "Couldn't write on " + tableName + " Attempt: {0}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures after all retries end here and are logged instead of propagated, so
                // callers see only -1.
                LogMessage(
                    "Error on InsertItem: " +
                    ex.Message, ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.err,
                    RuntimeSource.Database);
            }

            return result;
        }

        /// <summary>
        /// Inserts many rows with one statement per chunk of at most splitAmount rows. Every row
        /// must list the same columns in the same order as the first row, because the column list
        /// is taken from items[0] only.
        /// </summary>
        public int InsertItems(string tableName, List<List<DataBaseItems>> items, int splitAmount = 149)
        {
            var result = -1;
            // Returns -1 for an empty list as well as for a closed connection, so -1 does not by
            // itself mean an error occurred.
            if (!IsConnected || items.Count == 0)
            {
                return result;
            }

            // A single row goes through InsertItem, which also applies Oracle's upper-casing and
            // COMMENT renaming; the multi-row path below does neither.
            if (items.Count == 1)
            {
                return InsertItem(tableName,
                                  items[0]);
            }

            // Example with 400 rows and the default 149: chunks of 149, 149 and 102 start at
            // indexes 0, 149 and 298. With 150 rows the trailing chunk of 1 goes through
            // InsertItem.
            if (items.Count > splitAmount)
            {
                var remaining = items.Count;
                while (remaining > 0)
                {
                    var chunkSize = Math.Min(splitAmount, remaining);
                    var startIndex = items.Count - remaining;
                    result = InsertItems(
                                         tableName, items.GetRange(
                                                                   startIndex, chunkSize));
                    // Stops at the first failed chunk; chunks already written stay in the table.
                    if (result == -1)
                    {
                        return result;
                    }

                    remaining -= chunkSize;
                }

                // After chunking, only the last chunk's row count is returned, not the total.
                return result;
            }

            try
            {
                lock (_dbConnection.ConnectionString)
                {
                    using (var command = _dbConnection.CreateCommand())
                    {
                        var firstRow = items[0];
                        var columnNames =
                            dataSource == "MicrosoftAccess"
                                ? firstRow.Select(
                                                column => "[" + column.ColumnName + "]"
                                               )
                                : firstRow.Select(
                                                column => column.ColumnName);
                        var columnList = string.Join(
                                                 ",", columnNames);
                        var commandBuilder =
                            new StringBuilder($"INSERT INTO {tableName} (id, {columnList}) VALUES ");
                        // Ids are assigned consecutively from max+1, one per row in list order.
                        var nextId = GetMaxId(
                                              tableName) +
                                     1;
                        for (var rowIndex = 0; rowIndex < items.Count; rowIndex++)
                        {
                            var row = items[rowIndex];
                            // Each placeholder gets the row index as a suffix so names stay unique
                            // across rows; for example, column value in row 2 becomes
                            // GetTableColumnPrefix("value") + "2".
                            var parameterNames =
                                row.Select(
                                              column => GetTableColumnPrefix(column.ColumnName) +
                                                             rowIndex);
                            var parameterList =
                                string.Join(
                                            ", ", parameterNames);

                            var idParameterName = GetTableColumnPrefix($"id{rowIndex}");
                            // Every tuple is followed by ", " and a line break; the separator
                            // after the last tuple is cut off below.
                            commandBuilder.AppendLine($"({idParameterName}, {parameterList}), ");
                            var idParameter = command.CreateParameter();
                            idParameter.ParameterName = idParameterName;
                            idParameter.DbType = DbType.Int64;
                            idParameter.Value = nextId++;

                            command.Parameters.Add(idParameter);
                            foreach (var dataBaseItem in row)
                            {
                                var parameter = command.CreateParameter();
                                if (_storagePath !=
                                    "System.Data.Odbc" || ((_storagePath ==
                                                                    "System.Data.Odbc" || _storagePath == "MySQL") &&
                                                                   dataBaseItem.DbType !=
                                                                   DbType.Decimal))
                                    // No DbType.Decimal on Odbc. Dbtype may cause exception because wrong value conversion
                                {
                                    parameter.DbType = dataBaseItem.DbType;
                                }

                                parameter.ParameterName = GetTableColumnPrefix(dataBaseItem.ColumnName) + rowIndex;
                                parameter.Value = ConvertParameterValue(
                                                          dataBaseItem.DbType, dataBaseItem.ColumnValue);
                                command.Parameters.Add(parameter);
                            }
                        }

                        // Cuts the text at the last comma, which is the separator after the final
                        // tuple. For example, "...(p_id1, p_a1), \n" ends up as "...(p_id1,
                        // p_a1)". The lastComma > 0 check just guards the Substring call.
                        var commandText = commandBuilder.ToString();
                        var lastComma = commandText.LastIndexOf(
                                                        ',');
                        if (lastComma > 0)
                        {
                            commandText = commandText.Substring(
                                                      0, lastComma);
                        }

                        command.CommandText = commandText;
                        // All rows go in one statement, so a retry resends the whole batch and the
                        // result is the affected-row count for the whole chunk.
                        result = ExecuteNonQueryWithRetry(command,
                           "Couldn't write on " + tableName + " Attempt:{0}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged with the same "Error on InsertItem" prefix as the single-row path, so log
                // entries do not show which method failed.
                LogMessage(
                    "Error on InsertItem: " +
                    ex.Message, ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.err,
                    RuntimeSource.Database);
            }

            return result;
        }
    }
}
