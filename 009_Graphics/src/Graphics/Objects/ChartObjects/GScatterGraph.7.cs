/*
 * Sets the minimum, maximum and tick interval of the scatter chart's linear axes, either from the
 * configured bounds or from the data in the plotted series. When automatic scaling is on, or a
 * configured axis has equal bounds, it scans every series and takes the smallest and largest
 * numeric keys (X) and values (Y). ComputeTickStep then adjusts each range and its step. A final
 * pass over the chart's actual axes applies these results, or the configured values, to each Y and
 * X linear axis. Nothing is changed when historical data is configured.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using ConfigSuite;

namespace Graphics.Objects.ChartObjects
{
    public partial class GScatterGraph : GAbstractGraph
    {
        #region Methodes
        /// <summary>
        /// Meant to be called after series data changes, so the axes follow the current points.
        /// </summary>
        public void UpdateSeriesMinMaxValues()
        {
            // Null means no numeric point has been seen yet, so the first parsed value always wins
            // the comparisons below, because a lifted comparison against null is false.
            double? xMin = null, xMax = null, yMin = null, yMax = null;
            // Step used for an automatic axis if ComputeTickStep leaves it unchanged.
            double xInterval = 1, yInterval = 1;
            // Largest point count of any single series, passed to ComputeTickStep as a hint for
            // the range and step.
            int itemsCount = 0;

            if (Config.HistoricalData.Value)
                return;

            // The chart is either the component itself or the content of a ContentControl wrapping
            // it.
            Chart chart = _component is Chart ? (Chart)_component : (Chart)((ContentControl)_component).Content;

            // The scan runs when either axis needs data-driven bounds, so both X and Y extremes
            // are collected even if only one axis uses them.
            if (Config.AutoValueAxis.Value
                || Config.MinAxisX.Value == Config.MaxAxisX.Value
                || Config.MinAxisY.Value == Config.MaxAxisY.Value)
            {
                foreach (DataPointSingleSeriesWithAxes series in chart.Series)
                {
                    // Three item-source shapes are handled. Sources of any other type add nothing
                    // to the extremes.
                    if (series.ItemsSource is ObservableCollection<KeyValuePair<object, object>> PairList)
                    {
                        foreach (KeyValuePair<object, object> pair in PairList)
                        {
                            // Keys and values are parsed from their text, so a non-numeric key
                            // such as a category name is skipped for X while its value still
                            // counts for Y.
                            if (double.TryParse(pair.Value.ToString(), out double objectValue))
                            {
                                if (objectValue < yMin || yMin == null)
                                    yMin = objectValue;
                                if (objectValue > yMax || yMax == null)
                                    yMax = objectValue;
                            }
                            if (double.TryParse(pair.Key.ToString(), out double objectKey))
                            {
                                if (objectKey < xMin || xMin == null)
                                    xMin = objectKey;
                                if (objectKey > xMax || xMax == null)
                                    xMax = objectKey;
                            }
                            // Raising the count inside the item loop gives the size of the largest
                            // series, for example 12 when series hold 5 and 12 points. An empty
                            // series never enters the loop and adds nothing.
                            if (PairList.Count > itemsCount)
                                itemsCount = PairList.Count;
                        }
                    }
                    else if (series.ItemsSource is ObservableCollection<KeyValuePair<double, double>> DoublePairList)
                    {
                        foreach (KeyValuePair<double, double> pair in DoublePairList)
                        {
                            if (pair.Value < yMin || yMin == null)
                                yMin = pair.Value;
                            if (pair.Value > yMax || yMax == null)
                                yMax = pair.Value;
                            if (pair.Key < xMin || xMin == null)
                                xMin = pair.Key;
                            if (pair.Key > xMax || xMax == null)
                                xMax = pair.Key;
                            if (DoublePairList.Count > itemsCount)
                                itemsCount = DoublePairList.Count;
                        }
                    }
                    else if (series.ItemsSource is ObservableCollection<KeyValuePair<string, double>> StringPairList)
                    {
                        foreach (KeyValuePair<string, double> pair in StringPairList)
                        {
                            if (double.TryParse(pair.Value.ToString(), out double objectValue))
                            {
                                if (objectValue < yMin || yMin == null)
                                    yMin = objectValue;
                                if (objectValue > yMax || yMax == null)
                                    yMax = objectValue;
                            }
                            if (double.TryParse(pair.Key.ToString(), out double objectKey))
                            {
                                if (objectKey < xMin || xMin == null)
                                    xMin = objectKey;
                                if (objectKey > xMax || xMax == null)
                                    xMax = objectKey;
                            }
                            if (StringPairList.Count > itemsCount)
                                itemsCount = StringPairList.Count;
                        }
                    }
                }
                // Both ranges and intervals are passed by reference, so the values applied to the
                // axes below are the ones ComputeTickStep produces.
                ComputeTickStep(ref xMin, ref xMax, ref xInterval, itemsCount);
                ComputeTickStep(ref yMin, ref yMax, ref yInterval, itemsCount);
            }

            // Only axes that are LinearAxis instances are touched. Null entries and other axis
            // types are skipped.
            for (int i = 0; i < _chart.ActualAxes.Count; i++)
            {
                if (_chart.ActualAxes[i] == null)
                    continue;
                if (!(_chart.ActualAxes[i] is LinearAxis))
                    continue;
                if (((LinearAxis)_chart.ActualAxes[i]).Orientation == AxisOrientation.Y)
                {
                    // Data extremes are used when scaling is automatic or the configured Y bounds
                    // are equal, and the configured bounds otherwise. The interval follows the
                    // same choice. With configured bounds and IntervalAxisY at zero or below, the
                    // step is a fifth of the range, so 0 to 50 gives 10.
                    double? valueData = Config.AutoValueAxis.Value || Config.MinAxisY.Value == Config.MaxAxisY.Value ? yMin : Config.MinAxisY.Value;
                    double? configData = Config.AutoValueAxis.Value || Config.MinAxisY.Value == Config.MaxAxisY.Value ? yMax : Config.MaxAxisY.Value;
                    // Orders the pair so the lower value becomes the minimum, even if the
                    // configured minimum is larger than the configured maximum.
                    double? lowData = valueData > configData ? configData : valueData;
                    double? highData = valueData > configData ? valueData : configData;
                    // The axis is rewritten only when its bounds differ from the chosen pair. Both
                    // bounds are cleared first, so the new minimum is never set while an older,
                    // smaller maximum is still in place.
                    if (((LinearAxis)_chart.ActualAxes[i]).Minimum != valueData ||
                        ((LinearAxis)_chart.ActualAxes[i]).Maximum != configData)
                    {
                        ((LinearAxis)_chart.ActualAxes[i]).Minimum = null;
                        ((LinearAxis)_chart.ActualAxes[i]).Maximum = null;
                        ((LinearAxis)_chart.ActualAxes[i]).Minimum = lowData.Value;
                        ((LinearAxis)_chart.ActualAxes[i]).Maximum = highData.Value;
                    }
                    ((LinearAxis)_chart.ActualAxes[i]).Interval = Config.AutoValueAxis.Value || Config.MinAxisY.Value == Config.MaxAxisY.Value ? yInterval :
                        Config.IntervalAxisY.Value <= 0 ? (highData.GetValueOrDefault(10) - lowData.GetValueOrDefault(5)) * 0.2 : Config.IntervalAxisY.Value;
                }
                else if (((LinearAxis)_chart.ActualAxes[i]).Orientation == AxisOrientation.X)
                {
                    // Same selection as for Y, using the X bounds, the X extremes and
                    // IntervalAxisX. Here the nullable low and high values are assigned directly,
                    // and the interval falls back to a fifth of the range in the same way.
                    double? valueData = Config.AutoValueAxis.Value || Config.MinAxisX.Value == Config.MaxAxisX.Value ? xMin : Config.MinAxisX.Value;
                    double? configData = Config.AutoValueAxis.Value || Config.MinAxisX.Value == Config.MaxAxisX.Value ? xMax : Config.MaxAxisX.Value;
                    double? lowData = valueData > configData ? configData : valueData;
                    double? highData = valueData > configData ? valueData : configData;
                    if (((LinearAxis)_chart.ActualAxes[i]).Minimum != valueData ||
                        ((LinearAxis)_chart.ActualAxes[i]).Maximum != configData)
                    {
                        ((LinearAxis)_chart.ActualAxes[i]).Minimum = null;
                        ((LinearAxis)_chart.ActualAxes[i]).Maximum = null;
                        ((LinearAxis)_chart.ActualAxes[i]).Minimum = lowData;
                        ((LinearAxis)_chart.ActualAxes[i]).Maximum = highData;
                    }
                    ((LinearAxis)_chart.ActualAxes[i]).Interval = Config.AutoValueAxis.Value || Config.MinAxisX.Value == Config.MaxAxisX.Value ? xInterval :
                        Config.IntervalAxisX.Value <= 0 ? (highData.GetValueOrDefault(10) - lowData.GetValueOrDefault(5)) * 0.2 : Config.IntervalAxisX.Value;
                }
            }
        }
        #endregion
    }
}
