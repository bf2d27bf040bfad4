/*
 * Event handlers that move string items between the PreCachedSelecteds and AllGraphics collections
 * of a GPropCachePreCachedList shown in a property grid. Items move through a browse button, the
 * Delete key, or drag and drop between list boxes. The mouse-down handler stores the pressed list
 * in the dragTarget field and subscribes OnDragMouseMove, which packs the source list name and its
 * selected items for List_Drop to read. A separate data grid handler opens cell editing on a
 * single click.
 */
using Editors;
using Graphics.Objects.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Suite.Controls.GridProperty
{
    /// <summary>
    /// InContainer that shows the propiertes in this page
    /// </summary>
    public partial class PropertyGrid
    {
        #region Events
       
        /// <summary>
        /// Climbs the visual parents Grid, StackPanel, Grid from the button and takes the outer
        /// grid's fourth child as the list. Any layout that does not match ends the handler
        /// silently.
        /// </summary>
        private void OnBrowseButtonClick(object sender, RoutedEventArgs e)
        {
            // control
            var btnColumn = sender as Button;
            if (btnColumn == null) return;

            // contenedor para la propiedad            
            var dcProperty = btnColumn.DataContext as Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem;
            if (dcProperty == null)
                return;

            var preCachedList = dcProperty.Value as GPropCachePreCachedList;
            if (preCachedList == null)
                return;

            // container
            var prItemCol = btnColumn.Parent as System.Windows.Controls.Grid;
            if (prItemCol == null)  return;

            // container list
            var dpItemList = prItemCol.Parent as System.Windows.Controls.StackPanel;
            if (dpItemList == null)
                return;

            // outer container
            var gridItemList = dpItemList.Parent as System.Windows.Controls.Grid;
            if (gridItemList == null)
                return;

            //container list 2
            if (gridItemList.Children.Count > 3)
            {
                // Index 3 is the fourth child, so the grid needs at least four children, which the
                // Count check above ensures.
                var lstProps = gridItemList.Children[3] as System.Windows.Controls.ListBox;
                if (lstProps != null)
                    SyncSelectedGraphics(lstProps, preCachedList);
            }
        }

        private void OnListBoxKeyDown(object sender, KeyEventArgs e)
        {
            // A toggles selection: with 3 of 3 items selected it clears them all, and with 2 of 3
            // it selects every item.
            if (e.Key == Key.A)
            {
                var clist = sender as ListBox;
                if (clist != null)
                {
                    if (clist.SelectedItems.Count == clist.Items.Count)
                    {
                        clist.UnselectAll();
                    }
                    else
                    {
                        clist.SelectAll();
                    }
                }
            }
            else if (e.Key == Key.Delete)
            {
                var clist = sender as ListBox;
                if (clist != null)
                {
                    var dcProperty = clist.DataContext as Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem;
                    if (dcProperty == null)
                        return;

                    var propCache = dcProperty.Value as GPropCachePreCachedList;
                    if (propCache == null)
                        return;

                    // Delete acts only on the selected-graphics list and sends its selected items
                    // back to AllGraphics.
                    if (clist.Name == "lsbSelectedGraphics")
                    {
                        SyncSelectedGraphics(clist, propCache);
                    }
                }
            }
        }

        private void SyncSelectedGraphics(System.Windows.Controls.ListBox lst, GPropCachePreCachedList preCachedList)
        {
            if (preCachedList == null)
                return;

            if (lst != null)
            {
                // Takes a snapshot of the selected strings so the loop does not read SelectedItems
                // while the collections change. Non-string items are ignored.
                var toRemove = new List<string>(lst.SelectedItems.OfType<string>());
                foreach (var item in toRemove)
                {
                    var index = preCachedList.PreCachedSelecteds.IndexOf(item);
                    // Items not found in PreCachedSelecteds are skipped, so they are not added to
                    // AllGraphics from here.
                    if (index >= 0)
                    {
                        preCachedList.PreCachedSelecteds.RemoveAt(index);
                        preCachedList.AllGraphics.Add(item);
                    }
                }

            }
        }

        private void OnListBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Every press overwrites dragTarget. A press on text enables dropping and subscribes
            // the move handler. Any other press clears AllowDrop, which makes the next move
            // unsubscribe the handler.
            dragTarget = sender as ItemsControl;

            if (e.OriginalSource is TextBlock)
            {
                var lst = sender as ListBox;
                if (lst != null)
                {
                    dragTarget.AllowDrop = true;
                    dragTarget.MouseMove += OnDragMouseMove;
                    lst.AllowDrop = true;
                    return;
                }
            }

            dragTarget.AllowDrop = false;
        }

        private void OnDragMouseMove(object sender, MouseEventArgs e)
        {
            if (sender is ItemsControl)
            {
                // Once dropping has been disabled, the handler unsubscribes itself from dragTarget
                // and stops.
                if (!(((ItemsControl)sender).AllowDrop))
                {
                    dragTarget.MouseMove -= OnDragMouseMove;
                    return;
                }
            }

            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            var lst = sender as ListBox;
            if (lst == null)
            {
                dragTarget.MouseMove -= OnDragMouseMove;
                return;
            }

            // Slot 0 holds the source list name and the selected items follow. Two selected items
            // "A" and "B" from list "X" give ["X","A","B"]. With nothing selected the array has
            // length 1, which List_Drop rejects.
            var data = new string[lst.SelectedItems.Count + 1];
            data[0] = lst.Name;

            for (var i = 0; i < lst.SelectedItems.Count; i++)
            {
                data[i + 1] = lst.SelectedItems[i].ToString();
            }

            var o = new DataObject(data);

            // The payload is offered as a string array, which List_Drop reads back by that type.
            DragDrop.DoDragDrop((ItemsControl)sender, o, DragDropEffects.Link);
        }

        private void List_Drop(object sender, DragEventArgs e)
        {
            var data = e.Data.GetData(typeof(string[])) as string[];

            if (data == null)
                return;

            if (data.Length <= 1)
                return;

            var target = sender as ListBox;
            if (target == null)
                return;

            var propItem = target.DataContext as Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem;
            if (propItem == null)
                return;

            var preCachedList = propItem.Value as GPropCachePreCachedList;
            if (preCachedList == null) return;

            // dropped on the list it was dragged from
            if (data[0] == target.Name)
                return;
            
            // Starts at 1 because slot 0 holds the source list name.
            for (int i = 1; i < data.Length; i++)
            {
                string item = data[i];
                // A drop on the list named lsbSelectedGraphics moves items into
                // PreCachedSelecteds. A drop on any other list moves them back to AllGraphics.
                if (target.Name == "lsbSelectedGraphics")
                {
                    preCachedList.PreCachedSelecteds.Add(item);
                    preCachedList.AllGraphics.Remove(item);
                }
                else
                {
                    preCachedList.PreCachedSelecteds.Remove(item);
                    preCachedList.AllGraphics.Add(item);
                }
            }
        }
        #endregion

        /// <summary>
        /// Starts editing on a single click instead of needing a second click.
        /// </summary>
        private void OnDataGridPreviewMouseDown(object sender, RoutedEventArgs e)
        {
            // The check compares the exact type, so clicks whose original source is an element
            // inside the cell are ignored.
            if (e.OriginalSource.GetType() != typeof(DataGridCell)) return;

            var datagrid = (DataGrid)sender;

            //cant edit when more than one row is selected
            if (datagrid.SelectedItems.Count > 1) return;

            // Template columns are skipped, so their templates handle clicks themselves.
            if (datagrid.CurrentColumn is DataGridTemplateColumn) return;

            // The new-row placeholder is recognised by its ToString text, and the selection is
            // cleared before editing begins.
            if (datagrid.CurrentItem != null && datagrid.CurrentItem.ToString() == "{NewItemPlaceholder}")
            {
                datagrid.UnselectAll();
            }

            datagrid.BeginEdit();
        }

    }

}
