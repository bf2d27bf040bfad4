/*
 * Builds the columns and row items of a data grid from the dimensions of a tag, producing one
 * binding key per tag element. LoadTagColumns reads the sizes of dimensions 0, 1 and 2 and picks a
 * layout: a scalar gets one cell, a vector one row, a two-dimensional tag a grid, and a
 * three-dimensional tag the grid of a single depth slice. Every column binds to "List[i][1]" of
 * its row item, and each row item is a CellHelper holding the keys for that row. For vectors, a
 * subscribed object also subscribes to the tag's dynamic size, keeping the event in subscriptions
 * keyed by tagProperty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Kernel.Engine;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System.Windows.Data;

namespace Graphics.Objects
{   
    public partial class GMatrixGrid : Objects.AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region private
        private void LoadTagColumns(string tagName)
        {
            // A size of -1 marks a dimension the tag does not have; dimension 0 sets the grid's
            // column count and dimension 1 its row count, despite the variable names.
            int rows = Kernel.Tag.ViewerTagManager.GetTagSize(tagName, 0);
            int columns = Kernel.Tag.ViewerTagManager.GetTagSize(tagName, 1);
            int zSize = Kernel.Tag.ViewerTagManager.GetTagSize(tagName, 2);

            string str_full = Kernel.Tag.ViewerTagManager.GetFullTagName(tagName);
            // Backslashes become forward slashes so every element key built from str_full uses the
            // same separator.
            if (str_full != null && str_full.Contains(@"\"))
            {
                str_full = str_full.Replace(@"\", "/");          
            }

            List<object> keys = new List<object>();
            this.cellItems.Clear();

            // When all three dimensions are absent, the tag is a scalar: one column bound to
            // "List[0][1]" and one row keyed by the plain tag name.
            if (rows == -1 && columns == -1 && zSize == -1)
            {
                this.dataGrid.Columns.Add(new DataGridTextColumn { CanUserSort = false, Header = "0", Binding = new Binding("List[0][1]") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus, NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true } });

                keys.Add(new object[] { TagKey.FormatTagName(str_full), "val0", null });
                this.cellItems.Add(new CellHelper(keys, "0"));
                return;
            }

            if (columns == -1 && zSize == -1)
            {
                if (this.IsSubscribed)
                {
                    IEvent tagSizeEvent = null;
                    // Any earlier size subscription is passed false to Subscribe and dropped from
                    // subscriptions before a new one is made, so a reload does not leave two
                    // events for the size.
                    if (this.tagProperty != null && this.subscriptions.ContainsKey(this.tagProperty))
                    {
                        tagSizeEvent = this.subscriptions[this.tagProperty];
                        this.tagProperty.Subscribe(tagSizeEvent, false, false);
                        this.subscriptions.Remove(this.tagProperty);
                    }

                    this.tagProperty = ViewerTagManager.GetDynamicVectorSize(str_full);
                    if (this.tagProperty != null)
                    {
                        // The asynchronous TagRequest event has this object as handler and the
                        // size property as Info, so size changes come back through this object's
                        // event handling.
                        tagSizeEvent = Engine.CreateEvent(EngEventType.TagRequest, TagEventType.Asynchronous);
                        tagSizeEvent.Handler = this;
                        tagSizeEvent.Info = this.tagProperty;
                        this.tagProperty.Subscribe(tagSizeEvent, true, false);
                        if (!this.subscriptions.ContainsKey(this.tagProperty))
                            this.subscriptions.Add(this.tagProperty, tagSizeEvent);
                    }
                }

                // A vector is shown as one row with one column per element, with keys like
                // "name[2]".
                for (int currentColumns = 0; currentColumns < rows; ++currentColumns)
                {
                    this.dataGrid.Columns.Add(new DataGridTextColumn { CanUserSort = false, Header = currentColumns.ToString(), Binding = new Binding("List[" + currentColumns.ToString() + "][1]") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus, NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true } });

                    string key = str_full + "[" + currentColumns + "]";
                    keys.Add(new object[] { TagKey.FormatTagName(key), "val" + currentColumns.ToString(), null });
                }

                // With a dynamic size property and zero elements, no row item is added, so the
                // grid stays empty.
                if (this.tagProperty == null || rows != 0)
                    this.cellItems.Add(new CellHelper(keys, "0"));
                return;
            }

            if (zSize == -1)
            {
                // For example, sizes 3 and 2 give two rows "0" and "1", each with three cells, and
                // row 1 gets keys "name[0, 1]" through "name[2, 1]"; columns are only created
                // while building row 0.
                for (int currentRows = 0; currentRows < columns; ++currentRows)
                {
                    keys = new List<object>();
                    for (int currentColumns = 0; currentColumns < rows; ++currentColumns)
                    {
                        if (currentRows == 0)
                            this.dataGrid.Columns.Add(new DataGridTextColumn { CanUserSort = false, Header = currentColumns.ToString(), Binding = new Binding("List[" + currentColumns.ToString() + "][1]") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus, NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true } });

                        string key = str_full + "[" + currentColumns + ", " + currentRows + "]";
                        // The value name uses the column index, so the cells of one row get
                        // distinct "valN" names.
                        keys.Add(new object[] { TagKey.FormatTagName(key), "val" + currentColumns.ToString(), null });
                    }

                    this.cellItems.Add(new CellHelper(keys, currentRows.ToString()));
                }
                return;
            }

            // The depth is kept only within 0..zSize-1 and is otherwise reset to 0: with zSize 4,
            // a currentDepth of 2 stays, while 5 or -1 becomes 0; the result is stored back.
            int depth = this.currentDepth < zSize ? (this.currentDepth < 0 ? 0 : this.currentDepth) : 0;
            this.currentDepth = depth;

            for (int currentRows = 0; currentRows < columns; ++currentRows)
            {
                keys = new List<object>();
                for (int currentColumns = 0; currentColumns < rows; ++currentColumns)
                {
                    if (currentRows == 0)
                        this.dataGrid.Columns.Add(new DataGridTextColumn { CanUserSort = false, Header = currentColumns.ToString(), Binding = new Binding("List[" + currentColumns.ToString() + "][1]") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus, NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true } });

                    // Only the chosen depth slice is loaded, since the third index is fixed in
                    // every key.
                    string key = str_full + "[" + currentColumns + ", " + currentRows + ", " + depth + "]";
                    keys.Add(new object[] { TagKey.FormatTagName(key), "val" + currentColumns.ToString(), null });
                }

                this.cellItems.Add(new CellHelper(keys, currentRows.ToString()));
            }
        }
        #endregion
    }
}
