using System.Collections.Generic;
using System.Linq;


namespace Graphics.Objects.ScriptObjects
{
    /// <summary>
    /// Script-facing wrapper over GDataGrid. Script values reach the grid without validation, and
    /// results come back as the grid produces them. This wrapper makes no copies.
    /// </summary>
    public class ScriptGDataGrid : ScriptAbstracGObject, IGDataGrid
    {
        private Graphics.Objects.GDataGrid _gDataGrid;

        public ScriptGDataGrid(Graphics.Objects.GDataGrid gObject) : base(gObject)
        {
            _gDataGrid = gObject;
        }

        /// <summary>
        /// Invokes the data grid to refresh
        /// </summary>
        public void Refresh()
        {
            _gDataGrid.Refresh();
        }


        /// <summary>
        /// A filter for displayed data
        /// </summary>
        public string Filter
        {
            get
            {
                return _gDataGrid.Config.Filter;
            }
            set
            {
                // Only stores the value in the grid's Config. This setter makes no Refresh call
                // itself.
                _gDataGrid.Config.Filter = value;
            }
        }

        /// <summary>
        /// Selector index. Tells which row starting from 0 is select in grid
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _gDataGrid.SelectedIndex;
            }
            set
            {
                // The index goes to the grid without a range check here. Rows are numbered from 0.
                _gDataGrid.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Gets the count of columns
        /// </summary>
        /// <returns>Count of columns</returns>
        public int ColumnsCount
        {
            get
            {
                // Recomputed by the grid on every read. Nothing is cached in this wrapper.
                return _gDataGrid.ColumnsCount();
            }
        }

        /// <summary>
        /// Gets the count of rows
        /// </summary>
        /// <returns>Count of rows</returns>
        public int RowsCount
        {
            get
            {
                return _gDataGrid.RowsCount();
            }
        }

        /// <summary>
        /// Gets selected row as string values
        /// </summary>
        /// <returns>List of string values in the row</returns>
        public List<string> GetSelectedRow()
        {
            return _gDataGrid.GetSelectedRow();
        }

        /// <summary>
        /// Gets selected rows as string values
        /// </summary>
        /// <returns>List of Lists of string values in the rows</returns>
        public List<List<string>> GetSelectedRows()
        {
            return _gDataGrid.GetSelectedRows();
        }

        /// <summary>
        /// Gets all rows as string values
        /// </summary>
        /// <returns>List of Lists of string values in the rows</returns>
        public List<List<string>> GetData()
        {
            return _gDataGrid.GetData();
        }
    }
}
