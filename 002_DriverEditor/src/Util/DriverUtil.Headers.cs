/*
 * Reads and writes the header settings of a document for a driver, an OPC DA client, an OPC UA
 * client or a database server. GetDriverHeader works out the server type from the type string and
 * loads the document. It then flattens the document's settings into an ordered list of strings.
 * The list's content and length depend on the server type and, for drivers, on the driver's JSON
 * configuration. SetDriverHeaders applies a key/value dictionary to a document and, optionally, to
 * its related channel document and to every other file with the same extension under that
 * channel's folder, through recursive calls that turn propagation off. Failures are logged as
 * warnings and reported as an empty list or a numeric code, never by throwing.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using ConfigSuite.ProjectSettings.LogLevel;

namespace DriverEditor.Util
{
    public abstract partial class DriverUtil
    {
        /// <summary>
        /// Get
        /// </summary>
        public static List<string> GetDriverHeader(string docName, string type)
        {
            // This is the result list; every validation failure and the catch block return it
            // empty, so an empty list is how callers see failure.
            List<string> data = new List<string>();
            string logMessage;
            try
            {
                //Check
                if (string.IsNullOrEmpty(docName))
                {
                    // A null or empty document name is rejected before any path normalization or
                    // document lookup.
                    logMessage = string.Format(StringTable.TordaLin_InvalidParameter, "DorvaRex.GetDriverHeader");
                    RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.Server, logMessage);
                    return data;
                }
                // docName is passed by ref, so every later path and lookup call uses the
                // normalized value.
                NormalizePathSeparators(ref docName);
                // The server type decides which document class is expected and which fields go
                // into the list, and in what order.
                ServerType serverType = GetDriverServerType(type);
                if (serverType == ServerType.OPCHdaClient)
                {
                    // HDA clients have no header support here and get an empty list.
                    logMessage = string.Format(StringTable.TordaLin_GetHeader_InvalidFunctionality, "OPC HDA Client");
                    RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.Server, logMessage);
                    return data;
                }
                else if (serverType == ServerType.Driver)
                {
                    // For drivers, the type string is resolved to a vendor name; the JObject
                    // returned through out is not used in this method.
                    string driverType = GetVendorName(type, out JObject driverJDoc);
                    if (string.IsNullOrEmpty(driverType))
                    {
                        logMessage = string.Format(StringTable.TordaLin_No_Type, "DorvaRex.GetDriverHeader", type);
                        RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.Server, logMessage);
                        return data;
                    }
                    // From here on, type holds the vendor name, which is used for the file path,
                    // the document lookup and the write-section check further down.
                    type = driverType;
                }
                else if (serverType != ServerType.OPCDaClient
                    && serverType != ServerType.OPCUaClient
                    && serverType != ServerType.Database)
                {
                    // Only OPC DA, OPC UA and Database pass this branch; any other server type is
                    // rejected.
                    logMessage = string.Format(StringTable.TordaLin_InvalidParameter, "DorvaRex.GetDriverHeader");
                    RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.Server, logMessage);
                    return data;
                }
                //Get
                string path = GetDriverFilePath(docName, type);
                // path is used only in log messages; a null document means it could not be loaded
                // for this name and type.
                AbstractDocument doc = GetAbstractDriverDocument(docName, type);
                if (doc is null)
                {
                    logMessage = string.Format(StringTable.TordaLin_DocumentNotFound, "DorvaRex.GetDriverHeader", path);
                    RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.Server, logMessage);
                    return data;
                }
                //DBServer
                if (serverType == ServerType.Database)
                {
                    // The database header has this order: enable, connection item, data access
                    // label, optional DB path, retry interval, timeout.
                    var dbDoc = doc as DatabaseEditor.DBDocument;
                    //Enable
                    string enable = dbDoc.Enable;
                    // Only the exact strings "TRUE" and "FALSE" are lowercased. Other spellings
                    // such as "True" pass through unchanged.
                    data.Add((enable == "TRUE" || enable == "FALSE") ? enable.ToLower() : enable);
                    //ConnectionItem
                    data.Add(dbDoc.ConnectionItem ?? "");
                    //DataAccess
                    var dataAccess = doc.Action == Kernel.Helpers.Actions.READ
                            ? StringTable.VXL_OPCDA_DB_ReadOption
                            : doc.Action == Kernel.Helpers.Actions.WRITE
                                ? StringTable.VXL_OPCDA_DB_WriteOption
                                : StringTable.VXL_OPCDA_DB_ReadWriteOption;
                    // A READ action maps to the read label and WRITE to the write label; any other
                    // action gets the read/write label.
                    data.Add(dataAccess);
                    //DBPath
                    if (dbDoc.RelativePathVisibility == Visibility.Visible)
                    {
                        // The DB path is added only while it is visible in the editor, so the list
                        // has five or six entries depending on that visibility.
                        data.Add(dbDoc.DBFilePath ?? "");
                    }
                    //RetryInterval
                    data.Add(dbDoc.RetryInterval.ToString());
                    //TimeOut
                    data.Add(dbDoc.TimeOut.ToString());
                }
                //Driver
                else if (serverType == ServerType.Driver)
                {
                    // The driver header starts with enable, then the configured properties, the
                    // optional subscribeItems value, the read section and the write section.
                    DriverDocument driverDoc = doc as DriverDocument;
                    //Enable
                    string enable = driverDoc.Enable;
                    data.Add((enable == "TRUE" || enable == "FALSE") ? enable.ToLower() : enable);

                    //Set
                    bool isReadVisible = true;
                    // Both sections count as shown unless the driver's JSON sets an explicit
                    // "show" value.
                    bool isWriteVisible = true;
                    Dictionary<string, string> dictProp = new Dictionary<string, string>();

                    //Default Properties
                    foreach (var prop in driverDoc.PropsDocument)
                    {
                        // Names are uppercased and trimmed for lookup by ResolveConfigValue. Two
                        // properties that normalize to the same name make Add throw, and the catch
                        // then returns an empty list.
                        dictProp.Add(prop.Name.ToUpper().Trim(), prop.Value);
                    }

                    //Set Properties
                    var doc_jObj = JsonHelper.GetJsonDoc(driverDoc.FullName);
                    var config_items = JsonHelper.GetDocProperties(doc_jObj);
                    foreach (var item in config_items)
                    {
                        var key = item.Name;
                        // If the document has no properties, every config item is skipped and no
                        // property values are added.
                        if (dictProp.Count <= 0)
                            continue;
                        if (!string.IsNullOrEmpty(key))
                        {
                            // The lowercased key is used only for this skip test; help entries,
                            // "?" and button components are not values.
                            key = key.ToLower().Trim();
                            if (key == "help" || key == "?" || item.Component == "button")
                                continue;
                        }

                        // An item with a visibility dependency is kept only if the resolved value
                        // of the item it depends on is among the allowed values. For example, if
                        // the allowed values are "A" and "B" and the dependency resolves to "C",
                        // the item is left out.
                        if (item.VisibleDepedency.Key != null && item.VisibleDepedency.Value != null)
                        {
                            // If no config item carries the dependency's name, the item is kept.
                            var dependency = config_items.FirstOrDefault(t => t.Name == item.VisibleDepedency.Key);
                            if (dependency != null && !item.VisibleDepedency.Value.Contains(ResolveConfigValue(dictProp, dependency)))
                            {
                                continue;
                            }
                        }

                        data.Add(ResolveConfigValue(dictProp, item));
                    }

                    // The subscribeItems flag is matched without regard to case. Only a value that
                    // parses as true appends the document's own setting, lowercased and trimmed.
                    var value = doc_jObj.GetValue("subscribeItems", StringComparison.CurrentCultureIgnoreCase);
                    if (value is not null && bool.TryParse(value.ToString(), out bool subscribeItems) && subscribeItems)
                    {
                        data.Add(driverDoc.SubscribeItems.ToLower().Trim());
                    }

                    //Read
                    if (doc_jObj.GetValue("read", StringComparison.CurrentCultureIgnoreCase) is JObject readContainer)
                    {
                        // show stays null when the key is missing or is not a plain value, which
                        // leaves the section shown. A JSON null becomes "", which is ignored in
                        // the same way.
                        string show = null;
                        if (readContainer.GetValue("show", StringComparison.CurrentCultureIgnoreCase) is JValue showProp)
                            show = showProp.Value is null ? "" : showProp.Value.ToString();

                        // bool.TryParse writes false to its out argument when parsing fails. So a
                        // non-empty, unparseable value such as "yes" hides the read section.
                        if (!string.IsNullOrEmpty(show))
                            bool.TryParse(show, out isReadVisible);
                    }

                    //Write
                    if (doc_jObj.GetValue("write", StringComparison.CurrentCultureIgnoreCase) is JObject writeContainer)
                    {
                        string show = null;
                        if (writeContainer.GetValue("show", StringComparison.CurrentCultureIgnoreCase) is JValue showProp)
                            show = showProp.Value is null ? "" : showProp.Value.ToString();

                        // The same rule as for read applies: an unparseable non-empty "show" sets
                        // isWriteVisible to false.
                        if (!string.IsNullOrEmpty(show))
                            bool.TryParse(show, out isWriteVisible);
                    }

                    //Read
                    if (isReadVisible == true)
                    {
                        // A shown read section adds four entries: trigger flag, trigger name,
                        // refresh flag and refresh time.
                        data.Add(driverDoc.IsTriggerRead.ToString().ToLower());
                        data.Add(driverDoc.TriggerRead);
                        data.Add(driverDoc.IsRefreshTimeRead.ToString().ToLower());
                        data.Add(driverDoc.RefreshTime.ToString());
                    }

                    // A shown write section adds three entries: trigger flag, trigger name and
                    // tag-changed flag. The section is left out for the vendor name "Modbus-FC23"
                    // even when shown.
                    if (isWriteVisible == true && type != "Modbus-FC23")
                    {
                        data.Add(driverDoc.IsTriggerWrite.ToString().ToLower());
                        data.Add(driverDoc.TriggerWrite);
                        data.Add(driverDoc.IsTagChanged.ToString().ToLower());
                    }


                }
                //OPC DA Client
                else if (serverType == ServerType.OPCDaClient)
                {
                    // The OPC DA header has seven entries: enable, server, remote PC, data access
                    // label, sync write, update rate and forceV2.
                    OPCDAClientEditor.OPCDADocument daDoc = doc as OPCDAClientEditor.OPCDADocument;
                    //Enable
                    string enable = daDoc.Enable;
                    Kernel.Helpers.Actions action = daDoc.Action;
                    string syncWrite = daDoc.SyncWrite;
                    data.Add((enable == "TRUE" || enable == "FALSE") ? enable.ToLower() : enable);
                    //Server
                    data.Add(daDoc.Server ?? "");
                    //RemotePC
                    data.Add(daDoc.RemotePC ?? "");
                    //DataAccess
                    var dataAccess = action == Kernel.Helpers.Actions.READ
                            ? StringTable.VXL_OPCDA_DB_ReadOption
                            : action == Kernel.Helpers.Actions.WRITE
                                ? StringTable.VXL_OPCDA_DB_WriteOption
                                : StringTable.VXL_OPCDA_DB_ReadWriteOption;
                    // The action maps to labels the same way as in the database branch.
                    data.Add(dataAccess);
                    //SyncWrite
                    data.Add((syncWrite == "TRUE" || syncWrite == "FALSE") ? syncWrite.ToLower() : syncWrite);

                    //UpdateRate
                    data.Add(daDoc.UpdateRateString);
                    //forceV2
                    data.Add(daDoc.ForceV2String);
                }
                //OPC UA Client
                else if (serverType == ServerType.OPCUaClient)
                {
                    OPCUAClientEditor.OPCUADocument uaDoc = doc as OPCUAClientEditor.OPCUADocument;
                    // The OPC UA document builds its own list, which replaces the empty one.
                    data = uaDoc.GetHeaderDataList();
                }

                // The debug log is written only on a successful path through one of the four
                // branches.
                logMessage = string.Format(StringTable.TordaLin_GetHeader_Debug, path);
                RuntimeLogger.Log(MessageSeverity.DEBUG, RuntimeSource.Server, logMessage);
                return data;
            }
            catch (Exception ex)
            {
                // A list that was partly filled before the exception is cleared, so callers never
                // receive half a header.
                if (data.Count > 0)
                {
                    data.Clear();
                }
                logMessage = string.Format(StringTable.TordaLin_Exception, "DorvaRex.GetDriverHeader", ex.Message);
                RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.Server, logMessage);
                return data;
            }
        }

        /// <summary>
        /// Set
        /// </summary>
        public static int SetDriverHeaders(
            string docName,
            string type,
            Dictionary<string, string> dic,
            bool setChannelDrivers)
        {
            // Return codes: 0 means every key was applied; 1 means bad input, an unsupported or
            // unknown type, or an exception; 2 means at least one key was rejected; 3 means the
            // document or its channel was not found.
            string logMessage;
            try
            {
                //Check
                if (string.IsNullOrEmpty(docName) || dic == null || dic.Count == 0)
                {
                    logMessage = string.Format(StringTable.TordaLin_InvalidParameter, "DorvaRex.SetDriverHeaders");
                    RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.Server, logMessage);
                    return 1;
                }
                NormalizePathSeparators(ref docName);
                ServerType serverType = GetDriverServerType(type);
                // The editor is chosen by server type. It is used only to open the related channel
                // document and to supply the file extension for propagation.
                AbstractEditor channelEditor = null;
                if (serverType == ServerType.Database)
                {
                    channelEditor = new DatabaseEditor.DBEditor();
                }
                else if (serverType == ServerType.OPCDaClient)
                {
                    channelEditor = new OPCDAClientEditor.OPCDAEditor();
                }
                else if (serverType == ServerType.OPCUaClient)
                {
                    channelEditor = new OPCUAClientEditor.OPCUAEditor();
                }
                else if (serverType == ServerType.Driver)
                {
                    channelEditor = new DriverEditor();
                    // As in GetDriverHeader, the driver type is replaced by its vendor name before
                    // any path is built.
                    string driverType = GetVendorName(type, out JObject driverJDoc);
                    if (string.IsNullOrEmpty(driverType))
                    {
                        logMessage = string.Format(StringTable.TordaLin_No_Type, "DorvaRex.SetDriverHeaders", type);
                        RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.Server, logMessage);
                        return 1;
                    }
                    type = driverType;
                }
                else if (serverType == ServerType.OPCHdaClient)
                {
                    logMessage = string.Format(StringTable.TordaLin_SetHeader_InvalidFunctionality, "OPC HDA Client");
                    RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.Server, logMessage);
                    return 1;
                }
                else
                {
                    logMessage = string.Format(StringTable.TordaLin_InvalidParameter, "DorvaRex.SetDriverHeaders");
                    RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.Server, logMessage);
                    return 1;
                }
                // Unlike GetDriverHeader, this lookup uses the channel path and channel document
                // helpers.
                string path = GetChannelFilePath(docName, type);
                AbstractDocument doc = GetAbstractChannelDriverDocument(docName, type);
                if (doc is null)
                {
                    logMessage = string.Format(StringTable.TordaLin_DocumentNotFound, "DorvaRex.SetDriverHeaders", path);
                    RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.Server, logMessage);
                    return 3;
                }

                //Try get related document
                IDocument relatedDoc = null;
                // Only documents implementing IDriverAsDeviceDocument have a related channel,
                // whose file name comes from GetChannelName(true). Any other document ends with
                // code 3 even though it was found.
                if (doc is IDriverAsDeviceDocument driverAsDeviceDoc)
                {
                    var fullname = driverAsDeviceDoc.GetChannelName(true);
                    if (File.Exists(fullname) && channelEditor is not null)
                    {
                        relatedDoc = channelEditor.CreateDocument(fullname);
                    }
                }

                if (relatedDoc is null)
                {
                    logMessage = string.Format(StringTable.DorvaRex_SetDriverHeaders_Error_ChannelNotFound, "DorvaRex.SetDriverHeaders", path);
                    RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.Server, logMessage);
                    return 3;
                }

                //SET
                int fail = 0;
                // The counters decide whether anything is saved and which code is returned.
                int succes = 0;
                foreach (KeyValuePair<string, string> item in dic)
                {
                    // Each pair is applied to the document; it is written to the channel only when
                    // setChannelDrivers is true. The channel's result does not affect the
                    // counters.
                    string key = item.Key, value = item.Value;
                    //For this
                    bool isUpdateOK = doc.UpdateDocProperty(key, value);
                    //For channel
                    if (setChannelDrivers)
                        relatedDoc.UpdateDocProperty(key, value);

                    if (isUpdateOK)
                    {
                        succes++;
                    }
                    else
                    {
                        fail++;
                        logMessage = string.Format(StringTable.TordaLin_InvalidProperty, "DorvaRex.SetDriverHeaders", key, type);
                        RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.Server, logMessage);
                    }
                }
                // Nothing is saved if every key was rejected. For example, with three keys and one
                // rejected, succes is 2 and fail is 1: both documents are saved, the change
                // propagates, the event fires, and the call returns 2.
                if (succes > 0)
                {
                    //Save Device
                    if (setChannelDrivers)
                        relatedDoc.Save();

                    //Save Channel
                    doc.Save();

                    // Propagation happens only at the top-level call; recursive calls pass false,
                    // so they neither touch the channel nor recurse further.
                    if (setChannelDrivers && relatedDoc is not null && channelEditor is not null)
                    {
                        //Get all files
                        string parentFolder = null;
                        if (serverType == ServerType.Driver)
                        {
                            // parentFolder is the prefix removed from each found file to turn it
                            // back into a document name. Database has no folder here, so it never
                            // propagates.
                            parentFolder = Path.Combine(Paths.DriverPath, type + Path.DirectorySeparatorChar);
                        }
                        else if (serverType == ServerType.OPCUaClient)
                        {
                            parentFolder = Paths.OPCUAClientPath;
                        }
                        else if (serverType == ServerType.OPCDaClient)
                        {
                            parentFolder = Paths.OPCDAClientPath;
                        }

                        if (parentFolder is not null)
                        {
                            // The search covers every file with the editor's extension under the
                            // channel's folder, including subfolders.
                            foreach (string file in Directory.GetFiles(relatedDoc.Folder, "*." + channelEditor.Extention, SearchOption.AllDirectories))
                            {
                                // The file whose path equals this document's path is skipped
                                // because it was just updated.
                                if (file == path)
                                    continue;

                                // Example: with parentFolder "X/Vendor/", the file
                                // "X/Vendor/Dev1.ext" becomes "Dev1". Replace removes every
                                // occurrence of each string. The recursive call's return code is
                                // ignored.
                                SetDriverHeaders(
                                        file.Replace(parentFolder, "").Replace("." + channelEditor.Extention, ""),
                                        type,
                                        dic,
                                        false);
                            }
                        }
                    }

                    //Update
                    string filename = GetPathTail(doc);
                    // The event receives the document's path tail, the resolved type and the whole
                    // dictionary, including any keys that were rejected.
                    UpdateDocumentPropertyEvent?.Invoke(filename, type, dic);
                }
                if (fail > 0)
                {
                    // Code 2 is returned after the accepted keys have already been saved and
                    // propagated.
                    logMessage = string.Format(StringTable.TordaLin_SetHeader_InvalidProperty_Debug, path);
                    RuntimeLogger.Log(MessageSeverity.DEBUG, RuntimeSource.Server, logMessage);
                    return 2;
                }
                logMessage = string.Format(StringTable.TordaLin_SetHeader_Debug, path);
                RuntimeLogger.Log(MessageSeverity.DEBUG, RuntimeSource.Server, logMessage);
                return 0;
            }
            catch (Exception ex)
            {
                // Any exception returns 1; saves made before it are not undone.
                logMessage = string.Format(StringTable.TordaLin_Exception, "DorvaRex.SetDriverHeaders", ex.Message);
                RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.Server, logMessage);
                return 1;
            }
        }
    }
}
