/*
 * Reports row selection and handles keyboard input for the dgTags grid of the TagsObject control.
 * Selection changes go to dataGridSelectionChangedDelegate with the affected row's TagWrapper and
 * whether exactly one distinct row is selected. Ctrl+V calls Paste. Holding Tab sets
 * dynamicTagsEnabled, and releasing it clears the flag. Typing keys start cell editing, while
 * Enter and F3 end it. All key handling stops while any entry in menuItems has its submenu open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;

namespace TagsEditor.Controls
{
    public partial class TagsObject : UserControl, IDisposable
    {
        /// <summary>
        /// True when menuItems is null or none of its items has an open submenu. Otherwise key
        /// handling, including paste, is suppressed.
        /// </summary>
        public bool CanPasteTags
        {
            get
            {
                if (menuItems == null)
                    return true;

                return menuItems.FirstOrDefault(item => item.IsSubmenuOpen) == null;
            }
        }

        #region Events

        /// <summary>
        /// When cells were added, it reports the row of the first added cell. When cells were only
        /// removed, it reports the row of the first cell still selected. It reports null with true
        /// only when nothing at all remains selected. Each row is checked with IndexOf, so an item
        /// no longer in dgTags.Items reports nothing.
        /// </summary>
        private void DgTags_SelectedCellsChanged(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            DataGridCellInfo cell;

            if (e.AddedCells.Count > 0 && e.AddedCells[0].Item != null)
            {
                int newSelectionPosition;

                cell = e.AddedCells[0];
                newSelectionPosition = dgTags.Items.IndexOf(cell.Item);

                if (newSelectionPosition < 0)
                    return;

                DataWrapper<TagWrapper> selectedItem = dgTags.Items[newSelectionPosition] as DataWrapper<TagWrapper>;

                if (selectedItem != null)
                {
                    dataGridSelectionChangedDelegate?.Invoke(selectedItem.Data, CompareSelectedItemsWithOne());
                }
                return;
            }
            else if (e.RemovedCells.Count > 0 && e.RemovedCells[0].Item != null)
            {
                if (dgTags.SelectedCells.Count > 0)
                {
                    int oldSelectionPosition;

                    cell = dgTags.SelectedCells[0];

                    if (cell.Item == null)
                        return;

                    oldSelectionPosition = dgTags.Items.IndexOf(cell.Item);

                    if (oldSelectionPosition < 0)
                        return;

                    DataWrapper<TagWrapper> selectedItem = dgTags.Items[oldSelectionPosition] as DataWrapper<TagWrapper>;

                    if (selectedItem != null)
                    {
                        dataGridSelectionChangedDelegate?.Invoke(selectedItem.Data, CompareSelectedItemsWithOne());
                    }
                    return;
                }
            }

            if (dgTags.SelectedCells.Count == 0)
                dataGridSelectionChangedDelegate?.Invoke(null, true);
        }

        /// <summary>
        /// Collects distinct DataWrapper rows from the selected cells and stops once two are found,
        /// since every result only compares the count against one. Example: cells in rows A, A, B,
        /// C give [A, B] and break at C. The default call returns false. With more=true and
        /// equal=false it returns true.
        /// </summary>
        public bool CompareSelectedItemsWithOne(bool equal = true, bool more = false, bool less = false)
        {
            List<DataWrapper<TagWrapper>> processedItems = new List<DataWrapper<TagWrapper>>();

            if (dgTags.SelectedCells.Count > 0)
                foreach (DataGridCellInfo cell in dgTags.SelectedCells)
                {
                    DataWrapper<TagWrapper> selectedItem = cell.Item as DataWrapper<TagWrapper>;

                    if (processedItems.Count <= 1)
                    {
                        if (selectedItem != null && !processedItems.Contains(selectedItem))
                            processedItems.Add(selectedItem);
                    }
                    else break;
                }

            if (more) return equal ? processedItems.Count >= 1 : processedItems.Count > 1;
            else if (less) return equal ? processedItems.Count <= 1 : processedItems.Count < 1;

            return processedItems.Count == 1;
        }

        #endregion Events


        void DgTags_Loaded(object sender, RoutedEventArgs e)
        {
            dgTags.Focus();
            // Unsubscribing here means the grid takes focus only on its first load.
            dgTags.Loaded -= DgTags_Loaded;
        }

        public void DgTags_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!CanPasteTags)
                return;

            // Ctrl+V is checked before CurrentItem, so paste works even with no current row.
            if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
            {
                Paste();
                e.Handled = true;
                return;
            }

            if (dgTags.CurrentItem == null)
                return;

            // The flag stays set only while Tab is held. DgTags_PreviewKeyUp clears it.
            if (e.Key == Key.Tab)
            {
                dynamicTagsEnabled = true;
                return;
            }

            if (Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Alt)
                return;

            //Only these keys start or end cell editing
            if (!(e.Key == Key.Enter || e.Key == Key.F3 ||
                e.Key >= Key.D0 && e.Key <= Key.Z ||
                e.Key >= Key.NumPad0 && e.Key <= Key.Divide ||
                e.Key >= Key.OemSemicolon && e.Key <= Key.OemBackslash))
                return;

            if (dgTags.CurrentColumn == null)
                return;

            // The visual cell is found by row index and column display index. When no cell is
            // returned, the key is ignored.
            DataGridCell cell = WPFHelpers.DataGridHelper.GetCell(dgTags, dgTags.Items.IndexOf(dgTags.CurrentItem), dgTags.CurrentColumn.DisplayIndex);

            if (cell == null)
                return;

            if ((e.Key == Key.Enter || e.Key == Key.F3) && cell.IsEditing)
            {
                ContentPresenter cp = cell.Content as ContentPresenter;

                // When the editing cell contains a ComboBox, Enter and F3 are left to the combo
                // box instead of ending the edit.
                if (cp != null && WPFHelpers.DataGridHelper.GetVisualChild<ComboBox>(cp) != null)
                    return;

                cell.IsEditing = false;

                // Enter only ends editing of the cell. F3 also calls CancelEdit on the grid.
                if (e.Key == Key.F3)
                    dgTags.CancelEdit();
            }
            else
            {
                //Start editing with current cell
                BeginEditingCell(cell);
            }
        }

        private void DgTags_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // This pairs with the Tab branch of DgTags_PreviewKeyDown, so dynamicTagsEnabled is
            // true only between Tab key down and key up.
            if (e.Key == Key.Tab)
                dynamicTagsEnabled = false;
        }
    }
}
