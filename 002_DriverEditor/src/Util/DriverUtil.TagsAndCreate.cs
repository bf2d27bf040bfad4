/*
 * Lists tags bound to a driver document, clears driver bindings from tags, and creates new driver
 * documents together with their channel documents, all on the partial DriverUtil class. Each
 * public method maps the type string to a ServerType through GetDriverServerType and rejects OPC
 * HDA client and unknown types. For plain drivers, it swaps the type for the vendor name from
 * GetVendorName before any file path is built. Exceptions are caught and logged through
 * RuntimeLogger, and callers get an empty list or false instead. Create calls
 * CreateChannelDocument to get or make the .chnl channel document, checks it against the requested
 * configuration, then saves both documents and fires InitDriverEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.Tag;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DriverEditor.Util
{
    #region Class DriverUtil

    public abstract partial class DriverUtil
    {
        /// <summary>
        /// Get tags list from driver.<br/>
        /// It will only show tags which configure the driver (CommURI).
        /// Tags without driver configurations will not list it.
        /// </summary>
        /// <param name="docName">Driver document name.</param>
        /// <param name="type">Driver type.</param>
        /// <returns>Tag list.</returns>
        public static List<string> GetDriverTagsList(string docName, string type)
        {
            string resultLog;
            // The same empty list is returned from every failure path, so callers cannot tell an
            // error apart from a driver that has no bound tags.
            var list = new List<string>();

            try
            {
                // Only the document name is checked here; a null or unknown type is caught later
                // by the switch on the ServerType it maps to.
                if (string.IsNullOrEmpty(docName))
                {
                    resultLog = string.Format(StringTable.TordaLin_InvalidParameter, $@"DorvaRex.{nameof(GetDriverTagsList)}");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                    return list;
                }

                // Separators are normalized before the name is used to build file paths or look up
                // the document.
                NormalizePathSeparators(ref docName);

                // Label string passed to GetMatchingTagNames together with the ServerType name; it
                // stays empty only on paths that return early.
                var serverType = string.Empty;

                var st = GetDriverServerType(type);
                switch (st)
                {
                    case ServerType.Database:
                        serverType = "Database";
                        break;
                    case ServerType.Driver:
                        // The vendor name replaces the caller's type, so GetDriverFilePath and
                        // GetAbstractDriverDocument below look under the vendor's folder; the out
                        // value is not needed here.
                        var typeFound = GetVendorName(type, out _);
                        if (string.IsNullOrEmpty(typeFound))
                        {
                            resultLog = string.Format(StringTable.TordaLin_No_Type, $@"DorvaRex.{nameof(GetDriverTagsList)}", type);
                            RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                            return list;
                        }
                        type = typeFound;
                        serverType = nameof(DriverTypes.Driver);
                        break;
                    case ServerType.OPCDaClient:
                        serverType = "OPC Client";
                        break;
                    case ServerType.OPCHdaClient:
                        // Listing tags is not offered for OPC HDA client documents, so this type
                        // logs an error and returns the empty list.
                        resultLog = string.Format(StringTable.TordaLin_GetDriverTagList_InvalidFunctionality, "OPC HDA Client");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                        return list;
                    case ServerType.OPCUaClient:
                        serverType = "OPC UA Client";
                        break;
                    default:
                        resultLog = string.Format(StringTable.TordaLin_InvalidParameter, $@"DorvaRex.{nameof(GetDriverTagsList)}");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                        return list;
                }

                // The file path is only used in log messages; the document itself is fetched
                // separately by name and resolved type.
                var driverFilePath = GetDriverFilePath(docName, type);

                var ad = GetAbstractDriverDocument(docName, type);
                if (ad == null)
                {
                    resultLog = string.Format(StringTable.TordaLin_DocumentNotFound, $@"DorvaRex.{nameof(GetDriverTagsList)}", driverFilePath);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                    return list;
                }

                // The relative path of the found document is what tags are matched against, not
                // the caller's document name.
                var doc = GetDocumentRelativePath(ad);

                // The flag is true only for plain drivers and is passed as the last argument of
                // GetMatchingTagNames.
                var jTokenType = st == ServerType.Driver;
                var returnValue = GetMatchingTagNames(doc, st.ToString(), serverType, jTokenType);

                resultLog = string.Format(StringTable.TordaLin_GetDriverTagList_Debug, driverFilePath);
                RuntimeLogger.Log(LogLevel.MessageSeverity.info, RuntimeSource.SVTagEditorDrivers, resultLog);

                return returnValue;
            }
            catch (Exception ex)
            {
                // Any exception, including one from GetMatchingTagNames, ends as a logged error
                // and an empty list.
                resultLog = string.Format(StringTable.TordaLin_Exception, $@"DorvaRex.{nameof(GetDriverTagsList)}", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                return list;
            }
        }

        /// <summary>
        /// Remove the Driver configurations from given tags list.<br/>
        /// The tag needs to have its CommURI server type equals to driver type.
        /// Otherwise the tag will not be removed from list.
        /// </summary>
        /// <param name="driverName">Driver document name.</param>
        /// <param name="type">Driver type.</param>
        /// <param name="tags">List of tags that will be removed.</param>
        /// <returns>True if tags is remove. False is occur some error.</returns>
        public static bool RemoveTags(string driverName, string type, List<string> tags)
        {
            string resultLog;

            try
            {
                // An empty tag list counts as an invalid parameter, so the method returns false
                // rather than reporting nothing to do.
                if (string.IsNullOrEmpty(driverName) || tags == null || tags.Count == 0)
                {
                    resultLog = string.Format(StringTable.TordaLin_InvalidParameter, $@"DorvaRex.{nameof(RemoveTags)}");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                    return false;
                }

                // Normalized before building the driver file path and looking up the document.
                NormalizePathSeparators(ref driverName);

                // Database, OPC DA and OPC UA types pass through unchanged; only plain drivers
                // have their type replaced by the vendor name.
                var st = GetDriverServerType(type);
                switch (st)
                {
                    case ServerType.Driver:
                        var typeFound = GetVendorName(type, out _);
                        if (string.IsNullOrEmpty(typeFound))
                        {
                            resultLog = string.Format(StringTable.TordaLin_No_Type, $@"DorvaRex.{nameof(RemoveTags)}", type);
                            RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                            return false;
                        }
                        type = typeFound;
                        break;
                    case ServerType.OPCHdaClient:
                        resultLog = string.Format(StringTable.TordaLin_RemoveTags_InvalidFunctionality, "OPC HDA Client");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                        return false;
                    // Case label order does not affect matching in a C# switch, so the
                    // fall-through cases listed after default still reach the break.
                    case ServerType.Unrecognized:
                    default:
                        resultLog = string.Format(StringTable.TordaLin_InvalidParameter, $@"DorvaRex.{nameof(RemoveTags)}");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                        return false;
                    case ServerType.Database:
                    case ServerType.OPCDaClient:
                    case ServerType.OPCUaClient:
                        break;
                }

                // Used only for log messages about this driver document.
                var driverFilePath = GetDriverFilePath(driverName, type);

                var ad = GetAbstractDriverDocument(driverName, type);
                if (ad == null)
                {
                    resultLog = string.Format(StringTable.TordaLin_DocumentNotFound, $@"DorvaRex.{nameof(RemoveTags)}", driverFilePath);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                    return false;
                }

                // Get document:
                var doc = GetDocumentRelativePath(ad);

                // Distinct root tag managers touched by the loop; each is saved once after all
                // tags are edited instead of once per tag.
                var tagManagerList = new List<TagManager>();

                foreach (var tag in tags)
                {
                    // Null names, names with no runtime tag and dummy tags are skipped with a
                    // warning; they do not make the whole call fail.
                    if (!((tag == null ? null : TagManager.GetRuntimeTagFromTagName(tag)) is ITag t) || TagManager.IsDummyTag(t))
                    {
                        resultLog = string.Format(StringTable.TordaLin_RemoveTags_NoTag, tag, driverName);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.warn, RuntimeSource.SVTagEditorDrivers, resultLog);
                        continue;
                    }

                    // A tag is only cleared when its CommUri server name equals the ServerType
                    // name ignoring case, e.g. "driver" matches ServerType.Driver, and
                    // IsMatchingTagGroup confirms it belongs to this document.
                    var serverUri = t.CommUri.Server;
                    var tagDocFolderName = IsMatchingTagGroup(t, doc);

                    if (serverUri.ToUpper() != st.ToString().ToUpper() || !tagDocFolderName)
                    {
                        // The warning tells apart tags with no communication setup (empty or
                        // "Unrecognized" server) from tags bound to something else.
                        resultLog = string.IsNullOrEmpty(serverUri) || serverUri.ToUpper() == nameof(ServerType.Unrecognized).ToUpper()
                            ? string.Format(StringTable.TordaLin_RemoveTags_TagCommNotConfig, tag, driverName)
                            : string.Format(StringTable.TordaLin_RemoveTags_TagCommAlreadyConfig, tag, driverName);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.warn, RuntimeSource.SVTagEditorDrivers, resultLog);
                        continue;
                    }

                    // Writing the URI of an empty CommURI clears the tag's binding in memory;
                    // nothing reaches disk until the owning manager is saved below.
                    var type1 = new CommURI("");
                    t.Comm.Value = type1.Uri;
                    
                    // Get tag parent:
                    var parent = t.GetParent();
                    // Climbs until the parent has no parent of its own, so the list holds the
                    // topmost manager that persists the tag.
                    while (parent != null && parent.GetParent() != null)
                        parent = parent.GetParent();

                    // Contains keeps each manager once when several tags share it; tags from
                    // different managers add one entry each.
                    if (parent != null && !tagManagerList.Contains(parent))
                        tagManagerList.Add(parent);
                }

                // True as soon as at least one tag was cleared, even when other tags were skipped;
                // zero cleared tags is reported as an error and false.
                if (tagManagerList.Count > 0)
                {
                    foreach (var tm in tagManagerList)
                        tm.Save();

                    resultLog = string.Format(StringTable.TordaLin_RemoveTags_Debug, driverFilePath);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.info, RuntimeSource.SVTagEditorDrivers, resultLog);

                    return true;
                }
                else
                {
                    resultLog = string.Format(StringTable.TordaLin_RemoveTags_NoTagsRemoved, driverFilePath);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Tags already cleared in memory before an exception stay changed but are not
                // saved.
                resultLog = string.Format(StringTable.TordaLin_Exception, $@"DorvaRex.{nameof(RemoveTags)}", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                return false;
            }
        }

        /// <summary>
        /// Create a new driver document.
        /// </summary>
        /// <param name="channelName">Name of the channel folder where the document will be created.</param>
        /// <param name="docName">New driver document name.</param>
        /// <param name="type">Driver type.</param>
        /// <param name="configs">Driver configurations.</param>
        /// <returns>True if driver is created. False is occur some error.</returns>
        public static bool Create(string channelName, string docName, string type, Dictionary<string, string> configs)
        {
            string resultLog;

            try
            {
                // Only the document name and config dictionary are required; a null or empty
                // channel name is filled in further down.
                if (string.IsNullOrEmpty(docName) || configs == null)
                {
                    resultLog = string.Format(StringTable.TordaLin_InvalidParameter, $@"DorvaRex.{nameof(Create)}");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                    return false;
                }

                // Case-insensitive copy used when comparing against an existing channel; when two
                // keys differ only in case, the later one wins. The original configs are still
                // used to set properties below.
                var configDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var kvp in configs)
                    configDictionary[kvp.Key] = kvp.Value;

                NormalizePathSeparators(ref docName);

                // A relative name must be a valid folder name. A rooted path must lie inside the
                // project for this type; the channel then comes from GetPathSegmentAfter and the
                // extension is dropped.
                if (!Path.IsPathRooted(docName))
                {
                    if (!ValidateFolder(docName))
                    {
                        resultLog = string.Format(StringTable.TordaLin_Create_InvalidDocumentName, docName);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                        return false;
                    }
                }
                else
                {
                    if (!IsDriverFileInProject(docName, type))
                    {
                        resultLog = string.Format(StringTable.TordaLin_Create_InvalidDocumentName, docName);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                        return false;
                    }

                    channelName = GetPathSegmentAfter(docName, type);
                    // ChangeExtension with null removes the extension, leaving a rooted path;
                    // Path.Combine below returns a rooted second argument unchanged, so the
                    // channel is not prefixed again.
                    docName = Path.ChangeExtension(docName, null);
                }

                var serverType = GetDriverServerType(type);
                
                // A missing channel name is filled with the next free name from DeviceHelper; a
                // given one must pass ValidateFolder.
                if (string.IsNullOrEmpty(channelName))
                    channelName = DeviceHelper.GetNextChannelName(serverType, type);
                
                else if (!ValidateFolder(channelName))
                {
                    resultLog = string.Format(StringTable.TordaLin_Create_InvalidDocumentName, channelName);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                    return false;
                }

                docName = Path.Combine(channelName, docName);

                // Create document model:
                var newChannel = false;
                // Creates the channel folder and .chnl file when missing and sets newChannel to
                // true; the local starts false so it only flips on creation.
                var doc = CreateChannelDocument(channelName, serverType, type, configDictionary, ref newChannel);

                // Check channel config:
                var channelCorrectConfig = true;

                // Default type:
                AbstractDocument droDoc;

                // Check if database channel already have a file configuration:
                var databaseChannelFileExists = false;
                
                // Picks the device document to create and, for an existing channel, checks whether
                // it can take another document.
                switch (serverType)
                {
                    case ServerType.Database:
                        
                        droDoc = new DatabaseEditor.DBDocument();
                        // Only an existing database channel is checked: any .db file anywhere
                        // under its folder blocks creation, so a database channel holds one file.
                        if (!newChannel)
                        {
                            var channelPath = Path.Combine(Paths.DatabasePath, channelName);
                            if (Directory.Exists(channelPath))
                            {
                                var fileList = Directory.GetFiles(channelPath, "*.db",
                                                                  SearchOption.AllDirectories);

                                databaseChannelFileExists = fileList != null && fileList.Length > 0;
                            }
                        }

                        break;
                    case ServerType.Driver:
                        
                        // The driver object from the vendor lookup supplies the property
                        // definitions used to build both documents.
                        var typeFound = GetVendorName(type, out var driverObj);
                        if (string.IsNullOrEmpty(typeFound))
                        {
                            resultLog = string.Format(StringTable.TordaLin_No_Type, $@"DorvaRex.{nameof(Create)}", type);
                            RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                            return false;
                        }
                        type = typeFound;

                        var customDoc = new DriverDocument { Type = DriverTypes.Driver };
                        droDoc = customDoc;

                        // Every property of the driver definition is added to the new document
                        // with its default value; a checkbox component becomes "boolean", anything
                        // else "string".
                        var fileProperties = JsonHelper.GetDocProperties(driverObj);
                        foreach (var property in fileProperties)
                        {
                            var driverDocProperty = new Objects.Properties.DriverDocumentProperty
                            {
                                Name = property.Name,
                                Type = property.Component == "checkbox" ? "boolean" : "string",
                                Value = property.DefaultValue
                            };
                            customDoc.PropsDocument.Add(driverDocProperty);

                            // Properties missing from the channel are added; for a new channel all
                            // are. An existing value differing from the default is accepted only
                            // when the configs give that same value, e.g. value "5", default "1",
                            // configs key "5".
                            if (doc is DriverDocument driverDoc)
                            {
                                var channelProperty = newChannel
                                                          ? null
                                                          : driverDoc.PropsDocument.FirstOrDefault(x => x.Name == driverDocProperty.Name);
                                if (channelProperty == null)
                                    driverDoc.PropsDocument.Add(driverDocProperty);
                                else if (channelProperty.Value != property.DefaultValue)
                                {
                                    // The key lookup ignores case through configDictionary, so a
                                    // config key in any casing matches the channel property name.
                                    if (configDictionary.TryGetValue(channelProperty.Name, out var confValue) && channelProperty.Value == confValue)
                                        continue;

                                    channelCorrectConfig = false;
                                        
                                    // Leaves only the property loop; the mismatch is reported
                                    // after the switch through channelCorrectConfig.
                                    break;
                                }
                            }
                        }

                        break;
                    case ServerType.OPCDaClient:
                        
                        // Same single-file rule as databases, for .opcdacl files; the shared flag
                        // also drives the "OPC Client" message below.
                        droDoc = new OPCDAClientEditor.OPCDADocument();
                        if (!newChannel)
                        {
                            var channelPath = Path.Combine(Paths.OPCDAClientPath, channelName);
                            if (Directory.Exists(channelPath))
                            {
                                var fileList = Directory.GetFiles(channelPath, "*.opcdacl",
                                                                  SearchOption.AllDirectories);

                                databaseChannelFileExists = fileList != null && fileList.Length > 0;
                            }
                        }

                        break;
                    case ServerType.OPCHdaClient:
                        
                        resultLog = string.Format(StringTable.TordaLin_Create_InvalidFunctionality, "OPC HDA Client");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                        return false;
                    case ServerType.OPCUaClient:
                        
                        droDoc = new OPCUAClientEditor.OPCUADocument();
                        // Only an existing OPC UA channel is compared; a new channel was built
                        // from these configs and passes by default.
                        if (!newChannel && doc is OPCUAClientEditor.OPCUADocument uaDoc)
                            channelCorrectConfig = uaDoc.IsSameChannelConfig(configDictionary);

                        break;
                    default:
                        resultLog = string.Format(StringTable.TordaLin_InvalidParameter, $@"DorvaRex.{nameof(Create)}");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                        return false;
                }

                // Only the database and OPC DA branches set this flag, so the message names one of
                // those two.
                if (databaseChannelFileExists)
                {
                    resultLog = string.Format(StringTable.Channel_CannotSave_MoreThanOne, serverType == ServerType.Database
                                                                                              ? "Database"
                                                                                              : "OPC Client");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                    return false;
                }

                // These checks run after CreateChannelDocument, so a newly created channel folder
                // and .chnl file stay on disk when any of them returns false.
                if (!channelCorrectConfig)
                {
                    resultLog = string.Format(StringTable.DorvaRex_Create_Error_DifferentChannel, channelName, $@"DorvaRex.{nameof(Create)}");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                    return false;
                }

                if (droDoc == null)
                {
                    resultLog = string.Format(StringTable.TordaLin_InvalidParameter, $@"DorvaRex.{nameof(Create)}");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                    return false;
                }

                // Built from the channel-prefixed name and resolved vendor type; an existing file
                // ends the call so nothing is overwritten.
                var channelFileName = GetDriverFilePath(docName, type);
                if (File.Exists(channelFileName))
                {
                    resultLog = string.Format(StringTable.TordaLin_Create_DocumentExits, channelFileName);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                    return false;
                }

                // Set configurations to document:
                foreach (var (key, value) in configs)
                {
                    // The channel document's result is ignored; a property the device document
                    // rejects only produces a warning and the remaining keys are still applied.
                    doc?.UpdateDocProperty(key, value);

                    if (!droDoc.UpdateDocProperty(key, value))
                    {
                        resultLog = string.Format(StringTable.TordaLin_InvalidProperty, $@"DorvaRex.{nameof(Create)}", key, type);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.warn, RuntimeSource.SVTagEditorDrivers, resultLog);
                    }
                }

                // The channel document is saved before the device document is written.
                doc?.Save();

                // Set editor:
                droDoc.Editor = DriverEditors.GetValueOrDefault(serverType);

                // Create document:
                droDoc.Path = channelFileName;
                // SaveAs gets the bare document name, while the target folder comes from the path
                // built by GetDriverFilePath.
                var fileName = Path.GetFileName(docName);
                var directoryName = Path.GetDirectoryName(droDoc.Path);
                // The device file's folder may differ from the channel folder, so it is created
                // when absent.
                if (!Directory.Exists(directoryName))
                    Directory.CreateDirectory(directoryName);

                // After saving, InitDriverEvent receives the channel-prefixed name and the
                // resolved vendor type, not the caller's original values.
                droDoc.SaveAs(fileName);

                // Fire event:
                InitDriverEvent?.Invoke(docName, type);

                resultLog = string.Format(StringTable.TordaLin_Create_Debug, channelFileName);
                RuntimeLogger.Log(LogLevel.MessageSeverity.info, RuntimeSource.SVTagEditorDrivers, resultLog);
                return true;

            }
            catch (Exception ex)
            {
                // Files already written before an exception are left in place.
                resultLog = string.Format(StringTable.TordaLin_Exception, $@"DorvaRex.{nameof(Create)}", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.SVTagEditorDrivers, resultLog);
                return false;
            }
        }

        /// <summary>
        /// Create driver channel document.<br/>
        /// This method create the driver channel document, the document is represents the physical document of driver.
        /// </summary>
        /// <param name="channelName">Channel name.</param>
        /// <param name="driverType">Driver type.</param>
        /// <param name="configurations">Driver configurations.</param>
        /// <param name="newChannel">If driver channel is new.</param>
        /// <param name="serverType">Type of server.</param>
        /// <returns>Channel document.</returns>
        public static IDocument CreateChannelDocument(string       channelName,  ServerType                serverType, string driverType, 
                                                      Dictionary<string, string> configurations, ref bool newChannel)
        {
            // Null only until the switch and file steps below assign the editor's document.
            IDocument droDoc = null;
            AbstractEditor droEditor = null;

            string channelFolder;

            // Each server type has its own editor and root folder; the channel folder is the root
            // joined with the channel name.
            switch (serverType)
            {
                case ServerType.Database:
                    
                    droEditor = new DatabaseEditor.DBEditor();
                    channelFolder = Path.Combine(Paths.DatabasePath, channelName);
                    break;
                
                case ServerType.OPCDaClient:
                    
                    droEditor = new OPCDAClientEditor.OPCDAEditor();
                    channelFolder = Path.Combine(Paths.OPCDAClientPath, channelName);
                    break;
                
                case ServerType.OPCUaClient:
                    
                    droEditor = new OPCUAClientEditor.OPCUAEditor();
                    channelFolder = Path.Combine(Paths.OPCUAClientPath, channelName);
                    break;
                
                case ServerType.OPCHDA:
                    
                    droEditor = new OPCHDAClientEditor.OPCHDAEditor();
                    channelFolder = Path.Combine(Paths.OPCHDAClientPath, channelName);
                    break;
                
                // Driver types and every other value, unrecognized included, land here.
                // Their folders nest the channel under the driver type name inside DriverPath.
                default:
                    
                    droEditor = new DriverEditor();
                    var fName = Path.Combine(driverType, channelName);
                    channelFolder = Path.Combine(Paths.DriverPath, fName);
                    break;
            }

            // The channel folder must exist before the .chnl file can be created inside it.
            if (!Directory.Exists(channelFolder))
                Directory.CreateDirectory(channelFolder);

            // Get or create document:
            var channelDocPath = Path.Combine(channelFolder, channelName + ".chnl");
            // An existing file is loaded as is. Otherwise CreateDeviceDocument writes it first and
            // it is loaded afterwards, so both branches return a document read from disk.
            if (File.Exists(channelDocPath))
                droDoc = droEditor.CreateDocument(channelDocPath);
            else
            {
                droEditor.CreateDeviceDocument(channelDocPath, null);
                droDoc = droEditor.CreateDocument(channelDocPath);

                // This method only ever sets the flag to true, so callers must pass false to
                // detect a new channel.
                newChannel = true;
            }

            // Callers pattern-match the result to DriverDocument or OPCUADocument and treat a null
            // result as nothing to update.
            return droDoc;
        }
    }

    #endregion Class DriverUtil
}
