/*
 * Exposes a matrix grid component to scripts as an IMatrixGrid, turning reads and writes of row,
 * column and depth indices into operations on the grid's selection. Row and column are looked up
 * in the first selected cell of the DataGrid found in the component's visual tree. Each index
 * setter keeps the other index from the current selection, asks the grid for the target cell on
 * the UI dispatcher and replaces the selection with it. Depth and data source changes are passed
 * straight to the grid object.
 */
using System;
using System.Windows.Controls;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System.Windows.Media.Media3D;
using ControlToolkit;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using System.ComponentModel;
using System.Timers;
using ControlToolkit.Controls;

namespace MatrixGridScripts  
{
    class MatrixGridScript : ScriptAbstracGObject, IMatrixGrid
    {
        /// <summary>
        /// Held as object and cast to GMatrixGrid or AbstractGObject at each use; the constructor
        /// only ever stores a GMatrixGrid here.
        /// </summary>
        private object m_component;

        public MatrixGridScript(GMatrixGrid comp)
            : base(comp) 
        {
            m_component = comp; 
        }

        #region IMatrixGrid Members

        /// <summary>
        /// The new path is assigned before UpdateZIndex is called, so that call runs against the
        /// changed tag name.
        /// </summary>
        public void ChangeDataSource(string path)
        {
            ((GMatrixGrid)m_component).CurrentTagName = path;
            ((GMatrixGrid)m_component).UpdateZIndex();
        }

        public int ColumnIndex
        {
            get
            {
                // Stays -1 when no DataGrid is found in the visual tree or no cell is selected;
                // only the first selected cell is read.
                int selectedIndex = -1;

                DataGrid datagrid = WPFHelpers.WPFHelper.FindVisualChild<DataGrid>(((AbstractGObject)m_component).Component);

                if (datagrid != null)
                {
                    if (datagrid.SelectedCells.Count > 0)
                    {
                        DataGridCellInfo info = datagrid.SelectedCells[0];
                        // IndexOf gives the column's position in Columns, or -1 if that column is
                        // not in the collection.
                        selectedIndex = datagrid.Columns.IndexOf(info.Column);
                    }
                }

                return selectedIndex;
            }

            // Runs on the component's dispatcher so the selection changes on the UI thread; the
            // row comes from the current selection and falls back to 0 when nothing is selected.
            set
            {
                ((AbstractGObject)m_component).Component.Dispatcher.Invoke(new Action(delegate
                {
                    DataGrid datagrid = WPFHelpers.WPFHelper.FindVisualChild<DataGrid>(((AbstractGObject)m_component).Component);

                    if (datagrid != null)
                    {
                        int rIndex = 0;

                        if (datagrid.SelectedCells.Count > 0)
                        {
                            DataGridCellInfo info = datagrid.SelectedCells[0];

                            if ((info.Item != null) && (info.Item is CellHelper))
                            {
                                // The row number is the CellHelper's Title text, so a title of "4"
                                // gives 4, while a non-numeric title makes TryParse store 0.
                                int.TryParse(((CellHelper)info.Item).Title, out rIndex);
                            }
                        }

                        DataGridCell cell = ((GMatrixGrid)m_component).GetCell(rIndex, value);

                        // When GetCell returns null the existing selection is left untouched.
                        if (cell != null)
                        {
                            datagrid.SelectedCells.Clear();
                            datagrid.SelectedCells.Add(new DataGridCellInfo(cell));
                        }
                    }
                }));
            }
        }

        public int RowIndex
        {
            get
            {
                int selectedIndex = -1;

                // When the grid's RowIndex has an Expr set, its Expression text is parsed instead
                // of reading the selection, so an expression "2" yields 2 whatever cell is
                // selected.
                if (string.IsNullOrEmpty(((GMatrixGrid)m_component).RowIndex.Expr))
                {
                    DataGrid datagrid = WPFHelpers.WPFHelper.FindVisualChild<DataGrid>(((AbstractGObject)m_component).Component);

                    if (datagrid != null)
                    {

                        if (datagrid.SelectedCells.Count > 0)
                        {

                            DataGridCellInfo info = datagrid.SelectedCells[0];

                            if (info.Item != null)
                            {
                                if (info.Item is CellHelper)
                                {
                                    // A failed parse stores 0, so the -1 default survives only
                                    // when nothing is selected or the item is not a CellHelper.
                                    int.TryParse(((CellHelper)info.Item).Title, out selectedIndex);
                                }                                   
                            }
                        }
                    }
                }
                else
                    int.TryParse(((GMatrixGrid)m_component).RowIndex.Expression, out selectedIndex);

                return selectedIndex;
            }

            set
            {
                ((AbstractGObject)m_component).Component.Dispatcher.Invoke(new Action(delegate
                {

                    DataGrid datagrid = WPFHelpers.WPFHelper.FindVisualChild<DataGrid>(((AbstractGObject)m_component).Component);

                    if (datagrid != null)
                    {
                        // The column comes from the current selection and is 0 when none is
                        // selected; value supplies the new row.
                        int cIndex = 0;

                        if (datagrid.SelectedCells.Count > 0)
                        {
                            DataGridCellInfo info = datagrid.SelectedCells[0];
                            cIndex = datagrid.Columns.IndexOf(info.Column);
                        }

                        DataGridCell cell = ((GMatrixGrid)m_component).GetCell(value, cIndex);

                        if (cell != null)
                        {
                            datagrid.SelectedCells.Clear();
                            datagrid.SelectedCells.Add(new DataGridCellInfo(cell));
                        }
                    }
                }));
            }
        }

        public int DepthIndex
        {
            get
            {
                // Depth lives in the grid's DgZIndex; neither accessor touches the DataGrid or the
                // dispatcher.
                return ((GMatrixGrid)m_component).DgZIndex;
            }
            set
            {
                ((GMatrixGrid)m_component).DgZIndex = value;
            }
        }
        #endregion
    }
}
