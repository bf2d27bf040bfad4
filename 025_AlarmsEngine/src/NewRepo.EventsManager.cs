/*
 * Stores alarm and event items either as daily text files in the project's Alarms folder or as
 * rows in a database table, chosen by project settings. OnEvent routes each incoming item: nothing
 * is stored unless ProjectSettingsHandler.SaveEventsToDisk is set, SaveType 0 selects the file
 * path and any other value the database path. File writes, file reads, redundancy merges and
 * database inserts take a named system mutex built from the daily file path, so every thread or
 * process using the same name is serialized per day. The shared databaseManager field is created
 * lazily and rebuilt whenever the configured connection string changes; TableName and CheckTable
 * dereference it, so one of the database methods or LoadDatabaseManager must run first. On a
 * redundant installation, a server in standby skips writes, and
 * ProcessEventHistoryRedundancyFileMerge later folds "_redundancy" files into the matching daily
 * files.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.DataBaseHelper;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;

namespace AlarmsEngine
{
    /// <summary>
    /// Class for the persistent storage of the struct messages (alarms and events)
    /// </summary>
    /// <remarks>Used also for the sequence of events</remarks>
    public class EventsManager
    {
        /// <summary>
        /// Daily files are named "ev_" plus an eight-digit yyyyMMdd date plus ".EV", GetOldestEvent
        /// searches "*.EV", and redundancy copies end in ".EV_redundancy".
        /// </summary>
        public const string EVENT_FILE_EXTENSION = "EV";

        private bool saveToFile;
        private int? daysToKeep;
        private bool neverDeleteHistory;

        /// <summary>
        /// Null until LoadDatabaseManager or a database-backed method creates it; it is replaced
        /// when ProjectSettingsHandler.DatabaseConnection no longer equals the connection it holds.
        /// </summary>
        private DatabaseManager databaseManager;

        // ***************************************************

        /// <summary>
        /// Constructor 
        /// </summary>
        public EventsManager()
        {
        }

        // ***************************************************
        #region Properties
        // ***************************************************

        /// <summary>
        /// Set to true if messages are to be stored on HD
        /// </summary>
        public bool SaveToFile { get { return saveToFile; } set { saveToFile = value; } }

        /// <summary>
        /// Configurable number of days to keep historical data 
        /// </summary>
        public int? DaysToKeep { get { return daysToKeep; } set { daysToKeep = value; } }

        // ***************************************************

        /// <summary>
        /// If file exceeds specified size, oldest entries will be deleted
        /// </summary>
        public bool NeverDeleteHistory { get { return neverDeleteHistory; } set { if (neverDeleteHistory != value) neverDeleteHistory = value; } }

        #endregion

        // ***************************************************
        #region Private Functions
        // ***************************************************

        /// <summary>
        /// Find the filename extension
        /// </summary>
        /// <param name="filename">filename</param>
        /// <returns>The date if successful, null if not</returns>
        private DateTime? extractDate(string filename)
        {
            // parse the file type
            int lastIndex = filename.LastIndexOf('_');
            // Works on a full path too, because only the last underscore counts, so underscores in
            // directory names are ignored; a name with no underscore, such as "ev.EV" from
            // AssembleFilename, yields null.
            if (lastIndex < 0)
                return null;
            // For ".../ev_YYYYMMDD.EV" this leaves "YYYYMMDD.EV".
            string extension = filename.Substring(lastIndex + 1);

            lastIndex = extension.LastIndexOf('.');
            if (lastIndex < 0)
                return null;

            // Removing from the last dot onward leaves just the eight date digits.
            extension = extension.Substring(0, lastIndex);

            // Fixed positions: digits 0-3 are the year, 4-5 the month, 6-7 the day; a remainder
            // shorter than eight characters makes Substring throw ArgumentOutOfRangeException,
            // which reaches the caller.
            string year = extension.Substring(0, 4);
            string month = extension.Substring(4, 2);
            string day = extension.Substring(6, 2);

            // Non-numeric text throws FormatException and an impossible month or day throws
            // ArgumentOutOfRangeException; the result is always midnight of that day.
            return new DateTime(Int32.Parse(year), Int32.Parse(month), Int32.Parse(day));
        }

        // ***************************************************

        /// <summary>
        /// Assembles the name of the file to open
        /// </summary>
        /// <returns>The file name string </returns>
        public static string AssembleFilename()
        {
            // Produces the Alarms folder path plus the single undated name "ev.EV", unlike the
            // dated names that the write and read methods use.
            String filename = Path.Combine(Paths.AppendProjectPath("Alarms"), "ev" + '.' + EVENT_FILE_EXTENSION);

            return filename;
        }

        // ***************************************************

        /// <summary>
        /// Handles the construction of the file
        /// </summary>
        /// <returns>the constructed file name</returns>
        private string assembleFilenameForWriting(DateTime date)
        {
            string filename = null;

            try
            {
                // Returns only the name, such as "ev_YYYYMMDD.EV" with the date's year, month and
                // day, without a directory; each caller joins it to the Alarms folder itself.
                filename = String.Format("ev_{0:yyyyMMdd}.{1}", date, EVENT_FILE_EXTENSION);
            }
            catch (Exception ex)
            {
                // Formatting errors are logged here and String.Empty is returned instead of
                // letting the exception escape.
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.APP, "EventsManager AssembleFilename", ex);
                filename = String.Empty;
            }

            return filename;
        }

        // ***************************************************
        #endregion

        public void OnEvent(EventItem item)
        {
            // The global project setting decides, not the SaveToFile property of this instance.
            if (ProjectSettingsHandler.SaveEventsToDisk)
            {
                // SaveType 0 means daily text files; every other value sends the item to the
                // database.
                if (ProjectSettingsHandler.SaveType == 0)
                {
                    WriteEventItemOnDisk(item);
                }
                else
                {
                    AddQueueToDatabase(item);
                }
            }
        }

        /// <summary>
        /// Appends each item to the daily file named from its OrderTime in Paths.AlarmsPath; a null
        /// or empty list does nothing. Exceptions are not caught here, but the finally block still
        /// closes the file and releases the mutex before they propagate.
        /// </summary>
        public void WriteDiscrepantItems(List<EventEngItem> items)
        {
            if (items != null && items.Count > 0)
            {
                FileStream alarmFileStream = null;
                StreamWriter alarmFileWriter = null;
                string lastCheckedFile = null;

                foreach (EventEngItem item in items)
                {
                    DateTime itemDateTime = item.OrderTime;
                    // Items can belong to different days, so the target file is worked out again
                    // for every item.
                    string fileName = assembleFilenameForWriting(itemDateTime);

                    var path = System.IO.Path.Combine(Paths.AlarmsPath, fileName);
                    // Each item opens its daily file inside that file's mutex and closes it again
                    // before the mutex is released, so no writer is left open between items.
                    if (lastCheckedFile == null || lastCheckedFile != fileName)
                    {
                        if (alarmFileWriter != null)
                            alarmFileWriter.Close();

                        if (alarmFileStream != null)
                        {
                            alarmFileStream.Close();
                            alarmFileStream.Dispose();
                        }

                    }

                    {
                        Mutex historyFileMutex;
                        bool createdNew;
                        // Directory separators are replaced because a backslash in a mutex name is
                        // reserved for the Global\ and Local\ prefixes; the same path therefore
                        // always yields the same name in every method. When the mutex already
                        // exists, the requested initial ownership is not granted, so WaitOne below
                        // is needed to acquire it.
                        historyFileMutex = new Mutex(true, path.Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "_"), out createdNew);
                        if (!createdNew)
                            historyFileMutex.WaitOne();

                        try
                        {
                            // FileMode.Append creates the file when it is missing and positions at
                            // its end, so existing lines are kept.
                            alarmFileStream = new FileStream(path, FileMode.Append, FileAccess.Write);
                            alarmFileWriter = new StreamWriter(alarmFileStream);
                            // One serialized item per line; getEventDataFromFile and the
                            // redundancy merge read back line by line and rely on this layout.
                            alarmFileWriter.WriteLine(item.Serialize());
                        }
                        finally
                        {
                            // Writer, stream and mutex are released on every exit, and the fields
                            // are set to null so the next item starts fresh.
                            if (alarmFileWriter != null)
                            {
                                alarmFileWriter.Close();
                                alarmFileWriter = null;
                            }

                            if (alarmFileStream != null)
                            {
                                alarmFileStream.Dispose();
                                alarmFileStream = null;
                            }

                            if (historyFileMutex != null)
                            {
                                historyFileMutex.ReleaseMutex();
                                historyFileMutex = null;
                            }
                        }
                    }
                }

                if (alarmFileWriter != null)
                {
                    alarmFileWriter.Close();
                    alarmFileWriter = null;
                }

                if (alarmFileStream != null)
                {
                    alarmFileStream.Dispose();
                    alarmFileStream.Close();
                    alarmFileStream = null;
                }
            }
        }

        public void WriteEventItemOnDisk(EventItem item)
        {
            // A redundant server in SERVER_STANDBY writes nothing; only that state is checked
            // here, whereas the database path also skips the transition states.
            if (ProjectSettingsHandler.IsAppRedundant && RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.SERVER_STANDBY)
                return;

            EventEngItem eventItem = null;

            Mutex historyFileMutex = null;
            FileStream eventFileStream = null;
            StreamWriter eventFileWriter = null;

            try
            {
                // The day file comes from EventTime, while WriteDiscrepantItems uses OrderTime.
                string fileName = assembleFilenameForWriting(item.EventTime);
                // The path string must match the one other methods build for the same day, since
                // the mutex name is derived from it.
                var path = Paths.AppendProjectPath("Alarms") + System.IO.Path.DirectorySeparatorChar + fileName;
                bool createdNew;

                historyFileMutex = new Mutex(true, path.Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "_"), out createdNew);
                if (!createdNew)
                    historyFileMutex.WaitOne();

                eventFileStream = new FileStream(path, FileMode.Append, FileAccess.Write);

                eventFileWriter = new StreamWriter(eventFileStream);

                // The EventItem is converted to EventEngItem only to serialize it; the copy is
                // disposed in finally.
                eventItem = new EventEngItem(item);
                eventFileWriter.WriteLine(eventItem.Serialize());

                RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.APP, string.Format(StringTable.EventsManager_DebugLog_Disk, item.MessageString, item.GroupString, item.EventTime));
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller is not told and the item is not
                // stored.
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.APP, "WriteHistoryItemOnDisk -- ", ex);
            }
            finally
            {
                if (eventItem != null)
                {
                    eventItem.Dispose();
                    eventItem = null;
                }

                // Closing the writer also closes its base stream; the CanWrite test keeps a writer
                // whose stream is already closed from being closed again.
                if (eventFileWriter != null && eventFileWriter.BaseStream.CanWrite)
                {
                    eventFileWriter.Close();
                    eventFileWriter.Dispose();
                    eventFileWriter = null;
                }

                if (eventFileStream != null)
                {
                    eventFileStream.Close();
                    eventFileStream.Dispose();
                    eventFileStream = null;
                }

                if (historyFileMutex != null)
                {
                    // The mutex is released even after a failure, so other writers of the same day
                    // are not blocked.
                    historyFileMutex.ReleaseMutex();
                    historyFileMutex = null;
                }
            }
        }

        // ***************************************************

        #region DataBase Wrapper

        public string TableName
        {
            get
            {
                // With no connection string the name is plain "ev"; otherwise "_" and a suffix
                // taken from the connection are appended. databaseManager must already exist.
                string suffix = string.IsNullOrEmpty(databaseManager.DatabaseConnection) ? "" : "_" + DatabaseManager.GetSuffixDatabaseConnection(databaseManager.DatabaseConnection);
                return "ev" + suffix;
            }
        }

        /// <summary>
        /// Create new DatabaseManager if there are DatabaseConnection change
        /// </summary>
        public void LoadDatabaseManager()
        {
            // Creates the manager on first use and rebuilds it when the configured connection
            // string has changed, so later calls use the current setting.
            if (databaseManager == null)
                databaseManager = new DatabaseManager(ProjectSettingsHandler.DatabaseConnection);
            if (databaseManager.DatabaseConnection != ProjectSettingsHandler.DatabaseConnection)
                databaseManager = new DatabaseManager(ProjectSettingsHandler.DatabaseConnection);
        }

        public bool CheckTable()
        {
            // Returns false when no connection is made; the argument is passed to TryConnect as
            // given.
            if (!databaseManager.TryConnect(10))
                return false;
            if (!databaseManager.CheckTableExists(TableName))
            {
                // A default EventItem is mapped only to obtain the column names and types for the
                // new table's schema.
                List<DataBaseItems> items = FromEventItemToDatabase(new EventItem());

                // An existing table returns true without changes; otherwise the result of
                // CreateTable is returned.
                return databaseManager.CreateTable(TableName, items);
            }
            return true;
        }

        private List<DataBaseItems> FromEventItemToDatabase(EventItem item)
        {
            // Column order is Message, Priority, Gp, ts; CheckTable uses the same list to define
            // the schema, so new columns must be added here to reach both.
            var items = new List<DataBaseItems>
			    {
			        new DataBaseItems("Message", item.MessageString, "VARCHAR", DbType.String, false, false),
			        new DataBaseItems("Priority", item.PriorityInt, "INTEGER", DbType.Int32, false, false)
			    };

            // A null group is stored as an empty string.
            items.Add(new DataBaseItems("Gp", item.GroupString ?? "", "VARCHAR", DbType.String, false, false));

            // Time is stored as UTC ticks in a DECIMAL column, so rows compare by absolute
            // instant; for example one second is 10,000,000 ticks.
            items.Add(new DataBaseItems("ts", item.EventTime.ToUniversalTime().Ticks, "DECIMAL", DbType.Decimal, false, false));

            return items;
        }

        public DatabaseManager DatabaseManager
        {
            get { return databaseManager; }
        }

        /// <summary>
        /// Handles digital database insertion for events
        /// </summary>
        private void AddQueueToDatabase(EventItem item)
        {
            Mutex historyFileMutex = null;
            bool createdNew = false;

            // Besides SERVER_STANDBY, the two transition states also skip the insert, so a
            // redundant server writes only outside these three states.
            if (ProjectSettingsHandler.IsAppRedundant)
            {
                //un server ridondato in standby o in transizione non scrive sul DB
                if (RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.SERVER_TRANSITION_STANDBY ||
                    RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.SERVER_STANDBY ||
                    RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.SERVER_STANDBY_TRANSITION)
                    return;
            }

            try
            {
                string fileName = assembleFilenameForWriting(item.EventTime);
                var path = Paths.AppendProjectPath("Alarms") + System.IO.Path.DirectorySeparatorChar + fileName;

                // Takes the same per-day mutex as the file writers, even though no file is written
                // here, so a database insert and file access for that day do not overlap.
                historyFileMutex = new Mutex(true, path.Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "_"), out createdNew);
                if (!createdNew)
                    historyFileMutex.WaitOne();

                // Without a configured connection the item is only logged as an error and dropped.
                if (string.IsNullOrEmpty(ProjectSettingsHandler.DatabaseConnection))
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.APP, string.Format(StringTable.Event_NoDatabaseItem, item.MessageString));
                }
                else
                {
                    // Same lazy rebuild rule as LoadDatabaseManager.
                    if (databaseManager == null || databaseManager.DatabaseConnection != ProjectSettingsHandler.DatabaseConnection)
                        databaseManager = new DatabaseManager(ProjectSettingsHandler.DatabaseConnection);

                    // SaveItem takes a list of rows; this call sends a single row for this item.
                    List<List<DataBaseItems>> valuesLists = new List<List<DataBaseItems>>
	                {
	                    FromEventItemToDatabase(item)
	                };

                    // The table argument is the literal "ev"; success and failure are both
                    // reported only through the log.
                    if (databaseManager.SaveItem("", valuesLists, "ev", ProjectSettingsHandler.DatabaseConnection, false, true))
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.APP, string.Format(StringTable.EventsManager_DebugLog_Database, item.MessageString, item.GroupString, item.EventTime));
                    }
                    else
                    {
                        // The manager's own ConnectionError is reported when it has text;
                        // otherwise a generic connection error string is used.
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.APP, String.Format(StringTable.EventsManager_DebugLog_Database_Error,
                            item.MessageString, item.GroupString, item.EventTime, string.IsNullOrEmpty(databaseManager.ConnectionError) ? StringTable.Database_Connection_Error : databaseManager.ConnectionError));
                    }
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.APP, "WriteEventItemOnDatabase -- ", ex);
            }
            finally
            {
                if (historyFileMutex != null)
                {
                    historyFileMutex.ReleaseMutex();
                    historyFileMutex = null;
                }
            }
        }

        #endregion

        // ***************************************************
        #region Method declared in interface
        // ***************************************************

        /// <summary>
        ///  Extracting oldest Event Data 
        /// </summary>
        /// <returns>Returning oldest Event Data.</returns>
        public DateTime GetOldestEvent()
        {
            // get the oldest alarm message
            DateTime ret = DateTime.Now;

            // Starts from DateTime.Now, so with no dated file or no rows the current time is
            // returned.
            if (ProjectSettingsHandler.SaveType == 0)
            {
                // Only names ending in ".EV" match, so ".EV_redundancy" copies are not counted.
                string[] files = Directory.GetFiles(Paths.AppendProjectPath("Alarms"), "*." + EVENT_FILE_EXTENSION);

                for (int i = 0; i < files.Length; ++i)
                {
                    var file = files[i];

                    // computing the datetime information
                    DateTime? date = extractDate(file);
                    // Files whose names give no date, such as "ev.EV", are skipped; a malformed
                    // date after an underscore throws from extractDate and leaves this method.
                    if (date == null)
                        continue;

                    // Keeps the minimum; file dates are midnight, so the result is the start of
                    // the oldest day.
                    if (ret > date.Value)
                        ret = date.Value;
                }
            }
            else
            {
                if (databaseManager == null || databaseManager.DatabaseConnection != ProjectSettingsHandler.DatabaseConnection)
                    databaseManager = new DatabaseManager(ProjectSettingsHandler.DatabaseConnection);

                // .Date trims the time of day to match the midnight values of the file branch.
                var firstEventDate = databaseManager.GetFirstEventDate(TableName).Date;
                // A default(DateTime) result is treated as an empty table and leaves ret at Now.
                if (firstEventDate != default(DateTime))
                    ret = firstEventDate;
            }

            return ret;
        }
        // ***************************************************

        /// <summary>
        /// From a single alarm history file retrieve all the stored messages.
        /// </summary>
        /// <returns>The historical message list.</returns>
        public IList<EventItem> getEventDataFromFile(DateTime day)
        {
            // return the msg list
            List<EventItem> events = new List<EventItem>();
            // Reads the single daily file for the given day; a missing file yields an empty list.
            var path = Paths.AppendProjectPath("Alarms");
            var filename = assembleFilenameForWriting(day);
			var filePath = path + System.IO.Path.DirectorySeparatorChar + filename;

			if (System.IO.File.Exists(filePath))
			{
				Mutex historyFileMutex = null;
				FileStream historyFile = null;
				StreamReader historyFileReader = null;

				try
				{
					bool createdNew;
					// Same per-day mutex name as the writers, so reading never overlaps a write to
					// the same file.
					historyFileMutex = new Mutex(true, filePath.Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "_"), out createdNew);
					if (!createdNew)
						historyFileMutex.WaitOne();

					// FileShare.Read lets other readers open the file while it is being read.
					historyFile = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
					historyFileReader = new StreamReader(historyFile);

					while (!historyFileReader.EndOfStream)
					{
                        // Lines that deserialize to null are skipped rather than stopping the
                        // read.
                        EventEngItem evItem = EventEngItem.Deserialize(historyFileReader.ReadLine());
                        if (evItem != null)
                        {
                            events.Add(evItem);
                        }
					}
				}
				catch (Exception ex)
				{
					// After an error the items read so far are still returned.
					RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.APP, "getAlarmDataFromFile -- ", ex);
				}
				finally
				{
					if (historyFileReader != null && historyFileReader.BaseStream.CanRead)
					{
						historyFileReader.Close();
						historyFileReader = null;
					}

					if (historyFile != null && historyFile.CanRead)
					{
						historyFile.Close();
						historyFile.Dispose();
						historyFile = null;
					}

					historyFileMutex.ReleaseMutex();
					historyFileMutex = null;
				}
			}
            return events;
        }

        /// <summary>
        /// Process the alarm history files created on standby.
        /// </summary>
        public void ProcessEventHistoryRedundancyFileMerge()
        {
            //cerca tutti i file di log con estensione _redundancy
            string[] extractedFiles = Directory.GetFiles(Paths.AlarmsPath);
            //processa ogni file di log da solo

            string file;

            // Every file in Paths.AlarmsPath is examined; each is merged in its own try block, so
            // one failure does not stop the others.
            for (int i = 0; i < extractedFiles.Length; ++i)
            {
                file = extractedFiles[i];

                Mutex alarmFileMutex = null;
                StreamReader alarmFileReader = null;

                try
                {
                    // Only names like "ev_YYYYMMDD.EV_redundancy" are processed; all other files
                    // pass through untouched.
                    if (file.EndsWith(".EV_redundancy"))
                    {

                        //apri file di backup e mergia con quello esistente
                        alarmFileReader = new StreamReader(file);

                        // The redundancy copy is read completely before the daily file's mutex is
                        // taken.
                        List<EventEngItem> readItems = new List<EventEngItem>();
                        string line;
                        while ((line = alarmFileReader.ReadLine()) != null)
                        {
                            readItems.Add(EventEngItem.Deserialize(line));
                        }

                        alarmFileReader.Close();
                        alarmFileReader = null;

                        // Cutting at the last underscore removes "_redundancy", leaving the daily
                        // file path ".../ev_YYYYMMDD.EV".
                        var filePath = file.Substring(0, file.LastIndexOf("_"));

                        bool createdNew;
                        alarmFileMutex = new Mutex(true, filePath.Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "_"), out createdNew);
                        if (!createdNew)
                            alarmFileMutex.WaitOne();

                        //se e' presente il file originale, si legge e si crea una lista mergiata
                        List<EventEngItem> alarmItems = new List<EventEngItem>();
                        // When no daily file exists yet, the merge result is just the redundancy
                        // copy.
                        if (System.IO.File.Exists(filePath))
                        {
                            alarmFileReader = new StreamReader(filePath);
                            while ((line = alarmFileReader.ReadLine()) != null)
                            {
                                alarmItems.Add(EventEngItem.Deserialize(line));
                            }

                            alarmFileReader.Close();
                            alarmFileReader = null;
                        }

                        StreamWriter alarmFileWriter = null;

                        // Union drops duplicates according to EventEngItem's equality, keeping the
                        // daily file's entries first.
                        List<EventEngItem> writeEventList = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Union(alarmItems, readItems));
                        // Sorts by OrderTime; null entries get key 0 and sort first, and OrderBy
                        // keeps equal keys in their current order.
                        writeEventList = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(writeEventList, st => st == null ? 0 : st.OrderTime.Ticks));

                        //crea file di scrittura e scrivi l'aggregazione dei dati ordinata
                        alarmFileWriter = new StreamWriter(filePath);

                        // The StreamWriter above replaced the daily file, so it is rewritten with
                        // the merged, ordered list; null entries are left out.
                        foreach (var item in writeEventList)
                        {
                            if (item != null)
                                alarmFileWriter.WriteLine(item.Serialize());
                        }
                        alarmFileWriter.Close();
                        alarmFileWriter = null;

                        //cancella il file di ridondanza
                        System.IO.File.Delete(file);

                        // The redundancy copy has been deleted only after the rewrite finished;
                        // the field is set to null so finally does not release the mutex a second
                        // time.
                        alarmFileMutex.ReleaseMutex();
                        alarmFileMutex = null;
                    }
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.APP, "Merging alarm history redundancy files -- ", ex);
                }
                finally
                {
                    // Releases the mutex only when an exception left it held.
                    if (alarmFileMutex != null)
                    {
                        alarmFileMutex.ReleaseMutex();
                        alarmFileMutex = null;
                    }
                }
            }

            //se non restano file di ridondanza, non c'e' piu' nulla da processare
            var paths = Directory.GetFiles(Paths.AlarmsPath);
            // The folder is scanned again after the loop, so the flag is cleared only when no
            // redundancy file remains; failed merges keep it set for a later run.
            var path = Array.Find(paths, s => s.EndsWith(".EV_redundancy"));
            if (string.IsNullOrEmpty(path))
            {
                RedundancyHelper.HasEVFileToProcess = false;
            }
        }

        public IList<EventItem> getEventDataFromDB(DateTime start, DateTime end, AlarmHistFilter eventHistFilter)
        {
            // Rebuilds the manager when needed, then queries the table between start and end with
            // the given filter.
            if (databaseManager == null || databaseManager.DatabaseConnection != ProjectSettingsHandler.DatabaseConnection)
                databaseManager = new DatabaseManager(ProjectSettingsHandler.DatabaseConnection);
            return databaseManager.GetEventItems(TableName, start, end, eventHistFilter);
        }
        #endregion
    }
}
