/*
 * Adds and removes driver items for the view's tags grid, keeping undo history and the document's
 * dirty flag in step. ShouldKeepItem keeps an empty trailing row: when the list is empty or its
 * last item has content, it appends a new item silently through AppendNewItem. RemoveSelectedItems
 * and CollectSelectedItems both gather items and pass them to RemoveDriverItems. RemoveDriverItems
 * records one memento per item, grouped into a compound undo step unless suppressed, before taking
 * the item out of driverItems2.
 */
using Kernel.Helpers.Drivers;

using System.Collections.Generic;
using System.Windows.Controls;
using ConfigSuite;
using DriverAddition;
using Editors;
using Kernel.Helpers;
using Memento;
using Microsoft.Win32;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers.MockHelper;
using System.Windows.Threading;
using System.Runtime.CompilerServices;

namespace DriverEditor
{
    /// <summary>
    /// Interaction logic for DriverView.xaml
    /// </summary>
    public partial class DriverView
    {
        private void AppendNewItem(bool silent = false)
        {
            IDriverItem driverItem = null;
            // Only Driver documents get a new item; for any other type nothing is created and the
            // method returns at the null check.
            if (m_oDocument.Type == DriverTypes.Driver)
            {
                driverItem = new TagsGridDriverItem(defaultItemName);
                ((TagsGridDriverItem)driverItem).DisabledValues = disabledColumnValues;
            }

            if (driverItem == null) return;

            driverItem.RegisterOnPropertyChanged(OnItemPropertyChanged);
            driverItem.RegisterOnPropertyChanging(OnItemPropertyChanging);
            Items.Add(driverItem);

            // A visible append is recorded for undo under the grid's position in arrayListCache;
            // silent appends are not recorded.
            DataGridFix dataGridFix = GetTagsGrid();
            if ((dataGridFix != null) && (!silent))
            {
                undoHistory.Do(new AddItemMemento(arrayListCache.IndexOf(dataGridFix)));
            }

            if (!silent)
            {
                m_oDocument.IsDirty = true;
                return;
            }

            // Silent appends leave the dirty flag alone and store the new item's index instead;
            // with 3 items after the add, 2 is stored.
            addedIndices.Add(Items.Count - 1);
        }

        /// <summary>
        /// Deletes one or more items from the grid and the object.
        /// </summary>
        private void RemoveSelectedItems(List<int> rowIndices, bool skipConfirmation = false)
        {
            DataGridFix dataGridFix = GetTagsGrid();
            // Unless confirmation is skipped or a unit test is running, a grid with no selected
            // cells stops here with a prompt to select an item; a missing grid returns without any
            // message.
            if ((dataGridFix == null) || ((!skipConfirmation) && (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.IsUnitTest) && (
                dataGridFix.SelectedCells.Count <= 0)))
            {
                if (dataGridFix != null)
                {
                    global::WPFHelpers.MockHelper.Mock.notification.Show(ConfigSuite.Internationalization.StringTable.SelectAnItem);
                }

                return;
            }

            // Makes sure the empty trailing row exists before the indices are checked.
            ShouldKeepItem();
            // A single index pointing at the last row targets that trailing row, so nothing is
            // removed; with 4 items, rowIndices {3} returns here.
            if (((Items.Count == 0) && (rowIndices.Count > 0)) || ((rowIndices.Count == 1) && rowIndices.Contains(Items.Count - 1)))
            {
                return;
            }

            // Skipping confirmation counts as a Yes; otherwise the question text depends on
            // whether one or several rows are given.
            if ((skipConfirmation ? global::System.Windows.MessageBoxResult.Yes : global::WPFHelpers.MockHelper.Mock.notification.Show((rowIndices.Count == 1)
                            ? ConfigSuite.Internationalization.StringTable.RecipeView_ConfirmRemoveOne_Text
                            : ConfigSuite.Internationalization.StringTable.RecipeView_ConfirmRemove_Text,
                            ConfigSuite.Internationalization.StringTable.Question,
                            global::System.Windows.MessageBoxButton.YesNo, global::System.Windows.MessageBoxImage.Question)) ==
                global::System.Windows.MessageBoxResult.Yes)
            {
                m_oDocument.IsDirty = true;

                if (rowIndices.Count > 0)
                {
                    List<IDriverItem> l = new List<IDriverItem>();
                    foreach (int currentIndex in rowIndices)
                    {
                        l.Add((IDriverItem)dataGridFix.Items.GetItemAt(currentIndex));
                    }

                    // skipConfirmation is passed as suppressCompound, so a silent removal does not
                    // open its own compound undo step.
                    RemoveDriverItems(l, true, skipConfirmation);
                }
            }

            // Restores the empty trailing row if the removal took it away.
            ShouldKeepItem();
        }

        private void CollectSelectedItems(System.Windows.Controls.DataGrid grid)
        {
            DataGridFix dataGridFix = GetTagsGrid();
            if (dataGridFix == null) return;
            List<IDriverItem> l = new List<IDriverItem>();
            foreach (var item in grid.SelectedCells)
            {
                if (item.Item is IDriverItem)
                {
                    // A row can have several selected cells, so each cell is mapped to its row and
                    // repeated rows are skipped, removing each item once.
                    DataGridRow dgr = (DataGridRow)global::WPFHelpers.MockHelper.Mock.ContainerFromItem(dataGridFix, item.Item);
                    if (dgr == null) continue;
                    if (l.Contains((IDriverItem)dgr.Item)) continue;
                    // In a Driver document only items for which ShouldKeepItem returns false are
                    // passed on for removal.
                    if ((m_oDocument.Type != DriverTypes.Driver) || !ShouldKeepItem((IDriverItem)dgr.Item))
                    {
                        l.Add((IDriverItem)dgr.Item);
                    }
                }
            }

            // Removal here is always undoable and grouped as one compound step.
            RemoveDriverItems(l, true, false);
        }

        /// <summary>
        /// Deletes one or more items from the non-grid representation of the object.
        /// </summary>
        private void RemoveDriverItems(List<IDriverItem> items, bool recordUndo = true, bool suppressCompound = false)
        {
            DataGridFix dataGridFix = GetTagsGrid();
            if (dataGridFix == null) return;
            if ((!suppressCompound) && recordUndo) undoHistory.BeginCompoundDo();
            foreach (var item in items)
            {
                if (recordUndo)
                {
                    // The clone is taken before the item leaves the list, so undo can restore it
                    // as it was.
                    undoHistory.Do(new AddDriverMemento(arrayListCache.IndexOf(dataGridFix), item.Clone() as IDriverItem));
                }

                // Without filter text the item is removed by its grid row index; with filter text
                // it is removed by the item itself.
                if (string.IsNullOrEmpty(this.tbFilter.Text))
                {
                    int index = FindItemRowIndex(dataGridFix, item);
                    driverItems2.RemoveAt(index);
                }
                else
                    driverItems2.Remove(item);
            }

            if ((!suppressCompound) && recordUndo) undoHistory.EndCompoundDo();
        }

        private bool ShouldKeepItem(IDriverItem item = null)
        {
            bool keep = true;
            bool itemGiven = true;
            // An empty list gets a silent new item and the call reports false.
            if (Items.Count == 0)
            {
                AppendNewItem(true);
                return false;
            }

            if (item == null)
            {
                // With no item passed, the last item is checked, and a filled one leads to a
                // silent append below.
                item = Items[Items.Count - 1];
                itemGiven = false;
            }

            // The cast runs only for Driver documents, because the type test comes first; items of
            // other document types always count as kept.
            if ((m_oDocument.Type == DriverTypes.Driver) && !((TagsGridDriverItem)item).IsEmpty())
            {
                keep = false;
            }

            if (keep) return true;
            if (!itemGiven) AppendNewItem(true);
            return false;
        }
    }
}
