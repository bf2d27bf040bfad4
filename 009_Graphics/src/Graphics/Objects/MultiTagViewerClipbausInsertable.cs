/*
 * Pushes the values at one column position into the image cells of the data grid, one row at a
 * time. Each row object is walked as an enumerator of values, so the value for the column is
 * reached by resetting it and stepping forward. The matching visual row, its cells presenter, the
 * cell and then its Image are looked up in turn, and any step that finds nothing skips that row.
 */
using MockHelper = WPFHelpers.MockHelper;
using ConfigSuite;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xaml;
using WPFHelpers;
using WPFHelpers.Controls;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Numerics;
using Newtonsoft.Json;
using System.Windows.Markup;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Private Methods

        #region UpdateCellImage

        /// <summary>
        /// Refreshes the Image in column index of every generated row. A null item means no update.
        /// </summary>
        private void UpdateCellImage(GItemImage item, int index)
        {
            if (item == null)
                return;

            // The enumerator is declared outside the try so the finally block can dispose it even
            // when the loop throws.
            IEnumerator<MultiTagViewerRow> enumerator = default;
            // The whole walk over rows runs while holding the lock on rows.
            lock (rows)
            {
                try
                {
                    enumerator = rows.GetEnumerator();
                    {
                        while (enumerator.MoveNext())
                        {
                            var element = enumerator.Current;

                            // Reset and then index + 1 calls to MoveNext leave Current on position
                            // index. For index 2 it steps three times and lands on the third
                            // value.
                            element.Reset();
                            for (int j = 0; j <= index; ++j)
                                element.MoveNext();

                            // WPF returns null for a row with no generated container, so that row
                            // is skipped.
                            var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(element);

                            if (row == null)
                                continue;

                            var presenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);

                            if (presenter == null)
                            {
                                // HACK: In some situations (during start in some cases) UpdateLayout() must be called before FindVisualChilds are used! 
                                dataGrid.UpdateLayout();

                                presenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);
                            }

                            if (presenter != null)
                            {
                                // The cell is found by the same index that picked the value.
                                var cell = MockHelper.Mock.ContainerFromIndex(presenter.ItemContainerGenerator, index, true) as DataGridCell;

                                if (cell != null)
                                {
                                    // The image is only replaced when the item's dynamic
                                    // expression has a logical expression.
                                    if (item.DynamicImages.DynamicExpression.LogicalExpr != null)
                                    {
                                        var image = WPFHelper.FindVisualChild<Image>(cell);
                                        if (image != null)
                                            image.Source = element.Current.Value.ConvertToImageSource();
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                        enumerator.Dispose();
                }
            }
        }

        #endregion

        #endregion
    }
}
