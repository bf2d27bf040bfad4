/*
 * Sets this scatter graph's axis ranges from its configuration. Configured X and Y bounds are
 * first put in ascending order. When auto scaling is off and both ranges have nonzero width, they
 * are applied to each linear axis of _chart, along with tick intervals and grid lines, and the
 * method returns. Otherwise every series of the chart held in _component is scanned for its lowest
 * and highest dependent value, and each series' linear dependent axis gets that span plus 5%
 * padding.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

namespace Graphics.Objects.ChartObjects
{
    ///-------------------------------------------------------------------------------------------------
    ///
    /// <summary>   An object for storing gscatter graphs. </summary>
    ///
    /// <seealso cref="T:Graphics.Objects.ChartObjects.GAbstractGraph"/>
    ///-------------------------------------------------------------------------------------------------

    public partial class GScatterGraph : GAbstractGraph
    {
        public void UpdateLineSeriesMinMaxValues()
        {
            double lMinValueX, lMaxValueX;
            double lMinAxisY, lMaxAxisY;
            // Reversed bounds are swapped rather than rejected, so a MinAxisX of 100 with a
            // MaxAxisX of 0 still gives the range 0 to 100.
            if (Config.MinAxisX.Value > Config.MaxAxisX.Value)
            {
                lMinValueX = Config.MaxAxisX.Value;
                lMaxValueX = Config.MinAxisX.Value;
            }
            else
            {
                lMinValueX = Config.MinAxisX.Value;
                lMaxValueX = Config.MaxAxisX.Value;
            }

            if (Config.MinAxisY.Value > Config.MaxAxisY.Value)
            {
                lMinAxisY = Config.MaxAxisY.Value;
                lMaxAxisY = Config.MinAxisY.Value;
            }
            else
            {
                lMinAxisY = Config.MinAxisY.Value;
                lMaxAxisY = Config.MaxAxisY.Value;
            }

            // Fixed ranges: the axes are set to the configured min max values.
            if (!Config.AutoValueAxis.Value && lMinValueX != lMaxValueX && lMinAxisY != lMaxAxisY)
            {
                // Reached only with both ranges of nonzero width; equal bounds on either axis fall
                // through to the autoscale path below.
                foreach (Axis lAxis in _chart.ActualAxes)
                {
                    if (lAxis is LinearAxis lLinAxis)
                    {
                        if (lLinAxis.Orientation == AxisOrientation.Y)
                        {
                            if (lLinAxis.Minimum != lMinAxisY || lLinAxis.Maximum != lMaxAxisY)
                            {
                                // Both bounds are cleared before the new pair is set, so neither
                                // is assigned against a stale opposite bound; moving from 0..10 to
                                // 20..30 would otherwise briefly leave Minimum 20 above Maximum
                                // 10.
                                lLinAxis.Minimum = null;
                                lLinAxis.Maximum = null;
                                lLinAxis.Minimum = lMinAxisY;
                                lLinAxis.Maximum = lMaxAxisY;
                            }

                            // With no positive configured interval, the step is a fifth of the
                            // span, so a 0..50 axis gets ticks every 10.
                            if (Config.IntervalAxisY.Value > 0)
                                lLinAxis.Interval = Config.IntervalAxisY.Value;
                            else
                                lLinAxis.Interval = (lMaxAxisY - lMinAxisY) * 0.2;
                        }
                        else
                        {
                            if (lLinAxis.Minimum != lMinValueX || lLinAxis.Maximum != lMaxValueX)
                            {
                                lLinAxis.Minimum = null;
                                lLinAxis.Maximum = null;
                                lLinAxis.Minimum = lMinValueX;
                                lLinAxis.Maximum = lMaxValueX;
                            }

                            // Any axis that is not Y oriented is treated as the X axis here.
                            if (Config.IntervalAxisX.Value > 0)
                                lLinAxis.Interval = Config.IntervalAxisX.Value;
                            else
                                lLinAxis.Interval = (lMaxValueX - lMinValueX) * 0.2;

                            // X labels use the format {0:0}, so tick values show as whole numbers
                            // even when the interval is fractional.
                            Style lStyle = new Style(typeof(AxisLabel));
                            lStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0}"));
                            lLinAxis.AxisLabelStyle = lStyle;
                        }
                        lLinAxis.ShowGridLines = true;
                    }
                }
                // Returning here keeps the autoscale pass from overwriting the fixed ranges.
                return;
            }

            // If Autoscale is activated on the axes, find the lowest and highest values in all available series.
            // It nicely adjust the min max values.
            double lMinValueY = 0, lMaxValueY = 0;
            bool lCategories = Config.IsCategoryInteger();
            // The chart is either _component itself or the content of a ContentControl wrapping
            // it.
            Chart lChart = _component is Chart lComponentChart ? lComponentChart : (Chart)((ContentControl)_component).Content;

            foreach (DataPointSingleSeriesWithAxes lLineSeries in lChart.Series)
            {
                // Integer categories read the items directly as double keyed pairs; otherwise
                // ConvertToLabelPoints yields string keyed pairs. Only the dependent Value is
                // compared either way.
                if (lCategories)
                {
                    foreach (KeyValuePair<double, double> lScatterPoint in (lLineSeries.ItemsSource as ObservableCollection<KeyValuePair<double, double>>))
                    {
                        if (lScatterPoint.Value < lMinValueY)
                            lMinValueY = lScatterPoint.Value;
                        if (lScatterPoint.Value > lMaxValueY)
                            lMaxValueY = lScatterPoint.Value;
                    }
                }
                else
                {
                    foreach (KeyValuePair<string, double> lScatterPoint in ConvertToLabelPoints(lLineSeries.ItemsSource))
                    {
                        if (lScatterPoint.Value < lMinValueY)
                            lMinValueY = lScatterPoint.Value;
                        if (lScatterPoint.Value > lMaxValueY)
                            lMaxValueY = lScatterPoint.Value;
                    }
                }
            }

            foreach (DataPointSingleSeriesWithAxes lLineSeries in lChart.Series)
            {
                if (lLineSeries.ActualDependentRangeAxis is LinearAxis lLinearAxis)
                {
                    lLinearAxis.Minimum = null;
                    lLinearAxis.Maximum = null;
                    // Five percent of the span is added on each side, so 0 to 20 becomes -1 to 21;
                    // if every value is zero the span stays zero and both bounds are 0.
                    lLinearAxis.Minimum = lMinValueY - (lMaxValueY - lMinValueY) * 0.05;
                    lLinearAxis.Maximum = lMaxValueY + (lMaxValueY - lMinValueY) * 0.05;
                }
            }
        }
    }
}
