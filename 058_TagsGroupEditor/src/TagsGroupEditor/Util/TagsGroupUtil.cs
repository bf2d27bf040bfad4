/*
 * Static helpers create, delete and edit tag-group documents and the alarm notification entries
 * stored in them, all through one shared TGroupEditor instance. Most operations first resolve a
 * group with GetTagsGroupDocument, which scans the editor's document list by file name or full
 * name, ignoring extension and case. They then change the document's Tags or AlarmNotification
 * items in memory and call Save. Errors are written to RuntimeLogger and reported as false, null
 * or a numeric code. CreateTagsGroup, DeleteTagsGroup, AddTagsToGroup and RemoveTagsFromGroup
 * catch exceptions, log the message and return false; every other method lets exceptions
 * propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConfigSuite.ProjectSettings; // LogLevel
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;
using Editors;
using Kernel.Tag;
using Kernel.Helpers;
using ConfigSuite.Internationalization;
using System.Globalization;
using System.Reflection;

namespace TagsGroupEditor.Util
{
    //==========================================================================
    /// <summary>Class that manages the TagSDKGroup document.
    /// </summary>
    //==========================================================================
    public class TagsGroupUtil
    {
        /// <summary>
        /// The single editor shared by every method here. It lists the group documents
        /// (TagsGroupDocs), builds document objects from a listed name (CreateDocument), loads them
        /// all (LoadAllDocuments), supplies the file extension, and becomes the Editor of each new
        /// document, so all of them work against the same document set.
        /// </summary>
        private static readonly TGroupEditor oTagsGroupEditor = 
            new TGroupEditor();

        //======================================================================
        /// <summary>Create a new .tagsGroup filename</summary>
        /// <param name="groupName">TagsGroup file name</param>
        //======================================================================
        public static bool CreateTagsGroup(string groupName)
        {
            // Returns true only when a new document was saved. It returns false when the name
            // fails the syntax check, when a group with that name already exists, or when any step
            // throws; each case writes an ERROR log entry.
            try
            {
                string info;
                string invalidCharMsg;
                string docExistMsg;
				
                TagsGroupDocument doc = null;
                bool result = false;

                // Only check whether the tag name syntax is valid here.
                if (TagManager.CheckPathName(groupName))
                {
                    // The lookup ignores the extension and letter case, so "Line1", "line1" and
                    // "Line1.ext" all find an existing Line1 document and block creation here.
                    doc = GetTagsGroupDocument(groupName);
                    if (doc == null)
                    {
                        // The path is always rooted at Paths.TagsGroupPath, whatever folder part
                        // the caller includes in groupName.
                        doc = new TagsGroupDocument
                        {
                            Editor = oTagsGroupEditor,
                            Path = Path.Combine(
                                Paths.TagsGroupPath, 
                                groupName
						    )
                        };

                        // Appends the editor's extension only when it is missing, so "Line1" and
                        // "Line1.ext" both give a path ending in "Line1.ext". The check is a plain
                        // text suffix match, so a name ending in a different extension still gets
                        // this one added after it.
                        if (!doc.Path.EndsWith("." 
                            + oTagsGroupEditor.Extention)
                        )
                        {
                            doc.Path = doc.Path + "." 
                                + oTagsGroupEditor.Extention;
					    }

                        // Strips any folder part before saving and logging, so "Plant/Line1"
                        // becomes "Line1"; the Path set above still holds the full combined path.
                        groupName = Path.GetFileName(groupName);

                        // SaveAs gets only the bare file name. The folder and extension are
                        // already on doc.Path.
                        doc.SaveAs(groupName);

                        info = string.Format(CultureInfo.CurrentCulture,
                            StringTable.CreateTagsGroup_Debug,
                            groupName
					    );

                        RuntimeLogger.Log(
                            LogLevel.MessageSeverity.DEBUG, 
                            Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                            info
					    );

                        // This is the only place result becomes true. Every other branch returns
                        // false directly.
                        result = true;
                    }
                    else
                    {
                        docExistMsg = string.Format(CultureInfo.CurrentCulture,
                            StringTable.SVTags_CreateTagsGroup_DocumentExits,
                            groupName
						);

                        RuntimeLogger.Log(
                            LogLevel.MessageSeverity.ERROR, 
                            Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                            docExistMsg
						);

                        // An existing group is treated as an error, not as success, so calling
                        // this twice with the same name returns true and then false.
                        return false;
                    }
                }
                else
                {
                    invalidCharMsg = string.Format(CultureInfo.CurrentCulture,
                        StringTable.SVTags_Exception_InvalidCharacteres,
                        "group name",
                        "SVTags.CreateTagsGroup"
					);

                    RuntimeLogger.Log(
                        LogLevel.MessageSeverity.ERROR, 
                        Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                        invalidCharMsg
					);

                    // Reached when TagManager.CheckPathName rejects the name. Nothing is looked up
                    // or written in that case.
                    return false;
                }

                return result;
            }
            catch(Exception e)
            {
                // Any exception in the steps above ends up here, for example from combining the
                // path, from SaveAs or from formatting the log text. Only e.Message is logged; the
                // stack trace is dropped.
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_Exception, 
                    "SVTags.CreateTagsGroup", 
                    e.Message
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return false;
            }
        }

        //======================================================================
        /// <summary>Deletes a .tagsGroup filename</summary>
        /// <param name="groupName">TagsGroup file name</param>
        //======================================================================
        public static bool DeleteTagsGroup(string groupName)
        {
            // Resolves the group through GetTagsGroupDocument and deletes the file at the resolved
            // document's Path. A null or empty name returns false with an invalid-parameter error,
            // and a name that matches no listed document returns false with a not-found error.
            try
            {
                string msg;
                TagsGroupDocument doc = null;

                if (String.IsNullOrEmpty(groupName))
                {
                    msg = string.Format(CultureInfo.CurrentCulture,
                        StringTable.SVTags_InvalidParam, 
                        "SVTags.DeleteTagsGroup"
					);

                    RuntimeLogger.Log(
                        LogLevel.MessageSeverity.ERROR, 
                        Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                        msg
					);

                    return false;
                }
                else
                {
                    // Matching ignores extension and case, so "line1" deletes the file of a listed
                    // "Line1" document.
                    doc = GetTagsGroupDocument(groupName);
                    if (doc == null)
                    {
                        string notFount = string.Format(CultureInfo.CurrentCulture,
                            StringTable.SVTags_DocumentNotFound,
                            "SVTags.DeleteTagsGroup",
                            groupName
						);

                        RuntimeLogger.Log(
                            LogLevel.MessageSeverity.ERROR, 
                            Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                            notFount
						);

                        return false;
                    }
                }

                // The existence check means a listed document whose file is already gone still
                // counts as success. The method returns true without deleting anything.
                if (File.Exists(doc.Path))
                {
                    File.Delete(doc.Path);
                }

                string info = string.Format(CultureInfo.CurrentCulture,
                    StringTable.DeleteTagsGroup_Debug,
                    groupName
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.DEBUG, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    info
				);

                // true means no exception occurred. It does not prove a file was removed, as
                // explained above.
                return true;
            }
            catch(Exception e)
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_Exception, 
                    "SVTags.DeleteTagsGroup", 
                    e.Message
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return false;
            }
        }

        //======================================================================
        /// <summary>Adds a list of tags to the tagsGroup filename</summary>
        /// <param name="groupName">TagsGroup file name</param>
        /// <param name="tagsName">List of Tag name</param>
        //======================================================================
        public static bool AddTagsToGroup(string groupName, List<string> tagsName)
        {
            // Adds each valid, not-yet-present tag name to the group and saves once at the end. It
            // returns true only if at least one tag was added. A null tagsName list throws inside
            // the try, so the catch below logs it and the method returns false.
            try
            {
                string msg;
                if (String.IsNullOrEmpty(groupName))
                {
                    msg = string.Format(CultureInfo.CurrentCulture,
                        StringTable.SVTags_InvalidParam, 
                        "SVTags.AddTagsToGroup"
					);

                    RuntimeLogger.Log(
                        LogLevel.MessageSeverity.ERROR, 
                        Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                        msg
					);

                    return false;
                }

                // The document is loaded fresh on each call, so additions are made to a new
                // in-memory copy and persist only through the Save at the end.
                TagsGroupDocument doc = GetTagsGroupDocument(groupName);
                if (doc == null)
                {
                    string notFount = string.Format(CultureInfo.CurrentCulture,
                        StringTable.SVTags_DocumentNotFound,
                        "SVTags.AddTagsToGroup",
                        groupName
					);

                    RuntimeLogger.Log(
                        LogLevel.MessageSeverity.ERROR, 
                        Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                        notFount
					);

                    return false;
                }

                bool foundTags = false;
                foreach (string tagName in tagsName)
                {
                    // Null or empty names are skipped silently and never count as found.
                    if (String.IsNullOrEmpty(tagName))
                    {
                        continue;
                    }

                    // This loop only writes a WARNING for each exact, case-sensitive match; it
                    // does not skip anything. Skipping comes from the case-insensitive lookup
                    // below, so an existing "Pump1" blocks "PUMP1" without any warning.
                    foreach (TagsGroupItem tag in doc.Tags)
                    {
                        if (tag.TagName.Equals(tagName))
                        { 
                            RuntimeLogger.Log(
                                LogLevel.MessageSeverity.WARNING, 
                                Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                                string.Format(CultureInfo.CurrentCulture,
                                    StringTable.SVTags_Exception_AlreadyUsedTag,
                                    tagName,
                                    groupName
								)
							);
                        }
                    }

                    // A tag already in the group under any casing is left unchanged. It also does
                    // not set foundTags, so a call whose names all exist returns false.
                    var tagsGroupItem = doc.Tags.FirstOrDefault(
                        i => 
                        i.TagName.ToUpper() == tagName.ToUpper()
					);
                    if (tagsGroupItem == null)
                    {
                        // To be added, a name must resolve to a runtime tag that is not a dummy
                        // and that implements ITag. Otherwise an ERROR is logged for that name and
                        // the loop moves on to the next name.
                        ITypeString tag = TagManager.GetRuntimeTagFromTagName(tagName);
                        if (tag != null 
                            && !TagManager.IsDummyTag(tag) 
                            && tag is ITag
                        )
                        {
                            // The new item keeps the caller's casing of the name, not the casing
                            // of the runtime tag.
                            tagsGroupItem = new TagsGroupItem(tagName);

                            // Keep the empty row at the end of the list
                            if (doc.Tags.Count > 0 
                                && String.IsNullOrEmpty(
                                    doc.Tags[doc.Tags.Count - 1].TagName)
                            )
                            {
                                // Inserting before the last index keeps a trailing empty row last.
                                // For example, Tags [A, B, ""] plus C gives [A, B, C, ""], whereas
                                // Add would give [A, B, "", C].
                                doc.Tags.Insert(doc.Tags.Count - 1, tagsGroupItem);
                            }
                            else
                            {
                                // Used for an empty list or when the last row already has a name.
                                // In that case there is no placeholder to keep at the end.
                                doc.Tags.Add(tagsGroupItem);
                            }

                            foundTags = true;
                        }
                        else
                        {
                            string tagNotFoundMsg = string.Format(CultureInfo.CurrentCulture,
                                StringTable.AddTagsToGroup_InvalidTag,
                                tagName,
                                groupName
							);

                            RuntimeLogger.Log(
                                LogLevel.MessageSeverity.ERROR, 
                                Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                                tagNotFoundMsg
							);
                        }
                    }
                }

                // Returns false without calling Save, so a call that added nothing leaves the
                // stored file as it was.
                if (foundTags == false)  // If no tag was found
                { 
                    return false; 
                }

                // A empty tag at the end will not be saved (Only in-memory)
                doc.Save();
            }
            catch (Exception e)
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_Exception, 
                    "SVTags.AddTagsToGroup", 
                    e.Message
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return false;
            }

            // Reached only after Save completes, because every failure path above returns earlier.
            return true;
        }

        //======================================================================
        /// <summary>Removes a list of tags to the tagsGroup filename</summary>
        /// <param name="groupName">TagsGroup file name</param>
        /// <param name="tagsName">List of Tag name</param>
        //======================================================================
        public static bool RemoveTagsFromGroup(string groupName, List<string> tagsName)
        {
            // Removes matching tags from the group and saves once. It returns true only if at
            // least one name matched. An empty group name or an unknown group logs an ERROR and
            // returns false, and a null tagsName list throws inside the try and is logged by the
            // catch.
            try
            {
                string msg;
                if (String.IsNullOrEmpty(groupName))
                {
                    msg = string.Format(CultureInfo.CurrentCulture,
                        StringTable.SVTags_InvalidParam,
                        "SVTags.RemoveTagsFromGroup"
					);

                    RuntimeLogger.Log(
                        LogLevel.MessageSeverity.ERROR, 
                        Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                        msg
					);

                    return false;
                }

                TagsGroupDocument doc = GetTagsGroupDocument(groupName);
                if (doc == null)
                {
                    string notFount = string.Format(CultureInfo.CurrentCulture,
                        StringTable.SVTags_DocumentNotFound,
                        "SVTags.RemoveTagsFromGroup",
                        groupName
					);

                    RuntimeLogger.Log(
                        LogLevel.MessageSeverity.ERROR, 
                        Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                        notFount
					);

                    return false;
                }

                bool foundTags = false;

                // Each name removes at most one row: the first row whose name matches ignoring
                // case. Listing a name twice removes a second row only if the group holds the name
                // twice.
                foreach (string tagName in tagsName)
                {
                    if (!String.IsNullOrEmpty(tagName))
                    {
                        // Rows with an empty TagName never match, because the empty and null names
                        // that could match them are skipped above.
                        TagsGroupItem tag = doc.Tags.FirstOrDefault(
                            i => 
                            i.TagName.ToUpper() == tagName.ToUpper());

                        if (tag != null)
                        {
                            // Names that are not in the group are ignored without any log entry;
                            // only the final foundTags result shows that nothing matched.
                            doc.Tags.Remove(tag);
                            foundTags = true;
                        }
                    }
                }

                // As in AddTagsToGroup, nothing is saved when no row changed.
                if (foundTags == false)  // If no tag was found
                { 
                    return false; 
                }

                // A empty tag at the end will not be saved (Only in-memory)
                doc.Save();
            }
            catch (Exception e)
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_Exception, 
                    "SVTags.RemoveTagsFromGroup", 
                    e.Message
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return false;
            }

            return true;
        }

        //======================================================================
        /// <summary>Returns a list of tags on the tagsGroup filename</summary>
        /// <param name="docName">TagsGroup file name</param>
        //======================================================================
        public static List<string> GetTagsFromGroup(string docName, bool showError = false)
        {
            // This method always returns a list, never null. A missing group gives an empty list,
            // and the error is logged only when showError is set.
            List<string> tagNames = new(); // i.e A List(count=0)

            // An empty or null docName makes the lookup return null, so it takes the same
            // empty-list path as an unknown group.
            TagsGroupDocument doc = GetTagsGroupDocument(docName);
            if (doc == null)
            {
                if (showError)
                {
                    string notFount = string.Format(CultureInfo.CurrentCulture,
                        StringTable.SVTags_DocumentNotFound,
                        "SVTags.GetTagsFromGroup",
                        docName
					);

                    RuntimeLogger.Log(
                        LogLevel.MessageSeverity.ERROR, 
                        Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                        notFount
					);
                }

                return tagNames;
            }

            // Rows with an empty TagName, such as a trailing placeholder row, are left out. Names
            // are returned in stored order and keep their stored casing.
            foreach (TagsGroupItem item in doc.Tags)
            {
                if (!String.IsNullOrEmpty(item.TagName))
                {
                    tagNames.Add(item.TagName);
                }
            }

            return tagNames;
        }
        //======================================================================
        /// <summary>Return a list of tags on the tagsGroup filename using Id</summary>
        /// <param name="groupId">TagsGroup file Id</param>
        //======================================================================
        public static List<string> GetTagsFromGroupId(string groupId)
        {
            // Turns a group id into a name through TagManager.GetTagsGroupName and then reads the
            // group's tags. An empty id, an id with no name, or an unknown group all yield an
            // empty list, and no error is logged.
            List<string> tagNames = new(); // i.e A List(count=0)
            // If groupName is null or empty
            if (!String.IsNullOrEmpty(groupId))
            {
                string groupName = TagManager.GetTagsGroupName(groupId);

                if (!String.IsNullOrEmpty(groupName))
                {
                    tagNames = TagsGroupUtil.GetTagsFromGroup(groupName, false);
                }
            }

            return tagNames;
        }
        //======================================================================
        /// <summary>Return a dictionary with all groups, keyed by the group
        /// names as they are written (the alarms engine's form)</summary>
        //======================================================================
        public static Dictionary<string, List<string>> GetAllTagsGroup()
        {
            // Keeps the document names in their listed casing, with only backslashes normalized to
            // forward slashes.
            return GetAllTagsGroup(false);
        }

        //======================================================================
        /// <summary>Return a dictionary with all groups</summary>
        //======================================================================
        public static Dictionary<string, List<string>> GetAllTagsGroup(bool upperDocName)
        {
            Dictionary<string, List<string>> tagsGroup = new();

            // Read once here, because every access to TagsGroupDocs asks the editor for the list
            // again.
            IList<string> tagsGroupDocs = TagsGroupDocs;
            foreach (string tagGroup in tagsGroupDocs)
            {
                // The dictionary key is the listed name with "\" turned into "/", so "Plant\Line1"
                // is keyed as "Plant/Line1". The original name is still used for CreateDocument
                // below.
                string docName = tagGroup.Replace("\\", "/");

                // Names whose document cannot be built as a TagsGroupDocument are left out of the
                // result without any log entry.
                TagsGroupDocument doc = oTagsGroupEditor.CreateDocument(tagGroup) 
                    as TagsGroupDocument;

                if (doc != null)
                {
                    List<string> tags =  new();
                    foreach (TagsGroupItem item in doc.Tags)
                    {
                        // Tag names are always uppercased in the values, even when upperDocName is
                        // false, and empty placeholder rows are skipped.
                        if (!String.IsNullOrEmpty(item.TagName))
                        { tags.Add(item.TagName.ToUpper()); }
                    }

                    // When upperDocName is set, "Plant/Line1" becomes "PLANT/LINE1".
                    // Dictionary.Add then throws if two listed names reduce to the same key, and
                    // the method has no catch to stop that.
                    if (upperDocName)
                    { docName = docName.ToUpper(); }

                    tagsGroup.Add(docName, tags);
                }
            }

            return tagsGroup;
        }

        //======================================================================
        /// <summary>
        /// Populate the tagsGroup dictionary in order to load the group id
        /// using the group name when necessary
        ///</summary>
        //======================================================================
        public static void PopulateTagsGroupDic()
        {
            // Builds a map from document Id to FullNameDocument over all loaded documents and
            // hands it to TagManager.PopulateTagsGroupDic. The map is built from scratch on each
            // call and replaces nothing here itself.
            IList<IDocument> docList = TagsGroupUtil.oTagsGroupEditor.LoadAllDocuments();
            Dictionary<string, string> tagsGroupDic = new();

            using (IEnumerator<IDocument> docEnum = docList.GetEnumerator())
            {
                TagsGroupDocument doc = null;

                while (docEnum.MoveNext())
                {
                    doc = docEnum.Current as TagsGroupDocument;
                    // Documents that are not TagsGroupDocument, or that have a null or empty Id,
                    // are left out of the map.
                    if (doc != null && !String.IsNullOrEmpty(doc.Id))
                    {
                        // When two documents share an Id, the one enumerated last wins. For
                        // example, Id "7" on Line1 and then Line2 maps "7" to Line2's full name.
                        if (!tagsGroupDic.ContainsKey(doc.Id))
                        { tagsGroupDic.Add(doc.Id, doc.FullNameDocument); }
                        else
                        { tagsGroupDic[doc.Id] = doc.FullNameDocument; }
                    }
                }
            }
			
            // Passes the finished map to TagManager. The GetTagsFromGroupId lookup goes through
            // TagManager as well.
            Kernel.Tag.TagManager.PopulateTagsGroupDic(tagsGroupDic);
        }

        //======================================================================
        /// <summary>Return All group documents</summary>
        //======================================================================
        public static IList<string> TagsGroupDocs
        {
            get
            {
                // Asks the editor for the list again on each access, so callers see files added or
                // removed since the last call. GetTagsGroupDocument reads this once per lookup.
                return TagsGroupUtil.oTagsGroupEditor.GetAllDocuments();
            }
        }

        //======================================================================
        /// <summary>Return a alarm notification info for the group</summary>
        /// <param name="groupName">TagsGroup file name</param>
        //======================================================================
        public static List<AlarmNotificationItem> GetNotificationInfo(string groupName)
        {
            // Returns null, not an empty list, for an empty group name or an unknown group, and
            // logs an ERROR in both cases. An empty list means the group exists but has no
            // notification entries.
            if (String.IsNullOrEmpty(groupName))
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_EmptyTagsGroup,
                    "SVTags.GetNotificationInfo"
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return null;
            }

            // The lookup ignores extension and case, matching the tag-list methods above.
            TagsGroupDocument doc = GetTagsGroupDocument(groupName);
            if (doc == null)
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_InvalidTagsGroup,
                    "SVTags.GetNotificationInfo",
                    groupName
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return null;
            }

            // The returned list is a new list, so adding or removing entries in it does not change
            // the document's AlarmNotificationItems.
            List<AlarmNotificationItem> notificationInfo = 
                new List<AlarmNotificationItem>();

            foreach (AlarmNotificationItem notification in doc.AlarmNotification.AlarmNotificationItems)
            {
                notificationInfo.Add(notification);
            }

            return notificationInfo;
        }

        //======================================================================
        /// <summary>Return a alarm notification info for the group</summary>
        /// <param name="groupName">TagsGroup file name</param>
        //======================================================================
        public static AlarmNotificationItem GetNotificationInfo(
            string groupName, 
            string notificationAlias
        )
        {
            AlarmNotificationItem notificationAlarmItem = null;

            // Looks up one notification entry by alias. Each failure returns null after an ERROR
            // log, in this order: empty group name, empty alias, unknown group, no matching alias.
            if (String.IsNullOrEmpty(groupName))
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_EmptyTagsGroup,
                    "SVTags.GetNotificationInfo"
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return null;
            }

            if (String.IsNullOrEmpty(notificationAlias))
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_EmptyNotification,
                    "SVTags.GetNotificationInfo"
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return null;
            }

            TagsGroupDocument doc = GetTagsGroupDocument(groupName);
            if (doc == null)
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_InvalidTagsGroup,
                    "SVTags.GetNotificationInfo",
                    groupName
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return null;
            }

            // The alias match here ignores case, so "Alarm1" finds "alarm1". CreateNotification
            // and DeleteNotification compare aliases case-sensitively.
            notificationAlarmItem = 
                doc.AlarmNotification.AlarmNotificationItems.FirstOrDefault(
                    notification => 
                    string.Equals(notification.Alias, notificationAlias, StringComparison.OrdinalIgnoreCase));

            // The not-found message is formatted with the group name, not the alias that was
            // requested.
            if (notificationAlarmItem == null)
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_InvalidNotification,
                    "SVTags.GetNotificationInfo",
                    groupName
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);
            }

            return notificationAlarmItem;
        }

        //======================================================================
        /// <summary>Return a alarm notification info for the group as
        /// Dictionary
        /// </summary>
        /// <param name="item">AlarmNotificationItem</param>
        //======================================================================
        public static Dictionary<string, string> AlarmNotificationItemAsDictionary(AlarmNotificationItem item)
        {
            // Flattens an item into string pairs whose keys are the same ones CreateNotification
            // accepts, so the result can be passed back to it. Bool flags become "True" or "False"
            // from bool.ToString(), which bool.TryParse reads back. Email and WhatsApp hold the
            // aliases of the matching NotificationItems joined by ";", for example "ops;night", or
            // "" when there are none. The dictionary ignores key case, and a null item throws.
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "Alias", item.Alias },
                { "LoLo", item.IsLoLo.ToString() },
                { "Lo", item.IsLo.ToString() },
                { "Hi", item.IsHi.ToString() },
                { "HiHi", item.IsHiHi.ToString() },
                { "Deviation", item.IsDeviation.ToString() },
                { "Freeze", item.IsFreeze.ToString() },
                { "True", item.IsTrue.ToString() },
                { "False", item.IsFalse.ToString() },
                { "Email", string.Join(";", item.NotificationItems
                        .Where(notification => notification.NotificationType == NotificationType.Email)
                        .Select(notification => notification.Alias)
                        .ToList())
                },
                { "WhatsApp", string.Join(";", item.NotificationItems
                        .Where(notification => notification.NotificationType == NotificationType.WhatsApp)
                        .Select(notification => notification.Alias)
                        .ToList())
                },
                { "Subject", item.Subject },
                { "Body", item.Body },
                { "IsEnabled", item.IsEnabled }
            };
        }

        //======================================================================
        /// <summary>Return a alarm notification info for the group as
        /// Dictionary
        /// </summary>
        /// <param name="groupName">TagsGroup file name</param>
        //======================================================================
        public static List<Dictionary<string, string>> GetNotificationInfoAsDictionaryList(string groupName)
        {
            // Any failure in GetNotificationInfo, such as an empty or unknown group, comes back as
            // null and is passed on unchanged. An existing group with no entries gives an empty
            // list instead.
            List<AlarmNotificationItem> notificationItems = 
                GetNotificationInfo(groupName);

            // The ERROR is already logged by GetNotificationInfo, so nothing more is written here.
            if (notificationItems == null)
            {
                return null;
            }

            return notificationItems.Select(
                item => AlarmNotificationItemAsDictionary(item)
			).ToList();
        }
        //======================================================================
        /// <summary>Return a alarm notification info for the group and
        /// notification as Dictionary
        /// </summary>
        /// <param name="groupName">TagsGroup file name</param>
        /// <param name="notificationAlias">Notification alias</param>
        //======================================================================
        public static Dictionary<string, string> GetNotificationInfoAsDictionary(
            string groupName, 
            string notificationAlias
        )
        {
            AlarmNotificationItem alarmNotificationItem = null;
            // Null covers each failure of the alias lookup, and each of those is already logged by
            // GetNotificationInfo.
            alarmNotificationItem = GetNotificationInfo(
                groupName, 
                notificationAlias
			);

            if (alarmNotificationItem == null)
            {
                return null;
            }

            return AlarmNotificationItemAsDictionary(alarmNotificationItem);
        }
        //======================================================================
        /// <summary>Create a new alarm notification info for the group</summary>
        /// <param name="groupName">TagsGroup file name</param>
        //======================================================================
        public static int CreateNotification(
            string groupName, 
            string alias, 
            Dictionary<string, string> properties
		)
        {
            // Creates a notification entry, or updates the one whose alias equals alias, from
            // string properties. It then writes the entry back into the document and saves. Return
            // codes are: 0 OK, 1 empty group, 2 empty or blank-replacement alias, 3 unknown group,
            // 4 unknown or unsupported property, 5 bad bool text, 6 unknown email, 7 unknown
            // WhatsApp, 8 duplicated email, 9 duplicated WhatsApp, 10 alias already used. The
            // document is saved only on 0.
            if (String.IsNullOrEmpty(groupName))
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_EmptyTagsGroup,
                    "SVTags.CreateNotification"
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return 1; // Empty Tag Group
            }

            if (String.IsNullOrEmpty(alias))
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_EmptyNotification,
                    "SVTags.CreateNotification"
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return 2; // Invalid Notification
            }

            // Resolving the group ignores extension and case, like every other method here.
            TagsGroupDocument doc = GetTagsGroupDocument(groupName);
            if (doc == null)
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_InvalidTagsGroup,
                    "SVTags.CreateNotification",
                    groupName
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return 3; // Invalid Tag Group
            }


            // This match is exact and case-sensitive. "alarm1" does not update an existing
            // "Alarm1" entry; it goes on to create a second entry.
            AlarmNotificationItem notificationAlarmItem = 
                doc.AlarmNotification.AlarmNotificationItems.Find(
                    alarmNotification => 
                    alarmNotification.Alias == alias);

            // -1 marks a new entry. Otherwise this holds the position where the edited object is
            // written back at the end.
            int alarmNotificationIndex = -1;
            if (notificationAlarmItem == null)
            {
                notificationAlarmItem = new AlarmNotificationItem(alias);
            }
            else
            {
                alarmNotificationIndex = 
                    doc.AlarmNotification
                    .AlarmNotificationItems.IndexOf(notificationAlarmItem);

                // All edits below go to the object returned by Clone. It is placed into the list
                // only after every check has passed, at the end of the method.
                notificationAlarmItem = 
                    (AlarmNotificationItem)notificationAlarmItem.Clone();
            }

            // With null or empty properties, the entry is still stored and saved: a new entry
            // holds only its alias, and an existing one is written back as cloned.
            if (properties != null && properties.Count > 0)
            {
                // A dictionary that does not already use OrdinalIgnoreCase is copied into one, so
                // "alias", "EMAIL" and "hihi" are all recognized. The copy throws if two keys
                // differ only by case, such as "Hi" and "hi". When the caller's dictionary already
                // ignores case, the Remove calls below delete keys from the caller's own
                // dictionary.
                if (properties.Comparer != StringComparer.OrdinalIgnoreCase)
                {
                    properties = new Dictionary<string, string>(
                        properties, 
                        StringComparer.OrdinalIgnoreCase);
                }

                // "Alias" renames the entry. It is handled and removed before the reflection loop,
                // so it is never set as a property.
                if (properties.TryGetValue("Alias", out string newAlias))
                {
                    // An Alias key with a null or empty value is rejected with code 2, even when
                    // the alias argument itself was valid.
                    if (string.IsNullOrEmpty(newAlias))
                    {
                        string msg = string.Format(CultureInfo.CurrentCulture,
                            StringTable.SVTags_EmptyNotification,
                            "SVTags.CreateNotification"
						);

                        RuntimeLogger.Log(
                            LogLevel.MessageSeverity.ERROR, 
                            Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                            msg
						);

                        return 2; // Invalid Notification
                    }

                    // This lookup compares against newAlias; the Alias key is applied to the item
                    // and then removed.
                    AlarmNotificationItem newNotificationAlarmItem =
                        doc.AlarmNotification.AlarmNotificationItems.Find(
                            alarmNotification =>
                            alarmNotification.Alias == newAlias);

                    // Position comparison: a match is a duplicate only when it is not the stored
                    // original that the clone will replace.
                    if (newNotificationAlarmItem != null
                        && doc.AlarmNotification.AlarmNotificationItems.IndexOf(
                            newNotificationAlarmItem) != alarmNotificationIndex
                    )
                    {
                        string msg = string.Format(CultureInfo.CurrentCulture,
                            StringTable.SVTags_DuplicatedNotification, 
                            "SVTags.CreateNotification",
                            newAlias
						);

                        RuntimeLogger.Log(
                            LogLevel.MessageSeverity.ERROR, 
                            Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                            msg
						);

                        return 10;
                    }

                    // Removing the key here keeps the reflection loop from applying Alias a second
                    // time.
                    notificationAlarmItem.Alias = newAlias;
                    properties.Remove("Alias");
                }

                if (properties.TryGetValue(
                    "WhatsApp", 
                    out string whatsApp
                ))
                {
                    // Every existing WhatsApp entry is cleared first, so the value replaces the
                    // list and does not add to it. A value of "" or "  " therefore leaves no
                    // WhatsApp recipients.
                    foreach (NotificationItem notification in 
                        notificationAlarmItem.NotificationItems.Where(
                        notification => notification.NotificationType 
                            == NotificationType.WhatsApp).ToList())
                    {
                        notificationAlarmItem.NotificationItems.Remove(
                            notification);
                    }

                    // Only non-blank text is split. Blank text stops after the clearing step
                    // above.
                    if (whatsApp.Trim() != "")
                    {
                        // Each segment is trimmed and handled in order. "a; b" gives "a" and then
                        // "b". A failure on a later segment returns at once and leaves the earlier
                        // segments added only to the clone, which is never stored.
                        foreach (string newItem in whatsApp.Split(";"))
                        {
                            string value = newItem.Trim();
                            // Each alias must exist among the project's WhatsApp settings,
                            // compared ignoring case. Otherwise the method returns 7.
                            if (ConfigSuite.ProjectSettings
                                .ProjectSettingsHandler.WhatsApps
                                .FirstOrDefault(
                                    w => 
                                    string.Equals(
                                        w.Alias, 
                                        value, 
                                        StringComparison.OrdinalIgnoreCase)
								) == null
                            )
                            {
                                string msg = string.Format(
                                    CultureInfo.CurrentCulture,
                                    StringTable.SVTags_InvalidWhatsApp,
                                    "SVTags.CreateNotification",
                                    value
								);

                                RuntimeLogger.Log(
                                    LogLevel.MessageSeverity.ERROR, 
                                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                                    msg
								);

                                return 7; // Invalid WhatsApp
                            }

                            // This duplicate check is case-sensitive and covers every remaining
                            // notification item, including email ones. So "a;a" fails with 9, and
                            // so does a WhatsApp alias equal to an email alias already on the
                            // entry.
                            if (notificationAlarmItem.NotificationItems
                                .FirstOrDefault(
                                    item => 
                                    item.Alias == value
								) != null
                            )
                            {
                                string msg = string.Format(
                                    CultureInfo.CurrentCulture,
                                    StringTable.SVTags_DuplicatedWhatsApp,
                                    "SVTags.CreateNotification",
                                    value
								);

                                RuntimeLogger.Log(
                                    LogLevel.MessageSeverity.ERROR, 
                                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                                    msg
								);

                                return 9; // Duplicated WhatsApp
                            }

                            // The second argument is false here and true in the email branch; it
                            // is the only difference between the two AddItem calls.
                            notificationAlarmItem.AddItem(value, false);
                        }
                    }

                    // The key is removed so that the reflection loop does not look for a
                    // "WhatsApp" property.
                    properties.Remove("WhatsApp");
                }

                // Same replace-then-validate pattern as WhatsApp, with codes 6 (unknown in the
                // project's email settings) and 8 (duplicate) instead of 7 and 9.
                if (properties.TryGetValue("Email", out string email))
                {
                    // A null Email value skips this block and keeps its key. The reflection loop
                    // then reaches it under the mapped name IsEmail.
                    if (email != null)
                    {
                        foreach (NotificationItem notification in 
                            notificationAlarmItem.NotificationItems.Where(
                            notification => notification.NotificationType
                                == NotificationType.Email).ToList())
                        {
                            notificationAlarmItem.NotificationItems.Remove(
                                notification);
                        }

                        if (email.Trim() != "")
                        {
                            // Segments are trimmed and checked one by one. "ops; night" adds "ops"
                            // and then "night".
                            foreach (string newItem in email.Split(";"))
                            {
                                string value = newItem.Trim();
                                if (ConfigSuite.ProjectSettings
                                    .ProjectSettingsHandler.Emails
                                    .FirstOrDefault(
                                        e =>
                                        string.Equals(
                                            e.Alias,
                                            value,
                                            StringComparison
                                            .OrdinalIgnoreCase)
                                    ) == null
                                )
                                {
                                    string msg = string.Format(
                                        CultureInfo.CurrentCulture,
                                        StringTable.SVTags_InvalidEmail,
                                        "SVTags.CreateNotification",
                                        value
                                    );

                                    RuntimeLogger.Log(
                                        LogLevel.MessageSeverity.ERROR,
                                        Kernel.Messages.RuntimeSource.AT_SVTAGS,
                                        msg
                                    );

                                    return 6; // Invalid Email
                                }

                                // Case-sensitive check against all items still on the entry,
                                // including WhatsApp ones added above.
                                if (notificationAlarmItem.NotificationItems
                                    .FirstOrDefault(
                                        item =>
                                        item.Alias == value
                                    ) != null
                                )
                                {
                                    string msg = string.Format(
                                        CultureInfo.CurrentCulture,
                                        StringTable.SVTags_DuplicatedEmail,
                                        "SVTags.CreateNotification",
                                        value
                                    );

                                    RuntimeLogger.Log(
                                        LogLevel.MessageSeverity.ERROR,
                                        Kernel.Messages.RuntimeSource.AT_SVTAGS,
                                        msg
                                    );

                                    return 8; // Duplicated Email
                                }

                                notificationAlarmItem.AddItem(value, true);
                            }
                        }

                        // Removed only inside the non-null branch, matching the null case
                        // described above.
                        properties.Remove("Email");
                    }
                }

                // Maps the short flag keys used by AlarmNotificationItemAsDictionary to property
                // names. For example, "hihi" finds "IsHiHi" because this table ignores case. Keys
                // not in the table, such as "Subject", "Body" or "IsEnabled", are used as property
                // names unchanged.
                var dic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase){
                    { "LoLo", "IsLoLo" },
                    { "Lo", "IsLo" },
                    { "Hi", "IsHi" },
                    { "HiHi", "IsHiHi" },
                    { "Deviation", "IsDeviation" },
                    { "Freeze", "IsFreeze" },
                    { "True", "IsTrue" },
                    { "False", "IsFalse" },
                    { "Email", "IsEmail" }
                };

                // IgnoreCase together with Instance and Public means "subject" still finds a
                // public instance property named Subject.
                var flags = 
                    BindingFlags.IgnoreCase | 
                    BindingFlags.Instance | 
                    BindingFlags.Public;

                // Properties are applied in the dictionary's enumeration order. The first bad key
                // or value returns at once, and the remaining keys are not checked.
                foreach (var property in properties)
                {
                    string name = dic.TryGetValue(
                        property.Key, 
                        out var value) 
                        ? value 
                        : property.Key;

                    // A name that maps to no public instance property returns 4. For example,
                    // "Colour" fails here because it is neither in the table nor a property name.
                    var pi = notificationAlarmItem.GetType().GetProperty(
                        name,
                        flags
                    );

                    if (pi == null)
                    {
                        string msg = string.Format(CultureInfo.CurrentCulture,
                            StringTable.SVTags_InvalidProperty,
                            "SVTags.CreateNotification",
                            name
						);

                        RuntimeLogger.Log(
                            LogLevel.MessageSeverity.ERROR, 
                            Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                            msg
						);

                        return 4; // Invalid Property
                    }

                    // Only string and bool properties can be set. A string value is assigned as
                    // given, including null or "".
                    if (pi.PropertyType == typeof(string))
                    {
                        pi.SetValue(notificationAlarmItem, property.Value);
                    }
                    else if (pi.PropertyType == typeof(bool))
                    {
                        // bool.TryParse accepts "true" or "False" in any casing, with surrounding
                        // spaces. It rejects "1", "yes" and null, which return 5.
                        if (!bool.TryParse(
                                property.Value, 
                                out bool valueBool)
						)
                        {
                            string msg = string.Format(
                                CultureInfo.CurrentCulture,
                                StringTable.SVTags_InvalidPropertyValue,
                                "SVTags.CreateNotification",
                                name
							);

                            RuntimeLogger.Log(
                                LogLevel.MessageSeverity.ERROR, 
                                Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                                msg
							);

                            return 5; // Invalid Property value
                        }

                        pi.SetValue(notificationAlarmItem, valueBool);
                    }
                    else
                    {
                        // A property that exists but is neither string nor bool is rejected with
                        // code 4, the same code as an unknown name.
                        string msg = string.Format(CultureInfo.CurrentCulture,
                            StringTable.SVTags_InvalidProperty,
                            "SVTags.CreateNotification",
                            name
						);

                        RuntimeLogger.Log(
                            LogLevel.MessageSeverity.ERROR, 
                            Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                            msg
						);

                        return 4; // Invalid Property
                    }
                }
            }

            // A new entry is appended. An existing one is replaced in place at the index recorded
            // before cloning, so its position in the list is kept.
            if (alarmNotificationIndex == -1)
            {
                doc.AlarmNotification.AlarmNotificationItems.Add(
                    notificationAlarmItem);
            }
            else
            {
                doc.AlarmNotification.AlarmNotificationItems[alarmNotificationIndex]
                    = 
                    notificationAlarmItem;
            }

            // The only save in this method, reached after every validation has passed.
            doc.Save();

            return 0; // OK
        }

        //======================================================================
        /// <summary>Delete alarm notification info for the group</summary>
        /// <param name="groupName">TagsGroup file name</param>
        //======================================================================
        public static int DeleteNotification(
            string groupName, 
            string alias
        )
        {
            // Removes the first entry whose alias equals alias exactly (case-sensitive) and saves.
            // It returns 1 for an empty group name, 2 for an empty alias, 3 for an unknown group,
            // 4 for no matching alias, and 0 when the entry is removed.
            if (String.IsNullOrEmpty(groupName))
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_EmptyTagsGroup,
                    "SVTags.DeleteNotification"
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return 1; // Empty Tag Group
            }

            if (String.IsNullOrEmpty(alias))
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_EmptyNotification,
                    "SVTags.DeleteNotification"
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return 2; // Invalid Notification
            }

            TagsGroupDocument doc = GetTagsGroupDocument(groupName);
            if (doc == null)
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_InvalidTagsGroup,
                    "SVTags.DeleteNotification",
                    groupName
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);

                return 3; // Invalid Tag Group
            }


            // Unlike GetNotificationInfo, this match does not ignore case, so "alarm1" does not
            // delete "Alarm1" and returns 4.
            AlarmNotificationItem notificationAlarmItem =
                doc.AlarmNotification.AlarmNotificationItems.FirstOrDefault(
                    alarmNotification =>
                    alarmNotification.Alias == alias);

            if (notificationAlarmItem == null)
            {
                string msg = string.Format(CultureInfo.CurrentCulture,
                    StringTable.SVTags_InvalidNotification,
                    "SVTags.DeleteNotification",
                    groupName
				);

                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.ERROR, 
                    Kernel.Messages.RuntimeSource.AT_SVTAGS, 
                    msg
				);
                return 4; // InvalidAlarmNotification 
            }
            // Only the first match is removed. A second entry with the same alias, which the
            // case-sensitive check in CreateNotification can allow, stays in the list.
            doc.AlarmNotification.AlarmNotificationItems.Remove(
                notificationAlarmItem);

            doc.Save();

            return 0; // OK
        }

        //======================================================================
        /// <summary>Returns the group document matching the given file name
        /// or full name</summary>
        /// <param name="docPath">TagsGroup file Path</param>
        //======================================================================
        public static TagsGroupDocument GetTagsGroupDocument(string docPath)
        {
            // A null or empty name returns null before the document list is read. Callers treat
            // that the same as an unknown group.
            if (String.IsNullOrEmpty(docPath))
                return null;


            // Everything from the first dot onward is cut off. "Line1.ext" becomes "Line1", and
            // "Plant/Line1.ext" becomes "Plant/Line1". A name with a dot inside it, such as
            // "Area.North", is cut to "Area" as well.
            docPath = docPath.Split('.')[0]; // Remove extension

            // The enumerator is disposed in the finally block below, so it is released on an early
            // return and on exceptions too.
            IEnumerator<string> tgDocEnum = TagsGroupUtil.TagsGroupDocs.GetEnumerator();

            try
            {
                TagsGroupDocument doc = null;

                // Listed documents are checked in order. The first one that matches is returned
                // and no later entries are looked at.
                while (tgDocEnum.MoveNext())
                {
                    string docName = tgDocEnum.Current;
                    // Backslashes become forward slashes so that the last-segment split and the
                    // full-name comparison work with either separator.
                    string fileName = docName.Replace("\\", "/");

                    // Only the last path segment is kept as the bare file name. "Plant/Line1"
                    // becomes "Line1".
                    if (fileName.Contains("/"))
                    {
                        fileName = fileName.Split('/')[fileName.Split('/').Length - 1];
                    }

                    // Searching by file name, then by full name, ignoring extension
                    if (!fileName.Equals(
                            docPath, StringComparison.CurrentCultureIgnoreCase)
                        && !(docName.Replace("\\", "/")).Equals(
                            docPath.Replace("\\", "/"), 
                            StringComparison.CurrentCultureIgnoreCase)
                    )
                    {
                        continue;
                    }

                    // CreateDocument receives the name exactly as listed, not the normalized form.
                    // If the result is not a TagsGroupDocument, null is returned even though a
                    // name matched.
                    doc = oTagsGroupEditor.CreateDocument(docName) 
                        as TagsGroupDocument;

                    // The loop stops at the first name match, even if its document came back null.
                    break;
                }

                return doc;
            }
            finally
			{
                // The null check guards Dispose. If the list was empty, MoveNext returned false at
                // once and doc stayed null.
                if (tgDocEnum != null)
                {
                    tgDocEnum.Dispose();
				}
			}
        }
    }
}
