/*
 * Scans the data of every series on the chart to find one shared value range. It then recolours
 * each bar series' axes and fits each linear dependent axis to that range with a 5% margin on each
 * side, so those axes all get the same bounds.
 */
using ConfigSuite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;


namespace Graphics.Objects.ChartObjects
{
    /// <summary>
    /// GBar graph Object
    /// </summary>
    public partial class GBarGraph : GAbstractGraph
    {
        

        /// <summary>
        /// First sets the minimium and maximum bounds to 0.
        /// Retrieves all values from the series' itemssource and changes minimum
        /// if a value is less than the current min or max if a value is greater than the current max.
        /// Then applies these bounds with a 5% margin to the linear axis of every bar series.
        /// </summary>
        private void UpdateBarSeriesLayout()
        {
            // Both bounds start at 0, so the range always includes zero: values 2 to 8 give min 0
            // and max 8.
            double min = 0, max = 0;

            // The chart is either the component itself or the content of the ContentControl that
            // wraps it.
            Chart chart = _component is Chart componentChart ? componentChart : (Chart)((ContentControl)_component).Content;

            foreach (DataPointSingleSeriesWithAxes series in chart.Series)
            {
                // With historical data on, only DateTime-keyed collections are scanned, and
                // string- or object-keyed sources are left out of the range.
                if (Config.HistoricalData.Value)
                {
                    if (series.ItemsSource is ObservableCollection<KeyValuePair<DateTime, double>> DataSource)
                    {
                        using var ptEnum = DataSource.GetEnumerator();
                        while (ptEnum.MoveNext())
                        {
                            if (ptEnum.Current.Value < min)
                                min = ptEnum.Current.Value;
                            else if (ptEnum.Current.Value > max)
                                max = ptEnum.Current.Value;
                        }
                    }
                }

                else if (series.ItemsSource is ObservableCollection<KeyValuePair<string, double>> strDataSource)
                {
                    using var ptEnum = strDataSource.GetEnumerator();
                    while (ptEnum.MoveNext())
                    {
                        if (ptEnum.Current.Value < min)
                            min = ptEnum.Current.Value;
                        else if (ptEnum.Current.Value > max)
                            max = ptEnum.Current.Value;
                    }
                }

                else if (series.ItemsSource is List<KeyValuePair<object, object>> ObjDataSource)
                {

                    foreach (var keyValuePair in ObjDataSource)
                    {
                        double value;
                        // Values are read through their text form, and any that do not parse as a
                        // double are skipped.
                        if (!double.TryParse(keyValuePair.Value.ToString(), out value))
                            continue;

                        if (value > max)
                            max = value;
                        if (value < min)
                            min = value;
                    }
                }
            }

            // The foreach casts each series, so every series on the chart must be a BarSeries at
            // this point.
            foreach (BarSeries series in chart.Series)
            {
                if (series.ActualIndependentAxis is Axis verticalAxis)
                {
                    verticalAxis.Foreground = Config.AxisColor.SelectedBrush;
                }
                if (series.ActualDependentRangeAxis is Axis axis)
                {
                    axis.Foreground = Config.AxisColor.SelectedBrush;
                }
                // Only linear range axes get the computed bounds; other axis types keep their own
                // range.
                if (series.ActualDependentRangeAxis is not LinearAxis rangeAxis) continue;

                // The margin is 5% of the span: min 0 and max 8 give a span of 8, so the axis runs
                // from -0.4 to 8.4. If every value is 0, both bounds are 0.
                rangeAxis.Minimum = min - ((max - min) * 0.05);
                rangeAxis.Maximum = max + ((max - min) * 0.05);
            }
        }

    }
}
