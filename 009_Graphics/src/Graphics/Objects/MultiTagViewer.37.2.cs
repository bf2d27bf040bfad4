/*
 * Writes per-column text into the visible cells of a data grid whose items are the rows
 * collection, and flags row items bound to a given graphic object as changed. Each row works like
 * an enumerator: callers Reset it and call MoveNext until Current is the item at the target
 * column, and AddItemToRange then reads Current. A cell is reached through row container, cells
 * presenter, the cell at the column index, then its TextBox, and any missing link ends the update
 * silently.
 */
using MockHelper = WPFHelpers.MockHelper;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Tag;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable,  INumberOfDecimals, IEventHandler
    {
        #region Methods     


        /// <summary>
        /// Walks every item of every row and calls SetChanged with an empty string on those whose
        /// graphic object equals obj; holding the lock keeps rows from changing during the walk.
        /// </summary>
        private void MarkItemsChanged(AbstractItemGraphicObject obj)
        {
            lock (rows)
            {
                foreach (MultiTagViewerRow multiTagViewerRow in rows)
                {
                    multiTagViewerRow.Reset();
                    while (multiTagViewerRow.MoveNext())
                    {
                        KeyValuePair<Guid, MultiTagViewerRowItemWrapper> item = multiTagViewerRow.Current;
                        if (item.Value.MultiTagItem.GraphicObject.Equals(obj))
                        {
                            item.Value.SetChanged(string.Empty);
                        }
                    }
                }
            }
        }


        private void RefreshColumn(GItemText item, int index)
        {
            if (item == null)
            {
                return;
            }

            foreach (MultiTagViewerRow multiTagViewerRow in rows)
            {
                multiTagViewerRow.Reset();
                // MoveNext runs index + 1 times, so for index 2 it runs for positions 0, 1 and 2,
                // leaving the third item as Current.
                for (int position = 0; position <= index; position++)
                {
                    multiTagViewerRow.MoveNext();
                }

                AddItemToRange(item, index, multiTagViewerRow);
            }
        }

        private void InsertItemInRange(GItemText item, int index, int rowIndex)
        {
            lock (rows)
            {
                // A rowIndex at or beyond the row count does nothing.
                if (rows.Count > rowIndex)
                {
                    rows[rowIndex].Reset();
                    for (int position = 0; position <= index; position++)
                        rows[rowIndex].MoveNext();
                    AddItemToRange(item, index, rows[rowIndex]);
                }
            }
        }


        private void AddItemToRange(GItemText item, int index, MultiTagViewerRow itemsValue)
        {
            if (itemsValue == null)
            {
                return;
            }

            // ContainerFromItem yields null when no container exists for the row, for example when
            // it is virtualized off screen, and then nothing is written.
            DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(itemsValue);
            if (row == null)
            {
                return;
            }

            DataGridCellsPresenter presenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);
            if (presenter == null)
            {
                // UpdateLayout forces the row's visual tree to be built, then the search is
                // retried once.
                dataGrid.UpdateLayout();
                presenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);
            }

            if (presenter == null)
            {
                return;
            }

            DataGridCell cellFromPresenter = MockHelper.Mock.ContainerFromIndex(presenter.ItemContainerGenerator, index, true) as DataGridCell;
            if (cellFromPresenter == null)
            {
                return;
            }

            TextBox textBox = WPFHelper.FindVisualChild<TextBox>(cellFromPresenter);
            if (textBox == null)
            {
                return;
            }

            // A default column shows the value string of the item the caller positioned as
            // Current.
            if (item.WasDefaulColumn)
            {
                if (itemsValue.Current.Value == null)
                {
                    return;
                }

                if (itemsValue.Current.Value.Prop == null)
                {
                    return;
                }

                textBox.Text = itemsValue.Current.Value.Prop.ValueString;
                return;
            }

            // The expression "----" leaves the cell text as it is.
            if (item.Text.Expression == "----")
            {
                return;
            }

            // Source code that mentions val or index is run per cell with the property type, the
            // property and the row index taken from the TextBox's Tag wrapper; any other
            // expression is shown as literal text.
            if (item.Text.LogicalExpr != null
                && (item.Text.LogicalExpr.SourceCode.Contains("val") || item.Text.LogicalExpr.SourceCode.Contains("index")))
            {
                MultiTagViewerRowItemWrapper wrapper = textBox.Tag as MultiTagViewerRowItemWrapper;
                textBox.Text = item.Text.ExecuteExpression(new object[] { wrapper.Prop.Type, wrapper.Prop, itemsValue.Index }).ToString();
                return;
            }

            textBox.Text = item.Text.Expression;
        }

        #endregion
    }
}
