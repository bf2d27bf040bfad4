/*
 * Private helpers for the multi-tag viewer. They find the grid cell that shows a row item, derive
 * a short vector name from the sampled dynamic tag, resolve the dynamic vector in remote mode,
 * subscribe rows to their tags, and rebind the data grid. SubscribeRows refreshes the row set
 * before subscribing under a lock. ReloadRows runs that subscription and then hands the reload to
 * the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Drawing;
using System.Drawing.Design;
using System.Threading;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Input;
using ConfigSuite.AttributeHelper;
using Graphics.Objects;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using System.Timers;
using ConfigSuite.RuntimeConfiguration;

namespace Graphics.Objects
{
    #region MultiTag viewer class

    /// <summary>
    /// MultiTag viewer
    /// </summary>
    public partial class MultiTagViewer: AbstractObjectWithItems, Kernel.Tag.IEventHandler, ICloneable, INumberOfDecimals

    {
        #region Private methods

        /// <summary>
        /// Maps an item wrapper to its visual cell. The row comes from the item's Index, and the
        /// column is the item's position in that row's enumeration. Returns null when the row
        /// container or its cells presenter is not available.
        /// </summary>
        private DataGridCell FindRowCell(MultiTagViewerRowItemWrapper item)
        {
            DataGridCell cell = null;
            MultiTagViewerRow mtgViewerRow = dataGrid.Items[item.Index] as MultiTagViewerRow;
            DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(mtgViewerRow);
            // Starts at -1 so that the first enumerated item gives column 0.
            int columnIndex = -1;

            // Reset rewinds the row's own enumerator so the walk always begins at the first item.
            mtgViewerRow.Reset();
            while (mtgViewerRow.MoveNext())
            {
                columnIndex++;
                KeyValuePair<Guid, MultiTagViewerRowItemWrapper> itemWrapper = mtgViewerRow.Current;
                if (itemWrapper.Value == item)
                    break;
            }

            if (row != null && columnIndex >= 0)
            {
                var cellsPresenter = WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);
                // If the presenter is not yet in the visual tree, UpdateLayout forces a layout
                // pass and the lookup is tried once more.
                if (cellsPresenter == null)
                {
                    dataGrid.UpdateLayout();
                    cellsPresenter = WPFHelpers.WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);
                }
                if (cellsPresenter != null)
                {
                    cell = cellsPresenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
                }
            }
            return cell;
        }

        private string GetVectorName()
        {
            string name = "";
            if (dynamicTags != null)
            {
                ITypeString typeString = dynamicTags.getSample();
                if (typeString is ITag)
                {
                    name = ((ITag)dynamicTags.getSample()).Name.ValueString;
                }
                else if (typeString is TagManager)
                {
                    name = ((TagManager)dynamicTags.getSample()).Name;
                }
                else
                {
                    name = "";
                }

                // A '/' or '[' at index 0 counts as absent because of the > 0 tests. For example,
                // "Plant/Line1/Temps[3]" gives start 12 and length 17 - 12 = 5, so the name is
                // "Temps".
                int start = name.LastIndexOf('/') > 0 ? name.LastIndexOf('/') + 1 : 0;
                int length = name.IndexOf('[') > 0 ? name.IndexOf('[') - start : name.Length - start;
                name = name.Substring(start, length);
            }
            return name;
        }

        private void ResolveVector(ref DynamicVector d)
        {
            string vectorFullName;

            // Outside remote mode, both d and dynamicTags are left unchanged.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRemote)
            {
                return;
            }

            vectorFullName = TagManager.GetVectorFullName(dynamicTags);

            // The shared cache is keyed by upper-cased full names. A hit replaces both the ref
            // argument and the dynamicTags field.
            if (TagManager.m_dDynVectors.ContainsKey(vectorFullName.ToUpper()))
            {
                d = dynamicTags = TagManager.m_dDynVectors[vectorFullName.ToUpper()];
            }
            else
            {
                GeneralTagEnumerator enumerator = null;
                // Adds the '@' prefix only when the name does not already start with it.
                if (vectorFullName.StartsWith("@"))
                    enumerator = new GeneralTagEnumerator(vectorFullName, null);
                else
                    enumerator = new GeneralTagEnumerator(string.Concat("@", vectorFullName), null);

                if (enumerator.MoveNext())
                {
                    var result = enumerator.Current.ErrorCode;
                    // Assigns only when the error key equals the enum's default value. Otherwise d
                    // and dynamicTags keep their values, and an `as` cast that does not match
                    // yields null.
                    if (result.Key == default(EnumTagStringErrors))
                    {
                        d = dynamicTags = enumerator.FindTag(enumerator.Current) as DynamicVector;
                    }
                }
                enumerator.Dispose();
                enumerator = null;
            }
        }

        private void SubscribeRows()
        {
            bool locked = false;

            try
            {
                if (!RefreshTagRows(isLegacyMode, true, true))
                    return;

                // The lock object is captured in a local so that Monitor.Exit releases the same
                // instance that was entered.
                var lockedRows = rows;

                //multitag viewer must subscribe to the individual tags
                try
                {
                    // Enter sets locked only once the lock is held, so the finally exits only in
                    // that case.
                    Monitor.Enter(lockedRows, ref locked);

                    IEnumerator<MultiTagViewerRow> enumerator = rows.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            MultiTagViewerRow row = enumerator.Current;

                            row.subscribe(_engine, true);

                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                            enumerator.Dispose();
                    }
                }
                finally
                {
                    if (locked)
                        Monitor.Exit(lockedRows);
                }
            }
            catch
            {
                // Any exception from refreshing or subscribing ends the method without a signal to
                // the caller.
                return;
            }

        }

        private void RefreshItemsSource()
        {
            // Does nothing after disposal or while there are no rows.
            if (Disposed)
                return;

            if (rows == null)
                return;

            // Columns are rebuilt first, then the rows are bound, then row handlers are
            // registered. The adorner is hidden once the data is shown.
            RefreshAllColumns();
            dataGrid.ItemsSource = rows;
            RegisterRowHandlers();

            if (adorner != null)
                adorner.IsAdornerVisible = false;
        }

        private void ReloadRows(string message)
        {
            SubscribeRows();
            // Send priority puts this ahead of other queued dispatcher work. Invoke blocks until
            // the parameterless ReloadRows finishes on the dispatcher thread.
            dispatcher.Invoke(new Action(ReloadRows), DispatcherPriority.Send);
        }
        #endregion
    }

    #endregion
}
