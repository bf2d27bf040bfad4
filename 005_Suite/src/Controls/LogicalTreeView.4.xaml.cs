/*
 * Scrolls and expands the logical tree's tab and list controls down to a given node, sorts editor
 * nodes by name, and attaches search filters to the nodes' collection views. scrollItemIntoView
 * walks from the root down, with each level returning the list control that holds the next level's
 * items. The sorting radio buttons route through SortingList, which re-sorts and then re-applies
 * filtering when the search box holds user text. The search box handlers clear the placeholder
 * text on focus and otherwise select the existing text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Suite.DragDrop;
using ConfigSuite.Internationalization;
using TreeFiltering;
using Tunnel.Nodes;

namespace Suite.Controls
{
    public partial class LogicalTreeView : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Recurses to the root first: a node without a parent yields the TabControl, and each
        /// deeper call casts its parent's result to a Selector and selects by index. Returning null
        /// stops the walk, either because a container is not generated or because a leaf was
        /// reached.
        /// </summary>
        private object scrollItemIntoView(LogicalTreeNodeBase item)
        {
            if (item == null) return null;

            if (item.Parent == null)
            {
                return WPFHelpers.WPFHelper.FindVisualChild<TabControl>(this);
            }

            object parentControl = scrollItemIntoView(item.Parent);
            if (parentControl == null) return null;

            var editor = (Selector)parentControl;
            // The index comes from the node collection and is applied to the view, so both must
            // have the same order; -1 skips the selection through the range check.
            int groupSelection = item.Parent.Items.IndexOf(item);

            if (groupSelection >= 0 && groupSelection < editor.Items.Count)
            {
                editor.SelectedItem = ((CollectionView)editor.Items).GetItemAt(groupSelection);
            }

            // Documents are scrolled into view before the container lookup below, which requires
            // the parent control to be a ListBox.
            if (item is LogicalTreeNodeDocument)
            {
                ((ListBox)editor).ScrollIntoView(item);
            }

            var listBoxItem = editor.ItemContainerGenerator.ContainerFromItem(editor.SelectedItem);
            if (listBoxItem == null)
            {
                return null;
            }

            // Logical objects and tunnel items are leaves: both the node and its container are
            // marked selected, and nothing deeper is returned.
            if (item is LogicalTreeNodeLogicalObject || item is TunnelItemNode)
            {
                item.IsSelected = true;
                ((ListBoxItem)listBoxItem).IsSelected = true;
                return null;
            }

            if (item is LogicalTreeNodeDocument)
            {
                // Expanding, then applying the template and updating layout, builds the inner
                // ListBox in the visual tree before it is searched for.
                Expander groupExp = WPFHelpers.WPFHelper.FindVisualChild<Expander>(listBoxItem as Visual);
                if (groupExp != null)
                {
                    groupExp.IsExpanded = true;
                    groupExp.ApplyTemplate();
                    groupExp.UpdateLayout();
                }

                // The group row itself is left unselected, whether or not an Expander was found.
                editor.SelectedIndex = -1;

                if (groupExp == null)
                {
                    return null;
                }

                if (groupExp.Content is ListBox)
                {
                    return (Control)groupExp.Content;
                }
                else
                {
                    return WPFHelpers.WPFHelper.FindVisualChild<ListBox>(groupExp.Content as Visual);
                }
            }

            // Comm hosts are expanded like documents but keep their selection.
            if (item is LogicalTreeNodeCommHost)
            {
                Expander hostExp = WPFHelpers.WPFHelper.FindVisualChild<Expander>(listBoxItem as Visual);
                if (hostExp == null)
                {
                    return null;
                }

                hostExp.IsExpanded = true;
                hostExp.ApplyTemplate();
                hostExp.UpdateLayout();

                if (hostExp.Content is ListBox)
                {
                    return (Control)hostExp.Content;
                }
                else
                {
                    return WPFHelpers.WPFHelper.FindVisualChild<ListBox>(hostExp.Content as Visual);
                }
            }

            // For other nodes, such as editor tabs, layout and templates are forced so the
            // selected content has a ContentPresenter holding the child ListBox.
            editor.UpdateLayout();

            var tab = listBoxItem as TabItem;
            if (tab != null)
            {
                tab.ApplyTemplate();
                tab.UpdateLayout();
            }
            else if (listBoxItem is ListBoxItem)
            {
                ((ListBoxItem)listBoxItem).ApplyTemplate();
                ((ListBoxItem)listBoxItem).UpdateLayout();
            }

            return WPFHelpers.WPFHelper.FindVisualChild<ListBox>(WPFHelpers.WPFHelper.FindVisualChild<ContentPresenter>(editor));
        }

        private void SortingList(object sender, RoutedEventArgs e)
        {
            // Skips calls raised before the control finishes initializing.
            if (!IsInitialized) return;

            SortList();

            // Sort replaces the node collections, which gives them new default views, so filters
            // are attached again when the box holds real search text.
            if (SearchBox.Text.CompareTo(StringTable.SearchBox_Text) != 0)
            {
                EnableFilter = true;
                FindLogicalObject();
            }
        }

        private void SortList()
        {
            // Custom is the default; if both buttons were checked, Type would win because it is
            // tested last.
            Editors.ELogicalTreeOrder order = Editors.ELogicalTreeOrder.Custom;

            if (rbName.IsChecked == true)
            {
                order = Editors.ELogicalTreeOrder.Name;
            }

            if (rbType.IsChecked == true)
            {
                order = Editors.ELogicalTreeOrder.Type;
            }

            if (this._root != null)
            {
                foreach (LogicalTreeNodeEditor editorNode in _root.Items)
                {
                    // For editors that list documents, the top-level items are sorted here and
                    // each item orders its own children; other editors order themselves.
                    if (editorNode.Editor.IncludeDocsInLogicalTree)
                    {
                        editorNode.Items = Sort(editorNode.Items, order);

                        foreach (LogicalTreeNodeBase item in editorNode.Items)
                        {
                            item.Order(order);
                        }
                    }
                    else
                    {
                        editorNode.Order(order);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts names with the default string comparison and maps each name back to the first
        /// unused item with that name. For example, names b, a, b give a, b, b, with the two b
        /// nodes kept in their original order. Every order except Reverse gives ascending names. On
        /// any exception, the original collection is returned.
        /// </summary>
        public ObservableCollection<LogicalTreeNodeBase> Sort(ObservableCollection<LogicalTreeNodeBase> Items, Editors.ELogicalTreeOrder elto)
        {
            try
            {
                var SortedItems = new ObservableCollection<LogicalTreeNodeBase>();
                var sortThis = new List<string>();

                for (int x = 0; x < Items.Count(); x++)
                    sortThis.Add(Items[x].NodeName.ToString());

                sortThis.Sort();

                if (elto == Editors.ELogicalTreeOrder.Reverse)
                    sortThis.Reverse();

                for (int x = 0; x < sortThis.Count; x++)
                    for (int y = 0; y < sortThis.Count; y++)
                        if (Items[y].NodeName.ToString() == sortThis[x] && !SortedItems.Contains(Items[y]))
                        {
                            SortedItems.Add(Items[y]);
                            break;
                        }

                return SortedItems;
            }
            catch (Exception)
            {
                return Items;
            }
        }

        private void FindLogicalObject()
        {
            foreach (LogicalTreeNodeEditor editorNode in _root.Items)
            {
                if (editorNode.Editor.IncludeDocsInLogicalTree)
                {
                    foreach (LogicalTreeNodeBase item in editorNode.Items)
                    {
                        // Items with no children or with logical-object children are filtered
                        // directly; any other children are cast to documents, and each document's
                        // items get their own filter.
                        if (item.Items.Count == 0 || (item.Items[0] is LogicalTreeNodeLogicalObject))
                        {
                            // The TreeFilter is built on the view and the search box and is not
                            // stored.
                            new TreeFilter(CollectionViewSource.GetDefaultView(item.Items), SearchBox);
                        }
                        else
                        {
                            foreach (var document in item.Items)
                            {
                                new TreeFilter(CollectionViewSource.GetDefaultView(((LogicalTreeNodeDocument)document).Items), SearchBox);
                            }
                        }
                    }
                }
                else
                {
                    new TreeFilter(CollectionViewSource.GetDefaultView(editorNode.Items), SearchBox);
                }
            }
        }


        private void SearchBox_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // On focus, the placeholder is cleared; real text is selected instead.
            if (SearchBox.Text == StringTable.SearchBox_Text)
            {
                SearchBox.Text = "";
            }
            else
            {
                SearchBox.Focus();
                SearchBox.SelectAll();
            }

            e.Handled = true;
        }

        private void SearchBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (SearchBox.Text != StringTable.SearchBox_Text)
            {
                SearchBox.SelectAll();
            }

            // Focus is given explicitly and the event marked handled, so the click receives no
            // further handling.
            Keyboard.Focus(SearchBox);

            e.Handled = true;
        }

    }
}
