/*
 * Handles the remote tools dialog's actions: installing the remote tools, downloading logs,
 * choosing local and remote paths, and sending files. Each browse handler works the same way: it
 * opens a folder or remote picker, and when the user picks a path that differs from the textbox it
 * writes that path to both the textbox and the matching settings property and sets isClosePending.
 * Blocking calls on remoteToolsClient run between ProgressBarPopup.Start and
 * ProgressBarPopup.Close. Downloading logs and sending files first call CheckRemoteToolsVersion
 * and stop if it returns false.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings.Classes;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Dialogs;

public partial class RemoteToolsDialog : Window
{
    #region UI event handlers

    /// <summary>
    /// Does nothing when no remote tools client exists; otherwise the progress popup stays open for
    /// the whole Install call, which is passed the state of the prerequisites checkbox.
    /// </summary>
    private void OnInstallClick(object sender, RoutedEventArgs e)
    {
        if (remoteToolsClient != null)
        {
            WPFHelpers.Dialogs.ProgressBarPopup.Start(StringTable.RemoteTools_Installing);

            remoteToolsClient.Install(ckbIncludePrerequisites.IsChecked.Value);

            WPFHelpers.Dialogs.ProgressBarPopup.Close();
        }
    }

    private void BrowseLogsPath(object sender, RoutedEventArgs e)
    {
        Ookii.Dialogs.Wpf.VistaFolderBrowserDialog dialog;
        // If the Vista-style folder browser is not supported, the handler returns without showing
        // any dialog.
        if (!Ookii.Dialogs.Wpf.VistaFolderBrowserDialog.IsVistaFolderDialogSupported)
        {
            return;
        }

        dialog = new Ookii.Dialogs.Wpf.VistaFolderBrowserDialog();
        string initialDir;
        // The dialog starts at the current textbox path, or at a default folder under My Documents
        // when the textbox is empty.
        if (!string.IsNullOrEmpty(tbLogsPath.Text))
        {
            initialDir = tbLogsPath.Text;
        }
        else
        {
            // If directory not given, use the default folder in My Documents
            initialDir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "QUAMELIN SmartView";
        }

        //ensure the path ends in a dir seperator
        if (!initialDir.EndsWith(Path.DirectorySeparatorChar))
            initialDir += Path.DirectorySeparatorChar;

        // Because of the trailing-separator step above, a path such as "C:\Logs" is passed to the
        // dialog as "C:\Logs\".
        dialog.SelectedPath = initialDir;
        bool? result = dialog.ShowDialog();
        if (result.Value)
        {
            // Picking the folder that is already shown changes nothing, so neither the settings
            // nor isClosePending are touched.
            if (tbLogsPath.Text != dialog.SelectedPath)
            {
                tbLogsPath.Text = dialog.SelectedPath;
                settings.InstallLogPath = tbLogsPath.Text;
                isClosePending = true;
            }
        }
    }

    private void DownloadLogs(object sender, RoutedEventArgs e)
    {
        // Any of these three guards ends the handler: an empty log path, a missing client, or a
        // failed version check.
        if (string.IsNullOrEmpty(tbLogsPath.Text))
            return;
        if (remoteToolsClient == null)
            return;
        if (!CheckRemoteToolsVersion(StringTable.RemoteTools_CheckVersion_GetLogs))
            return;

        WPFHelpers.Dialogs.ProgressBarPopup.Start(StringTable.RemoteTools_DownloadingLogs);
        int ret = remoteToolsClient.GetLogs(tbLogsPath.Text);
        WPFHelpers.Dialogs.ProgressBarPopup.Close();
        // GetLogs results map as follows: -1 shows an error box, 1 or 2 shows a no-log warning,
        // and any other value, for example 0, shows no message.
        if (ret == -1)
        {
            WPFHelpers.Dialogs.CustomMessageBox.Show(this, StringTable.RemoteTools_DownloadLog_UnexpectedError, StringTable.Error, MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        else if (ret == 1 || ret == 2)
        {
            WPFHelpers.Dialogs.CustomMessageBox.Show(this, StringTable.RemoteTools_DownloadLog_NoLog, StringTable.Warning, MessageBoxButton.OK,
                MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// Copies the shared controlsEnabled flag onto both the project tab item and its grid, so the
    /// two are always enabled or disabled together.
    /// </summary>
    private void UpdateProjectControlsEnabled()
    {
        //data iset initialized, Enable controls that are dependeding on connection
        tiProject.IsEnabled = controlsEnabled;
        gridProject.IsEnabled = controlsEnabled;
    }

    private void BrowseUploadLocalPath(object sender, RoutedEventArgs e)
    {
        Ookii.Dialogs.Wpf.VistaFolderBrowserDialog dialog;
        if (!Ookii.Dialogs.Wpf.VistaFolderBrowserDialog.IsVistaFolderDialogSupported)
        {
            return;
        }

        // Same flow as BrowseLogsPath, but the result goes to the local upload path and
        // settings.UploadLocalPath.
        dialog = new Ookii.Dialogs.Wpf.VistaFolderBrowserDialog();
        string initialDir;
        if (!string.IsNullOrEmpty(tbUploadLocalProjectPath.Text))
        {
            initialDir = tbUploadLocalProjectPath.Text;
        }
        else
        {
            // If directory not given, use the default folder in My Documents
            initialDir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "QUAMELIN SmartView";
        }

        //ensure the path ends in a dir seperator
        if (!initialDir.EndsWith(Path.DirectorySeparatorChar))
            initialDir += Path.DirectorySeparatorChar;

        dialog.SelectedPath = initialDir;
        bool? result = dialog.ShowDialog();
        if (result.Value)
        {
            if (tbUploadLocalProjectPath.Text != dialog.SelectedPath)
            {
                tbUploadLocalProjectPath.Text = dialog.SelectedPath;
                settings.UploadLocalPath = tbUploadLocalProjectPath.Text;
                isClosePending = true;
            }
        }
    }

    private void BrowseUploadTargetPath(object sender, RoutedEventArgs e)
    {
        // The remote picker browses through remoteToolsClient and starts at the current remote
        // target path shown in the textbox.
        RemoteOpenFileDialog d = new RemoteOpenFileDialog(remoteToolsClient, tbUploadTargetProjectPath.Text, false, false, filter: null, false);

        if (d.ShowDialog().Value)
        {
            if (tbUploadTargetProjectPath.Text != d.SelectedPath)
            {
                tbUploadTargetProjectPath.Text = d.SelectedPath;
                settings.UploadTargetPath = tbUploadTargetProjectPath.Text;
                isClosePending = true;
            }
        }
    }

    private void BrowseSendFilesPath(object sender, RoutedEventArgs e)
    {
        // Same remote picker flow as the upload target, but the result is stored in
        // settings.UploadSendFilesPath.
        RemoteOpenFileDialog d = new RemoteOpenFileDialog(remoteToolsClient, tbSendFilesPath.Text, false, false, filter: null, false);

        if (d.ShowDialog().Value)
        {
            if (tbSendFilesPath.Text != d.SelectedPath)
            {
                tbSendFilesPath.Text = d.SelectedPath;
                settings.UploadSendFilesPath = tbSendFilesPath.Text;
                isClosePending = true;
            }
        }
    }

    private void SendFiles(object sender, RoutedEventArgs e)
    {
        // The version check runs before any dialog opens, so an unsupported remote version never
        // reaches file selection.
        if (CheckRemoteToolsVersion(StringTable.RemoteTools_CheckVersion_SendFiles) == false)
            return;

        if (!Ookii.Dialogs.Wpf.VistaFileDialog.IsVistaFileDialogSupported)
            return;

        Ookii.Dialogs.Wpf.VistaOpenFileDialog dialog = new Ookii.Dialogs.Wpf.VistaOpenFileDialog();
        // Multiselect lets the user send several files in one call to the SendFiles(string[])
        // overload.
        dialog.Multiselect = true;
        string initialDir;
        if (!string.IsNullOrEmpty(tbUploadLocalProjectPath.Text))
        {
            initialDir = tbUploadLocalProjectPath.Text;
        }
        else
        {
            // If directory not given, use the default folder in My Documents
            initialDir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "QUAMELIN SmartView";
        }

        //ensure the path ends in a dir seperator
        if (!initialDir.EndsWith(Path.DirectorySeparatorChar))
            initialDir += Path.DirectorySeparatorChar;

        // Do not set dialog.InitialDirectory to a non-existing directory
        // All other invalid or non-existing directories are correctly handled after
        // the OK-button is clicked. This is not validated here separately.
        if (Directory.Exists(initialDir))
            dialog.InitialDirectory = initialDir;

        bool accepted = false;
        // Any exception from ShowDialog is swallowed, which leaves accepted false, so the handler
        // returns as though the user cancelled.
        try
        {
            bool? result = dialog.ShowDialog();
            accepted = result.Value;
        }
        catch { }

        if (!accepted)
            return;

        // The popup is started with a 0.0 to 1.0 range instead of a message text, unlike the other
        // handlers in this dialog.
        WPFHelpers.Dialogs.ProgressBarPopup.Start(0.0, 1.0);
        bool success = SendFiles(dialog.FileNames);

        WPFHelpers.Dialogs.ProgressBarPopup.Close();

        // The single success flag selects the caption, the title and the icon together.
        string caption = success ? StringTable.RemoteTools_SendFiles_Success : StringTable.RemoteTools_SendFiles_Error;
        string title = success ? StringTable.Success : StringTable.Error;
        MessageBoxImage icon = success ? MessageBoxImage.Information : MessageBoxImage.Error;
        // Unlike the message boxes in DownloadLogs, this one is shown without passing the dialog
        // as its owner.
        WPFHelpers.Dialogs.CustomMessageBox.Show(caption, title, MessageBoxButton.OK, icon);
    }

    #endregion

}
