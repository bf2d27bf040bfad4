/*
 * Exposes the MultiTagViewer's row operations: moving, counting, adding and removing tag rows,
 * filtering, renumbering and selecting them. Count and the Config accessors read or change the row
 * configuration, and setting Count rebuilds the columns and rows. Add hands property values to
 * ViewerTagManager together with the viewer's expression text. Filter stores the wanted values in
 * cellValues and installs Contains as the grid's item filter, which the grid then calls for each
 * row.
 */
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        public void MoveDown(int position)
        {
            // The position argument is not read; the step of 1 and the grid are passed to
            // ShiftRow.
            ShiftRow(1, dataGrid);
        }

        [System.ComponentModel.BrowsableAttribute(false)]
        public int Count
        {
            get
            {
                // Ensures the grid exists before its items are counted.
                CreateComponent();
                return dataGrid.Items.Count;
            }
            set
            {
                try
                {
                    if (dataGrid == null)
                    {
                        CreateComponent();
                    }
                    // An unchanged count returns before anything is rebuilt.
                    if (Config.Count == value) return;
                    // UseCount is switched on before the columns are refreshed and the count is
                    // stored, and the rows are rebuilt only after Count holds the new value.
                    Config.UseCount = true;
                    RefreshAllColumns();
                    Config.Count = value;
                    RefreshTagRows(isDirty, true, true);
                    // Handlers are registered again because the row set was just rebuilt.
                    RegisterRowHandlers();
                    countApplied = true;
                }
                catch { }
            }
        }

        /// <summary>
        /// Underlying config's Count.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        public int ConfigCount
        {
            get
            {
                // Returns 0 rather than throwing when no config is loaded yet.
                if (config == null) return 0;
                return config.Count;
            }
        }

        /// <summary>
        /// Underlying config's StartIndex.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        public int ConfigStartIndex
        {
            get
            {
                if (config == null) return 0;
                return config.StartIndex;
            }
        }

        /// <summary>
        /// Underlying config's UseCount prop.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        public bool ConfigUseCount
        {
            get
            {
                if (config == null) return false;
                return config.UseCount;
            }
        }

        public void Remove()
        {
            try
            {
                // Errors are logged at Information level, and only when not in runtime mode.
                RemoveSelectedTag(null, null, true);
            }
            catch (Exception ex) { if (!Program.IsRuntime) RuntimeLogger.Log(LogLevel.MessageSeverity.Information, RuntimeSource.System, ex); }
        }


        public void Add(string property, object value)
        {
            // Wraps the single pair in a dictionary so both overloads share one call.
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add(property, value);
            ViewerTagManager.AddTagToDynamicVector(expressionText, properties, true, true);
        }

        public void Add(Dictionary<string, object> properties)
        {
            ViewerTagManager.AddTagToDynamicVector(expressionText, properties, true, true);
        }

        public void Filter(string property, object value)
        {
            // Each call replaces earlier criteria, and a null property or value removes filtering
            // entirely.
            cellValues = new Dictionary<string, object>();
            if (property != null && value != null)
            {
                cellValues.Add(property, value);
                dataGrid.Items.Filter = Contains;
            }
            else
            {
                dataGrid.Items.Filter = null;
            }
        }

        public void Filter(Dictionary<string, object> properties)
        {
            // An empty dictionary still installs Contains, which then accepts every row because
            // there is nothing to fail.
            cellValues = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> p in properties)
            {
                cellValues.Add(p.Key, p.Value);
            }
            dataGrid.Items.Filter = Contains;
        }

        public bool Contains(object de)
        {
            var e = (de as MultiTagViewerRow);
            List<bool> res = new List<bool>();
            foreach (var p in cellValues)
            {
                foreach (var row in e)
                {
                    // Only the first cell whose internal path equals the key is compared, and keys
                    // with no matching cell add no result and so never exclude a row.
                    if (row.Value.MultiTagItem.InternalPath == p.Key)
                    {
                        // The comparison is case-insensitive on string forms. For example, the
                        // criterion "Name" = "abc" matches a cell whose value is "ABC".
                        if (row.Value.Prop.Value.ToString().ToUpper().Equals(p.Value.ToString().ToUpper()))
                        {
                            res.Add(true);
                        }
                        else
                            res.Add(false);
                        break;
                    }
                }
            }
            // A row passes only when none of its comparisons failed.
            foreach (bool r in res)
            {
                if (!r) return false;
            }
            return true;
        }

        public void RefreshIndex()
        {
            try
            {
                if (rows == null) return;

                var obj = rows;
                // Locks the rows list so renumbering does not interleave with other code locking
                // the same list, and each row gets its position as its index.
                lock (obj)
                {
                    for (int n = 0; n < rows.Count; n++)
                    {
                        rows[n].RefreshIndex(n);
                    }
                }
            }
            catch (Exception ex) { if (!Program.IsRuntime) RuntimeLogger.Log(LogLevel.MessageSeverity.Information, RuntimeSource.System, ex); }
        }

        public void UpdateSelectedIndex(int index)
        {
            if (dataGrid == null) return;
            try
            {
                if (index >= 0)
                {
                    // Indexes outside 0 to Count-1 are ignored, leaving the selection unchanged.
                    if (index < dataGrid.Items.Count)
                    {
                        dataGrid.SelectedIndex = index;
                        // Layout is updated first so that ScrollIntoView can find the newly
                        // selected item.
                        dataGrid.UpdateLayout();
                        dataGrid.ScrollIntoView(dataGrid.Items[dataGrid.SelectedIndex]);
                    }
                }
            }
            catch (Exception)
            {
                // On any failure the selection is cleared.
                dataGrid.SelectedIndex = -1;
            }
        }

        public void SetLineBackgroundColor(Brush oBrush)
        {
            dataGrid.RowBackground = oBrush;
        }

        public override System.Windows.Size getDefaultSize()
        {
            return new System.Windows.Size(250, 250);
        }
    }
}
