/*
 * Sends runtime commands to the handlers subscribed to a static event, and uses that channel to
 * disconnect viewers. Registering a handler first removes any subscriber with the same method, so
 * registering one method twice does not make it run twice. Disconnecting by IP asks LicenseInfo
 * for the viewer ids at that IP and disconnects web clients there. It then fires a Disconnect
 * command for each id and logs the outcome.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.ProjectInfo;
using System;
using System.Collections.Generic;

namespace Kernel.Helpers
{
    public abstract partial class ClientsHelper
    {
        public static event ExecuteCommand ExecuteCommandEvent;

        public static void RegisterExecuteCommandEvent(ExecuteCommand handler)
        {
            // Removing matching entries before adding means a repeat registration replaces the
            // earlier subscription instead of stacking a second one.
            if (ExecuteCommandEvent != null)
                UnregisterExecuteCommandEvent(handler);

            ExecuteCommandEvent += handler;
        }

        public static void UnregisterExecuteCommandEvent(ExecuteCommand handler)
        {
            if (ExecuteCommandEvent != null)
            {
                Delegate[] invocationList = ExecuteCommandEvent.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate @delegate = invocationList[i];
                    // Entries match on Method alone, not Target, so the same method subscribed
                    // from different objects is removed in every case.
                    if (@delegate.Method == handler.Method)
                    {
                        ExecuteCommandEvent -= (ExecuteCommand)@delegate;
                    }
                }
            }
        }

        public static void FireCommand(RuntimeCommandsEnum command, string param = null)
        {
            // Copying the event to a local before the null check stops a concurrent unsubscribe
            // from emptying it between the check and the call.
            ExecuteCommand handler = (ExecuteCommandEvent);

            if (handler == null)
            {
                return;
            }

            handler(command, param);

        }

        public static void DisconnectViewerByIp(string ip)
        {
            // The ids are read before DisconnectWebByIp runs for the same IP.
            List<string> idToDisconect = GetViewersIdByIp(ip);
            DisconnectWebByIp(ip);
            // A null list returns without logging, while an empty list logs a warning that no
            // client was found.
            if (idToDisconect == null)
            {
                return;
            }
            if (idToDisconect.Count != 0)
            {
                foreach (string currentID in idToDisconect)
                {
                    FireCommand(RuntimeCommandsEnum.Disconnect, currentID);
                    string messageLog = string.Format(StringTable.DisconnectViewerByIp_Debug, currentID);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.FunctionLibrary, messageLog);
                }
            }
            else
            {
                string messageLog = string.Format(StringTable.DisconnectViewerByIp_NoClient, ip);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.FunctionLibrary, messageLog);
            }
        }

        public static void DisconnectViewerById(string id)
        {
            FireCommand(RuntimeCommandsEnum.Disconnect, id);

            string messageLog = string.Format(StringTable.DisconnectViewerById_Debug, id);
            RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.FunctionLibrary, messageLog);
        }

        public static int DisconnectWebByIp(string ip)
        {
            return LicenseInfo.DisconnectWebByIp(ip);
        }

        public static List<string> GetViewersIdByIp(string ip)
        {
            return LicenseInfo.GetViewersIdByIp(ip);
        }

    }
}
