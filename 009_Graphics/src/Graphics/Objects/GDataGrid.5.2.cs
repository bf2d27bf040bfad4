/*
 * Fills a WPF DataGrid with rows in one of two ways. RebuildGrid recreates the columns from
 * dataGridConfig and binds the rows straight away. LoadRowsAsync works under lockTarget, passes
 * the rows to batchedRows, and posts start and completion callbacks to the grid's dispatcher. When
 * Program.IsRuntime is false, both paths produce a single placeholder row. At runtime, when
 * subscribed, the rows come from dataGridConfig.GetTable, built from a column list, a filter
 * resolved from screen tags, and an ordering. A screen-tag change triggers Refresh when the filter
 * or the config depends on screen tags.
 */
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.ProjectSettings;
using JsonExSerializables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;

using WPFHelpers.Controls;

using System.Windows.Controls;

using System.ComponentModel.Design;
using Kernel.Tag;
using System.Collections;
using System.Windows;
using Kernel.DataBaseHelper;

using Graphics.Objects.Properties;
using XamlAnimatedGif.Extensions;
using XamlAnimatedGif;
using Xceed.Wpf.Toolkit.Primitives;
using GraphicsOperations.Views.ControlViewModels.ViewConverters;
using System.CodeDom;

namespace Graphics.Objects
{
    public partial class GDataGrid : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler
    {

        private void RebuildGrid()
        {

            string orderBy;
            string filter;

            Dictionary<string, DatabaseManager> dataBaseHashMap;


            string selectParams = "";

            List<List<object>> res;
            // Existing columns are cleared before the new ones are added, so repeated rebuilds do
            // not stack duplicate columns.
            List<DataGridTextColumn> uo = dataGridConfig.CreateColumns();

            dataGrid.Columns.Clear();
            for (IEnumerator<DataGridTextColumn> enumerator = uo.GetEnumerator(); enumerator.MoveNext();)
            {
                DataGridTextColumn col = enumerator.Current;

                dataGrid.Columns.Add(col);

            }

            // This runs only once the new column set is in place on the grid.
            BuildHeaderStyles();
            // Starts empty, so at runtime without a subscription the grid is bound to an empty
            // list.
            res = new List<List<object>>();

            // Outside runtime, a single placeholder row gets one cell per configured column. For
            // example, three columns with only the second marked IsDateTime give "item0", the
            // current time in the project format, and "item2".
            if (!Program.IsRuntime)
            {
                List<object> row = new List<object>();
                for (int i = 0; i < dataGridConfig.Columns.Count; i++)
                {
                    if (dataGridConfig.Columns[i].IsDateTime)
                    {
                        row.Add(DateTime.Now.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator));
                    }
                    else
                    {
                        row.Add("item" + i.ToString());
                    }
                }
                res.Add(row);
            }
            else if (IsSubscribed && dataGridConfig != null)
            {
                orderBy = dataGridConfig.OrderBy;
                filter = this.GetScreenTagText(dataGridConfig.Filter);

                // Type 0 builds an explicit select list of lowercased names joined by ", ", with
                // timestamp double-quoted. For example, Id and TimeStamp become id, "timestamp".
                // For other types, selectParams stays empty.
                if (Config.Type == 0)
                {
                    for (IEnumerator<Editors.PropertyObjects.DataGridColumn> enumerator = dataGridConfig.Columns.GetEnumerator(); enumerator.MoveNext();)
                    {
                        Editors.PropertyObjects.DataGridColumn column = enumerator.Current;
                        selectParams += column.Name.ToString().ToLower().Replace("timestamp", "\"timestamp\"") + ", ";

                    }
                    // Drops the trailing ", " left by the last column.
                    selectParams = selectParams.Remove(selectParams.Length - 2);

                }

                // A fresh map is passed by ref to GetTable and is not read afterwards.
                dataBaseHashMap = new();
                res = dataGridConfig.GetTable(selectParams, filter, ref dataBaseHashMap, orderBy);
            }

            ((ItemsControl)dataGrid).ItemsSource = (IEnumerable)res;

        }

        private void LoadRowsAsync()
        {

            string orderBy;
           
            string selectParams = "";

            string filter;

            Dictionary<string, DatabaseManager> dataBaseHashMap;


            // Holding lockTarget keeps the disposed check and the load together. Once disposed,
            // the method returns here, and OnLoadCompleted is not posted either.
            lock (lockTarget)
            {
                if (disposed)
                {
                    return;
                }

                if (!Program.IsRuntime)
                {
                    List<object> row = new List<object>();
                    for (int i = 0; i < dataGridConfig.Columns.Count; i++)
                    {
                        if (dataGridConfig.Columns[i].IsDateTime)
                        {
                            row.Add(DateTime.Now.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator));
                        }
                        else
                        {
                            row.Add("item" + i.ToString());
                        }
                    }
                    batchedRows.Add(row);
                }
                else if (IsSubscribed && dataGridConfig != null)
                {
                    // isPopulated is set before the query runs. BeginInvoke queues OnLoadStarted
                    // on the UI thread without waiting for it.
                    isPopulated = true;
                    this.dataGrid.Dispatcher.BeginInvoke((Delegate)new System.Action(this.OnLoadStarted),
                                                                                                                                Array.Empty<object>());
                    orderBy = dataGridConfig.OrderBy;

                    filter = this.GetScreenTagText(dataGridConfig.Filter);

                    if (Config.Type == 0)
                    {
                        for (IEnumerator<Editors.PropertyObjects.DataGridColumn> enumerator = dataGridConfig.Columns.GetEnumerator(); enumerator.MoveNext();)
                        {
                            Editors.PropertyObjects.DataGridColumn column = enumerator.Current;
                            selectParams += column.Name.ToString().ToLower().Replace("timestamp", "\"timestamp\"") + ", ";

                        }
                        selectParams = selectParams.Remove(selectParams.Length - 2);

                    }

                    dataBaseHashMap = new();
                    List<List<object>> res = dataGridConfig.GetTable(selectParams, filter, ref dataBaseHashMap, orderBy);

                    // The query result is handed to batchedRows through AddBatch rather than being
                    // bound directly to the grid.
                    batchedRows.AddBatch(res,5000);

                }

            }

            // This is posted outside the lock after every branch that did not return early,
            // including the design-time and unsubscribed cases.
            this.dataGrid.Dispatcher.BeginInvoke((Delegate)new System.Action(this.OnLoadCompleted),
                                                                                                                            Array.Empty<object>());

        }

        /// <summary>
        /// Stored codes 0 to 2 map to the three wrapping modes, and any other value falls back to
        /// NoWrap.
        /// </summary>
        private System.Windows.TextWrapping ToTextWrapping(int a)
        {
            switch (a)
            {
                case 0:
                    return System.Windows.TextWrapping.NoWrap;
                case 1:
                    return System.Windows.TextWrapping.Wrap;
                case 2:
                    return System.Windows.TextWrapping.WrapWithOverflow;
                default:
                    return System.Windows.TextWrapping.NoWrap;
            }
        }

        /// <summary>
        /// Codes 0 to 2 give Left, Center and Right. Any other value gives Justify, unlike the
        /// wrapping helper, which falls back to its first option.
        /// </summary>
        private TextAlignment ToTextAlignment(int a)
        {
            switch (a)
            {
                case 0:
                    return TextAlignment.Left;
                case 1:
                    return TextAlignment.Center;
                case 2:
                    return TextAlignment.Right;
                default:
                    return TextAlignment.Justify;
            }
        }

        /// <summary>
        /// Codes 0 to 2 give Left, Center and Right, and any other value gives Stretch.
        /// </summary>
        private HorizontalAlignment ToHorizontalAlignment(int a)
        {
            switch (a)
            {
                case 0:
                    return HorizontalAlignment.Left;
                case 1:
                    return HorizontalAlignment.Center;
                case 2:
                    return HorizontalAlignment.Right;
                default:
                    return HorizontalAlignment.Stretch;
            }
        }

        /// <summary>
        /// Hidden from property browsing. Reads and writes go through to Config, so the value lives
        /// there rather than on this object.
        /// </summary>
        [Browsable(false)]
        public override IDocumentLogic CompiledObject
        {
            get
            {
                return Config.CompiledObject;
            }
            set
            {
                Config.CompiledObject = value;
            }
        }

        /// <summary>
        /// screenTagName is not examined. Any screen-tag change refreshes the grid if the filter
        /// contains '#' or the config reports screen-tag settings, and otherwise nothing happens.
        /// </summary>
        public override void CompiledObject_ScreenTagChangedDelegate(string screenTagName)
        {
            if (dataGridConfig.Filter.Contains('#'))
            {
                Refresh();
            }
            else if (dataGridConfig.HasScreenTagConfig())
            {
                Refresh();
            }
        }

    }
}
