/*
 * Builds the rows a data grid shows, from a database, from tag history or from a CSV file; each
 * row is a list of cell values in column order. The database path either rewrites a user-written
 * SQL query with the filter and ordering, or passes the table, quoted column names, filter and
 * ordering to a table read. In the table case, culture-formatted dates in a timestamp filter are
 * first turned into UTC tick numbers. When ViewerTagManager.IsRunning, database reads go through
 * the client helper by connection name instead of the local DatabaseManager. A missing connection,
 * query, table or CSV configuration gives an empty list rather than null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using WPFHelpers.Collections;
using Kernel.DataBaseHelper;
using ConfigSuite.Configuration;
using ConfigSuite.ProjectSettings;
using static ConfigSuite.RuntimeConfiguration.Program;
using Kernel.Messages;
using ConfigSuite.Internationalization;
using System.Globalization;
using System.Threading;
using System.Text.RegularExpressions;
using Kernel.Tag;
using Kernel.History;
using System.Data;
using Kernel.Helpers;
using WPFHelpers.Converters;
using System.IO;

namespace Editors.PropertyObjects
{
    public partial class PropDataGridConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IScreenTagProperty
    {
        /// <summary>
        /// Picks the DatabaseManager first. When ConnectionItem is already a key of dbDrivers, the
        /// cached _dbmanager is used, and it is filled from the dictionary only while still null.
        /// Otherwise GetDbManager is asked, and on success the connection name is added to
        /// dbDrivers so the next call takes the first branch.
        /// </summary>
        private List<List<object>> GetDbValuesScreenTag(string filter, ref Dictionary<string, DatabaseManager> dbDrivers, string orderBy)
        {
            List<List<object>> result = new();
            DatabaseManager dbManager = null;

            if (!string.IsNullOrEmpty(ConnectionItem) && dbDrivers.ContainsKey(ConnectionItem))
            {
                if (_dbmanager == null)
                {
                    _dbmanager = dbDrivers[ConnectionItem];
                }
                dbManager = _dbmanager;
            }
            else
            {
                dbManager = GetDbManager();
                if (dbManager != null && !string.IsNullOrEmpty(ConnectionItem))
                {
                    dbDrivers.Add(ConnectionItem, _dbmanager);
                }
            }

            if (dbManager == null)
            {
                return result;
            }

            // if isFreeQuery use the DB to run arbitrary SQL query
            if (_isFreeQuery)
            {
                // An empty _query ends the read before GetSqlQuery is called, and a blank result
                // from GetSqlQuery ends it too.
                if (string.IsNullOrEmpty(_query))
                {
                    return result;
                }
                // use the DB to run arbitrary SQL query
                var sqlQuery = GetSqlQuery();
                if (string.IsNullOrWhiteSpace(sqlQuery))
                {
                    return result;
                }
                // One trailing semicolon is dropped so that clauses can be appended after the
                // statement.
                if (sqlQuery.EndsWith(";"))
                {
                    sqlQuery = sqlQuery.Remove(sqlQuery.Length - 1);
                }

                // The configured ordering loses a trailing semicolon and every "ORDER BY " in it,
                // in any case. If the query already orders, the configured keys go in front of the
                // existing ones, so they sort first: "SELECT a FROM t ORDER BY b" with orderBy
                // "ORDER BY c;" becomes "SELECT a FROM t ORDER BY c, b".
                if (!string.IsNullOrWhiteSpace(orderBy))
                {
                    orderBy = orderBy.Trim();
                    if (orderBy.EndsWith(";"))
                    {
                        orderBy = orderBy[..orderBy.LastIndexOf(";")];
                    }
                    orderBy = Regex.Replace(orderBy, "ORDER BY ", "", RegexOptions.IgnoreCase).Trim();
                    if (sqlQuery.Contains(" ORDER BY ", StringComparison.InvariantCultureIgnoreCase))
                    {
                        int insertIndex = sqlQuery.LastIndexOf(" ORDER BY ", StringComparison.InvariantCultureIgnoreCase) + " ORDER BY ".Length;
                        sqlQuery = sqlQuery.Insert(insertIndex, orderBy.Replace("ORDER BY ", "").Trim() + ", ");
                    }
                    else
                    {
                        sqlQuery = sqlQuery + " ORDER BY " + orderBy.Trim();
                    }
                }

                // The filter is merged the same way. When " WHERE " is present, it is put first
                // after the last one and joined with AND: "SELECT * FROM t WHERE x=1" with filter
                // "y=2" gives "SELECT * FROM t WHERE y=2 AND x=1".
                if (!string.IsNullOrWhiteSpace(filter))
                {
                    filter = filter.Trim();
                    if (filter.EndsWith(";"))
                    {
                        filter = filter[..filter.LastIndexOf(";")];
                    }

                    //remove the where if passed by user configuration
                    filter = Regex.Replace(filter, "WHERE ", "", RegexOptions.IgnoreCase).Trim();
                    if (sqlQuery.Contains(" WHERE ", StringComparison.InvariantCultureIgnoreCase))
                    {
                        int insertIndex = sqlQuery.LastIndexOf(" WHERE ", StringComparison.InvariantCultureIgnoreCase) + " WHERE ".Length;
                        sqlQuery = sqlQuery.Insert(insertIndex, filter + " AND ");
                    }
                    else if (sqlQuery.ToUpper().Contains(" ORDER BY "))
                    {
                        // Without a WHERE, the clause goes before the last ORDER BY, which may
                        // have been appended just above, so the statement keeps SQL clause order.
                        sqlQuery = sqlQuery.Insert(sqlQuery.ToUpper().LastIndexOf(" ORDER BY "), " WHERE " + filter.Trim());
                    }
                    else
                    {
                        sqlQuery = sqlQuery + " WHERE " + filter.Trim();
                    }
                }

                // A query wrapped in single quotes loses its first character and everything from
                // the last quote on. RemoveUnpairedQuote then drops a dangling quote when the
                // number of quotes is odd.
                if (sqlQuery.StartsWith("'") && sqlQuery.EndsWith("'"))
                    sqlQuery = sqlQuery[1..sqlQuery.LastIndexOf("'")];

                sqlQuery = RemoveUnpairedQuote(sqlQuery);

                // Both reads are given _columns.Count. The viewer path reads through the client
                // helper by connection name; otherwise the local manager runs the statement.
                if (ViewerTagManager.IsRunning)
                {
                    result = Kernel.AppClient.DbConnectionClientHelper.ReadTable(ConnectionItem, sqlQuery, _columns.Count);
                }
                else
                {
                    result = dbManager.ReadTable(sqlQuery, _columns.Count, false, "");
                }
            }
            else
            {
                // use the DB via generated SQL query
                if (!string.IsNullOrEmpty(_table) && _columns.Count > 0)
                {
                    // A generated read needs a table and at least one column, or the result stays
                    // empty. For ODBC MySQL the column list is left empty; elsewhere every column
                    // name is double-quoted and joined, so names a and b give "a", "b".
                    string columnNames = dbManager.IsOdbcMySql() ? String.Empty : "\"" + string.Join("\", \"", _columns.Select(x => x.Name)) + "\"";
                    // Removing the "WHERE" Word before the filter
                    filter = (filter ?? "").Replace("\r\n", " ").Replace("\n", " ");
                    filter = Regex.Replace(filter, "WHERE ", "", RegexOptions.IgnoreCase).Trim();
                    // Line breaks became spaces above. A trailing semicolon is cut at its last
                    // occurrence, and the same is done for orderBy.
                    if (filter.TrimEnd().EndsWith(";"))
                    {
                        filter = filter[..filter.LastIndexOf(";")];
                    }

                    if (!string.IsNullOrEmpty(orderBy) && orderBy.TrimEnd().EndsWith(";"))
                    {
                        orderBy = orderBy[..orderBy.LastIndexOf(";")].Trim();
                    }

                    // Each DateTime column whose header is exactly "timestamp" or "ts" runs the
                    // filter through the tick conversion, so dates typed in the filter become UTC
                    // tick numbers before the read. With two such columns the conversion runs
                    // twice.
                    foreach (var column in _columns)
                        if (column.IsDateTime)
                            if (column.Header.Equals("timestamp") || column.Header.Equals("ts"))
                                filter = ChangeFilterTimestampToTicks(filter);
                    if (ViewerTagManager.IsRunning)
                    {
                        result = Kernel.AppClient.DbConnectionClientHelper.ReadTable(ConnectionItem, _table, columnNames, filter, _columns.Count, orderBy);
                    }
                    else
                    {
                        result = dbManager.ReadTable(_table, columnNames, filter, _columns.Count, orderBy);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the filter unchanged when no culture-formatted date is found. Otherwise the
        /// column name matched is "timestamp" when the lowercased filter contains that word, and
        /// "ts" when it does not.
        /// </summary>
        private string ChangeFilterTimestampToTicks(string filter)
        {
            MatchCollection matchesDateTime = ParseRegexFromString(filter);
            if (matchesDateTime.Count <= 0)
                return filter; // no date patterns found

            if (filter.ToLower().Contains("timestamp"))
                return ChangeTimestampToTicksString(filter, matchesDateTime, "timestamp");
            else
                return ChangeTimestampToTicksString(filter, matchesDateTime, "ts");
        }

        /// <summary>
        /// This method get timestamp string in date format and translate to Ticks values
        /// </summary>
        private string ChangeTimestampToTicksString(string filter, MatchCollection matchesDateTime, string typeTag)
        {
            // Matching works on a lowercased copy with every space removed, so "Timestamp = d" and
            // "timestamp=d" match alike; the equality branch returns text in that form.
            string filterOut = filter.ToLower().Replace(" ", "");

            foreach (Match matchDateTime in matchesDateTime) //find all occurrences
            {
                //convert filter regex ts to ticks with timerange (period) between ticks
                DateTime dateX;
                DateTime dateXMark;
                long ticksPeriod = 0;
                try
                {
                    // DateTime.Parse uses the current culture, the same one the date pattern was
                    // built from, and ToUniversalTime treats the parsed value as local time.
                    dateX = DateTime.Parse(matchDateTime.ToString());
                    dateXMark = dateX.ToUniversalTime();
                    // A match with a time part covers one second (10,000,000 ticks of 100 ns); a
                    // date alone covers one day (864,000,000,000 ticks).
                    if (matchDateTime.ToString().Contains(":"))
                    {
                        ticksPeriod = 10000000L;
                    }
                    else
                    {
                        ticksPeriod = 864000000000L;
                    }

                    // An equality on the column becomes a half-open UTC tick range. "timestamp=d",
                    // with d parsed to T ticks, gives "(timestamp >= T AND timestamp <
                    // T+864000000000)" with the sum written as one number, so any tick value
                    // within that day matches.
                    if (filterOut.Contains(typeTag + "=" + matchDateTime.Value.ToLower().Replace(" ", "")))
                    {
                        filterOut = filterOut.Replace(typeTag + "=" + matchDateTime.Value.ToLower().Replace(" ", ""),
                            "(" + typeTag + " >= " + dateXMark.ToUniversalTime().Ticks + " AND " + typeTag + " < " + (dateXMark.ToUniversalTime().Ticks + ticksPeriod) + ")");
                    }
                    else
                    {
                        // Any other use of the date, such as a comparison with <, replaces just
                        // the date text in the original filter with its UTC tick count.
                        filterOut = filter.Replace(matchDateTime.ToString(), dateX.ToUniversalTime().Ticks.ToString());
                    }
                }
                catch
                {
                    // A date that fails to parse is logged as an invalid filter, and the text
                    // built so far is returned, leaving later matches unconverted.
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error,
                        RuntimeSource.System,
                        StringTable.InvalidFilter_DateTime);
                    return filterOut;
                }
            }
            return filterOut;
        }

        /// <summary>
        /// Finds the dates and date-times in the filter, based on the date format of the current culture.
        /// </summary>
        /// <returns>Return a object with all date and time finds in the strings</returns>
        private MatchCollection ParseRegexFromString(string filter)
        {
            // The date part follows the current culture's short date pattern and separator, and
            // the lowercased pattern picks the digit widths. For example, dd/MM/yyyy gives
            // \b\d{2}/\d{2}/\d{4}, and only yyyy/MM/dd gives a four-digit first group.
            DateTimeFormatInfo dtfi = Thread.CurrentThread.CurrentCulture.DateTimeFormat;
            var regex = string.Empty;

            if (!string.IsNullOrEmpty(dtfi.ShortDatePattern) && !string.IsNullOrEmpty(dtfi.DateSeparator))
            { //Date pattern
                if (dtfi.ShortDatePattern.ToLower() == "dd/mm/yy" || dtfi.ShortDatePattern.ToLower() == "mm/dd/yy")
                {
                    regex = @"\b\d{2}" + dtfi.DateSeparator + @"\d{2}" + dtfi.DateSeparator + @"\d{2}";
                }
                else if (dtfi.ShortDatePattern.ToLower() == "yy/mm/dd")
                {
                    regex = @"\b\d{2}" + dtfi.DateSeparator + @"\d{2}" + dtfi.DateSeparator + @"\d{2}";
                }
                else if (dtfi.ShortDatePattern.ToLower() != "yyyy/mm/dd")
                {
                    regex = @"\b\d{2}" + dtfi.DateSeparator + @"\d{2}" + dtfi.DateSeparator + @"\d{4}";
                }
                else
                {
                    regex = @"\b\d{4}" + dtfi.DateSeparator + @"\d{2}" + dtfi.DateSeparator + @"\d{2}";
                }
            }
            else
            {
                return Regex.Matches(filter, "");
            }
            //Time pattern
            if ((ConfigSuite.Configuration.Config.GetConfigurationValue("TimeFormat") == "12H"))
            {
                // The TimeFormat setting "12H" puts two date-time forms, with and without AM or
                // PM, ahead of the bare date. Because alternatives are tried left to right, a full
                // date-time is taken as one match before the date alone.
                regex += @" \d{2}:\d{2}:\d{2} (AM|PM)\b|" + regex + @" \d{2}:\d{2}:\d{2}\b|" + regex; //12H
            }
            else
            {
                // In the 24-hour form the hour is limited to 00 through 24, and the date-time form
                // again comes before the bare date.
                regex += @" \b([01][0-9]|2[0-4]):\d{2}:\d{2}\b|" + regex;//24H
            }

            return new Regex(regex).Matches(filter);
        }

        public List<List<object>> GetHistoryValuesScreenTag(DateTime histStartDate, DateTime histEndDate, long offset, List<DataGridColumn> columns)
        {
            // Columns whose tag starts with '#' are resolved through GetScreenTag, and the result
            // is written back into the caller's column objects before the history read.
            foreach (DataGridColumn column in columns)
            {
                if (column.Tag.StartsWith('#'))
                {
                    column.Tag = GetScreenTag(column.Tag, false);
                }
            }

            return GetHistoryValues(histStartDate, histEndDate, offset, columns);
        }

        /// <summary>
        /// Builds one row per whole second, in ascending order, with one value per column. History
        /// for all tags comes from one getTagsHistory call and is spread into a DataTable keyed by
        /// seconds, and gaps are filled from the row before. Any exception gives an empty list.
        /// </summary>
        public static List<List<object>> GetHistoryValues(DateTime histStartDate, DateTime histEndDate, long offset, List<DataGridColumn> columns)
        {
            try
            {
                var dateFormat = ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat;
#pragma warning disable VSTHRD110
#pragma warning disable CA1416 // Validar a compatibilidade da plataforma
                ExponentialToDoubleConverter exponentialToDoubleConverter = new ExponentialToDoubleConverter();
                DataTable dataTable = new DataTable();
                // The primary key on seconds lets Rows.Find merge values of different tags logged
                // in the same second into one row.
                DataColumn primaryColumn = dataTable.Columns.Add("ts", typeof(long));
                dataTable.PrimaryKey = new DataColumn[] { primaryColumn };

                // Reversed bounds are swapped, so the history request always runs from the earlier
                // date to the later one.
                if (histEndDate < histStartDate)
                {
                    DateTime temp = histEndDate;
                    histEndDate = histStartDate;
                    histStartDate = temp;
                }

                long col = 1;
                if (columns != null)
                {
                    // The tag list has no duplicates and a leading '@' is stripped, so "@T" and
                    // "T" are requested once.
                    List<string> tags = new List<string>();
                    foreach (var column in columns)
                    {
                        var searchTag = column.Tag;
                        if (searchTag.StartsWith('@'))
                        {
                            searchTag = searchTag.Substring(1);
                        }
                        if (!string.IsNullOrEmpty(searchTag) && !tags.Contains(searchTag))
                        {
                            tags.Add(searchTag);
                        }
                    }

                    var hItems = Kernel.AppClient.HistoryClientHelper.getTagsHistory(tags, histStartDate, histEndDate, 0L);

                    foreach (var column in columns)
                    {
                        var searchTag = column.Tag;
                        if (searchTag.StartsWith('@'))
                        {
                            searchTag = searchTag.Substring(1);
                        }
                        if (!string.IsNullOrEmpty(searchTag))
                        {
                            var columnHItems = hItems.Where(x => x.TagName == searchTag).ToArray();
                            if (dataTable.MinimumCapacity < columnHItems.Length)
                                dataTable.MinimumCapacity = columnHItems.Length;
                            // Every column, including one with an empty tag, takes the next number
                            // as its DataTable column name. DataTable column j therefore lines up
                            // with columns[j-1] when the rows are read back.
                            string tagCol = (col++).ToString();
                            if (column.IsDateTime)
                            {
                                dataTable.Columns.Add(tagCol, typeof(string));
                                for (int i = 0; i < columnHItems.Length; i++)
                                {
                                    var item = columnHItems[i];
                                    // Timestamps are cut to whole seconds, so a later item of the
                                    // same tag in the same second overwrites the earlier one.
                                    var ts = item.Timestamp.Ticks / TimeSpan.TicksPerSecond;
                                    var row = dataTable.Rows.Find(ts);
                                    if (row == null)
                                    {
                                        var newRow = dataTable.NewRow();
                                        newRow["ts"] = ts;
                                        // A DateTime column shows the item's timestamp in the
                                        // project date and time format. A new row gets it with a
                                        // leading space; a row found from an earlier column gets
                                        // it without one.
                                        newRow[tagCol] = " " + item.Timestamp.ToString(dateFormat);
                                        dataTable.Rows.Add(newRow);
                                    }
                                    else
                                    {
                                        row[tagCol] = item.Timestamp.ToString(dateFormat);
                                    }
                                }
                            }
                            else
                            {
                                dataTable.Columns.Add(tagCol, typeof(string));
                                for (int i = 0; i < columnHItems.Length; i++)
                                {
                                    var item = columnHItems[i];
                                    var ts = item.Timestamp.Ticks / TimeSpan.TicksPerSecond;
                                    var row = dataTable.Rows.Find(ts);
                                    string value = item.Value;
                                    // Float tags pass through ExponentialToDoubleConverter with
                                    // the current culture, and the converted result is stored as
                                    // text.
                                    if (column.HistoryTagType == EnumTagType.Float.ToString())
                                    {
                                        value = exponentialToDoubleConverter.Convert(value, typeof(double), null, Thread.CurrentThread.CurrentCulture).ToString();
                                    }

                                    if (row == null)
                                    {
                                        var newRow = dataTable.NewRow();
                                        newRow["ts"] = ts;
                                        newRow[tagCol] = value;
                                        dataTable.Rows.Add(newRow);
                                    }
                                    else
                                    {
                                        row[tagCol] = value;
                                    }
                                }
                            }
                        }
                        else
                        {
                            string tagCol = (col++).ToString();
                            dataTable.Columns.Add(tagCol, typeof(string));
                        }
                    }
                }
                // Sorting the default view by ts puts the rows in time order, and an empty view
                // returns an empty list.
                dataTable.DefaultView.Sort = "ts asc";
                List<List<object>> result = new List<List<object>>();
                if (dataTable.DefaultView.Count == 0)
                    return result;
                result.Capacity = dataTable.DefaultView.Count;
                // The carry-over values start as the first sorted row without its ts. Entries
                // after the first are turned into strings, so a DBNull there becomes an empty
                // string.
                List<object> temporaryValues = new List<object>(LibUA.Core.ArrayHelper.SubArray(dataTable.DefaultView[0].Row.ItemArray, 1, columns.Count));

                for (int i = 1; i < temporaryValues.Count; i++)
                {
                    temporaryValues[i] = temporaryValues[i].ToString();
                }

                int nColumns = columns.Count + 1;
                for (int i = 0; i < dataTable.DefaultView.Count; i++)
                {
                    DataRowView view = dataTable.DefaultView[i];
                    List<object> temp = new List<object>();
                    for (int j = 1; j < nColumns; j++)
                    {
                        string itemString = view[j] as string;

                        // A null from the string cast means this column has no value in this
                        // second.
                        if (itemString == null)
                        {
                            if (columns[j - 1].IsDateTime)
                            {
                                // DateTime columns show the row's own second, rebuilt as ticks, in
                                // the project format.
                                DateTime timeStamp = new DateTime((long)view[0] * TimeSpan.TicksPerSecond);
                                itemString = timeStamp.ToString(dateFormat);
                            }
                            else
                            {
                                // Other columns repeat the value from the previous row, or an
                                // empty string. Example: tag A logged "1" at second 10 and tag B
                                // logged "5" at second 11 give rows ["1", ""] and ["1", "5"].
                                string sTemp = temporaryValues[j - 1] as string;
                                if (sTemp != null)
                                {
                                    itemString = sTemp;
                                }
                                else if (temporaryValues[j - 1] is DBNull || temporaryValues[j - 1] == null)
                                {
                                    itemString = "";
                                }
                                else
                                {
                                    itemString = temporaryValues[j - 1].ToString();
                                }
                            }
                        }
                        temp.Add(itemString);
                    }
                    // The row just built becomes the source for the next row's gaps.
                    temporaryValues = temp;
                    result.Add(temp);
                }
                return result;
#pragma warning restore CA1416 // Validar a compatibilidade da plataforma
#pragma warning restore VSTHRD110
            }
            catch
            {
                return new List<List<object>>();
            }
        }

        /// <summary>
        /// Removes the last occurrence of ' from a string when the occurrences of ' are not paired.
        /// </summary>
        /// <returns>the string without the unpaired '</returns>
        private string RemoveUnpairedQuote(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return text;
            // lastIdx holds the position of an open quote and goes back to -1 when its partner is
            // found, so after the loop it points at the last quote only when the count is odd.
            // Example: "a='b' c='" loses its third quote and becomes "a='b' c=".
            int idx = 0;
            int lastIdx = -1;
            while (idx < text.Length)
            {
                if (text[idx] == '\'')
                    lastIdx = lastIdx == -1 ? idx : -1;
                idx++;
            }
            if (lastIdx != -1)
                text = text.Remove(lastIdx, 1);
            return text;
        }

        /// <summary>
        /// Gets the tag values readed from the csv file based on the specified filter.
        /// </summary>
        /// <param name="filter">Filter to apply when reading the csv file</param>
        /// <returns>The list of tags retrieved from the csv file</returns>
        private List<List<object>> GetCsvValuesScreenTag(bool isCsvIgnoreHeader, string filter)
        {
            List<string[]> varType = new List<string[]>();
            List<string> columnNames = new List<string>();
            // Each column adds its type text with its date column setting, and its name without
            // double quotes, in column order. When CreateCsvColumns calls this, the columns have
            // just been cleared, so both lists are empty.
            foreach (DataGridColumn column in Columns)
            {
                varType.Add(new string[] { column.TypeColumn.ToString(), column.DateColumn });
                columnNames.Add(column.Name.Replace("\"", string.Empty));
            }
            var aux = new List<List<object>>();

            // Without a CSV configuration the result stays empty. Otherwise FileHelper reads
            // FullPath with the configured separator and reports problems through err.
            if (_csvconfig != null)
            {
                var err = "";
                aux = FileHelper.GetCsvValues(_csvconfig.FullPath, _csvconfig.Separator, isCsvIgnoreHeader, ref err, filter, varType, columnNames.ToArray(), false);

                // Only in runtime are the file's last-modified ticks stored, after an error-free
                // read. The error text is passed to UpdateTagError, which also runs when err is
                // empty.
                if (IsRuntime)
                {
                    if (string.IsNullOrEmpty(err))
                    {
                        var ticks = FileHelper.CheckCsvLastModified(_csvconfig.Path);
                        _csvconfig.CsvLastTicks = ticks;
                    }
                    UpdateTagError(err);
                }
            }

            return aux;
        }
    }
}
