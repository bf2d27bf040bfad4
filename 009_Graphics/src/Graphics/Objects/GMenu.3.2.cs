/*
 * Builds a WPF tree from GTreeItem nodes and rebuilds the menu from such a tree. BuildTreeItems
 * adds one TreeViewItem per child node, recursing into nested items and storing each node in Tag.
 * SyncMenu reads those tags back and passes a per-group flag to BuildMenuTree.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Kernel;
using System.Windows.Threading;
using ConfigSuite;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {

        private void BuildTreeItems(GTreeItem oItem, TreeViewItem TreeMenu)
        {
            TreeViewItem TreeMenuItem;
            foreach (GTreeItem TreeNode in oItem.Items)
            {
                TreeMenuItem = new TreeViewItem();
                // Only non-null values are translated; a null value goes to the header unchanged.
                if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled && TreeNode.Value != null)
                    TreeMenuItem.Header = Kernel.Helpers.LanguageHelper.GetLanguageValue(TreeNode.Value.ToString());
                else
                TreeMenuItem.Header = TreeNode.Value;
                // SyncMenu relies on this Tag to read the node's source file.
                TreeMenuItem.Tag = TreeNode;
                TreeMenu.Items.Add(TreeMenuItem);
                if (TreeNode.Items.Count > 0)
                {
                    BuildTreeItems(TreeNode, TreeMenuItem);
                }
            }
        }


        public void SyncMenu(TreeView treeView1)
        {
            if (m_oMenu == null)
            {
                m_oMenu = new Menu();
            }
            else
            {
                // Clearing the reused menu keeps repeated syncs from duplicating items.
                m_oMenu.Items.Clear();
            }

            foreach (TreeViewItem oTreeItem in treeView1.Items)
            {
                // The flag is set per top-level item and is true if any direct child has a
                // non-empty source file. Children whose Tag is not a GTreeItem are ignored.
                bool hasSourceFile = false;
                foreach (TreeViewItem oTreeMenuItem in oTreeItem.Items)
                {
                    if (oTreeMenuItem.Tag is GTreeItem gTreeMenuItem)
                    {
                        if (!string.IsNullOrEmpty(gTreeMenuItem.SrcFile.SourceFile))
                        {
                            hasSourceFile = true;
                        }
                    }
                }

                foreach (TreeViewItem oTreeMenuItem in oTreeItem.Items)
                {
                    BuildMenuTree(null, oTreeMenuItem, hasSourceFile);
                }
            }
        }
    }


}
