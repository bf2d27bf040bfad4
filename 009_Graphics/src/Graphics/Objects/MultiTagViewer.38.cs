/*
 * Writes per-column text settings into the cells of the viewer's WPF DataGrid, and flags cells
 * bound to a given graphic object as changed. Each row is its own cursor over its cells: it is
 * reset, then advanced with MoveNext until Current sits on the wanted column. RenderCellText then
 * finds the row's generated DataGridRow, its cells presenter, the cell and the TextBox inside it,
 * and writes the text. MarkItemsChangedFor and ApplyTextToRow lock rows while they walk it.
 */
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        #region changerecolors
        /// <summary>
        /// Visits every cell of every row and calls SetChanged("") on each cell whose
        /// MultiTagItem.GraphicObject equals item. Reset restarts the row's cursor, because other
        /// methods here move it too.
        /// </summary>
        private void MarkItemsChangedFor(AbstractItemGraphicObject item)
        {
            lock (rows)
            {
                using (var enumerator = rows.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        MultiTagViewerRow row = enumerator.Current;

                        row.Reset();

                        while (row.MoveNext())
                        {
                            var current = row.Current;

                            if (current.Value.MultiTagItem.GraphicObject.Equals(item))
                                current.Value.SetChanged("");
                        }
                    }
                }
            }
        }
        private void ApplyTextToRows(GItemText item, int column)
        {

            if (item == null)
                return;


            using (var enumerate = rows.GetEnumerator())
            {
                while (enumerate.MoveNext())
                {
                    MultiTagViewerRow current = enumerate.Current;

                    current.Reset();

                    int current_column = 0;
                    // MoveNext runs column+1 times, so Current lands on the cell at that
                    // zero-based index. For example, column 2 advances three times and stops on
                    // the third cell.
                    while (current_column <= column)
                    {
                        current.MoveNext();
                        current_column++;
                    }

                    RenderCellText(item, column, current);
                }
            }


        }
        private void ApplyTextToRow(GItemText item, int column, int rowIndex)
        {
            lock (rows)
            {
                // A rowIndex past the end is ignored without any effect.
                if (rows.Count > rowIndex)
                {
                    MultiTagViewerRow current = rows[rowIndex];

                    current.Reset();
                    for (int current_column = 0; current_column <= column; current_column++)
                        current.MoveNext();


                    RenderCellText(item, column, current);


                }
            }
        }


        void RenderCellText(GItemText item, int column, MultiTagViewerRow rowCurrent)
        {

            if (rowCurrent == null)
                return;

            // ContainerFromItem gives null for rows that have no generated container. In that case
            // nothing is written.
            DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(rowCurrent);

            if (row == null)
                return;

            DataGridCellsPresenter dataGridCellsPresenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);

            // One UpdateLayout call makes the grid build its visual tree before the second lookup.
            if (dataGridCellsPresenter == null)
            {
                dataGrid.UpdateLayout();
                dataGridCellsPresenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);
            }

            if (dataGridCellsPresenter == null)
                return;


            DataGridCell cell = (WPFHelpers.MockHelper.Mock.ContainerFromIndex(dataGridCellsPresenter.ItemContainerGenerator, column, true) as DataGridCell);

            if (cell == null)
                return;

             
            TextBox textBox = WPFHelper.FindVisualChild<TextBox>(cell);

            if (textBox == null)
                return;

            // A default column shows the cell property's ValueString instead of the item's text,
            // if both the value and its Prop exist.
            if (item.WasDefaulColumn)
            {
                var current = rowCurrent.Current;
                if (current.Value != null && current.Value.Prop != null)
                    textBox.Text = current.Value.Prop.ValueString;
                return;
            }
            // The expression "----" leaves the cell's current text unchanged.
            if (item.Text.Expression == "----")
                return;

            // Source code that mentions "index" or "val" is evaluated with three arguments: the
            // property type, the property taken from the TextBox's Tag wrapper, and the row index.
            // Both branches pass the same arguments.
            if(  item.Text.LogicalExpr != null && item.Text.LogicalExpr.SourceCode.Contains("index"))
            {
                var wrapper = textBox.Tag as MultiTagViewerRowItemWrapper;
                textBox.Text = item.Text.ExecuteExpression(new object[] { wrapper.Prop.Type, wrapper.Prop, rowCurrent.Index }).ToString();
                return;
            }
            if (item.Text.LogicalExpr != null && item.Text.LogicalExpr.SourceCode.Contains("val"))
            {
                var wrapper = textBox.Tag as MultiTagViewerRowItemWrapper;
                textBox.Text = item.Text.ExecuteExpression(new object[] { wrapper.Prop.Type, wrapper.Prop, rowCurrent.Index }).ToString();
                return;
            }

            // Any other case shows the raw expression text.
            textBox.Text = item.Text.Expression; 

        }
        #endregion


    }
}
