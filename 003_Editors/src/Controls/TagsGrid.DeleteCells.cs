/*
 * Handles deleting and clearing content in the tag grid, reports tag errors, and turns cell-edit
 * handling off and on around the tag browser. Deleting selected rows or cells queues items through
 * AddItemToRemove or edits their Tag and Item fields in place. RemoveItemsList instead takes items
 * straight out of oTagsList. After a change, both paths raise a TGChangedRoutedEventArgs event and
 * call TryAddNewItem.
 */
namespace Editors.Controls
{
    using Kernel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Logica di interazione per TagsGrid.xaml
    /// </summary>
    public partial class TagsGrid : WPFHelpers.Controls.DataGridFix, IDisposable
    {
        /// <summary>
        /// Removes the selected rows, or clears the values of the selected cells
        /// </summary>
        /// <param name="DataGridTagsControl"></param>
        private void DeleteSelectedCells(DataGrid DataGridTagsControl)
        {
            // Selected whole rows take priority, and the per-cell branch runs only when
            // SelectedItems is empty.
            if (DataGridTagsControl.SelectedItems.Count > 0)
            {
                oldSelectedIndex = SelectedIndex;

                // ToList copies the selection first, so the loop walks a fixed list even if
                // queuing items changes the grid's selection.
                foreach (var ciItem in DataGridTagsControl.SelectedItems.Cast<TagsListItem>().ToList())
                    AddItemToRemove(ciItem);

                TGChangedRoutedEventArgs eArgs = new TGChangedRoutedEventArgs(OnChangeEvent);
                RaiseEvent(eArgs);

                OrderCollection();
                TryAddNewItem();
                return;
            }

            if (DataGridTagsControl.SelectedCells.Count > 0)
            {
                var oCells = DataGridTagsControl.SelectedCells.ToList();
                // Cells are grouped by row. A row with two or more selected cells is treated as
                // full, and a row with exactly one is handled by its column. For example, both
                // cells of row A plus one cell of row B queues A for removal and clears only B's
                // selected cell.
                var oFullRows = oCells.GroupBy(x => x.Item).Where(g => g.Count() > 1).Select(g => g.Key);
                var oSingleCells = oCells.GroupBy(x => x.Item).Where(g => g.Count() == 1).Select(g => g.Key);

                bool bChanged = false;

                foreach (TagsListItem ciItem in oFullRows)
                {
                    // Full rows whose Item and Tag are both already empty are skipped and do not
                    // count as a change.
                    if (ciItem.Item != "" || ciItem.Tag != "")
                    {
                        AddItemToRemove(ciItem);
                        bChanged = true;
                    }
                }

                foreach (TagsListItem ciItem in oSingleCells)
                {
                    var ciCell = oCells.Find(c => c.Item == ciItem);

                    // Clearing the Tag in column 0 of a row whose Item is already empty removes
                    // the row instead of leaving a blank one. Otherwise the row is kept and marked
                    // Replaced.
                    if (ciCell.Column.DisplayIndex == 0 && ciItem.Tag != "")
                    {
                        if (ciItem.Item == "")
                        {
                            AddItemToRemove(ciItem);
                        }
                        else
                        {
                            ciItem.Action = TGAction.Replaced;
                            ciItem.Tag = "";
                        }
                        bChanged = true;
                    }
                    else if (ciCell.Column.DisplayIndex == 1 && ciItem.Item != "")
                    {
                        // Clearing the Item in column 1 also resets Error on that row.
                        ciItem.Action = TGAction.Replaced;
                        ciItem.Item = "";
                        ciItem.Error = "";
                        bChanged = true;
                    }
                }

                // When nothing was actually cleared, no event is raised and the collection is not
                // reordered.
                if (!bChanged) return;

                TGChangedRoutedEventArgs eArgs = new TGChangedRoutedEventArgs(OnChangeEvent);
                RaiseEvent(eArgs);

                OrderCollection();
                TryAddNewItem();
            }
        }

        public bool HasError
        {
            get
            {
                bool bErrors = false;
                // Reading this property shows a message box when an error is found, and it stops
                // at the first item with an error, so the box appears at most once per read.
                foreach (var ciTagListItem in oTagsList)
                {
                    if (ciTagListItem.HasError == true)
                    {
                        bErrors = true;
                        WPFHelpers.Dialogs.CustomMessageBox.Show(ConfigSuite.Internationalization.StringTable.TagsGrid_TagError);
                        break;
                    }
                }
                return bErrors;
            }
        }

        /// <summary>
        /// Rimuove i tag in griglia
        /// </summary>
        /// <param name="lItemsToRemove">Rimuove i tags alla lista passata</param>
        public void RemoveItemsList(List<TagsListItem> lItemsToRemove)
        {
            foreach (var ciItem in lItemsToRemove)
            {
                // Before raising the event, the item becomes EditingItem and the selected row, and
                // its prior state is cloned into itemOldValue.
                EditingItem = ciItem;
                oldSelectedIndex = oTagsList.IndexOf(ciItem);
                SelectedIndex = oldSelectedIndex;

                itemOldValue = (TagsListItem)ciItem.Clone();

                TGChangedRoutedEventArgs e = new TGChangedRoutedEventArgs(OnChangeEvent);
                RaiseEvent(e);

                oTagsList.Remove(ciItem);
                InitializeDummyTag(ciItem, null);

                TryAddNewItem();
            }
        }

        #region Event handlers
        private void OnTagBrowserShow()
        {
            // Cell-edit ending is ignored while the tag browser is open, and OnTagBrowserClose
            // attaches the handler again.
            CellEditEnding -= TagsGrid_CellEditEnding;
        }

        private void OnTagBrowserClose(TagPicker sender)
        {
            CellEditEnding += TagsGrid_CellEditEnding;

            if (sender is not null)
                sender.ptbTagName.Focus();
        }

        #endregion

        private void BeginEditingCellOnEnter(DataGridCell dgcSender)
        {
            if (dgcSender == null) return;
            dgcSender.IsEditing = true;
            ContentPresenter cpPresenter = dgcSender.Content as ContentPresenter;
            // The template is applied and laid out first so the TagPicker exists in the visual
            // tree before FindVisualChild searches for it.
            cpPresenter.ApplyTemplate();//set the template
            cpPresenter.UpdateLayout();//update the template display
            var TagPickerSender = WPFHelpers.WPFHelper.FindVisualChild<TagPicker>(cpPresenter);
            if (TagPickerSender == null) return;
            TagPickerSender.ptbTagName.Focus();
        }



    }
}
