/*
 * Reads time-stamped history and event rows from the database, where each row's time is stored as
 * a tick count in a decimal "ts" column. ReadFirstHistoricDate and ReadHistory check the table
 * name with IsSafeTableName and build SQL for the active provider. Both lock on the connection
 * string and turn stored ticks back into DateTime values. GetFirstHistoricDate and the two event
 * methods open the connection first, wait one second and check it once more if it is not yet
 * valid, then hand off to a reader. The readers log failures and return a default date or the rows
 * collected so far.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Linq;
using System.Threading;
using Npgsql;
using MySqlConnector;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings.LogLevel;
using Kernel.Alarm;
using Kernel.Messages;

namespace Kernel.DataBaseHelper
{
    public partial class DatabaseManager
    {
        /// <summary>
        /// Returns the earliest ts as a DateTime, or default(DateTime) (tick 0) if the name is
        /// rejected, there is no connection, the table is empty or the query fails.
        /// </summary>
        public DateTime ReadFirstHistoricDate(string tableName)
        {
            DateTime date = new DateTime();

            if (!IsSafeTableName(tableName))
                return date;

            IDbCommand command = null;
            // The connection string is the lock object, the same one ReadHistory locks on, so the
            // two readers never run on this connection at once; when there is no connection the
            // lock is never entered.
            string sync = _dbConnection?.ConnectionString;
            try
            {
                if (_dbConnection != null)
                    lock (sync)
                    {
                        IDataReader reader = null;
                        try
                        {
                            command = _dbConnection.CreateCommand();
                            // This fallback form is kept only for the Oracle provider, whose case
                            // leaves it unchanged; rownum is taken after the ordering.
                            string sql = string.Format("SELECT ts FROM (SELECT ts FROM {0} ORDER BY ts) WHERE rownum = 1", tableName);
                            // Picks the row-limiting syntax for the provider: LIMIT for MySQL,
                            // ODBC and PostgreSQL, the rownum form kept for Oracle, and TOP 1 for
                            // every other path.
                            switch (_storagePath)
                            {
                                case "MySQL":
                                case "System.Data.Odbc":
                                    sql = string.Format("SELECT ts FROM {0} ORDER BY ts limit 1;", tableName);
                                    break;
                                case "PostgresSQL":
                                    sql = string.Format("SELECT ts FROM {0} ORDER BY ts limit 1;", tableName);
                                    break;
                                case "Oracle.ManagedDataAccess.Client":
                                    break;
                                default:
                                    sql = string.Format("SELECT TOP 1 ts FROM {0} ORDER BY ts", tableName);
                                    break;
                            }

                            command.CommandText = sql;
                            reader = command.ExecuteReader();
                            while (reader.Read())
                            {
                                // The decimal goes through its string form into a long, so a value
                                // that prints with a fractional part, such as
                                // "638000000000000000.0", fails to parse and the default date is
                                // returned.
                                var val = reader.GetDecimal(0);
                                long ticks;
                                if (long.TryParse(val.ToString(), out ticks))
                                    date = new DateTime(ticks);

                                // Only the first row is needed, because the query already orders
                                // by ts.
                                break;
                            }
                            // The finally block closes the reader again, which covers the
                            // exception path where this line is skipped.
                            reader.Close();
                        }
                        catch (Exception ex)
                        {
                            LogError(ex);
                        }
                        finally
                        {
                            if (reader != null)
                            {
                                reader.Close();
                                reader.Dispose();
                                reader = null;
                            }
                        }
                    }
            }
            catch (Exception ex)
            {
                // The outer catch only writes the stack trace to the debug output; the caller
                // still gets the default date.
                Debug.WriteLine(ex.StackTrace);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                    command = null;
                }

            }

            return date;
        }

        /// <summary>
        /// Opens the connection with the stored settings and tries verification twice, one second
        /// apart. If both checks fail it returns default(DateTime), and the connection is left open
        /// afterwards.
        /// </summary>
        public DateTime GetFirstHistoricDate(string tableName)
        {
            DateTime dt = new DateTime();
            OpenConnection(_connectionString, _storagePath);
            if (!verifyConn())
                System.Threading.Thread.Sleep(1000);
            if (verifyConn())
                dt = ReadFirstHistoricDate(tableName);

            return dt;
        }

        /// <summary>
        /// Returns rows whose ts lies between the optional inclusive bounds start and end; either
        /// bound may be null, and with both null every row is read. isSingleTable chooses between
        /// the two row layouts, and tsAsDate chooses DateTime or tick output.
        /// </summary>
        public List<object[]> ReadHistory(string tableName, DateTime? start,
            DateTime? end, bool tsAsDate, bool isSingleTable)
        {
            var ret = new List<object[]>();

            if (!IsSafeTableName(tableName))
                return ret;

            if (_dbConnection != null)
                lock (_dbConnection.ConnectionString)
                {
                    IDbCommand cmd = null;
                    IDataReader reader = null;
                    try
                    {
                        cmd = _dbConnection.CreateCommand();
                        cmd.CommandText = string.Format("SELECT * FROM {0}", tableName);

                        // A copy of the SQL with tick values written in place of parameter names,
                        // used only for the debug log, e.g. "SELECT * FROM t WHERE ts >=
                        // 638000000000000000".
                        var readDebugSql = cmd.CommandText;

                        var isMaxAccess = dataSource == "MicrosoftAccess";

                        if (start != null || end != null)
                        {
                            cmd.CommandText += " WHERE ";
                            readDebugSql += " WHERE ";


                            if (start != null)
                            {
                                var startDateStr = GetParameterName("startDate");
                                // Bounds are changed to UTC before taking ticks, so they match ts
                                // values stored as UTC ticks; a Local or Unspecified value is
                                // shifted by the local offset.
                                start = start.Value.ToUniversalTime();
                                cmd.CommandText += "ts >= " + startDateStr;
                                readDebugSql += "ts >= " + start.Value.Ticks;


                                var par = cmd.CreateParameter();
                                // Access and ODBC-to-MySQL connections get the tick count as a
                                // Decimal parameter, while all other providers get Int64; the
                                // number itself is the same.
                                par.DbType = isMaxAccess || IsOdbcMySql() ? DbType.Decimal : DbType.Int64;
                                par.ParameterName = startDateStr;
                                par.Value = start.Value.Ticks;
                                cmd.Parameters.Add(par);

                            }

                            if (end != null)
                            {
                                end = end.Value.ToUniversalTime();
                                // " and " is added only when both bounds exist, so the WHERE
                                // clause holds one or two conditions.
                                if (start != null)
                                {
                                    cmd.CommandText += " and ";
                                    readDebugSql += " and ";
                                }

                                var endDateStr = GetParameterName("endDate");
                                cmd.CommandText += "ts <= " + endDateStr;
                                readDebugSql += "ts <= " + end.Value.Ticks;

                                var par = cmd.CreateParameter();
                                par.DbType = isMaxAccess || IsOdbcMySql() ? DbType.Decimal : DbType.Int64;
                                par.ParameterName = endDateStr;
                                par.Value = end.Value.Ticks;
                                cmd.Parameters.Add(par);
                            }
                        }


                        reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            // Single-table layout: column 0 is an int id, column 1 is ts, and
                            // every further column is copied unchanged.
                            if (isSingleTable)
                            {
                                var line = new object[reader.FieldCount];

                                for (var i = 0; i < line.Length; i++)
                                {
                                    if (i == 0)
                                    {
                                        line[0] = reader.GetInt32(0);
                                        continue;
                                    }

                                    if (i == 1)
                                    {
                                        var val = reader.GetDecimal(1);
                                        long ticks;
                                        // If ts does not parse, line[1] stays null but the row is
                                        // still added, unlike the other layout.
                                        if (!long.TryParse(val.ToString(), out ticks))
                                            continue;
                                        // new DateTime(ticks) has Unspecified kind, which
                                        // ToLocalTime treats as UTC; at UTC+2 a stored 10:00 comes
                                        // back as 12:00, either as a DateTime or as those local
                                        // ticks.
                                        if (tsAsDate)
                                            line[1] = new DateTime(ticks).ToLocalTime();
                                        else
                                            line[1] = new DateTime(ticks).ToLocalTime().Ticks;
                                        continue;
                                    }

                                    line[i] = reader.GetValue(i);
                                }
                                ret.Add(line);
                            }
                            else
                            {
                                // Id
                                var id = reader.GetInt32(0);
                                // Fixed four-column layout: id, tag name, int value and ts; rows
                                // whose ts fails to parse are dropped.
                                var tagName = reader.GetString(1);
                                var value = reader.GetInt32(2);
                                // ts
                                var val = reader.GetDecimal(3);

                                long ticks;

                                object[] line;
                                if (long.TryParse(val.ToString(), out ticks))
                                {
                                    // The tag name is trimmed, and a null name becomes an empty
                                    // string.
                                    if (tsAsDate)
                                        line = new object[]
                                            { id, tagName?.Trim() ?? string.Empty, value, new DateTime(ticks).ToLocalTime() };
                                    else
                                        line = new object[]
                                        {
                                            id, tagName?.Trim() ?? string.Empty, value,
                                            new DateTime(ticks).ToLocalTime().Ticks
                                        };
                                    ret.Add(line);
                                }
                            }
                        }

                        // Logs the inlined SQL and the number of rows returned at debug level for
                        // the history source.
                        AddToRuntimeLog(
                            string.Format(StringTable.History_Debug_Query, readDebugSql, ret.Count),
                            MessageSeverity.Debug,
                            RuntimeSource.History
                        );

                        // Disposing and setting both to null here lets the finally block skip them
                        // on success.
                        reader.Close();
                        reader.Dispose();
                        reader = null;
                        cmd.Dispose();
                        cmd = null;
                    }
                    catch (Exception ex)
                    {
                        // On failure the rows read before the error are still returned.
                        LogError(ex);
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Close();
                            reader.Dispose();
                            reader = null;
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
        /// Opens and checks the connection like GetFirstHistoricDate, then maps the ReadEvent rows
        /// (true flag, with the filter) to EventItems from columns 1 to 4. The casts expect column
        /// 2 to be an int and column 4 to be a DateTime.
        /// </summary>
        public List<EventItem> GetEventItems(string tableName, DateTime start,
        DateTime end, AlarmHistFilter eventHistFilter)
        {
            var retVal = new List<EventItem>();

            OpenConnection(_connectionString, _storagePath);
            if (!verifyConn())
                System.Threading.Thread.Sleep(1000);

            if (verifyConn())
            {
                var dbLines = ReadEvent(tableName, start, end, true, eventHistFilter);

                foreach (var line in dbLines)
                {
                    var value = new EventItem();
                    value.MessageString = line[1].ToString();
                    value.PriorityInt = (int)line[2];
                    value.GroupString = line[3].ToString();
                    value.EventTime = (DateTime)line[4];
                    retVal.Add(value);
                }
                // The connection is closed and disposed only when verification succeeded, so the
                // next call has to reopen it through OpenConnection.
                _dbConnection.Close();
                _dbConnection.Dispose();
            }

            return retVal;
        }

        /// <summary>
        /// Works like GetEventItems but passes false and no filter, returns event times in UTC, and
        /// leaves the connection open.
        /// </summary>
        public List<EventItem> GetEventEngItem(string tableName, DateTime start, DateTime end)
        {
            var list = new List<EventItem>();

            OpenConnection(_connectionString, _storagePath);
            if (!verifyConn())
                System.Threading.Thread.Sleep(1000);

            if (verifyConn())
            {
                var dbLines = ReadEvent(tableName, start, end, false, null);

                foreach (var line in dbLines)
                {
                    var value = new EventItem();
                    value.MessageString = line[1].ToString();
                    value.PriorityInt = (int)line[2];
                    value.GroupString = line[3].ToString();
                    // ToUniversalTime changes the DateTime from ReadEvent to UTC; an Unspecified
                    // value is treated as local.
                    value.EventTime = ((DateTime)line[4]).ToUniversalTime();
                    list.Add(value);
                }
            }

            return list;
        }

        /// <summary>
        /// The table name is formatted straight into SQL, so only letters, digits and _ . $ # [ ] "
        /// ` are accepted. Null, blank, spaces, semicolons and single quotes are rejected:
        /// "dbo.[History]" passes, while "t; x" fails at the space.
        /// </summary>
        private static bool IsSafeTableName(string tableName)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                return false;

            foreach (var c in tableName)
            {
                if (char.IsLetterOrDigit(c))
                    continue;

                switch (c)
                {
                    case '_':
                    case '.':
                    case '$':
                    case '#':
                    case '[':
                    case ']':
                    case '"':
                    case '`':
                        continue;
                    default:
                        return false;
                }
            }

            return true;
        }
    }
}
