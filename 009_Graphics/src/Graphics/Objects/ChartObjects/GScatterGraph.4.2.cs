using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using WPFHelpers.Converters;
namespace Graphics.Objects.ChartObjects
{
	public partial class GScatterGraph : GAbstractGraph
	{
        /// <summary>
        /// Writes the tag value as the key and x as the value. New points get 0 as their value
        /// rather than x, and existing points are overwritten in place so the list keeps its
        /// length.
        /// </summary>
        private void UpdateNumericSeriesPoint(ITagProperty tag, int position_series, int position_datapoint, ObservableCollection<KeyValuePair<double, double>> dataPointList, double x)
        {
            if (dataPointList.Count > position_datapoint)
            {
                if (tag.Type.Equals(EnumTagType.Float))
                {
                    dataPointList[position_datapoint] = new KeyValuePair<double, double>(tag.ValueReal, x);
                }
                else
                {
                    dataPointList[position_datapoint] = new KeyValuePair<double, double>(tag.ValueInt, x);
                }
            }
            else
            {
                // A float value is appended at the current end, whatever position_datapoint is.
                if (tag.Type.Equals(EnumTagType.Float))
                {
                    KeyValuePair<double, double> newPoint = new KeyValuePair<double, double>(tag.ValueReal, 0);
                    dataPointList.Add(newPoint);
                }
                else
                {
                    // Pads with (0,0) points so the new value lands exactly at position_datapoint.
                    // For example, with Count 2 and position 4, indices 2 and 3 become (0,0) and
                    // the value goes in at 4.
                    while (dataPointList.Count < position_datapoint)
                    {
                        KeyValuePair<double, double> newPoint = new KeyValuePair<double, double>(0, 0);
                        dataPointList.Add(newPoint);
                    }
                    KeyValuePair<double, double> np = new KeyValuePair<double, double>(tag.ValueReal, 0);
                    dataPointList.Add(np);
                }
            }
            Chart chart;
            // The chart is either the component itself or the content of a ContentControl that
            // wraps it. Any other shape makes the cast throw.
            if (_component is Chart)
            {
                chart = (Chart)_component;
            }
            else
            {
                var cc = (ContentControl)_component;
                chart = (Chart)cc.Content;
            }
            ((DataPointSingleSeriesWithAxes)chart.Series[position_series]).ItemsSource = null;
            ((DataPointSingleSeriesWithAxes)chart.Series[position_series]).ItemsSource = dataPointList;
        }
        /// <summary>
        /// Label variant of UpdateNumericSeriesPoint. The key is the tag's text, and new points get
        /// 0 as their value.
        /// </summary>
        private void UpdateLabelSeriesPoint(ITagProperty tag, int position_series, int position_datapoint, ObservableCollection<KeyValuePair<string, double>> dataPointList, double x)
        {
            if (dataPointList.Count > position_datapoint)
            {
                if (tag.Type.Equals(EnumTagType.Float))
                {
                    dataPointList[position_datapoint] = new KeyValuePair<string, double>(tag.Value.ToString(), x);
                }
                else
                {
                    dataPointList[position_datapoint] = new KeyValuePair<string, double>(tag.ValueScript.ToString(), x);
                }
            }
            else
            {
                if (tag.Type.Equals(EnumTagType.Float))
                {
                    // The converter is created on first use and reused by later calls.
                    if (exponentialConverter is null)
                    {
                        exponentialConverter = new ExponentialToDoubleConverter();
                    }
                    // Formats the float using NumberOfDecimals and the current thread culture, so
                    // the label matches the legend text from UpdateLegendItem.
                    var p = exponentialConverter.Convert(tag.ValueReal, typeof(double), NumberOfDecimals.Value, Thread.CurrentThread.CurrentCulture).ToString();
                    KeyValuePair<string, double> newPoint = new KeyValuePair<string, double>(p.ToString(), 0);
                    dataPointList.Add(newPoint);
                }
                else
                {
                    KeyValuePair<string, double> newPoint = new KeyValuePair<string, double>(tag.ValueScript.ToString(), 0);
                    dataPointList.Add(newPoint);
                }
            }
            Chart chart;
            if (_component is Chart)
            {
                chart = (Chart)_component;
            }
            else
            {
                var cc = (ContentControl)_component;
                chart = (Chart)cc.Content;
            }
            ((DataPointSingleSeriesWithAxes)chart.Series[position_series]).ItemsSource = null;
            ((DataPointSingleSeriesWithAxes)chart.Series[position_series]).ItemsSource = dataPointList;
        }
        /// <summary>
        /// Unlike UpdateNumericSeriesPoint, this writes x as the key and the tag value as the
        /// value.
        /// </summary>
        private void UpdateNumericPointByX(ITagProperty tag, int position_series, int position_datapoint, ObservableCollection<KeyValuePair<double, double>> dataPointList, double x)
        {

            var listCount = dataPointList.Count;
            // Only SubType 1 (line) lets the list grow. The other types overwrite existing indices
            // and ignore positions past the end.
            if (Config.SubType.SelectedIndex == 1)
            {
                if (listCount > position_datapoint)
                {
                    if (tag.Type == EnumTagType.Float)
                    {
                        dataPointList[position_datapoint] = new KeyValuePair<double, double>(x, tag.ValueReal);
                    }
                    else
                    {
                        dataPointList[position_datapoint] = new KeyValuePair<double, double>(x, tag.ValueInt);
                    }
                }
                else
                {
                    // Pads with (0,0) so the appended point sits at position_datapoint. Appended
                    // points get key 0 rather than x.
                    while (dataPointList.Count < position_datapoint)
                    {
                        KeyValuePair<double, double> np = new KeyValuePair<double, double>(0, 0);
                        dataPointList.Add(np);
                    }
                    if (tag.Type == EnumTagType.Float)
                    {
                        KeyValuePair<double, double> newDataPoint = new KeyValuePair<double, double>(0, tag.ValueReal);
                        dataPointList.Add(newDataPoint);
                    }
                    else
                    {
                        KeyValuePair<double, double> newDataPoint = new KeyValuePair<double, double>(0, tag.ValueInt);
                        dataPointList.Add(newDataPoint);
                    }
                }
            }
            else
            {
                if (listCount > position_datapoint)
                {
                    if (tag.Type == EnumTagType.Float)
                    {
                        dataPointList[position_datapoint] = new KeyValuePair<double, double>(x, tag.ValueReal);
                    }
                    else
                    {
                        dataPointList[position_datapoint] = new KeyValuePair<double, double>(x, tag.ValueInt);
                    }
                }
            }
        }
#if false // repeat of GScatterGraph.4.cs
        /// <summary>
        /// Returns null when isScript is true. Callers must check for null before using the result.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, double>> GetLabelSeriesItems(bool isScript, int position_series)
        {
            ObservableCollection<KeyValuePair<string, double>> dataPointList = null;
            if (!isScript)
            {
                Chart chart;
                if (_component is Chart)
                {
                    chart = (Chart)_component;
                }
                else
                {
                    var cc = (ContentControl)_component;
                    chart = (Chart)cc.Content;
                }
                // SubType 0 is scatter, 1 is line and anything else is area. The cast must match
                // the series type actually in the chart, or it throws.
                if (Config.SubType.SelectedIndex == 0)
                {
                    dataPointList = ConvertToLabelPoints(((ScatterSeries)chart.Series[position_series]).ItemsSource);
                }
                else if (Config.SubType.SelectedIndex == 1)
                {
                    dataPointList = ConvertToLabelPoints(((LineSeries)chart.Series[position_series]).ItemsSource);
                }
                else
                {
                    dataPointList = ConvertToLabelPoints(((AreaSeries)chart.Series[position_series]).ItemsSource);
                }
            }
            return dataPointList;
        }
#endif
        /// <summary>
        /// If the source is already string-keyed, the same instance is returned, so edits reach the
        /// bound collection. Other supported types produce a new copy, and changes to that copy do
        /// not reach the chart until it is rebound.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, double>> ConvertToLabelPoints(object source)
        {
            var dataPointList = new ObservableCollection<KeyValuePair<string, double>>();
            if (source is ObservableCollection<KeyValuePair<string, double>>)
            {
                return (ObservableCollection<KeyValuePair<string, double>>)source;
            }
            else if (source is ObservableCollection<KeyValuePair<object, object>>)
            {
                foreach (var item in (ObservableCollection<KeyValuePair<object, object>>)source)
                {
                    var key = item.Key.ToString();
                    // Items whose value does not parse as a double are dropped, so the copy can be
                    // shorter than the source and indices can shift.
                    if (double.TryParse(item.Value.ToString(), out var result))
                    {
                        dataPointList.Add(new KeyValuePair<string, double>(key, result));
                    }
                }
            }
            else if (source is ObservableCollection<KeyValuePair<double, double>>)
            {
                foreach (var item in (ObservableCollection<KeyValuePair<double, double>>)source)
                {
                    var key = item.Key.ToString();
                    if (double.TryParse(item.Value.ToString(), out var result))
                    {
                        dataPointList.Add(new KeyValuePair<string, double>(key, result));
                    }
                }
            }
            // Returns an empty list for null or any unsupported source type.
            return dataPointList;
        }
#if false // repeat of GScatterGraph.4.cs
        /// <summary>
        /// Returns null when isScript is false, the reverse of GetLabelSeriesItems.
        /// </summary>
        private ObservableCollection<KeyValuePair<double, double>> GetNumericSeriesItems(bool isScript, int position_series)
        {
            ObservableCollection<KeyValuePair<double, double>> dataPointList = null;
            if (isScript)
            {
                Chart chart;
                if (_component is Chart)
                {
                    chart = (Chart)_component;
                }
                else
                {
                    var cc = (ContentControl)_component;
                    chart = (Chart)cc.Content;
                }
                if (Config.SubType.SelectedIndex == 0)
                {
                    // The direct cast throws if ItemsSource holds a different element type, for
                    // example string-keyed points.
                    dataPointList = (ObservableCollection<KeyValuePair<double, double>>)((ScatterSeries)chart.Series[position_series]).ItemsSource;
                }
                else if (Config.SubType.SelectedIndex == 1)
                {
                    dataPointList = (ObservableCollection<KeyValuePair<double, double>>)((LineSeries)chart.Series[position_series]).ItemsSource;
                }
                else
                {
                    dataPointList = (ObservableCollection<KeyValuePair<double, double>>)((AreaSeries)chart.Series[position_series]).ItemsSource;
                }
            }
            return dataPointList;
        }
#endif
        /// <summary>
        /// The same growth rule as UpdateNumericPointByX applies: only SubType 1 appends. An
        /// appended point gets the key "0" instead of x and is added at the end without padding.
        /// </summary>
        private void UpdateLabelPointByX(ITagProperty tag, int position_series, int position_datapoint, ObservableCollection<KeyValuePair<string, double>> dataPointList, string x)
        {
            var listCount = dataPointList.Count;
            if (Config.SubType.SelectedIndex == 1)
            {
                if (listCount > position_datapoint)
                {
                    dataPointList[position_datapoint] = new KeyValuePair<string, double>(x, tag.ValueReal);
                }
                else
                {
                    KeyValuePair<string, double> np = new KeyValuePair<string, double>("0", tag.ValueReal);
                    dataPointList.Add(np);
                }
            }
            else
            {
                if (listCount > position_datapoint)
                {
                    dataPointList[position_datapoint] = new KeyValuePair<string, double>(x, tag.ValueReal);
                }
            }
        }

#if false // repeat of GScatterGraph.4.cs
        /// <summary>
        /// Writes the current tag value into one legend entry. Out-of-range series or entry
        /// positions are skipped without error.
        /// </summary>
        private void UpdateLegendItem(ITagProperty tag, int position_series, int position_datapoint)
        {
            Chart chart;
            if (_component is Chart)
            {
                chart = (Chart)_component;
            }
            else
            {
                var cc = (ContentControl)_component;
                chart = (Chart)cc.Content;
            }
            if (chart.Series.Count > position_series)
            {
                if (chart.Series[position_series].LegendItems.Count > position_datapoint)
                {
                    if (tag.Type.Equals(EnumTagType.Float))
                    {
                        if (exponentialConverter is null)
                        {
                            exponentialConverter = new ExponentialToDoubleConverter();
                        }
                        var p = exponentialConverter.Convert(tag.ValueReal, typeof(double), NumberOfDecimals.Value, Thread.CurrentThread.CurrentCulture).ToString();
                        // The 'as' cast returns null if the legend entry is not a LegendItem.
                        var legendItem = chart.Series[position_series].LegendItems[position_datapoint] as LegendItem;
                        legendItem.Content = p.ToString();
                    }
                    else
                    {
                        var legendItem = chart.Series[position_series].LegendItems[position_datapoint] as LegendItem;
                        var script = tag.ValueScript;
                        legendItem.Content = script.ToString();
                    }
                }
            }
        }
#endif
        /// <summary>
        /// Entries are separated by ';', and tag references start with '@'. Returns true as soon as
        /// any referenced tag has type "Float". Entries without '@', and an empty string, give
        /// false.
        /// </summary>
        private bool ValidateFloatTagList(string tag_with_formulas)
        {
            var tags = tag_with_formulas.Split(';');
            for(int i = 0; i < tags.Length; i++)
            {
                var tag = tags[i];
                if (tag.StartsWith("@"))
                {
                    // Eliminate the @ indicator
                    if (ViewerTagManager.GetTagType(tag.Substring(1)) == "Float")
                    {
                        return true;
                    }

                }
            }
            return false;
        }
#if false // repeat of GScatterGraph.4.cs
        /// <summary>
        /// Restyles every configured series. It uses markers for scatter (SubType 0) or when
        /// ShowMarkers is on, and a plain background-coloured style otherwise.
        /// </summary>
        public override void updateSeriesStyle()
        {
            if (_chart != null && _chart.Series != null)
            {
                for (int position_series = 0; position_series < Config.Series.Count; position_series++)
                {
                    if (position_series < Config.Series.Count)
                    {
                        // Runs only when a target series exists, either in chartSeries or in the
                        // chart itself.
                        if ((chartSeries != null && chartSeries.Count >= (position_series + 1)) || _chart.Series.Count >= (position_series + 1))
                        {
                            if (Config.SubType.SelectedIndex == 0 || Config.ShowMarkers.Value)
                            {
                                // In the marker branch, a series with no colour keeps whatever
                                // DataPointStyle it already has.
                                if (Config.Series[position_series].Color != null && _chart.Series.Count > position_series)
                                {
                                    // Float tags switch the marker style into its interval form,
                                    // which uses NumberOfDecimals.
                                    var showAsInterval = ValidateFloatTagList(Config.Series[position_series].Values);

                                    // The marker style is always built from the chart's own
                                    // series, even when it is applied to a chartSeries entry.
                                    var style = PropChartConfig.GetDataPointStyleWithMarker((DataPointSeries)_chart.Series[position_series], Config.Series[position_series].Color, showAsInterval, NumberOfDecimals.Value);
                                    // A chartSeries entry takes precedence over the chart's series
                                    // at the same position.
                                    if (chartSeries != null && chartSeries.Count > position_series)
                                    {
                                        chartSeries[position_series].DataPointStyle = style;
                                    }
                                    else
                                    {
                                        if (_chart.Series.Count >= (position_series + 1))
                                            ((DataPointSeries)_chart.Series[position_series]).DataPointStyle = style;
                                    }
                                }
                            }
                            else
                            {
                                // In this branch a style is applied even without a colour. The
                                // Background setter is added only when a colour is set.
                                var m_style = PropChartConfig.GetDataPointStyle();
                                if (Config.Series[position_series].Color != null)
                                    ((Style)m_style).Setters.Add(new Setter(Control.BackgroundProperty, Config.Series[position_series].Color));
                                if (chartSeries != null)
                                {
                                    if (chartSeries.Count > position_series)
                                    {
                                        chartSeries[position_series].DataPointStyle = m_style;
                                    }
                                    else
                                    {
                                        if (_chart.Series.Count >= (position_series + 1))
                                            ((DataPointSeries)_chart.Series[position_series]).DataPointStyle = m_style;
                                    }
                                }
                                else
                                {
                                    if (_chart.Series.Count > position_series)
                                        ((DataPointSeries)_chart.Series[position_series]).DataPointStyle = m_style;
                                }
                            }
                        }
                    }
                }
            }
        }
#endif
    }
}
