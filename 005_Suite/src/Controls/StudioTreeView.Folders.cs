/*
 * Adds folder handling to the studio tree. It creates child folder nodes under the selected node,
 * forwards rename requests for non-system nodes, and recursively deletes a directory together with
 * its tree nodes. Creation and removal both work relative to SelectedNode. Removal also
 * coordinates with the document container and the manifest, so a deleted file leaves neither an
 * open view nor a stale manifest entry.
 */
using ConfigSuite.Internationalization;
using Editors;
using Graphics;
using Graphics.Helpers;
using Kernel.Helpers;
using Kernel.Security.FR3;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace Suite.Controls
{
    /// <summary>
    /// Interaction logic for StudioTreeView.xaml
    /// </summary>
    public partial class StudioTreeView : TreeView
    {
        /// <summary>
        /// Adds a folder node under SelectedNode, which must be a folder or an editor node;
        /// otherwise it silently does nothing.
        /// </summary>
        private void CreateNewFolder(string folderName, bool isRenaming = true, FolderTypeEnum folderType = FolderTypeEnum.NORMAL, bool isAdvancedRuleSet = false, int rulesetDataType = 0)
        {
            if (SelectedNode is null)
            {
                return;
            }

            if (!SelectedNode.IsFolder)
            {
                if (!SelectedNode.IsEditor)
                {
                    return;
                }
            }

            // GetFolderName may return null, which is reported as a failure instead of creating a
            // node.
            folderName = GetFolderName(folderName: folderName, folderType: folderType);

            if (folderName is null)
            {
                CustomMessageBox.Show(Window.GetWindow(this), StringTable.StudioTreeView_NewFolder_Fail);
                return;
            }

            try
            {
                // The combined length must stay below 248; for example, a 200-character path plus
                // a 47-character name plus one separator gives 248, which is rejected.
                if (SelectedNode.Path.Length + folderName.Length + 1 >= 248) // NOTE 248 because \ will be used to create subfolder
                {
                    CustomMessageBox.Show(Window.GetWindow(this), StringTable.StudioTreeView_NewFolder_PathTooLong);
                    return;
                }

                // The new node inherits the editor of the selected node.
                StudioTreeNode node = new StudioTreeNode(folderName, SelectedNode.Editor, false);

                // Under an images node the images icon is always used and folderType is ignored.
                if (SelectedNode.IsImages)
                {
                    node.Icon = Res.LoadBmpPackedImage(@"/Icons/ImagesFolder.png", null);
                }
                else
                {
                    // NORMAL, and any type not listed, keeps the node's default icon and flags.
                    switch (folderType)
                    {
                        case FolderTypeEnum.RULE_BASED_ADVANCED_RULE_SETS:
                            node.Icon = Res.LoadBmpPackedImage(@"/images/AddAdvancedRuleSets.png", "RuleBasedSystemEditor");
                            node.IsRbsAdvancedRuleSet = true;
                            node.RbsRulesetDataType = rulesetDataType;
                            break;
                        case FolderTypeEnum.RULE_BASED_ADVANCED_RULE_SET:
                            node.Icon = Res.LoadBmpPackedImage(@"/images/RbsIconBlue.png", "RuleBasedSystemEditor");
                            node.IsRbsAdvancedRuleSet = false;
                            node.RbsRulesetDataType = rulesetDataType;
                            break;
                        case FolderTypeEnum.DEVICES:
                            node.Icon = Res.LoadBmpPackedImage(@"/images/server.png", "Suite");
                            node.IsDriverDevice = true;
                            break;
                    }
                }

                // The new node is sorted, added, and then the parent is re-sorted so it lands in
                // order. Only after that is it initialised, revealed, selected and optionally put
                // into rename mode.
                node.SortItems();
                SelectedNode.Items.Add(node);
                SelectedNode.SortItems();
                node.Init();
                SelectedNode.IsExpanded = true;
                node.IsSelected = true;
                node.IsRenaming = isRenaming;
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show(Window.GetWindow(this), string.Format(format: StringTable.StudioTreeView_NewFolder_Error, ex.Message));
            }
        }

        private void RenameFolder_Click(object sender, RoutedEventArgs args)
        {
            if (SelectedNode is null)
            {
                return;
            }

            // We block renaming System Folders
            if (SelectedNode.IsSystem)
            {
                return;
            }

            // Delegates to the generic rename handler with null arguments.
            Rename_Click(null, null);
        }

        /// <summary>
        /// Works depth-first: each subdirectory is emptied before this level's files and the
        /// directory itself are handled.
        /// </summary>
        private void RemoveSubFolders(DirectoryInfo di, ref StudioTreeNode parent, bool removeRoot = true)
        {
            try
            {

    		    if (!di.Exists)
                {
                    return;
                }

                StudioTreeNode node = null;

                DirectoryInfo[] allDirs = di.GetDirectories();

    		    for (int i = 0; i < allDirs.Length; ++i)
    		    {
                    // The lookup uses the subdirectory's parent name, which is di's own name. The
                    // recursion therefore receives parent's child matching di, and recursive calls
                    // always delete their root.
                    node = parent.FindChildByName(allDirs[i].Parent.Name, true, false);
                    RemoveSubFolders(allDirs[i], ref node);
                }

                FileInfo[] allFiles = di.GetFiles();

                node = parent.FindChildByName(di.Name, true, false);

                if (null != node)
                {
                    for (int i = 0; i < allFiles.Length; ++i)
                    {
                        FileInfo fi = allFiles[i];
                        string file = fi.FullName;
                        bool wasOpened = true;

                        // Files are matched to tree children by name with the extension text
                        // removed, so "a.xml" matches a child named "a".
                        StudioTreeNode child = node.FindChildByName(string.IsNullOrEmpty(fi.Extension) ? fi.Name : fi.Name.Replace(fi.Extension, ""), false, false);

                        if (null != child)
                        {
                            // A file shown in the tree is deleted through the container, whose
                            // result decides the manifest refresh. A file with no tree node is
                            // deleted directly, and wasOpened stays true.
                            wasOpened = _container.DeleteViewDocument(child.Path);

                            node.Items.Remove(child);
                        }
                        else
                        {
                            fi.Delete();
                        }

                        if (wasOpened)
                        {
                            ManifestHelper.RefreshManifestAfterFileDelete(file, null);
                        }

                        // This checks the editor of SelectedNode, not of the node being cleared.
                        if (SelectedNode.Editor is GEditor)
                        {
                            CacheWindowsHelper.DeleteGraphicCache(Paths.GetFullNameFromPath(fi.ToString()));
                        }
                    }

                    node.Items.Clear();
                    UIExtensions.Refresh(node);
                }

                if (removeRoot)
                {
                    // Moves the process working directory to the drive root before deleting.
                    // DirectoryInfo.Delete() with no arguments throws unless the earlier steps
                    // have emptied the directory.
                    Directory.SetCurrentDirectory(di.Root.Name);
                    string fullName = di.FullName;
                    di.Delete();
                    ManifestHelper.RefreshManifestAfterFileDelete(fullName, null);
                }

                // Detaches di's node from parent. Any failure along the way shows one generic
                // message and leaves whatever was already removed in that state.
                parent.Items.Remove(parent.FindChildByName(di.Name, true, false));
                parent.Focus();
                parent.Items.Refresh();
            } catch (Exception)
            {
                CustomMessageBox.Show(Window.GetWindow(this), StringTable.StudioTreeView_RemoveFolder_Confirm_Exception);
            }
        }
    }
}
