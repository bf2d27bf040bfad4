/*
 * Exposes a GDataGrid to scripts through IGDataGrid. Each member forwards straight to the grid
 * held in dataGrid, with no dispatcher marshalling and no exception handling, so calls run on the
 * caller's thread and any failure reaches the script.
 */
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System.Collections.Generic;
using System.Windows;

namespace Graphics.Objects.ScriptObjects
{
    public class ScriptGDataGrid : ScriptAbstracGObject, IGDataGrid
    {
        public ScriptGDataGrid(GDataGrid gObject) : base(gObject)
        {
            dataGrid = gObject;
        }

        private GDataGrid dataGrid;

        public void Refresh()
        {
            {
                dataGrid.Refresh();
            }
        }

        /// <summary>
        /// Filter lives on the grid's Config object, not on the grid itself. Setting it here does
        /// not call Refresh.
        /// </summary>
        public string Filter
        {
            get
            {
                return dataGrid.Config.Filter;
            }
            set
            {
                {
                    dataGrid.Config.Filter = value;
                }
            }
        }

        public int SelectedIndex
        {
            get
            {
                return dataGrid.SelectedIndex;
            }
            set
            {
                {
                    dataGrid.SelectedIndex = value;
                }
            }
        }

        /// <summary>
        /// ColumnsCount and RowsCount call the grid's methods again on every read, so their values
        /// are never cached.
        /// </summary>
        public int ColumnsCount => dataGrid.ColumnsCount();

        public int RowsCount => dataGrid.RowsCount();

        public List<string> GetSelectedRow() => dataGrid.GetSelectedRow();

        public List<List<string>> GetSelectedRows() => dataGrid.GetSelectedRows();

        public List<List<string>> GetData() => dataGrid.GetData();
    }
}
