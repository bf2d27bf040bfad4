/*
 * Both methods sync one column of combo boxes in a WPF DataGrid with a GItemComboBox, for every
 * row in rows. Each row's cursor is reset and advanced to column NewSelectedIndex. The code then
 * finds the generated DataGridRow, its cells presenter, the cell at that column and the ComboBox
 * inside it. ApplyTagValue selects the entry given by a tag's integer value and copies that
 * entry's text into the SelectedItem expression. StoreSelectedValues pushes the SelectedItem
 * expression into each combo box and records the resulting index in the SelectedIndex expression.
 */
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Functions
        #region UpdateDataSource
        private void ApplyTagValue(ITagProperty SelectedTag, GItemComboBox SelectedIndex, int NewSelectedIndex)
        {
            if (SelectedTag is null || SelectedIndex is null)
            {
                return;
            }
            // Holds the lock on rows for the whole walk, so the set of rows cannot be changed
            // through the same lock while cells are updated.
            lock (rows)
            {
                using (IEnumerator<MultiTagViewerRow> enumerator = rows.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        MultiTagViewerRow row = enumerator.Current;
                        row.Reset();
                        // Calls MoveNext NewSelectedIndex + 1 times after Reset; for column 2 that
                        // is three calls.
                        for (int i = 0; i <= NewSelectedIndex; i++)
                        {
                            row.MoveNext();
                        }
                        // ContainerFromItem returns null for a row the grid has not generated,
                        // such as one scrolled out of view, so that row is skipped.
                        DataGridRow dataRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(row);
                        if (dataRow == null)
                            continue;

                        DataGridCellsPresenter presenter = WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataRow);
                        if (presenter == null)
                        {
                            // Forces a layout pass so the row's template is applied, then searches
                            // for the presenter again; a row still without one is skipped.
                            dataGrid.UpdateLayout();
                            presenter = WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataRow);
                        }
                        if (presenter == null)
                            continue;

                        DataGridCell cell = WPFHelpers.MockHelper.Mock.ContainerFromIndex(presenter.ItemContainerGenerator, NewSelectedIndex, true) as DataGridCell;
                        if (cell == null)
                            continue;

                        ComboBox comboBox = WPFHelpers.WPFHelper.FindVisualChild<ComboBox>(cell);
                        if (comboBox == null)
                            continue;

                        // The tag's integer value is used directly as the item position in the
                        // combo box.
                        comboBox.SelectedIndex = SelectedTag.ValueInt;
                        // Text is taken only when an entry is selected and it is a ListBoxItem;
                        // otherwise the expression is set to an empty string, as with a value of
                        // -1.
                        if (comboBox.SelectedIndex >= 0 && comboBox.SelectedItem is ListBoxItem)
                        {
                            SelectedIndex.SelectedItem.Expression = ((ListBoxItem)comboBox.SelectedItem).Content.ToString();
                        }
                        else
                        {
                            SelectedIndex.SelectedItem.Expression = "";
                        }
                    }
                }
            }
        }

        private void StoreSelectedValues(GItemComboBox SelectedIndex, int NewSelectedIndex)
        {
            if (SelectedIndex is null)
            {
                return;
            }
            using (IEnumerator<MultiTagViewerRow> enumerator = rows.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    MultiTagViewerRow row = enumerator.Current;
                    row.Reset();
                    // Positions the row cursor the same way as ApplyTagValue, with
                    // NewSelectedIndex + 1 calls to MoveNext.
                    for (int i = 0; i <= NewSelectedIndex; i++)
                    {
                        row.MoveNext();
                    }
                    DataGridRow dataRow = dataGrid.ItemContainerGenerator.ContainerFromItem(row) as DataGridRow;
                    if (dataRow == null)
                        continue;

                    DataGridCellsPresenter presenter = WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataRow);
                    if (presenter == null)
                    {
                        dataGrid.UpdateLayout();
                        presenter = WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataRow);
                    }
                    if (presenter == null)
                        continue;

                    DataGridCell cell = WPFHelpers.MockHelper.Mock.ContainerFromIndex(presenter.ItemContainerGenerator, NewSelectedIndex, true) as DataGridCell;
                    if (cell == null)
                        continue;

                    ComboBox comboBox = WPFHelpers.WPFHelper.FindVisualChild<ComboBox>(cell);
                    if (comboBox is null)
                        continue;

                    // When the selected item has a logical expression whose source mentions "val"
                    // or "index", it is run with the wrapped property's type, the property and the
                    // row index. The method then returns.
                    if (SelectedIndex.SelectedItem.LogicalExpr != null)
                    {
                        string sourceCode = SelectedIndex.SelectedItem.LogicalExpr.SourceCode;
                        if (sourceCode.Contains("val") || sourceCode.Contains("index"))
                        {
                            SelectedIndex.SelectedItem.ExecuteExpression(comboBox.Tag is MultiTagViewerRowItemWrapper
                               ? ((MultiTagViewerRowItemWrapper)comboBox.Tag).Prop.Type
                               : (comboBox.Tag as MultiTagViewerRowItemWrapper).Prop.Type, (comboBox.Tag as MultiTagViewerRowItemWrapper).Prop, row.Index).ToString();
                            return;
                        }
                    }
                    // Assigns only when there is no current value or its text differs from the
                    // stored expression.
                    if (comboBox.SelectedValue == null || comboBox.SelectedValue.ToString() != SelectedIndex.SelectedItem.Expression)
                    {
                        comboBox.SelectedValue = SelectedIndex.SelectedItem.Expression;
                    }
                    // Stores the combo box's resulting position as text; it becomes "-1" when the
                    // expression matches no entry.
                    SelectedIndex.SelectedIndex.Expression = comboBox.SelectedIndex.ToString();
                }
            }
        }
        #endregion // UpdateDataSource
        #endregion // Methods
    }
}
