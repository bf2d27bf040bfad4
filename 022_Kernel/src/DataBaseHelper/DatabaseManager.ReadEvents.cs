/*
 * Reads event and alarm history from the configured database. GetFirstEventDate and the alarm Get
 * methods call OpenConnection, wait briefly for IsConnected, then delegate to ReadFirstEventDate
 * or the ReadAlarm overloads and map the returned object arrays into AlarmHistItem or AlarmEngItem
 * objects, while ReadEvent is called directly. Times are stored as tick counts in a ts column, so
 * date bounds are turned into UTC ticks before comparison and read values are rebuilt with new
 * DateTime(ticks). Query text differs by provider: TOP for Access and the default case,
 * OFFSET/FETCH for SQL Server and Oracle, and LIMIT/OFFSET otherwise. The Read methods catch and
 * log exceptions, while parse failures in the Get methods' mapping propagate to the caller.
 */
using Kernel.Alarm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
namespace Kernel.DataBaseHelper {
    public partial class DatabaseManager {
        /// <summary>
        /// Returns the oldest ts in tableName as a local DateTime, or default(DateTime) when there
        /// is no connection, the table is empty, the value is not a whole number, or the query
        /// throws (the exception is logged, not rethrown). tableName is placed into the SQL text as
        /// is, so it must be a valid table name for the provider.
        /// </summary>
        public DateTime ReadFirstEventDate(string tableName) {
            IDbCommand dbComm = null;
            string Query = "";
            decimal value = 0;
            long num2 = 0;
            DateTime time = new DateTime();
            DateTime time2 = new DateTime();
            IDataReader reader = null;
            object Monitor_Lock = new object();
            try {
                if (this._dbConnection != null) {
                    // The lock is taken on the connection's ConnectionString object, the same
                    // expression ReadEvent locks on, so the two methods do not run commands on
                    // this connection at the same time; Monitor_Lock only holds that reference.
                    lock (Monitor_Lock = this._dbConnection.ConnectionString) {
                        dbComm = this._dbConnection.CreateCommand();
                        // The provider is chosen by comparing _storagePath to provider names.
                        // Oracle needs the subquery because rownum is assigned before ORDER BY is
                        // applied, and every other provider falls back to TOP 1.
                        if (this._storagePath == "PostgresSQL") {
                            Query = string.Format("SELECT ts FROM {0} ORDER BY ts limit 1;", tableName);
                        } else if (this._storagePath == "Oracle.ManagedDataAccess.Client") {
                            Query = string.Format("SELECT ts FROM (SELECT ts FROM {0} ORDER BY ts) WHERE rownum = 1", tableName);
                        } else {
                            Query = string.Format("SELECT TOP 1 ts FROM {0} ORDER BY ts", tableName);
                        }
                        dbComm.CommandText = Query;
                        reader = dbComm.ExecuteReader();
                        if (reader.Read()) {
                            // ts is read as a decimal and parsed back through its string form, so
                            // a value with a fractional part such as 1.5 fails long.TryParse and
                            // leaves time2 at its default.
                            value = reader.GetDecimal(0);
                            if (long.TryParse(value.ToString(), out num2)) {
                                // new DateTime(ticks) has Kind Unspecified, which ToLocalTime
                                // treats as UTC, matching the UTC ticks ReadEvent uses in its
                                // filters.
                                time = new DateTime(num2);
                                time2 = time.ToLocalTime();
                            }
                        }
                        reader.Close();
                        reader.Dispose();
                        dbComm.Dispose();
                    }
                }
            } catch (Exception exception) {
                LogException(exception);
            } finally {
                // Runs on the exception path too, so the reader and command are released even when
                // ExecuteReader or GetDecimal throws.
                if (reader != null) {
                    reader.Close();
                    reader.Dispose();
                    reader = null;
                }
                if (dbComm != null) {
                    dbComm.Dispose();
                    dbComm = null;
                }
            }
            return time2;
        }
        /// <summary>
        /// Gives the connection one extra second if it is not connected right after opening, then
        /// reads the first event date. Without a connection it returns default(DateTime), and the
        /// connection is left open afterwards.
        /// </summary>
        public DateTime GetFirstEventDate(string tableName) {
            this.OpenConnection(this._connectionString, this._storagePath);
            if (!this.IsConnected) {
                Thread.Sleep(1000);
            }
            if (this.IsConnected) {
                return this.ReadFirstEventDate(tableName);
            }
            return new DateTime();
        }
        /// <summary>
        /// Returns each row of tableName as a five-element array: Int32 column 0, trimmed string
        /// column 1, Int32 column 2, trimmed string column 3, and a local DateTime built from the
        /// ticks in column 4. Because the query is SELECT *, the table's column order must match
        /// these reads. start and end are optional and inclusive, and eventHistFilter adds
        /// priority/group conditions, sorting and paging. On an exception the error is logged and
        /// the rows read so far are returned.
        /// </summary>
        public List<object[]> ReadEvent(string tableName, DateTime? start, DateTime? end, bool tsAsDate, AlarmHistFilter eventHistFilter) {
            List<object[]> list = new List<object[]>();
            IDbCommand command = null;
            IDataReader reader = null;
            try {
                if (this._dbConnection != null) {
                    lock (this._dbConnection.ConnectionString) {
                        command = this._dbConnection.CreateCommand();
                        string str = "";
                        // TOP n goes right after SELECT only for Access. Other providers page by
                        // appending OFFSET or LIMIT at the end of the query instead.
                        if (((eventHistFilter != null) && (eventHistFilter.Limit > 0)) && this.IsMicrosoftAccess) {
                            str = string.Format("TOP {0}", eventHistFilter.Limit);
                        }
                        string str2 = string.Format("SELECT {0} * FROM {1}", str, tableName);
                        // flag tests dataSource against the literal name, separately from
                        // IsMicrosoftAccess, and picks Decimal tick parameters for Access and
                        // Int64 for all others.
                        bool flag = this.dataSource == "MicrosoftAccess";
                        if (start.HasValue || end.HasValue) {
                            str2 = str2 + " WHERE ";
                            if (start.HasValue) {
                                DateTime? nullable = start;
                                // Bounds are shifted to UTC before taking Ticks so they compare
                                // with the stored ts values. A Utc DateTime is unchanged, and an
                                // Unspecified one is treated as local time.
                                start = new DateTime?(nullable.Value.ToUniversalTime());
                                // The same string is used both in the SQL text and as
                                // ParameterName, so the placeholder and the parameter bind to each
                                // other.
                                string str3 = this.GetParameterName("startDate");
                                str2 = str2 + "ts >= " + str3;
                                IDbDataParameter parameter = command.CreateParameter();
                                parameter.DbType = flag ? DbType.Decimal : DbType.Int64;
                                parameter.ParameterName = str3;
                                nullable = start;
                                parameter.Value = nullable.Value.Ticks;
                                command.Parameters.Add(parameter);
                            }
                            if (end.HasValue) {
                                DateTime? nullable = end;
                                end = new DateTime?(nullable.Value.ToUniversalTime());
                                // The and is added only when a start condition precedes it, giving
                                // WHERE ts >= s and ts <= e, where s and e are the names
                                // GetParameterName returned.
                                if (start.HasValue) {
                                    str2 = str2 + " and ";
                                }
                                string str4 = this.GetParameterName("endDate");
                                str2 = str2 + "ts <= " + str4;
                                IDbDataParameter parameter2 = command.CreateParameter();
                                parameter2.DbType = flag ? DbType.Decimal : DbType.Int64;
                                parameter2.ParameterName = str4;
                                nullable = end;
                                parameter2.Value = nullable.Value.Ticks;
                                command.Parameters.Add(parameter2);
                            }
                        }
                        if (eventHistFilter != null) {
                            int num = 0;
                            if (eventHistFilter.Filters != null) {
                                num = eventHistFilter.Filters.Count;
                            }
                            if (num > 0) {
                                string str6 = "";
                                foreach (KeyValuePair<string, List<object>> pair in eventHistFilter.Filters) {
                                    // Empty value lists and blank keys are skipped. Keys are
                                    // compared lower-cased, and any key other than priority or
                                    // group adds nothing.
                                    if ((pair.Value.Count > 0) && !string.IsNullOrWhiteSpace(pair.Key)) {
                                        string key = pair.Key.ToLower();
                                        if ((key == "priority") || (key == "group")) {
                                            // Only boxed int values are kept, so a long or the
                                            // string "3" is dropped silently. If no int values
                                            // remain, the key adds no condition.
                                            IEnumerable<string> source = from obj2 in pair.Value
                                                where obj2 is int
                                                select obj2.ToString();
                                            if (source.Any<string>()) {
                                                // Each key adds its own parenthesised OR group,
                                                // opened with WHERE when the query has none yet and
                                                // joined by AND otherwise.
                                                str6 = str6 + ((str6.Length == 0 && !str2.Contains("WHERE")) ? " WHERE (" : " AND (");
                                                // The group filter targets column gp, and each of
                                                // its values is wrapped in double quotes.
                                                if (key == "group") {
                                                    key = "gp";
                                                    source = from gp in source
                                                        select "\"" + gp + "\"";
                                                }
                                                // Example with no date range, and keys in the order
                                                // Filters enumerates them: priority [1, 2] then
                                                // group [3] yields WHERE (priority = 1 OR priority =
                                                // 2) AND (gp = "3").
                                                str6 = str6 + key + " = " + source.First<string>();
                                                foreach (string str7 in source.Skip<string>(1)) {
                                                    str6 = str6 + " OR " + key + " = " + str7;
                                                }
                                                str6 = str6 + ") ";
                                            }
                                        }
                                    }
                                }
                                str2 = str2 + str6;
                            }
                            // Sorting and paging apply only with a positive Limit. With Limit 0 no
                            // ORDER BY is added, and row order is whatever the database returns.
                            if (eventHistFilter.Limit > 0) {
                                // str8 is an optional leading sort key with a trailing comma, such
                                // as "priority DESC, ". It stays empty unless SortProperty is a
                                // plain identifier, and any SortDirection other than the text
                                // Descending gives ASC. id DESC always follows as the last sort
                                // key.
                                string str8 = (string.IsNullOrEmpty(eventHistFilter.SortProperty) || !Regex.IsMatch(eventHistFilter.SortProperty, "^[A-Za-z_][A-Za-z0-9_]*$")) ? "" : (eventHistFilter.SortProperty + " " + ((eventHistFilter.SortDirection == ListSortDirection.Descending.ToString()) ? "DESC" : "ASC") + ", ");
                                // Access has no OFFSET clause, so the exclusion subquery below
                                // is joined with "and" to a WHERE that a date range or filter
                                // added, and opens the WHERE otherwise.
                                if (this.IsMicrosoftAccess && (eventHistFilter.Offset > 0)) {
                                    string connector = str2.Contains("WHERE") ? " and" : " WHERE";
                                    // For Access paging: reuses the query text with TOP Limit *
                                    // swapped for TOP Offset id, so the outer query excludes the
                                    // first Offset ids in the same sort order. Example: Limit 50,
                                    // Offset 100 returns 50 rows whose ids are not among the
                                    // newest 100. The swap only matches when TOP Limit was added
                                    // above, which happens only for Access with Limit above zero.
                                    string str9 = str2.Replace("SELECT TOP " + eventHistFilter.Limit.ToString() + " *", "SELECT TOP " + eventHistFilter.Offset.ToString() + " id");
                                    // str9 is copied from str2 before this append, so the inner
                                    // query carries the same date and filter conditions but not
                                    // the exclusion itself. The inner and outer queries both sort
                                    // by str8 followed by id DESC.
                                    str2 = str2 + string.Format("{0} (id NOT IN (SELECT id FROM ({1} ORDER BY {2} id DESC)))", connector, str9, str8);
                                }
                                str2 = str2 + string.Format(" ORDER BY {0} id DESC", str8);
                                // SQL Server and Oracle accept OFFSET/FETCH only after ORDER BY,
                                // which is why this is appended last. An Offset of 0 still
                                // produces OFFSET 0 ROWS.
                                if (this.IsSqlClient || this.IsOracle) {
                                    str2 = str2 + string.Format(" OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY", eventHistFilter.Offset, eventHistFilter.Limit);
                                } else if (!this.IsMicrosoftAccess) {
                                    // Other non-Access providers get LIMIT n, with OFFSET added
                                    // only for a positive Offset. For example, Limit 20 and Offset
                                    // 40 give LIMIT 20 OFFSET 40.
                                    string str10 = (eventHistFilter.Offset > 0) ? string.Format(" OFFSET {0}", eventHistFilter.Offset) : "";
                                    str2 = str2 + string.Format(" LIMIT {0}{1}", eventHistFilter.Limit, str10);
                                }
                            }
                        }
                        command.CommandText = str2;
                        reader = command.ExecuteReader();
                        while (reader.Read()) {
                            // Columns are read by position, and a null in any of them throws. That
                            // ends the loop through the catch, with the rows collected so far kept
                            // in the list.
                            int num2 = reader.GetInt32(0);
                            string str11 = reader.GetString(1);
                            int num3 = reader.GetInt32(2);
                            string str12 = reader.GetString(3);
                            decimal num4 = reader.GetDecimal(4);
                            object[] itemArray = new object[] { num2, str11.Trim(), num3, str12.Trim(), "" };
                            long result = 0L;
                            // Rows whose tick value is not a whole number are skipped rather than
                            // added with the empty placeholder in slot 4.
                            if (long.TryParse(num4.ToString(), out result)) {
                                itemArray[4] = new DateTime(result).ToLocalTime();
                                list.Add(itemArray);
                            }
                        }
                        reader.Close();
                        reader.Dispose();
                        command.Dispose();
                    }
                }
            } catch (Exception exception) {
                // The exception is only logged, so the caller gets a partial or empty list and
                // cannot tell a failure from a lack of data.
                LogException(exception);
            } finally {
                if (reader != null) {
                    reader.Close();
                    reader.Dispose();
                    reader = null;
                }
                if (command != null) {
                    command.Dispose();
                    command = null;
                }
            }
            return list;
        }
        /// <summary>
        /// Returns alarm history between start and end. It waits half a second once if not
        /// connected, reads with ReadAlarm(..., true), and closes and disposes the connection only
        /// on the connected path. Slot 12 is not mapped here, so TagValue keeps its default, unlike
        /// in the other overload and GetAlarmEngItem.
        /// </summary>
        public List<AlarmHistItem> GetAlarmItems(string tableName, DateTime? start, DateTime? end) {
            AlarmHistItem item2;
            List<AlarmHistItem> source = new List<AlarmHistItem>();
            this.OpenConnection(this._connectionString, this._storagePath);
            if (!this.IsConnected) {
                Thread.Sleep(500);
            }
            if (this.IsConnected) {
                foreach (object[] objArray in this.ReadAlarm(tableName, start, end, true)) {
                    // Row slots are read by position: 1 is the tag name, 2 and 3 are state codes,
                    // 4 is the type name, 5 the priority, 6 the message, 7 the group, 8 to 10 tick
                    // counts, 11 the description and 13 the commentary. The casts and parses are
                    // not caught here, so bad content throws to the caller.
                    item2 = new AlarmHistItem {
                        TagName = objArray[1].ToString(),
                        AlarmStateEnum = (EnumAlarmState) Enum.ToObject(typeof(EnumAlarmState), int.Parse(objArray[2].ToString())),
                        LastAlarmStateEnum = (EnumAlarmState) Enum.ToObject(typeof(EnumAlarmState), int.Parse(objArray[3].ToString())),
                        Type = objArray[4].ToString()
                    };
                    // Type must name an AlarmFields member, with case ignored, or Enum.Parse
                    // throws.
                    item2.AlarmType = (AlarmFields) Enum.Parse(typeof(AlarmFields), item2.Type, true);
                    // The unboxing cast requires slot 5 to hold exactly an int; a long or decimal
                    // would throw InvalidCastException.
                    item2.PriorityInt = (int) objArray[5];
                    item2.MessageString = objArray[6].ToString();
                    item2.GroupString = objArray[7].ToString();
                    // Slots 8 to 10 must format as whole numbers for long.Parse. The ticks become
                    // DateTime values with no time-zone conversion, unlike ReadEvent's
                    // ToLocalTime.
                    item2.StartTimeDate = new DateTime(long.Parse(objArray[8].ToString()));
                    item2.AckTimeDate = new DateTime?(new DateTime(long.Parse(objArray[9].ToString())));
                    DateTime? ackTimeDate = item2.AckTimeDate;
                    if (ackTimeDate.HasValue) {
                        ackTimeDate = item2.AckTimeDate;
                        // A stored tick count of 0 gives DateTime.MinValue, which is taken as no
                        // acknowledgement, so AckTimeDate becomes null.
                        if (ackTimeDate.Value == DateTime.MinValue) {
                            item2.AckTimeDate = null;
                        }
                    }
                    item2.ReturnTimeDate = new DateTime?(new DateTime(long.Parse(objArray[10].ToString())));
                    ackTimeDate = item2.ReturnTimeDate;
                    if (ackTimeDate.HasValue) {
                        ackTimeDate = item2.ReturnTimeDate;
                        // The same rule applies to return time: 0 ticks leaves ReturnTimeDate
                        // null.
                        if (ackTimeDate.Value == DateTime.MinValue) {
                            item2.ReturnTimeDate = null;
                        }
                    }
                    item2.TagDescription = objArray[11].ToString();
                    item2.Commentary = objArray[13].ToString();
                    source.Add(item2);
                }
                // Because the connection is disposed here, later calls depend on OpenConnection to
                // set it up again.
                this._dbConnection.Close();
                this._dbConnection.Dispose();
            }
            return source;
        }
        /// <summary>
        /// Does the same mapping as the other overload, plus TagValue from slot 12, for a list of
        /// tag name/field pairs. The whole method runs under a lock on _connectionString. Batch
        /// sizes of 80 for Access and 0x95 = 149 otherwise are handed to SplitList, and each batch
        /// is queried with ReadAlarm using the same alarmHistFilter.
        /// </summary>
        public List<AlarmHistItem> GetAlarmItems(string tableName, List<Tuple<string, AlarmFields>> itemsName, DateTime start, DateTime end, AlarmHistFilter alarmHistFilter) {
            AlarmHistItem item2;
            List<AlarmHistItem> source = new List<AlarmHistItem>();
            lock (this._connectionString) {
                this.OpenConnection(this._connectionString, this._storagePath);
                int num = 0;
                // This waits up to 50 × 100 ms = 5 s, and only while the state is Connecting. A
                // failed open that leaves the state Closed costs no wait.
                while (!this.IsConnected && ((this._dbConnection.State == ConnectionState.Connecting) && (num < 50))) {
                    Thread.Sleep(100);
                    num++;
                }
                if (this.IsConnected) {
                    // Each batch's rows are appended in batch order, with no re-sorting across
                    // batches.
                    foreach (List<Tuple<string, AlarmFields>> list2 in SplitList(itemsName, this.IsMicrosoftAccess ? 80 : 0x95)) {
                        foreach (object[] objArray in this.ReadAlarm(tableName, list2, new DateTime?(start), new DateTime?(end), true, alarmHistFilter)) {
                            item2 = new AlarmHistItem {
                                TagName = objArray[1].ToString(),
                                AlarmStateEnum = (EnumAlarmState) Enum.ToObject(typeof(EnumAlarmState), int.Parse(objArray[2].ToString())),
                                LastAlarmStateEnum = (EnumAlarmState) Enum.ToObject(typeof(EnumAlarmState), int.Parse(objArray[3].ToString())),
                                Type = objArray[4].ToString()
                            };
                            item2.AlarmType = (AlarmFields) Enum.Parse(typeof(AlarmFields), item2.Type, true);
                            item2.PriorityInt = (int) objArray[5];
                            item2.MessageString = objArray[6].ToString();
                            item2.GroupString = objArray[7].ToString();
                            item2.StartTimeDate = new DateTime(long.Parse(objArray[8].ToString()));
                            item2.AckTimeDate = new DateTime?(new DateTime(long.Parse(objArray[9].ToString())));
                            DateTime? ackTimeDate = item2.AckTimeDate;
                            if (ackTimeDate.HasValue) {
                                ackTimeDate = item2.AckTimeDate;
                                if (ackTimeDate.Value == DateTime.MinValue) {
                                    item2.AckTimeDate = null;
                                }
                            }
                            item2.ReturnTimeDate = new DateTime?(new DateTime(long.Parse(objArray[10].ToString())));
                            ackTimeDate = item2.ReturnTimeDate;
                            if (ackTimeDate.HasValue) {
                                ackTimeDate = item2.ReturnTimeDate;
                                if (ackTimeDate.Value == DateTime.MinValue) {
                                    item2.ReturnTimeDate = null;
                                }
                            }
                            item2.TagDescription = objArray[11].ToString();
                            item2.TagValue = objArray[12].ToString();
                            item2.Commentary = objArray[13].ToString();
                            source.Add(item2);
                        }
                    }
                    this._dbConnection.Close();
                    this._dbConnection.Dispose();
                }
            }
            return source;
        }
        /// <summary>
        /// Reads with ReadAlarm(..., false) and waits one extra second (0x3e8 ms) if not connected.
        /// It maps every slot including TagValue but sets no AlarmType, and it closes the
        /// connection only when closeConnection is true, so callers can make several reads on one
        /// open connection.
        /// </summary>
        public List<AlarmEngItem> GetAlarmEngItem(string tableName, DateTime start, DateTime end, bool closeConnection) {
            AlarmEngItem item2;
            List<AlarmEngItem> source = new List<AlarmEngItem>();
            this.OpenConnection(this._connectionString, this._storagePath);
            if (!this.IsConnected) {
                Thread.Sleep(0x3e8);
            }
            if (this.IsConnected) {
                foreach (object[] objArray in this.ReadAlarm(tableName, new DateTime?(start), new DateTime?(end), false)) {
                    item2 = new AlarmEngItem {
                        TagName = objArray[1].ToString(),
                        AlarmStateEnum = (EnumAlarmState) Enum.ToObject(typeof(EnumAlarmState), int.Parse(objArray[2].ToString())),
                        LastAlarmStateEnum = (EnumAlarmState) Enum.ToObject(typeof(EnumAlarmState), int.Parse(objArray[3].ToString())),
                        Type = objArray[4].ToString(),
                        PriorityInt = (int) objArray[5],
                        MessageString = objArray[6].ToString(),
                        GroupString = objArray[7].ToString(),
                        StartTimeDate = new DateTime(long.Parse(objArray[8].ToString())),
                        AckTimeDate = new DateTime?(new DateTime(long.Parse(objArray[9].ToString())))
                    };
                    DateTime? ackTimeDate = item2.AckTimeDate;
                    if (ackTimeDate.HasValue) {
                        ackTimeDate = item2.AckTimeDate;
                        if (ackTimeDate.Value == DateTime.MinValue) {
                            item2.AckTimeDate = null;
                        }
                    }
                    item2.ReturnTimeDate = new DateTime?(new DateTime(long.Parse(objArray[10].ToString())));
                    ackTimeDate = item2.ReturnTimeDate;
                    if (ackTimeDate.HasValue) {
                        ackTimeDate = item2.ReturnTimeDate;
                        if (ackTimeDate.Value == DateTime.MinValue) {
                            item2.ReturnTimeDate = null;
                        }
                    }
                    item2.TagDescription = objArray[11].ToString();
                    item2.TagValue = objArray[12].ToString();
                    item2.Commentary = objArray[13].ToString();
                    source.Add(item2);
                }
                if (closeConnection) {
                    this._dbConnection.Close();
                    this._dbConnection.Dispose();
                }
            }
            return source;
        }
    }
}
