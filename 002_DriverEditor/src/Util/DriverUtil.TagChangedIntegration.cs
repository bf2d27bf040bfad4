/*
 * Toggles a driver document's tag-changed-on-write flag, and runs an interactive tag integration
 * for a driver document. SetTagChangedOnWrite normalises the document name and rejects server
 * types and vendor types that lack the property. It then loads the document, changes the flag only
 * when it differs, saves, and notifies any UpdateReadWriteEvent subscriber. OpenTagIntegration
 * loads the document, shows a TagIntegrationDlg and hands the chosen tags to
 * DriversClientHelper.TagIntegration. Both methods log and swallow exceptions, returning false or
 * -1 instead of throwing.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DriverEditor.Dialogs;
using Kernel.AppClient;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using ProjectSettings = ConfigSuite.ProjectSettings;

namespace DriverEditor.Util
{
    public abstract partial class DriverUtil
    {
        /// <summary>
        /// Sets the tag changed on write.
        /// </summary>
        /// <returns><c>true</c>, if tag changed on write was sets, <c>false</c> otherwise.</returns>
        /// <param name="docName">Driver document name.</param>
        /// <param name="type">Type.</param>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        public static bool SetTagChangedOnWrite(string docName, string type, bool enable)
        {
            // Stays false on every rejection path; only the fully successful path returns true.
            bool retVal = false;

            try
            {
                string sMessage;

                if (string.IsNullOrEmpty(docName))
                {
                    sMessage = string.Format(StringTable.TordaLin_InvalidParameter, "DorvaRex.SetTagChangedOnWrite");
                    RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.DRIVEREDITOR, sMessage);

                    return retVal;
                }

                // Lets a name written with either '\' or '/' resolve on the current platform
                // before GetDriverFilePath and GetDriverDocument use it.
                NormalizePathSeparators(ref docName);

                // Database and the three OPC client server types are rejected here; every other
                // server type falls through the switch to the vendor check.
                ServerType serverType = GetDriverServerType(type);
                switch (serverType)
                {
                    case ServerType.Database:
                        sMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty, "DorvaRex.SetTagChangedOnWrite", "TagChanged", "Database");
                        RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.DRIVEREDITOR, sMessage);
                        return retVal;

                    case ServerType.OPCUaClient:
                        sMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty, "DorvaRex.SetTagChangedOnWrite", "TagChanged", "OPC UA Client");
                        RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.DRIVEREDITOR, sMessage);
                        return retVal;

                    case ServerType.OPCDaClient:
                        sMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty, "DorvaRex.SetTagChangedOnWrite", "TagChanged", "OPC DA Client");
                        RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.DRIVEREDITOR, sMessage);
                        return retVal;

                    case ServerType.OPCHdaClient:
                        sMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty, "DorvaRex.SetTagChangedOnWrite", "TagChanged", "OPC HDA Client");
                        RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.DRIVEREDITOR, sMessage);
                        return retVal;
                }

                string currType;
                bool exclude = false;

                JObject props;
                currType = GetVendorName(type, out props);

                // An empty vendor name means the type is unknown. Otherwise the Modbus-FC23, TxRx
                // and WebApi vendors are also refused, matched exactly and case-sensitively.
                if (string.IsNullOrEmpty(currType))
                {
                    sMessage = string.Format(StringTable.TordaLin_No_Type, "DorvaRex.SetTagChangedOnWrite", type);
                    RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.DRIVEREDITOR, sMessage);

                    return retVal;
                }
                else if (currType == "Modbus-FC23" || currType == "TxRx" || currType == "WebApi")
                    exclude = true;

                if (exclude)
                {
                    sMessage = string.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty, "DorvaRex.SetTagChangedOnWrite", "TagChanged", currType);
                    RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.DRIVEREDITOR, sMessage);

                    return retVal;
                }

                // From here on the resolved vendor name, not the caller's value, is used for the
                // file path, the document lookup and the event.
                type = currType;

                // Used only in the log messages below.
                string driverFile = GetDriverFilePath(docName, type);

                DriverDocument doc = GetDriverDocument(docName, type);
                if (doc == null)
                {
                    sMessage = string.Format(StringTable.TordaLin_DocumentNotFound, "DorvaRex.SetTagChangedOnWrite", driverFile);
                    RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.DRIVEREDITOR, sMessage);
                    return retVal;
                }

                bool currValue = doc.IsTagChanged;

                // Same as enable == currValue. For example, enable true with the flag already true
                // logs an error and returns false without saving, so a repeated call reports
                // failure.
                if (enable && currValue || !enable && !currValue)
                {
                    sMessage = string.Format(StringTable.TordaLin_ValueAlreadyDefined, "DorvaRex.SetTagChangedOnWrite", "TagChanged", driverFile);
                    RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.DRIVEREDITOR, sMessage);
                    return retVal;
                }

                // The document is saved before the event fires, so subscribers see the stored
                // state.
                doc.IsTagChanged = enable;
                doc.Save();

                string resultFile = GetPathTail(doc);

                // Copying the delegate to a local before the null check keeps a subscriber removed
                // between check and call from causing a null invocation.
                UpdateReadWrite readWrite = UpdateReadWriteEvent;
                if (readWrite != null)
                    readWrite(resultFile, type, false, enable, false, "");

                sMessage = string.Format(StringTable.TordaLin_SetReadWrite_Debug, "DorvaRex.SetTagChangedOnWrite", "TagChanged", driverFile);
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.DEBUG, Kernel.Messages.RuntimeSource.DRIVEREDITOR, sMessage);

                return true;
            }
            catch (Exception ex)
            {
                // Execution then falls through to return false.
                string sMessage = string.Format(StringTable.TordaLin_Exception, "DorvaRex.SetTagChangedOnWrite", ex.Message);
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.DRIVEREDITOR, sMessage);
            }

            return retVal;
        }

        /// <summary>
        /// Opens the tag integration.
        /// </summary>
        /// <param name="docName">Document name.</param>
        /// <param name="type">Driver type.</param>
        /// <returns>The tag integration.</returns>
        public static int OpenTagIntegration(string docName, string type)
        {
            // Results: -1 on exception, 3 when no document is found, dlg.Error when the dialog
            // fails, is cancelled or yields no tags document or list, 0 for an empty selection,
            // otherwise the helper's result.
            int retVal = -1;

            try
            {
                DriverDocument doc = GetDriverDocument(docName, type);
                if (doc != null)
                {
                    // Reads the document's JSON file and checks for a "tagIntegrationOffline"
                    // property; the flag is passed to the dialog.
                    bool tagIntegrationOffline = Kernel.Helpers.Drivers.JsonHelper.CheckProperty(Kernel.Helpers.Drivers.JsonHelper.GetJsonDoc(doc.FullName), "tagIntegrationOffline");

                    TagIntegrationDlg dlg = new TagIntegrationDlg(doc.DriverType, doc.PropsDocument, tagIntegrationOffline);
                    // A nonzero Error right after construction means the dialog could not
                    // initialise, so it is never shown.
                    if (dlg.Error != 0)
                        return dlg.Error;

                    bool? result = dlg.ShowDialog();
                    // ShowDialog returns a nullable bool; only an explicit true proceeds, and null
                    // or false returns dlg.Error.
                    if (result != null && result.Value)
                    {
                        string tagsDoc = dlg.TagsDocument;

                        List<TagIntegrationItem> tags = dlg.Tags;

                        if (string.IsNullOrEmpty(tagsDoc))
                            return dlg.Error;

                        if (tags == null)
                            return dlg.Error;

                        // An empty selection counts as success and skips the helper call entirely.
                        if (tags.Count == 0)
                            retVal = 0;
                        else
                            retVal = DriversClientHelper.TagIntegration(tagsDoc, tags, doc.Path);
                    }
                    else
                        retVal = dlg.Error;
                }
                else
                    retVal = 3;
            }
            catch (Exception ex)
            {
                string sMessage = string.Format(StringTable.OpenTagIntegration_Exception, ex.Message);
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.DRIVEREDITOR, sMessage);

                retVal = -1;
            }

            return retVal;
        }

        /// <summary>
        /// Rewrites both slash kinds to Path.DirectorySeparatorChar. With '\' as the separator,
        /// "a/b\c" becomes "a\b\c"; with '/', it becomes "a/b/c".
        /// </summary>
        private static void NormalizePathSeparators(ref string path)
        {
            char separator = Path.DirectorySeparatorChar;

            if (separator != '\\')
                path = path.Replace('\\', separator);

            // With '/' as the separator, replacing '/' would change nothing.
            if (separator == '/')
                return;

            path = path.Replace('/', separator);
        }
    }
}
