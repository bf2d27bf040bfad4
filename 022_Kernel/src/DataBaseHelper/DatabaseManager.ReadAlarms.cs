/*
 * Reads alarm history from the database behind the shared connection and adapts the SQL text to
 * the engine in use. ReadFirstAlarmDate fetches the smallest ts value and turns it into a
 * DateTime, and GetFirstAlarmDate waits for a connection before calling it. The two ReadAlarm
 * overloads build a SELECT on the given table, limited by optional start and end bounds passed as
 * UTC tick parameters. Each row's positional columns are mapped to an object array with trimmed
 * strings and with times turned from UTC ticks into local ticks. The longer overload also narrows
 * rows by tag/type pairs and by Priority and Status filters, and pages with TOP, LIMIT/OFFSET or
 * OFFSET/FETCH depending on the engine. Each read takes a lock on the connection string object and
 * releases the command and reader in a finally block, so failures give an empty or partial result
 * instead of an exception.
 */
using Kernel.Alarm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;
using MySqlConnector;
using Npgsql;

namespace Kernel.DataBaseHelper
{
    public partial class DatabaseManager
    {
        #region Alarms

        /// <summary>
        /// Returns default(DateTime) when there is no connection, the table is empty or the read
        /// fails; the error goes to LogException.
        /// </summary>
        public DateTime ReadFirstAlarmDate(string tableName)
        {
            // Stays default(DateTime), with Ticks 0, unless a row is parsed, so callers can
            // compare against default to tell that no date was found.
            var firstDate = default(DateTime);

            if (_dbConnection != null)
            {
                // Locks on the ConnectionString object, so callers that take the same lock do not
                // run commands on the shared connection at the same time.
                lock (_dbConnection.ConnectionString)
                {
                    IDbCommand command = null;
                    IDataReader dataReader = null;

                    try
                    {
                        command = _dbConnection.CreateCommand();
                        var query = "";
                        long tsValue;
                        var decimalValue = 0.00m;


                        // The default form uses TOP 1. Any _storagePath that none of the checks
                        // below match keeps it, and the ascending sort on ts puts the earliest
                        // tick value first.
                        query = string.Format("SELECT TOP 1 ts FROM {0} ORDER BY ts", tableName);

                        // MySQL and the Odbc path use a trailing LIMIT 1 instead of TOP. These are
                        // exact string comparisons against _storagePath, so any other spelling
                        // falls back to TOP.
                        if ((_storagePath == "MySQL") || (_storagePath == "System.Data.Odbc"))
                            query = string.Format("SELECT ts FROM {0} ORDER BY ts limit 1;", tableName);

                        if (_storagePath == "PostgresSQL")
                            query = string.Format("SELECT ts FROM {0} ORDER BY ts limit 1;", tableName);

                        // For Oracle the sorted rows are wrapped in a subquery, so rownum = 1
                        // picks the first row after ordering rather than before it.
                        if (_storagePath == "Oracle.ManagedDataAccess.Client")
                            query = string.Format("SELECT ts FROM (SELECT ts FROM {0} ORDER BY ts) WHERE rownum = 1", tableName);

                        command.CommandText = query;
                        dataReader = command.ExecuteReader();

                        // At most one row is expected. If more come back, the last one that parses
                        // wins.
                        while (dataReader.Read())
                        {
                            // ts is read as a numeric tick count and parsed to long through its
                            // decimal text. A value like 638000000000000000 becomes that many
                            // ticks, while text with a fractional part, such as 5.00, fails the
                            // parse and the row is skipped.
                            decimalValue = dataReader.GetDecimal(0);
                            if (!long.TryParse(decimalValue.ToString(), out tsValue))
                                continue;
                            
                            // The ticks are used unchanged, with Kind Unspecified. Unlike
                            // ReadAlarm, no UTC-to-local conversion is applied.
                            firstDate = new DateTime(tsValue);
                        }

                        dataReader.Close();
                        dataReader.Dispose();
                        command.Dispose();
                    }
                    catch (Exception e)
                    {
                        // The error is logged and swallowed, so a failed query returns the same
                        // default date as an empty table.
                        LogException(e);
                    }
                    finally
                    {
                        // The finally block also runs after the explicit Close/Dispose calls
                        // above. It covers the path where ExecuteReader or a Get call throws, so
                        // the reader and command are released either way.
                        if (dataReader != null)
                        {
                            dataReader.Close();
                            dataReader.Dispose();
                            dataReader = null;
                        }

                        if (command != null)
                        {
                            command.Dispose();
                            command = null;
                        }
                    }
                }
            }

            return firstDate;
        }

        /// <summary>
        /// Makes sure the database is connected before reading the first alarm from it
        /// </summary>
        /// <returns>First alarm date</returns>
        public DateTime GetFirstAlarmDate(string tableName)
        {
            // Keeps retrying the connection every second until IsConnected reports success, and it
            // never returns while the database stays unreachable.
            while (IsConnected == false)
            {
                TryConnect(_connectionString, _storagePath);
                // The one-second pause spaces out the attempts, so the loop does not spin while
                // the connection is down.
                Thread.Sleep(1000);
            }

            return ReadFirstAlarmDate(tableName);
        }

        /// <summary>
        /// Returns the rows of tableName as object arrays, optionally limited by start and end.
        /// Both bounds are inclusive and are compared as UTC tick counts, because ToUniversalTime
        /// normalises whatever Kind the caller passes.
        /// </summary>
        public List<object[]> ReadAlarm(string tableName, DateTime? start, DateTime? end, bool tsAsDate)
        {
            var list = new List<object[]>();

            if (_dbConnection != null)
            {
                lock (_dbConnection.ConnectionString)
                {
                    IDbCommand command = null;
                    IDataReader dataReader = null;
                    try
                    {
                        command = _dbConnection.CreateCommand();
                        // With no bounds the text stays SELECT * FROM tableName, and every row is
                        // returned.
                        var commandText = string.Format("SELECT * FROM {0}", tableName);
                        

                        // FILTERS
                        if (start.HasValue || end.HasValue)
                        {                            
                            // With both bounds the text becomes SELECT * FROM T WHERE ts >= s and
                            // ts <= e, where s and e are the names from GetTableColumnPrefix. With
                            // one bound, only that comparison follows WHERE.
                            commandText += " WHERE ";

                            if (start.HasValue)
                            {
                                // The same name is written into the SQL and set as ParameterName,
                                // which is what binds the placeholder to its value.
                                var startVar = GetTableColumnPrefix("startDate");
                                commandText += "ts >= " + startVar;
                                var startParam = command.CreateParameter();
                                startParam.DbType = DbType.Decimal;
                                startParam.ParameterName = startVar;
                                // Sends the UTC tick count, matching the UTC tick values that the
                                // read loop below converts to local time.
                                startParam.Value = start.Value.ToUniversalTime().Ticks;
                                command.Parameters.Add(startParam);
                            }

                            if (end.HasValue)
                            {
                                // The and is needed only when the start condition was written
                                // first.
                                if (start.HasValue)
                                    commandText += " and ";

                                var endVar = GetTableColumnPrefix("endDate");
                                commandText += "ts <= " + endVar;
                                var endParam = command.CreateParameter();
                                endParam.DbType = DbType.Decimal;
                                endParam.ParameterName = endVar;
                                endParam.Value = end.Value.ToUniversalTime().Ticks;
                                command.Parameters.Add(endParam);
                            }
                        }

                        command.CommandText = commandText;
                        dataReader = command.ExecuteReader();

                        // Columns are read by position, so the table must keep the order given in
                        // the trailing comments. A typed Get on a null or mismatched column throws
                        // and ends the read.
                        while (dataReader.Read())
                        {
                            var id = dataReader.GetInt32(0);//id
                            var ts = dataReader.GetString(1);//ts
                            var priorityInt = dataReader.GetInt32(2);//priorityInt
                            var typeInt = dataReader.GetInt32(3);//typeInt
                            var tagName = dataReader.GetString(4);//tagName
                            var opInt = dataReader.GetInt32(5);//opInt
                            var guiName = dataReader.GetString(6);//guiName
                            var area = dataReader.GetString(7);//area
                            var onTimeDate = dataReader.GetDecimal(8);//onTimeDate
                            var ackTimeDate = dataReader.GetDecimal(9);//ackTimeDate
                            var returnTimeDate = dataReader.GetDecimal(10);//returnTimeDate
                            // The last three columns are read with GetValue, so a null cell does
                            // not throw. A DBNull becomes an empty string through ToString, and a
                            // null reference is mapped to an empty string below.
                            var operatorLanName = dataReader.GetValue(11);//userName
                            var operatorFullName = dataReader.GetValue(12);//fullUserName
                            var details = dataReader.GetValue(13);//details
                            // Each array keeps this fixed index order, and its strings are trimmed
                            // of surrounding spaces. ToLocalTime treats the Unspecified tick
                            // values as UTC, so in a UTC+2 zone a stored value X comes back as X +
                            // 72000000000.
                            var alarm = new object[]
                            {
                                id,
                                ts.Trim(),
                                priorityInt,
                                typeInt,
                                tagName.Trim(),
                                opInt,
                                guiName.Trim(),
                                area.Trim(),
                                new DateTime((long) onTimeDate).ToLocalTime().Ticks,
                                new DateTime((long) ackTimeDate).ToLocalTime().Ticks,
                                new DateTime((long) returnTimeDate).ToLocalTime().Ticks,
                                operatorLanName != null
                                    ? operatorLanName.ToString().Trim()
                                    : "",
                                operatorFullName != null ? operatorFullName.ToString().Trim() : "",
                                details != null ? details.ToString().Trim() : "",
                            };

                            list.Add(alarm);
                        }

                        dataReader.Close();
                        dataReader.Dispose();
                        command.Dispose();
                    }
                    catch (Exception e)
                    {
                        // The error is logged, and any rows added before the failure stay in the
                        // returned list.
                        LogException(e);
                    }
                    finally
                    {
                        if (dataReader != null)
                        {
                            dataReader.Close();
                            dataReader.Dispose();
                            dataReader = null;
                        }

                        if (command != null)
                        {
                            command.Dispose();
                            command = null;
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Works like the simpler overload but also restricts rows to the tag/type pairs in
        /// itemsName and applies alarmHistFilter's Priority and Status filters. It sorts and pages
        /// only when Limit is positive. Errors are swallowed without logging.
        /// </summary>
        public List<object[]> ReadAlarm(
            string tableName,
            List<Tuple<string, AlarmFields>> itemsName,
            DateTime? start,
            DateTime? end,
            bool tsAsDate,
            AlarmHistFilter alarmHistFilter)
        {
            var val = new List<object[]>();

            if (_dbConnection != null)
            {
                lock (_dbConnection.ConnectionString)
                {
                    IDbCommand command = null;
                    IDataReader dataReader = null;

                    try
                    {
                        command = _dbConnection.CreateCommand();
                        var query = "";

                        // LIMIT FIELD ON TSAlarms.DataLogs
                        // for postgres/mysql/mariadb postgres limit is in other parts of query
                        if (alarmHistFilter != null && alarmHistFilter.Limit > 0 && IsMicrosoftAccess)
                            query = $"TOP {alarmHistFilter.Limit}";

                        // For Access the TOP n prefix goes straight after SELECT. Otherwise the
                        // placeholder is empty and the text reads SELECT  * FROM T. The Access
                        // offset logic below relies on this exact SELECT TOP n * spelling.
                        query = string.Format("SELECT {0} * FROM {1}", query, tableName);

                        // Access spells the upper-case function UCase, while other engines use
                        // UPPER. This test reads dataSource, whereas TOP and paging use the
                        // IsMicrosoftAccess property.
                        bool isMicrosoftAccess = dataSource == "MicrosoftAccess";
                        var upperFunction = isMicrosoftAccess ? "UCase" : "UPPER";

                        // FILTERS
                        if (start.HasValue || end.HasValue)
                        {

                            // The tag/type block sits inside this branch, so without a start or
                            // end bound itemsName is ignored and no tag condition is written.
                            query += " WHERE ";

                            if (start.HasValue)
                            {
                                var startVar = GetTableColumnPrefix("startDate");
                                query += "ts >= " + startVar;
                                var param = command.CreateParameter();
                                // Access gets a Decimal parameter and the other engines an Int64,
                                // both carrying the same UTC tick count.
                                param.DbType = isMicrosoftAccess ? DbType.Decimal : DbType.Int64;
                                param.ParameterName = startVar;
                                param.Value = start.Value.ToUniversalTime().Ticks;
                                command.Parameters.Add(param);

                                // When only start is given, the tag group is opened here. When end
                                // is given, it is opened after the end condition instead, so it is
                                // opened just once.
                                if (!end.HasValue)
                                    query += " AND (";
                            }

                            if (end.HasValue)
                            {
                                if (start.HasValue)
                                    query += " AND ";

                                var endVar = GetTableColumnPrefix("endDate");
                                query += "ts <= " + endVar;
                                var param = command.CreateParameter();
                                param.DbType = isMicrosoftAccess ? DbType.Decimal : DbType.Int64;
                                param.ParameterName = endVar;
                                param.Value = end.Value.ToUniversalTime().Ticks;
                                command.Parameters.Add(param);

                                query += " AND (";
                            }

                            // count numbers the pairs that are written, so each pair gets its own
                            // parameter names, built from tagname0, type0, tagname1 and so on. It
                            // also decides when OR is inserted.
                            var count = 0;
                            foreach (var item in itemsName)
                            {
                                var tagName = item.Item1;
                                // A leading @ or # is removed, so #Pump1 is both matched and bound
                                // as Pump1.
                                if (tagName.StartsWith('@'.ToString()) ||
                                    tagName.StartsWith('#'.ToString()))
                                    tagName = tagName.Substring(1);

                                if (alarmHistFilter != null && alarmHistFilter.Filters != null &&
                                    alarmHistFilter.Filters.Count > 0)
                                {
                                    // An item is dropped when a Tag filter exists and none of its
                                    // values equals the tag ignoring case. It is also dropped when
                                    // a Type filter exists and no lower-cased value equals Item2's
                                    // text. A filter without these keys lets every item through
                                    // this check.
                                    if ((alarmHistFilter.Filters.TryGetValue("Tag",
                                            out var tagsNameValues) &&
                                         !tagsNameValues.Any(a =>
                                             a.ToString().ToLower() == tagName.ToLower())) ||
                                        (alarmHistFilter.Filters.TryGetValue("Type",
                                            out var itemsNameType) &&
                                         !itemsNameType.Any(a =>
                                             a.ToString().ToLower() == item.Item2.ToString())))
                                        continue;

                                    // Filter by group
                                    if (alarmHistFilter.Filters.ContainsKey("Group") &&
                                        alarmHistFilter.TagsGroup != null)
                                    {
                                        // When a Group key is present, the tag must appear,
                                        // ignoring case, in the member list of any group in
                                        // TagsGroup. The Group key's own values are not read, and
                                        // null member lists are skipped.
                                        bool isInGroup = false;
                                        foreach (var groupTags in alarmHistFilter.TagsGroup.Values)
                                        {
                                            if (groupTags != null)
                                            {
                                                if (groupTags.Any(t =>
                                                        t.ToLower() == tagName.ToLower()))
                                                {
                                                    isInGroup = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if (!isInGroup)
                                            continue;
                                    }
                                }

                                // OR is written without spaces, and the parentheses around each
                                // pair keep the tokens apart, as in (...)OR(...).
                                if (count > 0)
                                    query += "OR";

                                var tagNameVar = GetTableColumnPrefix("tagname" + count);
                                var typeVar = GetTableColumnPrefix("type" + count);

                                // With both bounds and two kept items the text reads WHERE ts >= s
                                // AND ts <= e AND ((UPPER(tagname) = t0 AND type =
                                // y0)OR(UPPER(tagname) = t1 AND type = y1)). Matching ignores case
                                // because both the column and the bound value are upper-cased.
                                query += $"({upperFunction}(tagname) = {tagNameVar} AND type = {typeVar})";


                                var param = command.CreateParameter();
                                param.DbType = DbType.String;
                                param.ParameterName = tagNameVar;
                                param.Value = tagName.ToUpper();
                                command.Parameters.Add(param);

                                var param1 = command.CreateParameter();
                                param1.DbType = DbType.String;
                                param1.ParameterName = typeVar;
                                // The type is bound as the text of Item2 and compared with the
                                // type column as a string.
                                param1.Value = item.Item2.ToString();
                                command.Parameters.Add(param1);

                                count++;
                            }

                            // Closes the group opened after the time conditions, once at least one
                            // pair has been written.
                            if (count > 0)
                                query += ")";
                        }

                        // FILTERING 
                        if (alarmHistFilter != null)
                        {
                            if (alarmHistFilter.Filters?.Count > 0)
                            {
                                // SPECIAL FILTERS
                                string filters = "";
                                foreach (var filter in alarmHistFilter.Filters)
                                {
                                    // Tag, Type and Group were already used to pick the items
                                    // above. Every other key with values adds a group here, opened
                                    // with WHERE when the query has none yet and with AND otherwise,
                                    // but only Priority and Status write conditions. Any other key
                                    // produces an empty group.
                                    if (filter.Value.Count > 0 && !string.IsNullOrEmpty(filter.Key) &&
                                        filter.Key.ToLower() != "tag" && filter.Key.ToLower() != "type" &&
                                        filter.Key.ToLower() != "group")
                                    {
                                        // The first group opens with WHERE only when the query has
                                        // none yet. Later groups, and any query that already has
                                        // WHERE, get AND.
                                        filters += filters.Length == 0 && !query.Contains("WHERE") ? " WHERE (" : " AND (";
                                        for (int i = 0; i < filter.Value.Count; i++)
                                        {
                                            // Null values add nothing to the group.
                                            if (filter.Value[i] != null)
                                            {
                                                if (i != 0)
                                                    filters += " OR ";

                                                // FILTERS AVAIL
                                                switch (filter.Key)
                                                {
                                                    case "Priority":
                                                        // A value that does not parse as an integer becomes
                                                        // priorityInt = NULL, which an SQL comparison never
                                                        // satisfies, so it matches no rows. Values 1 and 3
                                                        // give AND ( priorityInt = 1 OR  priorityInt = 3) .
                                                        filters += " priorityInt = " +
                                                                   (int.TryParse(filter.Value[i].ToString(), out var priority)
                                                                       ? priority.ToString()
                                                                       : "NULL");
                                                        break;
                                                    case "Status":
                                                        // Status values are matched ignoring case against
                                                        // the tick count of DateTime.MinValue converted to
                                                        // UTC on this machine, which serves as the unset
                                                        // marker. active means no return time, acked means
                                                        // an ack time is set, and normalized means a return
                                                        // time is set. Any other text adds nothing.
                                                        switch (filter.Value[i].ToString().ToLower())
                                                        {
                                                            case "active":
                                                                filters += " ReturnTimeDate = " +
                                                                           DateTime.MinValue.ToUniversalTime()
                                                                               .Ticks;
                                                                break;
                                                            case "acked":
                                                                filters += " AckTimeDate <> " +
                                                                           DateTime.MinValue.ToUniversalTime()
                                                                               .Ticks;
                                                                break;
                                                            case "normalized":
                                                                filters += " ReturnTimeDate <> " +
                                                                           DateTime.MinValue.ToUniversalTime()
                                                                               .Ticks;
                                                                break;
                                                        }

                                                        break;
                                                }
                                            }
                                        }

                                        filters += ") ";
                                    }
                                }

                                query += filters;
                            }

                            // LIMIT and OFFSET
                            if (alarmHistFilter.Limit > 0)
                            {
                                // The sort column is used only if it consists of letters, digits
                                // or underscores, because it is written into the SQL text;
                                // otherwise only id is sorted on. SortProperty priorityInt with
                                // Descending gives ORDER BY priorityInt DESC, id DESC.
                                string sortingProp = string.IsNullOrEmpty(alarmHistFilter.SortProperty) ||
                                                     !alarmHistFilter.SortProperty.All(c => char.IsLetterOrDigit(c) || c == '_')
                                    ? ""
                                    : alarmHistFilter.SortProperty + " " +
                                      (alarmHistFilter.SortDirection ==
                                       ListSortDirection.Descending.ToString()
                                          ? "DESC"
                                          : "ASC") + ", ";

                                // Access has no OFFSET clause here, so a page past the first is
                                // built by excluding the ids of the earlier rows.
                                if (IsMicrosoftAccess && alarmHistFilter.Offset > 0)
                                {
                                    // The exclusion clause below is joined with "and" when a
                                    // WHERE already exists, and opens the WHERE otherwise.
                                    var connector = query.Contains("WHERE") ? " and" : " WHERE";

                                    // The copy keeps every filter but selects only the first
                                    // Offset ids in the same order, and NOT IN then removes them,
                                    // leaving the next TOP Limit rows. With Limit 50 and Offset
                                    // 100, SELECT TOP 50 * FROM T ... becomes SELECT TOP 100 id
                                    // FROM T ....
                                    var subQuery = query.Replace(
                                        "SELECT TOP " + alarmHistFilter.Limit + " *",
                                        "SELECT TOP " + alarmHistFilter.Offset + " id");

                                    query +=
                                        $"{connector} (id NOT IN (SELECT id FROM ({subQuery} ORDER BY {sortingProp} id DESC)))";
                                }

                                // id DESC is the last sort key in every paged query, which gives
                                // the paging clauses a fixed order when the sort column has ties.
                                query += $" ORDER BY {sortingProp} id DESC";

                                // SQL Server and Oracle page with OFFSET ... FETCH, which needs
                                // the ORDER BY just added and always carries an OFFSET, including
                                // 0. Offset 100 and Limit 50 give OFFSET 100 ROWS FETCH NEXT 50
                                // ROWS ONLY.
                                if (IsSqlClient || IsOracle)
                                    query +=
                                        $" OFFSET {alarmHistFilter.Offset} ROWS FETCH NEXT {alarmHistFilter.Limit} ROWS ONLY";
                                else if (!IsMicrosoftAccess)
                                {
                                    // Other engines except Access use LIMIT, adding OFFSET only
                                    // when it is positive: LIMIT 50 OFFSET 100, or just LIMIT 50
                                    // for the first page. Access already has its TOP and gets
                                    // nothing here.
                                    var offSet = alarmHistFilter.Offset > 0
                                        ? $" OFFSET {alarmHistFilter.Offset}"
                                        : "";
                                    query += $" LIMIT {alarmHistFilter.Limit}" + offSet;
                                }
                            }
                        }

                        command.CommandText = query;
                        dataReader = command.ExecuteReader();

                        while (dataReader.Read())
                        {
                            var id = dataReader.GetInt32(0);//id
                            var ts = dataReader.GetString(1);//ts
                            var priorityInt = dataReader.GetInt32(2);//priorityInt
                            var typeInt = dataReader.GetInt32(3);//typeInt
                            var tagName = dataReader.GetString(4);//tagName
                            var opInt = dataReader.GetInt32(5);//opInt
                            var guiName = dataReader.GetString(6);//guiName
                            var area = dataReader.GetString(7);//area
                            var onTimeDate = dataReader.GetDecimal(8);//onTimeDate
                            var ackTimeDate = dataReader.GetDecimal(9);//ackTimeDate
                            var returnTimeDate = dataReader.GetDecimal(10);//returnTimeDate
                            // Nulls are checked with IsDBNull before GetString. details is read
                            // only when the result has more than 13 columns, so tables without
                            // that column still load with an empty string there.
                            var operatorLanName = dataReader.IsDBNull(11) ? "" : dataReader.GetString(11);//operatorLanName
                            var operatorFullName = dataReader.IsDBNull(12) ? "" : dataReader.GetString(12);//operatorFullName
                            var details = dataReader.FieldCount > 13
                                ? dataReader.IsDBNull(13) ? "" : dataReader.GetString(13)
                                : "";
                            //details
                            var alarm = new object[]
                            {
                                id,
                                ts.Trim(),
                                priorityInt,
                                typeInt,
                                tagName.Trim(),
                                opInt,
                                guiName.Trim(),
                                area.Trim(),
                                new DateTime((long) onTimeDate).ToLocalTime().Ticks,
                                new DateTime((long) ackTimeDate).ToLocalTime().Ticks,
                                new DateTime((long) returnTimeDate).ToLocalTime().Ticks,
                                operatorLanName.Trim(),
                                operatorFullName.Trim(),
                                details.Trim(),
                            };
                            
                            val.Add(alarm);
                        }

                        dataReader.Close();
                        dataReader.Dispose();
                        command.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // With the catch block empty, a failure is neither logged nor rethrown.
                        // The rows added before it are still returned, and the reader and command
                        // are released here.
                        if (dataReader != null)
                        {
                            dataReader.Close();
                            dataReader.Dispose();
                            dataReader = null;
                        }

                        if (command != null)
                        {
                            command.Dispose();
                            command = null;
                        }
                    }
                }
            }

            return val;
        }
        #endregion
    }
}
