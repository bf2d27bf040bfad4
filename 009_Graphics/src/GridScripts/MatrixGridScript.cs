/*
 * Lets scripts read and move the selected cell of the DataGrid inside a matrix grid object's
 * visual component, and set its depth and data source. Column and row are read from the first
 * selected cell. Setting one of them keeps the other from that cell, or 0 when nothing is
 * selected. The setter then asks the grid object for the cell at that pair and makes it the only
 * selection. Setters run on the component's dispatcher, while getters and DepthIndex touch the
 * objects from the calling thread.
 */
namespace GridScripts
{
    using System;
    using DynamicExpresso;
    using System.Windows.Controls;
    using System.Windows.Controls.DataVisualization.Charting;
    using Graphics.Objects.ScriptObjects;
    using WPFHelpers;

    internal class MatrixGridScript : ScriptAbstracGObject, IMatrixGrid
    {
        /// <summary>
        /// The same GMatrixGrid handed to the base constructor, kept as object and cast back to
        /// GMatrixGrid or AbstractGObject on each use.
        /// </summary>
        private object target;

        public MatrixGridScript(Graphics.Objects.GMatrixGrid arg) :
                base(arg)
        {
            this.target = arg;
        }
        /// <summary>
        /// Assigns the new tag name first, then calls UpdateZIndex on the grid object.
        /// </summary>
        public void ChangeDataSource(string newDataSource)
        {
            ((Graphics.Objects.GMatrixGrid)this.target).CurrentTagName = newDataSource;
            ((Graphics.Objects.GMatrixGrid)this.target).UpdateZIndex();
        }
        public int ColumnIndex
        {
            get
            {
                System.Windows.Controls.DataGrid dataGrid = WPFHelper.FindVisualChild<System.Windows.Controls.DataGrid>(((Graphics.Objects.AbstractGObject)this.target).Component);
                // Stays -1 when no DataGrid is found in the component or no cell is selected.
                int result = -1;
                if (dataGrid != null && dataGrid.SelectedCells.Count > 0)
                {
                    DataGridCellInfo cellInfo = dataGrid.SelectedCells[0];
                    result = dataGrid.Columns.IndexOf(cellInfo.Column);
                }
                return result;
            }
            set
            {
                ((Graphics.Objects.AbstractGObject)this.target).Component.Dispatcher.Invoke(new System.Action(() =>
                {
                    System.Windows.Controls.DataGrid dataGrid = WPFHelper.FindVisualChild<System.Windows.Controls.DataGrid>(((Graphics.Objects.AbstractGObject)this.target).Component);

                    if (dataGrid != null)
                    {
                        int rowIndex = 0;
                        // The row is the selected item's Title parsed as an integer; a non-numeric
                        // title, or an item that is not a CellHelper, leaves row 0.
                        if (dataGrid.SelectedCells.Count > 0 &&
                            dataGrid.SelectedCells[0].Item is Graphics.Objects.CellHelper helper)
                        {
                            int.TryParse(helper.Title, out rowIndex);
                        }

                        // When GetCell returns null the existing selection is left untouched.
                        var cell = ((Graphics.Objects.GMatrixGrid)this.target).GetCell(rowIndex, value);
                        if (cell != null)
                        {
                            // Clearing first makes the new cell the only selection, so the
                            // getters, which read SelectedCells[0], see it.
                            dataGrid.SelectedCells.Clear();
                            dataGrid.SelectedCells.Add(new System.Windows.Controls.DataGridCellInfo(cell));
                        }
                    }
                }));
            }
        }
        public int RowIndex
        {
            get
            {
                int result = -1;
                // A non-empty Expr on the grid's row index wins over the selection. Its Expression
                // text is then parsed, and TryParse overwrites the -1 with 0 when the text is not
                // an integer: "3" gives 3, "x" gives 0.
                if (!string.IsNullOrEmpty(((Graphics.Objects.GMatrixGrid)this.target).RowIndex.Expr))
                {
                    int.TryParse(((Graphics.Objects.GMatrixGrid)this.target).RowIndex.Expression, out result);
                    return result;
                }
                System.Windows.Controls.DataGrid dataGrid = WPFHelper.FindVisualChild<System.Windows.Controls.DataGrid>(((Graphics.Objects.AbstractGObject)this.target).Component);
                if (dataGrid != null && dataGrid.SelectedCells.Count > 0)
                {
                    DataGridCellInfo selectedCell = dataGrid.SelectedCells[0];
                    if (selectedCell.Item != null && selectedCell.Item is Graphics.Objects.CellHelper helper)
                    {
                        // Once a CellHelper is selected, a failed parse returns 0 rather than -1:
                        // Title "5" gives 5, "A" gives 0.
                        int.TryParse(helper.Title, out result);
                        return result;
                    }
                }
                return result;
            }
            set
            {
                ((Graphics.Objects.AbstractGObject)this.target).Component.Dispatcher.Invoke(new System.Action(() =>
                {
                    System.Windows.Controls.DataGrid dataGrid = WPFHelper.FindVisualChild<System.Windows.Controls.DataGrid>(((Graphics.Objects.AbstractGObject)this.target).Component);

                    if (dataGrid != null)
                    {
                        int columnIndex = 0;
                        if (dataGrid.SelectedCells.Count > 0)
                        {
                            // IndexOf gives -1 if the selected cell's column is not in Columns,
                            // and that -1 is passed on to GetCell.
                            columnIndex = dataGrid.Columns.IndexOf(dataGrid.SelectedCells[0].Column);
                        }

                        var cell = ((Graphics.Objects.GMatrixGrid)this.target).GetCell(value, columnIndex);
                        if (cell != null)
                        {
                            dataGrid.SelectedCells.Clear();
                            dataGrid.SelectedCells.Add(new System.Windows.Controls.DataGridCellInfo(cell));
                        }
                    }
                }));
            }
        }
        public int DepthIndex
        {
            get
            {
                // Read and written straight on the grid object, without going through the
                // dispatcher.
                return ((Graphics.Objects.GMatrixGrid)this.target).DgZIndex;
            }
            set
            {
                ((Graphics.Objects.GMatrixGrid)this.target).DgZIndex = value;
            }
        }
    }
}
