using AlarmsEditor.Util;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Alarm;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AlarmsEditor
{
    public partial class AEditor
    {
        /// <summary>
        /// Migrates from old database.
        /// </summary>
        private void MigrateFromOldDatabase()
        {
            // Every failure in this migration is logged and not rethrown, so a partial migration
            // leaves whatever was saved or deleted up to that point.
            try
            {
                if (ConfigSuite.Configuration.Version.CompareVersion("4.0.4.0") < 0)
                {
                    IList<IDocument> documents = this.LoadAllDocuments();

                    // With no loaded documents nothing is converted, no file is deleted and no log
                    // is written.
                    if (documents == null || documents.Count <= 0)
                        return;

                    // Maps upper-cased tag names to the item, type and connection found in old
                    // documents; the tag loop looks up upper-cased short names, so matching
                    // ignores case.
                    Dictionary<string, AlarmItemConvertion> dictAlarmItemConvertion = new Dictionary<string, AlarmItemConvertion>();
                    // The old and migrated table name lists feed only the migration log; neither
                    // drives a database change in this method.
                    List<string> oldTables = new List<string>();
                    List<string> migratedTables = new List<string>();
                    List<AlarmHistItem> _oldAlarmHistItems = new List<AlarmHistItem>();
                    bool hasFileAlarms = false;
                    bool hasDatabaseAlarms = false;
                    // Holds paths of old documents; entries rewritten by the tag loop are removed,
                    // and whatever remains is deleted at the end.
                    List<string> hasOldDataBase = new List<string>();

                    #region Load Alarm Status History

                    for (int i = 0; i < documents.Count; i++)
                    {
                        ADocument myECaD0 = documents[i] as ADocument;

                        if (myECaD0 == null)
                            continue;

                        // Reports progress for each old document before its alarms are read.
                        OnUpdateMigratingDocument(myECaD0.FullNameDocument);

                        foreach (AlarmItem alarm in myECaD0.Alarms)
                        {
                            AlarmItemConvertion convertion = null;

                            // A tag seen in an earlier document reuses its entry; the connection
                            // stays the one from the first document, while the item and type below
                            // are overwritten, so the last document listing the tag supplies them.
                            if (dictAlarmItemConvertion.TryGetValue(alarm.Tag.ToUpper(), out convertion))
                            {
                                if (alarm.Days > convertion.AlarmItem.Days)
                                    convertion.AlarmItem.Days = alarm.Days;
                            }
                            else
                            {
                                convertion = new AlarmItemConvertion();
                                convertion.DatabaseConnection = myECaD0.DatabaseConnection;
                                dictAlarmItemConvertion.Add(alarm.Tag.ToUpper(), convertion);
                            }

                            // Type 1 with a non-empty connection sets the database flag and
                            // records a table; type 1 without one sets neither flag; type 0 sets
                            // the file flag.
                            if (myECaD0.AlarmType == 1)
                            {
                                if (!String.IsNullOrEmpty(myECaD0.DatabaseConnection))
                                {
                                    // Example: name "Area/Pumps" becomes "alr_Area_Pumps_"
                                    // followed by the connection suffix, since both slash kinds
                                    // turn into underscores.
                                    string tableName = "alr_" + myECaD0.Name.Replace("/", @"\").Replace(@"\", "_") + "_" + DatabaseManager.GetSuffixDatabaseConnection(myECaD0.DatabaseConnection);

                                    if (!oldTables.Contains(tableName))
                                        oldTables.Add(tableName);

                                    hasDatabaseAlarms = true;
                                }
                            }
                            else if (myECaD0.AlarmType == 0)
                            {
                                hasFileAlarms = true;
                            }

                            convertion.AlarmItem = alarm;
                            convertion.AlarmType = myECaD0.AlarmType;
                        }

                        hasOldDataBase.Add(myECaD0.Path);
                        // History of every old document is pooled into one list, and that whole
                        // list is later passed to each rebuilt document.
                        _oldAlarmHistItems.AddRange(AlarmsUtil.GetAlarmHistItems(myECaD0));
                    }

                    #endregion Load Alarm Status History

                    // Each tag file under the tags folder, subfolders included, yields at most one
                    // alarm document; the system tags file is skipped by exact path comparison.
                    string[] tagsFiles = Paths.GetFiles(Paths.TagsPath, "*.tg", SearchOption.AllDirectories);
                    string tags = Paths.FormPath(Paths.TagsPath, "SystemTags.tg");
                    List<string> unknownItems = new List<string>();

                    for (int a = 0; a < tagsFiles.Length; a++)
                    {
                        string tagsPath = tagsFiles[a];

                        if (tagsPath == tags)
                            continue;

                        // A tag file that fails to load returns null and is skipped without
                        // stopping the migration.
                        TagManager tagManager = TagManager.LoadFromFile(tagsPath, false);

                        if (tagManager == null)
                            continue;

                        OnUpdateMigratingDocument(tagManager.Name);

                        string alarmsPath = Paths.AlarmsPath;
                        // The target is named after the tag file: tag manager "Pumps" maps to
                        // "Pumps.alm" in the alarms folder, opened if present, otherwise created
                        // with that name and a new history document.
                        string documentPath = System.IO.Path.Combine(alarmsPath, tagManager.Name) + ".alm";
                        ADocument myECaD = null;

                        if (File.Exists(documentPath))
                        {
                            myECaD = CreateDocument(documentPath) as ADocument;
                        }
                        else
                        {
                            myECaD = CreateDocument(alarmsPath) as ADocument;

                            if (myECaD != null)
                            {
                                myECaD.Name = tagManager.Name;
                                myECaD.CreateHistoryDocument();
                            }
                        }

                        if (myECaD == null)
                            continue;

                        // Existing alarms are dropped so the document holds only items converted
                        // from this tag file.
                        myECaD.Alarms.Clear();

                        #region Conversão de Tag para Alarmes.

                        bool firstAlarm = true;

                        foreach (ITag tag in tagManager.FlatTags)
                        {
                            // Keeps the text after the last '/': "Plant/Area/Level" gives "Level";
                            // with no slash LastIndexOf returns -1 and nothing is removed.
                            string tagShortPath = tag.Name.ValueString.Remove(0, tag.Name.ValueString.LastIndexOf('/') + 1);
                            AlarmItemConvertion alarmItemConvertion = null;

                            // Tags without an entry from the old documents get no alarm.
                            if (!dictAlarmItemConvertion.TryGetValue(tagShortPath.ToUpper(), out alarmItemConvertion))
                                continue;

                            AlarmItem alarmItem = alarmItemConvertion.AlarmItem;

                            // The first matched tag sets the document's type and connection; the
                            // flag stays set when that tag is type 1 with no connection, so a
                            // later tag can set them again.
                            if (firstAlarm)
                            {
                                myECaD.AlarmType = alarmItemConvertion.AlarmType;
                                myECaD.DatabaseConnection = alarmItemConvertion.DatabaseConnection;

                                if (myECaD.AlarmType == 0 || !String.IsNullOrEmpty(alarmItemConvertion.DatabaseConnection))
                                    firstAlarm = false;
                            }
                            else if (myECaD.AlarmType != alarmItemConvertion.AlarmType || myECaD.DatabaseConnection != alarmItemConvertion.DatabaseConnection)
                            {
                                // A file-stored document switches to database storage when a later
                                // tag brings type 1 with a connection, and every item added so far
                                // is logged as proprietary; any other mismatch logs only the
                                // current tag. The item is added to the document either way.
                                if (myECaD.AlarmType == 0 && alarmItemConvertion.AlarmType == 1 && !String.IsNullOrEmpty(alarmItemConvertion.DatabaseConnection))
                                {
                                    myECaD.AlarmType = alarmItemConvertion.AlarmType;
                                    myECaD.DatabaseConnection = alarmItemConvertion.DatabaseConnection;

                                    foreach (AlarmItem item in myECaD.Alarms)
                                        unknownItems.Add(item.Tag + " (Proprietary)");
                                }
                                else
                                {
                                    string connection = alarmItem.AlarmType != 0 ? "Database - " + alarmItem.DatabaseConnection : "Proprietary";
                                    unknownItems.Add(tagShortPath + " (" + connection + ")");
                                }
                            }

                            // The AlarmItem object taken from the old document is reused, renamed
                            // to the short tag name, and its fields are rebuilt from zero.
                            alarmItem.Tag = tagShortPath;
                            alarmItem.Fields = default(AlarmFields);

                            ITagNumeric tagNumeric = tag as ITagNumeric;

                            // Numeric tags contribute limit, deviation, freeze and watchdog flags;
                            // boolean tags contribute true and false flags; any other tag type is
                            // added with no fields.
                            if (tagNumeric != null)
                            {
                                if (tagNumeric.IsLimitAlarmLoLoEnabled)
                                    alarmItem.Fields = alarmItem.Fields | AlarmFields.LoLo;

                                if (tagNumeric.IsLimitAlarmLoEnabled)
                                    alarmItem.Fields = alarmItem.Fields | AlarmFields.Lo;

                                if (tagNumeric.IsLimitAlarmHiEnabled)
                                    alarmItem.Fields = alarmItem.Fields | AlarmFields.Hi;

                                if (tagNumeric.IsLimitAlarmHiHiEnabled)
                                    alarmItem.Fields = alarmItem.Fields | AlarmFields.HiHi;

                                if (tagNumeric.IsDeviationAlarmEnabled)
                                {
                                    alarmItem.Fields = alarmItem.Fields | AlarmFields.Deviation;
                                }

                                if (tagNumeric.IsFreezeAlarmEnabled)
                                {
                                    alarmItem.Fields = alarmItem.Fields | AlarmFields.Freeze;
                                }

                                if (tagNumeric.IsWatchDogAlarmEnabled)
                                {
                                    alarmItem.Fields = alarmItem.Fields | AlarmFields.WatchDog;
                                }
                            }
                            else
                            {
                                TagBool tagBool = tag as TagBool;

                                if (tagBool != null)
                                {
                                    if (tagBool.IsBooleanAlarmTrueEnabled)
                                    {
                                        alarmItem.Fields = alarmItem.Fields | AlarmFields.True;
                                    }

                                    if (tagBool.IsBooleanAlarmFalseEnabled)
                                    {
                                        alarmItem.Fields = alarmItem.Fields | AlarmFields.False;
                                    }
                                }
                            }

                            myECaD.Alarms.Add(alarmItem);
                        }

                        #endregion Conversão de Tag para Alarmes.

                        // This table name is built from the full document name, whereas the old
                        // table names use the plain name; it is recorded for the log before the
                        // old table is renamed.
                        if (myECaD.AlarmType == 1 && !String.IsNullOrEmpty(myECaD.DatabaseConnection))
                        {
                            var tagTable = "alr_" + myECaD.FullNameDocument.Replace("/", @"\").Replace(@"\", "_") + "_" + DatabaseManager.GetSuffixDatabaseConnection(myECaD.DatabaseConnection);

                            if (!migratedTables.Contains(tagTable))
                                migratedTables.Add(tagTable);

                            myECaD.TryRenameOldTable();
                        }

                        myECaD.AlarmTypeSaved = myECaD.AlarmType;
                        // A path rewritten here is taken off the deletion list, compared without
                        // regard to case, so the saved document is not removed afterwards.
                        hasOldDataBase.RemoveAll(p => p.Equals(myECaD.Path, StringComparison.OrdinalIgnoreCase));
                        myECaD.Save();
                        // History migration runs after Save and receives the pooled history of all
                        // old documents.
                        myECaD.MigrateFromOldDatabase(_oldAlarmHistItems);
                    }

                    // When no old document had file alarms or database alarms with a connection,
                    // old files are kept and no log is written.
                    if (!(hasFileAlarms | hasDatabaseAlarms))
                        return;

                    // Deletes old document files that no tag file rebuilt; files already gone are
                    // skipped.
                    foreach (string file in hasOldDataBase)
                    {
                        if (File.Exists(file))
                            File.Delete(file);
                    }

                    #region Migration Log

                    // A StreamWriter opened on a path overwrites any earlier log; sections follow
                    // in order: heading, old and new tables for database alarms, a file-alarm
                    // note, then conflicting items.
                    using (StreamWriter registry = new StreamWriter(Paths.FormPath(Paths.ProjectPath, "Alarm Migration.txt")))
                    {
                        registry.WriteLine(ConfigSuite.Internationalization.StringTable.AlarmsMigration_Log1);
                        registry.WriteLine("");
                        registry.WriteLine(ConfigSuite.Internationalization.StringTable.AlarmsMigration_Log2);

                        if (hasDatabaseAlarms)
                        {
                            registry.WriteLine(ConfigSuite.Internationalization.StringTable.AlarmsMigration_Log3);
                            foreach (string table in oldTables)
                            {
                                registry.WriteLine(table);
                            }

                            registry.WriteLine("");
                            registry.WriteLine(ConfigSuite.Internationalization.StringTable.AlarmsMigration_Log4);
                            foreach (string table in migratedTables)
                            {
                                registry.WriteLine(table);
                            }

                            registry.WriteLine("");
                        }

                        if (hasFileAlarms)
                        {
                            registry.WriteLine(ConfigSuite.Internationalization.StringTable.AlarmsMigration_Log5);
                            registry.WriteLine("");
                        }

                        // Conflicting entries read as "Tag (Proprietary)" or "Tag (Database -
                        // connection)".
                        if (unknownItems.Count > 0)
                        {
                            registry.WriteLine(ConfigSuite.Internationalization.StringTable.AlarmsMigration_Log6);
                            foreach (string name in unknownItems)
                            {
                                registry.WriteLine(name);
                            }

                            registry.WriteLine("");
                            registry.WriteLine(ConfigSuite.Internationalization.StringTable.AlarmsMigration_Log7);
                        }
                    }

                    #endregion Migration Log
                }
            }
            catch (Exception ex)
            {
                // Failures are logged as critical and not rethrown, so the caller's upgrade
                // continues past this step.
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Critical, RuntimeSource.Editors, "MigrateFromOldDatabase -- ", ex);
            }
        }
	}
}
