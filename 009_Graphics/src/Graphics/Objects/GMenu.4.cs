/*
 * Rebuilds the inner menu from a tree view, passing each second-level item to PopulateMenuItems
 * with a flag computed per top-level item.
 */
using ConfigSuite;
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Graphics.Device;
using Graphics.Dialog;
using ConfigSuite.Base;
using ServiceCommonTypes.GraphicsAbstraction;
using Graphics.Controls;
using Graphics.PageEditor.Commands;
using Graphics.Dialogs;

namespace Graphics.Objects
{
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {
        /// <summary>
        /// Diese Methode synchronisiert das innere Menüsystem mit Menu Daten in 
        /// den GTreeItem Objekten.
        /// </summary>
        /// <param name="treeView1">Das Tree View Control, dessen Daten genutzt werden</param>
        public void SyncMenu(TreeView treeView1)
        {
            // Created lazily on first sync, then reused.
            if (m_oMenu == null)
                m_oMenu = new Menu();

            // Clearing first keeps repeated syncs from stacking duplicate items.
            m_oMenu.Items.Clear();

            foreach (TreeViewItem item in treeView1.Items)
            {
                // Becomes true if any child has a GTreeItem tag with a non-empty source file.
                bool p = false;

                foreach (TreeViewItem item1 in item.Items)
                {
                    if (item1.Tag is GTreeItem)
                    {
                        if (!String.IsNullOrEmpty(((GTreeItem)(item1.Tag)).SrcFile.SourceFile))
                        {
                            p = true;
                        }
                    }
                }

                // Separate pass, so every child of this item receives the finished flag.
                foreach (TreeViewItem item1 in item.Items)
                {
                    PopulateMenuItems(null, item1, p);
                }
            }
        }
    }
}
