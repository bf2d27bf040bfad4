using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using WPFHelpers;

namespace MatrixGridScripts
{
    /// <summary>
    /// Script wrapper over a GMatrixGrid; selection setters marshal onto the component's
    /// dispatcher, getters read the visual tree directly.
    /// </summary>
    internal class MatrixGridScript : ScriptAbstracGObject, IMatrixGrid
    {
        private GMatrixGrid grid;

#if false // repeat of MatrixGridScript.cs
        public MatrixGridScript(GMatrixGrid cell)
            : base(cell)
        {
            this.grid = cell;
        }

        /// <summary>
        /// Z-order is refreshed before the tag is switched, so the new source is shown at the
        /// current depth.
        /// </summary>
        public void ChangeDataSource(string newTag)
        {
            grid.UpdateZIndex();
            grid.CurrentTagName = newTag;

        }

        public int ColumnIndex
        {
            get
            {
                // -1 is returned when no DataGrid is found or nothing is selected.
                int index = -1;
                DataGrid d = WPFHelper.FindVisualChild<DataGrid>(grid.Component as System.Windows.Media.Visual);
                if (d != null && d.SelectedCells.Count > 0)
                {
                    System.Windows.Controls.DataGridCellInfo dci = d.SelectedCells[0];
                    index = d.Columns.IndexOf(dci.Column);
                }
                return index;
            }
            set
            {
                // Only the first selected cell counts; the row it sits on is kept and only the
                // column changes.
                int columnIndex = Convert.ToInt32(value);
                ((DispatcherObject)grid.Component).Dispatcher.Invoke(new Action(() => 
                {                        
                    DataGrid d = WPFHelper.FindVisualChild<DataGrid>(grid.Component as System.Windows.Media.Visual);
                    if (d != null)
                    {
                        // Row falls back to 0 when nothing is selected or the row title does not
                        // parse as an integer.
                        int rowIndex = 0;
                        if (d.SelectedCells.Count > 0)
                        {
                            System.Windows.Controls.DataGridCellInfo dci = d.SelectedCells[0];
                            if (dci.Item != null && (dci.Item is CellHelper))
                            {
                                int.TryParse((dci.Item as CellHelper).Title, out rowIndex);
                            }
                        }

                        // Selection is left as it was when the row and column do not resolve to a
                        // cell.
                        var cell = grid.GetCell(rowIndex, columnIndex);
                        if (cell != null)
                        {
                            d.SelectedCells.Clear();
                            d.SelectedCells.Add(new System.Windows.Controls.DataGridCellInfo(cell));
                        }
                    }
                }));
            }
        }

        public int RowIndex
        {
            get
            {
                int index = -1;
                // A non-empty row expression takes precedence over the visual selection; if it
                // does not parse, 0 is returned, not -1.
                if (!string.IsNullOrEmpty(grid.RowIndex.Expr))
                {
                    int.TryParse(grid.RowIndex.Expression, out index);
                    return index;
                }

                DataGrid d = WPFHelper.FindVisualChild<DataGrid>(grid.Component as System.Windows.Media.Visual);
                
                if (d != null)
                {
                    if (d.SelectedCells.Count > 0)
                    {
                        DataGridCellInfo dci = d.SelectedCells[0];
                        if (dci.Item != null)
                        {
                            if (dci.Item is CellHelper)
                            {
                                // The row number is taken from the CellHelper title, so a
                                // non-numeric title yields 0.
                                int.TryParse((dci.Item as CellHelper).Title, out index);
                                return index;
                            }
                        }
                    }
                }
                return index;
            }
            set
            {
                int rowIndex = Convert.ToInt32(value);
                ((DispatcherObject)grid.Component).Dispatcher.Invoke(new Action(() =>
                {
                    DataGrid d = WPFHelper.FindVisualChild<DataGrid>(grid.Component as System.Windows.Media.Visual);
                    if (d != null)
                    {
                        // Column falls back to 0 with no selection; IndexOf gives -1 if the
                        // selected column is no longer in Columns.
                        int columnIndex = 0;
                        if (d.SelectedCells.Count > 0)
                        {
                            var dci = d.SelectedCells[0];
                            columnIndex = d.Columns.IndexOf(dci.Column);
                        }

                        var cell = grid.GetCell(rowIndex, columnIndex);
                        if (cell != null)
                        {
                            d.SelectedCells.Clear();
                            d.SelectedCells.Add(new System.Windows.Controls.DataGridCellInfo(cell));
                        }
                    }
                }));
            }
        }

        public int DepthIndex
        {
            get
            {
                return grid.DgZIndex;
            }
            set
            {
                grid.DgZIndex = value;
            }
        }
#endif
    }
}
