/*
 * Deletes a driver, OPC client or database configuration from disk, then unbinds the engine tags
 * that pointed at it. Delete maps the type to a tag group and file extension, works out whether
 * docName names a channel folder or a single driver file, and loads the matching document. It
 * removes the folder or file, plus any custom logic DLL next to a single file, and records the
 * removed document names. It then clears the Comm of each matching tag or vector, saves each
 * affected root TagManager, raises FinishDriverEvent and logs; exceptions are logged and return
 * false.
 */
using Editors;
using Kernel.Helpers;
using Kernel.Tag;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace DriverEditor.Util
{
    public abstract partial class DriverUtil
    {
        /// <summary>
        /// Delete a driver at filesystem.
        /// </summary>
        /// <param name="docName">The name of driver to be deleted.</param>
        /// <param name="type">The driver type.</param>
        /// <returns>true if driver was deleted sucessfully, otherwize false</returns>
        public static bool Delete(string docName, string type)
        {
            // Holds the full names of the removed documents. The tag scan below runs once per
            // entry, so if nothing was removed from disk the list stays empty and no tag is
            // changed.
            List<string> filesFolder = new List<string>();
            try
            {
                if (string.IsNullOrEmpty(docName))
                {
                    var debugMessage = string.Format(ConfigSuite.Internationalization.StringTable.TordaLin_InvalidParameter, "DorvaRex.Delete");
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.debug, Kernel.Messages.RuntimeSource.SVActiveX, debugMessage);

                    return false;
                }

                // docName is passed by ref, so the IsPathRooted and separator checks below see the
                // value this call leaves.
                NormalizePathSeparators(ref docName);

                string tagGroup = string.Empty;
                string extention;
                // serverType picks tagGroup, the engine tag group scanned later, and extention,
                // which identifies a rooted path as a driver file.
                ServerType serverType = GetDriverServerType(type);

                switch (serverType)
                {
                    // Deleting an OPC HDA client is refused with a log entry and a false result.
                    case ServerType.OPCHdaClient:
                        {
                            var debugMessage = string.Format(ConfigSuite.Internationalization.StringTable.TordaLin_Delete_InvalidFunctionality, "OPC HDA Client");
                            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.debug, Kernel.Messages.RuntimeSource.SVActiveX, debugMessage);

                            return false;
                        }

                    case ServerType.OPCDaClient:
                        tagGroup = "OPC Client";
                        extention = ".opcdacl";
                        break;

                    case ServerType.OPCUaClient:
                        tagGroup = "OPC UA Client";
                        extention = ".opcuacl";
                        break;

                    case ServerType.Database:
                        tagGroup = "Database";
                        extention = ".db";
                        break;

                    case ServerType.Driver:
                        {
                            // For drivers, type is replaced by the vendor name. The path helpers
                            // and FinishDriverEvent therefore receive the vendor name, not the
                            // original type string.
                            string vendorName = GetVendorName(type, out JObject driverInfo);
                            if (string.IsNullOrEmpty(vendorName))
                            {
                                var debugMessage = string.Format(ConfigSuite.Internationalization.StringTable.TordaLin_No_Type, "DorvaRex.Delete", type);
                                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.debug, Kernel.Messages.RuntimeSource.SVActiveX, debugMessage);

                                return false;
                            }

                            type = vendorName;
                            tagGroup = "Driver";
                            extention = ".drv";
                            break;
                        }

                    default:
                        {
                            var debugMessage = string.Format(ConfigSuite.Internationalization.StringTable.TordaLin_InvalidParameter, "DorvaRex.Delete");
                            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.debug, Kernel.Messages.RuntimeSource.SVActiveX, debugMessage);

                            return false;
                        }
                }

                bool directory = false;
                bool hasPath = Path.IsPathRooted(docName);
                string fileName;
                Editors.AbstractDocument document;

                // A rooted "...\X.chnl" or a bare name such as "Line1" is treated as a channel
                // folder. A relative path with a separator, or a rooted path ending in extention
                // such as ".drv", is treated as a driver file. Any other rooted path leaves
                // document null, so the call logs and returns false.
                if (hasPath ? docName.EndsWith(".chnl") : !docName.Contains(Path.DirectorySeparatorChar))
                {
                    fileName = GetChannelFolderPath(docName, type);
                    document = GetAbstractChannelDriverDocument(docName, type);
                    // Sends deletion to Directory.Delete below and keeps the single-file branch
                    // from running.
                    directory = true;
                }
                else if (!hasPath || docName.EndsWith(extention))
                {
                    fileName = GetDriverFilePath(docName, type);
                    document = GetAbstractDriverDocument(docName, type);
                }
                else
                {
                    fileName = docName;
                    document = null;
                }

                if (document == null)
                {
                    var debugMessage = string.Format(ConfigSuite.Internationalization.StringTable.TordaLin_DocumentNotFound, "DorvaRex.Delete", fileName);
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.debug, Kernel.Messages.RuntimeSource.SVActiveX, debugMessage);

                    return false;
                }

                // The name is read from the document before anything is deleted and is passed to
                // FinishDriverEvent.
                string driverName = GetPathTail(document);

                // Remove from disk
                if (File.Exists(fileName) && !directory)
                {
                    filesFolder.Add(document.FullNameDocument);

                    string documentName = document.Name;
                    string customLogicFile = string.Concat("SmartView.CustomLogic.", documentName, ".dll");
                    string documentExtention = document.Editor.Extention;
                    // Example: fileName ".../Plc.drv", Name "Plc", Extention "drv" gives
                    // ".../SmartView.CustomLogic.Plc.dll" in the same folder.
                    string customLogicPath = fileName.Replace(string.Concat(documentName, ".", documentExtention), customLogicFile);

                    if (File.Exists(customLogicPath))
                    {
                        File.Delete(customLogicPath);
                    }

                    File.Delete(fileName);
                }
                else if (directory && Directory.Exists(document.Folder))
                {
                    // The driver files are listed before the recursive delete removes the folder,
                    // because the list feeds the tag matching below.
                    filesFolder = ListDriverFiles(document.Folder, type);
                    Directory.Delete(document.Folder, true);
                }

                // DynamicVector entries are checked only when deleting a Driver; for other types
                // only ITag entries can match.
                bool isDriver = serverType == ServerType.Driver;
                List<TagManager> devicesCommToDelete = new List<TagManager>();
                // Matched tags are removed from this list, so later entries of filesFolder do not
                // revisit them.
                IList<ITypeString> tags = TagManager.RetrieveEngineTags(tagGroup);

                foreach (string f in filesFolder)
                {
                    // Iterates backwards so that RemoveAt(i) does not shift entries that have not
                    // been visited yet.
                    for (int i = tags.Count - 1; i >= 0; i--)
                    {
                        var tag = tags[i];
                        TagManager device = null;
                        bool removeTag = false;

                        if (tag is ITag tagRef)
                        {
                            bool sameGroup = IsMatchingTagGroup(tagRef, f);
                            // A match needs the tag's CommUri server to equal the enum name,
                            // ignoring case, and its group to match the removed file.
                            if (serverType.ToString().ToUpper() == tagRef.CommUri.Server.ToUpper() && sameGroup)
                            {
                                // Assigns the Uri of an empty CommURI, which unbinds the tag from
                                // the deleted driver.
                                tagRef.Comm.Value = new CommURI("").Uri;
                                device = tagRef.GetParent();
                                removeTag = true;
                            }
                        }
                        else if (isDriver && tag is DynamicVector dyn)
                        {
                            bool sameGroup = IsMatchingVectorGroup(dyn, f);
                            if (serverType.ToString().ToUpper() == dyn.CommUri.Server.ToUpper() && sameGroup)
                            {
                                dyn.Comm = string.Empty;
                                device = dyn.GetParent();
                                removeTag = true;
                            }
                        }

                        // Climbs to the root TagManager so that changes are saved once per
                        // top-level manager, not once per intermediate parent.
                        while (device != null && device.GetParent() != null)
                        {
                            device = device.GetParent();
                        }

                        // Many tags can share one root; the Contains check keeps each root in the
                        // list once.
                        if (device != null && !devicesCommToDelete.Contains(device))
                        {
                            devicesCommToDelete.Add(device);
                        }

                        if (removeTag)
                        {
                            tags.RemoveAt(i);
                        }
                    }
                }

                // Saving waits until all files and tags are processed, so each root is written
                // once with all of its cleared bindings.
                foreach (TagManager deviceComm in devicesCommToDelete)
                {
                    deviceComm.Save();
                }

                // Raised only when there are subscribers. For drivers, type here is the vendor
                // name.
                FinishDriverEvent?.Invoke(driverName, type);

                var deleteMessage = string.Format(ConfigSuite.Internationalization.StringTable.TordaLin_Delete_Debug, fileName);
                // Success is logged at info severity; every failure path logs at debug.
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.info, Kernel.Messages.RuntimeSource.SVActiveX, deleteMessage);

                return true;
            }
            catch (Exception ex)
            {
                // Deletions that finished before the exception are not undone; the method still
                // returns false.
                var debugMessage = string.Format(ConfigSuite.Internationalization.StringTable.TordaLin_Exception, "DorvaRex.Delete", ex.Message);
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.debug, Kernel.Messages.RuntimeSource.SVActiveX, debugMessage);
                return false;
            }
        }
    }
}
