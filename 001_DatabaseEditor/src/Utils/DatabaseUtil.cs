/*
 * Creates and edits database configuration documents under Paths.DatabasePath, where each channel
 * folder holds a channel ".chnl" document plus database documents saved with the editor's
 * extension. CreateDatabase normalizes the name and gets or creates the channel. It refuses a
 * second database in an existing channel, then creates or updates the document and copies its
 * connection settings into the channel document. CreateTableQuery stores a query on the channel
 * document named by the first path segment. AppendTagsToDatabase and RemoveTagsFromDatabase
 * rewrite runtime tags' communication URIs toward or away from the document's group, then save
 * each affected root tag manager once. The public methods share one static DBEditor; they catch
 * exceptions raised in their bodies, log them through RuntimeLogger and return false.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ConfigSuite;
using System.IO;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace DatabaseEditor.Utils
{
    /// <summary>
    /// Class with util methods to manipulate databases.
    /// </summary>
    public class DatabaseUtil
    {
        /// <summary>
        /// Shared editor used to create and load the database documents.
        /// </summary>
        private static readonly DBEditor theEditor;
        /// <summary>
        /// Returns all documents from path.
        /// </summary>
        public static IList<string> DBDocs
        {
            // Each read asks the shared editor for its list again; nothing is cached in this
            // class, so the result reflects the documents at the moment of the call.
            get
            {
                return DatabaseUtil.theEditor.GetAllDocuments();
            }
        }
        /// <summary>
        /// Static constructor
        /// </summary>
        static DatabaseUtil()
        {
            // Every document opened, created or listed here goes through this one editor, and
            // every database file path is built from its Extention, so lookups and saves agree on
            // the file name.
            DatabaseUtil.theEditor = new DBEditor();
        }
        /// <summary>
        /// Create a new database.
        /// </summary>
        /// <param name="channelName">Channel name. When null or empty, the next free channel name is used.</param>
        /// <param name="docName">Document name. Cannot be an empty string or null.</param>
        /// <param name="connectionItem">ODBC connection item.</param>
        /// <param name="action">Action of the document. Values outside 0..2 are replaced by 2.</param>
        /// <param name="retryInterval">Every time the database connection is lost, the runtime will try to reestablish the connection in milliseconds.</param>
        /// <param name="timeout">Connection timeout in milliseconds.</param>
        /// <returns>true for success. false for failure.</returns>
        public static bool CreateDatabase(string channelName, string docName, string connectionItem, int action, int retryInterval, int timeout)
        {
            // Stays false unless every step below completes; early validation failures and
            // exceptions return false directly instead of going through it.
            bool flag = false;
            try
            {
                if (!string.IsNullOrEmpty(docName))
                {
                    // Runs before Path.Combine and before any split, because later code splits and
                    // compares on Path.DirectorySeparatorChar; for example "Area/Plant" becomes
                    // "Area\Plant" on Windows.
                    DatabaseUtil.NormalizePathSeparators(ref docName);
                    if (string.IsNullOrEmpty(channelName))
                    {
                        // An omitted channel name is replaced by the next free SVDatabase channel
                        // name, so each call without a channel starts a new channel.
                        channelName = DeviceHelper.GetNextChannelName(ServerType.SVDatabase, null);
                    }
                    // From here docName is channel-relative: channel "Chan1" and name "Plant" give
                    // "Chan1\Plant" on Windows. The lookup, the validation and the saved path all
                    // use this combined form.
                    docName = Path.Combine(channelName, docName);
                    bool flag1 = false;
                    // Creates the channel folder and ".chnl" file when they are missing, and this
                    // happens before the name is validated, so a name rejected further down still
                    // leaves a newly created channel on disk.
                    DBDocument channelDocument = DatabaseUtil.GetOrCreateChannelDocument(channelName, out flag1);
                    // A channel that already existed may hold at most one database. When any other
                    // *.db file is found under its folder, creation is refused; docName's own file
                    // does not count, so an existing database is updated.
                    if (!flag1)
                    {
                        // Only reached for a channel that already existed; a channel created by
                        // the call above has no other database in it yet.
                        string str1 = Path.Combine(Paths.DatabasePath, channelName);
                        if (Directory.Exists(str1))
                        {
                            // The search is recursive, so a database in any subfolder of the
                            // channel also blocks creation.
                            string[] files = Directory.GetFiles(str1, "*.db", SearchOption.AllDirectories);
                            // Built the same way GetDocument and the new-document branch build the
                            // path. Both sides go through GetFullPath and are compared ignoring
                            // case, so relative forms and letter case do not stop the file from
                            // matching itself.
                            string ownFile = Path.GetFullPath(string.Concat(Paths.DatabasePath, docName, ".", DatabaseUtil.theEditor.Extention));
                            if (files != null && files.Any(file => !string.Equals(Path.GetFullPath(file), ownFile, StringComparison.OrdinalIgnoreCase)))
                            {
                                string str = string.Format(StringTable.Channel_CannotSave_MoreThanOne, ServerType.SVDatabase);
                                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Channel, str);
                                return false;
                            }
                        }
                    }
                    bool isExisting = true;
                    // A null result means no file exists yet at the built path, and a new document
                    // is created below; an existing document is updated in place and its name is
                    // not validated again.
                    DBDocument dBDocument = DatabaseUtil.GetDocument(docName);
                    if (dBDocument == null)
                    {
                        // Every separator-delimited segment is checked, so the channel name is
                        // validated here as well as the document name.
                        if (!DatabaseUtil.IsValidDatabaseName(docName))
                        {
                            return false;
                        }
                        dBDocument = new DBDocument()
                        {
                            Editor = DatabaseUtil.theEditor,
                            Path = string.Concat(Paths.DatabasePath, docName, ".", DatabaseUtil.theEditor.Extention)
                        };
                        isExisting = false;
                    }
                    dBDocument.ConnectionItem = connectionItem;
                    // Out-of-range values are corrected instead of rejected: for example action 5
                    // or -1 logs a warning and is stored as 2.
                    if (action < 0 || action > 2)
                    {
                        string str2 = string.Format(StringTable.SVDatabase_CreateDatabase_WrongAction, action, docName);
                        RuntimeLogger.Log(MessageSeverity.Warn, RuntimeSource.SVDatabase, str2);
                        action = 2;
                    }
                    dBDocument.Action = (Actions)action;
                    dBDocument.RetryInterval = retryInterval;
                    dBDocument.TimeOut = timeout;
                    // Called only after ConnectionItem, Action, RetryInterval and TimeOut are all
                    // assigned.
                    dBDocument.UpdateConnectionItem(true);
                    // The "as" cast in the helper can yield null. Otherwise the channel document
                    // receives the same four settings and is saved before the database document,
                    // so if the database save throws, the channel keeps the new settings.
                    if (channelDocument != null)
                    {
                        channelDocument.ConnectionItem = connectionItem;
                        channelDocument.Action = (Actions)action;
                        channelDocument.RetryInterval = retryInterval;
                        channelDocument.TimeOut = timeout;
                        channelDocument.UpdateConnectionItem(true);
                        channelDocument.Save();
                    }
                    // An existing document is saved in place. A new one is written with SaveAs
                    // under its last name segment: "Chan1\Sub\Plant" saves as "Plant" in the
                    // folder of its Path, and that folder is created first when it is missing.
                    if (isExisting)
                    {
                        dBDocument.Save();
                    }
                    else
                    {
                        string fileName = Path.GetFileName(docName);
                        string str3 = Path.GetDirectoryName(dBDocument.Path);
                        if (Directory.Exists(str3))
                        {
                            dBDocument.SaveAs(fileName);
                        }
                        else
                        {
                            Directory.CreateDirectory(str3);
                            dBDocument.SaveAs(fileName);
                        }
                    }
                    // Success is only logged, and flag only set, after both documents have been
                    // saved.
                    string str5 = string.Format(StringTable.SVDatabase_CreateDatabase_Debug, docName);
                    RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.SVDatabase, str5);
                    flag = true;
                }
                else
                {
                    // An empty name is rejected before any channel lookup or creation, so nothing
                    // on disk changes.
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, StringTable.SVDatabase_CreateDatabase_NameNullOrEmpty);
                    return false;
                }
            }
            catch (Exception exception)
            {
                string str4 = string.Format(StringTable.SVDatabase_Exception, "SVDatabase.CreateDatabase", exception.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str4);
                return false;
            }
            return flag;
        }

        /// <summary>
        /// Creates the table query
        /// </summary>
        /// <param name="docName">Document name.</param>
        /// <param name="queryName">Query name.</param>
        /// <param name="tableName">Table name.</param>
        /// <param name="key">Column name for the tag.</param>
        /// <param name="value">Column name for the item value.</param>
        /// <param name="ts">Column name for the item timestamp.</param>
        /// <param name="quality">Column name for the item quality.</param>
        /// <returns>True in case of success.</returns>
        public static bool CreateTableQuery(string docName, string queryName, string tableName, string key, string value, string ts, string quality)
        {
            string str;
            Dictionary<string, DBQuery> queries;
            DBQuery item;
            try
            {
                // Required arguments are checked in order (docName, queryName, tableName, key,
                // value); only the first empty one is reported. ts and quality may be empty.
                if (string.IsNullOrEmpty(docName))
                {
                    string str1 = string.Format(StringTable.SVDatabase_EmptyDocName, "SVDatabase.CreateTableQuery");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str1);
                    return false;
                }
                else if (string.IsNullOrEmpty(queryName))
                {
                    string str2 = string.Format(StringTable.SVDatabase_CreateTableQuery_EmptyParam, "queryName");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str2);
                    return false;
                }
                else if (string.IsNullOrEmpty(tableName))
                {
                    string str3 = string.Format(StringTable.SVDatabase_CreateTableQuery_EmptyParam, "tableName");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str3);
                    return false;
                }
                else if (string.IsNullOrEmpty(key))
                {
                    string str4 = string.Format(StringTable.SVDatabase_CreateTableQuery_EmptyParam, "key");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str4);
                    return false;
                }
                else if (string.IsNullOrEmpty(value))
                {
                    string str5 = string.Format(StringTable.SVDatabase_CreateTableQuery_EmptyParam, "value");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str5);
                    return false;
                }
                else
                {
                    DatabaseUtil.NormalizePathSeparators(ref docName);
                    // The database document only has to exist; the query itself is stored on the
                    // channel document, not on this one.
                    if (DatabaseUtil.GetDocument(docName) == null)
                    {
                        string str8 = string.Format(StringTable.SVDatabase_CreateTableQuery_NoDocument, docName);
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str8);
                        return false;
                    }
                    // The channel is the first path segment: "Chan1\Plant" gives "Chan1".
                    string str6 = docName.Split(Path.DirectorySeparatorChar)[0];
                    DBDocument dBDocument = DatabaseUtil.GetChannelDocument(str6);
                    if (dBDocument == null)
                    {
                        string str7 = string.Format(StringTable.SVDatabase_CreateTableQuery_NoChannel, str6);
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str7);
                        return false;
                    }
                    else
                    {
                        // Queries are keyed by name. A new name adds a query, and an existing name
                        // reuses that query and overwrites its settings, so repeating the call
                        // with the same arguments gives the same configuration.
                        queries = dBDocument.Queries;
                        if (!queries.ContainsKey(queryName))
                        {
                            item = new DBQuery(dBDocument)
                            {
                                Name = queryName
                            };
                            queries.Add(queryName, item);
                        }
                        else
                        {
                            item = queries[queryName];
                        }
                        item.IsTableQuery = true;
                        item.Table = tableName;
                        item.ConfigColumn1 = key;
                        item.ConfigColumn2 = value;
                        // Columns 3 and 4 are only written when given, so an existing query keeps
                        // its earlier timestamp and quality columns when ts or quality is left
                        // empty.
                        if (!string.IsNullOrEmpty(ts))
                        {
                            item.ConfigColumn3 = ts;
                        }
                        if (!string.IsNullOrEmpty(quality))
                        {
                            item.ConfigColumn4 = quality;
                        }
                        // Each property is assigned its own current value, which runs its setter
                        // once more after the table and column fields above have been set.
                        item.SQLQuery = item.SQLQuery;
                        item.SQLUpdate = item.SQLUpdate;
                        // These values are fixed and overwrite whatever an existing query held.
                        item.EnableQuery = "TRUE";
                        item.SimultaneousUpdates = 1;
                        item.PoolingRate = 1000;
                        // Only the channel document is saved; the database document named by
                        // docName is not modified.
                        dBDocument.Save();
                        str = string.Format(StringTable.SVDatabase_CreateTableQuery_Debug, queryName, str6);
                        RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.SVDatabase, str);
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                string str9 = string.Format(StringTable.SVDatabase_Exception, "SVDatabase.CreateTableQuery", exception.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str9);
                return false;
            }
        }

        /// <summary>
        /// Appends the tags to database.
        /// </summary>
        /// <param name="docName">Name of the document.</param>
        /// <param name="tags">The tags.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public static bool AppendTagsToDatabase(string docName, Dictionary<string, string> tags)
        {
            bool flag;
            try
            {
                // A null or empty tag dictionary is treated like a missing name: one error is
                // logged and nothing is changed.
                if (string.IsNullOrEmpty(docName) || tags == null || tags.Count == 0)
                {
                    string str1 = string.Format(StringTable.SVDatabase_InvalidParameter, "SVDatabase.AppendTagsToDatabase");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str1);
                    flag = false;
                }
                else
                {
                    DatabaseUtil.NormalizePathSeparators(ref docName);
                    DBDocument dBDocument = DatabaseUtil.GetDocument(docName);
                    if (dBDocument == null)
                    {
                        string str2 = string.Format(StringTable.SVDatabase_AppendTagsToDatabase_NoDocument, docName);
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str2);
                        flag = false;
                    }
                    else
                    {
                        // Computed once per call and shared by every tag; on Windows its letter
                        // case can come from the editor's document list.
                        string str3 = DatabaseUtil.GetDocumentGroupPath(dBDocument);
                        List<TagManager> tagManagers = new List<TagManager>();
                        foreach (KeyValuePair<string, string> tag in tags)
                        {
                            string key = tag.Key;
                            ITag runtimeTagFromTagName = TagManager.GetRuntimeTagFromTagName(key) as ITag;
                            // Unknown and dummy tags are warned about and skipped; they do not
                            // fail the call on their own.
                            if (runtimeTagFromTagName == null || TagManager.IsDummyTag(runtimeTagFromTagName))
                            {
                                string str4 = string.Format(StringTable.SVDatabase_AppendTagsToDatabase_NoTag, key, docName);
                                RuntimeLogger.Log(MessageSeverity.Warn, RuntimeSource.SVDatabase, str4);
                            }
                            else
                            {
                                string server = runtimeTagFromTagName.CommUri.Server;
                                if (!string.IsNullOrEmpty(server))
                                {
                                    // A tag that already has a server is skipped unless that
                                    // server is SVAlarms (compared ignoring case). This includes
                                    // tags already bound to SVDatabase. Tags with an empty server
                                    // are bound.
                                    if (server.ToUpper() != ServerType.SVAlarms.ToString().ToUpper())
                                    {
                                        string str5 = string.Format(StringTable.SVDatabase_AppendTagsToDatabase_TagInUse, key, docName);
                                        RuntimeLogger.Log(MessageSeverity.Warn, RuntimeSource.SVDatabase, str5);
                                        continue;
                                    }
                                }
                                // The dictionary value becomes the item column name; a null value
                                // becomes an empty item.
                                CommURI commURI = new CommURI()
                                {
                                    Server = ServerType.SVDatabase.ToString(),
                                    Group = str3,
                                    Item = tag.Value ?? string.Empty
                                };
                                // This changes the tag in memory only; it is persisted when its
                                // root manager is saved after the loop.
                                runtimeTagFromTagName.Comm.Value = commURI.Uri;
                                // The walk climbs to the top-level manager, so tags from the same
                                // tree share one entry; three tags under one root cause one Save.
                                TagManager parent = runtimeTagFromTagName.GetParent();
                                while (parent != null && parent.GetParent() != null)
                                {
                                    parent = parent.GetParent();
                                }
                                // A rebound tag with no parent adds no manager, so its change is
                                // not saved here and does not count toward success.
                                if (parent != null && !tagManagers.Contains(parent))
                                {
                                    tagManagers.Add(parent);
                                }
                                string str6 = string.Format(StringTable.SVDatabase_AppendTagsToDatabase_Debug, key, docName);
                                RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.SVDatabase, str6);
                            }
                        }
                        // False when no tag was rebound, even if every entry was only skipped with
                        // a warning.
                        if (tagManagers.Count <= 0)
                        {
                            string str7 = string.Format(StringTable.SVDatabase_AppendTagsToDatabase_NoTagsAdded, docName);
                            RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str7);
                            flag = false;
                        }
                        else
                        {
                            // All managers are saved only after every tag is processed; if one
                            // Save throws, the catch returns false and later managers are not
                            // saved.
                            foreach (TagManager tagManager in tagManagers)
                            {
                                tagManager.Save();
                            }
                            flag = true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                string str8 = string.Format(StringTable.SVDatabase_Exception, "SVDatabase.AppendTagsToDatabase", exception.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str8);
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Removes the tags from database.
        /// </summary>
        /// <param name="docName">Name of the document.</param>
        /// <param name="tags">The tags.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool RemoveTagsFromDatabase(string docName, List<string> tags)
        {
            bool flag;
            try
            {
                if (string.IsNullOrEmpty(docName) || tags == null || tags.Count == 0)
                {
                    string str1 = string.Format(StringTable.SVDatabase_InvalidParameter, "SVDatabase.RemoveTagsFromDatabase");
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str1);
                    flag = false;
                }
                else
                {
                    DatabaseUtil.NormalizePathSeparators(ref docName);
                    DBDocument dBDocument = DatabaseUtil.GetDocument(docName);
                    if (dBDocument == null)
                    {
                        string str2 = string.Format(StringTable.SVDatabase_RemoveTagsFromDatabase_NoDocument, docName);
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str2);
                        flag = false;
                    }
                    else
                    {
                        // The group is taken from GetGroupName, and IsBoundToGroup compares
                        // against it.
                        string str3 = DatabaseUtil.GetGroupName(dBDocument);
                        List<TagManager> tagManagers = new List<TagManager>();
                        foreach (string tag in tags)
                        {
                            // A null entry gets no lookup and is reported with the same warning as
                            // an unknown tag.
                            ITag runtimeTagFromTagName = (tag == null ? null : TagManager.GetRuntimeTagFromTagName(tag)) as ITag;
                            if (runtimeTagFromTagName == null || TagManager.IsDummyTag(runtimeTagFromTagName))
                            {
                                string str4 = string.Format(StringTable.SVDatabase_RemoveTagsFromDatabase_NoTag, tag, docName);
                                RuntimeLogger.Log(MessageSeverity.Warn, RuntimeSource.SVDatabase, str4);
                            }
                            else
                            {
                                string server = runtimeTagFromTagName.CommUri.Server;
                                // A null group counts as not bound and IsBoundToGroup is not
                                // called, since that method reads Group without a null check.
                                bool group = runtimeTagFromTagName.CommUri.Group != null && DatabaseUtil.IsBoundToGroup(runtimeTagFromTagName, str3);
                                // A tag is unbound only when its server is SVDatabase and its
                                // group matches this document's group. Tags bound to another
                                // database group are left untouched and logged as a warning.
                                // A tag with no server or no group is treated as not configured.
                                if (string.IsNullOrEmpty(server) || server.ToUpper() != ServerType.SVDatabase.ToString().ToUpper() || !group)
                                {
                                    string str5 = string.Format(StringTable.SVDatabase_RemoveTagsFromDatabase_TagNotConfig, tag, docName);
                                    RuntimeLogger.Log(MessageSeverity.Warn, RuntimeSource.SVDatabase, str5);
                                }
                                else
                                {
                                    // An empty URI replaces the binding, detaching the tag from
                                    // any server, group and item.
                                    CommURI commURI = new CommURI("");
                                    runtimeTagFromTagName.Comm.Value = commURI.Uri;
                                    // Same root-manager collection as in AppendTagsToDatabase, so
                                    // each tree is saved once after the loop.
                                    TagManager parent = runtimeTagFromTagName.GetParent();
                                    while (parent != null && parent.GetParent() != null)
                                    {
                                        parent = parent.GetParent();
                                    }
                                    if (parent != null && !tagManagers.Contains(parent))
                                    {
                                        tagManagers.Add(parent);
                                    }
                                    string str6 = string.Format(StringTable.SVDatabase_RemoveTagsFromDatabase_Debug, tag, docName);
                                    RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.SVDatabase, str6);
                                }
                            }
                        }
                        // False when no tag matched this document's group, even though other tags
                        // were only warned about.
                        if (tagManagers.Count <= 0)
                        {
                            string str7 = string.Format(StringTable.SVDatabase_RemoveTagsFromDatabase_NoTagsRemoved, docName);
                            RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str7);
                            flag = false;
                        }
                        else
                        {
                            foreach (TagManager tagManager in tagManagers)
                            {
                                tagManager.Save();
                            }
                            flag = true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                string str8 = string.Format(StringTable.SVDatabase_Exception, "SVDatabase.RemoveTagsFromDatabase", exception.Message);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, str8);
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Replaces the foreign path separator with the OS path separator char.
        /// </summary>
        /// <param name="docName">Document name.</param>
        private static void NormalizePathSeparators(ref string docName)
        {
            // Only the foreign one of '/' and '\\' is replaced; on a platform whose separator is
            // neither, the name is returned unchanged. The caller must pass a non-null name, since
            // Replace is called on it.
            char directorySeparatorChar = Path.DirectorySeparatorChar;
            if (directorySeparatorChar == '\\')
            {
                docName = docName.Replace('/', directorySeparatorChar);
            }
            else if (directorySeparatorChar == '/')
            {
                docName = docName.Replace('\\', directorySeparatorChar);
            }
        }
        /// <summary>
        /// Checks every part of the database name for illegal chars.
        /// </summary>
        /// <param name="nameToCheck">Name to check.</param>
        /// <returns>True if the name is valid.</returns>
        private static bool IsValidDatabaseName(object nameToCheck)
        {
            char directorySeparatorChar = Path.DirectorySeparatorChar;
            // Without a separator the whole name is checked once, which gives the same result as
            // the loop would for a single segment.
            if (((string)nameToCheck).Contains(directorySeparatorChar))
            {
                string[] strArrays = ((string)nameToCheck).Split(directorySeparatorChar);
                for (int i = 0; i < strArrays.Length; i++)
                {
                    // The first failing segment stops the loop; IsValidNamePart has already logged
                    // the reason.
                    if (!DatabaseUtil.IsValidNamePart(strArrays[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            return DatabaseUtil.IsValidNamePart(nameToCheck);
        }

        /// <summary>
        /// Checks the database name for illegal chars.
        /// </summary>
        /// <param name="nameToCheck">Name to check.</param>
        /// <returns>True if the name is valid.</returns>
        private static bool IsValidNamePart(object nameToCheck)
        {
            // Three checks in order, the first failure logs its own message: the path-syntax
            // pattern, then the reserved-word list, then a leading digit.
            if (!RegularExpressions.ValidPathSintax.IsMatch((string)nameToCheck))
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, StringTable.SVDatabase_CreateDatabase_InvalidName);
                return false;
            }
            else if (!new ReservedWords().IsValid((string)nameToCheck, false))
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, StringTable.SVDatabase_CreateDatabase_CantCreateWithReservedWord);
                return false;
            }
            else if (int.TryParse(((string)nameToCheck).AsSpan(0, 1), out _))
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVDatabase, StringTable.SVDatabase_CreateDatabase_CantCreateWithInteger);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets the channel document, creating the channel when it does not exist.
        /// </summary>
        /// <param name="channelName">Channel name.</param>
        /// <param name="isNew">Returns true if the channel is new.</param>
        /// <returns>Channel document.</returns>
        private static DBDocument GetOrCreateChannelDocument(object channelName, out bool isNew)
        {
            string item;
            DBDocument document;
            // The channel document lives at DatabasePath\<channel>\<channel>.chnl.
            string str = Path.Combine(Paths.DatabasePath, (string)channelName);
            if (Directory.Exists(str))
            {
                item = Path.Combine(str, (string)channelName + ".chnl");
                // An existing channel is only recognized when its ".chnl" file exists; a folder
                // without one falls through and gets a new channel document.
                if (File.Exists(item))
                {
                    isNew = false;
                    return DatabaseUtil.theEditor.CreateDocument(item) as DBDocument;
                }
            }
            // CreateDirectory does nothing when the folder already exists, so this also covers a
            // folder left without its ".chnl" file.
            Directory.CreateDirectory(str);
            item = Path.Combine(str, (string)channelName + ".chnl");
            // The device document is written first and then reopened through CreateDocument, so
            // both branches return a document loaded by the editor.
            DatabaseUtil.theEditor.CreateDeviceDocument(item, null);
            document = DatabaseUtil.theEditor.CreateDocument(item) as DBDocument;
            isNew = true;
            return document;
        }
        /// <summary>
        /// Gets a document by a group name. It will take the .chnl file associate with group.
        /// </summary>
        /// <param name="groupName">Group name.</param>
        /// <returns>Document or null in error.</returns>
        private static DBDocument GetChannelDocument(object groupName)
        {
            string str;
            if (!string.IsNullOrEmpty((string)groupName))
            {
                // Looks in the same place GetOrCreateChannelDocument writes to, but never creates
                // anything: an empty name or a missing file gives null.
                str = Path.Combine(Path.Combine(Paths.DatabasePath, (string)groupName), (string)groupName + ".chnl");
                if (!File.Exists(str))
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
            return DatabaseUtil.theEditor.CreateDocument(str) as DBDocument;
        }
        /// <summary>
        /// Gets a document by id name.
        /// </summary>
        /// <param name="docName">Document name.</param>
        /// <returns>Document or null in error.</returns>
        private static DBDocument GetDocument(object docName)
        {
            string str;
            if (!string.IsNullOrEmpty((string)docName))
            {
                // No separator is inserted between DatabasePath and docName, matching how
                // CreateDatabase builds the path of a new document.
                str = string.Concat(Paths.DatabasePath, (string)docName, ".", DatabaseUtil.theEditor.Extention);
                if (!File.Exists(str))
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
            return DatabaseUtil.theEditor.CreateDocument(str) as DBDocument;
        }
        /// <summary>
        /// Gets the groupName from the document.FullName.
        /// </summary>
        /// <param name="document">Document.</param>
        /// <returns>Group name for the tags, null if the document is null.</returns>
        private static string GetGroupName(object document)
        {
            string str;
            if (document != null)
            {
                // Everything up to and including the first '/' of FullName is dropped and the
                // remaining '/' become the OS separator: a FullName such as "Database/Chan1/Plant"
                // gives "Chan1\Plant" on Windows.
                str = ((AbstractDocument)document).FullName;
                int num = str.IndexOf('/');
                if (num >= 0)
                {
                    str = str.Substring(num + 1, str.Length - (num + 1));
                }
                return str.Replace('/', Path.DirectorySeparatorChar);
            }
            return null;
        }
        /// <summary>
        /// Gets the group path of the document. On Windows the path is taken from the matching existing document.
        /// </summary>
        /// <param name="document">Document.</param>
        /// <returns>Path name.</returns>
        private static string GetDocumentGroupPath(object document)
        {
            // Starts from GetGroupName; on other platforms that value is returned unchanged, and
            // it is null for a null document.
            DatabaseUtil.GroupPathMatcher matcher = new DatabaseUtil.GroupPathMatcher()
            {
                ExpectedPath = DatabaseUtil.GetGroupName(document)
            };
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                IList<string> dBDocs = DatabaseUtil.DBDocs;
                matcher.PathPrefix = string.Concat("Database", Path.DirectorySeparatorChar.ToString());
                // Finds the first listed document whose "Database\"-prefixed name equals the
                // expected path ignoring case. For example, an expected path of
                // "Database\Chan1\Plant" with a listed "chan1\plant" matches.
                string str = dBDocs.FirstOrDefault<string>(new Func<string, bool>(matcher.MatchesGroup));
                if (str != null)
                {
                    // The result takes the list's letter case, "Database\chan1\plant" in the
                    // example above; when nothing matches, ExpectedPath keeps its starting value.
                    matcher.ExpectedPath = string.Concat(matcher.PathPrefix, str);
                }
            }
            return matcher.ExpectedPath;
        }
        /// <summary>
        /// Checks whether the tag is bound to the given group.
        /// </summary>
        /// <param name="tag">Tag.</param>
        /// <param name="groupName">Group.</param>
        /// <returns>True if yes.</returns>
        private static bool IsBoundToGroup(object tag, object groupName)
        {
            bool flag;
            // Windows compares ignoring case through ToUpper, and other platforms compare exactly.
            // The caller must ensure Group is not null.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                flag = ((ITag)tag).CommUri.Group.ToUpper() == ((string)groupName).ToUpper();
                return flag;
            }
            flag = ((ITag)tag).CommUri.Group == (string)groupName;
            return flag;
        }

        /// <summary>
        /// Compares a document group against the expected path, ignoring case.
        /// </summary>
        private sealed class GroupPathMatcher
        {
            /// <summary>
            /// The two fields are set before MatchesGroup is handed to FirstOrDefault as the
            /// predicate; PathPrefix is only set on the Windows path, which is the only place the
            /// predicate is used.
            /// </summary>
            public string ExpectedPath;
            public string PathPrefix;

            internal bool MatchesGroup(string groupName)
            {
                // The prefix is joined before uppercasing, so "Database\" + "chan1\plant" and
                // "Database\Chan1\Plant" compare equal.
                return (this.PathPrefix + groupName).ToUpper() == this.ExpectedPath.ToUpper();
            }
        }
    }
}
