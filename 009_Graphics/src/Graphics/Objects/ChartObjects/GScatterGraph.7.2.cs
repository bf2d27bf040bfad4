/*
 * Sets the minimum, maximum and tick interval of the scatter chart's linear axes, using either the
 * plotted data or the configured bounds. Nothing happens when historical data is enabled. If
 * automatic scaling is on, or either configured range has equal minimum and maximum, every series
 * is scanned for numeric keys (X) and values (Y) and the largest series size is recorded. Both
 * ranges then go through ComputeAxisScale, and each Y or X linear axis takes either the scanned or
 * the configured bounds and interval.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

namespace Graphics.Objects.ChartObjects
{
    public partial class GScatterGraph : GAbstractGraph
    {
        public void UpdateSeriesMinMaxValues()
        {
            // In historical mode the axes are left exactly as they are, and no bounds or interval
            // are written.
            if (Config.HistoricalData.Value)
                return;

            bool flag = false;
            // A null bound means no value has parsed yet, so the first parsed value sets both the
            // minimum and the maximum.
            double? minY = null;
            double? maxY = null;
            // Both intervals start at 1.0 and change only if ComputeAxisScale assigns them through
            // its ref parameter.
            double intervalY = 1.0;
            double? minX = null;
            double? maxX = null;
            double intervalX = 1.0;
            // Holds the item count of the largest recognised series and is passed to
            // ComputeAxisScale.
            int pointsCount = 0;

            Chart chart;
            // The component is either the Chart itself or a ContentControl wrapping one; any other
            // shape makes a cast throw InvalidCastException.
            if (_component is Chart component)
                chart = component;
            else
                chart = (Chart)((ContentControl)_component).Content;

            // The data is scanned only in auto mode or when a configured range is empty; for
            // example, MinAxisY = MaxAxisY = 0 forces a scan even with auto scaling off.
            if (Config.AutoValueAxis.Value || Config.MinAxisX.Value == Config.MaxAxisX.Value || Config.MinAxisY.Value == Config.MaxAxisY.Value)
            {
                // Because the loop variable has an explicit type, a series that is not a
                // DataPointSingleSeriesWithAxes makes the foreach throw InvalidCastException.
                foreach (DataPointSingleSeriesWithAxes series in chart.Series)
                {
                    // Three item shapes are recognised; an ItemsSource of any other type adds
                    // nothing to the ranges or to the count.
                    ObservableCollection<KeyValuePair<double, double>> pairsCollection1 = series.ItemsSource as ObservableCollection<KeyValuePair<double, double>>;
                    ObservableCollection<KeyValuePair<object, object>> pairsCollection2 = series.ItemsSource as ObservableCollection<KeyValuePair<object, object>>;
                    ObservableCollection<KeyValuePair<string, double>> pairsCollection3 = series.ItemsSource as ObservableCollection<KeyValuePair<string, double>>;
                    if (pairsCollection1 != null)
                    {
                        foreach (KeyValuePair<double, double> keyValuePair in pairsCollection1)
                        {
                            double value;
                            // Each value and key is converted to text and parsed, so an entry
                            // whose text isn't numeric is skipped for that axis only.
                            if (double.TryParse(keyValuePair.Value.ToString(), out value))
                            {
                                // For example, the values 3, -1 and 7 give a Y range of -1 to 7.
                                if (!minY.HasValue || value < minY.GetValueOrDefault())
                                    minY = new double?(value);
                                if (!maxY.HasValue || value > maxY.GetValueOrDefault())
                                    maxY = new double?(value);
                            }
                            if (double.TryParse(keyValuePair.Key.ToString(), out value))
                            {
                                if (!minX.HasValue || value < minX.GetValueOrDefault())
                                    minX = new double?(value);
                                if (!maxX.HasValue || value > maxX.GetValueOrDefault())
                                    maxX = new double?(value);
                            }
                            // Only the collection size matters here, so pointsCount ends as the
                            // size of the largest non-empty recognised series.
                            if (pairsCollection1.Count > pointsCount)
                                pointsCount = pairsCollection1.Count;
                        }
                    }
                    else if (pairsCollection2 != null)
                    {
                        // Object pairs use the same text parse, so boxed numbers and numeric
                        // strings both count; a null key or value throws NullReferenceException on
                        // ToString.
                        foreach (KeyValuePair<object, object> keyValuePair in pairsCollection2)
                        {
                            double result;
                            if (double.TryParse(keyValuePair.Value.ToString(), out result))
                            {
                                if (!minY.HasValue || result < minY.GetValueOrDefault())
                                    minY = new double?(result);
                                if (!maxY.HasValue || result > maxY.GetValueOrDefault())
                                    maxY = new double?(result);
                            }
                            if (double.TryParse(keyValuePair.Key.ToString(), out result))
                            {
                                if (!minX.HasValue || result < minX.GetValueOrDefault())
                                    minX = new double?(result);
                                if (!maxX.HasValue || result > maxX.GetValueOrDefault())
                                    maxX = new double?(result);
                            }
                            if (pairsCollection2.Count > pointsCount)
                                pointsCount = pairsCollection2.Count;
                        }
                    }
                    else if (pairsCollection3 != null)
                    {
                        // Keys that are not numeric text leave the X range untouched, while their
                        // values still widen the Y range.
                        foreach (KeyValuePair<string, double> keyValuePair in pairsCollection3)
                        {
                            double value;
                            if (double.TryParse(keyValuePair.Value.ToString(), out value))
                            {
                                if (!minY.HasValue || value < minY.GetValueOrDefault())
                                    minY = new double?(value);
                                if (!maxY.HasValue || value > maxY.GetValueOrDefault())
                                    maxY = new double?(value);
                            }
                            if (double.TryParse(keyValuePair.Key.ToString(), out value))
                            {
                                if (!minX.HasValue || value < minX.GetValueOrDefault())
                                    minX = new double?(value);
                                if (!maxX.HasValue || value > maxX.GetValueOrDefault())
                                    maxX = new double?(value);
                            }
                            if (pairsCollection3.Count > pointsCount)
                                pointsCount = pairsCollection3.Count;
                        }
                    }
                }
                // Both ranges are passed by reference; if no value parsed for an axis, its bounds
                // arrive as null.
                ComputeAxisScale(ref minX, ref maxX, ref intervalX, pointsCount);
                ComputeAxisScale(ref minY, ref maxY, ref intervalY, pointsCount);
            }

            // Only LinearAxis instances are updated, and any other axis type is skipped.
            for (int axisId = 0; axisId < _chart.ActualAxes.Count; ++axisId)
            {
                if (!(_chart.ActualAxes[axisId] is LinearAxis linearAxis))
                    continue;

                if (linearAxis.Orientation == AxisOrientation.Y)
                {
                    // flag is never set in this method. With automatic scaling off but collapsed
                    // bounds, the scanned range is used when any Y value parsed; otherwise the
                    // configured bounds are applied.
                    bool useData = (Config.AutoValueAxis.Value || (Config.MinAxisY.Value == Config.MaxAxisY.Value && minY.HasValue && maxY.HasValue)) && !flag;
                    double? axisMin = useData ? minY : Config.MinAxisY.Value;
                    double? axisMax = useData ? maxY : Config.MaxAxisY.Value;
                    // The bounds are ordered, so a reversed pair such as minimum 10 and maximum 2
                    // is applied as 2 to 10.
                    double? lower = axisMin > axisMax ? axisMax : axisMin;
                    double? upper = axisMin > axisMax ? axisMin : axisMax;
                    // Both limits are cleared before the new ones are set, so the new minimum is
                    // never checked against the old maximum.
                    if (linearAxis.Minimum != axisMin || linearAxis.Maximum != axisMax)
                    {
                        linearAxis.Minimum = new double?();
                        linearAxis.Maximum = new double?();
                        linearAxis.Minimum = new double?(lower.Value);
                        linearAxis.Maximum = new double?(upper.Value);
                    }
                    // The interval is the scanned one in data mode, otherwise a positive
                    // configured interval, otherwise a fifth of the span; for bounds 0 and 50 with
                    // no configured interval that gives 10.
                    double interval;
                    if (useData)
                        interval = intervalY;
                    else if (!(Config.IntervalAxisY.Value <= 0.0))
                        interval = Config.IntervalAxisY.Value;
                    else
                        interval = (upper.GetValueOrDefault(10.0) - lower.GetValueOrDefault(5.0)) * 0.2;
                    linearAxis.Interval = new double?(interval);
                }
                else if (linearAxis.Orientation == AxisOrientation.X)
                {
                    // Unlike the Y branch, this decision has no flag term; the bounds are ordered
                    // the same way but are assigned as nullable values rather than through Value.
                    bool useDataX = Config.AutoValueAxis.Value || (Config.MinAxisX.Value == Config.MaxAxisX.Value && minX.HasValue && maxX.HasValue);
                    double? axisMin = useDataX ? minX : Config.MinAxisX.Value;
                    double? axisMax = useDataX ? maxX : Config.MaxAxisX.Value;
                    double? lower = axisMin > axisMax ? axisMax : axisMin;
                    double? upper = axisMin > axisMax ? axisMin : axisMax;
                    if (linearAxis.Minimum != axisMin || linearAxis.Maximum != axisMax)
                    {
                        linearAxis.Minimum = new double?();
                        linearAxis.Maximum = new double?();
                        linearAxis.Minimum = lower;
                        linearAxis.Maximum = upper;
                    }
                    // When a bound is null, the fallback uses 10 and 5 as defaults; with both
                    // bounds null it gives (10 - 5) * 0.2 = 1.
                    double interval;
                    if (useDataX)
                        interval = intervalX;
                    else if (!(Config.IntervalAxisX.Value <= 0.0))
                        interval = Config.IntervalAxisX.Value;
                    else
                        interval = (upper.GetValueOrDefault(10.0) - lower.GetValueOrDefault(5.0)) * 0.2;
                    linearAxis.Interval = new double?(interval);
                }
            }
        }
    }
}
