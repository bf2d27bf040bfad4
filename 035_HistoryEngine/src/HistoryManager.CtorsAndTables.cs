/*
 * Writes a history document's current tag values as one row per flush and prepares the database
 * tables that row goes into. FlushDocument builds the row through BuildDatabaseItems and hands it
 * to WriteSingleTable, which holds a lock on the document while it saves. CheckOneTablePerTag
 * creates any missing tables and the formatted timestamp column, using the table names from
 * GetDatabaseTables, which come either from the document's own table or from one name per tag.
 * Documents, their tags and database managers live in concurrent dictionaries on the instance,
 * while the write queues live in static fields shared by every HistoryManager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using HistoryEditor;
using HistoryItem = HistoryEditor.HistoryItem;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Messages;
using Kernel.Tag;

namespace HistoryEngine
{
    public partial class HistoryManager
    {
        public HistoryManager()
        {
            HistoryItemsByName = new Dictionary<string, HistoryItem>();
            TagsByDocument = new ConcurrentDictionary<HistoryDocument, List<ITag>>();
            // Lookups by name ignore case, so IsSingleTable("PUMP") and IsSingleTable("pump") give
            // the same answer.
            documentsByName = new ConcurrentDictionary<string, HistoryDocument>(StringComparer.OrdinalIgnoreCase);
            databaseManagers = new ConcurrentDictionary<string, DatabaseManager>();
            m_timedHistoryItems = new Dictionary<string, HistoryItem>();
            loadedDocuments = new List<HistoryDocument>();
            BasePath = Paths.HistoryPath;
            frontBuffer = new Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>>();
            backBuffer = new Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>>();
            dailyCache = new Dictionary<string, Dictionary<string, List<HistoryEngItem>>>();
            // These are the timestamp formats for the tsFormatted column, chosen by TsFormatIndex:
            // index 0 is the 24-hour form and index 1 is the 12-hour form with an AM/PM marker.
            excludedNames = new string[] { "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd hh:mm:ss.fff tt" };
        }

        static HistoryManager()
        {
            // The queues and counters are static, so every HistoryManager instance reads and
            // writes the same ones.
            activeDocuments = new List<HistoryDocument>();
            lastUpdateTimes = new List<DateTime>();
            pendingWriteCount = 0;
            pendingTagCount = 0;
            historyQueue = new ConcurrentQueue<KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>>>();
            documentQueue = new ConcurrentQueue<(HistoryDocument, List<DataBaseItems>)>();
            itemCount = 0;
        }

        private void WriteSingleTable(HistoryDocument doc, List<DataBaseItems> items)
        {
            // With no row or no default item there is nothing to save, so no lock is taken and
            // nothing is logged.
            if (items == null || doc.DefaultItem == null)
                return;

            var item = doc.DefaultItem;

            Stopwatch watch = new Stopwatch();
            watch.Start();
            // The document itself is the lock. If a write for the same document is still running,
            // this call logs at debug level and drops its row instead of waiting, so writes never
            // pile up behind a slow database.
            if (!Monitor.TryEnter(doc))
            {
                string logMessage = $"The single table write of the document '{doc.Name}' was skipped because its last write did not finished yet";
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.HISTORY, logMessage);
                return;
            }

            try
            {
                var databaseManager = GetDatabaseManager(item.DatabaseConnection);
                // This return still passes through the finally block, which releases the lock, but
                // it skips the timing log below.
                if (databaseManager == null)
                    return;

                // SaveItem takes a list of rows, so the single row is wrapped in an outer list.
                var rows = new List<List<DataBaseItems>>
                {
                    items
                };

                if (databaseManager.SaveItem(doc.TableName, rows, "", "", true, false))
                    RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.FILEEXCHANGE, string.Format(StringTable.HistoryManager_DebugHistorySave_Database, doc.Name));
                else
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.FILEEXCHANGE, string.Format(StringTable.HistoryManager_DebugHistorySave_Database_Error, doc.Name, string.IsNullOrEmpty(databaseManager.ConnectionError) ? StringTable.Database_Connection_Error : databaseManager.ConnectionError));
            }
            finally
            {
                Monitor.Exit(doc);
            }

            // The time is logged only when the save was attempted. It covers the manager lookup
            // and the save, because the stopwatch starts before the lock is taken.
            string logMessage2 = $"The single table write of the document '{doc.Name}' was concluded in {watch.ElapsedMilliseconds}ms";
            RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.HISTORY, logMessage2);
        }

        /// <summary>
        ///     Build the document's current row and call <see cref="WriteSingleTable" />.
        /// </summary>
        private void FlushDocument(HistoryDocument doc)
        {
            // Null documents and documents without a default item are dropped here, before any row
            // is built.
            if (doc == null)
                return;

            if (doc.DefaultItem == null)
                return;

            var items = BuildDatabaseItems(doc);

            WriteSingleTable(doc, items);
        }

        /// <summary>
        /// Build a DataBaseItems list from the current item.
        /// </summary>
        private List<DataBaseItems> BuildDatabaseItems(HistoryDocument d)
        {
            var item = d.DefaultItem;
            if (item == null)
                return null;

            var itemRow = new List<DataBaseItems>();
            // Both timestamp columns are derived from this one reading of the clock, so ts and
            // tsFormatted always describe the same instant.
            var dateTime = DateTime.Now;

            // first item is the UTC timestamp, then the formatted one for local / utc formats
            var tsItem = new DataBaseItems("ts", dateTime.ToUniversalTime().Ticks, "DECIMAL", DbType.Decimal, false, false);
            itemRow.Add(tsItem);

            // TsFormatTypeIndex 0 means no formatted column. A value of 1 formats the UTC time,
            // and any other value formats the local time.
            if (item.TsFormatTypeIndex != 0)
            {
                string format = excludedNames[item.TsFormatIndex];
                DateTime dt = item.TsFormatTypeIndex == 1 ? 
                    new DateTime(dateTime.ToUniversalTime().Ticks) :
                    new DateTime(dateTime.Ticks);
                string formattedDate = dt.ToString(format, CultureInfo.InvariantCulture);
                DataBaseItems dbItem = new DataBaseItems("tsFormatted", formattedDate, "VARCHAR", DbType.String, false, false);
                itemRow.Add(dbItem);
            }            
            
            // add all single columns
            if (!TagsByDocument.TryGetValue(d, out var tagList))
                return itemRow;

            // Each tag adds a value column and, when StoreQuality is set, a quality column. For a
            // tag named "Area/Pump1", the columns are named from "Pump1" with "_Value" and
            // "_Quality" appended. A document with no entry in TagsByDocument gets a row with only
            // the timestamp columns.
            foreach (var tag in tagList)
            {
                string tagName = FormatTagName(tag.Name.ValueString);
                // Boolean tags are stored as "1" or "0". Every other tag stores its string value,
                // so all value columns are VARCHAR.
                string tagValue = tag is ITagBool ? (tag.Value.ValueBool ? "1" : "0") : tag.Value.ValueString;
                var tagItem = new DataBaseItems($"{tagName}_Value", tagValue, "VARCHAR", DbType.String, false, false);

                itemRow.Add(tagItem);

                if (d.StoreQuality)
                {
                    int tagQualityValue = tag.Quality.ValueInt;
                    var tagQualityItem = new DataBaseItems($"{tagName}_Quality", tagQualityValue, "INTEGER", DbType.Int32, false, false);

                    itemRow.Add(tagQualityItem);
                }
            }

            return itemRow;
        }

        /// <summary>
        ///     Get a single table document for a <paramref name="tagName"/>.
        /// </summary>
        public HistoryDocument GetSingleTableDocument(string tagName)
        {
            if (!string.IsNullOrEmpty(tagName) && documentsByName.TryGetValue(tagName, out HistoryDocument doc))
                return doc;
            return null;
        }

        public bool IsSingleTable(string tagName)
        {
            // This returns false for an empty or null name without touching the dictionary.
            return !string.IsNullOrEmpty(tagName) && documentsByName != null && documentsByName.ContainsKey(tagName);
        }

        private static string FormatTagName(object o)
        {
            if (!(o is string s))
            {
                return DatabaseManager.TagNameToTableName((string)o);
            }

            // Only the second segment of a path is kept. "Area/Pump1" gives "Pump1", and "a/b/c"
            // gives "b". A name without '/' is converted whole.
            return s.Contains('/') ? DatabaseManager.TagNameToTableName(s.Split('/')[1]) : DatabaseManager.TagNameToTableName((string)o);
        }

        /// <summary>
        ///     Create/update document's table and columns.
        /// </summary>
        public bool CheckOneTablePerTag(HistoryDocument doc)
        {
            if (doc == null)
                return false;

            var item = doc.DefaultItem;
            if (item == null)
                return false;

            if (item.DatabaseConnection == null)
                return false;

            var database = GetDatabaseManager(item.DatabaseConnection);
            // The document is treated as failed if it has no manager or cannot connect, using the
            // value 10 passed to TryConnect.
            if (database == null || !database.TryConnect(10))
                return false;

            bool success = true;
            // The default columns include the formatted timestamp only when the document uses one.
            var defaultTableItems = database.GetDefaultDataBaseItems(doc.DefaultItem.TsFormatTypeIndex != 0);

            // The loop does not stop at a failed table, so every table is still attempted. The
            // method returns false if any table or column step failed.
            foreach (var table in GetDatabaseTables(doc))
            {
                string tableName = table;
                bool result;

                // if table not exists, create it
                if (!database.CheckTableExists(tableName))
                    result = database.CreateTable(tableName, defaultTableItems);
                else
                    result = true;

                if (result && doc.DefaultItem.TsFormatTypeIndex != 0)
                {
                    // Column names are compared without regard to case, so an existing
                    // "tsformatted" column counts as "tsFormatted" and is not created twice.
                    var dictionary2 = new Dictionary<string, string>(database.GetColumnsName(tableName), StringComparer.InvariantCultureIgnoreCase);

                    if (!dictionary2.ContainsKey("tsFormatted"))
                    {
                        string columnType = "VARCHAR";
                        // The VARCHAR length depends on the provider: 1000 for Oracle and ODBC
                        // MySQL, MAX for SQL Server, and no length for anything else.
                        if (database.IsOracle || database.IsOdbcMySql())
                            columnType += "(1000)";
                        else if (database.IsSqlClient)
                            columnType += "(MAX)";

                        // For this call, a return value of -1 is counted as success.
                        success &= database.CreateColumn(tableName, "tsformatted", columnType) == -1;
                    }
                }

                success &= result;
            }

            return success;
        }

        public List<string> GetAllTagsNames(HistoryDocument historyDocument)
        {
            var tags = new List<string>();
            foreach (var it in historyDocument.Items)
            {
                // Items are skipped when their tag name is blank, cannot be resolved to a runtime
                // tag, or resolves to a dummy tag.
                if (string.IsNullOrWhiteSpace(it.Tag))
                    continue;

                var tag = TagManager.GetRuntimeTagFromTagName(it.Tag);
                if (tag is null || TagManager.IsDummyTag(tag))
                    continue;

                if (tag is AbstractVector vector)
                {
                    // A vector adds one formatted name for each of its ITag members, while a plain
                    // tag adds its raw item name unformatted.
                    tags.AddRange(vector.GetTags().Where(subTag => subTag is ITag).Select(subTag => FormatTagName((subTag as ITag).AtomicName)));
                    continue;
                }

                if (tag is ITag)
                    tags.Add(it.Tag);
            }

            return tags;
        }

        public List<string> GetDatabaseTables(HistoryDocument historyDocument)
        {
            // A single-table document, or one with no connection, maps to just its own table name.
            if (historyDocument.DefaultItem.DatabaseConnection == null || historyDocument.IsSingleTable)
                return new List<string>() { historyDocument.TableName };

            var database = GetDatabaseManager(historyDocument.DefaultItem.DatabaseConnection);

            string dbSuffix = database?.GetSuffix();

            // Each tag name gets the database's suffix. If no manager is found, the suffix is null
            // and the names are left bare.
            return GetAllTagsNames(historyDocument).Select(x => x + dbSuffix).ToList();
        }

        public DatabaseManager TryGetDocumentDatabaseManager(HistoryDocument historyDocument)
        {
            return GetDatabaseManager(historyDocument.DefaultItem.DatabaseConnection);
        }

        public List<string> GetProprietaryFiles(HistoryDocument historyDocument)
        {
            // There is one file name per tag, formed as the tag name followed by ".HF_redundancy".
            return GetAllTagsNames(historyDocument).Select(x => x + ".HF_redundancy").ToList();
        }

        private void RunStartupTasks()
        {
            // Startup here consists only of draining the document queue.
            DrainDocumentQueue();
        }

        private void ShutdownResources()
        {
            // Shutdown here consists only of draining the tag queue.
            DrainTagQueue();
        }
    }
}
