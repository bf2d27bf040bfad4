/*
 * Fills a WPF DataGrid in two ways. InitializeGrid rebuilds the columns and header style from
 * gridConfig, clears a batched collection bound as ItemsSource, and starts LoadData on a
 * background task while holding initLock. ReloadRows works synchronously instead: at run time it
 * queries through gridConfig.GetTable, and outside run time it builds one sample row. It then
 * replaces ItemsSource with that plain list.
 */
using ConfigSuite.RuntimeConfiguration;
using DynamicExpresso;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.DataBaseHelper;
using Kernel.Tag;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using WPFHelpers.Controls;


namespace Graphics.Objects
{
    public partial class GDataGrid : AbstractGObjectWithoutAction, IEventHandler
    {
        private void InitializeGrid()
        {
            if (initLock == null)
                initLock = new object();

            lock (initLock)
            {
                // A running load blocks a new one, except at run time while queryRunning is false,
                // when a further load starts anyway.
                if (!(ConfigSuite.RuntimeConfiguration.Program.IsRuntime && !queryRunning) && loadTask != null && !loadTask.IsCompleted)
                    return;

                if (rowBatches == null)
                {
                    if (collectionLock == null)
                        collectionLock = new object();
                    rowBatches = new ObservableCollectionBatch<List<object>>();
                    dataGrid.ItemsSource = rowBatches;
                    // Registers collectionLock with WPF so the bound collection can be changed
                    // from threads other than the UI thread, such as the LoadData task.
                    BindingOperations.EnableCollectionSynchronization(rowBatches, collectionLock);
                }
                // The collection is reused across calls, so rows from the previous load are
                // dropped before the new load starts.
                rowBatches.Clear();

                List<DataGridTextColumn> columns = gridConfig.CreateColumns();
                dataGrid.Columns.Clear();
                foreach (DataGridTextColumn column in columns)
                {
                    dataGrid.Columns.Add(column);
                }
                // The header style is built only after the new columns are in place.
                BuildHeaderStyle();

                dataGrid.Cursor = Cursors.Wait;
                // loadTask is kept so that the next call can tell whether this load has finished.
                loadTask = System.Threading.Tasks.Task.Run(new System.Action(LoadData));
            }
        }

        private void ReloadRows()
        {
            List<DataGridTextColumn> columns = gridConfig.CreateColumns();
            dataGrid.Columns.Clear();
            foreach (DataGridTextColumn column in columns)
            {
                dataGrid.Columns.Add(column);
            }
            BuildHeaderStyle();

            List<List<object>> table = new List<List<object>>();

            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                // Without a subscription or gridConfig, the table stays empty and the grid is
                // cleared.
                if (IsSubscribed && gridConfig != null)
                {
                    string orderby = gridConfig.OrderBy;
                    string filter = GetScreenTagText(gridConfig.Filter);
                    string query = "";
                    // For Config.Type 0 the column names are lowercased, quoted if they equal
                    // timestamp, and joined with ", ". For example, Value and TimeStamp become
                    // "value, \"timestamp\", ", and the trailing two characters are then trimmed.
                    // For other types the query stays empty.
                    if (Config.Type == 0)
                    {
                        foreach (Editors.PropertyObjects.DataGridColumn column in gridConfig.Columns)
                        {
                            query += column.Name.ToString().ToLower().Replace("timestamp", "\"timestamp\"") + ", ";
                        }
                        if (query.Length >= 2)
                            query = query.Remove(query.Length - 2);
                    }
                    // A new empty dictionary is passed by ref, and whatever GetTable stores in it
                    // is discarded afterwards.
                    Dictionary<string, DatabaseManager> dbMs = new Dictionary<string, DatabaseManager>();
                    table = gridConfig.GetTable(query, filter, ref dbMs, orderby);
                }
            }
            else
            {
                // Outside run time the grid shows one sample row: the current time for date
                // columns and "item0", "item1" and so on for the others.
                List<object> row = new List<object>();
                for (int i = 0; i < gridConfig.Columns.Count; i++)
                {
                    if (gridConfig.Columns[i].IsDateTime)
                        row.Add(DateTime.Now.ToString(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator));
                    else
                        row.Add("item" + i);
                }
                table.Add(row);
            }

            dataGrid.ItemsSource = table;
        }
    }
}
