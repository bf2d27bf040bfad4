/*
 * Keeps one shared editor for each of four document kinds (database, driver, OPC DA client, OPC UA
 * client) and exposes each editor's document list. Also holds four static delegate fields, each
 * with a register and unregister pair. Registering is skipped while
 * LogicalCompiler.ValidatingApplication is set, and otherwise keeps at most one entry per handler
 * method. AppendTags binds runtime tags to an addressing document: it resolves the document,
 * builds a communication URI for each accepted tag, writes it into the tag and saves each distinct
 * root tag manager once.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DatabaseEditor;
using Editors;
using Kernel.Logic;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.Tag;
using Newtonsoft.Json.Linq;
using OPCDAClientEditor;
using OPCUAClientEditor;

using System;
using System.Collections.Generic;
using System.IO;

namespace DriverEditor.Util
{
    public abstract partial class DriverUtil
    {
        #region Statics

        /// <summary>
        /// These four instances are built once per process and shared by the document-list
        /// properties and by DriverEditors, so both always reach the same editor state.
        /// </summary>
        private static readonly DBEditor dbEditor = new();
        private static readonly DriverEditor driverEditor = new();
        private static readonly OPCDAEditor opcDaEditor = new();
        private static readonly OPCUAEditor opcUaEditor = new();
        /// <summary>
        /// Lookups ignore case by ordinal comparison, so "modbustcp" and "MODBUSTCP" both resolve
        /// to ServerType.ModbusTCP.
        /// </summary>
        private static readonly Dictionary<string, ServerType> ServerTypesByName = new(StringComparer.OrdinalIgnoreCase)
        {
          { ServerType.ADS.ToString(), ServerType.ADS },
          { ServerType.DA.ToString(), ServerType.DA },
          { ServerType.DB.ToString(), ServerType.DB },
          { ServerType.HDA.ToString(), ServerType.HDA },
          { ServerType.IEC104.ToString(), ServerType.IEC104 },
          { ServerType.ModbusRTU.ToString(), ServerType.ModbusRTU },
          { ServerType.ModbusTCP.ToString(), ServerType.ModbusTCP },
          { ServerType.OPCUA.ToString(), ServerType.OPCUA },
          { ServerType.OPC.ToString(), ServerType.OPC },
          { ServerType.S7.ToString(), ServerType.S7 },
          { ServerType.TCPNET.ToString(), ServerType.TCPNET },
          { ServerType.UDP.ToString(), ServerType.UDP },
          // The kinds that are no driver, as the scripts name them ("OPC DA Client", ...; "Database" is DB's name).
          { nameof(ServerType.OPCDaClient), ServerType.OPCDaClient },
          { nameof(ServerType.OPCUaClient), ServerType.OPCUaClient },
          { ServerType.OPCHdaClient.ToString(), ServerType.OPCHdaClient },
        };
        /// <summary>
        /// The editor of each kind of document; the same instances the document-list properties use.
        /// </summary>
        private static readonly Dictionary<ServerType, AbstractEditor> DriverEditors = new()
        {
          { ServerType.Database, dbEditor }, { ServerType.Driver, driverEditor }, { ServerType.OPCDaClient, opcDaEditor }, { ServerType.OPCUaClient, opcUaEditor }
        };
        /// <summary>
        /// Holds the names of ten driver kinds, the same ones listed in ServerTypesByName except DB
        /// and HDA.
        /// </summary>
        private static readonly string[] supportedDrivers =
        {
          ServerType.ADS.ToString(),
          ServerType.DA.ToString(),
          ServerType.IEC104.ToString(),
          ServerType.ModbusRTU.ToString(),
          ServerType.ModbusTCP.ToString(),
          ServerType.OPCUA.ToString(),
          ServerType.OPC.ToString(),
          ServerType.S7.ToString(),
          ServerType.TCPNET.ToString(),
          ServerType.UDP.ToString()
        };
        private static DriverUtil instance;

        #endregion Statics

        #region Properties

        /// <summary>
        /// Each read calls GetAllDocuments again on the shared editor instead of caching, so two
        /// reads may differ if documents change in between.
        /// </summary>
        public static IList<string> DBDocs => dbEditor.GetAllDocuments();
        public static IList<string> DriverDocs => driverEditor.GetAllDocuments();
        public static IList<string> OPCDADocs => opcDaEditor.GetAllDocuments();
        public static IList<string> OPCUADocs => opcUaEditor.GetAllDocuments();

        #endregion Properties

        #region Read and write

        /// <summary>
        /// Public multicast field; the register and unregister methods below keep each handler
        /// method in it at most once.
        /// </summary>
        public static UpdateReadWrite UpdateReadWriteEvent;

        /// <summary>
        /// Registra um evento para ser ativado quando houver troca de dados com drivers
        /// </summary>
        /// <param name="handler"></param>
        public static void RegisterUpdateReadWriteEvent(UpdateReadWrite handler)
        {
            // While an application is being validated nothing is registered, so no handler can
            // fire during validation.
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            else if (UpdateReadWriteEvent == null)
            {
                UpdateReadWriteEvent += handler;
            }
            else
            {
                // Removing any entry with the same method before adding means a second
                // registration replaces the first instead of making the handler run twice.
                UnregisterUpdateReadWriteEvent(handler);
                UpdateReadWriteEvent += handler;
            }
        }

        /// <summary>
        /// Remove um evento para ser ativado quando houver troca de dados com drivers
        /// </summary>
        /// <param name="handler"></param>
        public static void UnregisterUpdateReadWriteEvent(UpdateReadWrite handler)
        {
            if (UpdateReadWriteEvent != null)
            {
                // The invocation list is copied into an array first, so each removal builds a new
                // delegate while the loop still walks the old, unchanged snapshot.
                Delegate[] delegates = UpdateReadWriteEvent.GetInvocationList();

                for (int index = 0; index < delegates.Length; index++)
                {
                    Delegate e = delegates[index];

                    // Matching is by method only, not by target, so a handler bound to another
                    // instance of the same method is removed too; handler must be non-null here,
                    // since its Method is read.
                    if (e.Method == handler.Method)
                    {
                        UpdateReadWriteEvent -= (UpdateReadWrite)e;
                    }
                }
            }
        }

        #endregion Read and write

        #region Driver event

        public static InitDriver InitDriverEvent;

        /// <summary>
        /// Registra um evento para ser ativado antes do início da execução de um ou mais drivers
        /// </summary>
        /// <param name="handler"></param>
        public static void RegisterInitDriverEvent(InitDriver handler)
        {
            // Same guard as the read and write event: no registration while validating.
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            else if (InitDriverEvent == null)
            {
                InitDriverEvent += handler;
            }
            else
            {
                // Remove then add, so re-registering the same method leaves exactly one entry.
                UnregisterInitDriverEvent(handler);
                InitDriverEvent += handler;
            }
        }

        /// <summary>
        /// Remove um evento para ser ativado antes do início da execução de um ou mais drivers
        /// </summary>
        /// <param name="handler"></param>
        public static void UnregisterInitDriverEvent(InitDriver handler)
        {
            if (InitDriverEvent != null)
            {
                // Snapshot of the invocation list, so removing entries inside the loop is not
                // affected by the field changing.
                Delegate[] delegates = InitDriverEvent.GetInvocationList();

                for (int index = 0; index < delegates.Length; index++)
                {
                    Delegate e = delegates[index];

                    if (e.Method == handler.Method)
                    {
                        InitDriverEvent -= (InitDriver)e;
                    }
                }
            }
        }

        public static FinishDriver FinishDriverEvent;

        /// <summary>
        /// Registra um evento para ser ativado depois da finalização da execução de um ou mais drivers
        /// </summary>
        /// <param name="handler"></param>
        public static void RegisterFinishDriverEvent(FinishDriver handler)
        {
            // The same rule as the other register methods, written as a positive test:
            // registration only happens outside validation.
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (FinishDriverEvent == null)
                {
                    FinishDriverEvent += handler;
                }
                else
                {
                    // Drops any earlier entry for this handler method before adding it again.
                    UnregisterFinishDriverEvent(handler);
                    FinishDriverEvent += handler;
                }
            }

            return;
        }

        /// <summary>
        /// Remove um evento para ser ativado depois da finalização da execução de um ou mais drivers
        /// </summary>
        /// <param name="handler"></param>
        public static void UnregisterFinishDriverEvent(FinishDriver handler)
        {
            if (FinishDriverEvent != null)
            {
                // Iterates a fixed copy of the list; entries are removed by method identity, as in
                // the other unregister methods.
                Delegate[] delegates = FinishDriverEvent.GetInvocationList();

                for (int index = 0; index < delegates.Length; index++)
                {
                    Delegate e = delegates[index];

                    if (e.Method == handler.Method)
                    {
                        FinishDriverEvent -= (FinishDriver)e;
                    }
                }
            }
        }

        #endregion Driver event

        #region Update event

        /// <summary>
        /// Handlers registered here are meant for edits to an addressing document; they follow the
        /// same one-entry-per-method rule.
        /// </summary>
        public static UpdateDocumentProperty UpdateDocumentPropertyEvent;

        /// <summary>
        /// Registra um evento para ser ativado quando um documento de endereçamento for editado
        /// </summary>
        /// <param name="handler"></param>
        public static void RegisterUpdateDocumentPropertyEvent(UpdateDocumentProperty handler)
        {
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            else if (UpdateDocumentPropertyEvent == null)
            {
                UpdateDocumentPropertyEvent += handler;
            }
            else
            {
                // Replacing any earlier entry keeps a handler from running twice for one edit.
                UnregisterUpdateDocumentPropertyEvent(handler);
                UpdateDocumentPropertyEvent += handler;
            }
        }

        /// <summary>
        /// Remove um evento para ser ativado quando um documento de endereçamento for editado
        /// </summary>
        /// <param name="handler"></param>
        public static void UnregisterUpdateDocumentPropertyEvent(UpdateDocumentProperty handler)
        {
            if (UpdateDocumentPropertyEvent != null)
            {
                // The removal loop works on this snapshot, so the field can shrink safely while it
                // runs.
                Delegate[] delegates = UpdateDocumentPropertyEvent.GetInvocationList();

                for (int index = 0; index < delegates.Length; index++)
                {
                    Delegate e = delegates[index];

                    if (e.Method == handler.Method)
                    {
                        UpdateDocumentPropertyEvent -= (UpdateDocumentProperty)e;
                    }
                }
            }
        }

        #endregion Update event

        #region AppendTags

        /// <summary>
        /// Returns true only if at least one tag got a new communication URI and its root tag
        /// manager was saved. Tags that are missing, dummy, already bound elsewhere or given null
        /// properties are skipped with a warning. Any exception is logged and turns into false, but
        /// URIs already written to earlier tags stay in memory.
        /// </summary>
        public static bool AppendTags(string driverName, string type, Dictionary<string, Dictionary<string, string>> tagsData, bool overwrite = false)
        {
            try
            {
                // An empty name, a null dictionary or one with no entries is rejected at once,
                // before any lookup.
                if (string.IsNullOrEmpty(driverName) || tagsData == null || tagsData.Count == 0)
                {
                    var msg = string.Format(StringTable.TordaLin_InvalidParameter, "DorvaRex.AppendTags");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.Drivers, msg);
                    return false;
                }

                string docAlias = driverName;

                // A rooted path is reduced to its file name without extension, so
                // "C:\docs\Line1.xml" gives the alias "Line1", used in messages and in relative
                // lookups.
                if (Path.IsPathRooted(driverName))
                {
                    docAlias = Path.GetFileNameWithoutExtension(driverName);
                }

                // The alias is normalized in place before any lookup uses it.
                NormalizePathSeparators(ref docAlias);

                Dictionary<string, string> commProperties = null;
                // Only Driver, Database, OPCDaClient and OPCUaClient go on to the lookup;
                // OPCHdaClient and every other value return false.
                var serverType = GetDriverServerType(type);
                switch (serverType)
                {
                    case ServerType.Driver:
                        {
                            // The vendor name replaces type for the document lookup below, while
                            // serverType stays Driver, so the saved Server field still reads Driver and
                            // not the vendor.
                            string driverType = GetVendorName(type, out JObject item);
                            // A driver type with no vendor name cannot be matched to a document,
                            // so the call fails here.
                            if (string.IsNullOrEmpty(driverType))
                            {
                                var msg = string.Format(StringTable.TordaLin_No_Type, "DorvaRex.AppendTags", type);
                                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.Drivers, msg);
                                return false;
                            }

                            // These properties give the ordered keys and default values that each
                            // tag's item string is built from below.
                            commProperties = JsonHelper.GetItemsProperties(item);
                            type = driverType;
                        }
                        // Driver falls through here so it shares the document lookup, with
                        // commProperties and the vendor type already set above; every other path
                        // that reaches this block leaves commProperties null.
                        goto case ServerType.Database;

                    // OPC HDA client documents cannot take appended tags, so this kind is rejected
                    // with its own message.
                    case ServerType.OPCHdaClient:
                        {
                            var msg = string.Format(StringTable.TordaLin_AppendTags_InvalidFunctionality, "OPC HDA Client");
                            RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.Drivers, msg);
                            return false;
                        }

                    // Any kind not handled above, including an unknown type, falls here and
                    // returns false.
                    default:
                        {
                            var msg = string.Format(StringTable.TordaLin_InvalidParameter, "DorvaRex.AppendTags");
                            RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.Drivers, msg);
                            return false;
                        }

                    case ServerType.Database:
                    case ServerType.OPCDaClient:
                    case ServerType.OPCUaClient:
                        string docName;
                        AbstractDocument doc;

                        // The rootedness test uses the original driverName: a relative name is
                        // looked up by its alias, while a rooted path is used as it stands for
                        // both the lookup and the error message.
                        if (!Path.IsPathRooted(driverName))
                        {
                            docName = GetDriverFilePath(docAlias, type);
                            doc = GetAbstractDriverDocument(docAlias, type);
                        }
                        else
                        {
                            docName = driverName;
                            doc = GetAbstractDriverDocument(docName, type);
                        }

                        // Nothing is changed on any tag if the document is not found.
                        if (doc == null)
                        {
                            var msg = string.Format(StringTable.TordaLin_DocumentNotFound, "DorvaRex.AppendTags", docName);
                            RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.Drivers, msg);
                            return false;
                        }

                        // Every tag bound in this call gets this same group value in its URI.
                        var group = GetDocumentFullPath(doc);

                        // Collects the distinct root tag managers, so each is saved once however
                        // many of its tags change.
                        List<TagManager> toSave = new();
                        foreach (var tag in tagsData)
                        {
                            string tagName = tag.Key;

                            //Get the tag from the current app
                            var runtimeTag = TagManager.GetRuntimeTagFromTagName(tagName) as ITag;

                            // A name with no runtime tag in the current application is skipped;
                            // the other tags still go on.
                            if (runtimeTag == null)
                            {
                                var msg = string.Format(StringTable.TordaLin_AppendTags_NoTag, tagName, docAlias);
                                RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, RuntimeSource.Drivers, msg);
                                continue;
                            }

                            // Dummy tags are treated like missing ones and skipped with the same
                            // warning.
                            if (TagManager.IsDummyTag(runtimeTag))
                            {
                                var msg = string.Format(StringTable.TordaLin_AppendTags_NoTag, tagName, docAlias);
                                RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, RuntimeSource.Drivers, msg);
                                continue;
                            }

                            var server = runtimeTag.CommUri.Server;
                            // An empty server or NONE, compared without regard to case, means the
                            // tag is free to bind.
                            if (!string.IsNullOrEmpty(server) && server.ToUpper() != ServerType.NONE.ToString().ToUpper())
                            {
                                // An already bound tag is only rebound when overwrite is set and
                                // its server equals this call's server type. For example, with
                                // serverType Driver and overwrite true, a tag on "Driver" is
                                // rebound, but one on "ModbusTCP" is skipped.
                                if (!(overwrite && server.ToUpper() == serverType.ToString().ToUpper()))
                                {
                                    //Its communication already exists
                                    var msg = string.Format(StringTable.TordaLin_AppendTags_TagInUse, tagName, docAlias);
                                    RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, RuntimeSource.Drivers, msg);
                                    continue;
                                }
                            }

                            var properties = tag.Value;
                            // A null property set cannot build an item string, so that tag is
                            // skipped.
                            if (properties == null)
                            {
                                var msg = string.Format(StringTable.TordaLin_AppendTags_NullCommProperties, tagName, docAlias);
                                RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, RuntimeSource.Drivers, msg);
                                continue;
                            }

                            // The copy makes key lookups ignore case and leaves the caller's
                            // dictionary untouched.
                            properties = new Dictionary<string, string>(properties, StringComparer.InvariantCultureIgnoreCase);

                            //Construct the communication string
                            var item = string.Empty;
                            // Only the Driver path sets commProperties; the database and OPC
                            // client paths use the single "Item" value instead.
                            if (commProperties != null)
                            {
                                foreach (var prop in commProperties)
                                {
                                    item += "¨";
                                    // Each comm property adds the separator and then the tag's
                                    // value, or the property's default if the tag lacks the key.
                                    // With defaults Address=0 and Size=1 and tag properties
                                    // {address: 40001}, the result is "¨40001¨1", with a leading
                                    // separator. A null value becomes empty.
                                    item += properties.TryGetValue(prop.Key, out string str)
                                        ? str ?? string.Empty
                                        : prop.Value;
                                }
                            }
                            else
                            {
                                // A missing or null "Item" gives an empty item string.
                                item = properties.TryGetValue("Item", out string str) ? str ?? string.Empty : string.Empty;
                            }

                            // Server is the resolved server type name, so for vendor drivers it
                            // reads Driver, not the vendor name.
                            var commURI = new CommURI()
                            {
                                Server = serverType.ToString(),
                                Group = group,
                                Item = item
                            };

                            //Assign the communication to the tag
                            runtimeTag.Comm.Value = commURI.Uri;

                            //Save all exposed tag lists
                            var tm = runtimeTag.GetParent();
                            // Climbs to the topmost tag manager, since saving happens at the root
                            // and not at the tag's direct parent.
                            while (tm?.GetParent() != null)
                            {
                                tm = tm.GetParent();
                            }

                            // A tag whose parent is null still gets its new value in memory but
                            // adds no manager to save.
                            if (tm != null && !toSave.Contains(tm))
                            {
                                toSave.Add(tm);
                            }
                        }

                        // Success depends only on a root being collected, so a call where some
                        // tags were skipped can still return true.
                        if (toSave.Count > 0)
                        {
                            foreach (var tm in toSave)
                            {
                                tm.Save();
                            }

                            var msg = string.Format(StringTable.TordaLin_AppendTags_Debug, docName);
                            RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.Drivers, msg);
                            return true;
                        }
                        else
                        {
                            // No tag was accepted, so nothing was saved and the call reports
                            // failure.
                            var msg = string.Format(StringTable.TordaLin_AppendTags_NoTagsAdded, docName);
                            RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.Drivers, msg);
                            return false;
                        }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from lookups, URI building or saving all end here and turn into a
                // logged error and false.
                var msg = string.Format(StringTable.TordaLin_Exception, "DorvaRex.AppendTags", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.Drivers, msg);
                return false;
            }
        }

        #endregion AppendTags
    }
}
