/*
 * Writes the current selected value's expression into the grid's first selected cell and into the
 * tag bound to that cell, if there is one. The column comes from the selected cell's column index.
 * The row comes from the selected item's CellHelper title parsed as an integer. The tag is updated
 * even when no cell control is found. For float tags, the displayed text is then replaced with the
 * converter's output.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Controls;
using Graphics.Objects.Properties;
using WPFHelpers.Converters;
using Kernel;
using Kernel.Engine;
using Kernel.Tag;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        private void UpdateCellText()
        {
            if (disposed) return;

            // At least one cell must be selected; only the first one is used.
            DataGridCellInfo cell = dataGrid.SelectedCells[0];

            int row = 0;
            int column = dataGrid.Columns.IndexOf(cell.Column);

            DataGridCellInfo selectedCell = dataGrid.SelectedCells[0];

            if (selectedCell.Item is CellHelper)
            {
                selectedCell = dataGrid.SelectedCells[0];

                // A title of "3" gives row 3; a non-numeric title, or an item that is not a
                // CellHelper, leaves row at 0.
                int.TryParse(((CellHelper)selectedCell.Item).Title, out row);
            }

            DataGridCell dataGridCell = GetCell(row, column);

            if (dataGridCell != null && dataGridCell.Content is TextBlock)
                (dataGridCell.Content as TextBlock).Text = selectedValue.Expression;

            CellKey index = new CellKey { Column = column, Row = row };

            // cellTags must already hold an entry for this row and column key.
            CellBinding matrixValue = cellTags[index];

            //If the cell is linked to a tag, the tag receives the selected value
            if (matrixValue.Tag != null)
                matrixValue.Tag.ValueString = selectedValue.Expression;

            // Only the display update depends on finding the cell control; the tag was already
            // written above.
            if (dataGridCell == null) return;

            TextBlock text = dataGridCell.Content as TextBlock;
            if (text == null) return;

            if (matrixValue.Tag != null && matrixValue.Tag.Type == EnumTagType.Float)
            {
                //In a digital tag case, exponential to double converter
                ExponentialToDoubleConverter converter = new ExponentialToDoubleConverter();
                // NumberOfDecimals.Value is passed as the converter parameter, and the result
                // replaces the plain expression written earlier.
                text.Text = converter.Convert(selectedValue.Expression, matrixValue.Tag.GetType(), NumberOfDecimals.Value, CultureInfo.CurrentCulture).ToString();
            }
            else
                text.Text = selectedValue.Expression;
        }
    }
}
