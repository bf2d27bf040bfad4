/*
 * Event handlers and a helper for a remote-tools dialog that turns the local and target project
 * paths typed by the user into calls on remoteToolsClient. The handlers register a project to run
 * at startup, create a shortcut and upload a project folder. Each one checks its inputs, calls the
 * client and maps the integer result code to a localized message box. The upload handler opens
 * ProgressBarPopup and closes it in a finally block. SendFiles only updates that popup as it
 * pushes files to a remote folder, streaming large files in chunks.
 */
using System;
using System.IO;

using Google.Protobuf;

using WPFHelpers.Dialogs;

using ConfigSuite.Internationalization;

using Kernel.Helpers;

using Suite.RemoteTools;

using System.Windows;
using System.Windows.Controls;

using ConfigSuite.ProjectSettings;


using Kernel.Messages;

using WPFHelpers;




namespace Suite.Dialogs
{
    public partial class RemoteToolsDialog : Window
    {

        /// <summary>
        /// The remote project path is the target path plus the last folder name of the local path,
        /// e.g. local C:\Work\Plant and target D:\Runtime give D:\Runtime\Plant. A first call
        /// without overwrite that returns 1 leads to an overwrite prompt, and a Yes repeats the
        /// call with overwrite set.
        /// </summary>
        private void BtnAddStartupLocal_Click(object sender, RoutedEventArgs e)
        {
            var localPath = tbUploadLocalProjectPath.Text;

            var targetPath = tbUploadTargetProjectPath.Text;
            // Unlike createShotCut_Click, this handler checks the version before checking that a
            // client exists. Every failed precondition here returns silently with no message.
            if (CheckRemoteToolsVersion("add startup") == false)
            {
                return;
            }

            if (remoteToolsClient == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(targetPath))
            {
                return;
            }

            if (string.IsNullOrEmpty(localPath))
            {
                return;
            }


            var dir = new DirectoryInfo(localPath);

            var fullProjectPath = Path.Combine(targetPath, dir.Name);
            // The false argument means the first attempt never replaces an existing startup entry.
            var result = this.remoteToolsClient.AddStartup(fullProjectPath, false);
            if (result == 1)
            {
                if (CustomMessageBox.Show(StringTable.Launcher_AddOnWindowsStartup_Overwrite, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }
                result = this.remoteToolsClient.AddStartup(fullProjectPath, true);
            }

            // Code 0 is success and 2 means the project does not exist. Any other code, including
            // a second 1 after the overwrite attempt, is shown as unexpected.
            if (result == 0)
            {
                CustomMessageBox.Show(StringTable.RMT_AddStartup_Successfully, StringTable.Success, MessageBoxButton.OK);
            }
            else if (result == 2)
            {
                CustomMessageBox.Show(StringTable.RMT_AddStartup_Error_ProjectDoesNotExist, StringTable.RemoteTools_Shortcut, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                CustomMessageBox.Show(StringTable.RMT_AddStartup_Error_UnexpectedError, StringTable.RemoteTools_Shortcut, MessageBoxButton.OK, MessageBoxImage.Error);
            }


        }


        /// <summary>
        /// localPath is read from the target-path box and targetPath from the local-path box. The
        /// client therefore receives the remote target folder together with the name of the local
        /// folder.
        /// </summary>
        private void createShotCut_Click(object sender, RoutedEventArgs e)
        {
            var localPath = tbUploadTargetProjectPath.Text;

            var targetPath = tbUploadLocalProjectPath.Text;

            if (this.remoteToolsClient == null)
            {
                return;
            }

            if (CheckRemoteToolsVersion("shortcut") == false)
            {
                return;
            }

            if (string.IsNullOrEmpty(localPath))
            {
                return;
            }

            if (string.IsNullOrEmpty(targetPath))
            {
                return;
            }

            var dir = new DirectoryInfo(targetPath);
            // Result codes: 0 means the shortcut was created, 1 means no project and 2 means an
            // unsupported platform. Any other value keeps the unexpected-error message.
            var result = this.remoteToolsClient.Shortcut(localPath, dir.Name);
            if (result == 0)
            {
                CustomMessageBox.Show(text: StringTable.RemoteTools_ShortcutCreated, StringTable.Success, MessageBoxButton.OK);
            }
            else
            {
                var message = StringTable.RemoteTools_ShortcutError_Unexpected;

                if (result == 1)
                {
                    message = StringTable.RemoteTools_ShortcutError_NoProject;
                }
                else if (result == 2)
                {
                    message = StringTable.RemoteTools_ShortcutError_NoSupportPlatform;

                }

                CustomMessageBox.Show(text: message, title: StringTable.RemoteTools_Shortcut, MessageBoxButton.OK, MessageBoxImage.Error);
            }


        }


        /// <summary>
        /// A project is uploaded only if the local folder exists and directly contains at least one
        /// *.prj file (a missing .prj returns without a message). The target path must also be
        /// non-empty and the version check must pass. CanUpload decides whether the upload goes
        /// ahead before the archive is sent.
        /// </summary>
        private void BtnPackageSchicken_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var localProjectPath = tbUploadLocalProjectPath.Text;

                if (string.IsNullOrEmpty(localProjectPath) || Directory.Exists(localProjectPath) == false)
                {
                    CustomMessageBox.Show(this, text: StringTable.RemoteTools_FileNotFound_Error, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (Directory.GetFiles(localProjectPath, "*.prj").Length == 0)
                {
                    return;
                }

                var targetProjectPath = tbUploadTargetProjectPath.Text;

                if (string.IsNullOrEmpty(targetProjectPath))
                {
                    CustomMessageBox.Show(this, text: StringTable.RemoteTools_FileNotFound_Error, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (CheckRemoteToolsVersion(StringTable.RemoteTools_CheckVersion_Upload) == false)
                {
                    return;
                }

                var dir = new DirectoryInfo(localProjectPath);
                // CanUpload codes: 0 lets the upload proceed, 1 means the folder already exists, 2
                // means the runtime is running and -1 is an unexpected error.
                int checkResult = this.remoteToolsClient.CanUpload(targetProjectPath, dir.Name);
                if (checkResult == 1)
                {
                    if (CustomMessageBox.Show(this, text: StringTable.RemoteTools_UploadProject_FolderAlreadyExists, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return;
                    // Resetting to 0 after the user accepts lets the next check pass, so the
                    // existing folder is uploaded over.
                    checkResult = 0;
                }

                if (checkResult != 0)
                {
                    string message = null;
                    if (checkResult == 2)
                    {
                        message = StringTable.RemoteTools_UploadProject_RuntimeRunning;
                    }
                    else if (checkResult == -1)
                    {
                        message = StringTable.RemoteTools_UploadProject_UnexpectedError;
                    }
                    // Nonzero codes other than 2 and -1 have no message, so the handler just
                    // returns.
                    if (!string.IsNullOrEmpty(message))
                    {
                        CustomMessageBox.Show(this, message, StringTable.Question, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    return;
                }


                try
                {
                    // The popup's range is 0 to 1, the same scale as the fractional progress that
                    // SendFiles reports.
                    ProgressBarPopup.Start(StringTable.RemoteTools_UploadingProject, 0, 1, showAsRunning: false);
                    UploadProjectArchive(localProjectPath, targetProjectPath, dir.Name, true);
                    SelectProjectTab();
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Suite, ex);
                    CustomMessageBox.Show(this, StringTable.RemoteTools_UploadProject_UnexpectedError, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // The popup closes whether the upload succeeded or threw.
                    ProgressBarPopup.Close();
                }
            }
            catch (Exception error)
            {
                // Exceptions from the checks before the upload are only logged, and the user sees
                // no message.
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Suite, error);
            }

        }


        /// <summary>
        /// Returns true when there is nothing to send (no destination or no paths) and false as
        /// soon as any client call fails. Paths that do not exist on disk are skipped. A first pass
        /// adds up the sizes of the existing files so that progress is measured in bytes across all
        /// files.
        /// </summary>
        private bool SendFiles(string[] filesPaths)
        {
            var localProjectPath = tbSendFilesPath.Text;

            if (string.IsNullOrEmpty(localProjectPath))
            {
                return true;
            }

            if (filesPaths == null || filesPaths.Length == 0)
            {
                return true;
            }

            double progress = 0;

            long totalFilesSize = 0;
            long totalBytesSent = 0;
            long numberOfFilesSent = 0;
            long numberOfFiles = 0;
            string dialogMessage = "";
            for (int i = 0; i < filesPaths.Length; i++)
            {
                var localFilePath = filesPaths[i];

                if (File.Exists(localFilePath))
                {
                    var windowsInfo = new FileInfo(localFilePath);
                    totalFilesSize += windowsInfo.Length;

                    numberOfFiles++;
                }
            }

            // This first message counts every path, including missing ones, while later messages
            // count only the files that exist.
            dialogMessage = string.Format(StringTable.RemoteTools_SendFiles_ProgressMessage, numberOfFilesSent, filesPaths.Length);
            ProgressBarPopup.Update(progress, dialogMessage);

            for (int i = 0; i < filesPaths.Length; i++)
            {
                var localFilePath = filesPaths[i];

                if (File.Exists(localFilePath))
                {
                    var windowsInfo = new FileInfo(localFilePath);
                    dialogMessage = string.Format(StringTable.RemoteTools_SendFiles_ProgressMessage, ++numberOfFilesSent, numberOfFiles);

                    // Files over 2 MiB (2,097,152 bytes) go through a remote file handle in 64 KB
                    // chunks. Smaller files are sent whole in one call, keyed by their file name.
                    // Example: a 1 MB file and a 3 MB file total 4 MB. The first is sent whole and
                    // progress becomes 0.25, then each 64 KB chunk of the second adds 1/64 until
                    // progress reaches 1.0.
                    if (windowsInfo.Length > 2 * 1024 * 1024)
                    {
                        var fsHandle = remoteToolsClient.OpenFileStream(localProjectPath, windowsInfo.Name, windowsInfo.Length);
                        // A handle of -1 means the remote stream could not be opened, so sending
                        // stops.
                        if (fsHandle == -1)
                        {
                            return false;
                        }

                        using (var fs = File.Open(localFilePath, FileMode.Open, FileAccess.Read))
                        {
                            byte[] buffer = new byte[64 * 1024];
                            int bytesRead;

                            while ((bytesRead = fs.Read(buffer, 0, buffer.Length)) != 0)
                            {
                                // On a short read, normally the last one, the buffer is replaced
                                // by buffer.Split(0, bytesRead). totalBytesSent then counts the
                                // replaced array's length.
                                if (bytesRead < 64 * 1024)
                                {
                                    buffer = buffer.Split(0, bytesRead);
                                }

                                if (remoteToolsClient.SendFileChunk(fsHandle, buffer) == false)
                                {
                                    return false;
                                }

                                totalBytesSent += buffer.Length;


                                // Only files over 2 MiB reach this division, so totalFilesSize is
                                // never zero here.
                                progress = ((double)totalBytesSent) / ((double)totalFilesSize);
                                ProgressBarPopup.Update(progress, dialogMessage);
                            }
                        }
                    }
                    else
                    {
                        // The remote file takes only the local file name and is placed under the
                        // folder from tbSendFilesPath. If every existing file is empty,
                        // totalFilesSize is 0 and the progress below is 0.0/0.0, which is NaN.
                        var data = File.ReadAllBytes(localFilePath);
                        var fileChunk = new Google.Protobuf.Collections.MapField<String, ByteString>();
                        fileChunk.Add(windowsInfo.Name, ByteString.CopyFrom(data));
                        if (remoteToolsClient.SendFiles(localProjectPath, fileChunk) == false)
                        {
                            return false;
                        }

                        totalBytesSent += data.Length;
                        progress = ((double)totalBytesSent) / ((double)totalFilesSize);
                        ProgressBarPopup.Update(progress, dialogMessage);
                    }
                }
            }

            return true;
        }

    }
}
