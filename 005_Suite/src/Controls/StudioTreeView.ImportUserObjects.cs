/*
 * Imports exported archives into the project folder selected in the tree. The user picks one or
 * more zip archives, and each entry is extracted as a template or as an image. Entries ending in
 * ".tplt" go under the selected folder when it lies inside the project's Templates folder, and
 * under the Templates root otherwise. Other entries that are not directories and not ".dll" files
 * go under the images path. Every target passes IsInsideFolder before it is written, and an
 * existing file is replaced only after the user confirms.
 */
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace Suite.Controls
{
    public partial class StudioTreeView : System.Windows.Controls.TreeView, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        /// <summary>
        /// Runs only when the selected node is an existing directory, which serves as the dialog's
        /// start folder and as the default template base.
        /// </summary>
        private void ImportUserObjects_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (SelectedNode == null)
                    return;

                if (!Directory.Exists(SelectedNode.Path))
                    return;

                var openFileDialog = new OpenFileDialog();
                openFileDialog.Multiselect = true;
                openFileDialog.DefaultExt = StringTable.ExportUserObjects_DocumentExtension;
                openFileDialog.Filter = string.Format("Exported Templates (*.{0})|*.{0}", StringTable.ExportUserObjects_DocumentExtension);
                openFileDialog.InitialDirectory = SelectedNode.Path;
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Only FileName, the first selection, is checked for existence and extension;
                    // the loop below walks the whole FileNames list.
                    if (!File.Exists(openFileDialog.FileName) || !openFileDialog.FileName.EndsWith(StringTable.ExportUserObjects_DocumentExtension))
                        return;

                    var fileNames = openFileDialog.FileNames;
                    for (int f = 0; f < fileNames.Length; f++)
                    {
                        using (var archive = ZipFile.OpenRead(fileNames[f]))
                        {
                            // Holds the FullName values already seen in this archive, so a
                            // repeated name is offered only once; only the image branch consults
                            // it.
                            var overrides = new List<string>();

                            foreach (var entry in archive.Entries)
                            {
                                if (entry.Name.EndsWith(".tplt"))
                                {
                                    string templateBase = SelectedNode.Path;
                                    // Zip entry names use forward slashes, which are turned into
                                    // backslashes. Outside Templates, entry "a/b.tplt" becomes
                                    // ProjectPath + "Templates\a\b.tplt".
                                    string templateTarget = Paths.FormPath(SelectedNode.Path, entry.FullName).Replace("/", "\\");
                                    if (!SelectedNode.Path.StartsWith(Paths.ProjectPath + "Templates\\"))
                                    {
                                        templateBase = Paths.ProjectPath + "Templates\\";
                                        templateTarget = (Paths.ProjectPath + "Templates\\" + entry.FullName).Replace("/", "\\");
                                    }

                                    // Entries whose resolved path leaves the base folder, for
                                    // example through "..", are skipped silently.
                                    if (!IsInsideFolder(templateBase, templateTarget))
                                        continue;

                                    if (File.Exists(templateTarget))
                                    {
                                        // Answering No skips only this entry. Yes deletes the old
                                        // file first, because ExtractToFile without an overwrite
                                        // flag throws when the file exists.
                                        if (WPFHelpers.Dialogs.CustomMessageBox.Show(System.Windows.Window.GetWindow(this), string.Format(StringTable.ImportUserObjects_ReplaceObject, entry.FullName.Replace("/", "\\")), StringTable.ExportFunctionLibrary_Replace_Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                                            continue;

                                        File.Delete(templateTarget);
                                    }

                                    if (!Directory.Exists(System.IO.Path.GetDirectoryName(templateTarget)))
                                        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(templateTarget));

                                    entry.ExtractToFile(templateTarget);

                                    continue;
                                }

                                if (overrides.Contains(entry.FullName))
                                    continue;

                                // Directory entries have an empty Name because their FullName ends
                                // in "/", so they are skipped along with ".dll" files.
                                if (entry.Name.EndsWith(".dll") || string.IsNullOrEmpty(entry.Name))
                                    continue;

                                overrides.Add(entry.FullName);

                                string target = Paths.ImagesPath + entry.FullName;
                                if (!IsInsideFolder(Paths.ImagesPath, target))
                                    continue;

                                if (File.Exists(target))
                                {
                                    if (WPFHelpers.Dialogs.CustomMessageBox.Show(System.Windows.Window.GetWindow(this), string.Format(StringTable.ImportUserObjects_ReplaceImage, entry.FullName), StringTable.ExportFunctionLibrary_Replace_Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                                        continue;

                                    File.Delete(Paths.ImagesPath + entry.FullName);
                                }

                                if (!Directory.Exists(System.IO.Path.GetDirectoryName(target)))
                                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));

                                entry.ExtractToFile(target);
                            }
                        }
                    }

                    // Shown once after all archives, even when every entry was skipped or
                    // declined.
                    WPFHelpers.Dialogs.CustomMessageBox.Show(System.Windows.Window.GetWindow(this), StringTable.ImportFunctionLibrary_Success_Message, StringTable.ExportFunctionLibrary_Success_Title, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // The user sees no message here, and files extracted before the failure remain on
                // disk.
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex);
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form, so relative segments are collapsed. An empty base
        /// means the current directory. The trailing separator stops "C:\Images" from matching
        /// "C:\ImagesOld\x". The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string target)
        {
            string basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                basePath += System.IO.Path.DirectorySeparatorChar;
            return System.IO.Path.GetFullPath(target).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
