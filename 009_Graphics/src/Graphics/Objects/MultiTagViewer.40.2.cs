/*
 * Keeps the combo-box columns of a tag viewer's data grid in step with a tag's list of values.
 * PopulateComboItems rebuilds a GItemComboBox's item list from those values, while
 * SyncComboBoxSelection overwrites the existing entries in place. Both then walk every row while
 * holding a lock on rows, find the realized ComboBox in the given column, and rebind it to the
 * shared ComboItemsSource while keeping its selected index. GetWrapperCell maps a row item wrapper
 * back to its visual DataGridCell. Cells are reached through the grid's item container generators,
 * and a layout pass is forced when a row's cells presenter is not yet built.
 */
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFHelpers;
using WPFHelpers.MockHelper;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Scans the combo's key/value items in order and returns true at the first matching key;
        /// an empty list returns false.
        /// </summary>
        private bool ComboItemExists(GItemComboBox comboBox, int key)
        {
            foreach (var item in comboBox.ItemsForComboBox)
            {
                if (item.Key == key)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the combo's items and refills them, keyed 0, 1, 2… in the order GetTagValues
        /// returns the values, then pushes the new source into every realized grid cell of the
        /// column.
        /// </summary>
        private void PopulateComboItems(string tagKey, GItemComboBox comboBox, int column)
        {
            if (comboBox == null)
                return;

            comboBox.ItemsForComboBox.Clear();
            // Each returned value is formatted into a tag name, and the item's display text is
            // that tag's ValueString; for example, three values give keys 0, 1 and 2.
            var enumValues = ViewerTagManager.GetTagValues(tagKey, "");

            int index = 0;
            foreach (var itemString in enumValues)
            {
                string tagName = TagKey.FormatTagName(itemString);

                comboBox.ItemsForComboBox.Add(new
                    KeyValuePair<int, ItemObjects.GItemComboBoxItem>
                    (index, new ItemObjects.GItemComboBoxItem(
                        ViewerTagManager.GetTagProperty(tagName, true).ValueString)));

                index++;
            }

            // lockTaken lets the finally block release rows only if Monitor.Enter actually
            // acquired the lock.
            bool lockTaken = false;
            try
            {
                Monitor.Enter(rows, ref lockTaken);

                foreach (MultiTagViewerRow row in rows)
                {
                    row.Reset();

                    int columnIndex = 0;
                    // Advances the row's enumerator column + 1 times from its reset state; for
                    // column 2 that is three MoveNext calls, leaving Current on the third item.
                    while (columnIndex <= column)
                    {
                        row.MoveNext();
                        columnIndex++;
                    }

                    // Rows that have no generated container, such as those scrolled out of view,
                    // are skipped.
                    DataGridRow dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(row);
                    if (dataGridRow == null)
                        continue;

                    DataGridCellsPresenter cellsPresenter = WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataGridRow);

                    if (cellsPresenter == null)
                    {
                        // A freshly generated row may not have its cells presenter in the visual
                        // tree yet; forcing layout builds it so the second search can succeed.
                        dataGrid.UpdateLayout();

                        cellsPresenter = WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                    };

                    if (cellsPresenter != null)
                    {
                        DataGridCell cell = cellsPresenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;

                        if (cell != null)
                        {
                            ComboBox itemComboBox = WPFHelpers.WPFHelper.FindVisualChild<ComboBox>(cell);

                            if (itemComboBox != null)
                            {
                                // The selection is read before ItemsSource is swapped so it can be
                                // restored by index afterwards; -1 (no selection) is not restored.
                                int selectedIndex = itemComboBox.SelectedIndex;
                                itemComboBox.ItemsSource = comboBox.ComboItemsSource;

                                if (selectedIndex >= 0)
                                    itemComboBox.SelectedIndex = selectedIndex;
                            };
                        };
                    };
                };
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(rows);
            };
        }

        /// <summary>
        /// Unlike PopulateComboItems, keeps the item count: it replaces only entries at positions
        /// that already exist, so values beyond the current count are ignored and a shorter value
        /// list leaves the remaining entries unchanged.
        /// </summary>
        private void SyncComboBoxSelection(string tagKey, GItemComboBox comboBox, int column)
        {
            if (comboBox == null)
                return;

            string[] values = ViewerTagManager.GetTagValues(tagKey, "");

            int index = 0;
            foreach (string value in values)
            {
                if (index < comboBox.ItemsForComboBox.Count)
                {
                    comboBox.ItemsForComboBox[index] = new KeyValuePair<int, ItemObjects.GItemComboBoxItem>(index, new ItemObjects.GItemComboBoxItem(
                          ViewerTagManager.GetTagProperty(TagKey.FormatTagName(value), true).ValueString));
                }

                index++;
            };

            bool lockTaken = false;
            try
            {
                Monitor.Enter(rows, ref lockTaken);

                foreach (MultiTagViewerRow row in rows)
                {
                    row.Reset();

                    int columnIndex = 0;
                    while (columnIndex <= column)
                    {
                        row.MoveNext();
                        columnIndex++;
                    }

                    DataGridRow dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(row);
                    if (dataGridRow == null)
                        continue;

                    DataGridCellsPresenter cellsPresenter = WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataGridRow);

                    if (cellsPresenter == null)
                    {
                        dataGrid.UpdateLayout();

                        cellsPresenter = WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                    };

                    if (cellsPresenter == null)
                        continue;

                    DataGridCell cell = Mock.ContainerFromIndex(cellsPresenter.ItemContainerGenerator, column, true) as DataGridCell;
                    if (cell == null)
                        continue;

                    ComboBox itemComboBox = WPFHelpers.WPFHelper.FindVisualChild<ComboBox>(cell);
                    if (itemComboBox == null)
                        continue;

                    int selectedIndex = itemComboBox.SelectedIndex;
                    // CurrentIndex is overwritten for each realized row, so after the loop it
                    // holds the grid index of the last row processed.
                    comboBox.CurrentIndex = dataGridRow.GetIndex();
                    itemComboBox.ItemsSource = comboBox.ComboItemsSource;

                    if (selectedIndex >= 0)
                        itemComboBox.SelectedIndex = selectedIndex;
                };
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(rows);
            };
        }

        /// <summary>
        /// The wrapper's Index selects the row item, and the wrapper's position within that row's
        /// enumeration gives the cell's column.
        /// </summary>
        private DataGridCell GetWrapperCell(MultiTagViewerRowItemWrapper rowItemWrapper)
        {
            DataGridCell result = null;

            MultiTagViewerRow row = dataGrid.Items[rowItemWrapper.Index] as MultiTagViewerRow;

            DataGridRow dataGridRow =
               (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(row);

            // Starts at -1 so the first MoveNext makes it 0, and the loop stops on a reference
            // match. If nothing matches it holds the last item's position; for an empty row it
            // stays -1 and null is returned.
            var cellIndex = -1;
            row.Reset();

            while (row.MoveNext())
            {
                cellIndex++;
                if (row.Current.Value == rowItemWrapper)
                    break;
            }

            // Returns null when the row has no container or the cell container at that index does
            // not exist.
            if ((dataGridRow != null) && (cellIndex >= 0))
            {
                DataGridCellsPresenter cellPresenter =
                  WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataGridRow);

                if (cellPresenter == null)
                {
                    dataGrid.UpdateLayout();

                    cellPresenter =
                      WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                };

                if (cellPresenter != null)
                {
                    result = cellPresenter.ItemContainerGenerator.ContainerFromIndex(cellIndex) as DataGridCell;
                };
            };

            return result;
        }
    }
}
