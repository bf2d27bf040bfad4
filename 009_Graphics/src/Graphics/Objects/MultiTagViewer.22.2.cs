/*
 * Walks a tag tree to collect into tagPaths the values that feed the viewer's columns, then
 * subscribes every row cell to the engine and wires its change, text-box and cell-lookup
 * callbacks. Recursive calls pass subscribeRows as false, so only the outermost WalkTags call
 * subscribes rows. The grid's ItemsSource is detached during the walk and set back to rows at the
 * end. The hasUpdate flag is shared by reference through the recursion, so once any vector or
 * manager resolves to columns, later managers skip their dynamic-binding lookup.
 * HandleUpdateTextBox is a row-wrapper callback that passes a text update to InsertItemInRange for
 * the grid's current column.
 */
using System;
using System.Collections.Generic;
using System.Xaml;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System.Printing;
using WPFHelpers.Collections;
using ConfigSuite.AttributeHelper;
using Kernel.Engine;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
using System.Windows;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Records in tagPaths, keyed by GetHashCode, each value that maps to a column. It then
        /// subscribes every cell (outermost call only) and rebinds the grid. It recurses into
        /// vectors and TagManagers, and b carries the nearest enclosing manager down for nested
        /// column paths.
        /// </summary>
        private void WalkTags(ITypeString a, ITypeString b, ref bool hasUpdate, bool subscribeRows = true)
        {
            // Detaching the source keeps the grid from reacting while tagPaths and rows change
            // during the walk; the last line of the method reattaches rows.
            dataGrid.ItemsSource = null;

            if (a is AbstractVector arrayA)
            {
                // An empty dynamic vector that is not yet subscribed has no elements to walk, so
                // its sample is recorded instead, with null indices.
                if (a is DynamicVector dynamicA && !IsSubscribed && dynamicA.Count == 0)
                {
                    hasUpdate = TryResolveColumnIndices(a, new int[3]);

                    ITypeString sample = dynamicA.getSample();
                    if (!tagPaths.ContainsKey(sample.GetHashCode()))
                        tagPaths.Add(sample.GetHashCode(), new KeyValuePair<ITypeString, int[]>(sample, null));
                }
                else
                {
                    var count = 0;

                    arrayA.Reset();
                    while (arrayA.MoveNext())
                    {
                        ITypeString a0 = arrayA.Current;

                        // Outside runtime the loop breaks at the seventh element, because count is
                        // checked before it is incremented, so six elements (nulls included) are
                        // processed.
                        if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime && count > 5)
                            break;

                        count++;

                        if (a0 == null)
                            continue;

                        if (a0 is TagManager)
                        {
                            // b keeps the outermost manager already found; only when none is known
                            // does the nested manager become the one carried down.
                            WalkTags(a0, b is TagManager ? b : a0, ref hasUpdate, false);
                        }
                        else if (TryResolveColumnIndices(a0, new int[3]) && !tagPaths.ContainsKey(a0.GetHashCode()))
                        {
                            tagPaths.Add(a0.GetHashCode(), new KeyValuePair<ITypeString, int[]>(a0, null));
                        }
                    }
                }
            }
            else if (a is TagManager manager)
            {
                var indices = new int[3];

                for (var i = 0; i < manager.Tags.Count; i++)
                {
                    ITypeString x = manager.Tags[i] as ITypeString;

                    if (x is AbstractVector vectorX)
                    {
                        // A vector whose sample is a manager is carried down as b for its own
                        // elements; other vectors inherit the current b.
                        WalkTags(x, vectorX.getSample() is TagManager ? x : b, ref hasUpdate, false);

                        // The same indices array is reused for every child, and hasUpdate stays
                        // true after the first vector that resolves.
                        if (!hasUpdate)
                            hasUpdate = TryResolveColumnIndices(x, indices);
                    }
                    else if (x is TagManager)
                    {
                        WalkTags(x, b is TagManager ? b : x, ref hasUpdate, false);
                    }
                    else if (x is ITag)
                    {
                        WalkTags(x, b, ref hasUpdate, false);
                    }
                }

                // Only when no child vector resolved does the manager look up its dynamically
                // bound vector by path and record each non-null element.
                if (!hasUpdate && TryResolveColumnIndices(a, indices))
                {
                    var path = "";
                    if (HasDynamicTagBinding(a, ref path) && manager.Get(path) is DynamicVector dynamicTags)
                    {
                        dynamicTags.Reset();
                        while (dynamicTags.MoveNext())
                        {
                            ITypeString current = dynamicTags.Current;
                            if (current != null && !tagPaths.ContainsKey(current.GetHashCode()))
                                tagPaths.Add(current.GetHashCode(), new KeyValuePair<ITypeString, int[]>(current, null));
                        }
                    }
                }
            }
            else
            {
                var indices = new int[3];

                if (TryResolveColumnIndices(a, indices))
                {
                    // With a first column path that has no dot, the leaf itself is keyed; with a
                    // dotted path the leaf is kept only when b is a registered manager, otherwise
                    // b is recorded under its own hash.
                    if (!Config.ColumnsFields[0].Path.Contains("."))
                    {
                        tagPaths.Add(a.GetHashCode(), new KeyValuePair<ITypeString, int[]>(a, indices));
                    }
                    else if (b is TagManager managerB && TagManager.Managers.ContainsValue(managerB))
                    {
                        if (!tagPaths.ContainsKey(a.GetHashCode()))
                            tagPaths.Add(a.GetHashCode(), new KeyValuePair<ITypeString, int[]>(a, indices));
                    }
                    else if (!tagPaths.ContainsKey(b.GetHashCode()))
                    {
                        tagPaths.Add(b.GetHashCode(), new KeyValuePair<ITypeString, int[]>(b, indices));
                    }
                }
            }

            // Recursive calls pass false, so subscription happens once, after the whole tree has
            // been walked.
            if (subscribeRows)
            lock (rows)
            {
                foreach (MultiTagViewerRow multiTagViewerRow in rows)
                {
                    multiTagViewerRow.Reset();
                    while (multiTagViewerRow.MoveNext())
                    {
                        MultiTagViewerItem multiTagItem = multiTagViewerRow.Current.Value.MultiTagItem;
                        // The column id is the item's position in ColumnsFields as a string, and
                        // the row number is offset by StartIndex; for example, row 2 with
                        // StartIndex 1 subscribes as 3.
                        SubscribeTag(_engine, true, multiTagItem, this, config.ColumnsFields.IndexOf(multiTagItem).ToString(), rows.IndexOf(multiTagViewerRow) + Config.StartIndex);

                        MultiTagViewerRowItemWrapper multiTagViewerRowItemWrapper = multiTagViewerRow.Current.Value;
                        multiTagViewerRowItemWrapper.RegisterOnPropertyChanged(OnSourcePropertyChanged);
                        multiTagViewerRowItemWrapper.RegisterOnUpdateTextBoxEvent(HandleUpdateTextBox);
                        multiTagViewerRowItemWrapper.RegisterOnGetGridCellEvent(GetWrapperCell);
                    }
                }
            }

            dataGrid.ItemsSource = rows;
        }

        private void HandleUpdateTextBox(MultiTagViewerRowItemWrapper multiTagViewerRowItemWrapper)
        {
            // The current cell is read first because its column's display index picks the target
            // column for the insert.
            var currentRow = dataGrid.CurrentCell;


            // An index past the item count skips this check and still inserts, while an in-range
            // index holding anything other than a MultiTagViewerRow ends the call.
            if (dataGrid.Items.Count > multiTagViewerRowItemWrapper.Index)
            {
                if (dataGrid.Items[multiTagViewerRowItemWrapper.Index] is not MultiTagViewerRow)
                    return;
            }

            // The graphic object is cast with as, so one that is not a GItemText is passed as
            // null.
            InsertItemInRange((multiTagViewerRowItemWrapper.MultiTagItem.GraphicObject as GItemText), currentRow.Column.DisplayIndex, multiTagViewerRowItemWrapper.Index);
        }
    }
}
