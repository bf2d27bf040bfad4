/*
 * Builds the dialog's remote-project actions: zipping a local project folder into memory and
 * streaming it to the remote tools client in length-prefixed chunks, starting and stopping the
 * remote runtime, and launching local viewer tools against the remote host. The shared
 * isInitialized flag holds the last known running state and drives the elIsRunning indicator; the
 * run and stop handlers set it directly, and the background poll changes it when the remote state
 * flips. The upload reports progress in two halves, with compression filling 0 to 0.5 and sending
 * filling 0.5 to 1.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Suite.RemoteTools;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    public partial class RemoteToolsDialog : Window
    {
        #region Send project and play

        /// <summary>
        /// Quietly returns without uploading when either path is empty or the local folder does not
        /// exist. The list of files and the list of entry names are matched by index, so both
        /// arrays must stay the same length.
        /// </summary>
        private void UploadProjectArchive(string localProjectPath, string targetProjectPath, string target, bool sendViewer)
        {
            // Two bytes of each chunk hold its length, so each chunk carries at most 4093 bytes of
            // data.
            byte[] buffer = new byte[4095];
            string[] localPath = null;
            string[] projectInZipPath = null;
            string serverBackupsProjectPath = null;
            string serverWebProjectPath = null;

            localProjectPath = localProjectPath?.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            if (string.IsNullOrEmpty(targetProjectPath))
                return;

            if (string.IsNullOrEmpty(localProjectPath))
                return;

            if (!Directory.Exists(localProjectPath))
                return;

            localPath = Directory.GetFiles(localProjectPath, "*", SearchOption.AllDirectories);
            // Entry names are taken to begin with the project folder's own name, so the skip
            // prefixes below are built from diProjectPath.Name. For a folder C:\P\MyProj the
            // prefixes are "MyProj\Backups\" and "MyProj\web\".
            projectInZipPath = BackupHelper.GetEntryNames(localPath, localProjectPath, sendViewer);

            DirectoryInfo diProjectPath = new DirectoryInfo(localProjectPath);
            serverBackupsProjectPath = Path.Combine(diProjectPath.Name, "Backups") + Path.DirectorySeparatorChar;
            serverWebProjectPath = Path.Combine(diProjectPath.Name, "web") + Path.DirectorySeparatorChar;

            using (MemoryStream ms = new MemoryStream())
            {
                long totalsize = 0;
                // leaveOpen is true, so disposing the archive writes the zip's central directory
                // while ms stays readable for the send loop.
                ZipArchive archive = new ZipArchive(ms, ZipArchiveMode.Create, true);
                try
                {
                    for (int i = 0; i < localPath.Length; i++)
                    {
                        // Files under the project's Backups or web subfolders are left out, and
                        // they do not update the progress bar.
                        if (projectInZipPath[i].StartsWith(serverBackupsProjectPath))
                            continue;

                        if (projectInZipPath[i].StartsWith(serverWebProjectPath))
                            continue;

                        // Backslashes become forward slashes in both the file path and the entry
                        // name only when currentProjectPath equals "Unix", ignoring case.
                        if (!string.IsNullOrEmpty(currentProjectPath) && currentProjectPath.Equals("Unix", StringComparison.OrdinalIgnoreCase))
                        {
                            localPath[i] = localPath[i].Replace("\\", "/");
                            projectInZipPath[i] = projectInZipPath[i].Replace("\\", "/");
                        }

                        ZipFileExtensions.CreateEntryFromFile(archive,
                                localPath[i],
                                projectInZipPath[i],
                                CompressionLevel.Fastest);

                        ProgressBarPopup.Update((double)i / localPath.Length * 0.5,
                                                String.Format(StringTable.RemoteTools_ProjectUpload_CompressingProgress,
                                                              i,
                                                              localPath.Length,
                                                              localPath[i]));
                    }
                }
                finally
                {
                    // The archive must be disposed before ms is rewound and read, or the zip is
                    // incomplete.
                    archive?.Dispose();
                }

                ms.Position = 0;
                int count;
                bool ret = false;
                bool done = false;

                totalsize = ms.Length;
                long sent = 0;

                while (!done)
                {
                    ProgressBarPopup.Update((double)sent / totalsize * 0.5 + 0.5,
                                            String.Format(StringTable.RemoteTools_ProjectUpload_SendingProgress,
                                                          sent / 1024,
                                                          totalsize / 1024));

                    // Data is read after the two header bytes, so the header can be filled in once
                    // the real count is known.
                    count = ms.Read(buffer, 2, buffer.Length - 2);

                    sent += count;

                    // The length is stored big-endian: 4093 (0x0FFD) becomes 0x0F then 0xFD.
                    buffer[0] = (byte)(count >> 8);
                    buffer[1] = (byte)(count & 0xFF);

                    // The full 4095-byte buffer is sent each time, so past the stated length it
                    // may still hold bytes from the previous chunk, and the receiver must use the
                    // header to know how many bytes are valid.
                    ret = remoteToolsClient.UploadProject(buffer, targetProjectPath, target);

                    // An end-of-stream read sends one last chunk with length 0 as the terminator.
                    // The loop also stops at the first failed send.
                    if (count == 0 || !ret)
                        done = true;
                }

                ProgressBarPopup.Update(1,
                                        ret ? StringTable.RemoteTools_ProjectUpload_Success : StringTable.RedudancyServer_Lost_Communication);

                // A failed send is logged as a lost connection, with no retry.
                if (!ret)
                {
                    string err = String.Format(StringTable.Redundancy_ErrorSendProject, StringTable.RedudancyServer_Lost_Communication);
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.PlayerController, err);
                }
            }
        }

        /// <summary>
        /// Does nothing without a client, when the version check fails, or when either path box is
        /// empty. The remote runtime is given the target path and the local folder's name.
        /// </summary>
        private void OnRunClick(object sender, RoutedEventArgs e)
        {
            if (null == remoteToolsClient)
                return;

            if (!CheckRemoteToolsVersion(StringTable.RemoteTools_CheckVersion_Run))
                return;

            string sourecProjectPath = tbUploadLocalProjectPath.Text;
            if (string.IsNullOrEmpty(sourecProjectPath))
                return;

            string targetProjectPath = tbUploadTargetProjectPath.Text;
            if (string.IsNullOrEmpty(targetProjectPath))
                return;

            DirectoryInfo diProjectPath = new DirectoryInfo(sourecProjectPath);

            int ret = remoteToolsClient.PlayRemote(targetProjectPath, diProjectPath.Name);

            string msg = GetRunErrorMessage(ret);

            if (!String.IsNullOrEmpty(msg))
            {
                CustomMessageBox.Show(this, msg, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Only a return code of 0 counts as running, and it turns the indicator green. Any
            // other code turns it red.
            isInitialized = (0 == ret);

            elIsRunning.Fill = isInitialized ? Brushes.Green : Brushes.Red;
        }

        /// <summary>
        /// Converts PlayRemote's return codes into user messages. Code 0 and any code not listed
        /// give an empty string, so the caller shows no message box.
        /// </summary>
        private string GetRunErrorMessage(int errCode)
        {
            switch (errCode)
            {
                case 1:
                    return StringTable.RemoteTools_Run_WrongTargetPath;

                case 2:
                    return StringTable.RemoteTools_Run_AnotherRuntimeRunning;

                case 3:
                    return StringTable.RemoteTools_Run_RuntimeNotFound;

                case -1:
                    return StringTable.RemoteTools_Run_UnexpectedError;

                case 0:
                default:
                    return String.Empty;
            }
        }

        #endregion Send project and play

        #region Backgroung IsRunning check

        /// <summary>
        /// Acts only when the remote state differs from isInitialized. A start seen from outside
        /// triggers ShowRunningIndicator, and a stop triggers UpdateIndicatorFromStatus. Both are
        /// queued to the UI thread because this method updates no controls itself.
        /// </summary>
        private void PollRemoteStatus(object token)
        {
            bool isrunning;

            if (null == remoteToolsClient)
                return;

            isrunning = remoteToolsClient.IsRunningRemote();

            if (isrunning)
            {
                if (!isInitialized)
                    Dispatcher.BeginInvoke(new Action(ShowRunningIndicator));
            }
            else if (isInitialized)
            {
                Dispatcher.BeginInvoke(new Action(UpdateIndicatorFromStatus));
            }

            // Storing the new state makes the next poll react only to a further change.
            isInitialized = isrunning;
        }

        #endregion Backgroung IsRunning check

        private void OnStopClick(object sender, RoutedEventArgs e)
        {
            if (null == remoteToolsClient)
                return;
            // The flag and indicator are reset without checking whether the stop succeeded.
            remoteToolsClient.StopRemote();
            isInitialized = false;

            elIsRunning.Fill = Brushes.Red;
        }

        private void OnDataWatcherClick(object sender, RoutedEventArgs e)
        {
            LaunchTool("DataWatcher.exe");
        }

        private void OnViewerClick(object sender, RoutedEventArgs e)
        {
            LaunchTool("Viewer.exe");
        }

        /// <summary>
        /// app is resolved under the install folder. Nothing starts if the file is missing or the
        /// host box is blank. The tool gets two arguments, the trimmed host text and the client's
        /// gRPC port.
        /// </summary>
        private void LaunchTool(string app)
        {
            if (null == remoteToolsClient)
                return;

            string datawatcherPath = Paths.AppendInstallPath(app);

            if (!File.Exists(datawatcherPath))
                return;
            if (string.IsNullOrWhiteSpace(tbHostIp.Text))
                return;

            int port = remoteToolsClient.GetGrpcPort();
            var startInfo = new System.Diagnostics.ProcessStartInfo(datawatcherPath);
            startInfo.ArgumentList.Add(tbHostIp.Text.Trim());
            startInfo.ArgumentList.Add(port.ToString());
            System.Diagnostics.Process.Start(startInfo);
        }

        /// <summary>
        /// Loads the content of the project tab through LoadTabContent.
        /// </summary>
        private void SelectProjectTab()
        {
            LoadTabContent(tiProject);
        }

        private void OnBrowseWebTargetClick(object sender, RoutedEventArgs e)
        {
            if (null == remoteToolsClient)
                return;

            string targetProjectPath = tbUploadTargetProjectPath.Text;

            if (string.IsNullOrEmpty(targetProjectPath))
                return;

            string localProjectPath = tbUploadLocalProjectPath.Text;

            if (string.IsNullOrEmpty(localProjectPath))
                return;

            // This version check passes a fixed English label instead of a StringTable entry.
            if (!CheckRemoteToolsVersion("set web target path"))
                return;

            DirectoryInfo diProjectPath = new DirectoryInfo(localProjectPath);

            // The remote picker opens at the current web target folder and lists directories
            // through remoteToolsClient.
            var openDialog = new RemoteOpenFileDialog(remoteToolsClient, tbWebTargetFolder.Text);
            if (openDialog.ShowDialog() != true)
                return;

            // The remote is updated only when the chosen path differs from the current text, and
            // cancelling the picker changes nothing.
            if (tbWebTargetFolder.Text != openDialog.SelectedPath)
            {
                tbWebTargetFolder.Text = openDialog.SelectedPath;
                remoteToolsClient.SetWebTargetPath(targetProjectPath, diProjectPath.Name, openDialog.SelectedPath);
            }
        }
    }
}
