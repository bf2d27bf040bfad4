using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using Kernel.Helpers;

namespace Suite.Controls
{
    /// <summary>
    /// Members of the project tree that its pieces call and no piece declares, written from their callers: the lookup
    /// of a node by its project path, the name of a new folder, the "New" document command (MyCommand), the node of the
    /// drivers' branch that is selected, and the selection of a node.
    /// </summary>
    public partial class StudioTreeView
    {
        /// <summary>Called with each document node added or removed (StudioController); nothing sets it.</summary>
        private Action<StudioTreeNode> docNodeCallback;

        /// <summary>The selected node when it lies in the drivers' branch, else null.</summary>
        private StudioTreeNode DriveSelectedNode
        {
            get
            {
                StudioTreeNode drive = DriveNode;
                for (StudioTreeNode node = SelectedNode; node != null; node = node.Parent as StudioTreeNode)
                    if (node == drive)
                        return SelectedNode;
                return null;
            }
        }

        private StudioTreeNode DriveNode
        {
            get { return _root != null && driveNodePosition >= 0 && driveNodePosition < _root.Items.Count ? _root.Items[driveNodePosition] as StudioTreeNode : null; }
        }

        /// <summary>Shows the drivers' branch again after its folders changed.</summary>
        private void RefreshDrive()
        {
            DriveNode?.Items.Refresh();
        }

        /// <summary>The node of a project path ("Tags\Group\Doc.tags"), or null when a part of the path has none.</summary>
        private StudioTreeNode FindNodeFromPath(string path, bool? isFolder, bool forcedDrive)
        {
            return string.IsNullOrEmpty(path) ? null : FindNodeFromPath(path.Split('\\', '/'), isFolder, forcedDrive);
        }

        /// <summary>
        /// The node of a path's parts: the first part is an editor's document folder (with forcedDrive, "Driver" and the
        /// driver kind form one, as in FindLastNodeFromPath), the others are the names below it; the last is a folder or a
        /// document as isFolder says (either when null).
        /// </summary>
        private StudioTreeNode FindNodeFromPath(string[] parts, bool? isFolder, bool forcedDrive)
        {
            if (_root == null || parts == null || parts.Length == 0)
                return null;

            int first = 0;
            string directory = parts[0];
            if (forcedDrive && parts.Length > 1 && parts[0] == "Driver" && (parts[1] == "OPC DA Client" || parts[1] == "OPC HDA Client" || parts[1] == "OPC UA Client" || parts[1] == "PI" || parts[1] == "Database"))
            {
                directory = parts[0] + "\\" + parts[1];
                first = 1;
            }

            StudioTreeNode node = _root.FindChildByDocDirectory(directory);
            int last = parts.Length - 1;
            while (last > first && parts[last] == "")
                last--;

            for (int i = first + 1; node != null && i <= last; i++)
            {
                if (parts[i] == "")
                    continue;
                string name = i == last ? Path.GetFileNameWithoutExtension(parts[i]) : parts[i];
                if (i < last)
                    node = node.FindChildByName(name, true);
                else if (isFolder.HasValue)
                    node = node.FindChildByName(isFolder.Value ? parts[i] : name, isFolder.Value);
                else
                    node = node.FindChildByName(parts[i], true) ?? node.FindChildByName(name, false);
            }
            return node;
        }

        /// <summary>
        /// The name a new folder under the selected node gets: the name asked, or the first "name N" (N from 1) that no
        /// folder or file there has; null when there is no selected node.
        /// </summary>
        private string GetFolderName(string folderName, FolderTypeEnum folderType)
        {
            if (SelectedNode == null || string.IsNullOrWhiteSpace(folderName))
                return null;

            string parent = SelectedNode.Path;
            string name = folderName.Trim();
            for (int i = 1; Directory.Exists(Path.Combine(parent, name)) || File.Exists(Path.Combine(parent, name)); i++)
                name = folderName.Trim() + " " + i;
            return name;
        }

        /// <summary>
        /// The "New" entry of a folder's menu (MyCommand, shown as "New document", FolderMenu_Opened): a new document of
        /// the node's editor in the selected folder (AbstractEditor.CreateDocument names it there), shown in its view.
        /// </summary>
        private void NewFolder_Click(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedNode?.Editor != null && SelectedNode.IsFolder)
                _container.OpenView(SelectedNode.Path + "\\", SelectedNode.Editor);
        }

        /// <summary>Selects a node of the tree and shows it.</summary>
        private static void setSelectedItem(TreeView tree, StudioTreeNode node)
        {
            if (tree == null || node == null)
                return;
            node.IsSelected = true;
            node.BringIntoView();
        }
    }
}
