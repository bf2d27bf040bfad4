/*
 * Saves HTML pages from local folders and remote paths into a scratch folder under the project
 * path, uploads that folder to the target folder typed into the dialog, then removes it. Each
 * status change or text-box read goes through the dialog's Dispatcher, using small context objects
 * whose parameterless methods are wrapped as Actions. The page contexts reach the dialog through
 * Parent.Owner.Dialog, and TargetFolderContext carries the target folder text back to the caller.
 * Other contexts read license data with a cancellation check first, and forward a message to a
 * static callback.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Google.Protobuf.Collections;
using Graphics;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;

namespace Suite.Dialogs;

public partial class RemoteToolsDialog
{
    private sealed partial class CallbackHolder
    {
        /// <summary>
        /// Runs in a fixed order: clear scratch folder, copy images, save each local folder, save
        /// each remote path, upload, delete the scratch folder, hide progress. A failed page is
        /// logged and skipped, while cancellation or any other error aborts to the outer catch.
        /// </summary>
        internal void SaveWebPages()
        {
            try
            {
                var folderContext = new TargetFolderContext();
                folderContext.Owner = this;

                string path = Paths.AppendProjectPath("RemoteWebHtml");
                // Clearing it first keeps pages from an earlier run out of the upload.
                if (Directory.Exists(path))
                    Directory.Delete(path, true);

                Graphics.GDocument.CopyAllImages(path);

                foreach (var directory in LocalFolders)
                {
                    var saveContext = new PageSaveContext();
                    saveContext.Parent = folderContext;
                    saveContext.SourceDirectory = new DirectoryInfo(directory);
                    Dialog.Dispatcher.Invoke(new Action(saveContext.ShowSavingStatus));

                    try
                    {
                        Dialog.SaveHtmlDocument(path, directory, false);
                    }
                    catch (Exception e)
                    {
                        // Cancellation is rethrown so the whole run stops instead of moving on to
                        // the next folder.
                        if (e is OperationCanceledException)
                            throw;
                        
                        var ex = string.Format(StringTable.SaveHTML_Error, directory, e.Message);
                        Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(ex, directory));
                    }
                }

                foreach (var remotePath in RemotePaths)
                {
                    var itemContext = new PageSaveItemContext();
                    itemContext.Parent = folderContext;
                    itemContext.PageDirectory = new DirectoryInfo(remotePath);
                    Dialog.Dispatcher.Invoke(new Action(itemContext.ShowSavingStatus));

                    try
                    {
                        // Passes true here, where the local-folder loop passes false for the same
                        // call.
                        Dialog.SaveHtmlDocument(path, remotePath, true);
                    }
                    catch (Exception e)
                    {
                        if (e is OperationCanceledException)
                            throw;

                        var ex = string.Format(StringTable.SaveHTML_Error, remotePath, e.Message);
                        Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(ex, remotePath));
                    }
                }

                Directory.GetFiles(path, "*", SearchOption.AllDirectories);

                // ShowSendingStatus fills TargetFolder from tbWebTargetFolder, and Invoke returns
                // only after it has run, so the next line sees the typed value.
                folderContext.TargetFolder = "";
                Dialog.Dispatcher.Invoke(new Action(folderContext.ShowSendingStatus));

                // Only the last path segment is passed as the name argument, e.g. "C:\out\site"
                // gives "site".
                var targetDirectory = new DirectoryInfo(folderContext.TargetFolder);
                Dialog.UploadProjectArchive(path, folderContext.TargetFolder, targetDirectory.Name, false);

                if (Directory.Exists(path))
                    Directory.Delete(path, true);

                // ??= builds the delegate once and stores it in ProgressHideAction for later runs.
                Dialog.Dispatcher.Invoke(ProgressHideAction ??= new Action(HideWebProgress));
            }
            catch (Exception)
            {
                Dialog.Dispatcher.Invoke(FailureAction ??= new Action(CollapseWebProgress));
            }

            // Reached on both the success and the failure path.
            Dialog.cancellationSource = null;
        }

        internal void HideWebProgress()
        {
            Dialog.spWebProgressBar.Visibility = Visibility.Collapsed;
        }

        internal void CollapseWebProgress()
        {
            Dialog.spWebProgressBar.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Links the per-page contexts to the CallbackHolder and returns the folder read on the
    /// dispatcher.
    /// </summary>
    private sealed class TargetFolderContext
    {
        public string TargetFolder;
        public CallbackHolder Owner;

        internal void ShowSendingStatus()
        {
            Owner.Dialog.tbStatusWeb.Text = StringTable.RemoteTool_SendingFilesRemote;
            TargetFolder = Owner.Dialog.tbWebTargetFolder.Text;
        }
    }

    private sealed class PageSaveContext
    {
        public DirectoryInfo SourceDirectory;
        public TargetFolderContext Parent;

        internal void ShowSavingStatus()
        {
            // Shows only the folder's own name, e.g. "D:\Pages\Home" shows "Home".
            string status = string.Format(StringTable.RemoteTool_SavingHtml, SourceDirectory.Name);
            Parent.Owner.Dialog.tbStatusWeb.Text = status;
        }
    }

    private sealed class PageSaveItemContext
    {
        public DirectoryInfo PageDirectory;
        public TargetFolderContext Parent;

        internal void ShowSavingStatus()
        {
            string status = string.Format(StringTable.RemoteTool_SavingHtml, PageDirectory.Name);
            Parent.Owner.Dialog.tbStatusWeb.Text = status;
        }
    }

    private sealed class LicenseFetchContext
    {
        public CancellationToken CancelToken;
        public RemoteToolsDialog Dialog;

        /// <summary>
        /// Throws OperationCanceledException before any client call if cancellation was requested.
        /// Pen drive info is queried only when a hard key is reported. The method returns that flag
        /// with the license map.
        /// </summary>
        internal (bool, MapField<string, string>) ReadLicenseInfo()
        {
            CancelToken.ThrowIfCancellationRequested();
            bool isHardKey = Dialog.remoteToolsClient.GetIsHardKey();
            if (isHardKey)
            {
                Dialog.remoteToolsClient.GetPenDriveInfo();
            }
            MapField<string, string> licenseInfo = Dialog.remoteToolsClient.GetLicenseInfo();
            return (isHardKey, licenseInfo);
        }
    }

    private sealed class MessageCallbackContext
    {
        public MessageData Message;

        /// <summary>
        /// Holding the message in a field lets this call be wrapped as a parameterless Action.
        /// </summary>
        internal void InvokeMessageCallback()
        {
            MessageData.RuntimeMessageCallback(Message);
        }
    }
}
