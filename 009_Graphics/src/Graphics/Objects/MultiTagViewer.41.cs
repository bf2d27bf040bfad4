/*
 * Refills the item lists of the viewer's column combo boxes from a tag's values and pushes them
 * into the combo boxes already shown in the data grid. For each tag value at position j, an entry
 * keyed j is built whose display text is the ValueString of the property found by formatting that
 * value as a tag name. Both methods then walk the rows under a lock, find the generated grid cell
 * at column comboNumber, rebind its ComboBox to cb's shared items source and keep its previous
 * selection. PopulateColumnCombos rebuilds the list, while RestoreComboSelections only overwrites
 * entries that already exist.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ServiceCommonTypes.Tags;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Tag;
using WPFHelpers;
using WPFHelpers.MockHelper;


namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        private void PopulateColumnCombos(string tagName, GItemComboBox cb, int comboNumber)
        {
            if (cb == null)
                return;

            // Clearing first leaves exactly one entry per tag value afterwards, and an empty tag
            // value array leaves the list empty.
            cb.ItemsForComboBox.Clear();
            var tagValues = ViewerTagManager.GetTagValues(tagName, "");
            for (int j = 0; j < tagValues.Length; j++)
            {
                var temp = tagValues[j];
                cb.ItemsForComboBox.Add(new KeyValuePair<int, GItemComboBoxItem>(
                                            j,
                                            new GItemComboBoxItem(
                                                ViewerTagManager.GetTagProperty(
                                                    TagKey.FormatTagName(
                                                        temp), true).ValueString)));
            }

            // Locking rows keeps other code that locks the same collection from changing it while
            // it is enumerated here.
            lock (rows)
                foreach (var r in rows)
                {
                    r.Reset();
                    // Advances the row's enumerator comboNumber + 1 times from its reset start;
                    // for example, comboNumber 2 gives three MoveNext calls.
                    for (int p = 0; p <= comboNumber; p++)
                        r.MoveNext();

                    var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(r);

                    DataGridCell cell;
                    ComboBox cmb;
                    int index;

                    // Rows with no generated container, such as rows outside a virtualized view,
                    // are skipped.
                    if (row == null)
                        continue;

                    var cellsPresenter =
                        WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);

                    if (cellsPresenter == null)
                    {
                        // The cells presenter may not exist until layout has run, so layout is
                        // forced once and the lookup is tried again.
                        dataGrid.UpdateLayout();
                        cellsPresenter =
                            WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);
                    }

                    if (cellsPresenter == null)
                        continue;

                    cell = cellsPresenter.ItemContainerGenerator.ContainerFromIndex(comboNumber) as DataGridCell;
                    if (cell == null)
                        continue;

                    cmb = WPFHelpers.WPFHelper.FindVisualChild<ComboBox>(cell);
                    if (cmb == null)
                        continue;

                    // Assigning ItemsSource can change the selection, so the old index is saved
                    // and reapplied afterwards; a negative index (nothing selected) is not
                    // reapplied.
                    index = cmb.SelectedIndex;
                    cmb.ItemsSource = cb.ComboItemsSource;
                    if (index >= 0)
                        cmb.SelectedIndex = index;
                }
        }

        private void RestoreComboSelections(string tagName, GItemComboBox cb, int comboNumber)
        {
            if (cb == null)
                return;

            var tagValues = ViewerTagManager.GetTagValues(tagName, "");

            // Only positions already in the list are replaced; tag values beyond the current count
            // are ignored, and old entries past the number of tag values stay unchanged.
            for (int j = 0; j < tagValues.Length; j++)
                if (j < cb.ItemsForComboBox.Count)
                    cb.ItemsForComboBox[j] = new KeyValuePair<int, GItemComboBoxItem>(
                        j,
                        new GItemComboBoxItem(
                            ViewerTagManager.GetTagProperty(
                                TagKey.FormatTagName(
                                    tagValues[j]), true).ValueString));

            lock (rows)
                foreach (var r in rows)
                {
                    r.Reset();
                    for (int p = 0; p <= comboNumber; p++)
                        r.MoveNext();

                    var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(r);

                    DataGridCell cell;

                    ComboBox cmb;


                    int index;
                    if (row == null)
                        continue;

                    var cellsPresenter =
                        WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);

                    if (cellsPresenter == null)
                    {
                        dataGrid.UpdateLayout();
                        cellsPresenter =
                            WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);
                    }

                    if (cellsPresenter == null)
                        continue;

                    cell = WPFHelpers.MockHelper.Mock.ContainerFromIndex(cellsPresenter.ItemContainerGenerator, comboNumber, true) as DataGridCell;

                    if (cell == null)
                        continue;

                    cmb = WPFHelpers.WPFHelper.FindVisualChild<ComboBox>(cell);
                    if (cmb == null)
                        continue;

                    index = cmb.SelectedIndex;
                    // The grid row's index is stored in cb.CurrentIndex before the ComboBox is
                    // rebound to the items source.
                    cb.CurrentIndex = row.GetIndex();
                    cmb.ItemsSource = cb.ComboItemsSource;
                    if (index >= 0)
                        cmb.SelectedIndex = index;
                }
        }
    }
}
