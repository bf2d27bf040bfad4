/*
 * Exposes driver-document operations as static calls that pick a backend at call time: when
 * Program.IsRemote is set, each call goes to DriversClientHelper, and otherwise to DriverUtil,
 * returning that backend's result unchanged. The single-tag overloads check their arguments, wrap
 * the one tag in a collection and call the bulk overload, so they follow the same routing.
 * BrowseItem and OpenTagIntegration work only when Program.IsViewer is set and return integer
 * status codes instead of booleans. Each failure detected here is logged through RuntimeLogger as
 * an Error from RuntimeSource.UserApplication before the method returns.
 */
using Kernel;
using System.Collections.Generic;
using Kernel.Helpers;
using Kernel.AppClient;
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.ProjectSettings;
using Kernel.Messages;
using DriverEditor.Util;
using Editors;
using Editors.Controls;
using System.Windows;

namespace ZentaDex.Libs
{
    [BriteDex()]
    public abstract class DorvaRex
    {
        /// <summary>
        /// Passes string.Empty as the channel name, so this call behaves like the channel overload
        /// with an empty channel.
        /// </summary>
        [DrasaLin("bool Create(string docName, string type, Dictionary<string, string> configurations)", "PHIFunctionLibrary_PHIDrivers_Create")]
        public static bool Create(string docName, string type, Dictionary<string, string> configurations)
        {
            if (Program.IsRemote)
                return DriversClientHelper.Create(string.Empty, docName, type, configurations);

            return DriverUtil.Create(string.Empty, docName, type, configurations);
        }

        /// <summary>
        /// Uses the same remote or local routing as the overload above, forwarding the caller's
        /// channel name.
        /// </summary>
        [DrasaLin("bool Create(string channelName, string docName, string type, Dictionary<string, string> configurations)", "SVFunctionLibrary_PHIDrivers_Create1")]
        public static bool Create(string channelName, string docName, string type, Dictionary<string, string> configurations)
        {
            if (Program.IsRemote)
                return DriversClientHelper.Create(channelName, docName, type, configurations);

            return DriverUtil.Create(channelName, docName, type, configurations);
        }

        /// <summary>
        /// Returns whatever the chosen backend reports for the delete.
        /// </summary>
        [DrasaLin("bool Delete(string docName, string type)", "PHIFunctionLibrary_PHIDrivers_Delete")]
        public static bool Delete(string docName, string type)
        {
            if (Program.IsRemote)
                return DriversClientHelper.Delete(docName, type);

            return DriverUtil.Delete(docName, type);
        }

        /// <summary>
        /// Rejects a null or empty tag name or null configurations before any backend is reached,
        /// logging the error and returning false. Otherwise it builds a one-entry map and hands it
        /// to the bulk overload; for example, tag "T1" with {"Item":"x"} becomes {"T1":
        /// {"Item":"x"}}.
        /// </summary>
        [DrasaLin("bool AppendTags(string docName, string type, string tagName, Dictionary<string, string> configurations)", "PHIFunctionLibrary_PHIDrivers_AppendTags")]
        public static bool AppendTags(string docName, string type, string tagName, Dictionary<string, string> configurations)
        {
            if (string.IsNullOrEmpty(tagName) || configurations is null)
            {
                string message = string.Format(StringTable.TordaLin_InvalidParameter, $"{nameof(DorvaRex)}.{nameof(AppendTags)}");
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.UserApplication, message);
                return false;
            }

            Dictionary<string, Dictionary<string, string>> tags = new Dictionary<string, Dictionary<string, string>>()
            {
                [tagName] = configurations
            };

            return AppendTags(docName, type, tags);
        }

        /// <summary>
        /// The outer key is the tag name and the inner dictionary is that tag's configuration. This
        /// overload checks nothing itself, so null or empty input reaches the backend as given.
        /// </summary>
        [DrasaLin("bool AppendTags(string docName, string type, Dictionary<string, Dictionary<string, string>> configurations)", "PHIFunctionLibrary_PHIDrivers_AppendTags1")]
        public static bool AppendTags(string docName, string type, Dictionary<string, Dictionary<string, string>> configurations)
        {
            if (Program.IsRemote)
                return DriversClientHelper.AppendTags(docName, type, configurations);

            return DriverUtil.AppendTags(docName, type, configurations);
        }

        /// <summary>
        /// Applies the same guard as the single-tag AppendTags: an empty name is logged and returns
        /// false without touching a backend.
        /// </summary>
        [DrasaLin("bool RemoveTags(string docName, string type, string tagName)", "PHIFunctionLibrary_PHIDrivers_RemoveTags")]
        public static bool RemoveTags(string docName, string type, string tagName)
        {
            if (string.IsNullOrEmpty(tagName))
            {
                string message = string.Format(StringTable.TordaLin_InvalidParameter, $"{nameof(DorvaRex)}.{nameof(RemoveTags)}");
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.UserApplication, message);
                return false;
            }

            // Wraps the name in a one-element list so the single-tag call shares the bulk path
            // below.
            List<string> tags = new List<string>() { tagName };
            return RemoveTags(docName, type, tags);
        }

        /// <summary>
        /// No argument checks happen here; the list goes straight to the selected backend.
        /// </summary>
        [DrasaLin("bool RemoveTags(string docName, string type, List<string> tags)", "PHIFunctionLibrary_PHIDrivers_RemoveTags1")]
        public static bool RemoveTags(string docName, string type, List<string> tags)
        {
            if (Program.IsRemote)
                return DriversClientHelper.RemoveTags(docName, type, tags);

            return DriverUtil.RemoveTags(docName, type, tags);
        }

        /// <summary>
        /// This setter and the three below share one shape: the remote flag alone picks the
        /// backend, and the backend's boolean is returned.
        /// </summary>
        [DrasaLin("bool SetTriggerOnRead(string docName, string type, bool enable, string tag)", "PHIFunctionLibrary_PHIDrivers_SetTriggerOnRead")]
        public static bool SetTriggerOnRead(string docName, string type, bool enable, string tag)
        {
            if (Program.IsRemote)
            {
                return DriversClientHelper.SetTriggerOnRead(docName, type, enable, tag);
            }
            else
            {
                return DriverUtil.SetTriggerOnRead(docName, type, enable, tag);
            }
        }

        [DrasaLin("bool SetRefreshTimeOnRead(string docName, string type, bool enable, int time)", "PHIFunctionLibrary_PHIDrivers_SetRefreshTimeOnRead")]
        public static bool SetRefreshTimeOnRead(string docName, string type, bool enable, int time)
        {
            if (Program.IsRemote)
            {
                return DriversClientHelper.SetRefreshTimeOnRead(docName, type, enable, time);
            }
            else
            {
                return DriverUtil.SetRefreshTimeOnRead(docName, type, enable, time);
            }
        }

        [DrasaLin("bool SetTriggerOnWrite(string docName, string type, bool enable, string tag)", "PHIFunctionLibrary_PHIDrivers_SetTriggerOnWrite")]
        public static bool SetTriggerOnWrite(string docName, string type, bool enable, string tag)
        {
            if (Program.IsRemote)
            {
                return DriversClientHelper.SetTriggerOnWrite(docName, type, enable, tag);
            }
            else
            {
                return DriverUtil.SetTriggerOnWrite(docName, type, enable, tag);
            }
        }

        [DrasaLin("bool SetTagChangedOnWrite(string docName, string type, bool enable)", "PHIFunctionLibrary_PHIDrivers_SetTagChangedOnWrite")]
        public static bool SetTagChangedOnWrite(string docName, string type, bool enable)
        {
            if (Program.IsRemote)
            {
                return DriversClientHelper.SetTagChangedOnWrite(docName, type, enable);
            }
            else
            {
                return DriverUtil.SetTagChangedOnWrite(docName, type, enable);
            }
        }

        /// <summary>
        /// Status codes: 4 when not running as viewer, 2 when the driver type is not an OPC UA
        /// client, 3 when the header is null or empty, -1 when the browse dialog is not confirmed,
        /// 1 when storing the selection fails, and 0 on success.
        /// </summary>
        [DrasaLin("int BrowseItem(string docName, string type, string tagName)", "PHIFunctionLibrary_PHIDrivers_BrowseItem")]
        public static int BrowseItem(string docName, string type, string tagName)
        {
            if (!Program.IsViewer)
            {
                string logMessage = string.Format(StringTable.TordaLin_ViewerOnly, $"{nameof(DorvaRex)}.{nameof(BrowseItem)}");
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.UserApplication, logMessage);
                return 4;
            }

            // The type check goes through DriverUtil even in remote mode, while the header read
            // below always uses DriversClientHelper.
            if (DriverUtil.GetDriverServerType(type) == ServerType.OPCUaClient)
            {
                List<string> header = DriversClientHelper.GetDriverHeader(docName, type);

                // A non-empty header needs at least 11 entries, because indexes 1 to 3 and 6 to 10
                // are read without further bounds checks.
                if (header is not null && header.Count != 0)
                {
                    string serverAddress = header[1];
                    string port = header[2];
                    string token = header[3];
                    string clientPath = header[6];
                    string depth = header[7];
                    string systemNameSpaceToFilter = header[8];
                    string displayNameToFilter = header[9];
                    string quantityOfNodes = header[10];

                    // Joins address, port and token; for example "addr", "4840" and "ua" give
                    // "addr:4840/ua".
                    string endpointUrl = $"{serverAddress}:{port}/{token}";
                    // If the header text is not a recognizable boolean, TryParse leaves
                    // clientPathIsRelative false, and the discarded return value means the bad
                    // text goes unreported.
                    _ = bool.TryParse(clientPath, out bool clientPathIsRelative);

                    OPCUABrowser opcUaHistoricalBrowser = new OPCUABrowser(endpointUrl, string.Empty, docName, clientPathIsRelative, depth, systemNameSpaceToFilter, displayNameToFilter, quantityOfNodes);
                    // The dialog is modal and blocks until closed; only an explicit true counts as
                    // confirmation, so false and null both fall through to -1.
                    bool? dialogResult = opcUaHistoricalBrowser.ShowDialog();

                    if (dialogResult == true)
                    {
                        // The browser's selected node is stored under the "Item" key of the given
                        // tag's configuration, creating or replacing that tag as the append call
                        // decides.
                        Dictionary<string, Dictionary<string, string>> tags = new Dictionary<string, Dictionary<string, string>>
                        {
                            [tagName] = new Dictionary<string, string>()
                            {
                                ["Item"] = opcUaHistoricalBrowser.SelectedNode
                            }
                        };

                        // This write always goes through DriversClientHelper, whatever the remote
                        // flag says, and passes true as its last argument.
                        bool success = DriversClientHelper.AppendTagsQuiet(docName, type, tags, true);

                        if (success)
                            return 0;

                        string logMessage = string.Format(StringTable.TordaLin_ErrorAppendTag, tagName, $"{nameof(DorvaRex)}.{nameof(BrowseItem)}");
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.UserApplication, logMessage);
                        return 1;
                    }

                    return -1;
                }

                // Reached when the header came back null or empty; the driver file path is looked
                // up only so it can appear in the logged message.
                string driverFilePath = DriverUtil.GetDriverFilePath(docName, type);
                string message = string.Format(StringTable.TordaLin_DocumentNotFound, $"{nameof(DorvaRex)}.{nameof(BrowseItem)}", driverFilePath);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.UserApplication, message);
                return 3;
            }

            // Every other server type ends here with code 2, and the logged text lists the
            // accepted type names.
            string message1 = string.Format(StringTable.TordaLin_InvalidType, type, $"{nameof(DorvaRex)}.{nameof(BrowseItem)}", "\"OPC UA\", \"OPC UA Client\"");
            RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.UserApplication, message1);
            return 2;
        }

        /// <summary>
        /// Returns the backend's list as is; BrowseItem relies on its positional layout.
        /// </summary>
        [DrasaLin("List<string> GetDriverHeader(string docName, string type)", "PHIFunctionLibrary_PHIDrivers_GetDriverHeader")]
        public static List<string> GetDriverHeader(string docName, string type)
        {
            if (Program.IsRemote)
                return DriversClientHelper.GetDriverHeader(docName, type);

            return DriverUtil.GetDriverHeader(docName, type);
        }

        /// <summary>
        /// Returns the backend's tag list without filtering it.
        /// </summary>
        [DrasaLin("List<string> GetDriverTagsList(string docName, string type)", "PHIFunctionLibrary_PHIDrivers_GetDriverTagsList")]
        public static List<string> GetDriverTagsList(string docName, string type)
        {
            if (Program.IsRemote)
                return DriversClientHelper.GetDriverTagsList(docName, type);

            return DriverUtil.GetDriverTagsList(docName, type);
        }

        /// <summary>
        /// Returns the backend's integer result. The local call passes an extra true that the
        /// remote helper does not take.
        /// </summary>
        [DrasaLin("int SetDriverHeaders(string document, string type, Dictionary<string, string> dic)", "PHIFunctionLibrary_PHIDrivers_SetDriverHeaders")]
        public static int SetDriverHeaders(string document, string type, Dictionary<string, string> dic)
        {
            if (Program.IsRemote)
                return DriversClientHelper.SetDriverHeaders(document, type, dic);

            return DriverUtil.SetDriverHeaders(document, type, dic, true);
        }

        /// <summary>
        /// Uses the same viewer-only guard and code 4 as BrowseItem, but logs a fixed message. Once
        /// that guard passes, it always calls DriverUtil, whatever the remote flag says.
        /// </summary>
        [DrasaLin("int OpenTagIntegration(string documentPath, string type)", "PHIFunctionLibrary_DorvaRex_OpenTagIntegration")]
        public static int OpenTagIntegration(string docName, string type)
        {
            if (!Program.IsViewer)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.UserApplication, StringTable.OpenTagIntegration_ViewerOnly);
                return 4;
            }

            return DriverUtil.OpenTagIntegration(docName, type);
        }
    }
}
