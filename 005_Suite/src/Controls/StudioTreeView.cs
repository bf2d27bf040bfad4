/*
 * Implements drag-and-drop moves inside the studio tree. The drop handler takes the selected node
 * as the source and the node under the pointer as the target. CanDropNode checks the move against
 * the driver path, the node's own descendants, its first-level folder, name clashes at the target
 * and the owning editor, and builds the destination path. DropFolder then moves the directory on
 * disk, updates the manifest and moves the node between item collections. Both the drop and
 * mouse-up handlers unsubscribe MouseMove, so each drag gesture ends there.
 */
using AvalonDock;
using ConfigSuite.Internationalization;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Security.FR3;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using WPFHelpers;
using WPFHelpers.Dialogs;

using ITDock = TagsEditor.DockableWindow.TDock;

using static ConfigSuite.Internationalization.StringTable;

namespace Suite.Controls
{
    public partial class StudioTreeView : TreeView
    {
        private void StudioTreeView_Drop(object sender, DragEventArgs e)
        {
            // The target is the element the drop landed on. The source is read from the sender's
            // selection, so the dragged node must be the selected one.
            StudioTreeNode? fromNode = null,
                            toNode = e?.Source as StudioTreeNode;

            StudioTreeView? _this = sender as StudioTreeView;

            // Detaching here ends the drag gesture even when the drop is rejected below.
            this.MouseMove -= StudioTreeView_MouseMove;

            if ( _this is not null )
            {
                fromNode = _this.SelectedNode;
                string? toPath;

                if ( toNode is not null && CanDropNode(fromNode, toNode, out toPath) )
                {
                    if (fromNode.IsFolder) 
                        DropFolder(fromNode, toNode, toPath); 
                    else 
                        DropFile(fromNode, toNode, toPath);
                }
            }
        }

        private void StudioTreeView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.MouseMove -= StudioTreeView_MouseMove;
        }

        /// <summary>
        /// Returns false with toPath empty when the move is refused. On success toPath is the new
        /// full path, ending in a backslash for folders.
        /// </summary>
        private bool CanDropNode(StudioTreeNode fromNode, StudioTreeNode toNode, out string toPath)
        {
            toPath = "";

            if (fromNode is null)
                return false;

            if (toNode is null)
                return false;

            string fromPath = fromNode.Path;

            if (fromPath.EndsWith("\\"))
                fromPath = fromPath.Substring(0, fromPath.Length - 1);

            string toNodePath = toNode.Path;

            if (toNodePath.EndsWith("\\"))
                toNodePath = toNodePath.Substring(0, toNodePath.Length - 1);

            string driverPath = Paths.DriverPath;

            if (driverPath.EndsWith("\\"))
                driverPath = driverPath.Substring(0, driverPath.Length - 1);

            // Drops default to the driver root. Any other target folder becomes the new parent.
            string parentPath = driverPath + "\\";

            if (toNodePath != driverPath)
                parentPath = toNodePath + "\\";

            string separator = "";

            if (fromNode.IsFolder == true)
                separator = "\\";

            //Drops on raiz folder

            if (toNode.IsFolder == false)
                if (parentPath.EndsWith("\\"))
                    parentPath = toNode.Path;

            if (fromPath == parentPath)
                return false;

            // The trailing backslash limits the match to real descendants, so a sibling whose name
            // only shares a prefix is not caught.
            string compareFromPath = fromPath + "\\";

            if (parentPath.Contains(compareFromPath))
                return false;

            if (toNodePath.Contains(compareFromPath))
                return false;

            string comparePath = parentPath;

            // A folder is judged by where it would land, a file by where it already is.
            if (fromNode.IsFolder == false)
                comparePath = fromPath;

            // The first segment below the driver path is taken. For example, driver X\Drv and
            // source X\Drv\A\B give "A" and compareMoveFromPath X\Drv\A\. This throws if fromPath
            // is not longer than the driver path.
            string pathSubValue = fromPath.Substring(driverPath.Length + 1, fromPath.Length - driverPath.Length - 1);

            pathSubValue = pathSubValue.Split('\\')[0];

            string compareMoveFromPath = driverPath + "\\" + pathSubValue + "\\";

            if (fromPath.Contains(driverPath + "\\" + pathSubValue))
            {
                // Refuses the move when the compared path or the target lies under the source's
                // first-level folder.
                if (comparePath.Contains(compareMoveFromPath))
                    return false;

                if (toNodePath.Contains(compareMoveFromPath))
                    return false;
            }

            //Check if the drop folder have child

            StudioTreeNode? parentNode = toNode.Parent as StudioTreeNode;

            // Refuses the move when the target's parent already holds an item of the same name and
            // kind, unless source and target share a parent path.
            if (parentNode != null)
                if (toNode.ParentPath != fromNode.ParentPath)
                    if (parentNode.FindChildByName(fromNode.NodeName, fromNode.IsFolder) != null)
                        return false;

            //Restric drop to same spaces

            IEditor? fromEditor = fromNode.Editor;

            IEditor? parentEditor = parentNode?.Editor;

            IEditor? toEditor = toNode.Editor;

            // The target's editor decides when it has one, otherwise its parent's. Without either,
            // any editor passes.
            if (toEditor != null)
            {
                if (fromEditor != toEditor)
                    return false;
            }
            else if (parentEditor != null)
            {
                if (fromEditor != parentEditor)
                    return false;
            }

            toPath = parentPath + fromNode.NodeName + separator;

            return true;
        }

        private void DropFolder(StudioTreeNode fromNode, StudioTreeNode toNode, string toPath)
        {
            // Uses SelectedNode for the dirty check and the window closing, which is the same node
            // as fromNode when called from the drop handler.
            if (fromNode == null)
                return;

            try
            {
                StudioTreeNode? parent = fromNode.Parent as StudioTreeNode;

                //Check Dirty Windows

                foreach (AvalonDock.DockableContent? item in ((Main)_container).dockManager.DockableContents!)
                {
                    if (item is ITDock doc)
                    {
                        // This is a substring match, so any open document whose path contains the
                        // folder path counts.
                        if (doc.Document!.Path.Contains(SelectedNode.Path) == true)
                        {
                            if (doc.Document.IsDirty)
                            {
                                CustomMessageBox.Show(Window.GetWindow(this), 
                                                      string.Format(StringTable.DropNode_IsDirty, Paths.GetFullNameFromPath(this.SelectedNode.Path), doc.Document.FullName.Replace("/", "\\")), 
                                                      StringTable.RenameDocument, 
                                                      MessageBoxButton.OK, 
                                                      MessageBoxImage.Exclamation);
                                // The move is aborted on the first unsaved document, before any
                                // window is closed or file is moved.
                                return;
                            }
                        }
                    }
                }

                //Close valid dockable documents

                if (!CloseDockableWindows((SelectedNode.Editor.Name), SelectedNode.Path, true))
                    return;

                //Move folders
                string fromPath = fromNode.Path;

                // Moves the directory on disk before the manifest and the tree are updated. If it
                // throws, nothing below runs and the error is shown.
                Directory.Move(fromPath, toPath);

                ManifestHelper.RefreshManifestAfterFileRename(fromPath, toPath);
                    
                // Removes any source directory still left after the move, then drops it from the
                // manifest.
                if ( Directory.Exists(fromPath) )
                    Directory.Delete(fromPath, true);

                ManifestHelper.RefreshManifestAfterFileDelete(fromPath);

                if (parent != null)
                    parent.Items.Remove(fromNode);

                toNode.Items.Add(fromNode);

                // Child node paths are rewritten from the old prefix to the new one.
                fromNode.RenameSubFolders(fromNode, fromPath, toPath);

                //Refresh controls
                List<StudioTreeNode> folders = _root.Items.Cast<StudioTreeNode>().Where(f => f.IsFolder).Select(f1 => f1).ToList();
                    
                // Re-initialises only the first folder directly under the root.
                if (folders.Count > 0) 
                    folders[0].Init();

                setSelectedItem(this, fromNode);

                if (parent != null) 
                    parent.Items.Refresh();
            }
            catch (Exception ex)
            {
                // Any failure from the move, the manifest update or the tree update ends up here
                // as a message box.
                CustomMessageBox.Show(Window.GetWindow(this), ex.Message, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
