/*
 * Keeps the ComboBox cells of one column in the data grid in step with a GItemComboBox, once for
 * each entry in rows. Both methods advance each row entry to the column position, resolve its
 * DataGridRow, cells presenter, cell and ComboBox, and skip the row if any of these is missing.
 * ApplyValuesToRows sets each combo from the tag property's integer value and writes the selected
 * text back into the item's expression. CollectRowExpressions goes the other way, pushing the
 * item's expression into each combo and recording the resulting index. Only ApplyValuesToRows
 * locks rows while it walks them.
 */
using MockHelper = WPFHelpers.MockHelper;
using Kernel.Tag;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFHelpers;
using Graphics.Objects.ItemObjects;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        private void ApplyValuesToRows(ITagProperty prop, GItemComboBox item, int ind)
        {
            if (prop == null || item == null)
                return;

            // Holding the lock keeps other code that locks rows from changing the collection while
            // it is enumerated.
            lock (rows)
            {
                using (var enumerator = rows.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var rowItem = enumerator.Current;
                        // Reset followed by ind + 1 MoveNext calls leaves the entry's cursor on
                        // position ind; for ind 2 it takes three calls to reach the third element.
                        rowItem.Reset();
                        for (int enumRowIndex = 0; enumRowIndex <= ind; enumRowIndex++)
                            rowItem.MoveNext();

                        // ContainerFromItem returns null when no container has been generated for
                        // the entry, as with rows scrolled out of view, so such rows are skipped.
                        var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(rowItem);

                        if (row == null) continue;
                        var presenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);

                        if (presenter == null)
                        {
                            // Forcing a layout pass lets the row build its visual tree, and the
                            // presenter lookup is retried once.
                            dataGrid.UpdateLayout();
                            presenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);
                        }

                        if (presenter == null) continue;

                        // The cell is taken at the same index ind, so the position in the row
                        // entry and the grid column must match.
                        var cell = MockHelper.Mock.ContainerFromIndex(presenter.ItemContainerGenerator, ind, true) as DataGridCell;

                        if (cell == null) continue;

                        var cb = WPFHelper.FindVisualChild<ComboBox>(cell);

                        if (cb == null) continue;

                        cb.SelectedIndex = prop.ValueInt;

                        // Each row overwrites the item's expression, so the last row that has a
                        // combo decides its final value; an empty selection stores an empty
                        // string.
                        if (cb.SelectedIndex >= 0 && cb.SelectedItem is ListBoxItem logicalSelectedItem)
                            item.SelectedItem.Expression = (logicalSelectedItem.Content).ToString();
                        else
                            item.SelectedItem.Expression = "";
                    }
                }
            }
        }

        private void CollectRowExpressions(GItemComboBox item, int index)
        {
            if (item == null)
                return;

            DataGridCellsPresenter presenter;
            using (var enumerator = rows.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var rowItem = enumerator.Current;
                    rowItem.Reset();
                    int count = 0;
                    while (count <= index)
                    {
                        rowItem.MoveNext();
                        count++;
                    }

                    var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(rowItem);
                    if (row == null)
                        continue;

                    presenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);
                    if (presenter == null)
                    {
                        dataGrid.UpdateLayout();
                        presenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);
                    }
                    if (presenter == null)
                        continue;

                    var cell =
                        MockHelper.Mock.ContainerFromIndex(presenter.ItemContainerGenerator, index, true) as
                            DataGridCell;
                    if (cell == null)
                        continue;

                    var cb = WPFHelper.FindVisualChild<ComboBox>(cell);

                    if (cb is null)
                        continue;

                    // An expression whose source mentions "val" or "index" is run once, with the
                    // first reachable row's wrapper property and row index, and the method then
                    // returns without visiting later rows.
                    if (item.SelectedItem.LogicalExpr != null &&
                        (item.SelectedItem.LogicalExpr.SourceCode.Contains("val") ||
                         item.SelectedItem.LogicalExpr.SourceCode.Contains("index")))
                    {
                        var wrapper = cb.Tag as MultiTagViewerRowItemWrapper;
                        item.SelectedItem.ExecuteExpression(
                                    wrapper.Prop.Type,
                                    wrapper.Prop, rowItem.Index).ToString();
                        return;
                    }

                    // SelectedValue is assigned only when it differs from the expression, so an
                    // unchanged selection is not set again.
                    if (cb.SelectedValue is null || cb.SelectedValue.ToString() != item.SelectedItem.Expression)
                    {
                        cb.SelectedValue = item.SelectedItem.Expression;
                    }
                    // The combo's resulting index is stored as text, and the last row processed
                    // wins.
                    item.SelectedIndex.Expression = cb.SelectedIndex.ToString();
                }
            }
        }
    }
}
