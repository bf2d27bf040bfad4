/*
 * Refreshes the remote target's redundancy status and fills in or stores the web target folder for
 * a project upload. RefreshRedundancyStatus uses isAutoRefreshEnabled as a busy flag, so a call
 * made while one is still running returns at once. It reads the status and the running projects on
 * worker threads, then passes both, with the previous status, to UpdateRedundancyStatus on the
 * dispatcher. GetWebTargetFolder either reads the folder from remoteToolsClient or sends the typed
 * one back to it.
 */
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Kernel;
using Kernel.Helpers;
using Ookii.Dialogs.Wpf;
using Remote.Classes;
using ShowMessageDialog = Kernel.Dialogs.ShowMessageDialog;

namespace Suite.Dialogs
{
    public partial class RemoteToolsDialog : Window
    {
        #region ** Redundancy Status Refresh **
        async void RefreshRedundancyStatus()
        {
            try
            {
                if (!isInitialized)
                    return;
                if (isAutoRefreshEnabled)
                    return;
                if (masterListenerClient == null)
                    return;
                isAutoRefreshEnabled = true;
                // The old status is kept before it is overwritten so UpdateRedundancyStatus can
                // compare old and new.
                RedundancyHelper.StatusOfServer previousStatus = TargetRedundancyStatus;
                RedundancyHelper.StatusOfServer status;
                if (masterListenerClient == null)
                    status = RedundancyHelper.StatusOfServer.Unknown;
                else
                    status = await Task.Run(GetTargetRedundancyStatus);
                TargetRedundancyStatus = status;
                object[] runningProjects = await Task.Run(GetRunningProjects);
                // Awaiting the dispatcher operation means the busy flag clears only after the UI
                // update has run.
                await Dispatcher.BeginInvoke(new Action(() => UpdateRedundancyStatus(previousStatus, runningProjects)));
                isAutoRefreshEnabled = false;
            }
            catch
            {
                // Exceptions are swallowed here, but the flag is still reset so later refreshes
                // are not blocked.
                isAutoRefreshEnabled = false;
            }
        }
        #endregion //Redundancy Status Refresh

        #region ** Web Target Project And File Loading Method **
        async Task GetWebTargetFolder(CancellationToken token)
        {
            if (remoteToolsClient == null)
                return;
            string uploadTargetProjectPath = tbUploadTargetProjectPath.Text;
            string uploadLocalProjectPath = tbUploadLocalProjectPath.Text;
            // If either path is empty, the folder box is cleared and no remote call is made.
            if (string.IsNullOrEmpty(uploadTargetProjectPath) || string.IsNullOrEmpty(uploadLocalProjectPath))
            {
                tbWebTargetFolder.Text = "";
                return;
            }
            if (!CheckRemoteToolsVersion("get web target path"))
                return;
            // The project name is the last segment of the local path, so C:\Projects\Plant gives
            // "Plant".
            DirectoryInfo info = new DirectoryInfo(uploadLocalProjectPath);
            string projectName = info.Name;

            string webTargetFolder = string.Empty;
            if (string.IsNullOrEmpty(tbWebTargetFolder.Text))
            {
                webTargetFolder = await Task.Run(() => remoteToolsClient.GetWebTargetPath(uploadTargetProjectPath, projectName), token);
                // The fetched folder is written only if the project tab is still selected.
                if (IsTabSelected(tiProject, token))
                    tbWebTargetFolder.Text = webTargetFolder;
            }
            else
            {
                // A non-empty box is treated as the user's choice and sent to the remote side
                // instead of being read.
                remoteToolsClient.SetWebTargetPath(uploadTargetProjectPath, info.Name, tbWebTargetFolder.Text);
            }
        }
        #endregion //Web Target Project And File Loading Method
    }
}
