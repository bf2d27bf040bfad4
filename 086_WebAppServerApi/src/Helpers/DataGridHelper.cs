/*
 * Builds the rows a data grid shows and picks the source by dgType: 3 reads a CSV file, 2 reads
 * history between two dates, and any other value runs the SQL query on the given connection. On
 * the query path the filter is appended as a WHERE clause, an ORDER BY is appended after it, and
 * tags in the final text are resolved before DatabaseManager reads the table. Column settings
 * arrive as delimited strings and are split into the shape each reader takes. UpdateTagError
 * writes the CSV reader's error text to a named tag.
 */
using Editors.PropertyObjects;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.Tag;
using System.Text.RegularExpressions;
using static System.String;

namespace WebAppServerApi.Helpers
{
    public class DataGridHelper
    {
        /// <summary>
        /// Method for get dataGrid values
        /// </summary>
        /// <param name="connectionItem">database connection</param>
        /// <param name="query">database query</param>
        /// <param name="filter">filter where clause</param>
        /// <param name="maxColumns">maximum number of columns shown in the grid </param>
        /// <param name="dgType">dataGrid type</param>
        /// <param name="offset">rows offset</param>
        /// <param name="startDate">start date if historical</param>
        /// <param name="endDate">end date if historical</param>
        /// <param name="dateTimeFields">database dateTime fields</param>
        /// <param name="csvPath">path to csv file</param>
        /// <param name="csvSeparator">csv separator</param>
        /// <param name="tagError">tag error on reading values</param>
        /// <param name="orderBy">order by</param>
        /// <param name="columnsInfo">columns info</param>
        /// <param name="headers">csv headers</param>
        /// <param name="isRelativePath">is relative path</param>
        /// <returns>database content</returns>
        public static List<List<object>> GetValues(string connectionItem, string query, string filter, int maxColumns, int dgType, int offset, string startDate, string endDate, string dateTimeFields, string csvPath, string csvSeparator, string tagError, string orderBy, string columnsInfo, string headers, string isRelativePath)
        {
            //dgType - 2 historical - 3 csv file

            //read csv file
            if (dgType == 3)
            {
                // Filled by GetCsvValues through ref. It is written to the error tag even when it
                // stays empty, which overwrites the tag's earlier value.
                string errorMsg = "";

                var colorders = new List<string[]>();
                // Quotes are removed before splitting on '|', so "\"A\"|\"B\"" gives A and B.
                // Empty entries are dropped.
                var headersArray = headers.Replace("\"", "").Split("|", StringSplitOptions.RemoveEmptyEntries);
                var columnsArray = columnsInfo.Split("|", StringSplitOptions.RemoveEmptyEntries);

                if (filter != null)
                {
                    filter = TagManager.UpdateTagsFromDataGridFilter(filter);
                }

                foreach (var column in columnsArray)
                {
                    // Each entry is read as comma-separated parts, and only the first two are kept
                    // as a pair. An entry with fewer than two parts throws
                    // IndexOutOfRangeException.
                    var array = column.Split(",", StringSplitOptions.RemoveEmptyEntries);
                    colorders.Add(new string[] { array[0], array[1] });
                }

                // bool.Parse accepts only true or false, in any case. Any other text, including an
                // empty string, throws FormatException.
                if (bool.Parse(isRelativePath))
                {
                    // Joined by plain concatenation, with no separator added between the two
                    // parts.
                    csvPath = Paths.ProjectPath + csvPath;
                }

                var values = FileHelper.GetCsvValues(csvPath, csvSeparator, false, ref errorMsg, filter, colorders, headersArray);

                UpdateTagError(tagError, errorMsg);

                return values;
            }
            
            // The CSV branch above needs no connection. Every other type returns an empty grid
            // when the connection is missing.
            if (string.IsNullOrEmpty(connectionItem))
                return new List<List<object>>();
            
            //read historical database
            if (dgType == 2)
            {
                //init dates
                DateTime start = DateTime.Now;
                DateTime end = DateTime.Now;

                // A value starting with '@' names a tag. If that tag is not a TagDateTime, the
                // date stays at DateTime.Now.
                if (startDate.StartsWith('@'))
                {
                    if (TagManager.GetITag(startDate) is TagDateTime t)
                    {
                        start = t.Value.ValueDateTime;
                    }
                }
                else
                {
                    // Digits are read as a tick count, so "0" gives DateTime.MinValue. Any other
                    // text goes through DateTime.Parse, which throws when it cannot read it.
                    start = long.TryParse(startDate, out long partitionKey) ? new DateTime(partitionKey) : DateTime.Parse(startDate);
                }

                if (endDate.StartsWith('@'))
                {
                    if (TagManager.GetITag(endDate) is TagDateTime t)
                    {
                        end = t.Value.ValueDateTime;
                    }
                }
                else
                {
                    // Same rules as for the start date.
                    end = long.TryParse(endDate, out long partitionKey) ? new DateTime(partitionKey) : DateTime.Parse(endDate);
                }

                // For history, connectionItem carries the column list rather than a connection,
                // and is split by GetDataGridColumnsFromString.
                return PropDataGridConfig.GetHistoryValues(start, end, offset, GetDataGridColumnsFromString(connectionItem));
            }

            if (!string.IsNullOrEmpty(query))
            {
                //query contains where?
                if (!string.IsNullOrEmpty(filter) && !query.ToUpper().Contains(" WHERE "))
                {
                    // Reached only when the query has no " WHERE " of its own. The check is done
                    // in upper case and needs spaces on both sides, so the filter is dropped for
                    // queries that already filter.
                    filter = TagManager.UpdateTagsFromDataGridFilter(filter);

                    if (query.TrimEnd().EndsWith(';'))
                    {
                        // Cuts at the last ';' so the clause lands inside the statement: "SELECT *
                        // FROM t;" becomes "SELECT * FROM t WHERE ...".
                        query = query[..query.LastIndexOf(';')];
                    }

                    query += " WHERE " + filter;

                }

                //add order by
                if (!string.IsNullOrEmpty(orderBy))
                {
                    if (orderBy.Contains("@") || orderBy.Contains("#"))
                    {
                        // An order-by containing '@' or '#' is treated as a tag name and replaced
                        // by that tag's string value. The casts throw if the tag is missing or is
                        // not a TagProperty.
                        orderBy = ((TagProperty)((AbstractTag)TagManager.GetRuntimeTagFromTagName(orderBy)).Value).ValueString;
                    }

                    // The tag may hold an empty string, in which case no ORDER BY is added.
                    if (!string.IsNullOrEmpty(orderBy))
                    {
                        query = query.TrimEnd();
                        if (query.EndsWith(';'))
                        {
                            query = query[..^1];
                        }

                        // Any "ORDER BY" already in the value is removed without regard to case,
                        // so "order by Name DESC" and "Name DESC" both append " ORDER BY Name
                        // DESC".
                        query += " ORDER BY " + Regex.Replace(orderBy, "ORDER BY", "", RegexOptions.IgnoreCase).Trim();
                    }
                }

                //update tags
                if (!string.IsNullOrEmpty(query))
                {
                    // Runs after WHERE and ORDER BY are appended, so tags anywhere in the
                    // assembled text are resolved.
                    query = TagManager.UpdateTagsFromDataGridFilter(query, false, false);
                }

                var dbManager = new DatabaseManager(connectionItem);
                if (dbManager != null)
                {
                    return dbManager.ReadTable(query, maxColumns, true, dateTimeFields);
                }
            }
            
            // Also returned when the query is empty.
            return new List<List<object>>();
        }

        /// <summary>
        /// Returns columns info list from string
        /// </summary>
        /// <param name="d">columns info string</param>
        /// <returns>columns info list</returns>
        private static List<DataGridColumn> GetDataGridColumnsFromString(object d)
        {
            var list = new List<DataGridColumn>();

            // Entries are separated by ';' and each is "name|visible". An entry without '|' throws
            // IndexOutOfRangeException, and visible text that is not true or false gives false.
            foreach (var column in ((string)d).Split(';'))
            {
                var arc = column.Split('|');
                var name = arc[0];
                var isVisible = arc[1];

                bool.TryParse(isVisible, out bool visible);

                // Only the name and visibility come from the text; the other arguments are fixed
                // as empty strings and 0.
                var c = new DataGridColumn("", "", name, 0, visible);

                list.Add(c);
            }

            return list;
        }

        /// <summary>
        /// Updates tag error
        /// </summary>
        /// <param name="tagError">tag error name</param>
        /// <param name="error">tag error value</param>
        public static void UpdateTagError(string tagError, string error)
        {
            if (string.IsNullOrEmpty(tagError)) return;

            // A leading '@' is removed, so "@Err" and "Err" address the same tag.
            var name = tagError.StartsWith('@') ? tagError[1..] : tagError;

            // While the viewer's tag manager runs, the tag is looked up there by name with key
            // byte 0; otherwise TagManager is used. A tag that is not found is skipped without
            // error.
            if (ViewerTagManager.IsRunning)
            {
                var key = new ServiceCommonTypes.Tags.TagKey(name, (byte)0);
                var at = ViewerTagManager.GetTagProperty(key);
                if (at != null)
                {
                    at.Value = error;
                }
            }
            else if (TagManager.GetRuntimeTagFromTagName(name) is ITag tm)
            {
                tm.Value.Value = error;
            }
        }
    }
}
