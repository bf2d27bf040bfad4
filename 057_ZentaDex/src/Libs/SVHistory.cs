/*
 * Exposes static history functions to scripts: loading history into a tag, reading tag history,
 * exporting it to text files, and creating or editing history definitions. Almost every operation
 * checks Kernel.Tag.ViewerTagManager.IsRunning. When it is running, the call is forwarded to
 * Kernel.AppClient.HistoryClientHelper; otherwise local code handles it. Locally, history reads
 * and the load-to-tag request go through delegates kept in three static fields, which callers must
 * register first. Until then, getTagHistory and getTagsHistory return null and LoadHistoryToTag
 * validates its input but invokes nothing. The export paths collect lines through
 * GetTagsByTimestamp or getTagHistoric, replace the target file, and log failures through
 * RuntimeLogger instead of throwing them.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaDex;
using System.IO;
using ZentaDex.Libs;
using WPFHelpers.History;
using System.Globalization;

namespace ZentaDex.Libs
{
    /// <summary>
    /// Only static members are declared, so the class is used through its type name and is never
    /// instantiated.
    /// </summary>
    [BriteDex]
    public abstract class SVHistory
    {
        /// <summary>
        /// Validates the request, then hands it to the registered LoadHistoryToTagHandler. When the
        /// viewer is running, the whole request goes to the client helper and none of the checks
        /// below run. Checks happen in this order: source tag, target tag, date, day count, value
        /// count. The first failure logs an error and returns. For every parameter check, the
        /// parameter's name is inserted into the same localized message.
        /// </summary>
        [DrasaLin("void LoadHistoryToTag(string startDate, int daysCount, string sourceTagName, string targetTagName, long numberOfValues)", "ZentaDex_RENRIVANHistory_LoadHistoryToTag1")]
        public static void LoadHistoryToTag(string startDate, int daysCount, string sourceTagName, string targetTagName, long numberOfValues)
        {   
            // In viewer mode the client helper receives the raw strings, so it does its own
            // validation.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                Kernel.AppClient.HistoryClientHelper.LoadHistoryToTag(startDate, daysCount, sourceTagName, targetTagName, numberOfValues);
                return;
            }

            // Any '@' characters in the name are stripped and a single leading '@' is added. So
            // "Pump1", "@Pump1" and "@@Pump1" all resolve to "@Pump1".
            Kernel.Tag.ITypeString inTag = Kernel.Tag.TagManager.GetRuntimeTagFromTagName("@" + sourceTagName.Replace(new string('@',1), ""));

            // The source must resolve to an ITag, otherwise an error is logged. inTag is then
            // reassigned and from then on holds the target, which is what is passed on.
            if (inTag == null || !(inTag is Kernel.Tag.ITag))
            {
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.FUNCTION, ConfigSuite.Internationalization.StringTable.ZentaDex_RENRIVANHistory_LoadHistoryToTag1_TagError);
                return;
            }

            if (inTag != null && inTag is Kernel.Tag.ITag)
            {
                // The target name is normalized with the same '@' rule as the source.
                inTag = Kernel.Tag.TagManager.GetRuntimeTagFromTagName("@" + targetTagName.Replace(new string('@',1), ""));

                if(inTag == null)
                {
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.FUNCTION, ConfigSuite.Internationalization.StringTable.ZentaDex_RENRIVANHistory_LoadHistoryToTag1_TagError);
                    
                    return;
                }

                // The target may be a scalar ITag or a Vector1Dim; any other resolved tag type
                // gets a separate type error.
                if(!(inTag is Kernel.Tag.ITag) && !(inTag is Kernel.Tag.Vector1Dim))
                {
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.FUNCTION, ConfigSuite.Internationalization.StringTable.ZentaDex_RENRIVANHistory_LoadHistoryToTag1_TagTypeError);
                    return;
                }
            }

            // The start date must match either the project date format or the date-time format;
            // see tryParseDate.
            System.DateTime? date = tryParseDate(startDate);
            if(!date.HasValue)
            {
                string messageError = string.Format(ConfigSuite.Internationalization.StringTable.ZentaDex_RENRIVANHistory_LoadHistoryToTag1_ParamError, "startDate");
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.FUNCTION, messageError);
                return;
            }

            // A daysCount of zero or below is rejected. A daysCount of 1 or more is passed on
            // unchanged.
            if (daysCount <= 0)
            {
                 string messageError = string.Format(ConfigSuite.Internationalization.StringTable.ZentaDex_RENRIVANHistory_LoadHistoryToTag1_ParamError, "daysCount");
                 Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.FUNCTION, messageError);
                return;
            }

            if(numberOfValues < 1)
            {
                string messageError = string.Format(ConfigSuite.Internationalization.StringTable.ZentaDex_RENRIVANHistory_LoadHistoryToTag1_ParamError, "numberOfValues");
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.FUNCTION, messageError);
                return;
            }

            // The handler receives the source name as the caller's original string, not a resolved
            // tag, and it receives the resolved target tag object.
            InvokeOnLoadHistoryToTagHandlerHist(date.Value, daysCount, sourceTagName, numberOfValues, inTag);
        }

        /// <summary>
        /// Holds the load-to-tag callbacks. It is written only through the compare-exchange loops
        /// below, so concurrent registrations do not overwrite each other.
        /// </summary>
        private static LoadHistoryToTagHandler LoadHistoryToTagHandlerHist;
        /// <summary>
        /// Method to register the callback for <see cref="LoadHistoryToTag"/>.
        /// </summary>
        /// <param name="handler">The callback to call when <see cref="LoadHistoryToTag"/> is called.</param>
        public static void RegisterOnLoadHistoryToTag(LoadHistoryToTagHandler handler)
        {
            // a previously subscribed instance of the same method is removed before subscribing again
            if (LoadHistoryToTagHandlerHist != null)
            {
                UnregisterOnLoadHistoryToTag(handler);
            }

            RegisterOnLoadHistoryToTagInternal(handler);
        }

        /// <summary>
        /// The "internal" version of <see cref="RegisterOnLoadHistoryToTag"/> which just subscribes the callback.
        /// </summary>
        /// <param name="handler"></param>
        private static void RegisterOnLoadHistoryToTagInternal(LoadHistoryToTagHandler handler)
        {
            // The loop is lock-free. It reads the current delegate, builds a combined one, and
            // publishes it only if the field still holds the value it read. If another thread
            // changed the field in between, CompareExchange returns that newer value and the loop
            // retries with it.
            LoadHistoryToTagHandler initial, computed, value;
            initial = LoadHistoryToTagHandlerHist;
            do
            {
                value = initial;
                computed = (LoadHistoryToTagHandler)System.Delegate.Combine(value, handler);
                initial = System.Threading.Interlocked.CompareExchange(ref LoadHistoryToTagHandlerHist, computed, value);
            } while (value != initial);
        }

        private static void UnregisterOnLoadHistoryToTagInternal(LoadHistoryToTagHandler handler)
        {
            LoadHistoryToTagHandler initial, computed, value;
            initial = LoadHistoryToTagHandlerHist;
            do
            {
                value = initial;
                // Delegate.Remove returns null once the last callback is taken out, so the field
                // goes back to null.
                computed = (LoadHistoryToTagHandler)System.Delegate.Remove(value, handler);
                initial = System.Threading.Interlocked.CompareExchange(ref LoadHistoryToTagHandlerHist, computed, value);
            } while (value != initial);
        }

        /// <summary>
        /// Method to unregister the callback for <see cref="LoadHistoryToTag"/>.
        /// </summary>
        /// <param name="handler">The previously subscribed callback that should not be called anymore.</param>
        public static void UnregisterOnLoadHistoryToTag(LoadHistoryToTagHandler handler)
        {
            if (LoadHistoryToTagHandlerHist == null)
                return;

            // Walks a snapshot of the invocation list and compares the target methods. A removal
            // is attempted once for each entry whose method matches the handler's method.
            System.Delegate[] flst = LoadHistoryToTagHandlerHist.GetInvocationList();
            for (int count = 0; count < flst.Length; ++count)
            {
                if (flst[count].Method == handler.Method)
                    UnregisterOnLoadHistoryToTagInternal(handler);
            }
        }

        static void InvokeOnLoadHistoryToTagHandlerHist(System.DateTime startPoint, int daysCount, object sourceTag, long numberOfValues, object targTag)
        {
            // The field is copied into a local first. A concurrent unregistration can then set the
            // field to null without breaking the null check and the call that follows.
            var eventCopy = LoadHistoryToTagHandlerHist;
            if (eventCopy != null)
            {
                // The handler's parameters are typed, so the object arguments are cast back. The
                // source is cast to string and the target to ITypeString.
                eventCopy.Invoke(startPoint, daysCount, (string)sourceTag, numberOfValues, (Kernel.Tag.ITypeString)targTag);
                return;
            }
        }

        /// <summary>
        /// Holds the single-tag history callbacks. Register and unregister use the same
        /// compare-exchange pattern as the load-to-tag field.
        /// </summary>
        private static GetHistoryHandler GetHistoryHandlerHist;

        /// <summary>
        /// Method to register the callback for <see cref="getTagHistory"/>.
        /// </summary>
        /// <param name="handler">The callback to call when <see cref="getTagHistory"/> is called.</param>
        public static void RegisterGetHistory(GetHistoryHandler handler)
        {
            // a previously subscribed instance of the same method is removed before subscribing again
            if (GetHistoryHandlerHist != null)
            {
                UnregisterGetHistory(handler);
            }

            RegisterGetHistoryInternal(handler);
        }

        /// <summary>
        /// The "internal" version of <see cref="RegisterGetHistory"/> which just subscribes the callback.
        /// </summary>
        /// <param name="handler"></param>
        private static void RegisterGetHistoryInternal(GetHistoryHandler handler)
        {
            GetHistoryHandler initial, computed, value;
            initial = GetHistoryHandlerHist;
            do
            {
                value = initial;
                computed = (GetHistoryHandler)System.Delegate.Combine(value, handler);
                initial = System.Threading.Interlocked.CompareExchange(ref GetHistoryHandlerHist, computed, value);
            } while (value != initial);
        }

        private static void UnregisterGetHistoryInternal(GetHistoryHandler handler)
        {
            GetHistoryHandler initial, computed, value;
            initial = GetHistoryHandlerHist;
            do
            {
                value = initial;
                computed = (GetHistoryHandler)System.Delegate.Remove(value, handler);
                initial = System.Threading.Interlocked.CompareExchange(ref GetHistoryHandlerHist, computed, value);
            } while (value != initial);
        }

        /// <summary>
        /// Method to unregister the callback for <see cref="getTagHistory"/>.
        /// </summary>
        /// <param name="handler">The previously subscribed callback that should not be called anymore.</param>
        public static void UnregisterGetHistory(GetHistoryHandler handler)
        {
            if (GetHistoryHandlerHist == null)
                return;

            System.Delegate[] flst = GetHistoryHandlerHist.GetInvocationList();
            for (int count = 0; count < flst.Length; ++count)
            {
                if (flst[count].Method == handler.Method)
                    UnregisterGetHistoryInternal(handler);
            }
        }

        /// <summary>
        /// Retrieves the historic values of a tag through the registered callback.
        /// </summary>
        /// <param name="tagName">name of the input tag.</param>
        /// <param name="start">start of the period to retrieve historic values from.</param>
        /// <param name="end">end of the period.</param>
        /// <param name="interval">minimum time (in millisseconds) between historic samples. 
        /// A value of zero or less returns all samples.</param>
        public static Kernel.History.HistoryItem[] getTagHistory(string tagName, System.DateTime start, System.DateTime end, long interval)
        {
            // Returns null when no callback is registered or the tag name is null or empty. If
            // several callbacks are subscribed, all of them run and the value returned is the one
            // from the last callback.
            if (GetHistoryHandlerHist != null && !string.IsNullOrEmpty(tagName))
            {
                return GetHistoryHandlerHist.Invoke(tagName, start, end, interval);
            }
            return null;
        }

        /// <summary>
        /// Holds the multi-tag history callbacks and is maintained the same way as the other two
        /// delegate fields.
        /// </summary>
        private static GetHistorisHandler GetHistoriesHandlerHist;
        /// <summary>
        /// Method to register the callback for <see cref="getTagsHistory"/>.
        /// </summary>
        /// <param name="handler">The callback to call when <see cref="getTagsHistory"/> is called.</param>
        public static void RegisterGetHistories(GetHistorisHandler handler)
        {
            // a previously subscribed instance of the same method is removed before subscribing again
            if (GetHistoriesHandlerHist != null)
            {
                UnregisterGetHistories(handler);
            }

            RegisterGetHistoriesInternal(handler);
        }

        /// <summary>
        /// The "internal" version of <see cref="RegisterGetHistories"/> which just subscribes the callback.
        /// </summary>
        /// <param name="handler"></param>
        private static void RegisterGetHistoriesInternal(GetHistorisHandler handler)
        {
            GetHistorisHandler initial, computed, value;
            initial = GetHistoriesHandlerHist;
            do
            {
                value = initial;
                computed = (GetHistorisHandler)System.Delegate.Combine(value, handler);
                initial = System.Threading.Interlocked.CompareExchange(ref GetHistoriesHandlerHist, computed, value);
            } while (value != initial);
        }

        private static void UnregisterGetHistoriesInternal(GetHistorisHandler handler)
        {
            GetHistorisHandler initial, computed, value;
            initial = GetHistoriesHandlerHist;
            do
            {
                value = initial;
                computed = (GetHistorisHandler)System.Delegate.Remove(value, handler);
                initial = System.Threading.Interlocked.CompareExchange(ref GetHistoriesHandlerHist, computed, value);
            } while (value != initial);
        }

        /// <summary>
        /// Method to unregister the callback for <see cref="getTagsHistory"/>.
        /// </summary>
        /// <param name="handler">The previously subscribed callback that should not be called anymore.</param>
        public static void UnregisterGetHistories(GetHistorisHandler handler)
        {
            if (GetHistoriesHandlerHist == null)
                return;

            System.Delegate[] flst = GetHistoriesHandlerHist.GetInvocationList();
            for (int count = 0; count < flst.Length; ++count)
            {
                if (flst[count].Method == handler.Method)
                    UnregisterGetHistoriesInternal(handler);
            }
        }

        /// <summary>
        /// Retrieves the historic values of several tags through the registered callback.
        /// </summary>
        /// <param name="tagsName">names of the input tags.</param>
        /// <param name="start">start of the period to retrieve historic values from.</param>
        /// <param name="end">end of the period.</param>
        /// <param name="interval">minimum time (in millisseconds) between historic samples. 
        /// A value of zero or less returns all samples.</param>
        public static Kernel.History.HistoryItem[] getTagsHistory(List<string> tagsName, System.DateTime start, System.DateTime end, long interval)
        {
            // A null tag list or a missing callback returns null. An empty list is still passed on
            // to the callback.
            if (GetHistoriesHandlerHist != null && tagsName != null)
            {
                return GetHistoriesHandlerHist.Invoke(tagsName, start, end, interval);
            }
            return null;
        }

        /// <summary>
        /// Forwards to the full overload with downloadWeb set to false.
        /// </summary>
        [DrasaLin("void ExportTagsByTimestamp(string filePath, List<string> headers, List<string> tags, DateTime startDate, DateTime endDate, string filterTag, string filterValue, long tsOffset)", "SVFunctionLibrary_SVHistory_ExportTagsByTimestamp1")]
        public static void ExportTagsByTimestamp(string filePath, List<string> headers, List<string> tags, System.DateTime startDate, System.DateTime endDate, string filterTag, string filterValue, long tsOffset)
        {
            ExportTagsByTimestamp(filePath, headers, tags, startDate, endDate, filterTag, filterValue, tsOffset, false);
        }

        [DrasaLin("void ExportTagsByTimestamp(string filePath, List<string> headers, List<string> tags, DateTime startDate, DateTime endDate, string filterTag, string filterValue, long tsOffset, bool downloadWeb)", "SVFunctionLibrary_SVHistory_ExportTagsByTimestamp2")]
        public static void ExportTagsByTimestamp(string filePath, List<string> headers, List<string> tags, System.DateTime startDate, System.DateTime endDate, string filterTag, string filterValue, long tsOffset, bool downloadWeb)
        {
            try
            {
                // GetTagsByTimestamp catches and logs its own exceptions. On failure it returns
                // whatever lines it had gathered, possibly only the header.
                List<string> list = GetTagsByTimestamp(headers, tags, startDate, endDate, filterTag, filterValue, tsOffset);
                if (list == null || list.Count == 0) // There are no values in the period
                {
                    return;
                }

                // The existing file is deleted only after data is known to exist. An empty period
                // therefore leaves any earlier export untouched.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                // CreateText writes UTF-8 text, and disposing the writer flushes and closes the
                // file before the method returns.
                using (StreamWriter newTask = File.CreateText(filePath))
                {
                    list.ForEach(line => newTask.WriteLine(line));
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from file access are logged with the same export message used by
                // GetTagsByTimestamp.
                string msg = string.Format(ConfigSuite.Internationalization.StringTable.ExportTagsByTimestamp_Exception, ex.Message);
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.FUNCTION, msg);
            }
        }

        /// <summary>
        /// Builds delimited text lines, one per timestamp, for several tags. Line one is the joined
        /// header list, if there is one. The rows are merged from all tags' history on a
        /// timestamp-keyed DataTable, sorted, optionally filtered, filled forward, and thinned by
        /// interval. Here interval is in milliseconds.
        /// </summary>
        public static List<string> GetTagsByTimestamp(List<string> headers, List<string> tags, System.DateTime startDate, System.DateTime endDate, string filterTag, string filterValue, long interval)
        {
            List<string> list = new List<string>();

            try
            {
                // The header line is written only when headers are provided. It is independent of
                // the data columns, so the caller must keep header order in step with the tag
                // order.
                if (headers != null && headers.Count != 0)
                {
                    string headerLine = string.Join(ConfigSuite.ProjectSettings.ProjectSettingsHandler.ExportSeparator, headers);
                    list.Add(headerLine);
                }

                // Making "ts" the primary key lets Rows.Find merge values from different tags that
                // share the same timestamp into one row.
                System.Data.DataTable dt = new System.Data.DataTable();
                var column = dt.Columns.Add("ts", typeof(System.DateTime));
                dt.PrimaryKey = new System.Data.DataColumn[1] { column };

                // One request fetches history for all tags, and the items are split per tag below.
                // The interval is also handed to the history source here.
                Kernel.History.HistoryItem[] history = getTagsHistoric(tags, startDate, endDate, (int)interval);
                if (history == null)
                {
                    return list;
                }

                List<string> tagsName = new List<string>();

                for (int i = 0; i < tags.Count; i++)
                {
                    // The position suffix keeps column names unique even when the same tag appears
                    // twice. For example, tags ["A","B","A"] become A_0, B_1 and A_2.
                    string itemName = tags[i] + "_" + i;
                    // The filter refers to a tag by its plain name, so it is rewritten to that
                    // tag's column name. If the tag is listed more than once, the last matching
                    // column is used.
                    if (tags[i] == filterTag)
                        filterTag = itemName;
                    tagsName.Add(itemName);
                    // Tag names are compared in upper case, so history item names that differ from
                    // the requested name only in case still match.
                    var items = history.Where(h => h.TagName.ToUpper() == tags[i].ToUpper()).ToArray();
                    if (items != null && items.Length != 0)
                    {
                        // A column is added only for tags that have at least one item. Tags with
                        // no data produce no column in the output.
                        dt.Columns.Add(itemName);
                        foreach (var item in items)
                        {
                            var ts = item.Timestamp;
                            // If another tag already created a row for this timestamp, the value
                            // is written into that row. Otherwise a new row is created.
                            var row = dt.Rows.Find(ts);
                            if (row != null)
                            {
                                row[itemName] = item.Value;
                            }
                            else
                            {
                                var newRow = dt.NewRow();
                                newRow["ts"] = ts;
                                newRow[itemName] = item.Value;
                                dt.Rows.Add(newRow);
                            }
                        }
                    }
                }

                // No tag returned any item in the period, so only the header line (if any) is
                // returned.
                if (dt.Rows.Count == 0) // There are no values in the period
                {
                    return list;
                }

                // DefaultView carries both the sort and the filter, and ToTable below applies both
                // at once.
                dt.DefaultView.Sort = "ts asc";

                // The filter is applied only when both a filter tag and a value are given. The
                // comparison is case-insensitive because CaseSensitive is off.
                if (!string.IsNullOrEmpty(filterTag) && !string.IsNullOrEmpty(filterValue)) // filter
                {
                    dt.CaseSensitive = false;
                    // Single quotes in the value are doubled so the value stays inside the quoted
                    // literal of the filter expression. For example, O'Neil becomes 'O''Neil'.
                    dt.DefaultView.RowFilter = filterTag + " = '" + filterValue.Replace("'", "''") + "'";
                }

                // ToTable copies the sorted and filtered rows into a new table, with "ts" as the
                // first column.
                var newDataTable = dt.DefaultView.ToTable();

                // Starts the fill-forward buffer from the first row. Dates use the project
                // date-time format and other fields use ToString. If no row passed the filter, the
                // buffer is empty and the loop below does not run.
                string[] headerInvariant = newDataTable.Rows.Count > 0 ? newDataTable.Rows[0].ItemArray.Select(field => field is System.DateTime ? ((System.DateTime)field).ToString(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator) : field.ToString()).ToArray() : new string[0];

                // Starting from DateTime.MinValue (zero ticks) makes the first row's difference
                // equal its full tick count, so the first row is always kept.
                System.DateTime prevTs = System.DateTime.MinValue;

                // Converts milliseconds to DateTime ticks, since one millisecond is 10,000 ticks
                // of 100 ns. For example, 1000 ms becomes 10,000,000 ticks, which is one second.
                // Zero or a negative value keeps every row.
                interval = interval * 10000;

                for (int i = 0; i < newDataTable.Rows.Count; i++)
                {
                    System.Data.DataRow row = newDataTable.Rows[i];
                    // The view was built with "ts" as the first column, so index 0 is the row's
                    // timestamp.
                    System.DateTime currentTs = (System.DateTime)row.ItemArray[0];

                    // groups by interval
                    var tick1 = currentTs.Ticks;
                    var tick2 = prevTs.Ticks;
                    long diffTick = tick1 - tick2;
                    // An empty cell, including DBNull whose text is empty, takes the value at the
                    // same position in the previous row. So a tag that did not change at this
                    // timestamp repeats its last known value. Empty cells in the first row stay
                    // empty.
                    string[] rowValues = row.ItemArray.Select((field, index) => field is System.DateTime ? ((System.DateTime)field).ToString(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator) : (!string.IsNullOrEmpty(field.ToString()) ? field.ToString() : headerInvariant[index])).ToArray();
                    string rowLine = string.Join(ConfigSuite.ProjectSettings.ProjectSettingsHandler.ExportSeparator, rowValues);
                    // The buffer is updated for every row, including rows skipped by the interval.
                    // This way the filled values always come from the row just before.
                    headerInvariant = rowValues;

                    // A row is kept only when at least interval has passed since the last kept
                    // row. With 1000 ms and rows at 0 s, 0.4 s and 1.1 s, the first row is kept
                    // and the second is skipped (4,000,000 < 10,000,000 ticks). The third is kept
                    // because it is 11,000,000 ticks after the first.
                    if (diffTick >= interval)
                    {
                        prevTs = currentTs;
                        list.Add(rowLine);
                    }
                }
            }
            catch (System.Exception ex)
            {
                string msg = string.Format(ConfigSuite.Internationalization.StringTable.ExportTagsByTimestamp_Exception, ex.Message);
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.FUNCTION, msg);
            }
            // The list is returned even after an exception, holding the lines gathered up to that
            // point.
            return list;
        }

        /// <summary>
        /// Builds a dictionary keyed by timestamp, where each value maps a tag name to a value
        /// string. Each entry in tags is expanded into all its member tags, and every member's full
        /// history is merged in. A null list logs an error and returns null. An empty list returns
        /// an empty dictionary.
        /// </summary>
        public static Dictionary<System.DateTime, Dictionary<string, string>> createDicHistByTs(List<string> tags, System.DateTime startDate, System.DateTime endDate, long tsOffset)
        {
            Dictionary<System.DateTime, Dictionary<string, string>> dic = new Dictionary<System.DateTime, Dictionary<string, string>>();

            if (tags != null)
            {
                foreach (var tagGroup in tags)
                {
                    // The member list comes from the viewer's tag manager when the viewer runs,
                    // and from the local tag manager otherwise.
                    var membersTag = Kernel.Tag.ViewerTagManager.IsRunning ? Kernel.Tag.ViewerTagManager.GetTagAllMembers(tagGroup) : Kernel.Tag.TagManager.GetTagAllMembers(tagGroup);
                    foreach (var tag in membersTag)
                    {
                        // Every member writes into the same dictionary, so tags sharing a
                        // timestamp end up in one inner dictionary.
                        GetHistoryFromTag(dic, tag, startDate, endDate, tsOffset);
                    }
                }
            }
            else
            {
                var msgWarn = string.Format(ConfigSuite.Internationalization.StringTable.ExportTagsByTimestamp_WrongParameter, nameof(tags));
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.FUNCTION, msgWarn);
                return null;
            }

            return dic;
        }

        private static void GetHistoryFromTag(Dictionary<System.DateTime, Dictionary<string, string>> dic, object tag, System.DateTime startDate, System.DateTime endDate, long tsOffset)
        {
            // An interval of 0 asks for every stored sample in the period.
            var items = getTagHistoric((string)tag, startDate, endDate, 0);
            // The merge into the shared dictionary, including how tsOffset shifts or groups
            // timestamps, is done by HistoryHelper.UpdateDicHistByTs.
            WPFHelpers.History.HistoryHelper.UpdateDicHistByTs(dic, (string)tag, items, tsOffset);
        }

        /// <summary>
        /// Parses with the project date format first and then with the date-time format, both in
        /// the invariant culture. If both attempts throw, including for a null string, the result
        /// stays null, which callers treat as invalid input.
        /// </summary>
        public static System.DateTime? tryParseDate(string date)
        {
            System.DateTime? result = null;

            string format = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat;

            try
            {
                result = System.DateTime.ParseExact(date, format, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (System.Exception)
            {
                // Input that does not match the date-only format gets a second chance as a full
                // date-time.
                format = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator;

                try
                {
                    result = System.DateTime.ParseExact(date, format, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (System.Exception)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Exports a tag's entire history, from its earliest stored date up to now, into a text
        /// file. The checks below log a localized error and return false on failure. Once they
        /// pass, the work is done by the four-argument overload.
        /// </summary>
        [DrasaLin("bool ExportTagHistoric(string tagName, string filePath)", "SVFunctionLibrary_SVHistory_ExportTagHistoric")]
        public static bool ExportTagHistoric(string tagName, string filePath)
        {
            // Empty strings are rejected here. The checks are nested, so the tag name is checked
            // before the file path.
            if (tagName != "")
            {
                if (filePath != "")
                {
                    // Only the file name part of the path is matched against the path syntax
                    // expression; directory parts are not checked here.
                    if (Kernel.Helpers.RegularExpressions.ValidPathSintax.IsMatch(Kernel.Helpers.Paths.GetNameFromPath(filePath)))
                    {
                        // Dots and square brackets are removed before checking, so member and
                        // array forms such as "Tank.Level" or "Arr[3]" pass as long as their other
                        // characters are valid tag characters.
                        string tagNameFix = tagName.Replace(".", "").Replace("[", "").Replace("]", "");
                        if (!tagNameFix.Any((c) => { return !Kernel.Tag.TagManager.IsValidTagChar(c); }))
                        {
                            try
                            {
                                System.DateTime firstHistoricDate;
                                // In viewer mode the client helper provides the earliest date.
                                // Locally it is derived from the history file names by
                                // getFirstHistoricDate.
                                if (Kernel.Tag.ViewerTagManager.IsRunning)
                                {
                                    firstHistoricDate = Kernel.AppClient.HistoryClientHelper.GetFirstHistoricDate(tagName);
                                }
                                else
                                {
                                    firstHistoricDate = getFirstHistoricDate(tagName);
                                }

                                // The end is the local time at the moment of the call.
                                System.DateTime endDate = System.DateTime.Now;
                                
                                return ExportTagHistoric(tagName, filePath, firstHistoricDate, endDate);
                            }
                            catch (System.Exception ex)
                            {
                                Kernel.Messages.MessageData messageData = new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.SVHistory_ExportTagHistoric_Error, ex.Message), "SVHistory.ExportTagHistoric");
                                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, messageData);
                                return false;
                            }
                        }
                        else
                        {
                            Kernel.Messages.MessageData messageData = new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.SVHistory_ExportTagHistoric_Invalid_Fields_Error, "tag name"), "SVHistory.ExportTagHistoric");
                            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, messageData);
                            return false;
                        }
                    }
                    else
                    {
                        Kernel.Messages.MessageData messageData = new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.SVHistory_ExportTagHistoric_Invalid_Fields_Error, "file path"), "SVHistory.ExportTagHistoric");
                        Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, messageData);
                        return false;
                    }
                }
                else
                {
                    // Blank fields are logged with an empty argument array because that message
                    // has no placeholders.
                    Kernel.Messages.MessageData messageData = new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.SVHistory_ExportTagHistoric_Blank_Fields_Error, new object[] { }), "SVHistory.ExportTagHistoric");
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, messageData);
                }
            }
            else
            {
                Kernel.Messages.MessageData messageData = new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.SVHistory_ExportTagHistoric_Blank_Fields_Error, new object[] { }), "SVHistory.ExportTagHistoric");
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, messageData);
            }

            return false;
        }

        /// <summary>
        /// Same validation as the two-argument overload, then writes one line per history item
        /// between startDate and endDate. Items are formatted by getTxtFormat. Any exception is
        /// logged and false is returned.
        /// </summary>
        [DrasaLin("bool ExportTagHistoric(string tagName, string filePath,  DateTime startDate, DateTime endDate)", "SVFunctionLibrary_SVHistory_ExportTagHistoric1")]
        public static bool ExportTagHistoric(string tagName, string filePath, System.DateTime startDate, System.DateTime endDate)
        {
            if (tagName != "")
            {
                if (filePath != "")
                {
                    if (Kernel.Helpers.RegularExpressions.ValidPathSintax.IsMatch(Kernel.Helpers.Paths.GetNameFromPath(filePath)))
                    {
                        string tagNameFix = tagName.Replace(".", "").Replace("[", "").Replace("]", "");
                        if (!tagNameFix.Any((c) => { return !Kernel.Tag.TagManager.IsValidTagChar(c); }))
                        {
                            try
                            {
                                // Reads with interval 0 and keeps only items whose name exactly
                                // matches tagName; see getTagHistoric.
                                var history = getTagHistoric(tagName, startDate, endDate);
                                // The old file is removed before writing, so the result contains
                                // only this export.
                                if (System.IO.File.Exists(filePath))
                                {
                                    System.IO.File.Delete(filePath);
                                }
                                using (StreamWriter newTask = System.IO.File.CreateText(filePath))
                                {
                                    // The loop relies on items being in ascending time order. It
                                    // stops at the first item past endDate, and any later item is
                                    // not written.
                                    for (int i = 0; i < history.Length; i++)
                                    {
                                        var item = history[i];
                                        var itemTs = item.Timestamp;
                                        long itemTsTicks = itemTs.Ticks;
                                        // An item exactly at endDate is still written.
                                        if (itemTsTicks.CompareTo(endDate.Ticks) > 0)
                                        {
                                            break;
                                        }
                                        // Only items strictly after startDate are written, so an
                                        // item exactly at startDate is left out.
                                        if (itemTsTicks.CompareTo(startDate.Ticks) > 0)
                                        {
                                            newTask.WriteLine(item.getTxtFormat());
                                        }
                                    }
                                }
                                // Returns true once the file is written, even if no item fell
                                // inside the range and the file is empty.
                                return true;
                            }
                            catch (System.Exception ex)
                            {
                                Kernel.Messages.MessageData messageData = new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.SVHistory_ExportTagHistoric_Error, ex.Message), "SVHistory.ExportTagHistoric");
                                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, messageData);
                                return false;
                            }
                        }
                        else
                        {
                            Kernel.Messages.MessageData messageData = new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.SVHistory_ExportTagHistoric_Invalid_Fields_Error, "tag name"), "SVHistory.ExportTagHistoric");
                            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, messageData);
                            return false;
                        }
                    }
                    else
                    {
                        Kernel.Messages.MessageData messageData = new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.SVHistory_ExportTagHistoric_Invalid_Fields_Error, "file path"), "SVHistory.ExportTagHistoric");
                        Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, messageData);
                        return false;
                    }
                }
                else
                {
                    Kernel.Messages.MessageData messageData = new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.SVHistory_ExportTagHistoric_Blank_Fields_Error, new object[] { }), "SVHistory.ExportTagHistoric");
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, messageData);
                }
            }
            else
            {
                Kernel.Messages.MessageData messageData = new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.SVHistory_ExportTagHistoric_Blank_Fields_Error, new object[] { }), "SVHistory.ExportTagHistoric");
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, messageData);
            }

            return false;
        }

        /// <summary>
        /// Finds a tag's earliest history day from the names of its history files. The result
        /// starts at DateTime.Now, so if no file matches, the current time is returned. A null tag
        /// name also returns the current time.
        /// </summary>
        public static System.DateTime getFirstHistoricDate(string tagName)
        {
            System.DateTime returnDate = System.DateTime.Now;
            if (tagName != null)
            {
                string historyPath = Kernel.Helpers.Paths.HistoryPath;
                List<string> hfList = new List<string>();
                // Collects the files under HistoryPath whose names are the upper-cased tag name,
                // an underscore, anything, and "HF".
                Kernel.Helpers.Paths.GetDocuments(historyPath, hfList, tagName.ToUpper() + "_*HF");

                foreach (var document in hfList)
                {
                    System.DateTime aux;
                    // Everything after the last underscore is taken as the date part. Its first
                    // eight characters are read as year (4), month (2) and day (2), in yyyyMMdd
                    // order.
                    int lastindex = document.LastIndexOf('_');
                    string date = document.Substring(lastindex + 1);
                    // A date part shorter than eight characters is skipped. Non-digits within the
                    // first eight characters make int.Parse throw, and callers catch that.
                    if (date.Length >= 8)
                    {
                        int year = int.Parse(date.Substring(0, 4));
                        int mon = int.Parse(date.Substring(4, 2));
                        int day = int.Parse(date.Substring(6, 2));
                        aux = new System.DateTime(year, mon, day);
                        // Keeps the smallest date seen. Only days earlier than the current time
                        // can replace the initial value.
                        if (returnDate.Ticks.CompareTo(aux.Ticks) > 0)
                        {
                            returnDate = aux;
                        }
                    }
                }
            }
            return returnDate;
        }

        /// <summary>
        /// Routes a multi-tag read to the viewer client when it is running, or otherwise to the
        /// registered local callback through getTagsHistory.
        /// </summary>
        public static Kernel.History.HistoryItem[] getTagsHistoric(List<string> tagsName, System.DateTime startDate, System.DateTime endDate, int interval = 0)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.getTagsHistory(tagsName, startDate, endDate, interval);
            }
            else
            {
                return getTagsHistory(tagsName, startDate, endDate, interval).ToArray();
            }
        }

        /// <summary>
        /// Routes a single-tag read the same way. The local branch also drops items whose TagName
        /// is not exactly equal to tagName, and that comparison is case-sensitive.
        /// </summary>
        public static Kernel.History.HistoryItem[] getTagHistoric(string tagName, System.DateTime startDate, System.DateTime endDate, int interval = 0)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.getTagHistory(tagName, startDate, endDate, interval);
            }
            else
            {
                return getTagHistory(tagName, startDate, endDate, interval).Where(i => i.TagName == tagName).ToArray();
            }
        }

        /// <summary>
        /// Returns the header list of a named history, from the viewer client or from HistoryUtil.
        /// This same either-or choice is used by all the management functions that follow.
        /// </summary>
        [DrasaLin("List<string> GetHistoryHeader(string historyName)", "ZentaDex_GetHistoryHeader")]
        public static List<string> GetHistoryHeader(string historyName)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.GetHistoryHeader(historyName);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.GetHistoryHeader(historyName);
            }
        }

        [DrasaLin("List<string> GetHistoryTagsList(string historyName)", "ZentaDex_GetHistoryTagsList")]
        public static List<string> GetHistoryTagsList(string historyName)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.GetHistoryTagsList(historyName);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.GetHistoryTagsList(historyName);
            }
        }

        /// <summary>
        /// Creates a history with an empty connection item. In both modes this matches calling the
        /// three-argument overload with "".
        /// </summary>
        [DrasaLin("bool Create(string historyName, List<string> tags)", "ZentaDex_RENRIVANHistory_Create")]
        public static bool Create(string historyName, List<string> tags)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.Create(historyName, "", tags);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.Create(historyName, "", tags);
            }
        }

        [DrasaLin("bool Create(string historyName, string connectionItem, List<string> tags)", "ZentaDex_RENRIVANHistory_Create1")]
        public static bool Create(string historyName, string connectionItem, List<string> tags)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.Create(historyName, connectionItem, tags);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.Create(historyName, connectionItem, tags);
            }
        }

        [DrasaLin("bool Delete(string historyName)", "ZentaDex_RENRIVANHistory_Delete")]
        public static bool Delete(string historyName)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.Delete(historyName);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.Delete(historyName);
            }
        }

        /// <summary>
        /// The single-tag overload wraps the name in a one-item list and calls the same list-based
        /// helpers.
        /// </summary>
        [DrasaLin("bool AppendTags(string historyName, string tagName)", "ZentaDex_RENRIVANHistory_AppendTags")]
        public static bool AppendTags(string historyName, string tagName)
        {
            List<string> tagNames = new List<string>() { tagName };

            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.AppendTags(historyName, tagNames);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.AppendTags(historyName, tagNames);
            }
        }

        [DrasaLin("bool AppendTags(string historyName, List<string> tagNames)", "ZentaDex_RENRIVANHistory_AppendTags1")]
        public static bool AppendTags(string historyName, List<string> tagNames)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.AppendTags(historyName, tagNames);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.AppendTags(historyName, tagNames);
            }
        }

        /// <summary>
        /// Like AppendTags, the single name is wrapped in a list before forwarding.
        /// </summary>
        [DrasaLin("bool RemoveTags(string historyName, string tagName)", "ZentaDex_RENRIVANHistory_RemoveTags")]
        public static bool RemoveTags(string historyName, string tagName)
        {
            List<string> tagNames = new List<string>() { tagName };

            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.RemoveTags(historyName, tagNames);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.RemoveTags(historyName, tagNames);
            }
        }

        [DrasaLin("bool RemoveTags(string historyName, List<string> tagNames)", "ZentaDex_RENRIVANHistory_RemoveTags1")]
        public static bool RemoveTags(string historyName, List<string> tagNames)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.RemoveTags(historyName, tagNames);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.RemoveTags(historyName, tagNames);
            }
        }

        /// <summary>
        /// The single tag and its deadband go into a one-entry dictionary, so both overloads share
        /// the same helper calls.
        /// </summary>
        [DrasaLin("bool UpdateTagsDeadband(string historyName, string tag, double deadband)", "ZentaDex_RENRIVANHistory_UpdateTagsDeadband")]
        public static bool UpdateTagsDeadband(string historyName, string tag, double deadBand)
        {
            Dictionary<string, double> tags = new Dictionary<string, double>();
            tags.Add(tag, deadBand);

            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.UpdateTagsDeadband(historyName, tags);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.UpdateTagsDeadband(historyName, tags);
            }
        }

        [DrasaLin("bool UpdateTagsDeadband(string historyName, Dictionary<string, double> tags)", "ZentaDex_RENRIVANHistory_UpdateTagsDeadband1")]
        public static bool UpdateTagsDeadband(string historyName, Dictionary<string, double> tags)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.UpdateTagsDeadband(historyName, tags);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.UpdateTagsDeadband(historyName, tags);
            }
        }

        [DrasaLin("bool ChangeType(string historyName, bool isProperty, string connectionItem)", "ZentaDex_RENRIVANHistory_ChangeType")]
        public static bool ChangeType(string historyName, bool isProperty, string connectionItem)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.ChangeType(historyName, isProperty, connectionItem);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.ChangeType(historyName, isProperty, connectionItem);
            }
        }

        [DrasaLin("bool ChangeSettings(string historyName, bool neverDelete, int daysToKeep)", "ZentaDex_RENRIVANHistory_ChangeSettings")]
        public static bool ChangeSettings(string historyName, bool neverDelete, int daysToKeep)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.ChangeSettings(historyName, neverDelete, daysToKeep);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.ChangeSettings(historyName, neverDelete, daysToKeep);
            }
        }

        [DrasaLin("bool AddSaveMode(string historyName, int type, string param)", "ZentaDex_RENRIVANHistory_AddSaveMode")]
        public static bool AddSaveMode(string historyName, int type, string param)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.AddSaveMode(historyName, type, param);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.AddSaveMode(historyName, type, param);
            }
        }

        [DrasaLin("bool RemoveSaveMode(string historyName, int type)", "ZentaDex_RENRIVANHistory_RemoveSaveMode")]
        public static bool RemoveSaveMode(string historyName, int type)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.RemoveSaveMode(historyName, type);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.RemoveSaveMode(historyName, type);
            }
        }

        /// <summary>
        /// Changes the table type only. The defaults passed differ by mode: the client gets an
        /// empty table name and false, while the local helper gets null for both.
        /// </summary>
        [DrasaLin("bool ChangeTableType(string docName, int tableType)", "SVFunctionLibrary_SVHistory_ChangeTableType")]
        public static bool ChangeTableType(string docName, int tableType)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.ChangeTableType(docName, tableType, "", false);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.ChangeTableType(docName, tableType, null, null);
            }
        }

        /// <summary>
        /// Passes the table name and quality flag unchanged to whichever side handles the call.
        /// </summary>
        [DrasaLin("bool ChangeTableType(string docName, int tableType, string tableName, bool storeQuality)", "SVFunctionLibrary_SVHistory_ChangeTableType1")]
        public static bool ChangeTableType(string docName, int tableType, string tableName, bool storeQuality)
        {
            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                return Kernel.AppClient.HistoryClientHelper.ChangeTableType(docName, tableType, tableName, storeQuality);
            }
            else
            {
                return HistoryEditor.Utils.HistoryUtil.ChangeTableType(docName, tableType, tableName, storeQuality);
            }
        }
    }
}
