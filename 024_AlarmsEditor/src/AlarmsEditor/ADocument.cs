/*
 * Keeps the alarm items of one alarms document, the storage form of its alarm history and the
 * database connection; those three fields are the ones marked for DataContract serialization here.
 * History is kept either as one .ALR text file per day (AlarmType 0) or in a database table
 * (AlarmType 1). m_nAlarmTypeSaved remembers the form last saved. When Save finds it differs from
 * AlarmType while old history exists, it asks the user and stores the answer in m_updateOldAlarms,
 * and CreateOldChanged then either copies the history into the new form and removes the old one,
 * or only removes it. Daily files are written and read under a named Mutex built from the file
 * path, and the FillView event lets views refill after GetTagReferences renames tags and saves
 * through NotifyFillViewEvent.
 */
namespace AlarmsEditor
{
    using ConfigSuite;
    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings;
    using ConfigSuite.RuntimeConfiguration;
    using AlarmsEditor.Controls;
    using Editors;
    using Kernel.Alarm;
    using Kernel.DataBaseHelper;
    using Kernel.Helpers;
    using Kernel.Logic;
    using Kernel.Messages;
    using Kernel.Tag;
    using Memento;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using WPFHelpers.DataVirtualization;
    using WPFHelpers.Dialogs;

    [DataContract(Namespace = "AlarmsEditor", Name = "ADocument")]
    public partial class ADocument : AbstractDocument
    {
        #region Members

        /// <summary>
        /// Storage form of the alarm history: 0 means daily .ALR files and 1 means a database
        /// table. The AlarmType setter also accepts 2, for which the history handling in this class
        /// takes no action.
        /// </summary>
        [DataMember(Name = "AlarmType")]
        private int m_nAlarmType;
        /// <summary>
        /// Name of the database connection used for history tables. When it is empty, as the
        /// constructor sets it, the copy branches of CreateOldChanged log a warning and stop.
        /// </summary>
        [DataMember(Name = "DatabaseConnection")]
        private string m_sDatabaseConnection;
        /// <summary>
        /// Alarm items of the document. The list reference never changes; Save and SaveAs clear and
        /// refill its contents, and Dispose empties it.
        /// </summary>
        [DataMember(Name = "AlarmItems")]
        readonly List<AlarmItem> m_Alarms;

        /// <summary>
        /// FillView event.
        /// </summary>
        private FillView m_FillViewEvent;
        /// <summary>
        /// Storage form the history had at the last save. While it differs from m_nAlarmType, Save
        /// treats the history as pending conversion. Save, SaveAs and Dispose set it to the current
        /// AlarmType afterwards.
        /// </summary>
        private int m_nAlarmTypeSaved;
        /// <summary>
        /// Connection names set from outside. While this is null or empty, the ConnectionItems
        /// getter builds its list from the project settings instead.
        /// </summary>
        private List<string> m_connectionItems;
        /// <summary>
        /// Answer to the change-of-type prompt. Null means nothing to do, false means copy the old
        /// history into the new form and then remove it, and true means only remove it. Save resets
        /// it to null after acting on it.
        /// </summary>
        private bool? m_updateOldAlarms;
        /// <summary>
        /// Set at the end of the first Dispose so that a second call returns at once.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Set by CreateOldFileDatabase when any file could not be imported; CreateOldChanged then
        /// keeps the files instead of deleting them.
        /// </summary>
        private bool m_fileImportFailed;


        #endregion

        #region Events

        /// <summary>
        /// FillView event handler.
        /// </summary>
        public event FillView FillViewEvent
        {
            // Lock-free add: it reads the current delegate, combines the handler into a new one
            // and publishes it with CompareExchange only if the field still holds the value it
            // read. If another thread changed the field in between, the loop retries with the
            // newer value, so no concurrent registration is lost.
            add
            {
                FillView origEvent = m_FillViewEvent;
                FillView newEvent;
                FillView evtConvert;
                do
                {
                    newEvent = origEvent;
                    evtConvert = (FillView)Delegate.Combine(newEvent, value);
                    origEvent = System.Threading.Interlocked.CompareExchange(ref m_FillViewEvent, evtConvert, newEvent);
                }
                while (origEvent != (object)newEvent);
            }
            // Same compare-and-swap loop as add, using Delegate.Remove. Removing a handler that is
            // not registered returns the same delegate, so the exchange succeeds and the loop ends
            // after one pass.
            remove
            {
                FillView origEvent = m_FillViewEvent;
                FillView newEvent;
                FillView evtConvert;
                do
                {
                    newEvent = origEvent;
                    evtConvert = (FillView)Delegate.Remove(newEvent, value);
                    origEvent = System.Threading.Interlocked.CompareExchange(ref m_FillViewEvent, evtConvert, newEvent);
                }
                while (origEvent != (object)newEvent);
            }
        }

        /// <summary>
        /// Register the handler to the FillView event.
        /// </summary>
        /// <param name="handler">Handler to register.</param>
        public void RegisterFillViewEvent(FillView handler)
        {
            // While the application is being validated, the handler is simply added through the
            // accessor with no check for an earlier registration, so repeated calls add it
            // repeatedly.
            if (LogicalCompiler.ValidatingApplication)
            {
                FillViewEvent += handler;
                return;
            }

            // With nothing registered the handler is added directly. Otherwise every delegate with
            // the same method is removed first, even one bound to another instance, so after this
            // call that method is held exactly once.
            if (m_FillViewEvent == null)
            {
                m_FillViewEvent += handler;
            }
            else
            {
                UnregisterFillViewEvent(handler);
                m_FillViewEvent += handler;
            }
        }

        /// <summary>
        /// Unregister the handler from the FillView event.
        /// </summary>
        /// <param name="handler">Handler to unregister.</param>
        public void UnregisterFillViewEvent(FillView handler)
        {
            // Removes every registered delegate whose MethodInfo equals the handler's, whichever
            // object it is bound to, so a handler from one instance also removes the same method
            // bound to another instance.
            if (m_FillViewEvent == null)
            {
                return;
            }

            // Works on a snapshot of the invocation list, so removing entries inside the loop does
            // not disturb the iteration.
            Delegate[] registeredDelegates = m_FillViewEvent.GetInvocationList();
            for (int nIndex = 0; nIndex < registeredDelegates.Length; nIndex += 1)
            {
                Delegate evtDelegate = registeredDelegates[nIndex];
                if (evtDelegate.Method == handler.Method)
                {
                    FillViewEvent -= (FillView)evtDelegate;
                }
            }
        }

        /// <summary>
        /// Is on fill view.
        /// </summary>
        /// <param name="handler">the on fill view.</param>
        public bool IsOnFillViewRegistered(FillView handler)
        {
            // Matches by method name only: any registered delegate whose method has the same name
            // counts, even one declared in another type or bound to another object.
            if (m_FillViewEvent != null)
            {
                Delegate[] registeredDelegates = m_FillViewEvent.GetInvocationList();
                for (int nIndex = 0; nIndex < registeredDelegates.Length; nIndex += 1)
                {
                    if (((FillView)registeredDelegates[nIndex]).Method.Name == handler.Method.Name)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Sets an empty connection and an empty alarm list. m_nAlarmType still holds its default 0
        /// here, so AlarmTypeSaved starts at 0 as well.
        /// </summary>
        public ADocument()
        {
            m_sDatabaseConnection = "";
            m_Alarms = new List<AlarmItem>();

            m_nAlarmTypeSaved = m_nAlarmType;
        }

        #endregion

        #region Conection Properties

        /// <summary>
        /// Gets or sets the connection items.
        /// </summary>
        /// <value>
        /// The connection items.
        /// </value>
        public List<string> ConnectionItems
        {
            get
            {
                // A null or empty stored list falls back to the keys of
                // ProjectSettingsHandler.DataBaseConnections. That list is built anew on each read
                // and not stored, so later settings changes show up, and edits to the returned
                // list are not kept.
                if (m_connectionItems == null || m_connectionItems.Count == 0)
                {
                    List<string> list = new List<string>();
                    foreach(string item in ProjectSettingsHandler.DataBaseConnections.Keys)
                    {
                        list.Add(item);
                    }

                    return list;
                }

                return m_connectionItems;    
            }

            set
            {
                m_connectionItems = value;
            }
        }

        /// <summary>
        /// Gets or sets the database connection.
        /// </summary>
        /// <value>
        /// The database connection.
        /// </value>
        public string DatabaseConnection
        {
            get
            {
                return m_sDatabaseConnection;
            }

            set
            {
                // Assigning the current value does nothing; a real change is wrapped in
                // SetChanging and SetChanged with the property name.
                if (m_sDatabaseConnection != value)
                {
                    SetChanging("DatabaseConnection");
                    m_sDatabaseConnection = value;
                    SetChanged("DatabaseConnection");
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type of the alarm.
        /// </summary>
        /// <value>
        /// The type of the alarm.
        /// </value>
        public int AlarmType
        {
            get
            {
                return m_nAlarmType;
            }

            set
            {
                // Equal values return without notification, and values outside 0 to 2 are ignored
                // silently; for example, setting 5 leaves the type as it was.
                if (m_nAlarmType == value)
                {
                   return;
                }

                if (value < 0 || value > 2)
                {
                    return;
                }

                SetChanging("AlarmType");
                m_nAlarmType = value;
                SetChanged("AlarmType");
            }
        }

        /// <summary>
        /// Gets or sets the type of the alarm saved.
        /// </summary>
        /// <value>
        /// The type of the alarm saved.
        /// </value>
        public int AlarmTypeSaved
        {
            get
            {
                return m_nAlarmTypeSaved;
            }

            // Unlike AlarmType, this property raises no SetChanging or SetChanged notification.
            set
            {
                if (m_nAlarmTypeSaved != value)
                {
                    m_nAlarmTypeSaved = value;
                }
            }
        }

        /// <summary>
        /// Determines whether [exists old file].
        /// </summary>
        /// <returns>If exists old alarm files </returns>
        public bool ExistsOldFile()
        {
            bool exists;
            
            // Returns false for a document without a name. It also returns false when the saved
            // type is neither 0 nor 1, or when it is 1 with no connection.
            if (string.IsNullOrEmpty(this.Name))
            {
                return false;
            }

            exists = false;

            // File form: any file in Folder whose name ends with the case-sensitive .ALR suffix
            // and starts with the document name, ignoring case, counts. Unlike CreateOldFile there
            // is no length test, so for a document named Tank a file beginning TANK2_ also
            // matches.
            if (this.AlarmTypeSaved == 0)
            {
                string[] files = System.IO.Directory.GetFiles(Folder);

                for (int i = 0; i < files.Length; i++)
                {
                    string fileNameOld = System.IO.Path.GetFileName(files[i]);
                    if (fileNameOld.EndsWith(".ALR") && fileNameOld.ToUpper().StartsWith(this.Name.ToUpper()))
                    {
                        exists = true;
                        break;
                    }
                }
            }
            else if (this.AlarmTypeSaved == 1 && !string.IsNullOrEmpty(DatabaseConnection))
            {
                // Database form: the table name joins alr_, the full document name with
                // backslashes turned into underscores, an underscore and the manager's suffix. For
                // example, Area\Tank gives alr_Area_Tank_ followed by the suffix. A GetMaxId
                // result of 0 or more counts as existing history.
                DatabaseManager manager = new DatabaseManager(DatabaseConnection);
                string tableName = "alr_" + FullNameDocument.Replace("\\", "_") + "_" + manager.GetSuffix(DatabaseConnection);
                exists = manager.GetMaxId(tableName) >= 0;
                manager.Close();
            }

            return exists;
        }

        /// <summary>
        /// Checks the old alarms bool.
        /// </summary>
        /// <returns>The check to update the old alarms.</returns>
        public bool? CheckOldAlarmsBool()
        {
            // Returns the stored answer only while the current type differs from the saved one.
            // With equal types it returns null, so CreateOldChanged does nothing even if an answer
            // was left over.
            if (this.m_nAlarmType != this.m_nAlarmTypeSaved)
            {
                return m_updateOldAlarms;
            }

            return null;
        }

        private void CreateOldChanged()
        {
            // Nothing is done when the types match or no answer was given, for example when
            // ExistsOldFile found no history and Save never asked.
            bool? update = CheckOldAlarmsBool();
            if (!update.HasValue)
            {
                return;
            }

            // True means only remove the history of the old form. A new type 0 takes the old form
            // to be the database, so the table is dropped; a new type 1 takes it to be files, so
            // the daily files are deleted. No connection check is made on this path.
            if (update.Value)
            {
                if (AlarmType == 0)
                {
                    DropOldTable();
                }
                else if (AlarmType == 1)
                {
                    CreateOldFile();
                }

                return;
            }

            // False means copy the old history into the new form first and only then remove the
            // old form, so the source still exists while it is being copied.
            if (AlarmType == 0)
            {
                // Without a connection no copy can run. The warning is logged and the old history
                // is left in place, while Save still records the new type as saved afterwards.
                if (string.IsNullOrEmpty(DatabaseConnection))
                {
                    MessageData msg = new MessageData(StringTable.History_Migrate_NoConnection, Name);
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, msg);
                    return;
                }

                // Database to files: the table is dropped once CreateOldDatabase returns, whatever
                // it logged for individual days.
                CreateOldDatabase();
                DropOldTable();
            }
            else if (AlarmType == 1)
            {
                if (string.IsNullOrEmpty(DatabaseConnection))
                {
                    MessageData msg = new MessageData(StringTable.History_Migrate_NoConnection, Name);
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, msg);
                    return;
                }

                // Files to database: import the files, then delete them if every file was imported.
                CreateOldFileDatabase();
                // A single failed file keeps all the files, including those whose rows were
                // already imported.
                if (!m_fileImportFailed)
                {
                    CreateOldFile();
                }
            }
        }

        /// <summary>
        /// Migrates from old database.
        /// </summary>
        /// <param name="allAlarms">All alarms.</param>
        public void MigrateFromOldDatabase(List<AlarmHistItem> allAlarms)
        {
            try
            {
                // Gathers, for each alarm item in order, the history entries whose tag name equals
                // the item's tag ignoring case. An entry whose tag matches two items is added
                // twice, and entries whose tag belongs to no item are left out.
                List<AlarmHistItem> alarms = new List<AlarmHistItem>();

                foreach (AlarmItem item in this.Alarms)
                {
                    List<AlarmHistItem> list = allAlarms.FindAll(
                        delegate(AlarmHistItem a)
                        {
                            return a.TagName.ToUpper() == item.Tag.ToUpper();
                        });

                    if (list != null)
                    {
                        alarms.AddRange(list);
                    }
                }

                // No matching history means nothing to write, and it also keeps the daily loop
                // below from running.
                if (alarms.Count == 0)
                {
                    return;
                }

                // Sorting by start time lets the daily loop take the entries in one forward pass,
                // resuming each day at indexFrom.
                alarms = alarms.OrderBy(a => a.StartTimeDate).ToList();

                // The target form follows the current m_nAlarmType: 0 writes daily files, and any
                // other value writes to the database.
                if (this.m_nAlarmType == 0)
                {
                    StreamWriter sw = null;
                    Mutex mutex = null;
                    FileStream fileStream = null;

                    // The walk starts at midnight of the first entry's day and moves forward one
                    // day at a time until the current time.
                    DateTime dtAux = alarms.Count > 0 ? alarms[0].StartTimeDate.Date : default(DateTime);
                    DateTime dateTime = dtAux;

                    if (dateTime != default(DateTime))
                    {
                        string path = Paths.AppendProjectPath("Alarms");
                        int indexFrom = 0;
                        while (dateTime < DateTime.Now)
                        {
                            List<AlarmEngItem> items = new List<AlarmEngItem>();
                            // dtTo is the last second of the day, 23:59:59. Because the test below
                            // is strictly less than dtTo, an entry starting within that last
                            // second goes into the next day's file.
                            DateTime dtTo = dateTime.Date.AddDays(1).AddSeconds(-1);

                            for (int i = indexFrom; i < alarms.Count; i++)
                            {
                                AlarmHistItem it = alarms[i];
                                // The entries are sorted, so the first one outside the day ends
                                // the scan; indexFrom then points at it for the next day.
                                if (it.StartTimeDate < dtTo)
                                {
                                    items.Add(new AlarmEngItem(it));
                                    indexFrom = i + 1;
                                }
                                else break;
                            }

                            // Days without entries create no file.
                            if (items.Count == 0)
                            {
                                dateTime = dateTime.AddDays(1);
                                continue;
                            }

                            // Format file name
                            string fileName = string.Format("{0}_{1:yyyyMMdd}.{2}", FullNameDocument.ToUpper(), dateTime, "ALR");
                            // The file name is the upper-cased full document name, an underscore,
                            // the day as yyyyMMdd and .ALR, placed under the project's Alarms
                            // path.
                            string fullpath = Paths.FormPath(path, fileName);

                            try
                            {
                                bool createdNew;
                                // The mutex name is the upper-cased path with directory separators
                                // replaced by underscores, built the same way as in
                                // CreateOldDatabase and CreateOldFileDatabase, so the same path
                                // string gives the same name. Ownership is requested on creation;
                                // if the mutex already existed, the call waits until it can own
                                // it.
                                mutex = new Mutex(true, fullpath.ToUpper()
                                    .Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "_"), out createdNew);
                                if (!createdNew)
                                {
                                    mutex.WaitOne();
                                }

                                // FileMode.Append creates the file when it is missing and
                                // otherwise adds lines after the existing content. Each entry
                                // becomes one line from AlarmEngItem.Serialize.
                                fileStream = new FileStream(fullpath, FileMode.Append, FileAccess.Write);
                                sw = new StreamWriter(fileStream);

                                foreach (AlarmEngItem item in items)
                                {
                                    sw.WriteLine(item.Serialize());
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure for one day is logged, and the loop still moves on to
                                // the next day.
                                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, RuntimeSource.NONE, "Alarms creating file -- ", ex);
                            }
                            finally
                            {
                                // The writer is closed before the stream, and the mutex is
                                // released after both, so the file is closed before another holder
                                // of the mutex can open it.
                                if (sw != null)
                                {
                                    sw.Close();
                                    sw = null;
                                }
                                if (fileStream != null && fileStream.CanRead)
                                {
                                    fileStream.Close();
                                    fileStream.Dispose();
                                    fileStream = null;
                                }
                                
                                if (mutex != null)
                                {
                                    mutex.ReleaseMutex();
                                    mutex = null;
                                }
                                if (sw != null)
                                {
                                    sw.Close();    
                                }
                            }
                            
                            dateTime = dateTime.AddDays(1);
                        }
                    }
                }
                else
                {
                    // Database form: each entry becomes a row of thirteen named fields collected
                    // in data, and all rows are saved in one SaveItem call.
                    DatabaseManager manager = new DatabaseManager(DatabaseConnection);

                    List<List<DataBaseItems>> data = new List<List<DataBaseItems>>(); 
                    // Write items on engineering history
                    for (int i = 0; i < alarms.Count; i++)
                    {
                        // Fields
                        List<DataBaseItems> itemList = new List<DataBaseItems>();

                        DataBaseItems dataTagName = new DataBaseItems("tagName", alarms[i].TagName, "VARCHAR", DbType.String, false, false);
                        DataBaseItems dataAlarmState = new DataBaseItems("alarmState", (int)alarms[i].AlarmStateEnum, "INTEGER", DbType.Int32, false, false);
                        DataBaseItems dataLastAlarmState = new DataBaseItems("lastAlarmState", (int)alarms[i].LastAlarmStateEnum, "INTEGER", DbType.Int32, false, false);
                        DataBaseItems dataType = new DataBaseItems("type", alarms[i].Type, "VARCHAR", DbType.String, false, false);
                        DataBaseItems dataPriorityInt = new DataBaseItems("priorityInt", alarms[i].PriorityInt, "INTEGER", DbType.Int32, false, false);
                        DataBaseItems dataMessageString = new DataBaseItems("messageString", alarms[i].MessageString, "VARCHAR", DbType.String, false, false);
                        DataBaseItems dataGroupString = new DataBaseItems("groupString", alarms[i].GroupString, "VARCHAR", DbType.String, false, false);
                        // Times are stored as UTC ticks. A missing acknowledge or return time is
                        // stored as 0, and a null tag value or comment as an empty string.
                        DataBaseItems dataTs = new DataBaseItems("ts", alarms[i].StartTimeDate.ToUniversalTime().Ticks, "DECIMAL", DbType.Decimal, false, false);
                        DataBaseItems dataAckTimeDate = new DataBaseItems("ackTimeDate", alarms[i].AckTimeDate == null ? 0 : alarms[i].AckTimeDate.Value.ToUniversalTime().Ticks, "DECIMAL", DbType.Decimal, false, false);
                        DataBaseItems dataReturnTimeDate = new DataBaseItems("returnTimeDate", alarms[i].ReturnTimeDate == null ? 0 : alarms[i].ReturnTimeDate.Value.ToUniversalTime().Ticks, "DECIMAL", DbType.Decimal, false, false);
                        DataBaseItems dataTagDescription = new DataBaseItems("tagDescription", alarms[i].TagDescription, "VARCHAR", DbType.String, false, false);
                        DataBaseItems dataTagValue = new DataBaseItems("tagValue", alarms[i].TagValue == null ? "" : alarms[i].TagValue, "VARCHAR", DbType.String, false, false);
                        DataBaseItems dataCommentary = new DataBaseItems("commentary", alarms[i].Commentary == null ? "" : alarms[i].Commentary, "VARCHAR", DbType.String, false, false);

                        itemList.Add(dataTagName);
                        itemList.Add(dataAlarmState);
                        itemList.Add(dataLastAlarmState);
                        itemList.Add(dataType);
                        itemList.Add(dataPriorityInt);
                        itemList.Add(dataMessageString);
                        itemList.Add(dataGroupString);
                        itemList.Add(dataTs);
                        itemList.Add(dataAckTimeDate);
                        itemList.Add(dataReturnTimeDate);
                        itemList.Add(dataTagDescription);
                        itemList.Add(dataTagValue);
                        itemList.Add(dataCommentary);

                        data.Add(itemList);
                    }

                    string projectName = this.FullNameDocument;
                    // The table name uses only the folder part of the full name: Area\Sub\Tank
                    // gives alr_Area_Sub_, and a name without a backslash gives just alr_. The
                    // document name is passed to SaveItem separately.
                    projectName = projectName.Contains("\\") ? projectName.Substring(0, projectName.LastIndexOf("\\")).Replace("\\", "_") + "_" : "";
                    string tableName = "alr_" + projectName;
                    manager.SaveItem(this.Name, data, tableName, this.DatabaseConnection, true, true);
                    manager.Close();
                }
            }
            catch (Exception ex)
            {
                // Any exception not caught inside, from the file or database steps, is logged
                // here, and the migration stops without rethrowing.
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, RuntimeSource.NONE, "Alarms migrating history -- ", ex);
            }
        }

        /// <summary>
        /// Tries the rename old table.
        /// </summary>
        public void TryRenameOldTable()
        {
            DatabaseManager manager;

            // Without a connection nothing is renamed.
            if (string.IsNullOrEmpty(DatabaseConnection))
            {
                return;
            }

            manager = new DatabaseManager(DatabaseConnection);
            string projectName = FullNameDocument;
            // Same folder-based prefix as MigrateFromOldDatabase: Area\Tank gives alr_Area_.
            projectName = projectName.Contains("\\") ? projectName.Substring(0, projectName.LastIndexOf("\\")).Replace("\\", "_") + "_" : "";
            string serverName = "alr_" + projectName;
           
            // Only an existing table for this document name under that prefix is renamed to
            // OldVersion.
            if (manager.HasTable(serverName, Name))
            {
                manager.RenameTable(serverName, Name, "OldVersion");
            }
        }

        /// <summary>
        /// Deletes the old alarm history files.
        /// </summary>
        private void CreateOldFile()
        {
            string[] files = System.IO.Directory.GetFiles(Folder);
            // The length test requires exactly the name plus 13 characters: the underscore, an
            // eight-digit day and .ALR. For a document named Tank, TANK_ followed by eight digits
            // and .ALR is 17 characters long and is deleted, while a longer name such as TANK_X_
            // followed by a day is kept.
            for (int i = 0; i < files.Length; i++)
            {
                string fileName = System.IO.Path.GetFileName(files[i]);
                // Deletes every .ALR file in Folder named as the document name followed by a day,
                // ignoring case, so another document whose name shares that prefix does not match.
                if (fileName.EndsWith(".ALR") && fileName.Length == Name.Length + "_yyyyMMdd.ALR".Length && fileName.ToUpper().StartsWith(Name.ToUpper() + "_"))
                {                    
                    System.IO.File.Delete(files[i]);
                }
            }
        }

        /// <summary>
        /// Copies the alarm history of the old database table into files.
        /// </summary>
        private void CreateOldDatabase()
        {
            FileStream fs = null;
            StreamWriter sw = null;
            Mutex mutex = null;

            // Copies the database history into daily files, using the same naming, locking and
            // append scheme as MigrateFromOldDatabase.
            DatabaseManager manager = new DatabaseManager(this.DatabaseConnection);
            string tableName = "alr_" + FullNameDocument.Replace("\\", "_") + "_" + manager.GetSuffix(DatabaseConnection);
            // Taking .Date moves the first alarm time to midnight. A default date is treated as an
            // empty table, so the copy is skipped, but the manager is still closed at the end.
            DateTime dateTime = manager.GetFirstAlarmDate(tableName).Date;

            if (dateTime != default(DateTime))
            {
                // Get Path
                string path = Paths.AppendProjectPath("Alarms");

                while (dateTime < DateTime.Now)
                {
                    // Each day's query covers midnight up to the last second of that day.
                    List<AlarmEngItem> items = manager.GetAlarmEngItem(tableName, dateTime, dateTime.AddDays(1).AddSeconds(-1), false);

                    if (items.Count == 0)
                    {
                        dateTime = dateTime.AddDays(1);
                        continue;
                    }

                    // Format file name
                    string fileName = string.Format("{0}_{1:yyyyMMdd}.{2}", FullNameDocument.ToUpper(), dateTime, "ALR");
                    string fullpath = Paths.FormPath(path, fileName);

                    try
                    {
                        // Same mutex naming as the migration, so a concurrent holder for the same
                        // file is waited for before the file is appended to.
                        mutex = new Mutex(true, fullpath.ToUpper().Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "_"), out bool created);
                        if (!created)
                        {
                            mutex.WaitOne();
                        }

                        fs = new FileStream(fullpath, FileMode.Append, FileAccess.Write);

                        sw = new StreamWriter(fs);

                        foreach (AlarmEngItem item in items)
                        {
                            sw.WriteLine(item.Serialize());
                        }
                    }
                    catch (Exception ex)
                    {
                        RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, RuntimeSource.NONE, "Alarms creating file -- ", ex);
                    }
                    finally
                    {
                        if (sw != null)
                        {
                            sw.Close();
                            sw = null;
                        }
                        if(fs != null && fs.CanRead)
                        {
                            fs.Close();
                            fs.Dispose();
                            fs = null;
                        }
                        if(mutex != null)
                        {
                            mutex.ReleaseMutex();
                            mutex = null;
                        }
                        if (sw != null)
                        {
                            sw.Close();
                        }
                    }

                    dateTime = dateTime.AddDays(1);
                }
            }

            manager.Close();
        }

        /// <summary>
        /// Drops the table of the old alarm history.
        /// </summary>
        private void DropOldTable()
        {
            DatabaseManager manager = new DatabaseManager(DatabaseConnection);
            // The table name is built exactly as in ExistsOldFile and CreateOldDatabase, so this
            // drops the table those read.
            string tableName = "alr_" + FullNameDocument.Replace("\\", "_") + "_" + manager.GetSuffix(DatabaseConnection);
            manager.DropTable(tableName);
            manager.Close();
        }

        /// <summary>
        /// Copies the old alarm history files into the database.
        /// </summary>
        private void CreateOldFileDatabase()
        {
            // Reset on each run; any failure below sets it, and CreateOldChanged reads it
            // afterwards to decide whether the files may be deleted.
            m_fileImportFailed = false;
            string[] files = System.IO.Directory.GetFiles(Folder);

            for (int i = 0; i < files.Length; i++)
            {
                string file = files[i];
                string fileName = System.IO.Path.GetFileName(file);
                // Only .ALR files named as the document name followed by a day, ignoring case, are
                // imported. The suffix check is case-sensitive.
                if (!fileName.EndsWith(".ALR") || fileName.Length != this.Name.Length + "_yyyyMMdd.ALR".Length || !fileName.ToUpper().StartsWith(this.Name.ToUpper() + "_"))
                {
                    continue;
                }

                Mutex mutex = null;
                FileStream fs = null;

                try
                {
                    // The name is built from the path as the file writers build it, so a file
                    // being written under the same name is read only after its writer releases the
                    // mutex.
                    mutex = new Mutex(true, file.Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "_").ToUpper(), out bool created);
                    if (!created)
                    {
                        mutex.WaitOne();
                    }

                    // Opened read-only with FileShare.Read, so other readers may open the file at
                    // the same time but a writer may not.
                    fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);

                    List<AlarmEngItem> alarms = new List<AlarmEngItem>();
                    DatabaseManager manager = new DatabaseManager(this.DatabaseConnection);
                    List<List<DataBaseItems>> data = new List<List<DataBaseItems>>();
                    StreamReader sr = new StreamReader(fs);

                    // Each line is turned into one entry. If deserializing any line throws, none
                    // of that file's entries are saved and the file counts as failed.
                    string line = sr.ReadLine();
                    while (line != null)
                    {
                        alarms.Add(AlarmEngItem.Deserialize(line));
                        line = sr.ReadLine();
                    }

                    // Write items on engineering history
                    for (int j = 0; j < alarms.Count; j++)
                    {
                        // Fields
                        List<DataBaseItems> itemList = new List<DataBaseItems>();

                        DataBaseItems dataTagName = new DataBaseItems("tagName", alarms[j].TagName, "VARCHAR", DbType.String, false, false);
                        DataBaseItems dataAlarmState = new DataBaseItems("alarmState", (int)alarms[j].AlarmStateEnum, "INTEGER", DbType.Int32, false, false);
                        DataBaseItems dataLastAlarmState = new DataBaseItems("lastAlarmState", (int)alarms[j].LastAlarmStateEnum, "INTEGER", DbType.Int32, false, false);
                        DataBaseItems dataType = new DataBaseItems("type", alarms[j].Type, "VARCHAR", DbType.String, false, false);
                        DataBaseItems dataPriorityInt = new DataBaseItems("priorityInt", alarms[j].PriorityInt, "INTEGER", DbType.Int32, false, false);
                        DataBaseItems dataMessageString = new DataBaseItems("messageString", alarms[j].MessageString, "VARCHAR", DbType.String, false, false);
                        DataBaseItems dataGroupString = new DataBaseItems("groupString", alarms[j].GroupString, "VARCHAR", DbType.String, false, false);
                        DataBaseItems dataTs = new DataBaseItems("ts", alarms[j].StartTimeDate.ToUniversalTime().Ticks, "DECIMAL", DbType.Decimal, false, false);
                        DataBaseItems dataAckTimeDate = new DataBaseItems("ackTimeDate", alarms[j].AckTimeDate == null ? 0 : alarms[j].AckTimeDate.Value.ToUniversalTime().Ticks, "DECIMAL", DbType.Decimal, false, false);
                        DataBaseItems dataReturnTimeDate = new DataBaseItems("returnTimeDate", alarms[j].ReturnTimeDate == null ? 0 : alarms[j].ReturnTimeDate.Value.ToUniversalTime().Ticks, "DECIMAL", DbType.Decimal, false, false);
                        DataBaseItems dataTagDescription = new DataBaseItems("tagDescription", alarms[j].TagDescription, "VARCHAR", DbType.String, false, false);
                        DataBaseItems dataTagValue = new DataBaseItems("tagValue", alarms[j].TagValue == null ? "" : alarms[j].TagValue, "VARCHAR", DbType.String, false, false);
                        DataBaseItems dataCommentary = new DataBaseItems("commentary", alarms[j].Commentary == null ? "" : alarms[j].Commentary, "VARCHAR", DbType.String, false, false);

                        itemList.Add(dataTagName);
                        itemList.Add(dataAlarmState);
                        itemList.Add(dataLastAlarmState);
                        itemList.Add(dataType);
                        itemList.Add(dataPriorityInt);
                        itemList.Add(dataMessageString);
                        itemList.Add(dataGroupString);
                        itemList.Add(dataTs);
                        itemList.Add(dataAckTimeDate);
                        itemList.Add(dataReturnTimeDate);
                        itemList.Add(dataTagDescription);
                        itemList.Add(dataTagValue);
                        itemList.Add(dataCommentary);

                        data.Add(itemList);
                    }

                    string projectName = this.FullNameDocument;
                    projectName = projectName.Contains("\\") ? projectName.Substring(0, projectName.LastIndexOf("\\")).Replace("\\", "_") + "_" : "";
                    string tableName = "alr_" + projectName;
                    // Rows are written per file, with the same thirteen fields and folder-based
                    // table name as MigrateFromOldDatabase; this call passes false where the
                    // migration passes true.
                    manager.SaveItem(this.Name, data, tableName, this.DatabaseConnection, false, true);
                    manager.Close();
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, RuntimeSource.NONE, "Alarms creating database -- ", ex);
                    // Only this file is skipped; the loop continues with the next one.
                    m_fileImportFailed = true;
                }
                finally
                {
                    // The stream is closed before the mutex is released, so the next holder finds
                    // the file closed.
                    if (fs != null && fs.CanRead)
                    {
                        fs.Close();
                        fs.Dispose();
                        fs = null;
                    }
                    if (mutex != null)
                    {
                        mutex.ReleaseMutex();
                        mutex = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the alarms.
        /// </summary>
        /// <value>
        /// The alarms.
        /// </value>
        public List<AlarmItem> Alarms
        {
            get
            {
                return m_Alarms;
            }
        }

        #endregion

        #region Logical object interface
        /// <summary>
        /// Gets the logical objecs.
        /// </summary>
        /// <returns>The logical objecs.</returns>
        public override IList<object> getLogicalObjects()
        {
            // Returns a new list holding the same alarm item objects, so adding to or removing
            // from it does not change the document.
            List<object> logicalObjects = new List<object>();
            if (Alarms != null)
            {
                for (int nIndex = 0; nIndex < Alarms.Count; nIndex += 1)
                {
                    AlarmItem item = Alarms[nIndex];
                    logicalObjects.Add(item);
                }
            }
            return logicalObjects;
        }

        /// <summary>
        /// Gets the logical object description.
        /// </summary>
        /// <param name="logicalObject">The logical object.</param>
        /// <returns>The logical object description.</returns>
        public override string getLogicalObjectDescription(object logicalObject)
        {
            // A document is described by its name, an alarm item by its tag, and anything else by
            // ToString.
            ADocument doc = logicalObject as ADocument;
            if (doc != null)
            {
                return doc.Name;
            }
            AlarmItem item = logicalObject as AlarmItem;
            if (item != null)
            {
                return item.Tag;
            }
            return logicalObject.ToString();
        }

        /// <summary>
        /// Gets the icon of the logical object.
        /// </summary>
        /// <param name="logicalObject">The logical object.</param>
        /// <returns>The logical object icon.</returns>
        public override BitmapImage getLogicalObjectIcon(object logicalObject)
        {
            // Every logical object gets the same alarm icon, whatever the argument.
            return WPFHelpers.Res.LoadBmpPackedImage(@"\Icons\Alarm.ico", "AlarmsEditor");
        }

        /// <summary>
        /// Gets the URI of the icon of the logical object.
        /// </summary>
        /// <param name="logicalObject">The logical object.</param>
        /// <returns>The logical object icon URI.</returns>
        public override Uri getLogicalObjectIconUri(object logicalObject)
        {
            // Same icon as getLogicalObjectIcon, given as a pack URI with forward slashes.
            return WPFHelpers.Res.GetBmpPackedImageUri(@"/Icons/Alarm.ico", "AlarmsEditor");
        }
        #endregion

        #region Specific methods

        /// <summary>
        /// Saves the specified alarms.
        /// </summary>
        /// <param name="Items">The alarms to save.</param>
        /// <param name="originalItems">The list of the domain objects.</param>
        /// <param name="changedItems">The items that were edited.</param>
        public void Save(VirtualizingCollection<AlarmItemWrapper> Items, IList<object> originalItems, List<IndexAlarmWrapper> changedItems)
        {
            // The alarm list is rebuilt only from changedItems, in their order. Each entry
            // supplies its wrapper when it has one, otherwise the original object at its Index
            // when that index lies within originalItems.
            m_Alarms.Clear();

            object objAux = null;
            for (int i = 0; i < changedItems.Count; i++)
            {
                objAux = null;
                if (changedItems[i] != null)
                {
                    if (changedItems[i].Wrapper != null)
                    {
                        objAux = changedItems[i].Wrapper;
                    }
                    else if (changedItems[i].Index >= 0 && changedItems[i].Index < originalItems.Count)
                    {
                        objAux = originalItems[changedItems[i].Index];
                    }
                }

                // objAux is declared outside the loop and reset for each entry, so an entry that
                // resolves to nothing adds no alarm.
                AlarmItemWrapper wr = objAux as AlarmItemWrapper;

                // Entries that resolve to something other than an AlarmItemWrapper are skipped.
                if (wr != null)
                {
                    m_Alarms.Add(wr.Item);
                }
            }

            // The list is rebuilt before calling Save, so the history handling and the base save
            // both see the new alarms.
            this.Save();
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        public override void Save()
        {
            // While a project is being migrated, only the base save runs: there is no prompt and
            // no history conversion, and AlarmTypeSaved is not updated.
            if (ConfigSuite.Configuration.Version.MigratingProject)
            {
                base.Save();
                return;
            }

            // The prompt and the history conversion happen only outside runtime; at runtime the
            // type is still recorded as saved below.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                // The question is asked only when the type changed and ExistsOldFile finds history
                // of the saved form.
                if (m_nAlarmTypeSaved != m_nAlarmType && ExistsOldFile())
                {
                    // Yes stores false, which makes CreateOldChanged copy the history before
                    // removing the old form. No stores true, which makes it only remove the old
                    // form. Any other result leaves the field as it was.
                    MessageBoxResult result = CustomMessageBox.Show(StringTable.History_ChangeType_Question, StringTable.History_ChangeType_Title, MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        m_updateOldAlarms = false;
                    }
                    else if (result == MessageBoxResult.No)
                    {
                        m_updateOldAlarms = true;
                    }
                }

                CreateOldChanged();
                // Clearing the answer makes every later save ask again rather than reuse it.
                m_updateOldAlarms = null;
            }

            // From here on the current type counts as the stored form, so the next save sees no
            // change until AlarmType is set again.
            AlarmTypeSaved = AlarmType;

            base.Save();
        }

        /// <summary>
        /// Rebuilds the alarm list the same way as Save, then handles history without showing the
        /// prompt: CreateOldChanged acts only on an answer still present in m_updateOldAlarms.
        /// </summary>
        public void SaveAs(VirtualizingCollection<AlarmItemWrapper> Items, IList<object> originalItems, List<IndexAlarmWrapper> changedItems)
        {
            m_Alarms.Clear();

            object objAux = null;
            for (int i = 0; i < changedItems.Count; i++)
            {
                objAux = null;
                if (changedItems[i] != null)
                {
                    if (changedItems[i].Wrapper != null)
                    {
                        objAux = changedItems[i].Wrapper;
                    }
                    else if (changedItems[i].Index >= 0 && changedItems[i].Index < originalItems.Count)
                    {
                        objAux = originalItems[changedItems[i].Index];
                    }
                }

                if (objAux is AlarmItemWrapper wr)
                {
                    m_Alarms.Add(wr.Item);
                }
            }

            CreateOldChanged();

            AlarmTypeSaved = AlarmType;

            // AlarmTypeSaved is already updated when the base SaveAs runs.
            this.SaveAs();
        }

        /// <summary>
        /// Gets the tag references.
        /// </summary>
        /// <param name="searchEntry">The search entry.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> the search is case sensitive.</param>
        /// <param name="isMatchWholeWord">if set to <c>true</c> only whole words match.</param>
        /// <param name="replace">if set to <c>true</c> the found tags are replaced.</param>
        /// <param name="newName">The new tag name.</param>
        /// <returns> THe tag references.</returns>
        public override List<MessageData> GetTagReferences(string searchEntry, bool isCaseSensitive, bool isMatchWholeWord, bool replace, string newName)
        {
            List<MessageData> search = new List<MessageData>();

            bool bHasReplace = false;
            int nPreviousCount = 0;
            for (int nIndex = 0; nIndex < Alarms.Count; nIndex += 1)
            {
                AlarmItem item = Alarms[nIndex];
                // Comparing with this count shows whether SearchTags added any match for this
                // item's tag.
                nPreviousCount = search.Count;
                if (item.Tag != null)
                {
                    SearchTags(searchEntry, item.Tag, search, item.GetEditorReference(Name),
                    isCaseSensitive, isMatchWholeWord, -1, -1, -1, -1, -1, -1, -1);
                }
                if (search.Count > nPreviousCount)
                {
                    // On a match the tag is replaced when requested, and the last message added,
                    // the one for this item, gets the item's Id in its AlarmEditorReference.
                    if (replace)
                    {
                        bHasReplace = true;
                        item.Tag = newName;
                    }
                    ((AlarmEditorReference)(search[search.Count - 1].m_Reference)).m_sAlarmId = item.Id;
                }
            }

            // After any replacement the document is saved and views are told to refill.
            // Dispatcher.CurrentDispatcher belongs to the calling thread, so Invoke runs
            // NotifyFillViewEvent synchronously on it.
            if (bHasReplace)
            {
                Dispatcher.CurrentDispatcher.Invoke(new Action(NotifyFillViewEvent));
            }

            return search;
        }

        /// <summary>
        /// Validates the specified errors.
        /// </summary>
        /// <param name="errors">The errors.</param>
        /// <param name="detailedValition">if set to <c>true</c> [detailed valition].</param>
        /// <returns>Validates the data.</returns>
        public override bool Validate(ref System.Collections.Generic.List<MessageData> errors, bool detailedValition)
        {
            // Starts from the base result. Each tag error found here adds a message and makes the
            // result false, but a base failure is never turned back to true.
            bool bRet = base.Validate(ref errors, detailedValition);
            for (int nIndex = 0; nIndex < Alarms.Count; nIndex += 1)
            {
                AlarmItem item = Alarms[nIndex];

                if (!string.IsNullOrEmpty(item.Tag))
                {
                    // All @ characters are removed and one is put in front, so Tank and @Tank both
                    // become @Tank, and T@nk becomes @Tnk.
                    string ref_ = "@" + item.Tag.Replace("@", "");
                    using (Kernel.Tag.TagEnumerator enumerator = new GeneralTagEnumerator(ref_, null))
                    {
                        // Only the first enumerated result is checked, and only when it is not
                        // null.
                        if (enumerator.MoveNext() && enumerator.Current != null)
                        {
                            KeyValuePair<Kernel.Tag.EnumTagStringErrors, string> error = enumerator.Current.ErrorCode;
                            if (error.Key != Kernel.Tag.EnumTagStringErrors.NoError)
                            {
                                // The message names the error key and text, the alarm's 1-based
                                // position (Item 1 for the first alarm) and the Tag column, and
                                // links back through an AlarmEditorReference holding the item Id.
                                errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error,
                                    String.Format("{0} - {1}", error.Key, error.Value),
                                    String.Format("Item {0}", Alarms.IndexOf(item) + 1),
                                    "Tag"),
                                    FullNameDocument, new AlarmEditorReference(item.Id)));
                                bRet = false;
                            }
                        }
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Gets the editor reference.
        /// </summary>
        /// <returns>The editor reference.</returns>
        public override EditorReference GetEditorReference()
        {
            // Built from the full document name, while Validate builds references to single alarms
            // from their Ids.
            return new AlarmEditorReference(FullNameDocument);
        }

        /// <summary>
        /// Create the alarm history document.
        /// </summary>
        public void CreateHistoryDocument()
        {
            // Sets HasFile first, then runs the full Save, including the history prompt and
            // conversion outside runtime.
            HasFile = true;

            Save();
        }
        #endregion

        #region Dispose methods
        /// <summary>
        /// Releases resources.
        /// </summary>
        /// <param name="disposing">If the disposing is being done.</param>
        protected override void Dispose(bool disposing)
        {
            // A second call returns at once because m_disposed is set at the end of the first.
            if (m_disposed)
            {
                return;
            }

            if (disposing)
            {
                if (m_connectionItems != null)
                {
                    m_connectionItems = null;
                }
                // Going through the property raises SetChanging and SetChanged, because the
                // connection is not already null.
                if (DatabaseConnection != null)
                {
                    DatabaseConnection = null;
                }
                // Each alarm is disposed and its slot nulled before the list is cleared.
                for (int j = 0; j < m_Alarms.Count; j++)
                {
                    if (m_Alarms[j] != null)
                    {
                        m_Alarms[j].Dispose();
                    }

                    m_Alarms[j] = null;
                }
                m_Alarms.Clear();
            }

            base.Dispose(disposing);

            m_disposed = true;

            // Runs after base disposal and brings the saved type in line with the current one.
            AlarmTypeSaved = AlarmType;
        }
        #endregion

        /// <summary>
        /// Saves the document and notifies the view to refill.
        /// </summary>
        private void NotifyFillViewEvent()
        {
            // Saves before raising the event, so handlers refill from the saved state, including
            // any replaced tags.
            Save();

            if (m_FillViewEvent != null)
            {
                m_FillViewEvent(this);
            }
        }
    }
}
