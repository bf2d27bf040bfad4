/*
 * Manages the column layout and visibility of the viewer's data grid. FitLastColumnToWidth
 * stretches a last column with an empty header to fill leftover grid width, using the fields
 * cellHeight and cellWidth as running sums that it resets before returning; a grid whose last
 * column has a header goes to ComputeTotalWidth instead. SetColumnVisibility and IsColumnVisible
 * ignore out-of-range indexes. After showing a column SetColumnVisibility calls UpdateRowHandlers,
 * and after collapsing one it calls RefreshColumn.
 */
namespace Graphics.Objects
{
    using System;
    using ConfigSuite;
    using ConfigSuite.AttributeHelper;
    using ConfigSuite.ProjectSettings;
    using Kernel;
    using Kernel.Messages;
    using System.Windows;
    using System.Windows.Controls;
    using Kernel.Tag;
    using System.Linq;
    using Kernel.Helpers;
    using ConfigSuite.RuntimeConfiguration;
    using WPFHelpers;
    using WPFHelpers.Controls;
    using Graphics.Objects.Properties;

    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable,
        IEventHandler, INumberOfDecimals
    {
        private void FitLastColumnToWidth()
        {
            try
            {
                if (dataGrid != null)
                {
                    // An empty Columns collection gives -1 here, so nothing is fitted and the sums
                    // are not touched.
                    if (dataGrid.Columns.Count - 1 < 0)
                        return;

                    DataGridColumn column = dataGrid.Columns[dataGrid.Columns.Count - 1];

                    var border = WPFHelper.FindVisualChild<Border>(dataGrid);

                    if (column != null && column.Header.ToString() == string.Empty)
                    {
                        // The last column is left out of the sums: visible widths accumulate in
                        // cellHeight and non-visible widths in cellWidth.
                        for (var i = 0; i < dataGrid.Columns.Count - 1; i++)
                        {
                            if (dataGrid.Columns[i].Visibility == Visibility.Visible)
                            {
                                cellHeight += dataGrid.Columns[i].Width.Value;
                            }
                            else
                            {
                                cellWidth += dataGrid.Columns[i].Width.Value;
                            }
                        }

                        if (border != null)
                        {
                            // Example: with ActualWidth 500, visible widths 300, non-visible
                            // widths 50 and a border DesiredSize.Height of 20, the result is 500 -
                            // 300 + 50 - 20 = 230.
                            var desiredWitdh = (dataGrid.ActualWidth - cellHeight + cellWidth) - border.DesiredSize.Height;
                            // A zero or negative result keeps the column's current width.
                            if (desiredWitdh > 0)
                            {
                                dataGrid.Columns[dataGrid.Columns.Count - 1].Width = new DataGridLength(desiredWitdh);
                            }
                        }
                    }
                    else
                    {
                        ComputeTotalWidth();
                    }

                    // The sums are cleared so the next call starts from zero.
                    cellHeight = 0;
                    cellWidth = 0;
                }
            }
            catch (Exception ex)
            {
                // The error is always logged, but it is rethrown only when running in runtime
                // mode; otherwise it is swallowed.
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Graphics, ex);

                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    throw;
                }
            }
        }

        public void SetColumnVisibility(int index, bool isVisible)
        {
            // Negative or too-large indexes return without changing anything.
            if (index < 0)
                return;

            if (index >= dataGrid.Columns.Count)
                return;

            if (isVisible)
            {
                dataGrid.Columns[index].Visibility = Visibility.Visible;
                UpdateRowHandlers(index);
            }
            else
            {
                dataGrid.Columns[index].Visibility = Visibility.Collapsed;
                RefreshColumn(index);
            }
        }

        public bool IsColumnVisible(int index)
        {
            if (index < 0)
                return false;

            // An out-of-range index reports false instead of throwing.
            if (index >= dataGrid.Columns.Count)
                return false;

                // Both Hidden and Collapsed count as not visible.
                return dataGrid.Columns[index].Visibility == Visibility.Visible;
        }
    }
}
