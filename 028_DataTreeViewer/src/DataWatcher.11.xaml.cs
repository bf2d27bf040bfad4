/*
 * Handles focus, text-box, button and checkbox events for the DataWatcher tree of watched tags,
 * and its close sequence. Removing a row and hiding system tags tear a row down the same way:
 * RemoveNodeTags on the node, then each tag event of the row is passed to its tag property's
 * Subscribe with false flags while the runtime runs, then disposed, and the list is nulled before
 * the node leaves tree.Rows. Both paths end with SyncSystemTagsToggle and tree.RefreshItens.
 * selNode and lastError are shared fields set from whichever row was last focused or clicked.
 */
using Aga.Controls.Tree;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DataTreeViewer
{
    public partial class DataWatcher : IEventHandler
    {
   

        #region Enventos do mouse para o DataWatcher

        /// <summary>
        /// Walks up from the focused element to its TreeListItem and selects that row by its index
        /// in tree.Rows. If the row carries a RowStruct, its tagName goes into lastError. Nothing
        /// happens when sender is not inside a TreeListItem.
        /// </summary>
        private void SelectFocusedNode(object sender, KeyboardFocusChangedEventArgs e)
        {
            selNode = WPFHelpers.WPFHelper.GetVisualParent<TreeListItem>(sender as System.Windows.Media.Visual);
            if (selNode != null)
            {
                tree.SelectedIndex = tree.Rows.IndexOf(selNode.Node);
                if (selNode.Node.Tag is RowStruct)
                {                   
                    lastError = (selNode.Node.Tag as RowStruct).tagName;
                }
            }
        }
       

        private void txtBoxSelectAll(object sender, MouseEventArgs e)
        {
            (sender as WPFHelpers.Controls.PhiTextBox).SelectAll();
        }

        public void CloseDataWatcher()
        {
            // Blocks the calling thread for one second, then refreshes row events before closing
            // service connections.
            Thread.Sleep(1000);
            RefreshRowEvents();
            CloseServiceConnections();


        }
        #endregion
        #region  Eventos botões
        private void RemoveSelectedRowEvents(object sender, RoutedEventArgs e)
        {
            selNode = WPFHelpers.WPFHelper.GetVisualParent<TreeListItem>(sender as System.Windows.Media.Visual);
            // The last row (the empty one a new tag is typed in) stays, as with the Delete key.
            if (selNode == null || (tree.Rows.Count > 0 && tree.Rows[tree.Rows.Count - 1].Equals(selNode.Node)))
                return;
            // The cast assumes every row except the last carries a RowStruct; any other Tag throws
            // InvalidCastException here.
            RowStruct item = (RowStruct)selNode.Node.Tag;
            RemoveNodeTags(selNode.Node);
            if (item.tagEvent != null)
            {
                    if (item.tagEvent.Count > 0)
                    {
                        int index = 0;
                        for (; index < item.tagEvent.Count; index++)
                        {
                            ITagEvent event1 = item.tagEvent[index];
                            ITagProperty tagProperty = null;
                            try
                            {
                                // Dynamic vector rows look up the vector-size property instead of
                                // the tag property. A failure in either lookup or in Subscribe is
                                // swallowed, so the event is still disposed.
                                if (item.rowType == RowStructType.TAGDYNAMICVECTOR)
                                    tagProperty = ViewerTagManager.GetDynamicVectorSize(event1.Tag.ToString());
                                else
                                    tagProperty = ViewerTagManager.GetTagProperty(event1.Tag.ToString(), false);
                                // Subscribe runs only when a property was found and the runtime is
                                // running; otherwise the event is just disposed.
                                if (tagProperty != null)
                                    if (IsRuntimeRunning())
                                        tagProperty.Subscribe(event1, false, false);
                            }
                            catch (Exception)
                            {
                            }
                            event1.Dispose();
                        }
                        item.tagEvent.Clear();
                        // The list is nulled after clearing, so the null check above covers rows
                        // already torn down.
                        item.tagEvent = null;
                    }
            }
            tree.Rows.Remove(selNode.Node);
         
            SyncSystemTagsToggle();
            tree.RefreshItens();

        }
        #endregion
        #region  Eventos do check box
        private void RefreshTagRows(object sender, RoutedEventArgs e)
        {
            // On a Windows runtime the manager name is upper-cased, giving "SYSTEMTAGS".
            string typeTag = "SystemTags";
            if (Kernel.Clients.HelpersServiceClients.IsRuntimeWindows())
                typeTag = typeTag.ToUpper();
            List<string> tags = ViewerTagManager.RetrieveTagsNameByManager(typeTag, false).ToList();

            if (tags == null)
                return;
            if (tags.Count == 0)
                return;

            // Drops every tag whose name matches an entry of ViewerSystemTags, ignoring case and
            // with '@' removed, so the toggle neither adds nor removes those tags. i-- keeps the
            // loop on the element that shifted into the removed slot.
            foreach (var item in Kernel.Tag.TagManager.ViewerSystemTags)
            {
                for (int i = 0; i < tags.Count; i++)
                {
                    if (tags[i].Replace("@", "").ToLower().Equals(item.ToLower()))
                    {
                        tags.RemoveAt(i);
                        i--;
                    }
                }
            }

            // An unchecked or indeterminate box is normalised to false, and rows for the remaining
            // system tags are removed.
            if (cbShowHideSystemTags.IsChecked == false || cbShowHideSystemTags.IsChecked == null)
            {
                cbShowHideSystemTags.IsChecked = false;
                foreach (var tagName in tags)
                {
                    NodeNameFilter filter = new NodeNameFilter();
                    filter.tagName = tagName;
                    // Only the second '/'-separated segment is kept, so "A/B/C" becomes "B".
                    if (filter.tagName.Contains('/'))
                        filter.tagName = filter.tagName.Split('/')[1];
                    // Only the first row that matches is removed for each tag; tags with no row
                    // are skipped.
                    TreeNode node = tree.Rows.FirstOrDefault(filter.MatchesNodeIgnoringAt);
                    if (node == null)
                        continue;
                    RemoveNodeTags(node);
                    RowStruct row = (RowStruct)node.Tag;
                    if (row.tagEvent != null && row.tagEvent.Count > 0)
                    {
                        for (int index = 0; index < row.tagEvent.Count; index++)
                        {
                            ITagEvent event1 = row.tagEvent[index];
                            ITagProperty tagProperty = null;
                            try
                            {
                                if (row.rowType == RowStructType.TAGDYNAMICVECTOR)
                                    tagProperty = ViewerTagManager.GetDynamicVectorSize(event1.Tag.ToString());
                                else
                                    tagProperty = ViewerTagManager.GetTagProperty(event1.Tag.ToString(), false);
                                if (tagProperty != null)
                                    if (IsRuntimeRunning())
                                        tagProperty.Subscribe(event1, false, false);
                            }
                            catch (Exception)
                            {
                            }
                            event1.Dispose();
                        }
                        row.tagEvent.Clear();
                        row.tagEvent = null;
                    }
                    tree.Rows.Remove(node);
                }
            }
            else
            {
                // When checked, loads DataWatcher items for just the filtered tags and adds them
                // to the tree through BuildTagTree.
                List<DataWatcherItem> rowStructs = ViewerTagManager.LoadAllTagsDataWatcher(true, false, tags);
                BuildTagTree(rowStructs); 
            }
            SyncSystemTagsToggle();
            tree.RefreshItens();
        }
        #endregion
    }
}
