/*
 * Builds the table shown in a data grid from one of four sources, picked by the numeric type:
 * audit records, a database, history values or CSV data. It also makes the matching grid columns
 * and lists a table's column names. GetTable substitutes tags into the filter and sort order,
 * fetches rows as lists of objects, then rewrites date cells as local-time strings. CreateColumns
 * binds each grid column to a row position, so rows and _Columns must share the same order.
 * RemoveComments and GetSqlQuery turn a free SQL query into one line without comments before tag
 * values are put in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using ConfigSuite.ProjectSettings;
using Kernel.AppClient;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.Tag;
using DataGridTextColumn = System.Windows.Controls.DataGridTextColumn;

namespace Editors.PropertyObjects
{
    public partial class PropDataGridConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IScreenTagProperty
    {
        /// <summary>
        /// Returns an empty list for a free query, when no table is set, or when no database
        /// manager is available. The column names are the keys of the dictionary the manager
        /// returns.
        /// </summary>
        public List<string> GetColumnsName()
        {
            var query = _TableName;

            // For type 0 the table name is set from the audit database suffix, so it is never
            // empty in that branch.
            if (Type == 0)
            {
                Table = @"audit_" + _Db.GetSuffix(ProjectSettingsHandler.AuditDatabase);
            }
            else
            {
                if (IsFreeQuery)
                {
                    return new List<string>();
                }

                if (string.IsNullOrEmpty(Table))
                    return new List<string>();
            }

            // Read again after Table may have been reassigned above, so the lookup uses the
            // current name.
            query = _TableName;

            var database = GetDbManager();

            return database?.GetColumnsName(query).Keys.ToList() ?? new List<string>();
        }

        /// <summary>
        /// Builds one text column per entry of _Columns.
        /// </summary>
        public List<DataGridTextColumn> CreateColumns()
        {
            var ret = new List<DataGridTextColumn>();

            for (var i = 0; i < _Columns.Count; i++)
            {
                var col = _Columns[i];

                var column = new DataGridTextColumn();

                if (LanguageHelper.IsLanguageEnabled)
                {
                    column.Header = LanguageHelper.GetLanguageValue(col.OriginalHeader);
                }
                else
                {
                    column.Header = col.Header;
                }

                // Rows are List<object>, so the binding indexes by position: column i shows
                // element i of each row.
                column.Binding = new Binding("[" + i + "]");
                column.Width = col.Width;

                if (col.HideColumn)
                {
                    // Hidden columns keep their slot so later bindings still point at the right
                    // element.
                    column.Visibility = Visibility.Collapsed;
                }

                ret.Add(column);
            }

            return ret;
        }

        /// <summary>
        /// The filter and orderBy get tag values substituted with different flag pairs before use.
        /// Any _Type outside 1–3 falls through to the audit read.
        /// </summary>
        public List<List<object>> GetTable(string columns, string filter, ref Dictionary<string, DatabaseManager> usedDBs, string orderBy = "")
        {
            var result = new List<List<object>>();

            filter = TagManager.UpdateTagsFromDataGridFilter(filter, false, true);
            orderBy = TagManager.UpdateTagsFromDataGridFilter(orderBy, true, false);

            switch (_Type)
            {
                case 0:
                default:
                    result = ReadAudit(columns, filter);
                    break;
                case 1:
                    result = GetDbValuesScreenTag(filter, ref usedDBs, orderBy);
                    break;
                case 2:
                    // For history, the filter is not used; the rows come from the resolved start
                    // and end dates and the full column list.
                    var startDate = FilterDates.GetRealStartDate(this);
                    var endDate = FilterDates.GetRealEndDate(this);

                    result = GetHistoryValuesScreenTag(startDate, endDate, 0, _Columns.ToList());
                    break;
                case 3:
                    result = GetCsvValuesScreenTag(false, filter);
                    break;
            }

            // Indexes of the columns flagged as dates; cells there, or any DateTime cell, are
            // turned into display strings.
            var columnsDateTime = new List<int>();
            if (_Columns != null)
            {
                foreach (var dataGridColumn in _Columns)
                {
                    if (dataGridColumn.IsDateTime)
                    {
                        columnsDateTime.Add(_Columns.IndexOf(dataGridColumn));
                    }
                }
            }

            var culture = Thread.CurrentThread.CurrentCulture;
            // A "tt" AM/PM designator in the configured format makes the output use en-US, so the
            // designator prints in that culture.
            if (ProjectSettingsHandler.DateTimeFormatWithSeparator.IndexOf("tt", 0, ProjectSettingsHandler.DateTimeFormatWithSeparator.Length) != -1)
            {
                culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            }

            foreach (var obj in result)
            {
                for (var index = 0; index < obj.Count; index++)
                {
                    if (!columnsDateTime.Contains(index) && !(obj[index] is DateTime))
                        continue;

                    DateTime? date = null;

                    if (obj[index] is DateTime)
                    {
                        date = (DateTime) obj[index];
                    }
                    else if (long.TryParse(obj[index].ToString(), out var aux))
                    {
                        date = new DateTime(aux);
                    }

                    if (date.HasValue && date.HasValue)
                    {
                        // A value that equals the default DateTime after local conversion is shown
                        // as an empty cell.
                        if (date.Value.ToLocalTime() == new DateTime())
                        {
                            obj[index] = "";
                        }
                        else
                        {
                            obj[index] = date.Value.ToLocalTime().ToString(
                                ProjectSettingsHandler.DateFormat + " " +
                                ProjectSettingsHandler.TimeFormat,
                                culture);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads through the audit client when the viewer tag manager is running, otherwise through
        /// the audit helper.
        /// </summary>
        private List<List<object>> ReadAudit(string columns, string filter)
        {
            if (ViewerTagManager.IsRunning)
            {
                return AuditClient.Read(columns, filter);
            }

            return AuditHelper.Read(columns, filter);
        }

        /// <summary>
        /// Strips SQL comments and collapses line breaks and spaces into single spaces with a small
        /// state machine. State 0 is plain text, 1 and 2 are inside single- or double-quoted
        /// literals, 3 means one '-' is pending, 4 is a line comment and 5 a block comment. Worked
        /// example: "SELECT a -- x\nFROM t" becomes "SELECT a FROM t".
        /// </summary>
        private string RemoveComments(string sqlWithComments)
        {
            if (string.IsNullOrWhiteSpace(sqlWithComments))
            {
                return sqlWithComments;
            }

            // A text with no line break and no comment marker is returned unchanged.
            if (!sqlWithComments.Contains("--") && !sqlWithComments.Contains('\n') && !sqlWithComments.Contains("/*"))
            {
                return sqlWithComments;
            }

            var result = new StringBuilder();
            var currentChar = '\0';
            var curState = 0;
            var start = 0;
            var length = sqlWithComments.Length;

            // The whitespace check above guarantees a non-space character, so both trimming loops
            // stop.
            while (char.IsWhiteSpace(sqlWithComments[start]))
            {
                start++;
            }

            while (char.IsWhiteSpace(sqlWithComments[length - 1]))
            {
                length--;
            }

            for (var index = start; index < length; index++)
            {
                var character = sqlWithComments[index];

                switch (curState)
                {
                    case 0:
                        if (character == '\n' || character == '\r' || character == ' ')
                        {
                            if (currentChar != ' ')
                            {
                                result.Append(' ');
                                currentChar = ' ';
                            }

                            break;
                        }

                        if (character == '"')
                        {
                            curState = 2;
                        }
                        else if (character == '\'')
                        {
                            curState = 1;
                        }
                        else if (character == '*' && currentChar == '/')
                        {
                            result.Length--;
                            curState = 5;
                            break;
                        }
                        else if (character == '-')
                        {
                            curState = 3;
                            break;
                        }

                        result.Append(character);
                        currentChar = character;
                        break;
                    case 1:
                        // A quote preceded by a backslash does not close the literal; comment
                        // markers inside literals are copied as they are.
                        if (character == '\'' && currentChar != '\\')
                        {
                            curState = 0;
                        }

                        result.Append(character);
                        currentChar = character;
                        break;
                    case 2:
                        if (character == '"' && currentChar != '\\')
                        {
                            curState = 0;
                        }

                        result.Append(character);
                        currentChar = character;
                        break;
                    case 3:
                        if (character == '-')
                        {
                            curState = 4;
                            break;
                        }

                        // A single '-' was not a comment, so it is written back together with the
                        // character after it.
                        result.Append('-');
                        result.Append(character);
                        currentChar = character;
                        curState = 0;
                        break;
                    case 4:
                        // Everything up to the newline is dropped; the newline itself becomes at
                        // most one space.
                        if (character != '\n')
                        {
                            break;
                        }

                        if (currentChar != ' ')
                        {
                            result.Append(' ');
                            currentChar = character;
                        }

                        curState = 0;
                        break;
                    case 5:
                        if (currentChar == '*' && character == '/')
                        {
                            // At the end of a block comment, the last character actually written
                            // is restored, so space collapsing goes on from the real output.
                            currentChar = result.Length == 0 ? '\0' : result[result.Length - 1];
                            curState = 0;
                            break;
                        }

                        if (character != '\n')
                        {
                            currentChar = character;
                            break;
                        }

                        if (currentChar != ' ')
                        {
                            result.Append(' ');
                            currentChar = ' ';
                        }

                        break;
                }
            }

            // Drops a trailing space left by a final comment or line break.
            if (currentChar == ' ' && result.Length != 0)
            {
                result.Length--;
            }

            return result.ToString();
        }

        /// <summary>
        /// Comments are removed before and after the tag and screen-tag substitutions, so line
        /// breaks or comment markers brought in by substituted values are also stripped.
        /// </summary>
        private string GetSqlQuery()
        {
            var sqlQuery = RemoveComments(_SqlQuery);

            sqlQuery = UpdateScreenTagFreeQuery(sqlQuery);

            sqlQuery = TagManager.UpdateTagsFromDataGridFilter(sqlQuery, false, true);

            return RemoveComments(sqlQuery);
        }
    }
}
