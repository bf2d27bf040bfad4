/*
 * Merges received redundancy history files into the local history files and reads tag history back
 * from files, in-memory unsaved buffers or databases as lists of history items. The merge and the
 * file read serialize access to a history file through a named mutex derived from its path, so the
 * two can run in different processes. Readers look up tag settings in HistoryItemsByName, and
 * single-table documents in documentsByName. They share per-connection DatabaseManager instances
 * through the lazily created databaseManagers cache. ConvertItems turns raw engine items into
 * history items, and the database path uses it for values that are not yet saved.
 */
using ConfigSuite.ProjectSettings;
using HistoryEditor;
using Kernel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using File = System.IO.File;
using Timer = System.Timers.Timer;
using Kernel.History;
using Kernel.Helpers;
using ProtoBuf;
using System.Globalization;
using Kernel.Messages;
using Kernel.DataBaseHelper;
using Kernel.Tag;
using HistoryItem = Kernel.History.HistoryItem;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace HistoryEngine
{
	public partial class HistoryManager
	{
        #region Public Methods();
        /// <summary>
        /// For each "*.HF_redundancy" file in the history folder, its length-prefixed items are
        /// merged into the matching history file, which is rewritten sorted by timestamp, and the
        /// redundancy file is then deleted. Afterwards the redundancy flag is cleared only if no
        /// redundancy file is left.
        /// </summary>
        public void ProcessHistoryRedundancyFileMerge()
        {
            string[] hisFiles = Directory.GetFiles(Paths.HistoryPath);

            foreach (string redundancyFilename in hisFiles)
            {
                // Directory.GetFiles returns every file in the folder, so anything without the
                // redundancy suffix is skipped here.
                if (!redundancyFilename.EndsWith(".HF_redundancy"))
                {
                    continue;
                }

                FileStream fs = null;
                Mutex mut = null;

                try
                {
                    FileStream redundancyStream = new FileStream(redundancyFilename, FileMode.Open, FileAccess.Read, FileShare.Read);
                    List<HistoryEngItem> history = Serializer.DeserializeItems<HistoryEngItem>(redundancyStream, PrefixStyle.Base128, 0).ToList();
                    redundancyStream.Close();
                    redundancyStream.Dispose();

                    // Cutting at the last "_" turns, for example, "Tag1.HF_redundancy" into
                    // "Tag1.HF", the history file the data belongs to.
                    string newFilename = redundancyFilename.Substring(0, redundancyFilename.LastIndexOf("_"));
                    bool createdNew;
                    // The mutex name is the file path with separators replaced by "_", because a
                    // named mutex cannot contain a backslash. Any process that opens the same file
                    // must build the same name to be excluded. ReadHistoryFromFile and the
                    // writer upper-case their names, so this one is upper-cased too.
                    mut = new Mutex(true, newFilename.Replace(Path.DirectorySeparatorChar.ToString(), "_").ToUpper(), out createdNew);

                    // With initiallyOwned true the thread owns the mutex only when it created it.
                    // If it already existed, createdNew is false and WaitOne blocks until the
                    // current holder releases it.
                    if (!createdNew)
                    {
                        mut.WaitOne();
                    }

                    // A missing target is created empty, so the merge below reads zero items and
                    // writes only the redundancy data.
                    if (!File.Exists(newFilename))
                    {
                        File.Create(newFilename).Dispose();
                    }

                    fs = new FileStream(newFilename, FileMode.Open, FileAccess.ReadWrite, FileShare.Write);

                    // Union drops duplicates only as far as HistoryEngItem equality defines them.
                    // Sorting by Timestamp puts the received and local items into one timeline.
                    List<HistoryEngItem> merged = Serializer.DeserializeItems<HistoryEngItem>(fs, PrefixStyle.Base128, 0).ToList().Union(history).OrderBy(s => s.Timestamp).ToList();
                    // Truncating to zero also moves the stream position back to 0, so the rewrite
                    // starts at the beginning of the file.
                    fs.SetLength(0);
                    fs.Flush();

                    foreach (HistoryEngItem item in merged)
                    {
                        Serializer.SerializeWithLengthPrefix(fs, item, PrefixStyle.Base128);
                    }

                    fs.Close();
                    fs.Dispose();
                    fs = null;
                    // The redundancy file is deleted only after a successful rewrite. If the merge
                    // fails, the catch skips this line and the file stays for a later pass.
                    File.Delete(redundancyFilename);
                }
                catch
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.History, "Redundancy - Error merging received history file");
                }
                finally
                {
                    if (mut != null)
                    {
                        mut.ReleaseMutex();
                    }
                }
            }

            // Array.Find returns null when no redundancy file remains. A leftover file (for
            // example one whose merge failed) keeps HasHFFileToProcess set.
            string currentTimeHistoryFile = Array.Find(Directory.GetFiles(Paths.HistoryPath), c => c.EndsWith(".HF_redundancy"));

            if (currentTimeHistoryFile == null || currentTimeHistoryFile.Equals(""))
            {
                RedundancyHelper.HasHFFileToProcess = false;
            }
        }

        /// <summary>
        /// Returns null for a null or empty name, or for a name with no entry. The name is
        /// upper-cased before the lookup, so only entries stored under upper-case keys are found.
        /// </summary>
        public HistoryEditor.HistoryItem GetHistoryItem(string tagName)
        {
            HistoryEditor.HistoryItem res;
            if (string.IsNullOrEmpty(tagName))
            {
                return null;
            }
            HistoryItemsByName.TryGetValue(tagName.ToUpper(), out res);
            return res;
        }

        /// <summary>
        /// Returns the engine items stored in the history file for this table and time, with
        /// timestamps converted to local time. If the file is missing or reading throws, the list
        /// created at the start is returned empty.
        /// </summary>
        private List<HistoryEngItem> ReadHistoryFromFile(string tableName, DateTime time)
        {
            List<HistoryEngItem> res = new List<HistoryEngItem>();
            string folderPath = Paths.AppendProjectPath(HistoryFilesFolder);
            var filename = getHistFileName(tableName, time);
            var path = folderPath + Path.DirectorySeparatorChar + filename;

            if (File.Exists(path))
            {
                Mutex mut = null;
                FileStream fs = null;

                try
                {
                    bool createdNew;
                    // The mutex name follows the same path-to-name rule as the merge and the
                    // writer, upper-cased.
                    mut = new Mutex(true, path.Replace(Path.DirectorySeparatorChar.ToString(), "_").ToUpper(), out createdNew);

                    // As in the merge, a mutex that already exists is not owned by this thread
                    // until WaitOne returns.
                    if (!createdNew)
                    {
                        mut.WaitOne();
                    }

                    fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            
                    res = Serializer.DeserializeItems<HistoryEngItem>(fs, PrefixStyle.Base128, 0).ToList();

                    foreach (var item in res)
                    {                        
                        // ToLocalTime treats Unspecified and Utc values as UTC and leaves Local
                        // values unchanged. Items from the file therefore come back in local time.
                        item.TimeFormatted = item.TimeFormatted.ToLocalTime();
                    }
                }
                catch (Exception e)
                {
                    RuntimeLogger.Log(MessageSeverity.Information, RuntimeSource.History, "getHistoryDataFromFile -- ", e);
                }
                finally
                {
                    if (fs != null && fs.CanRead)
                    {
                        fs.Close();
                        fs.Dispose();
                        fs = null;
                    }
                    mut.ReleaseMutex();
                    mut = null;
                }
            }
            return res;
        }

        /// <summary>
        /// Converts engine items into history items for one tag. A null list gives an empty result.
        /// </summary>
        public List<HistoryItem> ConvertItems(string tagName, List<HistoryEngItem> items, long interval)
        {
            List<HistoryItem> res = new List<HistoryItem>();
            if (items != null)
            {
                bool first = true;
                DateTime LastTime = DateTime.MinValue;

                foreach (HistoryEngItem item in items)
                {
                    DateTime CurrentTime = item.TimeFormatted;
                    // A positive interval thins the series: an item is kept only if at least
                    // interval ms have passed since the last kept item. For interval 1000 and
                    // items at 0, 400, 1200, 1500 and 2300 ms, the kept items are at 0, 1200 and
                    // 2300. An interval of 0 or less keeps every item.
                    if (interval > 0)
                    {
                        if (first)
                        {
                            first = false;
                            LastTime = CurrentTime;
                        }
                        else
                        {
                            if ((CurrentTime - LastTime).TotalMilliseconds < interval)
                            {
                                continue;
                            }
                            LastTime = CurrentTime;
                        }
                    }

                    var hi = new HistoryItem();
                    hi.TagName = tagName;
                    hi.Quality = item.Quality;
                    hi.Timestamp = CurrentTime;

                    double res1;
                    var val = item.Value;

                    // double would not parse well otherwise
                    if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                    {
                        if (val.Contains(","))
                        {
                            val = val.Replace(",", ".");
                        }
                    }
                    else if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                    {
                        if (val.Contains("."))
                        {
                            val = val.Replace(".", ",");
                        }
                    }
                    if (double.TryParse(val, out res1))
                        hi.Value = res1.ToString();
                    else
                        hi.Value = val;

                    res.Add(hi);
                }
            }
            return res;
        }

        /// <summary>
        /// Returns null for a blank connection string. Otherwise it returns the cached manager for
        /// that exact string and creates and caches one on first use.
        /// </summary>
        private DatabaseManager GetDatabaseManager(string databaseConnection)
        {
            DatabaseManager dbmanager = null;
            if (string.IsNullOrWhiteSpace(databaseConnection))
            {
                return null;
            }
            if (databaseManagers == null)
            {
                databaseManagers = new ConcurrentDictionary<string, DatabaseManager>();
            }

            if (!databaseManagers.TryGetValue(databaseConnection, out dbmanager))
            {
                dbmanager = new DatabaseManager(databaseConnection);
                databaseManagers.TryAdd(databaseConnection, dbmanager);
            }

            return dbmanager;
        }

        /// <summary>
        /// DateTime.Now is the fallback for an unknown tag or an unusable connection. A HistoryType
        /// of 0 is answered by SVHistory, and any other type by the tag's database table.
        /// </summary>
        public DateTime GetFirstHistoricDate(string tagName)
        {
            HistoryEditor.HistoryItem item = GetHistoryItem(tagName);
            if (item == null)
            {
                return DateTime.Now;
            }
            if (item.HistoryType == 0)
            {
                return ZentaDex.Libs.SVHistory.getFirstHistoricDate(tagName);
            }

            DatabaseManager dbManager = GetDatabaseManager(item.DatabaseConnection);
            if (dbManager == null)
            {
                return DateTime.Now;
            }

            // A tag name that is not a valid table name is converted first. The table is then
            // "hist_" + name + "_" + the connection's suffix, for example "hist_Tank1_" followed
            // by the suffix.
            string tableName = item.Tag;
            if (!DatabaseManager.ValidateTableName(tableName))
            {
                tableName = DatabaseManager.TagNameToTableName(tableName);
            }
            string histTableName = "hist_" + tableName + "_";
            histTableName += dbManager.GetSuffix(item.DatabaseConnection);
            return dbManager.GetFirstHistoricDate(histTableName);
        }
        

        /// <summary>
        /// Reads history for a tag between start and end. A name found in documentsByName is read
        /// from its single shared table. Any other name, or a single-table read that returns null,
        /// uses the per-tag table.
        /// </summary>
        public List<HistoryItem> GetHistoryItemFromDatabase(string tagName, List<string> allTags, string databaseConnection, DateTime start, DateTime end)
        {
            DatabaseManager dbManager = GetDatabaseManager(databaseConnection);

            List<HistoryItem> result = new List<HistoryItem>();
            if (dbManager == null)
            {
                return result;
            }

            HistoryDocument doc;
            bool isSingleTable = documentsByName.TryGetValue(tagName, out doc);
            List<object[]> data = null;
            if (isSingleTable)
            {
                if (doc == null)
                {
                    return result;
                }
                // Column order is built lazily by CheckSingleTable. If it is still empty
                // afterwards, no column can be located and the result is empty.
                if (doc.SingleTableColumnsOrder == null || doc.SingleTableColumnsOrder.Count == 0)
                    CheckSingleTable(doc, false);

                if (doc.SingleTableColumnsOrder == null || doc.SingleTableColumnsOrder.Count == 0)
                {
                    return result;
                }
                data = dbManager.GetHistSingleTableItems(doc.TableName, start, end);
            }

            if (data == null)
            {
                // tagNameExt keeps the caller's name for the returned items, while tagName may be
                // rewritten into a valid table name.
                string tagNameExt = tagName;
                if (!DatabaseManager.ValidateTableName(tagName))
                {
                    tagName = DatabaseManager.TagNameToTableName(tagName);
                }

                var histTableName = "hist_" + tagName + "_";
                histTableName += dbManager.GetSuffix(databaseConnection);

                // An end time later than two minutes before now may cover values still held in
                // memory. These unsaved items are added unthinned, ahead of the database rows.
                if (end.AddMinutes(2f) > DateTime.Now)
                {
                    var unsavedHistories = GetUnsavedHistories(tagNameExt);

                    result.AddRange(ConvertItems(tagNameExt, unsavedHistories, 0));
                }

                result.AddRange(dbManager.GetHistItems(histTableName, tagNameExt, start, end));
                return result;
            }
            else
            {
                if (data.Count == 0)
                {
                    return result;
                }
                int indTs = -1;
                if (!doc.SingleTableColumnsOrder.TryGetValue("ts", out indTs) || indTs < 0)
                {
                    return result;
                }
                bool storeTsUTC = doc.DefaultItem != null && doc.DefaultItem.TsFormatIndex != 0;
                // The row must have at least as many columns as the document expects. For example,
                // 3 items with quality stored and UTC timestamps need 3*2+2+1 = 9 columns. Shorter
                // rows give an empty result.
                int minCols = doc.Items.Count(a => true) * (doc.StoreQuality ? 2 : 1) + 2 + (storeTsUTC ? 1 : 0);
                if (data[0].Length < minCols)
                {
                    return result;
                }
                // Without an explicit tag list, only the requested name is read.
                if (allTags == null || allTags.Count == 0)
                    allTags = new List<string>() { tagName };

                foreach(string currTag in allTags)
                {
                    HistoryEditor.HistoryItem item = doc.Items.FirstOrDefault(hi => hi.TagName == currTag);
                    if (item == null)
                    {
                        // A name missing from the document is tried as an array element. For
                        // "Arr[3]", the text before the last "[" ("Arr") is looked up instead.
                        // Names not ending in "]" are skipped.
                        if (string.IsNullOrEmpty(currTag) || !currTag.TrimEnd().EndsWith("]"))
                            continue;

                        int indBrace = currTag.LastIndexOf("[");
                        if (indBrace >= 0)
                        {
                            string predTagName = currTag.Substring(0, indBrace);
                            item = doc.Items.FirstOrDefault(hi => hi.TagName == predTagName);
                        }

                        if (item == null)
                            continue;
                    }


                    // Columns come from every tag that GetAllITags returns for item.TagName. An
                    // element request such as "Arr[3]" therefore yields rows for all tags returned
                    // for "Arr".
                    List<ITag> predTags = TagManager.GetAllITags(item.TagName);
                    if (predTags == null || predTags.Count == 0)
                    {
                        continue;
                    }

                    foreach (ITag t in predTags)
                    {
                        // For a name with a '/', the second '/'-separated segment is kept, so
                        // "loc/Tag" becomes "Tag". Columns are named from the lower-cased
                        // formatted full name plus "_value" or "_quality".
                        string nameWithoutLocid = t.Name.ValueString.Contains('/') ? t.Name.ValueString.Split('/')[1] : t.Name.ValueString;
                        string colName = FormatTagName(t.Name.ValueString).ToLower();
                        int indValue = -1;
                        if (!doc.SingleTableColumnsOrder.TryGetValue(colName + "_value", out indValue) || indValue < 0)
                        {
                            continue;
                        }
                        int indQuality = -1;
                        if (doc.StoreQuality && (!doc.SingleTableColumnsOrder.TryGetValue(colName + "_quality", out indQuality) || indQuality < 0))
                        {
                            continue;
                        }

                        // One item is added per row for each tag, so the result is grouped by tag
                        // in row order. A non-DateTime timestamp becomes DateTime.MinValue. A
                        // missing or unparsable quality becomes 192, and a missing value becomes
                        // "".
                        foreach (object[] dataRow in data)
                        {
                            result.Add(new HistoryItem()
                            {
                                TagName = nameWithoutLocid,
                                Timestamp = dataRow[indTs] is DateTime ? (DateTime)dataRow[indTs] : DateTime.MinValue,
                                Quality = (doc.StoreQuality && dataRow.Length > indQuality && dataRow[indQuality] != null) ?
                                    (int.TryParse(dataRow[indQuality].ToString(), out int res) ? res : 192) :
                                    192,
                                Value = dataRow.Length > indValue && dataRow[indValue] != null ? dataRow[indValue].ToString() : ""
                            });
                        }
                    }

                }
               
                return result;
            }
        }

        /// <summary>
        /// Unlike the other readers, this one returns null rather than an empty list when no
        /// manager is available. The table name is always passed through TagNameToTableName,
        /// without a validity check first.
        /// </summary>
        public List<HistoryEngItem> GetHistoryEngItemFromDatabase(HistoryEditor.HistoryItem item, DateTime start, DateTime end)
        {
            DatabaseManager dbManager = GetDatabaseManager(item.DatabaseConnection);
            var tableName = DatabaseManager.TagNameToTableName(item.Tag);
            if (dbManager == null)
            {
                return null;
            }
            return dbManager.GetHistoryEngItem(tableName, start, end, true, true);
        }

        #endregion

    }
}
