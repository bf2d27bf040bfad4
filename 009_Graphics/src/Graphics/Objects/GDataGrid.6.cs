/*
 * Part of the data grid that links it to its compiled document and loads its rows. At design time
 * LoadData adds one sample row; at runtime it builds a column list and filter, queries the table
 * through the grid configuration, and signals start and end on the UI dispatcher. A screen tag
 * change triggers Refresh only when the filter or configuration uses screen tags. After
 * deserialization, null style properties get defaults before the columns are rebuilt, and the
 * conversion helpers map stored combo indexes to WPF enum values.
 */
using ConfigSuite;
using Editors;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.DataBaseHelper;
using Kernel.Tag;
using Memento;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects {
    public partial class GDataGrid : AbstractGObjectWithoutAction, IEventHandler {
        /// <summary>
        /// Hidden from the property browser; reads and writes go straight to Config, so the grid
        /// keeps no copy of its own.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override IDocumentLogic CompiledObject {
            get {
                return Config.CompiledObject;
            }
            set {
                Config.CompiledObject = value;
            }
        }

        public override void CompiledObject_ScreenTagChangedDelegate(string screenTagName) {
            // Other tag changes cannot affect the query, so the grid skips reloading for them.
            if (gridConfig.Filter.Contains("#") || gridConfig.HasScreenTagConfig()) {
                Refresh();
            }
        }

        private void LoadData() {
            // The disposed check sits inside the lock so a load cannot start on a grid that is
            // being disposed; an early return also skips OnLoadCompleted.
            lock (collectionLock) {
                if (disposed) {
                    return;
                }
                // Outside runtime a placeholder row is shown: with three columns where the second
                // is a DateTime, the row is "item0", the current time in the project format,
                // "item2".
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime == false) {
                    var items = new List<object>();
                    for (int i = 0; i < gridConfig.Columns.Count; i++) {
                        if (gridConfig.Columns[i].IsDateTime) {
                            items.Add(DateTime.Now.ToString(ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator));
                            continue;
                        }
                        items.Add($"item{i}");
                    }
                    rowBatches.Add(items);
                } else if (this.IsSubscribed && gridConfig != null) {
                    queryRunning = true;
                    // BeginInvoke queues OnLoadStarted on the UI thread and does not wait, so the
                    // query below runs while the lock is still held.
                    DispatcherObject.BeginInvoke(new Action(OnLoadStarted));
                    var sortBy = gridConfig.OrderBy;
                    var query = GetScreenTagText(gridConfig.Filter);
                    var columns = string.Empty;

                    // Only for type 0 are the column names joined: "Value" and "TimeStamp" become
                    // "value, \"timestamp\"" after the trailing ", " is trimmed. Any other type
                    // passes an empty column list.
                    if (Config.Type == 0) {
                        foreach (var column in gridConfig.Columns) {
                            columns = columns + column.Name.ToString().ToLower().Replace("timestamp", "\"timestamp\"") + ", ";
                        }
                        if (columns.Length >= 2) {
                            columns = columns.Remove(columns.Length - 2);
                        }
                    }

                    Dictionary<string, DatabaseManager> dictDB = new Dictionary<string, DatabaseManager>();
                    // dictDB starts empty and is passed by reference, so GetTable can fill it.
                    var existing = gridConfig.GetTable(columns, query, ref dictDB, sortBy);
                    // The query result is passed to rowBatches.AddBatch with a size argument of
                    // 5000.
                    rowBatches.AddBatch(existing, 5000);
                }
            }
            DispatcherObject.BeginInvoke(new Action(OnLoadCompleted));
        }

        /// <summary>
        /// Maps combo indexes 0 to 2 to NoWrap, Wrap and WrapWithOverflow; any other index falls
        /// back to NoWrap.
        /// </summary>
        private System.Windows.TextWrapping ToTextWrapping(int index) {
            switch (index) {
                case 0:
                    return System.Windows.TextWrapping.NoWrap;

                case 1:
                    return System.Windows.TextWrapping.Wrap;

                case 2:
                    return System.Windows.TextWrapping.WrapWithOverflow;
            }

            return System.Windows.TextWrapping.NoWrap;
        }

        private TextAlignment ToTextAlignment(int index) {
            switch (index) {
                case 0:
                    return TextAlignment.Left;

                case 1:
                    return TextAlignment.Center;

                case 2:
                    return TextAlignment.Right;
            }
            // Any index other than 0 to 2 gives Justify, so a fourth combo entry would select it.
            return TextAlignment.Justify;
        }

        /// <summary>
        /// Cases compare against the enum's own numeric values; any other index, including
        /// Stretch's own value, gives Stretch.
        /// </summary>
        private HorizontalAlignment ToHorizontalAlignment(int index) {
            switch (index) {
                case (int)HorizontalAlignment.Left:
                    return HorizontalAlignment.Left;

                case (int)HorizontalAlignment.Center:
                    return HorizontalAlignment.Center;

                case (int)HorizontalAlignment.Right:
                    return HorizontalAlignment.Right;
            }
            return HorizontalAlignment.Stretch;
        }

        /// <summary>
        /// Resolves the filter through the compiled object's screen tags; with no compiled object
        /// or a null value the filter becomes an empty string.
        /// </summary>
        private string GetScreenTagText(string query) {
            string result = string.Empty;
            object filterValue = null;
            if (CompiledObject != null) {
                filterValue = this.CompiledObject.getScreenTagValue(query);
            }
            if (filterValue != null) {
                result = filterValue.ToString();
            }
            return result;
        }

        [OnDeserialized]
        private void initAfterSerialization(StreamingContext sc) {
            // Properties that deserialize as null get defaults: 12-point normal Segoe UI at weight
            // 400, index 0 combos, 20-unit heights, and background loading enabled.
            if (headerFont == null) {
                headerFont = new GFont();
                headerFont.Size = 12;
                headerFont.Style = "Normal";
                headerFont.Weight = 400;
                headerFont.Family = "Segoe UI";
            }

            if (cellFont == null) {
                cellFont = new GFont();
                cellFont.Size = 12;
                cellFont.Style = "Normal";
                cellFont.Weight = 400;
                cellFont.Family = "Segoe UI";
            }

            if (headerTextAlignment == null)
                headerTextAlignment = new GPropCombo() { SelectedIndex = 0 };

            if (cellTextAlignment == null)
                cellTextAlignment = new GPropCombo() { SelectedIndex = 0 };

            if (headerHeight == null)
                headerHeight = new GPropEditDoubleMinMax() { Value = 20 };

            if (cellHeight == null)
                cellHeight = new GPropEditDoubleMinMax() { Value = 20 };

            if (loadDataBackground == null)
                loadDataBackground = new GPropBool() { Value = true };

            InitializeState();

            if (textWrapping == null) {
                textWrapping = new GPropCombo() { SelectedIndex = 0 };

                // Runs only when textWrapping was null. The two alignment combos it reads were
                // already made non-null above.
                if (gridConfig != null) {
                    gridConfig.InitializeColumnsAlign(headerTextAlignment.SelectedIndex, cellTextAlignment.SelectedIndex);
                }
            }

            if (headerWrapping == null) {
                headerWrapping = new GPropCombo() { SelectedIndex = 0 };
            }

            // Called last, once every property it may read has a value.
            UpdateGridColumns();
        }

        public string GetConnItem() {
            // Type 0 uses the audit database from project settings, the same case in which
            // LoadData builds an explicit column list.
            if (Config.Type == 0)
                return ConfigSuite.ProjectSettings.ProjectSettingsHandler.AuditDatabase;

            return Config.ConnectionItem;
        }
    }
}
