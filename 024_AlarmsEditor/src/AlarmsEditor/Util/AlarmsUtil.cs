/*
 * Static helpers that read and change alarm-history documents (ADocument) and the global
 * event-history settings, and report changes to listeners through two static delegates. Documents
 * are found by name through one shared AEditor: GetAlarmDocument matches a name against AlarmsDocs
 * and loads that document. Nearly every other method starts from that lookup, edits the document's
 * Alarms list or save type, calls Save, and then invokes UpdateTagsAlarmEvent or
 * UpdateAlarmConfigEvent. A tag is tied to a document through the root of its TagManager parent
 * chain, whose Name serves as the document name. History records are read back either from .ALR
 * files guarded by a named mutex or from a database table whose name is built from the document
 * path.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Alarm;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace AlarmsEditor.Util
{
    public class AlarmsUtil
    {
        /// <summary>
        /// Signature for listeners told that tags of the document alarmName were added, changed or
        /// removed. enable is false for removals, tags maps tag names to alarm type codes (null
        /// lists on removal), and tagChange is true only when the call comes from SetSaveHist.
        /// </summary>
        public delegate void UpdateTagsAlarm(string alarmName, bool enable, Dictionary<string, List<int>> tags, bool tagChange);

        /// <summary>
        /// Public static multicast delegate, invoked directly after document edits; handlers should
        /// be added through RegisterUpdateTagsAlarmEvent so a handler method is not attached twice.
        /// </summary>
        public static UpdateTagsAlarm UpdateTagsAlarmEvent;

        /// <summary>
        /// Signature for listeners told that a document's save type and connection item were
        /// changed by SetAlarmConfig.
        /// </summary>
        public delegate void UpdateAlarmConfig(string alarmName, int saveType, string connItem);

        public static UpdateAlarmConfig UpdateAlarmConfigEvent;

        /// <summary>
        /// One editor instance shared by all methods; it supplies the document list and the
        /// Extention used in file names and loads each document through CreateDocument.
        /// </summary>
        private static readonly AEditor alarmEditor = new AEditor();
        /// <summary>
        /// Created lazily by GetAlarmEnumeration. Entries are never removed, so once a name is
        /// cached, later changes to the project's enumeration config are not seen by that method
        /// for the rest of the process.
        /// </summary>
        private static Dictionary<string, AlarmEnumeration> enumerationCache;

        /// <summary>
        /// Attaches handler so that each handler method appears at most once in the invocation
        /// list. When the application is being validated, nothing is attached and the call is a
        /// no-op.
        /// </summary>
        public static void RegisterUpdateTagsAlarmEvent(UpdateTagsAlarm handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            if (UpdateTagsAlarmEvent == null)
                UpdateTagsAlarmEvent += handler;
            else
            {
                // Removes an earlier registration of the same method before adding it again.
                // Matching is by Method only, so a handler from another object instance with the
                // same method is replaced by this one.
                UnregisterUpdateTagsAlarmEvent(handler);
                UpdateTagsAlarmEvent += handler;
            }
        }

        /// <summary>
        /// Walks the invocation list and removes only the first delegate whose Method equals
        /// handler.Method; the delegate's target object is not compared. Returns quietly when no
        /// handler is attached or none matches.
        /// </summary>
        public static void UnregisterUpdateTagsAlarmEvent(UpdateTagsAlarm handler)
        {
            if (UpdateTagsAlarmEvent == null) return;
            var invocationlist = UpdateTagsAlarmEvent.GetInvocationList();
            foreach (var currentHandler in invocationlist)
            {
                if (currentHandler.Method == handler.Method)
                {
                    // The list entry itself is removed rather than handler, because removal from a
                    // multicast delegate needs an equal delegate (same method and target) to take
                    // effect.
                    UpdateTagsAlarmEvent -= (UpdateTagsAlarm)currentHandler;
                    return;
                }
            }
        }

        /// <summary>
        /// Same de-duplicating registration as RegisterUpdateTagsAlarmEvent, applied to
        /// UpdateAlarmConfigEvent, and likewise skipped during application validation.
        /// </summary>
        public static void RegisterUpdateAlarmConfigEvent(UpdateAlarmConfig handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            if (UpdateAlarmConfigEvent == null)
                UpdateAlarmConfigEvent += handler;
            else
            {
                UnregisterUpdateAlarmConfigEvent(handler);
                UpdateAlarmConfigEvent += handler;
            }
        }

        /// <summary>
        /// Removes the first attached delegate whose Method matches, ignoring its target; a no-op
        /// when nothing is attached.
        /// </summary>
        public static void UnregisterUpdateAlarmConfigEvent(UpdateAlarmConfig handler)
        {
            if (UpdateAlarmConfigEvent == null) return;
            var invocationlist = UpdateAlarmConfigEvent.GetInvocationList();
            foreach (var currentHandler in invocationlist)
            {
                if (currentHandler.Method == handler.Method)
                {
                    UpdateAlarmConfigEvent -= (UpdateAlarmConfig)currentHandler;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the global event-history settings as strings: [0] SaveEventsToDisk, [1]
        /// NeverDeleteEventsHistory, [2] DaysToKeepEvents, [3] "Proprietary" or "Database". Only in
        /// database mode a fifth entry [4] holds the connection, or an empty string when none is
        /// set, so callers must check Count before reading index 4.
        /// </summary>
        public static List<string> GetEventProperties()
        {
            var result = new List<string>();
            result.Add(ProjectSettingsHandler.SaveEventsToDisk.ToString());
            result.Add(ProjectSettingsHandler.NeverDeleteEventsHistory.ToString());

            result.Add(ProjectSettingsHandler.DaysToKeepEvents.ToString());
            // SaveType 0 reads as proprietary; any other value is reported as database.
            if (ProjectSettingsHandler.SaveType == 0)
            {
                result.Add("Proprietary");
            }
            else
            {
                result.Add("Database");
                if (!string.IsNullOrEmpty(ProjectSettingsHandler.DatabaseConnection))
                    result.Add(ProjectSettingsHandler.DatabaseConnection);
                else
                    result.Add("");
            }
            return result;
        }

        /// <summary>
        /// Writes the global event-history settings. A negative day count is logged and rejected
        /// before any setting changes, and any exception during the writes returns false.
        /// </summary>
        public static bool SetEventProperties(bool saveEventsToDisk, bool neverDeleteEventsHistory, int daysToKeepEvents, string databaseConnection)
        {
            try
            {
                if (daysToKeepEvents < 0 )
                {
                    var msg = string.Format(ConfigSuite.Internationalization.StringTable.SVEvent_SaveEvent_InvalidParameter);
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Alarms, msg);
                    return false;                                       
                }

                ProjectSettingsHandler.SaveEventsToDisk = saveEventsToDisk;
                ProjectSettingsHandler.NeverDeleteEventsHistory = neverDeleteEventsHistory;
                ProjectSettingsHandler.DaysToKeepEvents = daysToKeepEvents;
                // An empty connection switches to proprietary storage and leaves the stored
                // DatabaseConnection as it was; a non-empty one selects database storage and
                // stores the connection.
                if (daysToKeepEvents < 0 || string.IsNullOrEmpty(databaseConnection))
                {
                    ProjectSettingsHandler.SaveType = (int)EventSaveType.Proprietary;
                }
                else
                {
                    ProjectSettingsHandler.SaveType = (int)EventSaveType.Database;
                    ProjectSettingsHandler.DatabaseConnection = databaseConnection;
                }

                return true;
            }
            catch { return false; }
        }


        /// <summary>
        /// Creates and saves a new alarm document. Fails (false, logged) on an empty name, when a
        /// document of that name already exists, or when saving throws.
        /// </summary>
        public static bool Create(string alarmName, string connectionItem)
        {
            try
            {
                if (string.IsNullOrEmpty(alarmName))
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_InvalidParameter, "SVAlarm.Create");
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return false;
                }

                // Existence is checked with the same name matching used everywhere else, so a name
                // differing only in case or slash direction counts as existing.
                ADocument alarmDocument = GetAlarmDocument(alarmName);
                if (alarmDocument != null)
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_Create_DocumentExits, alarmName);
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return false;
                }

                alarmDocument = new ADocument();
                alarmDocument.Editor = alarmEditor;
                // The file path is under AlarmsPath and keeps any subfolders in alarmName; the
                // editor's extension is appended once. Example: "Area1/Pumps" gives
                // AlarmsPath/Area1/Pumps plus "." and the extension, while a name already ending
                // in that extension is not extended again.
                alarmDocument.Path = Path.Combine(Paths.AlarmsPath, alarmName);
                if (!alarmDocument.Path.EndsWith("." + alarmEditor.Extention))
                {
                    alarmDocument.Path = alarmDocument.Path + "." + alarmEditor.Extention;
                }

                // Without a connection item the document keeps ADocument's default AlarmType; with
                // one it is set to database storage using that connection.
                if (!string.IsNullOrEmpty(connectionItem))
                {
                    alarmDocument.AlarmType = (int)EventSaveType.Database;
                    alarmDocument.DatabaseConnection = connectionItem;
                }

                // SaveAs receives only the last path segment, so "Area1/Pumps" is saved as "Pumps"
                // while Path still points into the Area1 folder.
                alarmName = Path.GetFileName(alarmName);
                alarmDocument.SaveAs(alarmName);
                return true;
            }
            catch (Exception ex)
            {
                string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_Exception, "SVAlarms.Create", ex.Message);
                RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                return false;
            }
        }

        /// <summary>
        /// Deletes a document's file after telling listeners that all its tags lost alarm history.
        /// Returns true when the document was found, even if its file was already absent on disk.
        /// </summary>
        public static bool Delete(string alarmName)
        {
            try
            {
                if (!string.IsNullOrEmpty(alarmName))
                {
                    var alarmDocument = GetAlarmDocument(alarmName);
                    if (alarmDocument != null)
                    {
                        // Every tag of the document is listed with a null type list, the form
                        // listeners receive for removals. Two alarm items with the same tag name
                        // would throw on Add, which the catch turns into a logged false before
                        // anything is notified or deleted.
                        Dictionary<string, List<int>> tags = new Dictionary<string, List<int>>();
                        foreach (AlarmItem ai in alarmDocument.Alarms)
                        {
                            tags.Add(ai.Tag, null);
                        }

                        // The delegate is copied to a local first so a handler unregistering on
                        // another thread between the null check and the call cannot cause a null
                        // invocation.
                        var handler = UpdateTagsAlarmEvent;
                        if (handler != null)
                            handler(alarmName, false, tags, false);

                        //Remove document
                        if (File.Exists(alarmDocument.Path))
                            File.Delete(alarmDocument.Path);

                        string debug = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_Delete_Debug, alarmName);
                        RuntimeLogger.Log(LogLevel.Debug, RuntimeSource.Configuration, debug);

                        return true;
                    }
                    else
                    {
                        string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_DocumentNotFound, "SVAlarm.Delete", alarmName);
                        RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                        return false;
                    }
                }
                else
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_InvalidParameter, "SVAlarm.Delete");
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return false;
                }
            }
            catch (Exception ex)
            {
                string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_Exception, "SVAlarms.Delete", ex.Message);
                RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
            }
            return false;
        }

        /// <summary>
        /// Adds or updates alarm items for the tags in the dictionary, then saves once and notifies
        /// listeners with enable true. Each value is a list of type codes (0 to 6) that is turned
        /// into the item's AlarmFields bits, with the meaning of a code depending on whether the
        /// tag is numeric or boolean.
        /// </summary>
        public static bool UpdateTags(string alarmName, Dictionary<string, List<int>> tags, bool neverDelete, int daysToKeep)
        {
            try
            {
                if (string.IsNullOrEmpty(alarmName))
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_InvalidParameter, "SVAlarms.AppendTag");
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return false;
                }

                ADocument alarmDocument = GetAlarmDocument(alarmName);
                if (alarmDocument == null)
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_DocumentNotFound, "SVAlarms.AppendTag", alarmName);
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return false;
                }

                // A null tags dictionary, or a null code list for a tag, throws here and is
                // reported by the catch as false.
                foreach (KeyValuePair<string, List<int>> diic in tags)
                {
                    var tagName = diic.Key;
                    var flags = diic.Value;

                    ITypeString baseTag = TagManager.GetRuntimeTagFromTagName(tagName);

                    // An unknown, dummy or non-ITag name stops the whole call with false; changes
                    // already made to earlier tags in this loop are not saved because Save runs
                    // only after the loop.
                    if (baseTag == null || TagManager.IsDummyTag(baseTag))
                    {
                        string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarm_UpdateTags_InvalidTag, tagName);
                        RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                        return false;
                    }

                    ITag tag = baseTag as ITag;
                    if (tag == null)
                    {
                        string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarm_UpdateTags_InvalidTag, tagName);
                        RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                        return false;
                    }

                    bool append = false;
                    // Tag names are compared case-insensitively via ToUpper, so "pump1" updates an
                    // item stored as "PUMP1".
                    AlarmItem ai = alarmDocument.Alarms.FirstOrDefault(a => a.Tag.ToUpper() == tagName.ToUpper());
                    if (ai == null)
                    {
                        bool alreadyConfigured = false;
                        // A tag is allowed in only one document. If another document already lists
                        // it, an error is logged and the tag is skipped, but the call can still
                        // return true. AlarmsDocs is re-read and each document loaded for every
                        // new tag, so cost grows with documents times new tags.
                        foreach (string docName in AlarmsDocs)
                        {
                            ADocument otherDoc = GetAlarmDocument(docName);
                            if (otherDoc != null)
                            {
                                if (otherDoc.Alarms.FirstOrDefault(h => h.Tag.ToUpper() == tagName.ToUpper()) != null)
                                {
                                    string debug = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarm_AppendTags_AlreadyConfiguredAnotherDoc, tagName, alarmName, docName);
                                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, debug);
                                    alreadyConfigured = true;
                                    break;
                                }
                            }
                        }
                        if (alreadyConfigured)
                            continue;

                        ai = new AlarmItem();
                        append = true;
                    }

                    // The stored tag name takes the casing given by the caller, also for an
                    // existing item, and the retention values overwrite those of existing items.
                    ai.Tag = tagName;
                    ai.TagDescription = tag.Description.ValueString;
                    ai.NeverDeleteHistory = neverDelete;
                    ai.Days = daysToKeep;

                    // Only numeric and boolean tags can carry alarm history; any other tag type
                    // ends the call with false, again without saving earlier changes.
                    bool isNumeric = tag is ITagNumeric;
                    bool isBool = false;
                    if (!isNumeric)
                    {
                        isBool = tag is ITagBool;
                        if (!isBool)
                        {
                            var msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarm_UpdateTags_InvalidTagType, tagName, baseTag.StringType);
                            RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                            return false;
                        }
                    }


                    // Fields is rebuilt from scratch, so bits not named in the new code list are
                    // cleared. Example: numeric tag with codes [0, 2] gives LoLo | Hi; boolean tag
                    // with [0, 1] gives True | False.
                    ai.Fields = 0;
                    foreach (var type in flags)
                    {
                        AlarmFields flag = 0;

                        switch (type)
                        {
                            // For boolean tags only codes 0 and 1 set a bit; codes 2 to 6 leave
                            // flag at 0 and add nothing, without any log entry.
                            case 0:
                                if (isNumeric) flag = AlarmFields.LoLo;
                                else if (isBool) flag = AlarmFields.True;
                                break;
                            case 1:
                                if (isNumeric) flag = AlarmFields.Lo;
                                else if (isBool) flag = AlarmFields.False;
                                break;
                            case 2:
                                if (isNumeric) flag = AlarmFields.Hi;
                                break;
                            case 3:
                                if (isNumeric) flag = AlarmFields.HiHi;
                                break;
                            case 4:
                                if (isNumeric) flag = AlarmFields.Deviation;
                                break;
                            // Codes 4 and 5 both map to the single Deviation bit, so either one
                            // sets the same flag.
                            case 5:
                                if (isNumeric) flag = AlarmFields.Deviation;
                                break;
                            case 6:
                                if (isNumeric) flag = AlarmFields.Freeze;
                                break;
                            // A code outside 0 to 6 is logged and contributes no bit, but
                            // processing of the other codes and tags continues.
                            default:
                                string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarm_UpdateTags_InvalidType, type);
                                RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                                break;
                        }

                        ai.Fields |= flag;
                    }

                    // New items are added only after their fields are filled, so a return false on
                    // an invalid tag type never leaves a half-built item in the list.
                    if (append)
                        alarmDocument.Alarms.Add(ai);
                }

                alarmDocument.Save();

                // Listeners receive the caller's whole dictionary, including tags that were
                // skipped because another document already had them.
                var handler = UpdateTagsAlarmEvent;
                if (handler != null)
                    handler(alarmName, true, tags, false);

                return true;
            }
            catch (Exception ex)
            {
                string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_Exception, "SVAlarms.AppendTag", ex.Message);
                RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                return false;
            }
        }

        /// <summary>
        /// Removes the named tags from a document. Null or empty input fails with a log; names not
        /// present are ignored and the call still returns true.
        /// </summary>
        public static bool RemoveTags(string alarmName, List<string> tags)
        {
            try
            {
                if (tags == null || tags.Count == 0 || string.IsNullOrEmpty(alarmName))
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_InvalidParameter, "SVAlarms.RemoveTags");
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return false;
                }

                ADocument alarmDocument = GetAlarmDocument(alarmName);
                if (alarmDocument == null)
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_DocumentNotFound, "SVAlarms.RemoveTags", alarmName);
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return false;
                }

                var tagsChanged = new Dictionary<string, List<int>>();
                foreach (var tag in tags)
                {
                    // Empty names in the list are skipped instead of failing the call.
                    if (string.IsNullOrEmpty(tag)) continue;

                    AlarmItem ai = alarmDocument.Alarms.FirstOrDefault(t => t.Tag.ToUpper() == tag.ToUpper());
                    if (ai != null)
                    {
                        alarmDocument.Alarms.Remove(ai);
                        tagsChanged.Add(tag, null);
                    }
                }

                // Listeners are notified before Save, and neither happens when no tag was removed,
                // so a no-op call does not rewrite the file.
                if (tagsChanged.Count > 0)
                {
                    var handler = UpdateTagsAlarmEvent;
                    if (handler != null)
                        handler(alarmName, false, tagsChanged, false);

                    alarmDocument.Save();
                }

                return true;
            }
            catch (Exception ex)
            {
                string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_Exception, "SVAlarms.RemoveTags", ex.Message);
                RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                return false;
            }
        }

        /// <summary>
        /// Each read asks the editor again for the full document list; nothing here caches it.
        /// </summary>
        public static IList<string> AlarmsDocs
        {
            get { return alarmEditor.GetAllDocuments(); }
        }

        /// <summary>
        /// Returns the history settings of the first document holding tagName, in the 12-entry
        /// layout below, or an empty list when the name is empty or no document holds the tag.
        /// </summary>
        public static List<string> GetAlarmHistoryInfo(string tagName)
        {
            //[0]- Project File Full Path
            //[1]- NeverDelete 
            //[2]- Days (if neverDelete is false)
            //[3]- LimitLoLo enabled
            //[4]- LimitLo enabled
            //[5]- LimitHi enabled
            //[6]- LimitHiHi enabled
            //[7]- DeviationLo enabled
            //[8]- DeviationHi enabled
            //[9]- Freeze enabled
            //[10] - Boolean enabled
            //[11] - Boolean false enabled
            List<string> infos = new List<string>();

            if (!string.IsNullOrEmpty(tagName))
            {
                // The document is found by scanning all documents, not through the tag's parent
                // chain as GetSaveHist and SetSaveHist do.
                ADocument document = GetAlarmHistoryDocumentOfTag(tagName);

                if (document != null)
                {
                    foreach (AlarmItem al in document.Alarms)
                    {
                        if (al.Tag != null && al.Tag.ToUpper() == tagName.ToUpper())
                        {
                            // FullNameDocument is what fills entry [0], matched case-insensitively
                            // against the tag; the loop stops after the first matching item.
                            infos.Add(document.FullNameDocument);
                            infos.Add(al.NeverDeleteHistory.ToString());
                            infos.Add(al.Days.ToString());
                            infos.Add(AlarmUtils.IsChecked(al.Fields, AlarmFields.LoLo).ToString());
                            infos.Add(AlarmUtils.IsChecked(al.Fields, AlarmFields.Lo).ToString());
                            infos.Add(AlarmUtils.IsChecked(al.Fields, AlarmFields.Hi).ToString());
                            infos.Add(AlarmUtils.IsChecked(al.Fields, AlarmFields.HiHi).ToString());
                            // Entries [7] and [8] both read the one Deviation bit, so they always
                            // hold the same value.
                            infos.Add(AlarmUtils.IsChecked(al.Fields, AlarmFields.Deviation).ToString());
                            infos.Add(AlarmUtils.IsChecked(al.Fields, AlarmFields.Deviation).ToString());
                            infos.Add(AlarmUtils.IsChecked(al.Fields, AlarmFields.Freeze).ToString());
                            infos.Add(AlarmUtils.IsChecked(al.Fields, AlarmFields.True).ToString());
                            infos.Add(AlarmUtils.IsChecked(al.Fields, AlarmFields.False).ToString());
                            break;
                        }
                    }
                }
            }

            return infos;
        }

        /// <summary>
        /// Loads every document in AlarmsDocs order and returns the first whose items contain the
        /// tag (case-insensitive); null for a null name or no match. Items with a null Tag are
        /// skipped.
        /// </summary>
        public static ADocument GetAlarmHistoryDocumentOfTag(string tagName)
        {
            if (tagName == null)
                return null;

            ADocument docAux;

            foreach (string defName in AlarmsDocs)
            {
                docAux = alarmEditor.CreateDocument(defName) as ADocument;
                if (docAux != null)
                {
                    foreach (AlarmItem a in docAux.Alarms)
                    {
                        if (a.Tag != null && a.Tag.ToUpper() == tagName.ToUpper())
                            return docAux;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves a tag name to the name of the root TagManager above it, which the other methods
        /// use as the alarm document name. Returns null for unknown tags, tags whose AtomicName is
        /// "Invalid Tag", or tags without a parent.
        /// </summary>
        public static string GetAlarmDocumentNameByTagName(string tagName)
        {
            ITag baseTag = TagManager.GetRuntimeTagFromTagName(tagName) as ITag;
            if (baseTag != null && baseTag.AtomicName != "Invalid Tag")
            {
                TagManager parent = baseTag.GetParent();
                if (parent == null)
                    return null;

                // Walks up until GetParent returns null; the last node reached is the root.
                // Example: a tag under Root > Area > Pumps yields Root's Name.
                while (parent.GetParent() != null)
                {
                    parent = parent.GetParent();
                }

                return parent.Name;
            }

            return null;
        }

        /// <summary>
        /// Combines GetAlarmDocumentNameByTagName with GetAlarmDocument; null when either step
        /// finds nothing.
        /// </summary>
        public static ADocument GetAlarmDocumentByTagName(string tagName)
        {
            string alarmDocumentName;
            ADocument tempAEditor;

            alarmDocumentName = GetAlarmDocumentNameByTagName(tagName);
            if (!string.IsNullOrEmpty(alarmDocumentName))
            {
                tempAEditor = GetAlarmDocument(alarmDocumentName);

                if (tempAEditor != null)
                    return tempAEditor;
            }

            return null;
        }

        /// <summary>
        /// Finds a document by name and loads it through the editor. Returns null for empty names
        /// or no match.
        /// </summary>
        public static ADocument GetAlarmDocument(string alarmFile)
        {
            if (!string.IsNullOrEmpty(alarmFile))
            {
                // Everything from the first dot on is dropped, so "Plant/Boiler.alm" becomes
                // "Plant/Boiler" and the extension never takes part in the comparison.
                alarmFile = alarmFile.Split('.')[0];

                foreach (var e in AlarmsDocs)
                {
                    // Both sides are compared with backslashes turned into forward slashes and
                    // case ignored under the current culture, so "plant\boiler" matches an entry
                    // "Plant/Boiler".
                    if (e.Replace('\\', '/').Equals(alarmFile, StringComparison.CurrentCultureIgnoreCase) ||
                        e.Replace('\\', '/').Equals(alarmFile.Replace('\\', '/'), StringComparison.CurrentCultureIgnoreCase))
                    {
                        return alarmEditor.CreateDocument(e) as ADocument;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Adds a text column to a database-backed document's history table. Returns false without
        /// any database work when the document is not in database mode or has no connection item;
        /// otherwise the result is true only when CreateColumn returns -1. The document passed by
        /// ref is not reassigned.
        /// </summary>
        public static bool CreateStringColumnAlarm(ref ADocument alarmDocument, string column)
        {
            string databaseConnectionItem;
            string tagPath;
            string tableName;

            DatabaseManager databaseManager;

            if (alarmDocument.AlarmType != (int)EventSaveType.Database)
                return false;

            databaseConnectionItem = alarmDocument.DatabaseConnection;
            if (string.IsNullOrEmpty(databaseConnectionItem))
                return false;

            tagPath = alarmDocument.FullNameDocument;
            // The folder part of FullNameDocument becomes a table-name prefix. Example:
            // "Area\Sub\Pumps" gives "Area_Sub_"; a name without a backslash gives an empty
            // prefix.
            tagPath = tagPath.Contains("\\") ? tagPath.Substring(0, tagPath.LastIndexOf("\\")).Replace("\\", "_") + "_" : "";

            databaseManager = new DatabaseManager(databaseConnectionItem);

            // Table name layout is "alr_" + folder prefix + document Name + "_" + connection
            // suffix, e.g. "alr_Area_Sub_Pumps_" followed by the suffix. GetAlarmHistItems builds
            // the same name, so both must change together.
            tableName = ("alr_" + tagPath) + alarmDocument.Name + "_" + databaseManager.GetSuffix(databaseConnectionItem);

            return (databaseManager.CreateColumn(tableName, column, "VARCHAR(255) NOT NULL DEFAULT ''") == -1);
        }

        /// <summary>
        /// Returns the tag names of a document's items in list order, or an empty list (logged) for
        /// an empty name, a missing document or an exception.
        /// </summary>
        public static List<string> GetAlarmHistoryTagsList(string alarmName)
        {
            try
            {
                if (string.IsNullOrEmpty(alarmName))
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_InvalidParameter, "SVAlarms.GetAlarmHistoryTagsList");
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return new List<string>();
                }

                ADocument alarmDocument = GetAlarmDocument(alarmName);
                if (alarmDocument == null)
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_DocumentNotFound, "SVAlarms.GetAlarmHistoryTagsList", alarmName);
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return new List<string>();
                }

                var tagList = new List<string>();
                foreach (AlarmItem ai in alarmDocument.Alarms)
                {
                    tagList.Add(ai.Tag);
                }

                return tagList;
            }
            catch (Exception ex)
            {
                string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_Exception, "SVAlarms.GetAlarmHistoryTagsList", ex.Message);
                RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                return new List<string>();
            }
        }

        /// <summary>
        /// Returns the storage header of a document: ["Proprietary"] or ["Database", connection].
        /// Any AlarmType other than proprietary is reported as database; failures give an empty
        /// list.
        /// </summary>
        public static List<string> GetAlarmHistoryHeader(string alarmName)
        {
            // [0] - Type: Database/Proprietary
            // [1] - Connection String 
            try
            {
                if (string.IsNullOrEmpty(alarmName))
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_InvalidParameter, "SVAlarms.GetAlarmHistoryHeader");
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return new List<string>();
                }

                ADocument alarmDocument = GetAlarmDocument(alarmName);
                if (alarmDocument == null)
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_DocumentNotFound, "SVAlarms.GetAlarmHistoryHeader", alarmName);
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return new List<string>();
                }

                var headerInfo = new List<string>();
                if (alarmDocument.AlarmType == (int)EventSaveType.Proprietary)
                {
                    headerInfo.Add("Proprietary");
                }
                else
                {
                    headerInfo.Add("Database");
                    headerInfo.Add(alarmDocument.DatabaseConnection);
                }

                return headerInfo;
            }
            catch (Exception ex)
            {
                string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_Exception, "SVAlarms.GetAlarmHistoryHeader", ex.Message);
                RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                return new List<string>();
            }
        }

        /// <summary>
        /// Returns 11 strings per item whose Tag equals tagName exactly, case included, in the
        /// order below, which differs from GetAlarmHistoryInfo (Hi before HiHi, Lo before LoLo). An
        /// empty list means no match or a failure.
        /// </summary>
        public static List<string> GetAlarmHistoryTagProperties(string alarmName, string tagName)
        {
            // [0] - NeverDelete
            // [1] - Days
            // [2] - Hi Lim
            // [3] - HiHi Lim
            // [4] - Lo Lim
            // [5] - LoLo Lim
            // [6] - DevLo Lim
            // [7] - DevHi Lim
            // [8] - Freeze Lim
            // [9] - Boolean
            // [10] - Boolean false
            try
            {
                if (string.IsNullOrEmpty(alarmName))
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_InvalidParameter, "SVAlarms.GetAlarmHistoryTagProperties");
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return new List<string>();
                }

                ADocument alarmDocument = GetAlarmDocument(alarmName);
                if (alarmDocument == null)
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_DocumentNotFound, "SVAlarms.GetAlarmHistoryTagProperties", alarmName);
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return new List<string>();
                }

                var properties = new List<string>();
                foreach (AlarmItem ai in alarmDocument.Alarms)
                {
                    // If several items carry this exact name, their 11 entries are appended one
                    // after another.
                    if (ai.Tag == tagName)
                    {
                        properties.Add(ai.NeverDeleteHistory.ToString());
                        properties.Add(ai.Days.ToString());
                        properties.Add(AlarmUtils.IsChecked(ai.Fields, AlarmFields.Hi).ToString());
                        properties.Add(AlarmUtils.IsChecked(ai.Fields, AlarmFields.HiHi).ToString());
                        properties.Add(AlarmUtils.IsChecked(ai.Fields, AlarmFields.Lo).ToString());
                        properties.Add(AlarmUtils.IsChecked(ai.Fields, AlarmFields.LoLo).ToString());
                        properties.Add(AlarmUtils.IsChecked(ai.Fields, AlarmFields.Deviation).ToString());
                        properties.Add(AlarmUtils.IsChecked(ai.Fields, AlarmFields.Deviation).ToString());
                        properties.Add(AlarmUtils.IsChecked(ai.Fields, AlarmFields.Freeze).ToString());
                        properties.Add(AlarmUtils.IsChecked(ai.Fields, AlarmFields.True).ToString());
                        properties.Add(AlarmUtils.IsChecked(ai.Fields, AlarmFields.False).ToString());
                    }
                }

                return properties;
            }
            catch (Exception ex)
            {
                string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_Exception, "SVAlarms.GetAlarmHistoryTagProperties", ex.Message);
                RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                return new List<string>();
            }
        }


        /// <summary>
        /// Sets a document's storage mode: an empty connection selects proprietary and keeps the
        /// stored connection, otherwise database with the given connection. Errors are logged only
        /// and no listener is notified.
        /// </summary>
        public static void SetAlarmHistoryHeader(string alarmName, string connectionItem)
        {
            try
            {
                if (string.IsNullOrEmpty(alarmName))
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_InvalidParameter, "SVAlarms.SetAlarmHistoryHeader");
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return;
                }

                ADocument alarmDocument = GetAlarmDocument(alarmName);
                if (alarmDocument == null)
                {
                    string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_DocumentNotFound, "SVAlarms.SetAlarmHistoryHeader", alarmName);
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
                    return;
                }

                if (string.IsNullOrEmpty(connectionItem))
                {
                    alarmDocument.AlarmType = (int)EventSaveType.Proprietary;
                }
                else
                {
                    alarmDocument.AlarmType = (int)EventSaveType.Database;
                    alarmDocument.DatabaseConnection = connectionItem;
                }
                alarmDocument.Save();
            }
            catch (Exception ex)
            {
                string msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_Exception, "SVAlarms.SetAlarmHistoryHeader", ex.Message);
                RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, msg);
            }
        }

        /// <summary>
        /// Reads all history records of a document. For proprietary storage it parses matching .ALR
        /// files; for database storage it queries the document's table. A null document or any
        /// other AlarmType gives an empty list.
        /// </summary>
        public static List<AlarmHistItem> GetAlarmHistItems(ADocument doc)
        {
            var data = new List<AlarmHistItem>();

            if (doc != null)
            {
                if (doc.AlarmType == (int)EventSaveType.Proprietary)
                {
                    // String to compare.
                    string alarmHistoryPath = Paths.FormPath(Paths.ProjectPath, doc.FullName).Replace("/", "\\");

                    // Every .ALR file under AlarmsPath, subfolders included, is checked; the
                    // StartsWith test is a plain prefix match on the full path, case ignored.
                    foreach (var actualFileName in Paths.GetFiles(Paths.AlarmsPath, "*.ALR", SearchOption.AllDirectories))
                    {
                        // Check if actual file name have the same ancient path.
                        if (actualFileName.StartsWith(alarmHistoryPath, StringComparison.OrdinalIgnoreCase) && File.Exists(actualFileName))
                        {
                            Mutex m = null;
                            FileStream fs = null;
                            StreamReader sr = null;
                            try
                            {
                                // The file can be accessed by another by writing program.
                                // Therefore, a mutex is acquired before opening the file.
                                bool createdNew;
                                // Mutex name is the file path with directory separators turned
                                // into underscores, so every process opening the same file uses
                                // the same named mutex. With initiallyOwned true, a newly created
                                // mutex is owned at once; otherwise WaitOne blocks until the other
                                // holder releases it.
                                m = new Mutex(true, actualFileName.Replace(Path.DirectorySeparatorChar.ToString(), "_"), out createdNew);
                                if (!createdNew)
                                    m.WaitOne();

                                fs = new FileStream(actualFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                                sr = new StreamReader(fs);
                                // Each line is one serialized record; lines that fail to
                                // deserialize or have an empty TagName are skipped, not treated as
                                // errors.
                                while (!sr.EndOfStream)
                                {
                                    AlarmEngItem serializeResult = AlarmEngItem.Deserialize(sr.ReadLine());
                                    if (serializeResult != null && !string.IsNullOrEmpty(serializeResult.TagName))
                                        data.Add(new AlarmHistItem(serializeResult));
                                }
                            }
                            catch (Exception e)
                            {
                                RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Configuration, "getAlarmDataFromFile -- ", e);
                            }
                            finally
                            {
                                // Release resources not managed by .NET
                                if (sr != null && sr.BaseStream.CanRead)
                                {
                                    sr.Close();
                                    sr = null;
                                }
                                if (fs != null && fs.CanRead)
                                {
                                    fs.Close();
                                    fs.Dispose();
                                    fs = null;
                                }
                                // Released last, after the reader and stream are closed, so
                                // another process never gets the mutex while this file is still
                                // open.
                                if (m != null)
                                {
                                    m.ReleaseMutex();
                                    m = null;
                                }
                            }
                        }
                    }
                }

                else if (doc.AlarmType == (int)EventSaveType.Database)
                {
                    // The table name is built exactly as in CreateStringColumnAlarm; null
                    // arguments ask GetAlarmItems for the table without further restriction as far
                    // as this call shows.
                    var connectionItem = doc.DatabaseConnection;
                    var databaseManager = new DatabaseManager(connectionItem);

                    string tagPath = doc.FullNameDocument;
                    tagPath = tagPath.Contains("\\") ? tagPath.Substring(0, tagPath.LastIndexOf("\\")).Replace("\\", "_") + "_" : "";

                    string tableName = ("alr_" + tagPath) + doc.Name + "_" + databaseManager.GetSuffix(connectionItem);

                    data = databaseManager.GetAlarmItems(tableName, null, null);
                }
            }

            return data;
        }

        /// <summary>
        /// Deletes the alarm file that corresponds to a tag document path. Paths outside TagsPath
        /// map to an empty string, for which File.Exists is false, so nothing happens; all
        /// exceptions are swallowed.
        /// </summary>
        public static void RemoveAlarmDocument(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                    return;

                var alFilePath = ConvertTagDocumentPathToAlarmDocumentPath(path);
                if (File.Exists(alFilePath))
                    File.Delete(alFilePath);
            }
            catch { }
        }

        /// <summary>
        /// Moves the alarm file of a renamed tag document by copy then delete, replacing any file
        /// already at the target. If the old file is absent nothing is done, and any failure is
        /// swallowed, leaving the old file when the copy itself fails.
        /// </summary>
        public static void RenameAlarmDocument(string oldPath, string newPath)
        {
            if (string.IsNullOrEmpty(oldPath))
                return;

            var oldFilePath = ConvertTagDocumentPathToAlarmDocumentPath(oldPath);
            if (File.Exists(oldFilePath))
            {
                var newFilePath = ConvertTagDocumentPathToAlarmDocumentPath(newPath);

                try
                {
                    //If already exists, delete
                    if (File.Exists(newFilePath))
                        File.Delete(newFilePath);

                    File.Copy(oldFilePath, newFilePath); //Copy
                    File.Delete(oldFilePath); //Delete old file
                }
                catch { }
            }
        }

        /// <summary>
        /// Maps a tag document path to its alarm file path by swapping the TagsPath folder for
        /// AlarmsPath and ".tg" for ".alm". Example: TagsPath\Area\Pumps.tg becomes
        /// AlarmsPath\Area\Pumps.alm. Returns an empty string for empty input or a path not
        /// containing TagsPath.
        /// </summary>
        public static string ConvertTagDocumentPathToAlarmDocumentPath(string tagDocumentPath)
        {
            if (string.IsNullOrEmpty(tagDocumentPath))
                return "";

            if (!tagDocumentPath.Contains(Paths.TagsPath))
                return "";

            return tagDocumentPath.Replace(Paths.TagsPath, Paths.AlarmsPath).Replace(".tg", ".alm");
        }

        /// <summary>
        /// Returns [AlarmType as text, connection or ""] for a document, or null (logged) when it
        /// is not found, so callers must null-check.
        /// </summary>
        public static List<string> GetAlarmConfig(string docName)
        {
            List<string> infos = null;

            ADocument doc = AlarmsUtil.GetAlarmDocument(docName);
            if (doc != null)
            {
                infos = new List<string> { doc.AlarmType.ToString(), (doc.DatabaseConnection != null) ? doc.DatabaseConnection : "" };
            }
            else
            {
                var msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_DocumentNotFound, "SVTags.GetAlarmConfig", docName);
                RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Tag, msg);
            }

            return infos;
        }

        /// <summary>
        /// Stores save type and connection on a document without validating either, saves, then
        /// notifies UpdateAlarmConfigEvent listeners. Returns false only when the document is not
        /// found.
        /// </summary>
        public static bool SetAlarmConfig(string docName, int saveType, string connItem)
        {
            ADocument doc = AlarmsUtil.GetAlarmDocument(docName);

            if (doc != null)
            {
                doc.AlarmType = saveType;
                doc.DatabaseConnection = connItem;
                doc.Save();

                var handler = UpdateAlarmConfigEvent;
                if (handler != null)
                    handler(docName, saveType, connItem);
            }
            else
            {
                var msg = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarms_DocumentNotFound, "SVTags.SetAlarmConfig", docName);
                RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Tag, msg);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Reports whether a tag has alarm history: ["True", days] when its root document has an
        /// item for it, ["False", "0"] when not. Returns null for an empty name or unknown tag
        /// (logged only when showLog is true), and also, without a log, when the tag has no parent
        /// or no document is named after its root.
        /// </summary>
        public static List<string> GetSaveHist(string tagName, bool showLog = true)
        {
            if (string.IsNullOrEmpty(tagName))
            {
                if (showLog)
                {
                    var msg = string.Format(ConfigSuite.Internationalization.StringTable.SVTags_SaveHist_Error_Param, "SVTags.GetSaveHist");
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Tag, msg);
                }
                return null;
            }

            ITag tag = TagManager.GetRuntimeTagFromTagName(tagName) as ITag;
            if (tag != null)
            {
                // The root of the parent chain is used as the document name, the same rule as
                // GetAlarmDocumentNameByTagName.
                TagManager t = tag.GetParent();
                if (t != null)
                {
                    while (t.GetParent() != null)
                    {
                        t = t.GetParent();
                    }

                    ADocument doc = GetAlarmDocument(t.Name);
                    if (doc != null)
                    {
                        var infos = new List<string>();
                        AlarmItem ai = doc.Alarms.FirstOrDefault(key => key.Tag != null && key.Tag.ToUpper() == tagName.ToUpper());
                        if (ai != null)
                        {
                            infos.Add(true.ToString());
                            infos.Add(ai.Days.ToString());
                        }
                        else
                        {
                            infos.Add(false.ToString());
                            infos.Add("0");
                        }
                        return infos;
                    }
                }
            }
            else
            {
                if (showLog)
                {
                    var msg = string.Format(ConfigSuite.Internationalization.StringTable.SVTags_SaveHist_Error_NoTag, "SVTags.GetSaveHist", tagName);
                    RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Tag, msg);
                }
                return null;
            }

            return null;
        }


        /// <summary>
        /// Turns alarm history for one tag on or off in its root document and sets retention.
        /// Enabling adds an item with fields taken from the tag's enabled alarms when none exists;
        /// disabling removes it. Returns false for an empty name, unknown tag, missing parent or
        /// missing document.
        /// </summary>
        public static bool SetSaveHist(string tagName, bool saveAlarmHist, int daysToKeep, ITag tg)
        {
            if (string.IsNullOrEmpty(tagName))
            {
                var msg = string.Format(ConfigSuite.Internationalization.StringTable.SVTags_SaveHist_Error_Param, "SVTags.SetSaveHist");
                RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Tag, msg);
                return false;
            }

            ITag tag = TagManager.GetRuntimeTagFromTagName(tagName) as ITag;
            if (tag != null)
            {
                // When the runtime tag has no parent, tg's Parent is used instead; tg must then be
                // a non-null AbstractTag, and since this method has no catch, a failed cast
                // propagates to the caller.
                TagManager t = tag.GetParent() ?? ((AbstractTag)tg).Parent;
                if (t == null)
                    return false;

                while (t.GetParent() != null)
                {
                    t = t.GetParent();
                }

                ADocument doc = GetAlarmDocument(t.Name);
                if (doc != null)
                {
                    var updateAlarmTypesForTags = new Dictionary<string, List<int>>();
                    var types = new List<int>();

                    // alarmFields and types are filled only when enabling; on disable the tag is
                    // still sent to listeners, with an empty type list.
                    AlarmFields alarmFields = 0;
                    if (saveAlarmHist)
                    {
                        // Numeric tags contribute one bit for each enabled limit, deviation,
                        // freeze, watchdog and enumeration alarm, and a code is appended to types
                        // for each.
                        TagNumeric tagNumeric = tag as TagNumeric;
                        if (tagNumeric != null)
                        {
                            if (tagNumeric.IsLimitAlarmLoLoEnabled)
                            {
                                alarmFields |= AlarmFields.LoLo;
                                types.Add(0);
                            }

                            if (tagNumeric.IsLimitAlarmLoEnabled)
                            {
                                alarmFields |= AlarmFields.Lo;
                                types.Add(1);
                            }

                            if (tagNumeric.IsLimitAlarmHiHiEnabled)
                            {
                                alarmFields |= AlarmFields.HiHi;
                                types.Add(2);
                            }

                            if (tagNumeric.IsLimitAlarmHiEnabled)
                            {
                                alarmFields |= AlarmFields.Hi;
                                types.Add(3);
                            }

                            if (tagNumeric.IsDeviationAlarmEnabled)
                            {
                                alarmFields |= AlarmFields.Deviation;
                                types.Add(0);
                            }

                            if (tagNumeric.IsFreezeAlarmEnabled)
                            {
                                alarmFields |= AlarmFields.Freeze;
                                types.Add(1);
                            }

                            if (tagNumeric.IsWatchDogAlarmEnabled)
                            {
                                alarmFields |= AlarmFields.WatchDog;
                                types.Add(0);
                            }

                            if (tagNumeric.IsEnumerationAlarmEnabled)
                            {
                                alarmFields |= AlarmFields.Enumeration;
                                types.Add(0);
                            }
                        }
                        else
                        {
                            // Boolean tags contribute True and False bits when the respective
                            // alarm object exposes IAlarmEnabled and its IsEnabled value is true.
                            TagBool tagBool = tag as TagBool;
                            if (tagBool != null)
                            {
                                var alarmTrue = tagBool.BooleanAlarm as IAlarmEnabled;
                                if (alarmTrue != null && alarmTrue.IsEnabled.ValueBool)
                                {
                                    alarmFields |= AlarmFields.True;
                                    types.Add(0);
                                }

                                var alarmFalse = tagBool.BooleanAlarmFalse as IAlarmEnabled;
                                if (alarmFalse != null && alarmFalse.IsEnabled.ValueBool)
                                {
                                    alarmFields |= AlarmFields.False;
                                    types.Add(1);
                                }
                            }
                        }
                    }

                    updateAlarmTypesForTags.Add(tagName, types);

                    AlarmItem ai = doc.Alarms.FirstOrDefault(key => key.Tag != null && key.Tag.ToUpper() == tagName.ToUpper());
                    if (ai != null)
                    {
                        if (!saveAlarmHist)
                        {
                            doc.Alarms.Remove(ai);
                        }
                        else
                        {
                            // A retention of 0 days means never delete. Example: 0 gives
                            // NeverDeleteHistory true and Days 0; 30 gives false and 30. For an
                            // existing item only retention changes; its Fields keep their earlier
                            // value.
                            ai.NeverDeleteHistory = daysToKeep == 0;
                            ai.Days = daysToKeep;
                        }
                    }
                    else
                    {
                        if (saveAlarmHist)
                        {
                            ai = new AlarmItem();
                            ai.Tag = tagName;
                            // Fields is first cleared and then set to the bits gathered above, so
                            // a new item reflects exactly the alarms enabled on the tag now.
                            ai.Fields = 0;
                            ai.NeverDeleteHistory = daysToKeep == 0;
                            ai.Days = daysToKeep;
                            ai.Fields = alarmFields;
                            doc.Alarms.Add(ai);
                        }
                    }

                    // Saved even when nothing changed, e.g. when disabling a tag that had no item.
                    doc.Save();

                    var handler = UpdateTagsAlarmEvent;
                    // Listeners get the root name t.Name, not tagName, as the document name, and
                    // tagChange true to mark the call as coming from a tag's own settings.
                    if (handler != null)
                        handler(t.Name, saveAlarmHist, updateAlarmTypesForTags, true);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                string error = string.Format(ConfigSuite.Internationalization.StringTable.SVTags_SaveHist_Error_NoTag, "SVTags.SetSaveHist", tagName);
                RuntimeLogger.Log(LogLevel.Error, RuntimeSource.Tag, error);
                return false;
            }
            return true;
        }

        public static string GetEnumerationTypeByTagName(string tagName)
        {
            return null;
        }

        /// <summary>
        /// Returns the enumeration named enumName, deserializing project settings entries until one
        /// matches by exact name and caching the hit. Empty names and unknown names return null;
        /// misses are not cached, so each miss scans and deserializes the config again.
        /// </summary>
        public static AlarmEnumeration GetAlarmEnumeration(string enumName)
        {
            if (string.IsNullOrEmpty(enumName))
                return null;

            if (enumerationCache == null)
                enumerationCache = new Dictionary<string, AlarmEnumeration>();

            if (enumerationCache.TryGetValue(enumName, out AlarmEnumeration alarmEnumeration))
                return alarmEnumeration;

            foreach (var item in ProjectSettingsHandler.AlarmEnumerationConfig)
            {
                var enumeration = AlarmEnumeration.Deserialize(item);
                if (enumeration != null &&
                    enumeration.Name == enumName)
                {
                    enumerationCache.Add(enumName, enumeration);
                    return enumeration;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up the enumeration by name and delegates to the overload below.
        /// </summary>
        public static string GetEnumerationType(string enumName, string tagValue)
        {
            var alarmEnumeration = GetAlarmEnumeration(enumName);

            return GetEnumerationType(alarmEnumeration, tagValue);
        }

        /// <summary>
        /// Returns the alarm type text for a tag value in an enumeration: the matching item's Type,
        /// or "Enumeration(&lt;name&gt;)" when that Type is empty. Returns null for a null value,
        /// null enumeration or no matching item.
        /// </summary>
        public static string GetEnumerationType(AlarmEnumeration alarmEnumeration, string tagValue)
        {
            if (tagValue == null)
                return null;
            if (alarmEnumeration == null)
                return null;

            AlarmEnumerationConfig aec;
            // In hex mode only items written with a "0x" prefix can match; their value is parsed
            // as base 16 and compared as decimal text. Example: item "0x1F" becomes 31 and matches
            // tagValue "31".
            if (alarmEnumeration.IntAsHex)
            {
                aec = alarmEnumeration.Items.FirstOrDefault(i => i.Value.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase)
                                                                 && Convert.ToUInt32(i.Value, 16).ToString() == tagValue);
            }
            else
            {
                // Outside hex mode the item value and tag value must be equal strings, case and
                // formatting included.
                aec = alarmEnumeration.Items.FirstOrDefault(i => i.Value == tagValue);
            }

            if (aec != null)
            {
                if (!string.IsNullOrEmpty(aec.Type))
                    return aec.Type;
                else
                    return string.Format("Enumeration({0})", alarmEnumeration.Name);
            }

            return null;
        }
    }
}
