/*
 * Maps slash-separated paths to nodes of this tree, reveals and selects nodes, re-keys tag
 * managers after a folder is renamed, and turns keyboard keys and the rename command into folder
 * or item actions. FindLastNodeFromPath walks a path segment by segment from _root and returns the
 * deepest node it matched. selectItem expands every ancestor before selecting a node. Enter on an
 * item is handled on key-down, while Enter, Delete and F2 on folders and Delete and F2 on items
 * are handled on key-up, which is skipped inside a time window measured from m_tsDiff.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Suite.Dialogs;
using System;
using Parameter = System.Collections.Generic.KeyValuePair<string, object>;

// Kernel
using Kernel;
using Kernel.Tag;
using Kernel.Helpers;

// Gui
using WPFHelpers.Controls;

namespace Suite.Controls
{
    /// <summary>
    /// Interaction logic for StudioTreeView.xaml
    /// </summary>
    public partial class StudioTreeView : TreeView
    {
        /// <summary>
        /// Recurses into folders and re-keys each leaf node's tag manager. The name is the node
        /// path without its extension and without the project Tags prefix. The old name is built by
        /// replacing every occurrence of sNewPath with sOldPath. For example, under prefix P, leaf
        /// P\B\x.tag with new path P\B and old path P\A gives old name A\x and new name B\x. Every
        /// leaf must contain a '.' in its path and must have a TagsEditor.TEditor editor; otherwise
        /// Substring or the cast throws.
        /// </summary>
        public void UpdateTagMangersInFolder(string sOldPath, string sNewPath, StudioTreeNode root)
        {
            foreach (StudioTreeNode node in root.Items)
            {
                if (node.IsFolder)
                {
                    UpdateTagMangersInFolder(sOldPath, sNewPath, node);
                    continue;
                }

                TagManager.RenameManager(node.Path.Substring(0, node.Path.LastIndexOf(".")).Replace(sNewPath, sOldPath).Replace(Paths.AppendProjectPath("Tags") + "\\", ""), node.Path.Substring(0, node.Path.LastIndexOf(".")).Replace(Paths.AppendProjectPath("Tags") + "\\", ""), ((TagsEditor.TEditor)node.Editor).IsDTE);
            }
        }

        /// <summary>
        /// Never returns null. If the first segment matches no document directory it returns _root,
        /// and otherwise it returns the last node matched before a segment is missing.
        /// </summary>
        private StudioTreeNode FindLastNodeFromPath(string path, bool forcedDrive = true)
        {
            var nodes = path.Split(new char[] { '\\', '/' });
            StudioTreeNode parent = _root, res = null;

            int i = 1; int j = 0;

            // Merges the Driver folder with a known client folder into one first segment and
            // shifts the rest left. For example, "Driver/PI/x" becomes ["Driver\PI", "x", ""], and
            // the trailing empty slot is skipped by the loop below.
            if (forcedDrive && nodes.Length > 1 && nodes[0] == "Driver")
            {
                switch (nodes[1])
                {
                    case "OPC DA Client":
                    case "OPC HDA Client":
                    case "OPC UA Client":
                    case "PI":
                    case "Database":
                        nodes[0] = nodes[0] + "\\" + nodes[1];

                        for (j = 1; j < nodes.Length; j++)
                        {
                            if ((j + 1) == nodes.Length)
                            {
                                nodes[j] = "";
                            }
                            else
                            {
                                nodes[j] = nodes[j + 1];
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            res = parent.FindChildByDocDirectory(nodes[0]);
            if (res == null)
                return parent;

            parent = res;

            for (i = 1; i < nodes.Length; i++)
            {
                if (nodes[i] == "")
                {
                    continue;
                }

                // The last real segment, or one followed by the empty slot, is looked up with the
                // first flag false, and intermediate segments with it true.
                if ((i + 1) == nodes.Length || nodes[i + 1] == "")
                    res = parent.FindChildByName(nodes[i], false, false);
                else
                    res = parent.FindChildByName(nodes[i], true, false);

                // Stops at the first missing segment, so the result is the deepest matched node.
                if (res == null)
                    break;
                else
                    parent = res;
            }
            return parent;
        }

        public void selectItem(string sPath)
        {
            // Returns without changing the selection when no node matches the path.
            var node = FindNodeFromPath(Paths.GetFullNameFromPath(sPath), null, true);

            if (node == null)
                return;

            // Ancestors are expanded first so the node is visible before it is selected and
            // scrolled to.
            showItem(node);
            node.IsSelected = true;
            node.BringIntoView();
        }
        protected void showItem(StudioTreeNode item)
        {
            if (item == null)
                return;

            // Recursing before expanding opens the outermost ancestor first. The chain ends when
            // Parent is no longer a StudioTreeNode.
            showItem(item.Parent as StudioTreeNode);
            item.IsExpanded = true;
        }

        #region Events

        /// <summary>
        /// Only Enter on a non-folder node is handled here, by opening it. Folder keys are handled
        /// on key-up.
        /// </summary>
        private void KeyDownEventHandler(object sender, KeyEventArgs e)
        {
            if (SelectedNode == null)
                return;

            if (SelectedNode.IsFolder == false)
            {
                switch (e.Key)
                {
                    case Key.Enter:
                        Open_Click(sender, e);
                        break;
                    default:
                        break;
                }
            }
        }

        private void KeyUpEventHandler(object sender, KeyEventArgs e)
        {
            // Ignores every key-up that arrives within m_dtOffset of the time stored in m_tsDiff.
            if (System.DateTime.Now - m_tsDiff < m_dtOffset)
            {
                return;
            }

            if (SelectedNode == null)
            {
                return;
            }

            if (SelectedNode.IsFolder)
            {
                switch (e.Key)
                {
                    case Key.Enter:
                        if (SelectedNode.IsRenaming == false)
                        {
                            StudioTreeNode node = SelectedNode;
                            // Enter toggles a folder's expansion unless the folder is being
                            // renamed.
                            node.IsExpanded = (node.IsExpanded == false);
                        }
                        e.Handled = true;
                        return;
                    case Key.Delete:
                        // Nodes being renamed and system nodes are left alone, but the key is
                        // still marked handled.
                        if (SelectedNode.IsRenaming == false && SelectedNode.IsSystem == false)
                        {
                            RemoveFolder_Click(sender, e);
                        }
                        e.Handled = true;
                        return;
                    case Key.F2:
                        if (SelectedNode.IsRenaming == false && SelectedNode.IsSystem == false)
                        {
                            RenameFolder_Click(sender, e);
                        }
                        e.Handled = true;
                        return;
                    default:
                        return;
                }
            }

            switch (e.Key)
            {
                case Key.Enter:
                    // Enter on an item is already handled on key-down, so here it is only marked
                    // handled.
                    e.Handled = true;
                    return;
                case Key.Delete:
                    if (SelectedNode.IsRenaming == false && SelectedNode.IsSystem == false)
                    {
                        Delete_Click(sender, e);
                    }
                    e.Handled = true;
                    return;
                case Key.F2:
                    if (SelectedNode.IsRenaming == false && SelectedNode.IsSystem == false)
                    {
                        Rename_Click(sender, e);
                    }
                    e.Handled = true;
                    return;
                default:
                    return;
            }
        }

        private void TextBox_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the text box becomes focusable it takes focus and selects all of its text,
            // ready for typing.
            if ((bool)e.NewValue == true)
            {
                if (sender is TextBox)
                {
                    ((TextBox)sender).Focus();
                    ((TextBox)sender).SelectAll();
                }
            }
        }

        private void TextBox_FocusableOnCreating(object sender, System.EventArgs e)
        {
            if (SelectedNode == null)
            {
                return;
            }
            // Wires the text box's focusable-change hook to the handler above, and does so only
            // while a node is selected.
            if (sender is PhiTextBox)
            {
                ((PhiTextBox)sender).tbFocusableChanged =
                    new System.Windows.DependencyPropertyChangedEventHandler(TextBox_FocusableChanged);
                ((PhiTextBox)sender).SelectAll();
            }
        }

        private void Rename_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The checks run in order. A running state or no selection disables rename without
            // marking the event handled. Editor, Rbs assertion, Rbs fact and system nodes are
            // refused, and folders are always allowed.
            if (Main.IsRunning == true)
            {
                e.CanExecute = false;
                return;
            }
            if (SelectedNode == null)
            {
                e.CanExecute = false;
                return;
            }
            if ((SelectedNode.IsEditor ||
                SelectedNode.IsRbsAssertion ||
                SelectedNode.IsRbsFact))
            {
                e.CanExecute = false;
                e.Handled = true;
                return;
            }
            if (SelectedNode.IsSystem == true)
            {
                e.CanExecute = false;
                e.Handled = true;
                return;
            }
            if (SelectedNode.IsFolder == true)
            {
                e.CanExecute = true;
                e.Handled = true;
                return;
            }

            // For other items the name comes from the path. An empty name allows rename, and any
            // other name defers to the editor's IsDeletable check.
            string sItemName = Paths.GetNameFromPath(((StudioTreeNode)base.SelectedItem).Path);
            if (sItemName.CompareTo("") == 0)
                e.CanExecute = true;
            else
                e.CanExecute = SelectedNode.Editor.IsDeletable(sItemName);

            e.Handled = true;
        }

        #endregion
    }
}
