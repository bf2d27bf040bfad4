/*
 * Reorders rows of the tags DataGrid in this part of TagsObject: a right-button press starts a
 * move drag, the row under the pointer gets a black outline, and dropping moves the selected row
 * to that row's stored Data.Index. Every move is a chain of swaps between neighbouring rows, and
 * each swap rewrites both the wrapper Index and the tag's Data.Index. The currentRow field holds
 * the outlined row and is shared by drag-enter, drag-leave, CancelDrag and DropDraggedRow, which
 * each clear it once done. The selected row is found either from SelectedIndex or from cells that
 * all lie in one row.
 */
using Editors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using TagsEditor.Controls.TagsList;
using WPFHelpers;
using WPFHelpers.DataVirtualization;

namespace TagsEditor.Controls
{
    public partial class TagsObject : UserControl, IDisposable
    {
        #region Events & drag

        private void OnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            var value = dgTags.Items[e.Row.GetIndex()] as DataWrapper<TagWrapper>;
            if (value != null)
            {
                // The header shows the wrapper's Index, not the row's position in the view, so it
                // stays tied to the item when the grid is sorted.
                e.Row.Header = value.Index.ToString();
            }
        }

        private void OnGridMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton != MouseButtonState.Pressed)
            {
                return;
            }
            // The hit-test result is usually a cell part, so the loop walks up the visual tree
            // until it reaches the containing DataGridRow or runs out of parents.
            DependencyObject dependencyObject = this.dgTags.InputHitTest(e.GetPosition(this.dgTags)) as DependencyObject;

            while (dependencyObject != null)
            {
                if (dependencyObject is DataGridRow row)
                {
                    this.dgTags.UnselectAll();
                    dgTags.UnselectAllCells();
                    // The pressed row is made the only selection before the drag, because the drop
                    // moves whatever FindSelectedIndex returns.
                    this.dgTags.SelectedIndex = row.GetIndex();
                    DragDrop.DoDragDrop(this.dgTags, row, DragDropEffects.Move);
                    return;
                }
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            DependencyObject dependencyObject = this.dgTags.InputHitTest(e.GetPosition(this.dgTags)) as DependencyObject;
            DataGridRow row = null;
            while (dependencyObject != null)
            {
                if (dependencyObject is DataGridRow d)
                {
                    row = d;
                    break;
                }
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }
            // Re-entering the same row or a gap between rows leaves the current outline unchanged.
            if (row == null || this.currentRow == row)
            {
                return;
            }
            if (this.currentRow != null)
            {
                // The previous row's look is restored by copying the new row's brush and thickness
                // before those are replaced with the outline.
                this.currentRow.BorderBrush = row.BorderBrush;
                this.currentRow.BorderThickness = row.BorderThickness;
            }
            row.BorderBrush = Brushes.Black;
            row.BorderThickness = new Thickness(1);
            this.currentRow = row;
        }

        private void OnDragLeave(object sender, DragEventArgs e)
        {
            if (this.currentRow == null)
            {
                return;
            }
            // Only the thickness is reset, which hides the outline while leaving the black brush
            // in place.
            this.currentRow.BorderThickness = new Thickness(0);
            this.currentRow = null;
        }

        public DataGridRow RowUnderDraggedMouse
        {
            get
            {
                return this.currentRow;
            }
        }

        public void CancelDrag()
        {
            if (this.currentRow == null)
            {
                return;
            }
            this.currentRow.BorderThickness = new Thickness(0);
            this.currentRow = null;
        }

        public void DropDraggedRow()
        {
            if (this.currentRow == null)
            {
                return;
            }
            // The outlined row's stored Data.Index becomes the target index for the selected row.
            var target = this.currentRow.Item as DataWrapper<TagWrapper>;
            // A row without tag data is still un-outlined but nothing is moved.
            if (target?.Data != null)
                this.MoveSelectedRow(target.Data.Index);
            this.currentRow.BorderThickness = new Thickness(0);
            this.currentRow = null;
        }
        #endregion

        /// <summary>
        /// Returns the selected row's position in the view, or -1 when no row is selected or the
        /// selected cells span more than one row. With includeSelectedIndex it also turns a cell
        /// selection into a row selection.
        /// </summary>
        int FindSelectedIndex(bool includeSelectedIndex = true)
        {
            if (this.dgTags.SelectedIndex != -1)
                return this.dgTags.SelectedIndex;
            if (this.dgTags.SelectedCells.Count == 0)
                return this.dgTags.SelectedIndex;
            var first = this.dgTags.SelectedCells.First();
            var dataWrapperCell = first.Item as DataWrapper<TagWrapper>;
            if (dataWrapperCell == null)
                return -1;
            var targetRow = dataWrapperCell.Index;
            if (this.dgTags.SelectedCells.Any((a) => (a.Item as DataWrapper<TagWrapper>)?.Index != targetRow))
                return -1;
            var tagIndex = this.dgTags.Items.IndexOf(dataWrapperCell);
            if (includeSelectedIndex)
                this.dgTags.SelectedIndex = tagIndex;
            return tagIndex;
        }

        public DataWrapper<TagWrapper> GetSelectedItem()
        {
            var index = this.FindSelectedIndex(false);
            if (index == -1)
                return null;
            return this.dgTags.Items[index] as DataWrapper<TagWrapper>;
        }

        /// <summary>
        /// The fast path assumes the view position equals Data.Index, as in an unsorted grid;
        /// otherwise it falls back to a linear scan for the wrapper whose Data.Index matches.
        /// </summary>
        DataWrapper<TagWrapper> GetItemByIndex(int index)
        {
            var fast = dgTags.Items[index] as DataWrapper<TagWrapper>;
            if (fast != null && fast.Data.Index == index)
                return fast;
            return this.dgTags.Items.OfType<DataWrapper<TagWrapper>>().FirstOrDefault((a) => a.Data.Index == index);
        }


        private void SwapRows(DataWrapper<TagWrapper> dataWrapper1, DataWrapper<TagWrapper> dataWrapper2)
        {
            var virtualizingCollection = this.GetVirtualizingCollection();
            if (virtualizingCollection == null)
                return;
            // Sort descriptions are saved and cleared so the removals and inserts below happen at
            // raw positions, then restored afterwards. The position chosen for reselection
            // differs: dataWrapper1's position when sorted, dataWrapper2's otherwise.
            List<SortDescription> sortDescriptions = null;
            int selectedIndex;
            if (this.tagsView.SortDescriptions.Count > 0)
            {
                selectedIndex = this.dgTags.Items.IndexOf(dataWrapper1);
                sortDescriptions = new List<SortDescription>(this.tagsView.SortDescriptions.Count);
                foreach (var t in this.tagsView.SortDescriptions)
                {
                    sortDescriptions.Add(t);
                }
                this.tagsView.SortDescriptions.Clear();
            }
            else
            {
                selectedIndex = this.dgTags.Items.IndexOf(dataWrapper2);
            }

            // After this, dataWrapper1 holds the lower Index, which the insert order below depends
            // on.
            if (dataWrapper1.Index > dataWrapper2.Index)
            {
                var dataWrapper3 = dataWrapper1;
                dataWrapper1 = dataWrapper2;
                dataWrapper2 = dataWrapper3;
            }

            // Both wrappers are removed before either is inserted. With Index 3 and 4, the list
            // shrinks by two, wrapper2 goes in at 3 and wrapper1 at 4, restoring the count with
            // the two swapped.
            virtualizingCollection.Remove(dataWrapper2);
            virtualizingCollection.Remove(dataWrapper1);

            var ind1 = dataWrapper1.Index;
            var ind2 = dataWrapper2.Index;
            var ind22 = dataWrapper2.Data.Index;
            // The wrapper Index and Data.Index are exchanged separately, since the two can differ.
            dataWrapper2.Index = dataWrapper1.Index;
            dataWrapper2.Data.Index = dataWrapper1.Data.Index;
            dataWrapper1.Index = ind2;
            dataWrapper1.Data.Index = ind22;

            virtualizingCollection.Insert(ind1, dataWrapper2);
            virtualizingCollection.Insert(ind2, dataWrapper1);

            if (sortDescriptions != null)
            {
                foreach (var s in sortDescriptions)
                {
                    this.tagsView.SortDescriptions.Add(s);
                }
            }

            if (dgTags.ItemsSource is IEditableCollectionView viewList)
            {
                // WPF throws if Refresh is called while an add or edit transaction is open, so the
                // refresh is skipped then.
                if (!viewList.IsAddingNew && !viewList.IsEditingItem)
                {
                    dgTags.Items.Refresh();
                }
            }

            this.dgTags.SelectedIndex = selectedIndex;
        }

        public bool SwapSelectedRow(bool increment)
        {
            // This call also selects the row when only its cells were selected.
            var selectedItemIndex = this.FindSelectedIndex();
            if (selectedItemIndex == -1)
                return false;
            var item = this.dgTags.Items[selectedItemIndex] as DataWrapper<TagWrapper>;
            if (item == null)
                return false;
            if (item.Data.Index == -1)
                return false;
            this.SwapItem(item, increment);
            return true;
        }

        public bool SwapItem(DataWrapper<TagWrapper> item, bool increment)
        {
            // The neighbour is chosen by Data.Index ±1, e.g. Data.Index 4 with increment gives 5.
            // It is then looked up by that value, not by view position.
            var selectedIndex = item.Data.Index + (increment ? 1 : -1);
            if (selectedIndex < 0 || selectedIndex >= this.dgTags.Items.Count)
                return false;
            var item2 = this.GetItemByIndex(selectedIndex);
            if (item2 == null)
                return false;
            this.SwapRows(item, item2);
            return true;
        }

        public bool InsertItem(DataWrapper<TagWrapper> item, int index)
        {
            // Out-of-range targets and a target equal to the current Data.Index are rejected
            // before any swap.
            if (index < 0 || item.Data.Index == index || index >= this.dgTags.Items.Count)
                return false;
            var from = item.Data.Index;
            var up = from < index;
            var inc = up ? 1 : -1;
            // The item moves one step per swap. For example, moving from 2 to 5 swaps upward three
            // times. The loop counts steps itself and does not check SwapItem's result.
            while (from != index)
            {
                this.SwapItem(item, up);
                from += inc;
            }
            return true;
        }

        public bool MoveSelectedRow(int index)
        {
            var selectedItemIndex = this.FindSelectedIndex();
            if (selectedItemIndex == -1)
                return false;
            var item = this.dgTags.Items[selectedItemIndex] as DataWrapper<TagWrapper>;
            if (item == null)
                return false;
            // This checks the wrapper Index, whereas SwapSelectedRow checks Data.Index.
            if (item.Index == -1)
            {
                return false;
            }
            return this.InsertItem(item, index);
        }
    }
}
