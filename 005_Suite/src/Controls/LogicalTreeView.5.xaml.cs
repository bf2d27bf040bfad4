/*
 * Handles the tree view's search box, keyboard shortcuts, tab switching and document-list
 * selection. Search input sets the shared filter flag and calls FindLogicalObject. Key presses on
 * the selected node are routed to the rename, delete and open handlers. A tab change repopulates
 * the newly selected node and cleans the one left. A document selection walks the node's Parent
 * chain to find the editor ListBox, forces its expanders to build their content, then clears the
 * selection in other document lists so that selection stays in one list.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Ookii.Dialogs.Wpf;
using WinKernel.Controls;
using WPFHelpers;
using Model;

namespace Suite.Controls
{
    /// <summary>
    /// Interaction logic for LogicalTreeView.xaml
    /// </summary>
    public partial class LogicalTreeView : Grid
    {
        /// <summary>
        /// The property is static and backed by a static field, so the flag is shared by every
        /// LogicalTreeView instance. Each search path sets it true before calling
        /// FindLogicalObject.
        /// </summary>
        public static bool EnableFilter { get => filterEnabled; set => filterEnabled = value; }
       
        /// <summary>
        /// ItemsSource is detached first so the tabs stop showing nodes whose root reference is
        /// then dropped.
        /// </summary>
        public void ClearLogicalTree()
        {
            this.ContentTabs.ItemsSource = null;
            sPath = "";
            oItem = null;
            _root = null;
        }

        private void SearchBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // An empty box on focus loss gets the placeholder text back. Any other text is
            // searched.
            if (this.SearchBox.Text == "")
            {
                SearchBox.Text = StringTable.SearchBox_Text;
            }
            else
            {
                EnableFilter = true;
                FindLogicalObject();
            }
        }

        private void SearchBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (!this.IsInitialized)
                return;

            // Escape only empties the box. The empty-text check below then reruns the search,
            // which resets the results.
            if (e.Key == Key.Escape)
            {
                SearchBox.Text = "";
            }
            if (e.Key == Key.Enter)
            {
                EnableFilter = true;
                FindLogicalObject();
            }

            // Catches any key that leaves the box empty, such as Escape or deleting the last
            // character, so an empty query is searched at once.
            if (SearchBox.Text == "")
            {
                EnableFilter = true;
                FindLogicalObject();
            }
        }

        private void KeyUpEventHandler(object sender, KeyEventArgs e)
        {
            if (SelectedNode == null)
                return;

            if (SelectedNode.IsLogicalObject)
            {
                switch (e.Key)
                {
                    case Key.F2:
                        // While renaming, these keys belong to the name editor. They are still
                        // marked handled so they do not bubble further.
                        if (!SelectedNode.IsRenaming)
                            Rename_Obj_Click(sender, e);
                        e.Handled = true;
                        break;
                    case Key.Delete:
                        if (!SelectedNode.IsRenaming)
                            Delete_Obj_Click(sender, e);
                        e.Handled = true;
                        break;
                    case Key.Enter:
                        if (!SelectedNode.IsRenaming)
                            Open_Obj_Click(sender, e);
                        e.Handled = true;
                        break;
                }
            }
            else
            {
                switch (e.Key)
                {
                    case Key.Delete:
                        if (!SelectedNode.IsRenaming)
                            Delete_Doc_Click(sender, e);
                        e.Handled = true;
                        break;
                    case Key.Enter:
                        // For nodes that are not logical objects, Enter toggles expansion instead
                        // of opening.
                        LogicalTreeNode node = SelectedNode;
                        node.IsExpanded = !node.IsExpanded;
                        e.Handled = true;
                        break;
                }
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // CompareTo returns 0 on equal strings, so clicking while the placeholder is showing
            // does nothing.
            if(this.SearchBox.Text.CompareTo(StringTable.SearchBox_Text)!=0)
            {
                EnableFilter = true;
                FindLogicalObject();
            }
        }

       
        /// <summary>
        /// Resolves recursively up the Parent chain. A root node maps to the TabControl, and its
        /// direct child maps to the ListBox inside the selected tab's content. Once a ListBox is
        /// reached it is returned unchanged, so a node at depth 2 or deeper gets the same ListBox
        /// as its depth-1 ancestor.
        /// </summary>
        private object GetEditorControl(LogicalTreeNodeBase item)
        {
            if (item == null)
                return null;

            if (item.Parent == null)
                return WPFHelper.FindVisualChild<TabControl>(this);

            object oControl = GetEditorControl(item.Parent);
            if (oControl is ListBox)
                return oControl;
            if (oControl == null)
                return null;

            item.Parent.Items.IndexOf(item);

            Selector oSelector = oControl as Selector;
            TabItem oTabItem = oSelector.ItemContainerGenerator
                .ContainerFromItem(oSelector.SelectedItem) as TabItem;
            if (oTabItem == null)
                return null;

            // The selected tab's content exists in the visual tree only after layout and template
            // application, so these calls must come before the visual-child search.
            oSelector.UpdateLayout();
            oTabItem.ApplyTemplate();
            oTabItem.UpdateLayout();

            return WPFHelper.FindVisualChild<ListBox>(
                    WPFHelper.FindVisualChild<ContentPresenter>(oSelector));
        }

        /// <summary>
        /// Each Expander is expanded briefly and laid out so its content is generated, then set
        /// back to its original state. Collapsed groups are therefore included in the result.
        /// </summary>
        private List<ListBox> GetDocumentsControl(ListBox oEditorControl)
        {
            List<ListBox> docs = new List<ListBox>();
            var expList = WPFHelper.FindAllVisualChild<Expander>(oEditorControl);
            if (expList != null)
            {
                foreach (Expander exp in expList)
                {
                    bool bState = exp.IsExpanded;

                    exp.IsExpanded = true;
                    exp.ApplyTemplate();
                    exp.UpdateLayout();
                    exp.IsExpanded = bState;

                    if (exp.Content is ListBox)
                        docs.Add(exp.Content as ListBox);
                    else
                    {
                        ListBox oListBox = WPFHelper.FindVisualChild<ListBox>(exp.Content as Visual);
                        docs.Add(oListBox);
                    }
                }
            }

            return docs;
        }

        private void tc1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool lockTaken = false;
            try
            {
                // This overload of Monitor.Enter sets lockTaken only once the lock is held, so the
                // finally block releases only a lock that was acquired.
                System.Threading.Monitor.Enter(this, ref lockTaken);

                if (e.AddedItems.Count > 0)
                {
                    // Only the first added and first removed items are handled. Clean before
                    // Populate rebuilds the children from scratch.
                    LogicalTreeNodeBase oAddedItem = e.AddedItems[0] as LogicalTreeNodeBase;
                    oAddedItem.Clean();
                    oAddedItem.Populate();
                    SortList();
                }
                if (e.RemovedItems.Count > 0)
                {
                    LogicalTreeNodeBase oRemovedItem = e.RemovedItems[0] as LogicalTreeNodeBase;

                    // A TagVectorNode that is left keeps its contents. Returning here still runs
                    // the finally block and releases the lock.
                    if (oRemovedItem is TagVectorNode)
                        return;

                    oRemovedItem.Clean();
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        private void lb_docs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing another list's selection below raises this event again with no added items,
            // and this check ends that reentry.
            if (e.AddedItems.Count == 0)
                return;

            SelectedListNode = e.AddedItems[0] as LogicalTreeNodeBase;
            SelectedListNode.Populate();

            ListBox oEditorControl = GetEditorControl(e.AddedItems[0] as LogicalTreeNodeBase) as ListBox;

            oEditorControl.UpdateLayout();
            oEditorControl.ApplyTemplate();

            foreach (ListBox oDocsListBox in GetDocumentsControl(oEditorControl))
            {
                // A list that does not hold the new node but still has a selection is cleared, so
                // only one list shows a selection.
                if (!oDocsListBox.Items.Contains(SelectedListNode))
                {
                    if (oDocsListBox.SelectedItems.Count > 0)
                    {
                        oDocsListBox.SelectedItem = null;
                        continue;
                    }
                }

                // Marking the event handled stops this routed SelectionChanged from bubbling to
                // ancestor handlers.
                e.Handled = true;
            }
        }
    }

}
