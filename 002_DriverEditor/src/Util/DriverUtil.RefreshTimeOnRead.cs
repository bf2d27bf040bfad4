/*
 * Validates a driver instance and its type, then switches refresh-on-read on or off and saves the
 * change. Each failed check logs an Info message and returns false. The driver type is first
 * mapped to a server type, and only Driver passes. It is then mapped to a vendor name, which
 * replaces the type argument for every later lookup. UpdateReadWriteEvent is raised before the
 * change with false as its fifth argument, and again after the save with true.
 */
using System;
using Newtonsoft.Json.Linq;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;

namespace DriverEditor.Util
{
    /// <summary>
    /// Utility Methods Used
    /// </summary>
    public abstract partial class DriverUtil
    {
        /// <summary>
        /// Enables or disables refresh on read, for corresponding drivers. Optionally enables
        /// refresh on read, and provides a refresh rate to all the drivers.
        /// </summary>
        /// <param name="docName">Driver Instance Name</param>
        /// <param name="type">Driver Type</param>
        /// <param name="enable">Enable | Disable </param>
        /// <param name="time">Refresh Time</param>
        /// <returns>Success | Failure</returns>
        public static bool SetRefreshTimeOnRead(string docName, string type, bool enable, int time)
        {
            // Any exception thrown during lookup, the event handlers or Save is caught below, so
            // callers only ever see false rather than an exception.
            try
            {
                string debugMsg;

                //Check if the parameters are valid
                if (string.IsNullOrEmpty(docName))
                {
                    debugMsg = String.Format(StringTable.TordaLin_InvalidParameter,
                        "DorvaRex.SetRefreshTimeOnRead");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Driver, debugMsg);
                    return false;
                }

                // docName is passed by ref, so GetDriverFilePath and GetDriverDocument below
                // receive the normalized name, not the caller's original string.
                NormalizePathSeparators(ref docName);

                //Check if the operation can be performed
                ServerType serverType = GetDriverServerType(type);
                // Only Driver continues. The OPC HDA, DA and UA clients and Database are
                // rejected by name, and any other kind is logged as an invalid parameter.
                switch (serverType)
                {
                    case ServerType.OPCHdaClient:
                        debugMsg = String.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty,
                            "DorvaRex.SetRefreshTimeOnRead", "RefreshTime", "OPC HDA Client");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Driver, debugMsg);
                        return false;
                    case ServerType.OPCDaClient:
                        debugMsg = String.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty,
                            "DorvaRex.SetRefreshTimeOnRead", "RefreshTime", "OPC DA Client");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Driver, debugMsg);
                        return false;
                    case ServerType.OPCUaClient:
                        debugMsg = String.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty,
                            "DorvaRex.SetRefreshTimeOnRead", "RefreshTime", "OPC UA Client");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Driver, debugMsg);
                        return false;
                    case ServerType.Database:
                        debugMsg = String.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty,
                            "DorvaRex.SetRefreshTimeOnRead", "RefreshTime", "Database");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Driver, debugMsg);
                        return false;
                    case ServerType.Driver:
                        break;
                    default:
                        debugMsg = String.Format(StringTable.TordaLin_InvalidParameter,
                            "DorvaRex.SetRefreshTimeOnRead");
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Driver, debugMsg);
                        return false;
                }

                //Get the vendor of the driver type
                string vendor = GetVendorName(type, out JObject _);
                // A null or empty vendor means the type could not be resolved, so nothing further
                // can be located.
                if (string.IsNullOrEmpty(vendor))
                {
                    debugMsg = String.Format(StringTable.TordaLin_No_Type,
                        "DorvaRex.SetRefreshTimeOnRead", type);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Driver, debugMsg);
                    return false;
                }
                // Mqtt is rejected here even though its server type already passed as Driver. The
                // comparison is exact and case-sensitive.
                if (vendor == "Mqtt")
                {
                    debugMsg = String.Format(StringTable.TordaLin_SetReadWrite_InvalidProperty,
                        "DorvaRex.SetRefreshTimeOnRead", "RefreshTime", "Mqtt");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Driver, debugMsg);
                    return false;
                }
                // From this point type holds the vendor name, not the caller's driver type. The
                // file path, the document lookup and both event invocations all receive the
                // vendor.
                type = vendor;

                //Check if the document exists
                var filePath = GetDriverFilePath(docName, type);
                // The path is computed before the null check so that the not-found message can
                // name the file that was looked for.
                var driver = GetDriverDocument(docName, type);
                if (driver == null)
                {
                    debugMsg = String.Format(StringTable.TordaLin_DocumentNotFound,
                        "DorvaRex.SetRefreshTimeOnRead", filePath);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Driver, debugMsg);
                    return false;
                }

                // driverPath is shared by both event invocations, so handlers see the same path
                // before and after the save.
                string driverPath = GetPathTail(driver);

                //Process Driver Preview
                UpdateReadWriteEvent?.Invoke(driverPath, type, true, enable, false, time.ToString());

                //Actual Operation
                //Check if there are any changes
                bool readOnRefresh = driver.IsRefreshTimeRead;
                int refereshTime = driver.RefreshTime;
                // An unchanged request returns false, the same as a failure; only the log tells
                // the two apart. For example, stored true/500 and a call with true/500 stops here.
                // Stored false/1000 and a call with false/500 still counts as a change, because
                // time differs.
                if (enable == readOnRefresh && time == refereshTime)
                {
                    debugMsg = String.Format(StringTable.TordaLin_ValueAlreadyDefined,
                        "DorvaRex.SetRefreshTimeOnRead", "RefreshTime", filePath);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Driver, debugMsg);
                    return false;
                }

                driver.IsRefreshTimeRead = enable;
                // When enable is true, the caller's time is stored as given; the value is not
                // range-checked here.
                if (enable)
                {
                    driver.RefreshTime = time;
                }
                else
                {
                    // Disabling always resets the stored time to 1000 and ignores the time
                    // argument. The second event still receives the caller's original time string,
                    // not 1000.
                    driver.RefreshTime = 1000;
                    string message = String.Format(StringTable.TordaLin_SetReadWritePropertyToFalse, "RefreshTime", "Time", "DorvaRex.SetRefreshTimeOnRead", 1000);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Driver, message);
                }
                //Save Driver Instance
                driver.Save();

                //Process Driver Preview
                UpdateReadWriteEvent?.Invoke(driverPath, type, true, enable, true, time.ToString());

                // The success message is logged at Debug level, while every rejection above is
                // logged at Info.
                debugMsg = String.Format(StringTable.TordaLin_SetReadWrite_Debug,
                    "DorvaRex.SetRefreshTimeOnRead", "RefreshTime", filePath);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.Driver, debugMsg);

                return true;
            }
            catch (Exception e)
            {
                // Only the exception message is logged, not the exception type or stack trace.
                string debugMsg = String.Format(StringTable.TordaLin_Exception, "DorvaRex.SetRefreshTimeOnRead", e.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Driver, debugMsg);
                return false;
            }
        }
    }
}
