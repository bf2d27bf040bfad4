/*
 * Builds a data grid's columns and row items for a tag that may be a scalar, a vector, a
 * two-dimensional matrix or one slice of a three-dimensional one. The sizes reported for
 * dimensions 0, 1 and 2 pick the layout. Each row is a CellHelper holding one object array per
 * column: the formatted element tag name, a "val" key and a null. Each column binds two-way to the
 * second entry of the array at its own index. For vectors the method may also swap the
 * subscription kept in tagProperty and subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Engine;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Methods
        private void BindTagGrid(string tagName)
        {
            int cols, rows, depth;
            string fullTagName, path;
            List<object> lst;
            IEvent ev;
            // A size of -1 marks a dimension as absent. Which of the three are absent decides the
            // branch taken below.
            cols = ResolveTagSize(tagName, 0);
            rows = ResolveTagSize(tagName, 1);
            depth = ResolveTagSize(tagName, 2);
            fullTagName = ViewerTagManager.GetFullTagName(tagName);
            // Backslashes in the resolved name become forward slashes before element paths are
            // built from it.
            if (fullTagName != null && fullTagName.Contains("\\"))
                fullTagName = fullTagName.Replace("\\", "/");
            lst = new List<object>();
            // Only the row items are cleared here, so rows from an earlier binding are not kept.
            cellItems.Clear();

            // No dimensions at all: one column and one row bound to the whole tag under the key
            // "val0".
            if (cols == -1 && rows == -1 && depth == -1)
            {
                dataGrid.Columns.Add(new DataGridTextColumn { CanUserSort = false, Header = "0", Binding = new Binding("List[0][1]") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus, NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true } });
                lst.Add(new object[] { TagKey.FormatTagName(fullTagName), "val0", null });
                cellItems.Add(new CellHelper(lst, "0"));
                return;
            }

            if (rows == -1 && depth == -1)
            {
                if (IsSubscribed)
                {
                    ev = null;
                    // The previous size property's event is subscribed again with false before
                    // tagProperty is replaced.
                    if (tagProperty != null && subscriptions.ContainsKey(tagProperty))
                    {
                        ev = subscriptions[tagProperty];
                        tagProperty.Subscribe(ev, false, false);
                        subscriptions.Remove(tagProperty);
                    }

                    tagProperty = ViewerTagManager.GetDynamicVectorSize(fullTagName);
                    if (tagProperty != null)
                    {
                        // A PROPERTIESCHANGED event with this object as handler is raised when the
                        // vector's size property changes.
                        ev = Engine.CreateEvent(EngEventType.Scada, TagEventType.PROPERTIESCHANGED);
                        ev.Handler = this;
                        ev.Info = tagProperty;
                        tagProperty.Subscribe(ev, true, false);
                        // The guard keeps one event per size property in the dictionary.
                        if (!subscriptions.ContainsKey(tagProperty))
                            subscriptions.Add(tagProperty, ev);
                    }
                }

                for (int i = 0; i < cols; i++)
                {
                    dataGrid.Columns.Add(new DataGridTextColumn { CanUserSort = false, Header = i.ToString(), Binding = new Binding("List[" + i.ToString() + "][1]") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus, NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true } });
                    // For a tag T, element 2 gets the path "T[2]".
                    path = fullTagName + "[" + i.ToString() + "]";
                    lst.Add(new object[] { TagKey.FormatTagName(path), "val" + i.ToString(), null });
                }

                // A vector that has a size property but zero length gets no row at all.
                if (tagProperty != null && cols == 0)
                    return;
                cellItems.Add(new CellHelper(lst, "0"));
                return;
            }

            if (depth != -1)
            {
                // The slice shown is currentIndex if it lies in [0, depth), else 0. With depth 4
                // and currentIndex 5 this gives slice 0. The result is written back to
                // currentIndex.
                depth = currentIndex < depth && currentIndex >= 0 ? currentIndex : 0;
                currentIndex = depth;
                for (int i = 0; i < rows; i++)
                {
                    lst = new List<object>();
                    for (int k = 0; k < cols; k++)
                    {
                        // Columns are created only while building row 0, so a size of zero rows
                        // leaves no columns.
                        if (i == 0)
                            dataGrid.Columns.Add(new DataGridTextColumn { CanUserSort = false, Header = k.ToString(), Binding = new Binding("List[" + k.ToString() + "][1]") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus, NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true } });
                        // Indices run column, row, slice: column 1 of row 0 on slice 2 gives "T[1,
                        // 0, 2]".
                        path = fullTagName + "[" + k.ToString() + ", " + i.ToString() + ", " + depth.ToString() + "]";
                        lst.Add(new object[] { TagKey.FormatTagName(path), "val" + k.ToString(), null });
                    }

                    cellItems.Add(new CellHelper(lst, i.ToString()));
                }

                return;
            }

            for (int i = 0; i < rows; i++)
            {
                lst = new List<object>();
                for (int k = 0; k < cols; k++)
                {
                    if (i == 0)
                        dataGrid.Columns.Add(new DataGridTextColumn { CanUserSort = false, Header = k.ToString(), Binding = new Binding("List[" + k.ToString() + "][1]") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus, NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true } });
                    // Same order without a slice: with 3 columns and 2 rows, row 1 holds "T[0,
                    // 1]", "T[1, 1]" and "T[2, 1]".
                    path = fullTagName + "[" + k.ToString() + ", " + i.ToString() + "]";
                    lst.Add(new object[] { TagKey.FormatTagName(path), "val" + k.ToString(), null });
                }

                cellItems.Add(new CellHelper(lst, i.ToString()));
            }
        }
        #endregion
    }
}
