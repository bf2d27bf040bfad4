using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Windows.Controls;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;
using Kernel;

namespace Suite.Controls
{
    /// <summary>
    /// Logica di interazione per StudioTreeView.xaml
    /// </summary>
    public partial class StudioTreeView : System.Windows.Controls.TreeView
    {

        #region Props

        StudioTreeNode SelectedNode
        {
            // Throws InvalidCastException if the selected item is not a StudioTreeNode.
            get { return (StudioTreeNode)SelectedItem; }
        }

        #endregion

        #region EventHandlers

#if false // repeat of StudioTreeView.MenuCommands.cs
        private void ExportUserObject_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                if (SelectedNode == null)
                    return;

                if (!File.Exists(SelectedNode.Path) && !Directory.Exists(SelectedNode.Path))
                    return;

                System.Windows.Forms.SaveFileDialog lSaveFileDialog = new System.Windows.Forms.SaveFileDialog();
                lSaveFileDialog.DefaultExt = StringTable.ExportUserObjects_DocumentExtension;
                lSaveFileDialog.Filter = string.Format("Exported Templates (*.{0})|*.{0}", StringTable.ExportUserObjects_DocumentExtension);
                lSaveFileDialog.InitialDirectory = Path.GetDirectoryName(SelectedNode.Path);
                System.Windows.Forms.DialogResult lDialogResult = lSaveFileDialog.ShowDialog();

                if (lDialogResult.ToString() == "OK")
                {
                    // A chosen name that does not end with the export extension produces no file
                    // and no message.
                    if(lSaveFileDialog.FileName.EndsWith(StringTable.ExportUserObjects_DocumentExtension))
                    {
                        // The extension text is swapped for "zip" and the dot is kept, so with an
                        // extension of "ext", "Valve.ext" gives "Valve.zip". The archive is built
                        // under that name and renamed at the end.
                        string lTempPath = lSaveFileDialog.FileName.Substring(0, lSaveFileDialog.FileName.Length - StringTable.ExportUserObjects_DocumentExtension.Length) + "zip";

                        // ZipFile.Open in Create mode throws if the file already exists, so a
                        // leftover archive from an earlier export is removed first.
                        if (File.Exists(lTempPath))
                            File.Delete(lTempPath);

                        using (ZipArchive lZipArchive = ZipFile.Open(lTempPath, ZipArchiveMode.Create))
                        {
                            // The document goes in at the archive root under its bare file name.
                            // Images below use names relative to that root too. A folder goes in
                            // whole, under its own name.
                            if (Directory.Exists(SelectedNode.Path))
                            {
                                string lRoot = SelectedNode.Path.TrimEnd('\\');
                                foreach (string lFile in Directory.GetFiles(lRoot, "*", SearchOption.AllDirectories))
                                    lZipArchive.CreateEntryFromFile(lFile, Path.Combine(Path.GetFileName(lRoot), lFile.Substring(lRoot.Length + 1)));
                            }
                            else
                                lZipArchive.CreateEntryFromFile(SelectedNode.Path, Path.GetFileName(SelectedNode.Path)); //add document to zip file!
                            GDocument lDocument = new GDocument(false);
                            // If Open does not return a GDocument, the archive holds only the
                            // document file.
                            lDocument = File.Exists(SelectedNode.Path) ? lDocument.Open(SelectedNode.Path) as GDocument : null;

                            if (lDocument != null)
                            {
                                foreach (var obj in lDocument.Items)
                                {
                                    if (obj is GBitmap lBitmap && lBitmap.Source != null)
                                    {
                                        if (lBitmap.Source.SrcFile != null && File.Exists(lBitmap.Source.SrcFile.Path))
                                            lZipArchive.CreateEntryFromFile(lBitmap.Source.SrcFile.Path, lBitmap.Source.SrcFile.SourceFile);

                                        if (lBitmap.Source.DynamicSource != null && lBitmap.Source.IsDynamic.Value && lBitmap.Source.DynamicSource.DynamicImage.Count > 0)
                                        {
                                            foreach (DynamicImagesColumns lEntry in lBitmap.Source.DynamicSource.DynamicImage)
                                            {
                                                // Dynamic image names are relative to
                                                // Paths.ImagesPath. They are joined by plain
                                                // concatenation and stored under that same relative
                                                // name.
                                                if (!string.IsNullOrEmpty(lEntry.Image) && File.Exists(Paths.ImagesPath + lEntry.Image))
                                                    lZipArchive.CreateEntryFromFile(Paths.ImagesPath + lEntry.Image, lEntry.Image); //add images to zip file!
                                            }
                                        }
                                    }

                                    // Only browsable properties whose current value is a GBrushes
                                    // are scanned for image brushes.
                                    foreach (var prop in TypeDescriptor.GetProperties(obj.GetType(), new Attribute[] { BrowsableAttribute.Yes }).Cast<PropertyDescriptor>().Where(p => p.GetValue(obj) is GBrushes))
                                    {
                                        GBrushes lGBrushes = prop.GetValue(obj) as GBrushes;

                                        foreach (var lBrushEntry in lGBrushes.Brushes)
                                        {
                                            GPropBrush lProp = lBrushEntry.Value;

                                            // A dynamic brush contributes each state colour that
                                            // is an ImageBrush. A static brush contributes only
                                            // its selected brush.
                                            if (lProp.IsDynamic)
                                            {
                                                foreach (DynamicColorColumns lDynColEntry in lProp.DynamicColors)
                                                {
                                                    if (lDynColEntry.Color is ImageBrush && File.Exists(lDynColEntry.PathPicture))
                                                        lZipArchive.CreateEntryFromFile(lDynColEntry.PathPicture, Path.GetFileName(lDynColEntry.PathPicture)); //add images to zip file!
                                                }
                                            }
                                            else
                                            {
                                                if (lProp.SelectedBrush is ImageBrush && File.Exists(lProp.PathPicture))
                                                    lZipArchive.CreateEntryFromFile(lProp.PathPicture, Path.GetFileName(lProp.PathPicture)); //add images to zip file!
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The success message appears only when the archive was written.
                        if (File.Exists(lTempPath))
                        {
                            if (File.Exists(lSaveFileDialog.FileName))
                                File.Delete(lSaveFileDialog.FileName);

                            // The archive is finished when the using block disposes it, so the
                            // rename must come after that block. File.Move without overwrite
                            // throws if the target exists, which is why the old export is deleted
                            // just before.
                            File.Move(lTempPath, lSaveFileDialog.FileName); //rename file in exported extension!

                            CustomMessageBox.Show(Window.GetWindow(this), StringTable.ExportFunctionLibrary_Success_Message,
                                StringTable.ExportFunctionLibrary_Success_Title, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here, including dialog or file errors, is only logged and the
                // command ends quietly.
                Logger.Log(LogLevel.MessageSeverity.Error, ex);
            }
        }
#endif

#if false // repeat of StudioTreeView.MenuCommands.cs
        /// <summary>
        /// With no selection, CanExecute keeps its default of false. Otherwise it is true only for
        /// a collapsed node that has children.
        /// </summary>
        private void ExpanderAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode != null)
                if (SelectedNode.HasItems && SelectedNode.IsExpanded == false)
                    e.CanExecute = true;
                else
                    e.CanExecute = false;
        }
#endif

#if false // repeat of StudioTreeView.MenuCommands.cs
        private void ExpanderAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedNode.HasItems)
                ExpandAll(SelectedNode);
            else
                SelectedNode.IsExpanded = true;
        }
#endif

#if false // repeat of StudioTreeView.MenuCommands.cs
        /// <summary>
        /// Mirrors ExpanderAll_CanExecute: enabled only for an expanded node that has children.
        /// </summary>
        private void CollapseAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode != null)
                if (SelectedNode.HasItems && SelectedNode.IsExpanded == true)
                    e.CanExecute = true;
                else
                    e.CanExecute = false;
        }
#endif

#if false // repeat of StudioTreeView.MenuCommands.cs
        private void CollapseAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedNode.HasItems)
                CollapseAll(SelectedNode);
            else
                SelectedNode.IsExpanded = false;
        }
#endif
        #endregion
    }
}
