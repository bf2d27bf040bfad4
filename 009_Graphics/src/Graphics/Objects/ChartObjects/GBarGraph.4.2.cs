/*
 * Fits the value axis of a bar chart to its data and colours both axes. The chart is read from the
 * component, and one pass over every series finds the lowest and highest plotted value. A second
 * pass sets each series' linear value axis to that range plus 5% padding on each side. The
 * historical-data setting chooses which item-source shape is read. Sources of any other shape add
 * nothing to the range.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

namespace Graphics.Objects.ChartObjects
{
    public partial class GBarGraph : GAbstractGraph
    {
        // Adjust Y-Axis with Min or Max value
        private void ScaleChartAxes()
        {
            // The component is either the chart itself or a content control that holds it;
            // anything else makes the cast throw.
            Chart chart = (_component is Chart) ? (Chart)_component : (Chart)((ContentControl)_component).Content;
            // Both bounds start at zero, so the range always includes zero: data from 10 to 50
            // gives a range of 0 to 50.
            double _Min = 0.0;
            double _Max = 0.0;
            foreach (ISeries series in chart.Series)
            {
                // Each series must be this type or the cast throws.
                DataPointSingleSeriesWithAxes dataPointSingleSeriesWithAxes = (DataPointSingleSeriesWithAxes)series;
                // In historical mode only date-keyed collections are read; otherwise string-keyed
                // collections and object lists are read.
                if (Config.HistoricalData.Value)
                {
                    if (dataPointSingleSeriesWithAxes.ItemsSource is ObservableCollection<KeyValuePair<DateTime, double>> observableCollection)
                    {
                        foreach (KeyValuePair<DateTime, double> item in observableCollection)
                        {
                            if (item.Value < _Min)
                            {
                                _Min = item.Value;
                            }
                            if (item.Value > _Max)
                            {
                                _Max = item.Value;
                            }
                        }
                    }
                }
                else if (dataPointSingleSeriesWithAxes.ItemsSource is ObservableCollection<KeyValuePair<string, double>> observableCollection2)
                {
                    foreach (KeyValuePair<string, double> item2 in observableCollection2)
                    {
                        if (item2.Value < _Min)
                        {
                            _Min = item2.Value;
                        }
                        if (item2.Value > _Max)
                        {
                            _Max = item2.Value;
                        }
                    }
                }
                else if (dataPointSingleSeriesWithAxes.ItemsSource is List<KeyValuePair<object, object>> list)
                {
                    foreach (KeyValuePair<object, object> item3 in list)
                    {
                        double result;
                        // Values whose text does not parse as a number, using the current culture,
                        // are skipped.
                        if (!double.TryParse(item3.Value.ToString(), out var result2))
                        {
                            continue;
                        }
                        if (result2 > _Max)
                        {
                            _Max = result2;
                        }
                        if (!double.TryParse(item3.Value.ToString(), out result))
                        {
                            continue;
                        }
                        if (result < _Min)
                        {
                            _Min = result;
                        }
                    }
                }
            }
            // This second pass needs the full range, and every series must be a bar series.
            foreach (ISeries series2 in chart.Series)
            {
                BarSeries barSeries = (BarSeries)series2;
                // With a range of 0 to 50 the padding is 2.5, so the axis runs from -2.5 to 52.5;
                // with no data both bounds stay 0.
                if (barSeries.ActualDependentRangeAxis is LinearAxis)
                {
                    ((LinearAxis)barSeries.ActualDependentRangeAxis).Minimum = _Min - (_Max - _Min) * 0.05;
                }
                if (barSeries.ActualDependentRangeAxis is LinearAxis)
                {
                    ((LinearAxis)barSeries.ActualDependentRangeAxis).Maximum = _Max + (_Max - _Min) * 0.05;
                }
                // The colour goes on any axis type, not only linear ones.
                if (barSeries.ActualDependentRangeAxis is Axis)
                {
                    ((Axis)barSeries.ActualDependentRangeAxis).Foreground = Config.AxisColor.SelectedBrush;
                }
                if (barSeries.ActualIndependentAxis is Axis)
                {
                    ((Axis)barSeries.ActualIndependentAxis).Foreground = Config.AxisColor.SelectedBrush;
                }
            }
        }
    }
}
