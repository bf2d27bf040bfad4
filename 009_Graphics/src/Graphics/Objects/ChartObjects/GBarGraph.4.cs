/*
 * Fits a bar graph's chart to its data and styles its series from configuration. One method scans
 * every series' values to set the dependent axis range and recolour the axes. Another rebuilds
 * each series' data point style. The chart is either the component itself or the content of a
 * wrapping ContentControl. Styles go to seriesList when it is set and to the chart's own series
 * otherwise.
 */
using ConfigSuite;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using System.Text;
using System.IO;
using System.Collections.ObjectModel;

namespace Graphics.Objects.ChartObjects
{
	public partial class GBarGraph : GAbstractGraph
	{
        private void UpdateAxisRange()
        {
            // The running bounds start at zero, so the computed range always includes zero even
            // when every value is positive or every value is negative.
            double maxValueSeries = 0;
            double minValueSeries = 0;
            double maxValue = 0;
            double minValue = 0;

            // A component that is not a Chart is assumed to be a ContentControl whose Content is
            // the Chart.
            var chart = _component is Chart ? (Chart)_component : (Chart)((System.Windows.Controls.ContentControl)_component).Content;

            foreach (System.Windows.Controls.DataVisualization.Charting.ISeries serie in chart.Series)
            {
                var s = (System.Windows.Controls.DataVisualization.Charting.DataPointSingleSeriesWithAxes)serie;

                if (s.ItemsSource is ObservableCollection<KeyValuePair<string, double>>)
                {
                    foreach (var item in (ObservableCollection<KeyValuePair<string, double>>)s.ItemsSource)
                    {
                        if (item.Value < minValueSeries)
                            minValueSeries = item.Value;

                        if (item.Value > maxValueSeries)
                            maxValueSeries = item.Value;
                    }

                }
                else if (s.ItemsSource is List<KeyValuePair<Object, Object>>)
                {
                    foreach (var item in (List<KeyValuePair<Object, Object>>)s.ItemsSource)
                    {
                        double value;

                        // Values are compared through their text form: entries whose ToString does
                        // not parse as a double are skipped, and an ItemsSource of any other type
                        // contributes nothing.
                        if (double.TryParse(item.Value.ToString(), out value))
                        {
                            if (value < minValueSeries)
                                minValueSeries = value;

                            if (value > maxValueSeries)
                                maxValueSeries = value;
                        }
                    }
                }

                // The series bounds are folded into the overall bounds after each series, so
                // maxValue and minValue end as the extremes seen across all series.
                if ((maxValueSeries > maxValue))
                    maxValue = maxValueSeries;


                if ((minValueSeries < minValue))
                    minValue = minValueSeries;

            }

            foreach (var serie in chart.Series)
            {
                var column = (ColumnSeries)serie;

                // Each end is padded by 5% of the span. Values 10 to 50 give min 0 and max 50, a
                // span of 50, so the axis runs from -2.5 to 52.5. With all values zero, both
                // limits become 0.
                if (column.ActualDependentRangeAxis is System.Windows.Controls.DataVisualization.Charting.LinearAxis)
                {
                    ((LinearAxis)column.ActualDependentRangeAxis).Minimum = minValue - (maxValue - minValue) * 0.05;
                    ((LinearAxis)column.ActualDependentRangeAxis).Maximum = maxValue + (maxValue - minValue) * 0.05;
                }

                // Both axes take the configured axis brush, applied through Control.Foreground.
                if (column.ActualDependentRangeAxis is System.Windows.Controls.DataVisualization.Charting.Axis)
                    ((System.Windows.Controls.Control)column.ActualDependentRangeAxis).Foreground = Config.AxisColor.SelectedBrush;


                if (column.ActualIndependentAxis is System.Windows.Controls.DataVisualization.Charting.Axis)
                    ((System.Windows.Controls.Control)column.ActualIndependentAxis).Foreground = Config.AxisColor.SelectedBrush;
            }
        }

        protected override int getTypeIndex()
        {
            return 3;
        }

        public override void updateSeriesStyle()
        {
            Style style = null;
            MemoryStream memoryStream = null;

            // Config.Series drives the loop by index, so configuration entry i styles series i.
            // Entries without a colour leave that series' current style untouched.
            for (int serieIndex = 0; serieIndex < this.Config.Series.Count; serieIndex++)
            {
                if (Config.Series[serieIndex].Color == null)
                    continue;

                // The series is skipped if the list in use (seriesList when set, otherwise the
                // chart's series) has no entry at this index.
                if ((seriesList != null && seriesList.Count < serieIndex + 1)
                    || (seriesList == null && (this._chart == null || this._chart.Series == null || this._chart.Series.Count < serieIndex + 1)))
                    continue;

                style = new Style();
                // The Background setter carries the configured colour alongside the fill markup
                // placed inside the template below.
                style.Setters.Add(new Setter(Control.BackgroundProperty, Config.Series[serieIndex].Color));

                // The template is built as XAML text and parsed at runtime: a black one-pixel
                // border around the fill markup from GetXamlFill. Horizontal BarSeries get a
                // one-unit margin on top and bottom; other series get it on left and right.
                memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(@"
                    <ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
                                     xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'                        
                                     xmlns:s='clr-namespace:System;assembly=mscorlib'>
                        <Border BorderBrush='Black' BorderThickness='1' Margin='"
                + (this.seriesList == null ? (this._chart.Series[serieIndex] is System.Windows.Controls.DataVisualization.Charting.BarSeries ? "0,1,0,1" : "1,0,1,0") : ((this.seriesList[serieIndex] is System.Windows.Controls.DataVisualization.Charting.BarSeries) ? "0,1,0,1" : "1,0,1,0")) + "'>" +
                            Config.Series[serieIndex].GetXamlFill() +
                        "</Border>" +
                    "</ControlTemplate>"));

                // XamlReader.Load reads the freshly created stream from its start, and the cast
                // requires the markup's root to be a ControlTemplate.
                style.Setters.Add(new Setter(Control.TemplateProperty, (ControlTemplate)XamlReader.Load(memoryStream)));

                // The finished style replaces DataPointStyle in the same list that passed the
                // bounds check above.
                if (this.seriesList == null)
                    ((System.Windows.Controls.DataVisualization.Charting.DataPointSeries)_chart.Series[serieIndex]).DataPointStyle = style;
                else
                    seriesList[serieIndex].DataPointStyle = style;
            }
        }
    }
}
