/*
 * Handles two tree menu actions: removing a folder and opening the chosen node. Folder removal
 * first looks for a matching folder under the drive node and clears its directory. Otherwise it
 * deletes an ordinary project folder, and tag folders also get their alarm folder cleaned up and a
 * tag manager check first. Opening picks the node to act on, turns away locked nodes, sends rule
 * sets to their own opener, opens document files in the container and passes anything else to
 * OpenProjectEvent.
 */
using Kernel.Helpers;
using Microsoft.Win32;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using OPCDAClientEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using Kernel;
using Kernel.Security.FR3;
using TunnelingEditor;
using WPFHelpers.Dialogs;
using ConfigSuite;

namespace Suite.Controls
{
    public partial class StudioTreeView
    {
        #region Events

        void RemoveFolder_Click(object sender, System.Windows.RoutedEventArgs args)
        {
            var isChild = false;
            StudioTreeNode childNode = null;
            StudioTreeNode oParentFolder = null;
            if (SelectedNode != null && DriveSelectedNode != null &&
                SelectedNode.Editor is DriverEditor.DriverEditor)
            {
                // Scans the drive node's children for a drive-view folder with the selected node's
                // name. Once one matches, isChild stays true, so the ordinary folder path below is
                // skipped whether or not the user confirms.
                foreach (StudioTreeNode driveChildNode in ((StudioTreeNode)this._root.Items[this.driveNodePosition]).Items)
                {
                    if (!driveChildNode.IsDriveViewFolder)
                        continue;

                    if (driveChildNode.NodeName != SelectedNode.NodeName)
                        continue;

                    isChild = true;

                    // Confirm if we want to delete the node.
                    var driveAnswer = CustomMessageBox.Show(Window.GetWindow(this),
                                        StringTable.StudioTreeView_RemoveFolder_Confirm_Text,
                                        StringTable.StudioTreeView_RemoveFolder_Confirm_Caption,
                                        MessageBoxButton.YesNo);
                    // Set once the dialog closes, whatever the answer.
                    m_dtOffset = DateTime.Now;
                    // On "No" the scan goes on and asks again for any later drive folder with the
                    // same name.
                    if (System.Windows.MessageBoxResult.Yes != driveAnswer)
                        continue;

                    var parentNode = (StudioTreeNode)SelectedNode.Parent;
                    // Clears the contents of DriveSelectedNode's directory, with the selected
                    // node's parent passed by reference.
                    RemoveSubFolders(new DirectoryInfo(DriveSelectedNode.Path), ref parentNode, false);
                    DriveSelectedNode.Items.Refresh();

                    // The tree node is only hidden, and only once its directory holds no files and
                    // no subdirectories.
                    if (0 == Directory.GetFiles(DriveSelectedNode.Path).Length &&
                        0 == Directory.GetDirectories(DriveSelectedNode.Path).Length)
                    {
                        //NOTE: deleting a node in treeview will mostly throw out exception
                        //beacause it changes the enum pointer into treeviewchildren
                        driveChildNode.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    break;
                }
            }

            if (isChild)
                return;

            childNode = SelectedNode;
            oParentFolder = (StudioTreeNode)SelectedNode.Parent;

            // Folders directly under the root are never removed, and no message is shown.
            if (oParentFolder == _root)
                return;

            // confirm if we want to delete the node.
            var answer = CustomMessageBox.Show(Window.GetWindow(this),
                                  StringTable.StudioTreeView_RemoveFolder_Confirm_Text,
                                  StringTable.StudioTreeView_RemoveFolder_Confirm_Caption,
                                  MessageBoxButton.YesNo);
            m_dtOffset = DateTime.Now;
            if (System.Windows.MessageBoxResult.Yes != answer)
                return;

            try
            {
                TagsEditor.TEditor ed = childNode.Editor as TagsEditor.TEditor;

                if (ed != null)
                {
                    // For a non-DTE tag editor, the alarm folder mapped from the tag folder is
                    // deleted first. Its file list is taken before the delete so each removed
                    // file's manifest entry can be refreshed afterwards.
                    if (!ed.IsDTE)
                    {
                        var alarmPath = AlarmsEditor.Util.AlarmsUtil.ConvertTagDocumentPathToAlarmDocumentPath(childNode.Path);
                        if (!string.IsNullOrEmpty(alarmPath) && Directory.Exists(alarmPath))
                        {
                            var files = Directory.GetFiles(alarmPath, "*", SearchOption.AllDirectories);
                            Directory.Delete(alarmPath, true);
                            for (var i = 0; i < files.Length; ++i)
                            {
                                ManifestHelper.RefreshManifestAfterFileDelete(files[i], null);
                            }
                        }
                    }

                    // Each file under the tag folder becomes a document full name, built from the
                    // editor's path and extension.
                    var dgFiles = Directory.GetFiles(childNode.Path, "*", SearchOption.AllDirectories);

                    var docs = new List<string>();

                    for (var i = 0; i < dgFiles.Length; ++i)
                    {
                        docs.Add(Kernel.Helpers.Paths.GetDocumentFullNameFromPath(dgFiles[i], childNode.Editor.Path, childNode.Editor.Extention));
                    }

                    // The tag folder is only removed if the tag manager accepts the list. By then
                    // the alarm folder above has already been deleted.
                    if (Kernel.Tag.TagManager.OnDeleteUDTFolder(docs))
                        RemoveSubFolders(new DirectoryInfo(childNode.Path), ref oParentFolder, true);
                }
                else
                {
                    // Folders without a tag editor are removed straight away.
                    var oDir = new DirectoryInfo(childNode.Path);
                    RemoveSubFolders(oDir, ref oParentFolder, true);
                }
            }
            catch
            {
                // Any exception during deletion ends up here and is shown as one generic message.
                // It is not rethrown.
                CustomMessageBox.Show(Window.GetWindow(this),
                                        StringTable.StudioTreeView_RemoveFolder_Confirm_Exception);
            }
        }
        void Open_Click(object sender, System.Windows.RoutedEventArgs args)
        {
            try
            {
                // Returns when the tree has no selection, even if DriveSelectedNode is set.
                if (this.SelectedItem == null)
                    return;

                StudioTreeNode item = null;

                // Defaults to the drive selection, else the tree's selection (a double-clicked node). When the tree
                // itself raises the event, its own SelectedNode is used instead.
                item = DriveSelectedNode ?? SelectedNode;

                if (sender is StudioTreeView)
                    item = ((StudioTreeView)sender).SelectedNode;

                if (item == null)
                    return;

                // Locked nodes are only logged as a no-permission warning and are not opened.
                if (item != null && item.IsLocked)
                {
                    string msg =
                        string.Format(
                            ConfigSuite.Internationalization.StringTable.
                                Template_NavigationTree_NoPermission, item.NodeName);
                    Logger.Log(LogLevel.MessageSeverity.Warning, msg);
                    return;
                }

                if (item.IsRbsRuleSets)
                {
                    // A rule set is opened by the path made from its folder path plus its node
                    // name.
                    OpenRuleSets_Click(System.IO.Path.Combine(item.Path, item.NodeName));
                    return;
                }

                // Only document nodes reach here: not folders, not editor nodes, and with an
                // editor attached.
                if (!item.IsFolder && item.Editor != null && !item.IsEditor)
                {
                    string path = item.Path;

                    if (item.IsSystemTemplate)
                    {
                        // System templates are opened from the install location: the
                        // SystemTemplatesPath prefix plus a backslash is replaced by
                        // SystemTemplatesInstallPath.
                        path = path.Replace(Kernel.Helpers.Paths.SystemTemplatesPath + "\\", Kernel.Helpers.Paths.SystemTemplatesInstallPath);
                    }

                    // The existence check is skipped for PHIFunctionLibraryEditor documents. The
                    // warning shows item.Path, not the rewritten path.
                    if (!(item.Editor is ZentaDex.PHIFunctionLibraryEditor) && !File.Exists(path))
                    {
                        var msg =
                            string.Format(
                                ConfigSuite.Internationalization.StringTable.
                                    OpenDocument_FileDoesntExists, item.Path);
                        Logger.Log(LogLevel.MessageSeverity.Warning, msg);
                        return;
                    }

                    this._container.OpenView(path);
                    return;
                }

                // Folders, editor nodes and nodes without an editor go to OpenProjectEvent
                // subscribers, if there are any.
                if (OpenProjectEvent != null)
                {
                    OpenProjectEvent(sender, args);
                }
            }
            catch (Kernel.Exceptions.PINotInstalledException ex1)
            {
                // Only PINotInstalledException is caught and shown as a warning. Other exceptions
                // propagate to the caller.
                CustomMessageBox.Show(ex1.Message, ConfigSuite.Internationalization.StringTable.Warning);
            }
        }
        #endregion
    }
}
