/*
 * Sets the scatter chart's axis ranges from the config values. X and Y bounds are first put in
 * ascending order. If auto scaling is on, or either configured range has zero width, it scans
 * every series' Y values, sets each series' linear dependent axis to that range plus 5% padding,
 * and returns. Otherwise the configured bounds and intervals go onto the linear axes of _chart,
 * and the X axis gets whole-number labels.
 */
#region Using summary

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Controls.DataVisualization.Charting;

#endregion

namespace Graphics.Objects.ChartObjects
{
    /// <summary>
    /// Scatter graph
    /// </summary>
    public partial class GScatterGraph : GAbstractGraph
    {
        /// <summary>
        /// Update the min max values of the axis
        /// </summary>
        public void UpdateLineSeriesMinMaxValues()
        {
            // Bounds are taken in ascending order whatever order they were configured in, e.g.
            // MinAxisX 10 and MaxAxisX 0 give minX 0 and maxX 10.
            double minX;
            double maxX;

            // Determine the new min and max values
            if (Config.MinAxisX.Value > Config.MaxAxisX.Value)
            {
                minX = Config.MaxAxisX.Value;
            }
            else
            {
                minX = Config.MinAxisX.Value;
            }

            if (Config.MinAxisX.Value > Config.MaxAxisX.Value)
            {
                maxX = Config.MinAxisX.Value;
            }
            else
            {
                maxX = Config.MaxAxisX.Value;
            }
            // Y bounds are ordered the same way as X.
            double minY;
            double maxY;

            // Determine the new min and max values
            if (Config.MinAxisY.Value > Config.MaxAxisY.Value)
            {
                minY = Config.MaxAxisY.Value;
            }
            else
            {
                minY = Config.MinAxisY.Value;
            }

            if (Config.MinAxisY.Value > Config.MaxAxisY.Value)
            {
                maxY = Config.MinAxisY.Value;
            }
            else
            {
                maxY = Config.MaxAxisY.Value;
            }

            // Automatic scaling on the values of the series
            if (Config.AutoValueAxis.Value || (minX == maxX) || (minY == maxY))
            {
                // Both start at 0, so the scanned range always includes 0: values 2 to 10 give 0
                // to 10.
                double minLineY = 0;
                double maxLineY = 0;

                bool isCategoryInteger = Config.IsCategoryInteger();

                // _component is either the Chart itself or a ContentControl whose Content is the
                // Chart.
                Chart uiChart;
                if (_component is Chart)
                {
                    uiChart = (Chart)_component;
                }
                else
                {
                    uiChart = (Chart)((ContentControl)_component).Content;
                }

                // Cycle for find the min and max values
                foreach (DataPointSingleSeriesWithAxes lineSeries in uiChart.Series)
                {
                    // With integer categories the items source is read directly as double pairs;
                    // otherwise the points come from ConvertToLabelItems.
                    if (isCategoryInteger)
                    {
                        // Find min and max Y value
                        foreach (var kvp in lineSeries.ItemsSource as ObservableCollection<KeyValuePair<double, double>>)
                        {
                            // Min
                            if (kvp.Value < minLineY)
                            {
                                minLineY = kvp.Value;
                            }

                            // Max
                            if (kvp.Value > maxLineY)
                            {
                                maxLineY = kvp.Value;
                            }
                        }
                    }
                    else
                    {
                        // Find min and max Y value of categories
                        foreach (var kvp in ConvertToLabelItems(lineSeries.ItemsSource))
                        {
                            // Min
                            if (kvp.Value < minLineY)
                            {
                                minLineY = kvp.Value;
                            }

                            // Max
                            if (kvp.Value > maxLineY)
                            {
                                maxLineY = kvp.Value;
                            }
                        }
                    }
                }

                // Set min and max of the Y axis of each series in UI
                foreach (DataPointSingleSeriesWithAxes lineSeries in uiChart.Series)
                {
                    // Only linear dependent axes are changed, and every series gets the same
                    // range.
                    if (lineSeries.ActualDependentRangeAxis is LinearAxis linearAxis)
                    {
                        // Clearing both bounds first means the new minimum is never applied
                        // against the old maximum, so the range is never briefly inverted. Padding
                        // is 5% of the span on each side: 0 to 10 becomes -0.5 to 10.5.
                        linearAxis.Minimum = null;
                        linearAxis.Maximum = null;
                        linearAxis.Minimum = minLineY - ((maxLineY - minLineY) * 0.05);
                        linearAxis.Maximum = maxLineY + ((maxLineY - minLineY) * 0.05);
                    }
                }

                // Returning here means the configured bounds, intervals, label format and grid
                // lines below are not applied in auto mode.
                return;
            }

            // Find axis of UI
            foreach (Axis axis in _chart.ActualAxes)
            {
                // Is a linear Axis
                if (axis is LinearAxis uiLinearAxis)
                {
                    // Y-oriented axes get the Y bounds and any other orientation gets the X
                    // bounds. A configured interval of 0 or less falls back to a fifth of the
                    // span, e.g. 0 to 50 gives 10.
                    if (uiLinearAxis.Orientation == AxisOrientation.Y)
                    {
                        // Set min and max values if changed
                        if ((uiLinearAxis.Minimum != minY) || (uiLinearAxis.Maximum != maxY))
                        {
                            // The bounds are only reset when they differ; a null bound always
                            // counts as different.
                            uiLinearAxis.Minimum = null;
                            uiLinearAxis.Maximum = null;
                            uiLinearAxis.Minimum = minY;
                            uiLinearAxis.Maximum = maxY;
                        }

                        // Set interval task
                        uiLinearAxis.Interval = (Config.IntervalAxisY.Value <= 0) ? (maxY - minY) * 0.2 : Config.IntervalAxisY.Value;
                    }
                    else
                    {
                        // Set min and max values if changed
                        if ((uiLinearAxis.Minimum != minX) || (uiLinearAxis.Maximum != maxX))
                        {
                            // Clearing both bounds first keeps the axis from briefly holding a
                            // minimum above its maximum.
                            uiLinearAxis.Minimum = null;
                            uiLinearAxis.Maximum = null;
                            uiLinearAxis.Minimum = minX;
                            uiLinearAxis.Maximum = maxX;
                        }

                        // Set interval task
                        uiLinearAxis.Interval = (Config.IntervalAxisX.Value <= 0) ? (maxX - minX) * 0.2 : Config.IntervalAxisX.Value;

                        // X labels use the format "{0:0}", so they show whole numbers, e.g. 1.6
                        // appears as 2.
                        Style style = new Style(typeof(AxisLabel));
                        style.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0}"));
                        uiLinearAxis.AxisLabelStyle = style;
                    }

                    // Grid lines are turned on for each linear axis, on X and Y alike.
                    uiLinearAxis.ShowGridLines = true;
                }
            }
        }
    }
}
