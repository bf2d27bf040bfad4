/*
 * Chooses which host the viewer connects to, driven by a comma-separated redundancy string from
 * RedundancyHelper. With no string, or with redundancy off or no host listed, it falls back to the
 * IPAddress already set. With hosts listed, it picks the monitor or the backup by the monitor's
 * status. TryConnect returns true after setting ConfiguredHost and ActiveHost, or shows a message
 * box and returns false.
 */
using System;
using System.Windows;
using Kernel.Clients;
using Kernel.Helpers;
using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;

namespace Viewer
{
    // The main window class.
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns whether a connection can be made, setting IsRedundancyEnabled and the host
        /// fields on the way.
        /// </summary>
        private bool TryConnect()
        {
            RedundancyInfo = RedundancyHelper.GetRedundancyInfo();

            if (string.IsNullOrEmpty(RedundancyInfo))
            {
                if (!TagsClientEngine.CanConnect())
                {
                    CustomMessageBox.Show(StringTable.Viewer_FailedConnection);
                    return false;
                }

                ConfiguredHost = IPAddress;
                ActiveHost = "";
                return true;
            }

            string[] entries = RedundancyInfo.Split(',', StringSplitOptions.None);
            // Entry 0 is the enable flag; hosts sit at indexes 1 and 2, and their statuses at 3
            // and 4.
            IsRedundancyEnabled = entries[0].Equals("true", StringComparison.CurrentCultureIgnoreCase);
            bool hasHosts = false;

            if (IsRedundancyEnabled)
            {
                for (int x = 1; x < 3; x++)
                {
                    // The bounds check stops a short list from throwing here; once a host is
                    // found, any of indexes 1 to 4 that is missing is read as empty.
                    if (x < entries.Length && !string.IsNullOrEmpty(entries[x]))
                    {
                        hasHosts = true;
                    }
                }
            }

            if (hasHosts)
            {
                // For "true,hostA,hostB,Stopped,Running" the monitor is not running, so IPAddress
                // becomes hostB and ActiveHost hostA; with "Running" at index 3 the two swap.
                string monitor = entries.Length > 1 ? entries[1] : "";
                string backup = entries.Length > 2 ? entries[2] : "";
                string monitorStatus = entries.Length > 3 ? entries[3] : "";
                string backupStatus = entries.Length > 4 ? entries[4] : "";

                bool monitorRunning = monitorStatus.Equals("Running", StringComparison.CurrentCultureIgnoreCase);
                string ipAddress = monitorRunning ? monitor : backup;

                ActiveHost = monitorRunning ? backup : monitor;
                IPAddress = ipAddress;

                if (!TagsClientEngine.CanConnect())
                {
                    CustomMessageBox.Show(String.Format(StringTable.Viewer_FailedConnection));
                    return false;
                }

                ConfiguredHost = IPAddress;

                // ActiveHost holds the host not chosen, so this message appears only when monitor
                // and backup name the same host.
                if (ActiveHost == ConfiguredHost)
                {
                    CustomMessageBox.Show(string.Format(StringTable.Viewer_ConnectingToActiveMachine, ActiveHost, ConfiguredHost));
                }

                return true;
            }

            // Reached when the string is present but redundancy is off or both host entries are
            // empty.
            Exception ex = TagsClientEngine.CanConnectError();

            if (ex == null)
            {
                if (!TagsClientEngine.CanConnect())
                {
                    CustomMessageBox.Show(StringTable.Viewer_FailedConnection);
                    return false;
                }

                ConfiguredHost = IPAddress;
                ActiveHost = "";
                return true;
            }

            string exStrShortStr = ex.Message;

            // A 400-character message without the marker becomes its first 275 characters plus
            // "[...]". With the marker, the cut falls at the marker wherever it sits, so the
            // result can exceed 275 characters.
            if (exStrShortStr.Length > 275)
            {
                if (exStrShortStr.Contains(", DebugException=\""))
                {
                    var str = exStrShortStr.Substring(0, exStrShortStr.IndexOf(", DebugException=\""));
                    exStrShortStr = str + "[...]";
                }
                else
                {
                    var str = exStrShortStr.Substring(0, 275);
                    exStrShortStr = str + "[...]";
                }
            }

            CustomMessageBox.Show(string.Format(StringTable.Viewer_FailedConnectionError, exStrShortStr));
            return false;
        }
    }
}
