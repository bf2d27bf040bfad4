using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using Kernel.Helpers;
using Kernel.Logic;
using Kernel.DataBaseHelper;
using Kernel.Tag;
using Kernel.Engine;
using Kernel.Messages;
using Kernel.History;

using Editors;

using ConfigSuite.Internationalization;
using Kernel.Exceptions;

using System.Runtime.Serialization;

namespace HistoryEditor
{
    /// <summary>
    /// Represents an entire history
    /// </summary>
    [DataContract(Name = "HistoryDocument", Namespace = "HistoryEditor")]
    [KnownType(typeof(Kernel.Logic.LogicalExpr))]
    public partial class HistoryDocument : AbstractDocument, IReferencedObject
    {
        /// <summary>
        /// List of items
        /// </summary>
        [DataMember(Name = "Items")]
        private List<HistoryItem> items = new List<HistoryItem>();

        /// <summary>
        /// Enable expression of the history
        /// </summary>
        [DataMember(Name = "Enable")]
        private string enable = "TRUE";

        /// <summary>
        /// Enable expression compiled
        /// </summary>
        [DataMember(Name = "EnableLogic")]
        private ILogicalExpr enableLogic;

        /// <summary>
        /// ID of the enable expression
        /// </summary>
        [DataMember(Name = "EnableID")]
        private string m_EnableID;

        /// <summary>
        /// Save trigger expressions
        /// </summary>
        [DataMember(Name = "Trigger")]
        private string trigger = "";

        /// <summary>
        /// DefaultItem
        /// </summary>
        [DataMember(Name = "DefaultItem")]
        private HistoryItem m_DefaultItem;

        /// <summary>
        /// Table type (0 - multi, 1 - single)
        /// </summary>
        [DataMember(Name = "TableType")]
        private int tableType;

        /// <summary>
        /// Old global table name
        /// </summary>
        [DataMember(Name = "TableName")]
        private string tableName;

        /// <summary>
        /// Store historical values quality
        /// </summary>
        [DataMember(Name = "StoreQuality")]
        private bool storeQuality;

        /// <summary>
        /// Table type saved value (0 - multi, 1 - single)
        /// </summary>
        private int tableTypeSaved;

        /// <summary>
        /// Flag indicating that the table structure changed, so no migration of the old histories is done
        /// </summary>
        private bool structureChanged;

        /// <summary>
        /// Order of the columns when a single table is used
        /// </summary>
        private Dictionary<string, int> singleTableColumnsOrder;

        /// <summary>
        /// Constant value of the enable expression (TRUE / FALSE), null when the expression has to be evaluated
        /// </summary>
        private bool? toggleValue;

        /// <summary>
        /// Factory used to create the logic expressions and compilers
        /// </summary>
        private static LogicalFactory factory = new LogicalFactory();

        /// <summary>
        /// Compiler of the enable expression
        /// </summary>
        private ILogicalCompiler logicCompiler;

        /// <summary>
        /// Flag indicating if this document was disposed
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Fill View Event. It's used to fill the desired view
        /// </summary>
        public event FillView FillViewEvent;

        /// <summary>
        /// Ignores registration while LogicalCompiler.ValidatingApplication is set. Otherwise it
        /// keeps at most one subscriber per handler method: when any handler is present,
        /// UnregisterFillViewEvent first removes every subscriber whose Method equals this
        /// handler's, then the handler is added. Because only Method is compared and not the
        /// target, registering the same method from a second instance replaces the first instance's
        /// subscription.
        /// </summary>
        public void RegisterFillViewEvent(FillView handler)
        {
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }

            if (this.FillViewEvent == null)
            {
                this.FillViewEvent += handler;
            }
            else
            {
                UnregisterFillViewEvent(handler);

                this.FillViewEvent += handler;
            }
        }

        /// <summary>
        /// Walks a snapshot taken from GetInvocationList, so removing from the event inside the
        /// loop does not disturb the iteration, and removes every entry with the same Method as
        /// handler regardless of its target. With no subscribers it does nothing; with subscribers,
        /// handler must not be null because its Method is read.
        /// </summary>
        public void UnregisterFillViewEvent(FillView handler)
        {
            if (this.FillViewEvent != null)
            {
                Delegate[] invocations = this.FillViewEvent.GetInvocationList();

                for (int i = 0; i < invocations.Length; i++)
                {
                    Delegate del = invocations[i];

                    if (del.Method == handler.Method)
                    {
                        this.FillViewEvent -= (FillView)del;
                    }
                }
            }
        }

        /// <summary>
        /// List of items
        /// </summary>
        public List<HistoryItem> Items
        {
            // Returns the live list, so callers that add or remove items change this document
            // directly, without going through SetChanging/SetChanged.
            get { return this.items; }
        }

        /// <summary>
        /// Save trigger expression
        /// </summary>
        public string Enable
        {
            get
            {
                // A null field, as left by Dispose, reads as an empty string, so GetTagReferences
                // can call Contains and StartsWith on it without a null check.
                if (this.enable != null)
                    return this.enable;

                return "";
            }

            set
            {
                // Only a real change is recorded. The order SetChanging, assignment,
                // DetectEnableID, SetChanged lets the expression's source follow the new text
                // before listeners see the change, and the expression keeps the ID it got when
                // first created.
                if (this.enable != value)
                {
                    this.SetChanging("Enable");

                    this.enable = value;

                    this.DetectEnableID();

                    this.SetChanged("Enable");
                }
            }
        }

        /// <summary>
        /// Save trigger expression
        /// </summary>
        public string Trigger
        {
            get
            {
                if (this.trigger != null)
                    return this.trigger;

                return "";
            }

            set
            {
                // Only a real change raises SetChanging/SetChanged; the trigger text is stored as
                // given and is not compiled here.
                if (this.trigger != value)
                {
                    this.SetChanging("Trigger");

                    this.trigger = value;

                    this.SetChanged("Trigger");
                }
            }
        }

        /// <summary>
        /// Default item
        /// </summary>
        public HistoryItem DefaultItem
        {
            get
            {
                return m_DefaultItem;
            }
            set
            {
                // Compared by reference, so setting the same instance raises nothing. Changing
                // properties of the current DefaultItem does not pass through here, so they reach
                // the items only when UpdateItems runs.
                if (this.m_DefaultItem != value)
                {
                    this.SetChanging("DefaultItem");

                    this.m_DefaultItem = value;

                    this.SetChanged("DefaultItem");
                }
            }
        }

        /// <summary>
        /// Table type (0 - multi, 1 - single)
        /// </summary>
        public int TableType
        {
            get
            {
                return tableType;
            }
            set
            {
                // Only stores the value. The switch between multi and single table is detected
                // later in UpdateItems by comparing with tableTypeSaved, which holds the value
                // seen at load time or at the last UpdateItems.
                if (tableType != value)
                {
                    this.SetChanging("TableType");

                    this.tableType = value;

                    this.SetChanged("TableType");
                }
            }
        }

        /// <summary>
        /// Old global table name
        /// </summary>
        public string TableName
        {
            get
            {
                // Without an explicit name the getter builds one: Name "Temp" gives "hist_Temp_"
                // followed by Paths.ProjectFile. Save and SaveAs store Name in the field when it
                // is null, after which this fallback no longer applies.
                if (this.tableName == null)
                {
                    return "hist_" + this.Name + "_" + Paths.ProjectFile;
                }

                return this.tableName;
            }

            set
            {
                if (this.tableName != value)
                {
                    // Change notifications are raised only when a non-empty name was already set.
                    // Giving the name for the first time (from null or "") therefore does not mark
                    // the document as changed, while renaming an existing table name does.
                    bool hadTableName = !string.IsNullOrEmpty(this.tableName);

                    if (hadTableName)
                    {
                        this.SetChanging("TableName");
                    }

                    this.tableName = value;

                    if (hadTableName)
                    {
                        this.SetChanged("TableName");
                    }
                }
            }
        }

        /// <summary>
        /// Store historical values quality
        /// </summary>
        public bool StoreQuality
        {
            get
            {
                return this.storeQuality;
            }

            set
            {
                if (this.storeQuality != value)
                {
                    this.SetChanging("StoreQuality");

                    this.storeQuality = value;

                    this.SetChanged("StoreQuality");
                }
            }
        }

        /// <summary>
        /// Order of the columns when a single table is used
        /// </summary>
        [Browsable(false)]
        public Dictionary<string, int> SingleTableColumnsOrder
        {
            get
            {
                return this.singleTableColumnsOrder;
            }

            set
            {
                this.singleTableColumnsOrder = value;
            }
        }

        /// <summary>
        /// Creates the enable expression if needed, keeps its ID and updates its source code
        /// </summary>
        private void DetectEnableID()
        {
            // The expression is created once and its Id is captured then, so EnableID stays the
            // same across edits of the enable text. It is recreated only after LoadSaveExpression
            // or Dispose has set enableLogic to null.
            if (this.enableLogic == null)
            {
                this.enableLogic = factory.CreateExpr();

                m_EnableID = enableLogic.Id;
            }

            // bool.TryParse accepts any casing, so "TRUE" or "True" becomes the source "true". Any
            // other text, such as a tag expression, is passed unchanged.
            if (bool.TryParse(this.Enable, out bool isConstant))
            {
                enableLogic.SourceCode = this.Enable.ToLower();
            }
            else
            {
                enableLogic.SourceCode = this.Enable;
            }
        }

        /// <summary>
        /// Keep track of each expression to 
        /// distinguish between them on refactory
        /// </summary>
        public string EnableID
        {
            get
            {
                return m_EnableID;
            }
        }

        /// <summary>
        /// Contains the logic of the user defined expression to determine if we are going to store data
        /// on this history
        /// </summary>
        public ILogicalExpr EnableLogic
        {
            get
            {
                return this.enableLogic;
            }
        }

        /// <summary>
        /// Saves the history to file
        /// </summary>
        public void Save(IList<HistoryItem> list)
        {
            // The incoming list is copied into the existing list instance rather than replacing
            // it, so holders of Items see the saved entries. UpdateItems must run before
            // MigrateHistories: it copies DefaultItem.HistoryType onto the items, which is what
            // MigrateHistories compares with HistoryTypeSaved, and it sets structureChanged, which
            // can stop the migration.
            this.items.Clear();

            foreach (HistoryItem item in list)
            {
                this.items.Add(item);
            }

            // first update items
            this.UpdateItems(false);

            // A null table name is replaced by the document Name, so the stored name is the bare
            // Name rather than the "hist_" fallback of the TableName getter.
            if (this.tableName == null) this.tableName = this.Name;

            // Check old histories to upgrade 
            this.MigrateHistories();

            // BuildDll rebuilds the enable expression library from the current Enable text before
            // the document is written. Save() then runs UpdateItems(true), clearing IsNew on every
            // item, followed by the base save.
            this.BuildDll();

            // then save to disk
            this.Save();
        }

        /// <summary>
        /// Save the history file to a new location
        /// </summary>
        public void SaveAs(IList<HistoryItem> list)
        {
            // Unlike Save(IList), this path calls neither UpdateItems nor BuildDll before
            // migrating, so MigrateHistories compares HistoryTypeSaved with the HistoryType the
            // given items already carry.
            this.items.Clear();

            // Update items
            foreach (HistoryItem item in list)
            {
                this.items.Add(item);
            }

            // Same default as in Save: the bare Name becomes the stored table name when none is
            // set.
            if (this.tableName == null) this.tableName = this.Name;

            // Check old histories to upgrade 
            this.MigrateHistories();

            // Save to disk
            this.SaveAs();
        }

        private void MigrateHistories()
        {
            // Migration runs only in the editor, not at run time, and only for a document already
            // on disk, when UpdateItems did not flag a new table structure. In that structure case
            // UpdateItems has already shown its warning and nothing is moved here.
            if (!this.structureChanged && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime && this.HasFile)
            {
                if (this.items != null)
                {
                    // The popup is opened only if at least one item with a tag has a HistoryType
                    // different from its HistoryTypeSaved; items without a tag never trigger it.
                    if (this.items.FirstOrDefault(item => { return !string.IsNullOrEmpty(item.Tag) && item.HistoryType != item.HistoryTypeSaved; }) != null)
                    {
                        // Once started, the loop hands every item to MigrateOldHistories, not only
                        // the changed ones, so CheckOldHistories decides per item. The total
                        // passed is Count + 1, so with 3 items the popup reads 1/4, 2/4 and 3/4.
                        WPFHelpers.Dialogs.ProgressBarPopup.Start(StringTable.MigrateHistories_Started, 0, 0, true);

                        // Wait until window is created
                        Thread.Sleep(1000);

                        // Loop through all items
                        for (int i = 0; i < this.items.Count; i++)
                        {
                            // Get history item
                            var historyItem = this.items[i];

                            // Try migrate old histories to new structure
                            MigrateOldHistories(historyItem, i + 1, this.items.Count + 1);
                        }

                        // Close popup
                        WPFHelpers.Dialogs.ProgressBarPopup.Close();
                    }
                }
            }

            // A document that has never been written has no earlier storage to migrate from, so
            // each item's current HistoryType is simply recorded as saved.
            if (!this.HasFile && this.items != null && this.items.Count > 0)
            {
                this.items.ForEach(item => item.HistoryTypeSaved = item.HistoryType);
            }
        }

        /// <summary>
        /// Acts on the nullable answer of item.CheckOldHistories. Null leaves all data in place,
        /// true discards the data in the previous storage, and false moves it into the new storage
        /// before removing the source. Judging by the branches, HistoryType 0 stores to daily .HF
        /// files and 1 to a database table, so an item now of type 0 has its old data in a table
        /// and one of type 1 has it in files.
        /// </summary>
        private void MigrateOldHistories(HistoryItem item, int curItem, int totalItems)
        {
            // The progress text is the localized prefix, the tag and the position. Tag "Level" as
            // item 2 of a total of 4 gives the prefix followed by "Level (2/4)", and
            // ImportFilesToDatabase also receives this text.
            string description = StringTable.MigrateHistories_Started_Tag + item.Tag + " (" + curItem.ToString() + "/" + totalItems.ToString() + ")";

            WPFHelpers.Dialogs.ProgressBarPopup.UpdateDescription(description);

            // Whatever the answer, and also when no connection is found, HistoryTypeSaved is set
            // to HistoryType at the end, so the item is not offered for migration again.
            bool? deleteOldHistory = item.CheckOldHistories();

            if (deleteOldHistory.HasValue)
            {
                if (deleteOldHistory.Value)
                {
                    if (item.HistoryType == 0)
                    {
                        this.DropHistoryTable(item);
                    }
                    else if (item.HistoryType == 1)
                    {
                        this.DeleteOldHistoryFiles(item);
                    }
                }
                else if (item.HistoryType == 0)
                {
                    // Moving a table to files needs the item's DatabaseConnection to read the old
                    // table. Without one, an error is logged under the document name and nothing
                    // is moved or dropped.
                    if (!string.IsNullOrEmpty(item.DatabaseConnection))
                    {
                        this.ExportHistoryTableToFiles(item);
                        this.DropHistoryTable(item);
                    }
                    else
                    {
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(StringTable.History_Migrate_NoConnection, this.Name));
                    }
                }
                else if (item.HistoryType == 1)
                {
                    // Files are imported into the database of the item's connection before they
                    // are deleted, so an import that throws leaves the files in place.
                    if (!string.IsNullOrEmpty(item.DatabaseConnection))
                    {
                        this.ImportFilesToDatabase(item, description);
                        this.DeleteOldHistoryFiles(item);
                    }
                    else
                    {
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(StringTable.History_Migrate_NoConnection, this.Name));
                    }
                }
            }

            // Save the histories saved value
            item.HistoryTypeSaved = item.HistoryType;
        }

        /// <summary>
        /// Deletes the history files of the item
        /// </summary>
        private void DeleteOldHistoryFiles(HistoryItem item)
        {
            // Lists only the top level of the project's History folder; Directory.GetFiles throws
            // if that folder does not exist.
            string[] files = Directory.GetFiles(Paths.AppendProjectPath("History"));

            for (int i = 0; i < files.Length; i++)
            {
                string filePath = files[i];
                string fileName = System.IO.Path.GetFileName(filePath);

                // The match is case-insensitive and takes only this tag's own files, the ones
                // ImportFilesToDatabase reads: "TAG_yyyyMMdd.HF" or "TAG.HF", and for a vector
                // its elements' files such as "TAG[0]_yyyyMMdd.HF".
                if (fileName.EndsWith(".HF") && System.Text.RegularExpressions.Regex.IsMatch(fileName.ToUpper(), "^" + System.Text.RegularExpressions.Regex.Escape(item.Tag.ToUpper()) + @"(\[[\d, ]+\])?(_\d{8})?\.HF$"))
                {
                    File.Delete(filePath);
                }
            }
        }

        /// <summary>
        /// Writes the values stored in the database tables of the item to daily history files
        /// </summary>
        private void ExportHistoryTableToFiles(HistoryItem item)
        {
            // For every ITag that the item's TagName resolves to (a vector or a tag group yields
            // several), reads its table day by day from the first stored date up to now and
            // appends each day's rows to a history file for that day.
            DatabaseManager database = new DatabaseManager(item.DatabaseConnection);

            foreach (ITag tag in this.GetItemITags(item.TagName))
            {
                // The table and file names use the part after the first '/', so "Plant/Level"
                // gives "Level"; with two slashes only the middle segment is kept.
                string tagName = tag.Name.ValueString.Contains('/') ? tag.Name.ValueString.Split('/')[1] : tag.Name.ValueString;

                string historyTable = tagName;

                // A name that is not a valid table name is converted with TagNameToTableName. It
                // is then prefixed with "hist_" and suffixed with the connection's suffix, the
                // same scheme DropHistoryTable uses.
                if (!DatabaseManager.ValidateTableName(historyTable))
                {
                    historyTable = DatabaseManager.TagNameToTableName(historyTable);
                }

                historyTable = "hist_" + historyTable + "_" + database.GetSuffix(item.DatabaseConnection);

                // A default DateTime from GetFirstHistoricDate is taken to mean the table holds no
                // rows, and that tag is skipped.
                DateTime day = database.GetFirstHistoricDate(historyTable).Date;

                if (day == default(DateTime))
                {
                    continue;
                }

                string historyFolder = Paths.AppendProjectPath("History");

                // Each pass covers one calendar day, from 00:00:00 to 23:59:59. Days without rows
                // produce no file and the loop moves on.
                while (day < DateTime.Now)
                {
                    List<HistoryEngItem> values = database.GetHistoryEngItem(historyTable, day, day.AddDays(1).AddSeconds(-1), false, false);

                    if (values.Count == 0)
                    {
                        day = day.AddDays(1);
                        continue;
                    }

                    // The file name is the upper-cased tag name, an underscore, the day as
                    // yyyyMMdd and the extension HF, the form DeleteOldHistoryFiles matches.
                    string fileName = string.Format("{0}_{1:yyyyMMdd}.{2}", tagName.ToUpper(), day, "HF");
                    string filePath = Paths.FormPath(historyFolder, fileName);

                    Mutex mutex = null;
                    FileStream stream = null;

                    try
                    {
                        // A named mutex built from the upper-cased path, with directory separators
                        // turned into underscores, serializes writers of the same day file across
                        // processes. Requesting initial ownership gives the mutex to this thread
                        // only when it is new; otherwise WaitOne blocks until the current owner
                        // releases it.
                        mutex = new Mutex(true, filePath.ToUpper().Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "_"), out bool createdNew);

                        if (!createdNew)
                        {
                            mutex.WaitOne();
                        }

                        // Append mode keeps the rows already in the day file and adds the exported
                        // ones after them.
                        stream = new FileStream(filePath, FileMode.Append, FileAccess.Write);

                        foreach (HistoryEngItem value in values)
                        {
                            // Stored timestamps are read as local time and rewritten as UTC ticks
                            // before writing, so in a zone two hours ahead of UTC, 10:00 becomes
                            // 08:00. Each value is then written as a protobuf message with a
                            // Base128 length prefix, so a reader can read the messages back one
                            // after another.
                            value.Timestamp = new DateTime(value.Timestamp).ToUniversalTime().Ticks;

                            ProtoBuf.Serializer.SerializeWithLengthPrefix(stream, value, ProtoBuf.PrefixStyle.Base128);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        // The finally block closes the stream and releases the mutex whether or
                        // not writing failed, so other writers of this file are not left waiting.
                        if (stream != null && stream.CanWrite)
                        {
                            stream.Close();
                            stream.Dispose();
                            stream = null;
                        }

                        if (mutex != null)
                        {
                            mutex.ReleaseMutex();
                            mutex = null;
                        }
                    }

                    day = day.AddDays(1);
                }
            }

            // One connection serves all tags and is closed after the last one.
            if (database != null)
            {
                database.Close();
            }
        }

        /// <summary>
        /// Drops the database table of the item
        /// </summary>
        private void DropHistoryTable(HistoryItem item)
        {
            // Uses item.Tag as the base name, converted with TagNameToTableName when it is not a
            // valid table name, and drops "hist_<name>_<suffix>" on the item's connection.
            DatabaseManager database = new DatabaseManager(item.DatabaseConnection);

            string historyTable = item.Tag;

            if (!DatabaseManager.ValidateTableName(historyTable))
            {
                historyTable = DatabaseManager.TagNameToTableName(historyTable);
            }

            string fullTableName = "hist_" + historyTable + "_" + database.GetSuffix(item.DatabaseConnection);

            database.DropTable(fullTableName);

            database.Close();
        }

        /// <summary>
        /// Updates the properties to all historic items
        /// </summary>
        public void UpdateItems(bool updateIsNew)
        {
            // Applies DefaultItem to every item and works out what happens to data in the old
            // storage. hasOldFiles becomes true if any non-new item whose saved type differs from
            // DefaultItem.HistoryType still has old data. deleteFiles holds the decision later
            // copied into DeleteOldHistory and stays null when no decision was made.
            bool hasOldFiles = false;
            bool? deleteFiles = null;

            // Without a DefaultItem nothing is copied; only the current table type is recorded, so
            // a later call does not see a switch.
            if (this.DefaultItem == null)
            {
                this.tableTypeSaved = this.TableType;
                return;
            }

            foreach (var item in this.items)
            {
                // This loop looks for items whose storage changed and that still have data from
                // the previous storage. It reads DefaultItem, so it runs only when a DefaultItem
                // is set.
                if (item.HistoryTypeSaved != this.DefaultItem.HistoryType)
                {
                    if (!item.IsNew && item.ExistsOldFile())
                    {
                        hasOldFiles = true;
                    }
                }
            }

            // Switching between multi and single table while storing to a database counts as a new
            // table structure. The editor warns, structureChanged stops MigrateHistories from
            // moving data, and deleteFiles stays null in this case.
            if (this.DefaultItem.HistoryType == 1 && this.TableType != this.tableTypeSaved)
            {
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime == false)
                {
                    WPFHelpers.Dialogs.CustomMessageBox.Show(StringTable.HistoryView_ChangingHistoryType_NewStructure, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                this.structureChanged = true;
            }
            else if (hasOldFiles)
            {
                // Old data is also not moved when the new storage is a single table, or when a
                // single table is left for files; then deleteFiles is true. For example, an item
                // moving from files to a database whose TableType is 1, with the table type
                // unchanged, takes this branch.
                if ((this.DefaultItem.HistoryType == 1 && this.TableType == 1) ||
                    (this.DefaultItem.HistoryType == 0 && this.tableTypeSaved == 1))
                {
                    if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime == false)
                    {
                        WPFHelpers.Dialogs.CustomMessageBox.Show(StringTable.HistoryView_ChangingHistoryType_NewStructure, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    this.structureChanged = true;
                    deleteFiles = true;
                }
                else
                {
                    // Otherwise the data can be migrated. At run time the old data is deleted
                    // without asking, while in the editor the user chooses: Yes sets deleteFiles
                    // to false and No sets it to true, and any other result leaves it null.
                    this.structureChanged = false;

                    if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    {
                        deleteFiles = true;
                    }
                    else
                    {
                        // delete old histories
                        MessageBoxResult result = WPFHelpers.Dialogs.CustomMessageBox.Show(StringTable.History_ChangeType_Question, StringTable.History_ChangeType_Title, MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (result == MessageBoxResult.Yes)
                        {
                            deleteFiles = false;
                        }
                        else if (result == MessageBoxResult.No)
                        {
                            deleteFiles = true;
                        }
                    }
                }
            }

            // Recorded after the comparisons above, so the next call compares against this table
            // type.
            this.tableTypeSaved = this.TableType;

            if (this.DefaultItem == null)
            {
                return;
            }

            foreach (var item in this.items)
            {
                // Every item takes the default's retention, start-up check and disk settings,
                // overwriting its own.
                item.NeverDeleteHistory = this.DefaultItem.NeverDeleteHistory;
                item.CheckTablesOnStart = this.DefaultItem.CheckTablesOnStart;
                item.SaveToDisk = this.DefaultItem.SaveToDisk;
                item.DaysToKeep = this.DefaultItem.DaysToKeep;

                item.IsOnTagChanged = this.DefaultItem.IsOnTagChanged;
                item.IsTimeFrequency = this.DefaultItem.IsTimeFrequency;
                item.IsTrigger = this.DefaultItem.IsTrigger;
                item.SaveTrigger = this.DefaultItem.SaveTrigger;
                item.TimeFrequency = this.DefaultItem.TimeFrequency;

                // Only items whose storage changes, that are not new and that still have old data
                // get the decision; the others keep their previous DeleteOldHistory.
                if (item.HistoryTypeSaved != this.DefaultItem.HistoryType && !item.IsNew && item.ExistsOldFile())
                {
                    item.DeleteOldHistory = deleteFiles;
                }

                item.HistoryType = this.DefaultItem.HistoryType;
                item.DatabaseConnection = this.DefaultItem.DatabaseConnection;

                item.SaveTsFormatted = this.DefaultItem.SaveTsFormatted;
                item.TsFormatTypeIndex = this.DefaultItem.TsFormatTypeIndex;
                item.TsFormatIndex = this.DefaultItem.TsFormatIndex;

                item.VisibilityDB = this.DefaultItem.VisibilityDB;
                item.VisibilityTF = this.DefaultItem.VisibilityTF;

                // Save() passes true, clearing IsNew after the settings are applied; the earlier
                // call in Save(IList) passes false.
                if (updateIsNew)
                {
                    item.IsNew = false;
                }
            }
        }

        /// <summary>
        /// Sets the list of items - used by serializer
        /// </summary>
        public void SetItems(IList<HistoryItem> list)
        {
            // Replaces the contents of the existing list without running UpdateItems or raising
            // change notifications.
            this.items.Clear();

            foreach (HistoryItem item in list)
            {
                this.items.Add(item);
            }
        }

        /// <summary>
        /// Create the file in the file system
        /// </summary>
        public void CreateAndSave()
        {
            // HasFile is set first, so later Save(IList) calls treat the document as existing on
            // disk and may migrate histories.
            this.HasFile = true;
            this.Save();
        }

        /// <summary>
        /// Save this document
        /// </summary>
        public override void Save()
        {
            // Every save reapplies DefaultItem to the items and clears their IsNew flag before the
            // base class writes the document.
            UpdateItems(true);

            base.Save();
        }

        /// <summary>
        /// Searches for tag references and replaces it (if replace parameter is true)
        /// </summary>
        public override List<MessageData> GetTagReferences(string searchEntry, bool isCaseSensitive, bool isMatchWholeWord, bool replace, string newName)
        {
            // SearchTags reports matches by adding messages to errors, so a match is detected as
            // growth of the list since initCount.
            List<MessageData> errors = new List<MessageData>();

            bool hasChanges = false;

            int initCount = 0;

            // The enable text is searched only when it contains '@'. On replace, the whole enable
            // text becomes the new name and keeps a leading '@': "@Pump1" renamed to "Pump2"
            // becomes "@Pump2".
            if (this.Enable.Contains("@"))
            {
                initCount = errors.Count;
                SearchTags(searchEntry, this.Enable, errors, GetEditorReference("Enable"), isCaseSensitive, isMatchWholeWord);

                if (replace && errors.Count > initCount)
                {
                    hasChanges = true;

                    this.Enable = this.Enable.StartsWith("@") ? ("@" + newName) : newName;
                }
            }

            initCount = errors.Count;
            // A trigger without '@' is searched as if prefixed, so a bare tag name like "Pump1" is
            // still found. The replacement keeps the original form, with '@' only if it had one.
            if (!string.IsNullOrEmpty(this.Trigger))
            {
                SearchTags(searchEntry, this.Trigger.Contains("@") ? this.Trigger : ("@" + this.Trigger), errors, GetEditorReference("Trigger"), isCaseSensitive, isMatchWholeWord);

                if (replace && errors.Count > initCount)
                {
                    hasChanges = true;

                    this.Trigger = this.Trigger.StartsWith("@") ? ("@" + newName) : newName;
                }
            }

            // Each item's TagName is searched, and the last added message gets the item's index as
            // Line so the editor can point at that row. The cast relies on that message carrying
            // the HistoryEditorReference passed in.
            foreach (var item in this.Items)
            {
                initCount = errors.Count;
                SearchTags(searchEntry, item.TagName, errors, GetEditorReference(), isCaseSensitive, isMatchWholeWord);

                if (errors.Count > initCount)
                {
                    if (replace)
                    {
                        hasChanges = true;
                        item.TagName = newName;
                    }

                    ((HistoryEditorReference)errors[errors.Count - 1].m_Reference).Line = this.Items.IndexOf(item);
                }
            }

            // When anything was replaced, the document is saved and views are refreshed through
            // the dispatcher of the calling thread. Invoke on that same thread runs the delegate
            // at once.
            if (hasChanges)
            {
                Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    Save();

                    if (this.FillViewEvent != null)
                    {
                        this.FillViewEvent(this);
                    }
                });
            }

            return errors;
        }

        /// <summary>
        /// After deserializing this object, sets the saved table type and the default enable expression
        /// </summary>
        [OnDeserialized]
        private void OnFileOpening(StreamingContext c)
        {
            // DataContract deserialization does not run field initializers, so an empty or missing
            // enable text is set back to "TRUE" here.
            if (string.IsNullOrEmpty(this.enable))
            {
                this.enable = "TRUE";
            }

            // update saved table type from the one actually on file
            this.tableTypeSaved = this.tableType;
        }

        /// <summary>
        /// Gets a string containing a description of the logic object
        /// Used to determine warning and error message
        /// </summary>
        public override EditorReference GetEditorReference()
        {
            return new HistoryEditorReference(this.Name);
        }

        public EditorReference GetEditorReference(string info)
        {
            // The label joins the document name and the field, for example "Temp - Trigger", and
            // the field is also passed on as a second value.
            return new HistoryEditorReference(this.Name + " - " + info, info);
        }

        /// <summary>
        /// Get list object for references
        /// </summary>
        /// <returns>List containing the objects for references</returns>
        public override IList<object> getLogicalObjects()
        {
            // Only items with a non-empty Tag are returned as logical objects.
            List<object> objects = new List<object>();
            if (this.Items != null)
            {
                foreach (HistoryItem item in this.Items)
                {
                    if (!String.IsNullOrEmpty(item.Tag))
                    {
                        objects.Add(item);
                    }
                }
            }
            return objects;
        }

        /// <summary>
        /// Gets a string containing a description of the logic object
        /// Used to determine warning and error message
        /// </summary>
        /// <param name="logicalObject">logical object</param>
        /// <returns>String containing the error</returns>
        public override string getLogicalObjectDescription(object logicalObject)
        {
            // Items are described by their Tag and any other object by ToString, so logicalObject
            // must not be null.
            HistoryItem item = logicalObject as HistoryItem;
            if (item != null)
            {
                return item.Tag;
            }
            return logicalObject.ToString();
        }

        /// <summary>
        /// Gets the URI for the icon
        /// This way we can warn users about which type of script has warnings
        /// Used to determine warning and error message
        /// </summary>
        /// <param name="logicalObject">logical object</param>
        /// <returns>String containing the error</returns>
        public override Uri getLogicalObjectIconUri(object logicalObject)
        {
            return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/History.ico", "HistoryEditor");
        }

        /// <summary>
        /// Runs the expression used to save the data to history  (must be called before using EnableLogic)
        /// </summary>
        public void LoadSaveExpression(IEngine eng)
        {
            // Must run before EvaluateSaveTrigger, and enable must not be null here. A constant
            // TRUE or FALSE, in any casing, sets toggleValue and drops enableLogic, so nothing is
            // compiled or subscribed.
            string enableUpper = this.enable.ToUpper();

            if (enableUpper == "TRUE")
            {
                toggleValue = true;
                enableLogic = null;
            }
            else if (enableUpper == "FALSE")
            {
                toggleValue = false;
                enableLogic = null;
            }
            else
            {
                // Any other text is built with isRuntime true, which loads an existing library
                // when one is present, and the expression is then subscribed to eng for this
                // document.
                toggleValue = null;

                this.BuildDll(true);

                enableLogic.Subscribe(eng, this, 0, true);
            }
        }

        /// <summary>
        /// Cancel the expression used to save the data to history
        /// </summary>
        public void UnloadSaveExpression(IEngine eng)
        {
            // Only a non-constant expression was subscribed. In the constant case enableLogic is
            // null and nothing is done.
            if (this.enableLogic != null)
            {
                enableLogic.Subscribe(eng, this, 0, false);
            }
        }

        /// <summary>
        /// Evaluate expression used to save the data to history
        /// </summary>
        public bool EvaluateSaveTrigger()
        {
            // The cases are checked in order. No constant and no expression gives false, a
            // constant gives its value, and otherwise the expression's last result is read. If the
            // expression has not run yet and throws ExprNotExecutedExpection, it is executed once
            // with a null argument and read again; any failure there is logged as a warning and
            // the result is false.
            bool ret = false;

            try
            {
                if (!toggleValue.HasValue && enableLogic == null)
                {
                    ret = false;
                }
                else if (toggleValue.HasValue)
                {
                    ret = toggleValue.Value;
                }
                else
                {
                    ret = enableLogic.LastResultBool;
                }
            }
            catch (ExprNotExecutedExpection)
            {
                try
                {
                    enableLogic.Execute(null);

                    ret = enableLogic.LastResultBool;
                }
                catch (Exception e)
                {
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, new MessageData(StringTable.History_EnableExpr_Error,
                                                       FullNameDocument,
                                                       e,
                                                       this.GetEditorReference()));

                    ret = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Method to clear the logic expression
        /// </summary>
        public void ClearExpression()
        {
            // Unloads the compiler created by the last BuildDll but keeps the compiler object;
            // before any BuildDll nothing happens.
            if (logicCompiler != null)
            {
                logicCompiler.Unload();
            }
        }

        /// <summary>
        /// Executes the enable expression again when it is subscribed
        /// </summary>
        public void EnableChanged()
        {
            // Re-runs the expression only while it is subscribed, which happens after
            // LoadSaveExpression is given a non-constant text.
            if (enableLogic != null && enableLogic.IsSubscribed)
            {
                enableLogic.Execute<bool>(null);
            }
        }

        /// <summary>
        /// Validate
        /// </summary>
        public override bool Validate(ref List<MessageData> errors, bool detailedValition)
        {
            bool result = base.Validate(ref errors, detailedValition);

            TagEnumerator tagEnumerator = null;

            // Calculate DLL name to avoid having multiple dlls with same name in temp folder
            Paths.ReturnCompiledGroupName(this.FullName, this.Editor.DocDirectory);

            // Validation compiles a fresh expression with its own compiler, so the enableLogic and
            // logicCompiler used at run time are left untouched.
            ILogicalCompiler compiler = new LogicalFactory().CreateCompiler(true);

            // Reset generate dll because is not necessary
            compiler.GenerateDll = false;

            ILogicalExpr enableExpr = factory.CreateExpr();

            if (bool.TryParse(Enable, out bool isConstant))
            {
                enableExpr.SourceCode = Enable.ToLower();
            }
            else
            {
                enableExpr.SourceCode = Enable;
            }

            // Add the expression to the compiler
            compiler.Units.Add(enableExpr);

            // Tag names are checked only for a non-constant text. All '@' are removed and one is
            // put in front, so both "Pump1" and "@Pump1" are enumerated as "@Pump1". Each tag
            // whose ErrorCode is not NoError adds an error, and validation continues.
            if (!bool.TryParse(Enable, out isConstant))
            {
                tagEnumerator = new TagEnumerator("@" + Enable.Replace("@", ""), null);

                while (tagEnumerator.MoveNext())
                {
                    if (tagEnumerator.Current == null)
                    {
                        continue;
                    }

                    KeyValuePair<EnumTagStringErrors, string> tagErrorCode = tagEnumerator.Current.ErrorCode;

                    if (tagErrorCode.Key != EnumTagStringErrors.NoError)
                    {
                        errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", tagErrorCode.Key, tagErrorCode.Value), "Enable", "Enable"), this.FullNameDocument, GetEditorReference()));
                        result = false;
                    }
                }

                tagEnumerator.Dispose();
                tagEnumerator = null;
            }

            foreach (var item in this.items)
            {
                if (string.IsNullOrEmpty(item.Tag))
                {
                    continue;
                }

                tagEnumerator = new GeneralTagEnumerator("@" + item.Tag.Replace("@", ""), null);

                while (tagEnumerator.MoveNext())
                {
                    if (tagEnumerator.Current == null)
                    {
                        continue;
                    }

                    KeyValuePair<EnumTagStringErrors, string> tagErrorCode = tagEnumerator.Current.ErrorCode;

                    if (tagErrorCode.Key != EnumTagStringErrors.NoError)
                    {
                        HistoryEditorReference reference = (HistoryEditorReference)this.GetEditorReference();
                        reference.Line = this.Items.IndexOf(item);

                        errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", tagErrorCode.Key, tagErrorCode.Value), string.Format("Item {0}", this.items.IndexOf(item) + 1), "Tag"), this.FullNameDocument, reference));
                        result = false;
                    }
                }

                tagEnumerator.Dispose();
                tagEnumerator = null;
            }

            // Compilation runs last, after all tag errors are collected. Each compiler error is
            // added with its line number as text, and the result becomes false.
            if (!compiler.Compile(true))
            {
                foreach (ICompilationError ce in compiler.Errors)
                {
                    errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, ce.Error, "Compiler", "Code"), this.FullNameDocument, ce.Line.ToString()));
                }

                result = false;
            }

            return result;
        }

        /// <summary>
        /// Build the dll for the logic
        /// </summary>
        /// <returns>True, if successful</returns>
        public override bool BuildDll(bool isRuntime = false)
        {
            // Each call creates a new compiler with GenerateDll on and uses DetectEnableID to make
            // sure enableLogic exists before adding it as the only unit. The library is named
            // after the document and placed in its Folder.
            this.logicCompiler = factory.CreateCompiler(true);
            this.logicCompiler.GenerateDll = true;

            this.DetectEnableID();

            this.logicCompiler.Units.Add(enableLogic);
            this.logicCompiler.Name = this.Name;
            this.logicCompiler.Path = this.Folder;

            // At run time a library already present in Folder for this document name is loaded
            // instead of compiling. If it is missing, the expression is compiled as in the editor
            // and the result of Compile is returned.
            if (isRuntime)
            {
                if (File.Exists(System.IO.Path.Combine(this.Folder, @"SmartView.CustomLogic." + this.Name) + ".dll"))
                {
                    return this.logicCompiler.Load();
                }
            }

            if (this.logicCompiler.Compile(false))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the histories are stored in a single database table
        /// </summary>
        public bool IsSingleTable
        {
            get
            {
                // True only when the default storage is a database (HistoryType 1) and TableType
                // is 1; without a DefaultItem it is false.
                if (this.DefaultItem == null || this.DefaultItem.HistoryType != 1)
                {
                    return false;
                }

                return this.TableType == 1;
            }
        }

        /// <summary>
        /// Returns the existing tags
        /// </summary>
        public List<ITag> GetItemITags(string tagName)
        {
            // Resolves only the first tag found in "@" + tagName. When that tag has an error or
            // cannot be found, typeString stays null and the list comes back empty; a single tag,
            // a vector or a tag manager is expanded through TagManager.GetAllITags.
            List<ITag> tags = new List<ITag>();

            GeneralTagEnumerator enumerator = new GeneralTagEnumerator($"@{tagName}", null);

            ITypeString typeString = null;

            if (enumerator.MoveNext())
            {
                if (enumerator.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                {
                    typeString = enumerator.FindTag(enumerator.Current);
                }
            }

            if (typeString is ITag)
            {
                TagManager.GetAllITags(typeString, tags);
            }
            else if (typeString is AbstractVector)
            {
                TagManager.GetAllITags(typeString, tags);
            }
            else if (typeString is TagManager)
            {
                TagManager.GetAllITags(typeString, tags);
            }

            enumerator.Dispose();

            return tags;
        }

        /// <summary>
        /// Dispose this history document
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Runs once, guarded by the disposed flag. With disposing true it releases the
            // compiler, the enable expression and every item, and sets items to null, so Items
            // returns null afterwards; base.Dispose is called in both cases.
            if (disposed == false)
            {
                if (disposing == true)
                {
                    this.enable = null;
                    this.m_EnableID = null;
                    this.toggleValue = null;
                    this.tableName = null;

                    if (this.logicCompiler != null)
                    {
                        logicCompiler.Dispose();
                        this.logicCompiler = null;
                    }

                    if (this.enableLogic != null)
                    {
                        enableLogic.Dispose();
                        this.enableLogic = null;
                    }

                    if (this.items != null)
                    {
                        for (int i = 0; i < this.items.Count; i++)
                        {
                            this.items[i].Dispose();
                            this.items[i] = null;
                        }

                        this.items.Clear();

                        this.items = null;
                    }
                }

                base.Dispose(disposing);

                disposed = true;
            }
        }
    }
}
