/*
 * Static helpers create, delete and edit history documents by name, and each change is announced
 * through a public delegate field that listeners fill with the Register methods. Most operations
 * first resolve the document with GetHistoryDocument, which scans the names listed by one shared
 * HistEditor instance. They then change the document's DefaultItem and copy the same setting onto
 * each HistoryItem, save the document, and invoke the matching delegate. Most public operations
 * catch exceptions, log them through RuntimeLogger under the Historian source, and return false or
 * an empty list. Changing the table layout also drops database tables of the earlier layout
 * through DatabaseManager.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.Dialogs;
using Kernel;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace HistoryEditor.Utils
{
    public partial class HistoryUtil
    {
        #region Registered EVENTS
		    /// <summary>
        /// Represents the method that handles the scan Update in History
        /// </summary>
        public static UpdateHistoryRuntime UpdateHistoryRuntimeEvent;

        /// <summary>
        /// Adds handler to UpdateHistoryRuntimeEvent, which Create invokes with the saved file
        /// name. Any delegate already in the list whose Method equals the handler's Method is
        /// removed first, whatever its target object, so registering the same method twice leaves
        /// one entry, not two. Nothing is registered while LogicalCompiler.ValidatingApplication is
        /// true.
        /// </summary>
        public static void RegisterUpdateHistoryRuntimeEvent(UpdateHistoryRuntime handler)
        {
            if (!LogicalCompiler.ValidatingApplication)
			    {
                // With an empty list there is nothing to remove, so the handler is added directly.
                if (UpdateHistoryRuntimeEvent == null)
                {
                   UpdateHistoryRuntimeEvent += handler;
                }
                else
                {
                   UnregisterUpdateHistoryRuntimeEvent(handler);
                   UpdateHistoryRuntimeEvent += handler;
                }
            }
        }

        /// <summary>
        /// Removes every delegate in UpdateHistoryRuntimeEvent whose Method equals handler.Method
        /// and does nothing when the field is null. handler.Method is read for each entry, so a
        /// null handler throws once the list is non-empty.
        /// </summary>
        public static void UnregisterUpdateHistoryRuntimeEvent(UpdateHistoryRuntime handler)
        {
            if (UpdateHistoryRuntimeEvent != null)
            {
                // GetInvocationList returns a separate array, so removing delegates from the field
                // inside the loop does not disturb the iteration.
                Delegate[] clientList = UpdateHistoryRuntimeEvent.GetInvocationList();

                // Unregister the previously registered method
                for (int i = 0; i < clientList.Length; i++)
                {
                    Delegate d = clientList[i];
                    // The comparison is by method only: two handlers bound to different instances
                    // of the same method count as equal, and both are removed.
                    if (d.Method == handler.Method)
                        UpdateHistoryRuntimeEvent -= (UpdateHistoryRuntime)d;
                }
            }
        }

        /// <summary>
        /// Represents the method that handles the scan Update in History
        /// </summary>
        public static UpdateTagsHistory UpdateTagsHistoryEvent;

        /// <summary>
        /// Registers the UpdateTagsHistoryEvent handler when the application is not being validated
        /// </summary>
        public static void RegisterUpdateTagsHistoryEvent(UpdateTagsHistory handler)
        {
            if (!LogicalCompiler.ValidatingApplication)
            {
                // Uses the same check, remove and add sequence as the runtime registration. The
                // delegate receives the history name, an added or removed flag and the affected
                // tag names from AppendTags, RemoveTags and Delete.
                if (UpdateTagsHistoryEvent == null)
                {
                    UpdateTagsHistoryEvent += handler;
                }
                else
                {
                    UnregisterUpdateTagsHistoryEvent(handler);
                    UpdateTagsHistoryEvent += handler;
                }
            }
        }

        /// <summary>
        /// Removes every UpdateTagsHistoryEvent entry whose Method matches handler.Method, scanning
        /// the array returned by GetInvocationList.
        /// </summary>
        public static void UnregisterUpdateTagsHistoryEvent(UpdateTagsHistory handler)
        {
            if (UpdateTagsHistoryEvent != null)
            {
                Delegate[] clientList = UpdateTagsHistoryEvent.GetInvocationList();

                //Unregister the previously registered method
                for (int i = 0; i < clientList.Length; i++)
                {
                    Delegate d = clientList[i];
                    if (d.Method == handler.Method)
                        UpdateTagsHistoryEvent -= (UpdateTagsHistory)d;
                }
            }
        }

        /// <summary>
        /// Represents the method that handles the scan Update in History
        /// </summary>
        public static UpdateHistTagsDeadband UpdateTagsDeadbandEvent;

        /// <summary>
        /// Registers the handler that UpdateTagsDeadband invokes with the full tag-to-deadband
        /// dictionary. An earlier entry with the same Method is dropped first, and nothing happens
        /// during application validation.
        /// </summary>
        public static void RegisterUpdateTagsDeadbandEvent(UpdateHistTagsDeadband handler)
        {
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (UpdateTagsDeadbandEvent == null)
                {
                    UpdateTagsDeadbandEvent += handler;
                }
                else
                {
                    UnregisterUpdateTagsDeadbandEvent(handler);
                    UpdateTagsDeadbandEvent += handler;
                }
            }
        }

        /// <summary>
        /// Removes each UpdateTagsDeadbandEvent entry with the handler's Method; a null field is
        /// left untouched.
        /// </summary>
        public static void UnregisterUpdateTagsDeadbandEvent(UpdateHistTagsDeadband handler)
        {
            if (UpdateTagsDeadbandEvent != null)
            {
                Delegate[] clientList = UpdateTagsDeadbandEvent.GetInvocationList();

                // Unregister the previously registered method
                for (int i = 0; i < clientList.Length; i++)
                {
                    Delegate d = clientList[i];
                    if (d.Method == handler.Method)
                        UpdateTagsDeadbandEvent -= (UpdateHistTagsDeadband)d;
                }
            }
        }

        /// <summary>
        /// Represents the method that handles the scan Update in History
        /// </summary>
        public static UpdateHistType UpdateHistTypeEvent;

        /// <summary>
        /// Registers the handler that ChangeType invokes with the changed tag names, the
        /// proprietary flag and the connection item, replacing any entry with the same Method.
        /// </summary>
        public static void RegisterUpdateHistTypeEvent(UpdateHistType handler)
        {
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (UpdateHistTypeEvent == null)
                {
                    UpdateHistTypeEvent += handler;
                }
                else
                {
                    UnregisterUpdateHistTypeEvent(handler);
                    UpdateHistTypeEvent += handler;
                }
            }
        }

        /// <summary>
        /// Removes each UpdateHistTypeEvent entry whose Method matches the handler's Method.
        /// </summary>
        public static void UnregisterUpdateHistTypeEvent(UpdateHistType handler)
        {
            if (UpdateHistTypeEvent != null)
            {
                Delegate[] clientList = UpdateHistTypeEvent.GetInvocationList();

                // Unregister the previously registered method
                for (int i = 0; i < clientList.Length; i++)
                {
                    Delegate d = clientList[i];
                    if (d.Method == handler.Method)
                        UpdateHistTypeEvent -= (UpdateHistType)d;
                }
            }
        }

        /// <summary>
        /// Represents the method that handles the scan Update in History
        /// </summary>
        public static UpdateHistSettings UpdateHistSettingsEvent;

        /// <summary>
        /// Registers the handler that ChangeSettings invokes with the rewritten tag names, the
        /// never-delete flag and the days to keep, replacing any entry with the same Method.
        /// </summary>
        public static void RegisterUpdateHistSettingsEvent(UpdateHistSettings handler)
        {
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (UpdateHistSettingsEvent == null)
                {
                    UpdateHistSettingsEvent += handler;
                }
                else
                {
                    UnregisterUpdateHistSettingsEvent(handler);
                    UpdateHistSettingsEvent += handler;
                }
            }
        }

        /// <summary>
        /// Removes each UpdateHistSettingsEvent entry whose Method matches the handler's Method.
        /// </summary>
        public static void UnregisterUpdateHistSettingsEvent(UpdateHistSettings handler)
        {
            if (UpdateHistSettingsEvent != null)
            {
                Delegate[] clientList = UpdateHistSettingsEvent.GetInvocationList();

                //Unregister the previously registered method
                for (int i = 0; i < clientList.Length; i++)
                {
                    Delegate d = clientList[i];
                    if (d.Method == handler.Method)
                        UpdateHistSettingsEvent -= (UpdateHistSettings)d;
                }
            }
        }

        /// <summary>
        /// Represents the method that handles the scan Update in History
        /// </summary>
        public static UpdateSaveMode UpdateSaveModeEvent;

        /// <summary>
        /// Registers the handler that AddSaveMode and RemoveSaveMode invoke with the history name,
        /// an add or remove flag, the mode type and its parameter.
        /// </summary>
        public static void RegisterUpdateSaveModeEvent(UpdateSaveMode handler)
        {
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (UpdateSaveModeEvent == null)
                {
                    UpdateSaveModeEvent += handler;
                }
                else
                {
                    UnregisterUpdateSaveModeEvent(handler);
                    UpdateSaveModeEvent += handler;
                }
            }
        }

        /// <summary>
        /// Removes each UpdateSaveModeEvent entry whose Method matches the handler's Method.
        /// </summary>
        public static void UnregisterUpdateSaveModeEvent(UpdateSaveMode handler)
        {
            if (UpdateSaveModeEvent != null)
            {
                Delegate[] clientList = UpdateSaveModeEvent.GetInvocationList();

                // Unregister the previously registered method
                for (int i = 0; i < clientList.Length; i++)
                {
                    Delegate d = clientList[i];
                    if (d.Method == handler.Method)
                        UpdateSaveModeEvent -= (UpdateSaveMode)d;
                }
            }
        }

        /// <summary>
        /// Represents the method that handles the Update in TableType
        /// </summary>
        public static UpdateTableType UpdateTableTypeEvent;

        /// <summary>
        /// Registers the handler that ChangeTableType invokes after a layout change with the
        /// document name as passed in, the new type, the table name and the store-quality flag.
        /// </summary>
        public static void RegisterUpdateTableTypeEvent(UpdateTableType handler)
        {
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (UpdateTableTypeEvent == null)
                {
                    UpdateTableTypeEvent += handler;
                }
                else
                {
                    UnregisterUpdateTableTypeEvent(handler);
                    UpdateTableTypeEvent += handler;
                }
            }
        }

        /// <summary>
        /// Removes each UpdateTableTypeEvent entry whose Method matches the handler's Method.
        /// </summary>
        public static void UnregisterUpdateTableTypeEvent(UpdateTableType handler)
        {
            if (UpdateTableTypeEvent != null)
            {
                Delegate[] clientList = UpdateTableTypeEvent.GetInvocationList();

                // Unregister the previously registered method
                for (int i = 0; i < clientList.Length; i++)
                {
                    Delegate d = clientList[i];
                    if (d.Method == handler.Method)
                        UpdateTableTypeEvent -= (UpdateTableType)d;
                }
            }
        }

        #endregion

        #region Private variables
        /// <summary>
        /// Single HistEditor shared by every static method. It lists the documents, builds
        /// HistoryDocument objects from their names, supplies the file extension, and is set as
        /// Editor on documents made by Create.
        /// </summary>
        private static readonly HistEditor myDoc = new HistEditor();
        #endregion

        #region Name validation
        /// <summary>
        /// Checks that every part of a history name (separated by a path separator) is a valid name
        /// </summary>
        private static bool CheckName(string historyName)
        {
            // Names may contain a folder path. The platform separator is tried first and '/'
            // second, so on Windows both 'Area\Hist1' and 'Area/Hist1' split into 'Area' and
            // 'Hist1', and each part is checked with IsValidName.
            if (historyName.Contains(Path.DirectorySeparatorChar))
            {
                // A trailing separator would leave an empty last segment, so such a name is
                // rejected before splitting.
                if (historyName.EndsWith(Path.DirectorySeparatorChar))
                    return false;

                // StringSplitOptions.None keeps empty segments, so a doubled or leading separator
                // such as 'Area//Hist1' yields an empty part and fails.
                string[] parts = historyName.Split(Path.DirectorySeparatorChar, StringSplitOptions.None);
                for (int i = 0; i < parts.Length; i++)
                {
                    if (!IsValidName(parts[i]))
                        return false;
                }
                return true;
            }

            if (historyName.Contains('/'))
            {
                if (historyName.EndsWith('/'))
                    return false;

                string[] parts = historyName.Split('/', StringSplitOptions.None);
                for (int i = 0; i < parts.Length; i++)
                {
                    if (!IsValidName(parts[i]))
                        return false;
                }
                return true;
            }

            // With no separator, the whole name is checked as one segment.
            return IsValidName(historyName);
        }

        /// <summary>
        /// A segment is valid when it is non-empty and contains none of
        /// Constants.InvalidFolderChars; a null or empty string returns false rather than throwing.
        /// </summary>
        private static bool IsValidName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            return !name.Any(c => Constants.InvalidFolderChars.Contains(c));
        }
        #endregion

        #region .NET Module (Create, Del, Append/Remove, Update Deadband, Create Trigger...)
        /// <summary>
        /// Creates a new History
        /// </summary>
        /// <param name="historyName">History Name</param>
        /// <param name="connectionItem">Database connection</param>
        /// <param name="tags">Tags to be added on creation</param>
        public static bool Create(string historyName, string connectionItem, List<string> tags)
        {
            try
            {
                // Validation runs before any document lookup, and each failure logs an error
                // naming the bad field and returns false without touching disk. A null historyName
                // throws inside CheckName and ends in the catch block.
                if (!CheckName(historyName))
                {
                    string msg1 = string.Format(StringTable.SVHistory_Create_Error, "history name");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg1);
                    return false;
                }

                // A null connection item is accepted. A non-null one only has to avoid the invalid
                // folder characters, so an empty string also passes and later leaves the document
                // without a connection.
                if (connectionItem != null && connectionItem.Any(c => Constants.InvalidFolderChars.Contains(c)))
                {
                    string msg1 = string.Format(StringTable.SVHistory_Create_Error, "connection item");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg1);
                    return false;
                }

                // Square brackets and dots are removed before the per-character check, so
                // 'Group[2].Value' is judged as 'Group2Value'. A null tags list or a null entry
                // throws here and returns false through the catch block.
                if (tags.Any(t => t.Replace("[", "").Replace("]", "").Replace(".", "").Any(d => !TagManager.IsValidTagChar(d))))
                {
                    string msg1 = string.Format(StringTable.SVHistory_Create_Error, "tag name");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg1);
                    return false;
                }

                // Create never overwrites: any existing document that GetHistoryDocument matches
                // by short or full name stops it.
                HistoryDocument hi = GetHistoryDocument(historyName);

                if (hi != null)
                {
                    string msg1 = string.Format(StringTable.SVHIstory_Create_DocumentExits, historyName);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg1);
                    return false;
                }

                // The full path joins Paths.HistoryPath with the name as given, folder part
                // included.
                hi = new HistoryDocument
                {
                    Editor = myDoc,
                    Path = Path.Combine(Paths.HistoryPath, historyName)
                };

                // The editor's extension is appended only when it is missing, so a name that
                // already ends with it is not extended twice.
                if (!hi.Path.EndsWith("." + myDoc.Extention))
                    hi.Path += "." + myDoc.Extention;

                hi.DefaultItem = new HistoryItem();

                // Only a non-empty connection item changes the default item's HistoryType and
                // connection; otherwise the defaults of a new HistoryItem stay in force.
                if (!string.IsNullOrEmpty(connectionItem))
                {
                    hi.DefaultItem.HistoryType = 0x1;
                    hi.DefaultItem.DatabaseConnection = connectionItem;
                }

                if (tags.Count > 0)
                {
                    // Any items the new document starts with are cleared before the tags are
                    // copied in. Empty entries are skipped, and duplicates are not filtered, so
                    // each repeated name becomes its own item.
                    hi.Items.Clear();

                    foreach (string key in tags)
                    {
                        if (!string.IsNullOrEmpty(key))
                        {
                            // Each item is constructed with the owning document, unlike
                            // DefaultItem, which uses the parameterless constructor.
                            var aData = new HistoryItem(hi);

                            aData.TagName = key;
                            hi.Items.Add(aData);
                        }
                    }
                }

                // From here the name is reduced to its last path segment with Path.GetFileName, so
                // 'Area/Hist1' is saved and announced as 'Hist1'.
                historyName = Path.GetFileName(historyName);
                hi.SaveAs(historyName);
                // Listeners receive the short name only after SaveAs has returned.
                UpdateHistoryRuntimeEvent?.Invoke(historyName);

                var msg = string.Format(StringTable.SVHistory_Create_Debug, historyName);
                RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.Historian, msg);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from SaveAs or from a listener, is logged with the
                // method name and turns into false.
                string msg = string.Format(StringTable.SVHistory_Exception, "SVHistory.Create", ex.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg);
                return false;
            }
        }

        /// <summary>
        /// Gets the History document name and the deadband of a tag
        /// </summary>
        public static List<string> GetHistoryInfo(string tagName)
        {
            // The result is empty for an empty name or for a tag found in no document. Otherwise
            // it holds the document's FullNameDocument, followed by the deadband text of the first
            // item whose Tag matches.
            List<string> result = new List<string>();
            if (!string.IsNullOrEmpty(tagName))
            {
                HistoryDocument hd = GetHistoryDocumentOfTag(tagName);
                if (hd != null)
                {
                    result.Add(hd.FullNameDocument);
                    foreach (HistoryItem it in hd.Items)
                    {
                        // Matching uses the item's Tag compared case-insensitively, the same rule
                        // GetHistoryDocumentOfTag applies.
                        if (it.Tag != null && it.Tag.ToUpper() == tagName.ToUpper())
                        {
                            result.Add((it.TagChangeDeadBand.ToString()));
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes a History
        /// </summary>
        /// <param name="historyName">History Name</param>
        public static bool Delete(string historyName)
        {
            try
            {
                // A null or empty name is rejected before any lookup.
                if (string.IsNullOrEmpty(historyName))
                {
                    string strLog = string.Format(StringTable.SVHistory_InvalidParameter, "SVHistory.Delete");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, strLog);
                    return false;
                }

                HistoryDocument hi = GetHistoryDocument(historyName);

                if (hi != null)
                {
                    // Tag names are gathered before deletion so the listener learns which tags
                    // leave the history; the flag passed is false, as RemoveTags uses for removed
                    // tags.
                    var lHistWithTagsInDb = new List<string>();
                    foreach (HistoryItem item in hi.Items)
                        lHistWithTagsInDb.Add(item.TagName);

                    // Listeners run before the file is removed, so an exception thrown by one
                    // leaves the file in place and returns false.
                    UpdateTagsHistoryEvent?.Invoke(historyName, false, lHistWithTagsInDb);

                    // A document whose file is already gone still counts as deleted and returns
                    // true.
                    if (File.Exists(hi.Path))
                        File.Delete(hi.Path);

                    var strLog = string.Format(StringTable.SVHistory_Delete_Debug, historyName);
                    RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.Historian, strLog);

                    return true;
                }
                else
                {
                    string strLog = string.Format(StringTable.SVHistory_DocumentNotFound, "SVHistory.Delete", historyName);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, strLog);
                    return false;
                }
            }
            catch (Exception ex)
            {
                string strLog = string.Format(StringTable.SVHistory_Exception, "SVHistory.Delete", ex.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, strLog);
                return false;
            }
        }

        /// <summary>
        /// Adds tags to an History
        /// </summary>
        /// <param name="historyName">History name</param>
        /// <param name="tags">Tags list</param>
        public static bool AppendTags(string historyName, List<string> tags)
        {
            try
            {
                // Rejects a null or empty list and an empty history name. A list holding exactly
                // one empty string is rejected next, while empty entries mixed with real tags are
                // skipped later.
                if (tags == null || tags.Count == 0 || string.IsNullOrEmpty(historyName))
                {
                    string msgException = string.Format(StringTable.SVHistory_InvalidParameter, "SVHistory.AppendTags");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgException);
                    return false;
                }

                if (tags.Count == 1 && tags.First() == "")
                {
                    string msgException = string.Format(StringTable.SVHistory_InvalidParameter, "SVHistory.AppendTags");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgException);
                    return false;
                }

                // The target document must already exist; AppendTags never creates one.
                HistoryDocument hi = GetHistoryDocument(historyName);

                if (hi == null)
                {
                    string msgErr = string.Format(StringTable.SVHistory_DocumentNotFound, "SVHistory.AppendTags", historyName);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgErr);
                    return false;
                }

                //Checking if any tag in the list already have been appended in other hist document
                var lTagsAlreadyConfigurated = new List<string>();
                // Each tag is searched for in every document that HistoryDocs lists, loading each
                // through GetHistoryDocument. Every hit is logged and the tag is set aside, once
                // per document in which it is found.
                foreach (string histDocName in HistoryDocs)
                {
                    var hd = GetHistoryDocument(histDocName);
                    if (hd != null)
                    {
                        foreach (var tag in tags)
                        {
                            // The comparison ignores case, so 'tank1' collides with an existing
                            // 'Tank1'.
                            if (!string.IsNullOrEmpty(tag) && hd.Items.FirstOrDefault(i => i.TagName.ToUpper() == tag.ToUpper()) != null)
                            {
                                string msgException = string.Format(StringTable.SVHistory_AppendTags_AlreadyConfiguredAnotherDoc, tag, historyName, histDocName);
                                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgException);
                                lTagsAlreadyConfigurated.Add(tag);
                            }
                        }
                    }
                }

                // Enumerable.Except also drops repeated entries, so a tag listed twice in the
                // input is processed once. The set-aside strings come from the same list, so they
                // match exactly.
                tags = tags.Except(lTagsAlreadyConfigurated).ToList();

                //Adding new tags and saving the History document
                bool bItemAdded = false;
                var addedTags = new List<string>();
                foreach (string tag in tags)
                {
                    if (!string.IsNullOrEmpty(tag))
                    {
                        // A case-insensitive match already in this document is logged and skipped
                        // rather than added twice.
                        var hisItem = hi.Items.FirstOrDefault(i => i.TagName.ToUpper() == tag.ToUpper());

                        if (hisItem != null)
                        {
                            string msgException = string.Format(StringTable.SVHistory_AppendTags_AlreadyConfigured, tag, historyName);
                            RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgException);
                            continue;
                        }

                        // The tag must resolve to a runtime tag that is not a dummy. Otherwise it
                        // is logged and skipped while the rest of the list continues.
                        var iTag = TagManager.GetRuntimeTagFromTagName(tag);

                        if (iTag == null || TagManager.IsDummyTag(iTag))
                        {
                            var msgException = string.Format(StringTable.SVHistory_AppendTags_TagNotExist, tag, historyName);
                            RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgException);
                            continue;
                        }

                        // Each new item is built with the owning document, as in Create.
                        hisItem = new HistoryItem(hi)
                        {
                            TagName = tag
                        };

                        // New items go just before the current last item, not at the end. With
                        // items [A, B, C] the index is 2 and the result is [A, B, X, C]; a second
                        // new tag Y gives [A, B, X, Y, C]. An empty list takes the item at index
                        // 0.
                        var indexToEnter = hi.Items.Count > 0 ? hi.Items.Count - 1 : 0;
                        hi.Items.Insert(indexToEnter, hisItem);
                        bItemAdded = true;
                        // addedTags keeps only the tags inserted here, in input order, and is what
                        // the listener receives.
                        addedTags.Add(tag);
                        var msg = string.Format(StringTable.SVHistory_AppendTags_Debug, tag, historyName);
                        RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.Historian, msg);
                    }
                }

                // When every tag was skipped, the method returns false and leaves the file
                // untouched.
                if (bItemAdded)
                {
                    // The save and the event happen only when at least one item was added. The
                    // event gets only the tags that were actually added in the loop.
                    hi.Save();

                    //Fire event that document's items were updated
                    UpdateTagsHistoryEvent?.Invoke(historyName, true, addedTags);

                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Exceptions, including one from Save or from a listener, are logged and give
                // false.
                string msg = string.Format(StringTable.SVHistory_Exception, "SVHistory.AppendTags", ex.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg);
                return false;
            }
        }

        /// <summary>
        /// Removes tags from an History
        /// </summary>
        /// <param name="historyName">History name</param>
        /// <param name="tags">Tags list</param>
        public static bool RemoveTags(string historyName, List<string> tags)
        {
            try
            {
                // A list with a single empty string passes this check, unlike in AppendTags, and
                // simply ends with nothing removed and a false return.
                if (tags == null || tags.Count == 0 || string.IsNullOrEmpty(historyName))
                {
                    string msgException = string.Format(StringTable.SVHistory_InvalidParameter, "SVHistory.RemoveTags");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgException);
                    return false;
                }

                HistoryDocument hi = GetHistoryDocument(historyName);

                if (hi == null)
                {
                    string msgErr = string.Format(StringTable.SVHistory_DocumentNotFound, "SVHistory.RemoveTags", historyName);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgErr);
                    return false;
                }

                var removedTags = new List<string>();
                foreach (string tag in tags)
                {
                    if (!string.IsNullOrEmpty(tag))
                    {
                        // Only the first case-insensitive match is removed per input tag, and
                        // listeners get the caller's spelling, not the stored one.
                        HistoryItem hi1 = hi.Items.FirstOrDefault(i => i.TagName.ToUpper() == tag.ToUpper());

                        if (hi1 != null)
                        {
                            hi.Items.Remove(hi1);
                            removedTags.Add(tag);

                            var msg = string.Format(StringTable.SVHistory_RemoveTags_Debug, tag, historyName);
                            RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.Historian, msg);
                        }
                        else
                        {
                            // A tag not in the document is logged as an error but does not stop
                            // the remaining tags.
                            var msg = string.Format(StringTable.SVHistory_RemoveTags_NotConfigured, tag, historyName);
                            RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg);
                        }
                    }
                }

                //Fire event that document's items were updated
                if (removedTags.Count > 0)
                {
                    // The listener is told before the save, so a listener that throws leaves the
                    // removals unsaved and the call returns false.
                    UpdateTagsHistoryEvent?.Invoke(historyName, false, removedTags);
                    hi.Save();
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                string msg = string.Format(StringTable.SVHistory_Exception, "SVHistory.RemoveTags", ex.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg);
                return false;
            }
        }

        /// <summary>
        /// Updates a deadband for a list of tags
        /// </summary>
        public static bool UpdateTagsDeadband(string historyName, Dictionary<string, double> tags)
        {
            try
            {
                // A missing document or a null Items list gives false without a log entry. A null
                // dictionary throws once the document is found and is logged by the catch block.
                HistoryDocument hi = GetHistoryDocument(historyName);
                var updated = false;

                if (hi != null && hi.Items != null)
                {
                    // Key matching here is exact and case-sensitive: a key 'tank1' does not update
                    // an item named 'Tank1'.
                    var lTagNames = tags.Keys.ToList();
                    foreach (HistoryItem it in hi.Items)
                    {
                        if (lTagNames.Contains(it.TagName))
                        {
                            // Every item with a matching name gets the value, so duplicate items
                            // all change.
                            it.TagChangeDeadBand = (double)tags[it.TagName];
                            updated = true;
                        }
                    }
                    if (updated)
                        hi.Save();

                    // The listener gets the whole dictionary, including keys that matched nothing.
                    // It is invoked whenever the document exists, even when nothing was updated or
                    // saved.
                    UpdateTagsDeadbandEvent?.Invoke(tags);
                }
                // The result reports only whether at least one item changed.
                return updated;
            }
            catch (Exception ex)
            {
                string msg = string.Format(StringTable.SVHistory_Exception, "SVHistory.UpdateTagsDeadband", ex.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg);
                return false;
            }
        }

        /// <summary>
        /// Changes the history type (proprietary or database) of a History
        /// </summary>
        public static bool ChangeType(string historyName, bool isProperty, string connectionItem)
        {
            try
            {
                if (string.IsNullOrEmpty(historyName))
                {
                    string strParameterError = string.Format(StringTable.SVHistory_InvalidParameter, "SVHistory.ChangeType");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, strParameterError);
                    return false;
                }

                HistoryDocument hi = GetHistoryDocument(historyName);

                if (hi == null)
                {
                    string strLog = string.Format(StringTable.SVHistory_DocumentNotFound, "SVHistory.CjangeType", historyName);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, strLog);
                    return false;
                }

                //Changing default item
                if (hi.DefaultItem == null)
                    hi.DefaultItem = new HistoryItem();

                // lTagNames collects the names of the items rewritten in this call and is what the
                // listener receives; it stays empty when nothing changes.
                var hasChanged = false;
                var lTagNames = new List<string>();

                //check if to choose proprietary or database tec
                if (isProperty)
                {
                    // Switching to proprietary acts only when the type differs. connectionItem is
                    // not stored in this branch and each item keeps its DatabaseConnection, though
                    // the argument still reaches the listener.
                    if (hi.DefaultItem.HistoryType != HistoryType.Proprietary)
                    {
                        hi.DefaultItem.HistoryType = HistoryType.Proprietary;

                        foreach (HistoryItem it in hi.Items)
                        {
                            it.HistoryType = hi.DefaultItem.HistoryType;
                            lTagNames.Add(it.TagName);
                        }

                        hasChanged = true;
                    }
                }
                else
                {
                    // The database branch also reacts to a new connection on a document that is
                    // already a database history: a document on connection 'A' asked for 'B'
                    // rewrites the default item and every item to 'B'.
                    if (hi.DefaultItem.HistoryType != HistoryType.Database || hi.DefaultItem.DatabaseConnection != connectionItem)
                    {
                        hi.DefaultItem.HistoryType = HistoryType.Database;
                        hi.DefaultItem.DatabaseConnection = connectionItem;

                        foreach (HistoryItem it in hi.Items)
                        {
                            it.HistoryType = hi.DefaultItem.HistoryType;
                            it.DatabaseConnection = hi.DefaultItem.DatabaseConnection;
                            lTagNames.Add(it.TagName);
                        }

                        hasChanged = true;
                    }
                }

                if (hasChanged)
                {
                    // The document is saved before the listener runs, so a listener that throws
                    // leaves the new type on disk while the call returns false from the catch
                    // block.
                    hi.Save();

                    // The delegate is copied to a local first, so the null check and the call see
                    // the same value.
                    var uhType = UpdateHistTypeEvent;

                    if (uhType != null)
                        uhType(lTagNames, isProperty, connectionItem);
                }

                // True is returned whether or not anything changed; only the save and the
                // notification depend on a change.
                return true;
            }
            catch (Exception ex)
            {
                string msg = string.Format(StringTable.SVHistory_Exception, "SVHistory.ChangeType", ex.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg);
                return false;
            }
        }

        /// <summary>
        /// Changes the retention settings of a History
        /// </summary>
        public static bool ChangeSettings(string historyName, bool neverDelete, int daysToKeep)
        {
            try
            {
                if (string.IsNullOrEmpty(historyName))
                {
                    string strParameterError = string.Format(StringTable.SVHistory_InvalidParameter, "SVHistory.ChangeSettings");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, strParameterError);
                    return false;
                }

                HistoryDocument hi = GetHistoryDocument(historyName);

                if (hi == null)
                {
                    string strLog = string.Format(StringTable.SVHistory_DocumentNotFound, "SVHistory.ChangeSettings", historyName);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, strLog);
                    return false;
                }

                if (hi.DefaultItem == null)
                    hi.DefaultItem = new HistoryItem();

                // lTagNames lists every item rewritten by this call and is what the settings
                // listener receives.
                var hasChanged = false;
                var lTagNames = new List<string>();

                //Update the hist document for tags values
                if (neverDelete)
                {
                    // Turning never-delete on changes only the flag; DaysToKeep on the default
                    // item and the items keeps its old value.
                    if (!hi.DefaultItem.NeverDeleteHistory)
                    {
                        hi.DefaultItem.NeverDeleteHistory = neverDelete;

                        foreach (HistoryItem it in hi.Items)
                        {
                            it.NeverDeleteHistory = hi.DefaultItem.NeverDeleteHistory;
                            lTagNames.Add(it.TagName);
                        }

                        hasChanged = true;
                    }
                }
                else
                {
                    // With never-delete off, a change is needed when the flag was on or the day
                    // count differs. Example: with the flag off and 30 days, a call with (false,
                    // 30) changes nothing and returns true, while (false, 60) rewrites all items
                    // to 60 days, saves and notifies. daysToKeep has no range check, so zero or
                    // negative values are stored as given.
                    if (hi.DefaultItem.NeverDeleteHistory || hi.DefaultItem.DaysToKeep != daysToKeep)
                    {
                        hi.DefaultItem.NeverDeleteHistory = neverDelete;
                        hi.DefaultItem.DaysToKeep = daysToKeep;

                        foreach (HistoryItem it in hi.Items)
                        {
                            it.NeverDeleteHistory = hi.DefaultItem.NeverDeleteHistory;
                            it.DaysToKeep = hi.DefaultItem.DaysToKeep;
                            lTagNames.Add(it.TagName);
                        }

                        hasChanged = true;
                    }
                }

                if (hasChanged)
                {
                    hi.Save();

                    var uhSettings = UpdateHistSettingsEvent;

                    if (uhSettings != null)
                        uhSettings(lTagNames, neverDelete, daysToKeep);
                }

                // True is also returned when the settings already matched and nothing was saved.
                return true;
            }
            catch (Exception ex)
            {
                string msg = string.Format(StringTable.SVHistory_Exception, "SVHistory.ChangeSettings", ex.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg);
                return false;
            }
        }

        /// <summary>
        /// Add a Save Mode to the Tags historization
        /// </summary>
        public static bool AddSaveMode(string historyName, int type, string param)
        {
            try
            {
                if (string.IsNullOrEmpty(historyName))
                {
                    var msgError = string.Format(StringTable.SVHistory_InvalidParameter, "SVHistory.AddSaveMode");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgError);
                    return false;
                }

                // tag is used only to validate a tag-name parameter; the value stored is always
                // the param text.
                ITypeString tag = null;
                var bChanged = false;

                HistoryDocument hi = GetHistoryDocument(historyName);

                if (hi == null)
                {
                    var msgError = string.Format(StringTable.SVHistory_DocumentNotFound, "SVHistory.AddSaveMode", historyName);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgError);
                    return false;
                }

                //Changing default item
                if (hi.DefaultItem == null)
                    hi.DefaultItem = new HistoryItem();

                // type is compared with the integer values of SaveModeType, and any value that is
                // neither TimeFrequency nor OnTagChanged falls through to the trigger branch.
                if (type == (int)SaveModeType.TimeFrequency)
                {
                    // Nothing happens when time-frequency saving is already on with the same
                    // parameter text. The comparison is exact, so '500' and '0500' count as
                    // different.
                    if (!hi.DefaultItem.IsTimeFrequency || hi.DefaultItem.TimeFrequency != param)
                    {
                        // A parameter that parses as an int, such as '500', is stored as a literal
                        // frequency. Anything else is taken as a tag name, which must resolve to a
                        // runtime tag that is not a dummy and implements ITag.
                        if (!int.TryParse(param, out _))
                        {
                            tag = TagManager.GetRuntimeTagFromTagName(param);

                            if (tag == null || TagManager.IsDummyTag(tag))
                            {
                                string msgError = string.Format(StringTable.SVHistory_InvalidParameter, "SVHistory.AddSaveMode");
                                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgError + ". " + string.Format(StringTable.SVHistory_Error_TagNotFound, param));
                                return false;
                            }

                            if (!(tag is ITag))
                            {
                                string msgError = string.Format(StringTable.SVHistory_InvalidParameter, "SVHistory.AddSaveMode");
                                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgError + ". " + string.Format(StringTable.SVHistory_Error_ITagNotFound, param));
                                return false;
                            }
                        }

                        // The flag and the parameter are written to the default item and to every
                        // existing item alike.
                        hi.DefaultItem.IsTimeFrequency = true;
                        hi.DefaultItem.TimeFrequency = param;

                        foreach (HistoryItem it in hi.Items)
                        {
                            it.IsTimeFrequency = true;
                            it.TimeFrequency = param;
                        }

                        bChanged = true;
                    }
                }
                else if (type == (int)SaveModeType.OnTagChanged)
                {
                    // On-tag-changed mode ignores param and only sets the flag when it is not
                    // already set.
                    if (!hi.DefaultItem.IsOnTagChanged)
                    {
                        hi.DefaultItem.IsOnTagChanged = true;

                        foreach (HistoryItem it in hi.Items)
                        {
                            it.IsOnTagChanged = true;
                        }

                        bChanged = true;
                    }
                }
                else
                {
                    // In trigger mode the tag is validated before the change check, so even an
                    // unchanged call with an unknown tag logs an error and returns false.
                    tag = TagManager.GetRuntimeTagFromTagName(param);

                    if (tag == null || TagManager.IsDummyTag(tag))
                    {
                        string msgError = string.Format(StringTable.SVHistory_InvalidParameter, "SVHistory.AddSaveMode");
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgError + ". " + string.Format(StringTable.SVHistory_Error_TagNotFound, param));
                        return false;
                    }

                    if (!(tag is ITag))
                    {
                        string msgError = string.Format(StringTable.SVHistory_InvalidParameter, "SVHistory.AddSaveMode");
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgError + ". " + string.Format(StringTable.SVHistory_Error_ITagNotFound, param));
                        return false;
                    }

                    // The trigger name is stored both on the document's Trigger property and on
                    // the default item's SaveTrigger, but the change check reads only the default
                    // item.
                    if (!hi.DefaultItem.IsTrigger || hi.DefaultItem.SaveTrigger != param)
                    {
                        hi.DefaultItem.IsTrigger = true;
                        hi.Trigger = param;
                        hi.DefaultItem.SaveTrigger = param;

                        foreach (HistoryItem it in hi.Items)
                        {
                            it.IsTrigger = true;
                            it.SaveTrigger = param;
                        }

                        bChanged = true;
                    }
                }

                if (bChanged)
                {
                    // The document is saved before the listener runs, so a listener that throws
                    // still leaves the new mode on disk, while the call returns false from the
                    // catch block.
                    hi.Save();

                    var uhSave = UpdateSaveModeEvent;
                    if (uhSave != null)
                        uhSave(historyName, true, type, param);

                    return true;
                }

                // An unchanged call returns false here, unlike ChangeType and ChangeSettings.
                return false;
            }
            catch (Exception ex)
            {
                string msg = string.Format(StringTable.SVHistory_Exception, "SVHistory.AddSaveMode", ex.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg);
                return false;
            }
        }

        /// <summary>
        /// Turns one save mode off on the default item and on every item, with the same type
        /// mapping as AddSaveMode, where any value other than TimeFrequency and OnTagChanged means
        /// trigger. Only the flags are cleared; TimeFrequency, SaveTrigger and the document's
        /// Trigger keep their stored text. Returns true even when the mode was already off, and
        /// notifies listeners, with false and an empty parameter, only when a flag changed.
        /// </summary>
        public static bool RemoveSaveMode(string historyName, int type)
        {
            try
            {
                if (string.IsNullOrEmpty(historyName))
                {
                    var msgError = string.Format(StringTable.SVHistory_InvalidParameter, "SVHistory.RemoveSaveMode");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgError);
                    return false;
                }

                var hasChanged = false;

                HistoryDocument hi = GetHistoryDocument(historyName);

                if (hi == null)
                {
                    string msgErrDoc = string.Format(StringTable.SVHistory_DocumentNotFound, "SVHistory.RemoveSaveMode", historyName);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msgErrDoc);
                    return false;
                }

                //Changing default item
                if (hi.DefaultItem == null)
                    hi.DefaultItem = new HistoryItem();

                if (type == (int)SaveModeType.TimeFrequency)
                {
                    if (hi.DefaultItem.IsTimeFrequency)
                    {
                        hi.DefaultItem.IsTimeFrequency = false;

                        foreach (HistoryItem it in hi.Items)
                        {
                            it.IsTimeFrequency = false;
                        }

                        hasChanged = true;
                    }
                }
                else if (type == (int)SaveModeType.OnTagChanged)
                {
                    if (hi.DefaultItem.IsOnTagChanged)
                    {
                        hi.DefaultItem.IsOnTagChanged = false;

                        foreach (HistoryItem it in hi.Items)
                        {
                            it.IsOnTagChanged = false;
                        }

                        hasChanged = true;
                    }
                }
                else
                {
                    if (hi.DefaultItem.IsTrigger)
                    {
                        hi.DefaultItem.IsTrigger = false;

                        foreach (HistoryItem it in hi.Items)
                        {
                            it.IsTrigger = false;
                        }

                        hasChanged = true;
                    }
                }

                if (hasChanged)
                {
                    hi.Save();

                    var uhSave = UpdateSaveModeEvent;

                    if (uhSave != null)
                        uhSave(historyName, false, type, "");
                }

                return true;
            }
            catch (Exception ex)
            {
                string msg = string.Format(StringTable.SVHistory_Exception, "SVHistory.RemoveSaveMode", ex.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg);
                return false;
            }
        }
        #endregion

        #region HistoryDocument helpers for internal use
        /// <summary>
        /// Gets the list of all History documents.
        /// </summary>
        public static IList<string> HistoryDocs
        {
            // GetAllDocuments is called on each access and nothing is cached here, so loops that
            // call GetHistoryDocument per name re-list the documents each time.
            get { return myDoc.GetAllDocuments(); }
        }

        /// <summary>
        /// Gets the History Document of a tag
        /// </summary>
        /// <param name="tagName">The name of the tag</param>
        /// <returns>The History Document of the tag</returns>
        public static HistoryDocument GetHistoryDocumentOfTag(string tagName)
        {
            // Documents are loaded one by one in HistoryDocs order and scanned item by item. The
            // first document holding a case-insensitive match of an item's Tag is returned, and
            // null when none does.
            if (tagName == null) return null;

            foreach (string docName in HistoryDocs)
            {
                // A name that does not yield a HistoryDocument is skipped.
                HistoryDocument hd = myDoc.CreateDocument(docName) as HistoryDocument;
                if (hd != null)
                {
                    foreach (HistoryItem item in hd.Items)
                    {
                        if (item.Tag != null && item.Tag.ToUpper() == tagName.ToUpper())
                            return hd;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the Document of a history if it is found in the History Path
        /// </summary>
        /// <param name="historyFile">The name of the History Document</param>
        /// <returns>The History Document</returns>
        public static HistoryDocument GetHistoryDocument(string historyFile)
        {
            // Null or empty input returns null without scanning.
            if (string.IsNullOrEmpty(historyFile))
                return null;

            // Everything from the first dot on is dropped, so 'Hist1.ext' becomes 'Hist1'. A dot
            // inside a folder name cuts there too: 'Area.B/Hist1' becomes 'Area'.
            historyFile = historyFile.Split('.')[0];

            foreach (var historyName in HistoryDocs)
            {
                // Listed names are normalised to '/' and reduced to their last segment, so
                // 'Area\Hist1' gives the short name 'Hist1'.
                var shortName = historyName.Replace("\\", "/");

                if (shortName.Contains("/"))
                    shortName = shortName.Split('/')[shortName.Split('/').Length - 1];

                // The short-name match is tried first and ignores case under the current culture.
                // With two documents named 'Hist1' in different folders, a request for 'Hist1'
                // returns whichever one HistoryDocs lists first.
                if (shortName.Equals(historyFile, StringComparison.CurrentCultureIgnoreCase))
                    return myDoc.CreateDocument(historyName) as HistoryDocument;

                // Failing that, the whole normalised path is compared, so 'area/hist1' finds
                // 'Area\Hist1'.
                if (historyName.Replace("\\", "/").Equals(historyFile.Replace("\\", "/"), StringComparison.CurrentCultureIgnoreCase))
                    return myDoc.CreateDocument(historyName) as HistoryDocument;
            }

            return null;
        }
        #endregion

        #region Getting data of HistoryDocument
        /// <summary>
        /// Gets the History list of Tags
        /// </summary>
        /// <param name="historyName">Doc History name</param>
        public static List<string> GetHistoryTagsList(string historyName)
        {
            try
            {
                // Every failure returns a new empty list, so an error looks like a document with
                // no tags except in the log.
                if (string.IsNullOrEmpty(historyName))
                {
                    string strLog = string.Format(StringTable.SVHistory_InvalidParameter, "SVHistory.GetHistoryTagsList");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, strLog);
                    return new List<string>();
                }

                HistoryDocument hi = GetHistoryDocument(historyName);

                if (hi == null)
                {
                    string strLog = string.Format(StringTable.SVHistory_DocumentNotFound, "SVHistory.GetHistoryTagsList", historyName);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, strLog);
                    return new List<string>();
                }

                var lTags = new List<string>();

                foreach (HistoryItem hist in hi.Items)
                {
                    // Names come back in the document's item order, duplicates included.
                    lTags.Add(hist.TagName);
                }

                return lTags;
            }
            catch (Exception ex)
            {
                string strLog = string.Format(StringTable.SVHistory_Exception, "SVHistory.GetHistoryTagsList", ex.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, strLog);
                return new List<string>();
            }
        }

        /// <summary>
        /// Gets the History documents fields
        /// </summary>
        /// <param name="historyName">Doc History name</param>
        public static List<string> GetHistoryHeader(string historyName)
        {
            try
            {
                if (string.IsNullOrEmpty(historyName))
                {
                    string strLog = string.Format(StringTable.SVHistory_InvalidParameter, "SVHistory.GetHistoryHeader");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, strLog);
                    return new List<string>();
                }

                HistoryDocument hi = GetHistoryDocument(historyName);

                if (hi == null)
                {
                    string strLog = string.Format(StringTable.SVHistory_DocumentNotFound, "SVHistory.GetHistoryHeader", historyName);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, strLog);
                    return new List<string>();
                }

                // The header is positional: 0 Enable, 1 on-tag-changed flag, 2 time-frequency
                // flag, 3 frequency, 4 trigger flag, 5 document trigger, 6 never-delete flag, 7
                // days to keep, 8 history type, 9 connection, 10 table layout, 11 table name, 12
                // store quality, and 13 and 14 the timestamp format indices. Flags render as
                // 'True' or 'False', and every successful call returns 15 entries. A document
                // without a DefaultItem throws here and yields an empty list.
                var lHist = new List<string>
                {
                    hi.Enable,
                    hi.DefaultItem.IsOnTagChanged.ToString(),
                    hi.DefaultItem.IsTimeFrequency.ToString(),
                    hi.DefaultItem.TimeFrequency.ToString(),
                    hi.DefaultItem.IsTrigger.ToString(),
                    hi.Trigger.ToString(),
                    hi.DefaultItem.NeverDeleteHistory.ToString(),
                    hi.DefaultItem.DaysToKeep.ToString()
                };

                // Proprietary histories pad positions 9 to 12 with empty strings, so the later
                // indices stay fixed.
                if (hi.DefaultItem.HistoryType == HistoryType.Proprietary)
                {
                    lHist.Add("Proprietary");
                    lHist.Add("");
                    lHist.Add("");
                    lHist.Add("");
                    lHist.Add("");
                }
                else
                {
                    lHist.Add("Database");
                    lHist.Add(hi.DefaultItem.DatabaseConnection.ToString());
                    // Any table type other than OneTablePerTag is labelled 'SingleTable'. Table
                    // name and store quality are filled only when the type is exactly SingleTable
                    // and are blank otherwise.
                    lHist.Add(hi.TableType == TableType.OneTablePerTag ? "OneTablePerTag" : "SingleTable");
                    if (hi.TableType == TableType.SingleTable)
                    {
                        lHist.Add(hi.TableName);
                        lHist.Add(hi.StoreQuality.ToString());
                    }
                    else
                    {
                        lHist.Add("");
                        lHist.Add("");
                    }
                }
                // The two timestamp format indices follow the type-specific block in both
                // branches.
                lHist.Add(hi.DefaultItem.TsFormatTypeIndex.ToString());
                lHist.Add(hi.DefaultItem.TsFormatIndex.ToString());

                return lHist;
            }
            catch (Exception ex)
            {
                string strLog = string.Format(StringTable.SVHistory_Exception, "SVHistory.GetHistoryHeader", ex.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, strLog);
                return new List<string>();
            }
        }
        #endregion

        #region Functions for Table Type
        /// <summary>
        /// Changes the table type of a History document and drops the tables of the previous layout
        /// </summary>
        public static bool ChangeTableType(string docName, int type, string tableName = null, bool? storeQuality = null)
        {
            try
            {
                if (string.IsNullOrEmpty(docName))
                {
                    string msg3 = string.Format(StringTable.SVHistory_InvalidParameter1, "docName", "SVHistory.ChangeTableType");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg3);
                    return false;
                }

                // docName is resolved by short or full path through GetHistoryDocument, like every
                // other name in this class.
                var hist = GetHistoryDocument(docName);
                if (hist == null)
                {
                    string msg3 = string.Format(StringTable.SVHistory_DocumentNotFound, "SVHistory.ChangeTableType", docName);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg3);

                    return false;
                }

                // type must equal one of the two TableType values; anything else is rejected
                // before any change.
                if (type != TableType.SingleTable && type != TableType.OneTablePerTag)
                {
                    string msg3 = string.Format(StringTable.SVHistory_InvalidParameter1, "tableType", "SVHistory.ChangeTableType");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg3);

                    return false;
                }

                // Only documents whose default item exists and is not proprietary can change
                // layout. Any other document logs ChangeTableType_Proprietary_Error and returns
                // false.
                if (hist.DefaultItem != null && hist.DefaultItem.HistoryType != HistoryType.Proprietary)
                {
                    var hasChanged = false;
                    if (hist.TableType != type)
                    {
                        hist.TableType = type;
                        hasChanged = true;
                    }

                    // tableName and storeQuality apply only when the resulting layout is
                    // SingleTable. A null argument keeps the stored value, so a call with just the
                    // document and SingleTable keeps the current name and quality flag.
                    if (hist.TableType == TableType.SingleTable)
                    {
                        if (tableName != null && hist.TableName != tableName)
                        {
                            hist.TableName = tableName;
                            hasChanged = true;
                        }

                        if (storeQuality != null && hist.StoreQuality != storeQuality)
                        {
                            hist.StoreQuality = (bool)storeQuality;
                            hasChanged = true;
                        }
                    }

                    // Tables are dropped before the save, and the choice depends only on the
                    // resulting layout. A single-table result drops the per-tag tables, and a
                    // one-table-per-tag result drops the table named in TableName; the same choice
                    // is made when only the table name or the quality flag changed.
                    if (hasChanged)
                    {
                        if (hist.TableType == TableType.SingleTable)
                            DropHistoryDatabaseTables(hist);
                        else
                            DropTableFromDatabase(hist);

                        hist.Save();
                        // The listener gets docName as passed in, not the resolved document name,
                        // along with the new type and the values now stored.
                        UpdateTableTypeEvent?.Invoke(docName, type, hist.TableName, hist.StoreQuality);
                    }
                    return true;
                }

                string msg = string.Format(StringTable.ChangeTableType_Proprietary_Error, docName);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg);
            }
            catch (Exception ex)
            {
                string msg = string.Format(StringTable.SVHistory_Exception, "SVHistory.ChangeTableType", ex.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Historian, msg);
            }
            // Every path that does not return inside the try block, including logged exceptions,
            // ends here with false.
            return false;
        }

        /// <summary>
        /// Delete the History Database tables for specified HistoryDocument.
        /// </summary>
        private static void DropHistoryDatabaseTables(object c)
        {
            // The argument is cast to HistoryDocument at each use, so an object of another type
            // throws InvalidCastException.
            if (c == null)
                return;

            // Returns without touching any database when the default item has no connection.
            if (((HistoryDocument)c).DefaultItem == null | string.IsNullOrEmpty(((HistoryDocument)c).DefaultItem.DatabaseConnection))
                return;

            // One manager is opened on the default item's connection and used for every item's
            // drop.
            var dbm = new DatabaseManager(((HistoryDocument)c).DefaultItem.DatabaseConnection);
            string tagName = null;
            foreach (var item in ((HistoryDocument)c).Items)
            {
                tagName = item.Tag;
                if (string.IsNullOrEmpty(tagName))
                    continue;

                // A tag name that DatabaseManager does not accept as a table name is converted
                // with TagNameToTableName before use.
                if (!DatabaseManager.ValidateTableName(tagName))
                    tagName = DatabaseManager.TagNameToTableName(tagName);

                // Table names are built as 'hist_', then the table-safe tag name, '_', and the
                // suffix the manager returns for the item's own connection; tag 'Tank1' gives
                // 'hist_Tank1_' followed by that suffix.
                var tName = "hist_" + tagName + "_" + dbm.GetSuffix(item.DatabaseConnection);
                dbm.DropTable(tName);
            }

            // The manager is closed once, after all items have been processed.
            dbm.Close();
        }

        /// <summary>
        /// Drops the single shared table named by the document's TableName on the default item's
        /// connection. Nothing happens without a default item, a connection or a table name.
        /// </summary>
        private static void DropTableFromDatabase(object c)
        {
            if (c == null)
                return;

            if (((HistoryDocument)c).DefaultItem == null)
                return;

            if (!string.IsNullOrEmpty(((HistoryDocument)c).DefaultItem.DatabaseConnection))
            {
                if (!string.IsNullOrEmpty(((HistoryDocument)c).TableName))
                {
                    var dbm = new DatabaseManager(((HistoryDocument)c).DefaultItem.DatabaseConnection);
                    dbm.DropTable(((HistoryDocument)c).TableName);
                    dbm.Close();
                }
            }
        }
        #endregion
    }
}
