/*
 * Switches a driver document's trigger-on-write flag, together with the tag that fires it, then
 * saves the document and broadcasts the change. SetTriggerOnWrite first checks the document name.
 * It maps the driver type to a server type and, for plain drivers, to a vendor name that replaces
 * the type for all later lookups. The OPC, database and default server types are refused, as are
 * three vendor kinds. It then loads the document and stops when nothing would change. Otherwise it
 * writes the new values, saves, raises UpdateReadWriteEvent and logs the outcome; each failure
 * path logs an error and returns false.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;

namespace DriverEditor.Util
{
    public abstract partial class DriverUtil
    {
        /// <summary>
        ///     Método interno de Drivers para habilitar ou desabilitar o trigger on Write.
        /// </summary>
        /// <param name="docName">Nome do documento</param>
        /// <param name="type">Tipo de driver</param>
        /// <param name="enable">Habilitar ou desabilitar</param>
        /// <param name="tag">Tag</param>
        public static bool SetTriggerOnWrite(string docName, string type, bool enable, string tag)
        {
            ServerType serverType;
            DriverDocument doc;
            bool currentTriggerWrite;
            string triggerWrite;

            string filePath;
            string message;
            string errorMessage;

            string vendorName;
            string pathTail;
            JObject driverJInfo;
            UpdateReadWrite updateReadWrite;

            try
            {
                // Checked before NormalizePathSeparators rewrites docName in place through its ref
                // parameter.
                if (string.IsNullOrEmpty(docName))
                {
                    errorMessage = string.Format(StringTable.TordaLin_InvalidParameter, "DorvaRex.SetTriggerOnWrite");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Plugin, errorMessage);
                    return false;
                }

                // Both GetDriverFilePath and GetDriverDocument receive the normalized name, so the
                // separators must be fixed here first.
                NormalizePathSeparators(ref docName);

                // Identifica qual driver está utilizando este método e determina como será feita a busca dos parâmetros desse driver
                // caso o tipo não exista na lista, a execução do método será encerrada
                serverType = GetDriverServerType(type);
                switch (serverType)
                {
                    case ServerType.Driver:
                        vendorName = GetVendorName(type, out driverJInfo);
                        // An empty vendor name means the type is not a known driver, so nothing
                        // further can be looked up.
                        if (string.IsNullOrEmpty(vendorName))
                        {
                            errorMessage = string.Format(StringTable.TordaLin_No_Type, "DorvaRex.SetTriggerOnWrite", type);
                            RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Plugin, errorMessage);
                            return false;
                        }

                        switch (vendorName)
                        {
                            // These vendor kinds share the Driver server type but have no
                            // trigger-on-write property, so they are rejected before any document
                            // is touched.
                            case "Modbus-FC23":
                            case "TxRx":
                            case "WebApi":
                                errorMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty,
                                                   "DorvaRex.SetTriggerOnWrite", "Trigger",
                                                   vendorName);
                                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Plugin, errorMessage);
                                return false;
                        }

                        // From here on, type holds the vendor name rather than the caller's value,
                        // and the file path, document lookup and event all use it.
                        type = vendorName;
                        break;

                    case ServerType.OPCHdaClient:
                        errorMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty, "DorvaRex.SetTriggerOnWrite",
                                                     "Trigger", "OPC HDA Client");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Plugin, errorMessage);
                        return false;

                    case ServerType.Database:
                        errorMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty, "DorvaRex.SetTriggerOnWrite",
                                                     "Trigger", "Database");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Plugin, errorMessage);
                        return false;

                    case ServerType.OPCUaClient:
                        errorMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty, "DorvaRex.SetTriggerOnWrite",
                                                     "Trigger", "OPC UA Client");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Plugin, errorMessage);
                        return false;

                    case ServerType.OPCDaClient:
                        errorMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty, "DorvaRex.SetTriggerOnWrite",
                                                     "Trigger", "OPC DA Client");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Plugin, errorMessage);
                        return false;

                    // Any server type not listed above is reported as an invalid parameter.
                    default:
                        errorMessage = string.Format(StringTable.TordaLin_InvalidParameter, "DorvaRex.SetTriggerOnWrite");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Plugin, errorMessage);
                        return false;
                }

                // The path is built before the lookup so the not-found message below can name the
                // file.
                filePath = GetDriverFilePath(docName, type);

                // Encontra o documento do driver
                doc = GetDriverDocument(docName, type);

                if (doc == null)
                {
                    errorMessage = string.Format(StringTable.TordaLin_DocumentNotFound, "DorvaRex.SetTriggerOnWrite", filePath);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Plugin, errorMessage);
                    return false;
                }

                // A null tag is replaced here so that the ToUpper comparison below cannot throw
                // and enabling stores an empty string instead of null.
                if (tag == null)
                {
                    tag = string.Empty;
                }

                // Pega o valor atual do triggerOnWrite
                currentTriggerWrite = doc.IsTriggerWrite;
                triggerWrite = doc.TriggerWrite;

                // The call counts as a repeat only when both the flag and the tag match, ignoring
                // case. For example, with the trigger on and "Pump1" stored, a request to enable
                // with "PUMP1" returns false and saves nothing. Enabling again with "Pump2" goes
                // through and replaces the tag.
                if (enable == currentTriggerWrite && triggerWrite.ToUpper() == tag.ToUpper())
                {
                    errorMessage = string.Format(StringTable.TordaLin_ValueAlreadyDefined, "DorvaRex.SetTriggerOnWrite", "Trigger", filePath);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Plugin, errorMessage);
                    return false;
                }

                doc.IsTriggerWrite = enable;
                if (enable)
                {
                    doc.TriggerWrite = tag;
                }
                else
                {
                    // When disabling, the tag that was just removed is kept for the event, so
                    // listeners learn which tag stopped triggering rather than receiving the
                    // caller's argument.
                    tag = triggerWrite;
                    doc.TriggerWrite = string.Empty;
                    message = string.Format(StringTable.TordaLin_SetReadWritePropertyToFalse, "Trigger", "Tag",
                                            "DorvaRex.SetTriggerOnWrite", "string.Empty");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Plugin, message);
                }

                // Saved before the event is raised. If Save throws, no event fires and the catch
                // returns false.
                doc.Save();

                pathTail = GetPathTail(doc);

                // Copying the delegate to a local first means a handler that unsubscribes between
                // the null check and the call cannot cause a null invocation.
                updateReadWrite = UpdateReadWriteEvent;
                if (updateReadWrite != null)
                {
                    // Only enable changes between calls; the third and fifth arguments are always
                    // false and true here.
                    updateReadWrite(pathTail, type, false, enable, true, tag);
                }

                // The info message is reached only after the save and the notification have both
                // completed.
                message = string.Format(StringTable.TordaLin_SetReadWrite_Debug, "DorvaRex.SetTriggerOnWrite", "Trigger", filePath);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Plugin, message);
            }
            catch (Exception ex)
            {
                // This catches exceptions from the lookups, Save and event handlers alike. If a
                // handler throws, the document is already saved even though the method returns
                // false.
                errorMessage = string.Format(StringTable.TordaLin_Exception, "DorvaRex.SetTriggerOnWrite", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Plugin, errorMessage);
                return false;
            }

            // True is returned only when the flag and tag were actually changed, saved and
            // announced.
            return true;

        }
    }
}
