/*
 * Sets or clears the read trigger on a driver document, saves it and logs each outcome.
 * SetTriggerOnRead first rejects an empty document name, then resolves the server type from the
 * type string. Only the Driver server type goes on, and only when a vendor name is found and it is
 * not "Mqtt". The document is then loaded, compared with the requested state, updated and saved,
 * after which UpdateReadWriteEvent is raised with the document's path tail. Any exception is
 * logged and reported as false.
 */
using System;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Newtonsoft.Json.Linq;

namespace DriverEditor.Util
{
    public abstract partial class DriverUtil
    {
        /// <summary>
        /// Returns true only when the document was changed and saved; every other path logs an
        /// ERROR entry and returns false. A null tag is accepted and treated as an empty string.
        /// </summary>
        public static bool SetTriggerOnRead(string docName, string type, bool enable, string tag)
        {
            string errorMessage = string.Empty;
            bool result = true;

            try
            {
                if (string.IsNullOrEmpty(docName))
                {
                    errorMessage = string.Format(StringTable.TordaLin_InvalidParameter, "DorvaRex.SetTriggerOnRead");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.DRIVER_EDITOR, errorMessage);
                    return result = false;
                }

                string triggerTag;
                string driverFilePath;

                string fType;
                JObject cConfig;

                // docName is passed by ref, so the normalized name is the one used by the path
                // lookup and the document lookup further down.
                NormalizePathSeparators(ref docName);

                var driverType = GetDriverServerType(type);

                // Each OPC client type and Database is refused with its own message naming the
                // server kind; any type that is not listed falls to the default branch.
                switch (driverType)
                {
                    case ServerType.OPCHdaClient:
                        errorMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty, "DorvaRex.SetTriggerOnRead",
                            "Trigger", "OPC HDA Client");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.DRIVER_EDITOR, errorMessage);
                        return result = false;

                    case ServerType.OPCDaClient:
                        errorMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty, "DorvaRex.SetTriggerOnRead",
                            "Trigger", "OPC DA Client");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.DRIVER_EDITOR, errorMessage);
                        return result = false;

                    case ServerType.OPCUaClient:
                        errorMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty, "DorvaRex.SetTriggerOnRead",
                            "Trigger", "OPC UA Client");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.DRIVER_EDITOR, errorMessage);
                        return result = false;

                    case ServerType.Database:
                        errorMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty, "DorvaRex.SetTriggerOnRead",
                            "Trigger", "Database");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.DRIVER_EDITOR, errorMessage);
                        return result = false;

                    case ServerType.Driver:
                        fType = GetVendorName(type, out cConfig);

                        if (string.IsNullOrEmpty(fType))
                        {
                            errorMessage = string.Format(StringTable.TordaLin_No_Type, "DorvaRex.SetTriggerOnRead", type);
                            RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.DRIVER_EDITOR, errorMessage);
                            return result = false;
                        }

                        if (fType == "Mqtt")
                        {
                            errorMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty, "DorvaRex.SetTriggerOnRead",
                                "Trigger", "Mqtt");
                            RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.DRIVER_EDITOR, errorMessage);
                            return result = false;
                        }

                        // From here on the vendor name replaces the caller's type string, so the
                        // file path, the document lookup and the raised event all use the vendor
                        // name.
                        type = fType;
                        break;

                    default:
                        errorMessage = string.Format(StringTable.TordaLin_InvalidParameter, "DorvaRex.SetTriggerOnRead");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.DRIVER_EDITOR, errorMessage);
                        return result = false;
                }

                // The path is only used in the log messages of this method.
                driverFilePath = GetDriverFilePath(docName, type);

                var drivDocument = GetDriverDocument(docName, type);
                if (drivDocument is not null)
                {
                    // Replacing null with an empty string keeps the ToUpper comparison below from
                    // being called on null and stops null from reaching event handlers.
                    if (tag is null)
                        tag = string.Empty;

                    var _tag = drivDocument.IsTriggerRead;
                    triggerTag = drivDocument.TriggerRead;

                    // The tag comparison ignores case, and a request that changes nothing counts
                    // as a failure. For example, with the trigger enabled on "Tag1", calling with
                    // enable true and "TAG1" logs ValueAlreadyDefined, skips the save and returns
                    // false.
                    if (_tag == enable && triggerTag.ToUpper() == tag.ToUpper())
                    {
                        errorMessage = string.Format(StringTable.TordaLin_ValueAlreadyDefined, "DorvaRex.SetTriggerOnRead",
                            "Trigger", driverFilePath);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.DRIVER_EDITOR, errorMessage);
                        return result = false;
                    }

                    drivDocument.IsTriggerRead = enable;

                    if (enable)
                    {
                        drivDocument.TriggerRead = tag;
                    }
                    else
                    {
                        // When disabling, the event receives the tag that was stored before, not
                        // the caller's argument, so handlers learn which tag was dropped. The
                        // stored tag is then cleared.
                        tag = triggerTag;
                        drivDocument.TriggerRead = string.Empty;

                        errorMessage = string.Format(StringTable.TordaLin_SetReadWritePropertyToFalse,
                            "Trigger", "Tag", "DorvaRex.SetTriggerOnRead", "string.Empty");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.INFO, RuntimeSource.DRIVER_EDITOR, errorMessage);
                    }

                    // The event below is raised only after Save returns, so a failing save throws
                    // into the catch and handlers are not notified.
                    drivDocument.Save();

                    var config = GetPathTail(drivDocument);
                    // Copying the event into a local before the null check means a handler removed
                    // between the check and the call cannot cause a null invocation.
                    var updateEvent = UpdateReadWriteEvent;

                    if (updateEvent is not null)
                    { 
                        updateEvent(config, type, true, enable, true, tag);
                    }

                    errorMessage = string.Format(StringTable.TordaLin_SetReadWrite_Debug, "DorvaRex.SetTriggerOnRead",
                        "Trigger", driverFilePath);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.DRIVER_EDITOR, errorMessage);
                    return result = true;
                }
                else
                {
                    errorMessage = string.Format(StringTable.TordaLin_DocumentNotFound, "DorvaRex.SetTriggerOnRead", driverFilePath);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.DRIVER_EDITOR, errorMessage);
                    return result = false;
                }
            }
            catch (Exception ex)
            {
                // This also catches exceptions thrown by event handlers. In that case the document
                // has already been saved, yet the method still returns false.
                errorMessage = string.Format(StringTable.TordaLin_Exception, "DorvaRex.SetTriggerOnRead", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.DRIVER_EDITOR, errorMessage);
                return result = false;
            }
        }
    }
}
