using System;
using System.Windows.Controls;
using System.Collections.Generic;
using Kernel.Tag;
using Kernel.Messages;
using Kernel.Helpers;
using System.ComponentModel;
using ConfigSuite;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        private void MoveSelectedItem(int rows, DataGrid dataGrid)
        {
            if (dataGrid.SelectedIndex == -1)
                return;

            lock (this.rows)
            {
                int selectedIndex = 0;
                if (rows >= 0)
                    selectedIndex = dataGrid.Items.Count - 1;

                // Scan against the move direction: from the end when moving down, from the start
                // when moving up. The moved row then lands on an index already passed, so it is
                // not met and moved again in the same call.
                while (rows < 0 ? selectedIndex < dataGrid.Items.Count : selectedIndex > -1)
                {
                    if (dataGrid.Items[selectedIndex] == dataGrid.SelectedItem)
                    {
                        // The first row cannot move up and the last cannot move down; either case
                        // leaves the order unchanged.
                        bool moveRow = false;
                        if (rows > 0)
                        {
                            if (selectedIndex < dataGrid.Items.Count - 1)
                                moveRow = true;
                        }

                        if (rows < 0)
                        {
                            if (selectedIndex > 0)
                                moveRow = true;
                        }

                        if (moveRow)
                        {
                            int neighbourIndex = rows > 0 ? selectedIndex + 1 : selectedIndex - 1;
                            // If the neighbour is the same object as the selection, the swap is
                            // skipped but the indexes are still saved.
                            if (dataGrid.Items[neighbourIndex] != dataGrid.SelectedItem)
                            {
                                RefreshAllColumns();
                                this.dataGrid.BeginInit();
                                // The grid is unbound while rows are reordered, then rebound.
                                // Items positions are used as indexes into rows, so both must
                                // share one order.
                                this.dataGrid.ItemsSource = null;
                                MultiTagViewerRow row = this.rows[selectedIndex];
                                this.rows.RemoveAt(selectedIndex);
                                // With rows at ±1, the row shifts one place, e.g. index 3 moving
                                // down goes to 4.
                                this.rows.Insert(selectedIndex + rows, row);
                                this.dataGrid.ItemsSource = this.rows;
                                this.dataGrid.EndInit();
                                RegisterRowHandlers();
                            }

                            SaveRowIndexes();
                        }
                    }

                    // rows is ±1, so this steps one index opposite to the move.
                    selectedIndex -= rows;
                }
            }
        }

        public void MoveUp(int position)
        {
            MoveSelectedItem(-1, dataGrid);
        }

#if false // repeat of MultiTagViewer.12.2.cs
        public void MoveDown(int position)
        {
            MoveSelectedItem(+1, dataGrid);
        }

        [Browsable(false)]
        public int Count
        {
            get
            {
                if (dataGrid != null)
                    return dataGrid.Items.Count;
                else
                {
                    CreateComponent();
                    return dataGrid.Items.Count;
                }
            }
            set
            {
                try
                {
                    if (dataGrid == null)
                        CreateComponent();

                    // This runs only when the value changes. UseCount is set before refreshing,
                    // and Count is set before the rows are rebuilt, so the new count applies.
                    if (Config.Count != value)
                    {
                        Config.UseCount = true;
                        RefreshAllColumns();
                        Config.Count = value;
                        RefreshTagRows(isLegacyMode, true, true);
                        RegisterRowHandlers();
                        isUpdating = true;
                    }
                }
                catch
                {
                }
            }
        }

        [Browsable(false)]
        public int ConfigCount
        {
            get
            {
                if (this.config == null)
                    return 0;

                return this.config.Count;
            }
        }

        [Browsable(false)]
        public int ConfigStartIndex
        {
            get
            {
                if (this.config == null)
                    return 0;

                return this.config.StartIndex;
            }
        }

        [Browsable(false)]
        public bool ConfigUseCount
        {
            get
            {
                if (this.config == null)
                    return false;

                return this.config.UseCount;
            }
        }


        public void Remove()
        {
            try
            {
                RemoveSelectedTag(null, null, true);
            }
            catch (Exception ex)
            {
                if (RuntimeConfiguration.Program.IsRuntime)
                    RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.MESSAGE_ERROR, RuntimeSource.NATIVE, ex);
            }
        }

        public void Add(string property, object value)
        {
            Dictionary<string, object> newTag = new Dictionary<string, object>();
            newTag.Add(property, value);
            ViewerTagManager.AddTagToDynamicVector(dynamicVectorName, newTag, true, true);
        }

        public void Add(Dictionary<string, object> properties)
        {
            ViewerTagManager.AddTagToDynamicVector(dynamicVectorName, properties, true, true);
        }

        public void Filter(string property, object value)
        {
            // Each call replaces the previous criteria. A null property or value removes
            // filtering.
            filterProperties = new Dictionary<string, object>();

            if (property == null || value == null)
            {
                dataGrid.Items.Filter = null;
                return;
            }

            filterProperties.Add(property, value);
            dataGrid.Items.Filter = Contains;
        }

        public void Filter(Dictionary<string, object> properties)
        {
            filterProperties = new Dictionary<string, object>();
            // Entries are copied, so later edits to the caller's dictionary do not change the
            // filter. properties must not be null.
            foreach (var property in properties)
            {
                filterProperties.Add(property.Key, property.Value);
            }
            dataGrid.Items.Filter = Contains;
        }
#endif
    }
}
