/*
 * These handlers of the remote tools window choose remote and local paths, export graphics pages
 * as HTML and download a remote project. The browse handlers write the chosen path into a text
 * box; the download ones also store it in settings and set isClosePending. SaveHtml turns the
 * quoted path list in tbWebToSave into lists of .gra and .tplt files and queues SaveWebPages with
 * a new cancellation source. CancelSave cancels that source, and SaveHtmlDocument passes it on to
 * SaveHTML. DownloadProject checks the client and version and asks before reusing a folder that
 * already holds a project file.
 */
using System.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using ConfigSuite.Globals;
using Graphics;
using System.Threading;
using System.Windows.Controls;
using Editors;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings.Classes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Kernel.Helpers;
using System.Linq;
using Ookii.Dialogs.Wpf;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for RemoteToolsDialog.xaml
    /// </summary>
    public partial class RemoteToolsDialog : Window, IDisposable
    {
        private void btnBrowseWeb_Click(object sender, RoutedEventArgs e)
        {
            string localPath;
            RemoteOpenFileDialog dialog;

            if (remoteToolsClient == null)
                return;

            string targetProjectPath = tbUploadTargetProjectPath.Text;
            localPath = tbUploadLocalProjectPath.Text;

            if (string.IsNullOrEmpty(targetProjectPath) || string.IsNullOrEmpty(localPath))
                return;

            // The dialog starts at the Graphics subfolder of the local project path, so C:\Proj
            // becomes C:\Proj\Graphics.
            localPath = Path.Combine(localPath, "Graphics");

            // Only .gra and .tplt entries are offered for selection.
            dialog = new RemoteOpenFileDialog(remoteToolsClient, localPath, true, true, new string[] { ".gra", ".tplt" }, true);
            if (dialog.ShowDialog() == true)
            {
                // If the selection is unchanged, the handler returns without assigning the text
                // again.
                if (tbWebToSave.Text == dialog.SelectedPath)
                {
                    return;
                }

                tbWebToSave.Text = dialog.SelectedPath;
            }
        }

        private void SaveHtml(object sender, RoutedEventArgs e)
        {
            if (remoteToolsClient == null)
                return;

            string path = tbWebToSave.Text;
            if (string.IsNullOrEmpty(path))
                return;

            // The path must contain the current project path, compared without regard to case;
            // otherwise the user is told to open the same project and nothing is saved.
            if (!path.Contains(Paths.ProjectPath, StringComparison.InvariantCultureIgnoreCase))
            {
                WPFHelpers.Dialogs.CustomMessageBox.Show(StringTable.RemoteTool_OpenTheSameProject,
                       StringTable.Information,
                       MessageBoxButton.OK,
                       MessageBoxImage.Information);
                return;
            }

            if (!CheckRemoteToolsVersion("save in html"))
                return;

            // Wrapping a bare path in quotes lets the lazy regex below treat it as one token, so
            // C:\P\Graphics becomes "C:\P\Graphics" and gives one match. A list such as "a" "b"
            // already has outer quotes and gives two matches, a and b.
            if (!path.StartsWith("\""))
                path = "\"" + path;
            if (!path.EndsWith("\""))
                path += "\"";

            MatchCollection matches = new Regex("\".*?\"").Matches(path);
            var localFolders = new List<string>();
            var remotePaths = new List<string>();

            foreach (Match match in matches)
            {
                string curPath = match.Value;
                if (string.IsNullOrEmpty(curPath))
                    continue;

                // Strips the surrounding quotes that the regex match includes.
                if (curPath.StartsWith("\""))
                    curPath = curPath.Substring(1);

                if (curPath.EndsWith("\""))
                    curPath = curPath.Substring(0, curPath.Length - 1);

                // A folder adds every .gra and .tplt file beneath it, recursively. Any enumeration
                // error shows the folder and message and cancels the whole save.
                if (Directory.Exists(curPath))
                {
                    try
                    {
                        localFolders.AddRange(Directory
                            .GetFiles(curPath, "*.gra", SearchOption.AllDirectories).ToList());
                        remotePaths.AddRange(Directory
                            .GetFiles(curPath, "*.tplt", SearchOption.AllDirectories).ToList());
                    }
                    catch (Exception ex)
                    {
                        WPFHelpers.Dialogs.CustomMessageBox.Show(String.Format(StringTable.RMT_SaveHtml_Folder_Error, curPath, ex.Message),
                            StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                else if (File.Exists(curPath))
                {
                    // The extension check is case-sensitive, so an existing file that does not end
                    // in lowercase .gra goes to remotePaths. Entries that are neither a folder nor
                    // a file are skipped silently.
                    if (curPath.EndsWith(".gra"))
                        localFolders.Add(curPath);
                    else
                        remotePaths.Add(curPath);
                }
            }

            spWebProgressBar.Visibility = Visibility.Visible;
            tbStatusWeb.Text = StringTable.RemoteTool_PreparingToSaveHtml;

            // A fresh source is made for each save; CancelSave and SaveHtmlDocument read this
            // field, so they act on the latest save.
            cancellationSource = new CancellationTokenSource();

            var lcts = new StaTaskScheduler(4);
            // The task is queued on lcts and the handler returns at once without awaiting it. The
            // token only prevents the start if it is cancelled before the task begins; after that,
            // cancellation depends on SaveHTML reading the source.
            Task.Factory.StartNew(() => SaveWebPages(localFolders, remotePaths), cancellationSource.Token, TaskCreationOptions.None, lcts);
        }

        private void CancelSave(object sender, RoutedEventArgs e)
        {
            // The field is null until a save has started, so pressing cancel earlier does nothing.
            if (cancellationSource != null)
                cancellationSource.Cancel();
        }

        private void SaveHtmlDocument(string tempPath, string tplt, bool saveOpenedPage)
        {
            List<string> xTemplates;
            if (string.IsNullOrEmpty(tplt))
                return;

            // A result that is null or not a GDocument ends the call with nothing written.
            var doc = new GEditor(saveOpenedPage).CreateDocument(tplt) as GDocument;
            if (doc == null)
                return;

            // When saving the opened page, no template list is passed; otherwise the web template
            // list is filled and handed to SaveHTML.
            if (saveOpenedPage)
                xTemplates = null;
            else
                xTemplates = GDocument.FillTemplateWebList();

            doc.SaveHTML(tempPath, null, null, null, cancellationSource, saveOpenedPage, xTemplates);
        }

        private void BrowseDownloadTarget(object sender, RoutedEventArgs e)
        {
            RemoteOpenFileDialog dialog;

            // Browsing starts at the current target text with no extension filter.
            dialog = new RemoteOpenFileDialog(remoteToolsClient, tbDownloadTargetProjectPath.Text, false, false, (string)null, false);

            if (dialog.ShowDialog() == true)
            {
                if (tbDownloadTargetProjectPath.Text == dialog.SelectedPath)
                {
                    return;
                }

                tbDownloadTargetProjectPath.Text = dialog.SelectedPath;
                // The new path is stored in settings and isClosePending is set; an unchanged
                // selection skips both.
                settings.DownloadTargetPath = tbDownloadTargetProjectPath.Text;
                isClosePending = true;
            }
        }


        private void BrowseDownloadLocal(object sender, RoutedEventArgs e)
        {
            // When the Vista folder dialog is unsupported, the handler does nothing.
            if (VistaFolderBrowserDialog.IsVistaFolderDialogSupported)
            {
                VistaFolderBrowserDialog browserDialogEx = new VistaFolderBrowserDialog();

                string ss;
                if (string.IsNullOrEmpty(tbDownloadLocalProjectPath.Text))
                {
                    // With an empty box, the dialog starts in a fixed subfolder of My Documents.
                    ss = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + $@"{System.IO.Path.DirectorySeparatorChar}QUAMELIN SmartView";
                }
                else
                {
                    ss = tbDownloadLocalProjectPath.Text;
                }

                // Ensures a trailing separator, so C:\X becomes C:\X\.
                if (!ss.EndsWith(Path.DirectorySeparatorChar))
                {
                    ss += Path.DirectorySeparatorChar;
                }

                browserDialogEx.SelectedPath = ss;

                if (browserDialogEx.ShowDialog() == true)
                {
                    if (tbDownloadLocalProjectPath.Text == browserDialogEx.SelectedPath)
                    {
                        return;
                    }
                    else
                    {
                        tbDownloadLocalProjectPath.Text = browserDialogEx.SelectedPath;
                        settings.DownloadLocalPath = tbDownloadLocalProjectPath.Text;
                        isClosePending = true;
                    }

                }
                return;
            }
        }

        private void DownloadProject(object sender, RoutedEventArgs e)
        {
            string localPath = tbDownloadLocalProjectPath.Text;
            string targetPath = tbDownloadTargetProjectPath.Text;

            string fullTargetPath;

            if (string.IsNullOrEmpty(localPath) || string.IsNullOrEmpty(targetPath))
                return;

            if (!CheckRemoteToolsVersion(StringTable.RemoteTools_CheckVersion_Download))
                return;

            if (remoteToolsClient == null)
                return;

            var dir = new DirectoryInfo(targetPath);

            // The download folder is named after the last segment of the remote path: local
            // D:\Work and target C:\Remote\Plant1 give D:\Work\Plant1.
            fullTargetPath = Path.Combine(localPath, dir.Name);

            // A prompt appears only when that folder already holds a .prj file at its top level;
            // an existing folder without one is used with no question.
            if (Directory.Exists(fullTargetPath) && Directory.GetFiles(fullTargetPath, "*.prj").Length > 0)
            {
                if (CustomMessageBox.Show(this, StringTable.RemoteTools_Download_FolderAlreadyExists, StringTable.Question,
                  MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }
            }

            // The download runs on the calling thread while the progress popup is shown.
            ProgressBarPopup.Start(StringTable.RemoteTools_DownloadingProject);
            remoteToolsClient.DownloadRemoteProject(localPath, targetPath);
            ProgressBarPopup.Close();
        }
    }
}
