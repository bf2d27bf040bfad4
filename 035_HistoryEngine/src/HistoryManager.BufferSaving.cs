/*
 * Buffers tag history samples and writes them either as append-only files on disk or as rows in
 * database tables. WriteDiscrepantItems hands incoming batches in chunks to BackgroundWorkers that
 * run WriteHistoryWork, then clears one of two alternating buffers, frontBuffer and backBuffer;
 * sortDataOnCompleted decrements ProcessedCount as each worker finishes. SortWorkspace filters
 * each buffered item's samples through its dead band and passes those that remain to
 * SaveHistoryBuffer. SaveHistoryBuffer checks redundancy state, tag name and save trigger, then
 * routes the item to the disk writer or the database writer, and each writer holds a named system
 * mutex while it writes. GetUnsavedHistories reads both buffers under the same locks the writer
 * uses, and TryConnect retries a database connection on a background task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using HistoryEditor;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Messages;
using Kernel.Tag;
using ProtoBuf;
using static Kernel.Helpers.RedundancyHelper;
using HistoryItem = HistoryEditor.HistoryItem;

namespace HistoryEngine
{
    /// <summary>
    /// Store history of tags (Read/Write)
    /// </summary>
    public partial class HistoryManager
    {
        /// <summary>
        /// Delay all saved on DB
        /// </summary>
        /// <param name="items">Items save</param>
        public void WriteDiscrepantItems(Dictionary<string, Kernel.History.HistoryItem[]> items)
        {
            // Nothing is written while ProcessedCount is above zero. sortDataOnCompleted decrements
            // it when a worker finishes.
            if (ProcessedCount > 0) return;

            // Any exception thrown in this block is caught and discarded without a log entry, so a
            // failure here ends the call silently.
            try
            {
                // Each call flips isBackBufferActive, so calls alternate between frontBuffer and
                // backBuffer as the buffer that is locked and later cleared.
                isBackBufferActive = !isBackBufferActive;

                // The base folder is created before any worker is started.
                if (!Directory.Exists(BasePath)) Directory.CreateDirectory(BasePath);

                // Picks the buffer to lock and clear from the flag just flipped: when
                // isBackBufferActive is now true it is frontBuffer, otherwise backBuffer.
                Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>> sortDatavalues = isBackBufferActive ? frontBuffer : backBuffer;

                // VerifyUnsavedHistories locks this same dictionary object, so a reader cannot
                // walk this buffer while it is being cleared.
                lock (sortDatavalues)
                {
                    // Collects entries for the current chunk; it is emptied each time a chunk is
                    // handed to a worker.
                    Dictionary<string, List<Kernel.History.HistoryItem>> data = new Dictionary<string, List<Kernel.History.HistoryItem>>();
                    foreach (KeyValuePair<string, Kernel.History.HistoryItem[]> samples in items)
                    {
                        // ToList copies each array into a new list, and the keys come from a
                        // dictionary, so Add cannot meet a duplicate key here.
                        data.Add(samples.Key, samples.Value.ToList());
                        // To avoid the backgroundWorker consume too memory when the system lose a lot of data
                        // He stars to consume too memory
                        // Then save the data for avoid that happen
                        if (data.Count > 1000)
                        {
                            // A chunk is sent once data holds 1001 entries. For example, 2500
                            // entries give workers of 1001 and 1001 here, and the remaining 498
                            // are sent after the loop. historyWorker only keeps the most recently
                            // created worker; earlier ones keep running on their own.
                            historyWorker = new BackgroundWorker();
                            historyWorker.DoWork += WriteHistoryWork;
                            historyWorker.RunWorkerCompleted += sortDataOnCompleted;
                            // The worker receives a new dictionary built from data, so the Clear
                            // on the next line does not empty the chunk it is processing.
                            historyWorker.RunWorkerAsync(new Dictionary<string, List<Kernel.History.HistoryItem>>(data));
                            data.Clear();
                        }
                    }

                    // Sends whatever is left below the threshold, including the whole input when
                    // it has 1000 entries or fewer.
                    if (data.Count > 0)
                    {
                        historyWorker = new BackgroundWorker();
                        historyWorker.DoWork += WriteHistoryWork;
                        historyWorker.RunWorkerCompleted += sortDataOnCompleted;
                        historyWorker.RunWorkerAsync(new Dictionary<string, List<Kernel.History.HistoryItem>>(data));
                        data.Clear();
                    }

                    // The chosen buffer is emptied only after every chunk has been dispatched, and
                    // it is still under the lock while this happens.
                    sortDatavalues.Clear();
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Expects the worker argument to be a buffer dictionary keyed by HistoryItem; with any
        /// other argument the as-cast yields null and GetEnumerator throws.
        /// </summary>
        private void SortWorkspace(object sender, DoWorkEventArgs e)
        {
            // Counts each started sort; nothing in this method decrements it.
            pendingWorkers++;
            using (Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>>.Enumerator eventEnum = (e.Argument as Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>>).GetEnumerator())
            {
                while (eventEnum.MoveNext())
                {
                    var item = eventEnum.Current;
                    // valuesTag is reused for every file of the item and is cleared after its
                    // contents are copied.
                    List<HistoryEngItem> valuesTag = new List<HistoryEngItem>();
                    Dictionary<string, List<HistoryEngItem>> currentValue = new Dictionary<string, List<HistoryEngItem>>();
                    bool hasValues = false;
                    // Items with no files or with a blank tag are skipped before any filtering.
                    if (item.Value.Count <= 0 || string.IsNullOrEmpty(item.Key.Tag.ToString().Trim())) continue;

                    using (var fileValues = item.Value.GetEnumerator())
                    {
                        while (fileValues.MoveNext())
                        {
                            var fileValue = fileValues.Current;
                            using (var tagValues = fileValue.Value.GetEnumerator())
                            {
                                while (tagValues.MoveNext())
                                {
                                    // A sample is kept only when WriteItemDeadBand returns true
                                    // for this item's settings.
                                    HistoryEngItem tagValue = tagValues.Current;

                                    // Validate dead band
                                    if (tagValue.WriteItemDeadBand(item.Key)) valuesTag.Add(tagValue);
                                }
                            }

                            // A copy is stored because valuesTag is cleared just after. A file
                            // whose samples were all filtered out still gets an entry with an
                            // empty list.
                            currentValue.Add(fileValue.Key, new List<HistoryEngItem>(valuesTag));
                            if (valuesTag.Count > 0) hasValues = true;
                            valuesTag.Clear();
                        }
                    }

                    KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>> query = new KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>>(item.Key, currentValue);
                    // An item is saved only if at least one of its files kept a sample, and the
                    // save is requested with createThread set to true.
                    if (hasValues) SaveHistoryBuffer(query, true);
                }
            }
        }

        /// <summary>
        /// Save History item buffer
        /// Save into DataBase
        /// Save into Disk
        /// </summary>
        /// <param name="c">Item to store</param>
        /// <param name="createThread">Indicates if save from new thread</param>
        private void SaveHistoryBuffer(KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>> c, bool createThread = true)
        {
            // In a redundant setup nothing is saved while this server is Active,
            // ChangingToInactive or Inactivating; a non-redundant app always passes this check.
            if (ProjectSettingsHandler.IsAppRedundant && (RedundancyHelper.ServerStatus == StatusOfServer.Active || RedundancyHelper.ServerStatus == StatusOfServer.ChangingToInactive || RedundancyHelper.ServerStatus == StatusOfServer.Inactivating)) return;

            // With a null Tag the null-conditional expression is null and the method returns; a
            // tag that is blank after trimming also returns.
            if (c.Key.Tag?.ToString().Trim() == null || string.IsNullOrEmpty(c.Key.Tag.ToString().Trim())) return;
            // EvaluateSaveTrigger decides whether the item is due to be saved at all.
            if (!c.Key.EvaluateSaveTrigger()) return;

            // Proprietary history goes to disk files; every other history type goes to the
            // database.
            if (c.Key.HistoryType == HistoryType.Proprietary)
                // Write in disk
                WriteHistoryItemOnDisk(c);
            else
                // Write on databse
                WriteHistoryItemOnDatabase(c, createThread);
        }

        private void WriteHistoryItemOnDisk(KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>> c)
        {
            // The Active state is filtered by SaveHistoryBuffer; this check covers the two
            // transitional states again for direct callers.
            if (ProjectSettingsHandler.IsAppRedundant && (RedundancyHelper.ServerStatus == StatusOfServer.ChangingToInactive || RedundancyHelper.ServerStatus == StatusOfServer.Inactivating)) return; // Only save into disk that don't are redundant or in active status of redundancy

            // Both are declared outside the loop and reset in the finally block for each file.
            Mutex myMutex = null;
            FileStream hFile = null;

            foreach (KeyValuePair<string, List<HistoryEngItem>> fileEngValues in c.Value)
            {
                try
                {
                    // Get path file
                    string path = fileEngValues.Key.Replace("\\", Path.DirectorySeparatorChar.ToString());

                    // Created mutex
                    bool noCreator;
                    // The mutex name is the path with separators replaced by underscores,
                    // upper-cased; on Windows the key C:\h\T1_X.HF becomes C:_H_T1_X.HF. The
                    // creating thread owns the mutex at once, and any other thread or process
                    // using the same name waits, so one file is appended by one writer at a time.
                    myMutex = new Mutex(true, path.Replace(Path.DirectorySeparatorChar.ToString(), "_").ToUpper(), out noCreator);
                    if (!noCreator) myMutex.WaitOne();

                    // Open file
                    hFile = new FileStream(path, FileMode.Append, FileAccess.Write);

                    // Get name for show into debug
                    string nameForDebug = path.Split('/').Last();
                    // Keeps the text before the last underscore, so T1_X.HF gives T1. A name with
                    // no underscore makes Substring throw; the catch logs it and no sample is
                    // written for that file.
                    nameForDebug = nameForDebug.Substring(0, nameForDebug.LastIndexOf('_'));

                    // Write data into disk
                    foreach (HistoryEngItem historyDmsEngItem in fileEngValues.Value)
                    {
                        // Each sample is copied rather than written as is. new DateTime(ticks) has
                        // an unspecified kind, which ToUniversalTime treats as local time, so the
                        // stored Timestamp and TimeFormatted are shifted by the local offset.
                        HistoryEngItem history = new HistoryEngItem();
                        history.Quality = historyDmsEngItem.Quality;
                        history.Value = historyDmsEngItem.Value;
                        DateTime dt = new DateTime(historyDmsEngItem.Timestamp).ToUniversalTime();
                        history.TimeFormatted = dt;
                        history.Timestamp = dt.Ticks;
                        // Each record is a protobuf message with a Base128 length prefix appended
                        // to the file, so a reader can take records one at a time with the
                        // matching DeserializeWithLengthPrefix.
                        Serializer.SerializeWithLengthPrefix(hFile, history, PrefixStyle.Base128);

                        RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.History, string.Format(StringTable.HistoryManager_DebugLog, nameForDebug, historyDmsEngItem.Value, historyDmsEngItem.Quality, historyDmsEngItem.TimeFormatted));
                    }

                    RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.History, string.Format(StringTable.HistoryManager_DebugHistorySave_Disk, nameForDebug));
                }
                catch (Exception exc)
                {
                    // A failure on one file is logged and the loop moves on to the next file.
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.History, "WriteHistoryItemOnDisk -- ", exc);
                }
                finally
                {
                    //Close
                    if (hFile != null && hFile.CanWrite)
                    {
                        // The stream is closed only while it still reports CanWrite.
                        hFile.Close();
                        hFile.Dispose();
                        hFile = null;
                    }

                    // Release
                    myMutex.ReleaseMutex();
                    // The mutex is released for each file, so the next file takes its own named
                    // mutex.
                    myMutex = null;
                }
            }
        }

        /// <summary>
        /// Create connection and test connection of the database
        /// </summary>
        /// <param name="databaseConnection">Name of the connection</param>
        /// <param name="tries">Quantity of tries</param>
        public void TryConnect(string databaseConnection, int tries = 1)
        {
            // Returns at once; the attempt and any retries run on a thread-pool task.
            Task.Run(() => // Create a task for execute a test connection
            {
                // Create a database manager to connect
                DatabaseManager historyDb = new DatabaseManager(databaseConnection);

                // Create database connection
                historyDb.TryConnect();

                // An empty ConnectionError counts as a successful connection, and no retry
                // follows.
                if (string.IsNullOrEmpty(historyDb.ConnectionError ?? null))
                {
                    // Clear memory for connection
                    historyDb = null;
                }
                else
                {
                    // Waits the save interval in minutes plus five seconds, so an interval of 2
                    // waits 125000 ms. Retries continue without limit when the configured count is
                    // -1. Otherwise, with a limit of 3 and the default tries of 1, failures raise
                    // tries to 2 and 3 with retries, and at 4 they stop, giving three attempts.
                    Thread.Sleep((int)((HistoryTable.GetInternalIntervalOfSaveData * 60000) + 5000));

                    // Add one try
                    tries++;

                    // Check if exists tries for try connect
                    if (HistoryTable.GetNumberOfTriesForReconnect == -1 || HistoryTable.GetNumberOfTriesForReconnect >= tries) TryConnect(databaseConnection, tries);
                }
            });
        }

        /// <summary>
        /// Sends each file list of the item to its database table as one batch of rows, under a
        /// mutex named after the connection.
        /// </summary>
        private void WriteHistoryItemOnDatabase(KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>> c, bool createThread)
        {
            if (ProjectSettingsHandler.IsAppRedundant && (RedundancyHelper.ServerStatus == StatusOfServer.Active || RedundancyHelper.ServerStatus == StatusOfServer.ChangingToInactive || RedundancyHelper.ServerStatus == StatusOfServer.Inactivating)) return; // Only save into DB when are inactive or they don't are in redundant mode

            Mutex myMutex = null;
            // Saves for the same connection share one mutex name; an item without a connection
            // name uses a fixed fallback name.
            string databaseMutext = (c.Key != null && !string.IsNullOrEmpty(c.Key.DatabaseConnection) ? c.Key.DatabaseConnection : "MutextSaveDatabase"); // Mutext for only one item at a time into database
            try
            {
                // Start mutext for only entry one time
                bool noCreator;
                // The name is upper-cased first, then directory separators are replaced with
                // underscores.
                myMutex = new Mutex(true, databaseMutext.ToUpper().Replace(Path.DirectorySeparatorChar.ToString(), "_"), out noCreator);
                if (!noCreator) myMutex.WaitOne();

                // Get format for TS value
                string tsFormatting = excludedNames[c.Key.TsFormatIndex];

                // Each file key of the item results in one SaveItem call with all of that file's
                // samples.
                foreach (KeyValuePair<string, List<HistoryEngItem>> tagHistoryValues in c.Value)
                {
                    // Write in database
                    if (string.IsNullOrEmpty(c.Key.DatabaseConnection))
                    {
                        // With no connection name, every file of the item is logged as an error
                        // and skipped.
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.History, string.Format(StringTable.History_NoDatabaseItem, c.Key.TagName)); continue;
                    }

                    // Get database instance
                    DatabaseManager databaseManager = GetDatabaseManager(c.Key.DatabaseConnection);
                    // If no database manager is available for the connection, that file's samples
                    // are skipped without a log entry.
                    if (databaseManager == null) continue;

                    // Database values
                    List<List<DataBaseItems>> dataBaseItems = new List<List<DataBaseItems>>();

                    // Write on database
                    for (int i = 0; i < tagHistoryValues.Value.Count; i++)
                    {
                        // One row per sample with the columns tagValue, quality and ts, plus
                        // tsFormatted when a format type is set.
                        List<DataBaseItems> currHistoryItems = new List<DataBaseItems>();
                        DataBaseItems value = new DataBaseItems("tagValue", tagHistoryValues.Value[i].Value, "VARCHAR", DbType.String, false, false);
                        DataBaseItems quality = new DataBaseItems("quality", tagHistoryValues.Value[i].Quality, "INTEGER", DbType.Int32, false, false);
                        // Converted the same way as on disk: the stored ticks are treated as local
                        // time and shifted to UTC.
                        long ts = new DateTime(tagHistoryValues.Value[i].Timestamp).ToUniversalTime().Ticks;
                        DataBaseItems ts_df = new DataBaseItems("ts", ts, "DECIMAL", DbType.Decimal, false, false);

                        currHistoryItems.Add(value);
                        currHistoryItems.Add(quality);
                        currHistoryItems.Add(ts_df);

                        // A format type of 0 adds no formatted column, 1 formats the UTC time
                        // directly, and any other value converts it to local time first. All
                        // formatting uses the invariant culture and the pattern taken from
                        // excludedNames.
                        if (c.Key.TsFormatTypeIndex != 0)
                        {
                            string tsFormatted = (c.Key.TsFormatTypeIndex != 1) ? new DateTime(ts).ToLocalTime().ToString(tsFormatting, System.Globalization.CultureInfo.InvariantCulture) : new DateTime(ts).ToString(tsFormatting, System.Globalization.CultureInfo.InvariantCulture);
                            DataBaseItems tsFormatted_df = new DataBaseItems("tsFormatted", tsFormatted, "VARCHAR", DbType.String, false, false);
                            currHistoryItems.Add(tsFormatted_df);
                        }

                        // Rows are only collected here; nothing is sent until the file's loop
                        // ends.
                        dataBaseItems.Add(currHistoryItems);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.History, string.Format(StringTable.HistoryManager_DebugLog, c.Key.TagName, tagHistoryValues.Value[i].Value, tagHistoryValues.Value[i].Quality, tagHistoryValues.Value[i].TimeFormatted));
                    }

                    // Create the item name fixed
                    string itemName = c.Key.TagName;
                    // Vector tags take their table name from the current file key, not from the tag
                    // name.
                    if (TagManager.GetRuntimeTagFromTagName(itemName) is AbstractVector)
                        itemName = ExtractHistoryName(tagHistoryValues.Key);
                    // A name that fails validation is replaced by its converted table name;
                    // SaveItem is also given the "hist_" prefix.
                    if (!DatabaseManager.ValidateTableName(itemName))
                        // Get the correct fixed name of the item
                        itemName = DatabaseManager.TagNameToTableName(itemName);

                    // Save item
                    if (databaseManager.SaveItem(itemName, dataBaseItems, "hist_", c.Key.DatabaseConnection, true, createThread))
                        RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.History, string.Format(StringTable.HistoryManager_DebugHistorySave_Database, c.Key.TagName));
                    else
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.History, string.Format(StringTable.HistoryManager_DebugHistorySave_Database_Error, c.Key.TagName, string.IsNullOrEmpty(databaseManager.ConnectionError) ? StringTable.Database_Connection_Error : databaseManager.ConnectionError));
                }
            }
            catch (Exception exc)
            {
                // An exception stops the whole item, so any files not yet saved are skipped.
                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.History, "WriteHistoryItemOnDatabase -- ", exc);
            }
            finally
            {
                // Release
                myMutex.ReleaseMutex();
                // The mutex is released whether the save succeeded or failed.
                myMutex = null;
            }
        }

        /// <summary>
        /// Get unsaved item histories
        /// </summary>
        /// <param name="tagName">Name of the tag</param>
        /// <returns></returns>
        public List<HistoryEngItem> GetUnsavedHistories(string tagName)
        {
            // Gathers results from frontBuffer first, then from backBuffer.
            List<HistoryEngItem> unsaveHistories = new List<HistoryEngItem>();

            unsaveHistories.AddRange(VerifyUnsavedHistories(frontBuffer, tagName));
            unsaveHistories.AddRange(VerifyUnsavedHistories(backBuffer, tagName));

            return unsaveHistories;
        }

        private List<HistoryEngItem> VerifyUnsavedHistories(Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>> sorteds, string tagName)
        {
            // Takes the same lock as WriteDiscrepantItems, so reading waits while that buffer is
            // being cleared.
            lock (sorteds)
            if (sorteds.Count > 0)
            {
                foreach (KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>> currentItem in sorteds)
                {
                    // Tag names are compared without regard to case by upper-casing both sides.
                    if (currentItem.Key.TagName.ToUpper().Equals(tagName.ToUpper()))
                    {
                        foreach (KeyValuePair<string, List<HistoryEngItem>> valuesUnsaveHistory in currentItem.Value)
                        {
                            // Returns a copy of the first file list of the first matching item.
                            return new List<HistoryEngItem>(valuesUnsaveHistory.Value);
                        }
                    }
                }
            }

            // Returned when the buffer is empty or no item matches the tag name.
            return new List<HistoryEngItem>();
        }

        private void sortDataOnCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs when a write worker ends, whether it succeeded or failed; WriteDiscrepantItems
            // does nothing while this count is above zero.
            ProcessedCount--;
        }

        /// <summary>
        /// Builds an upper-cased file name with an eight-digit year, month and day date and the HF
        /// extension. For example, tank1 gives TANK1_ followed by the date and .HF; cutting such a
        /// name at its last underscore gives back TANK1.
        /// </summary>
        private string getLogFileName(string name, DateTime date) => string.Format("{0}_{1:yyyyMMdd}.{2}", name.ToUpper(), date, "HF");
    }
}
