/*
 * Keeps a chart's series in step with tag values. Points are replaced or appended in the series'
 * key/value collections, legend entries show the formatted tag value, and each configured series
 * gets a data point style. The chart is either the component itself or the content of a
 * ContentControl that wraps it. Config.SubType.SelectedIndex picks the series kind (0 scatter, 1
 * line, otherwise area) and decides whether a line update may grow its collection. The two item
 * getters return null unless their isDouble flag matches their key type, so callers get only one
 * kind of collection.
 */
using Graphics.Objects;
using Editors.PropertyObjects;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Windows.Controls.DataVisualization.Charting;
using WPFHelpers.Converters;
using System.Collections.ObjectModel;


namespace Graphics.Objects.ChartObjects;

/// <summary>
/// Control ScatterGraph
/// </summary>
public partial class GScatterGraph : GAbstractGraph
{

    #region Methods
    /// <summary>
    /// Writes a point whose X is the tag value and whose Y is pointValue, then rebinds the series
    /// so the chart redraws.
    /// </summary>
    private void UpdateNumericPoint(ITagProperty tagProperty, int serie, int index, ObservableCollection<KeyValuePair<double, double>> data, double pointValue)
    {
        // Replacing keeps the point's position. Otherwise the collection is grown up to index.
        if (data.Count > index)
        {
            if (tagProperty.Type.Equals(EnumTagType.Float))
                data[index] = new KeyValuePair<double, double>(tagProperty.ValueReal, pointValue);
            else
                data[index] = new KeyValuePair<double, double>(tagProperty.ValueInt, pointValue);
        }
        else
        {
            if (tagProperty.Type.Equals(EnumTagType.Float))
            {
                // Pads with (0,0) until the new point lands exactly at index. For example, Count 2
                // and index 4 adds two padding points, then the tag point at position 4. A newly
                // added point gets Y 0, not pointValue.
                while (data.Count < index)
                    data.Add(new KeyValuePair<double, double>(0, 0));
                var obj = new KeyValuePair<double, double>(tagProperty.ValueReal, 0);
                data.Add(obj);
            }
            else
            {
                while (data.Count < index)
                {
                    var obj = new KeyValuePair<double, double>(0, 0);
                    data.Add(obj);
                }
                var obj2 = new KeyValuePair<double, double>(tagProperty.ValueReal, 0);
                data.Add(obj2);
            }
        }

        // Setting ItemsSource to null before assigning the same collection again forces the series
        // to reload its items, even when the collection instance has not changed.
        var chart = _component is Chart ? (Chart)_component : (Chart)((System.Windows.Controls.ContentControl)_component).Content;

        ((DataPointSingleSeriesWithAxes)chart.Series[serie]).ItemsSource = null;
        ((DataPointSingleSeriesWithAxes)chart.Series[serie]).ItemsSource = data;
    }
    /// <summary>
    /// Label variant of UpdateNumericPoint. The X key is text, so float and non-float tags are
    /// turned into strings in different ways.
    /// </summary>
    private void UpdateLabelPoint(ITagProperty tagProperty, int serie, int index, ObservableCollection<KeyValuePair<string, double>> data, double pointValue)
    {
      
        // Replacing an existing entry uses the tag's Value text for floats and its ValueScript
        // text otherwise.
        if (data.Count > index)
        {
            if(tagProperty.Type.Equals(EnumTagType.Float))
            data[index] = new KeyValuePair<string, double>(tagProperty.Value.ToString(), pointValue);
            else
                data[index] = new KeyValuePair<string, double>(tagProperty.ValueScript.ToString(), pointValue);
        }
        else
        {
            // When appending, no padding is added, so the new entry goes at the end whatever index
            // is.
            if (tagProperty.Type.Equals(EnumTagType.Float))
            {
                // The converter is created on first use and reused. UpdateLegendItem shares the
                // same instance.
                if (exponentialConverter == null)
                    exponentialConverter = new ExponentialToDoubleConverter();
                // Formats the float with NumberOfDecimals and the current thread culture, so the
                // label matches how the value is shown elsewhere in the chart.
                var value = exponentialConverter.Convert(tagProperty.ValueReal, typeof(double), this.NumberOfDecimals.Value, System.Threading.Thread.CurrentThread.CurrentCulture).ToString();

                var obj = new KeyValuePair<string, double>(value.ToString(), 0);
                data.Add(obj);
            }
            else
            {
                var obj = new KeyValuePair<string, double>(tagProperty.ValueScript.ToString(), 0);
                data.Add(obj);
            }
        }

        var chart = _component is Chart ? (Chart)_component : (Chart)((System.Windows.Controls.ContentControl)_component).Content;

        ((DataPointSingleSeriesWithAxes)chart.Series[serie]).ItemsSource = null;

        ((DataPointSingleSeriesWithAxes)chart.Series[serie]).ItemsSource = data;
    }
    
    /// <summary>
    /// Writes the tag value as Y, with xValue as X. Unlike the point updaters, it does not rebind
    /// the series, so the caller relies on the collection raising its own change notifications.
    /// </summary>
    private void UpdateLinePoint(ITagProperty tagProperty, int serie, int index, ObservableCollection<KeyValuePair<double, double>> data, double xValue)
    {
        var count = data.Count;
        // Only the line subtype may grow the collection. Appended points use X 0, and earlier gaps
        // are padded with (0,0).
        if(Config.SubType.SelectedIndex == 1)
        {
            if (count <= index)
            {
                while(data.Count < index)
                {
                    var obj = new KeyValuePair<double, double>(0, 0);
                    data.Add(obj);
                }
                if(tagProperty.Type == EnumTagType.Float)
                    data.Add(new KeyValuePair<double, double>(0, tagProperty.ValueReal));
                else
                    data.Add(new KeyValuePair<double, double>(0, tagProperty.ValueInt ));
            }
            else
            {
                if (tagProperty.Type == EnumTagType.Float)
                    data[index] = new KeyValuePair<double, double>(xValue, tagProperty.ValueReal);
                else
                    data[index] = new KeyValuePair<double, double>(xValue, tagProperty.ValueInt);
            }
            
        }
        else
        {
            // For the other subtypes an index beyond the collection is ignored, and nothing is
            // added.
            if (count > index)
            {
                if (tagProperty.Type == EnumTagType.Float)
                {
                    data[index] = new KeyValuePair<double, double>(xValue, tagProperty.ValueReal);
                }
                
                else
                {
                    data[index] = new KeyValuePair<double, double>(xValue, tagProperty.ValueInt);
                }

            }
        }
        
    }

    /// <summary>
    /// Returns the series items as string-keyed pairs, or null when isDouble is true. The series is
    /// cast to the class that matches the current subtype, so the subtype and the series type must
    /// agree.
    /// </summary>
    private ObservableCollection<KeyValuePair<string, double>> GetLabelSeriesItems(bool isDouble, int serie)
    {
        ObservableCollection<KeyValuePair<string, double>> data = null;
        if (!isDouble)
        {
            var chart = _component is Chart ? (Chart)_component : (Chart)((System.Windows.Controls.ContentControl)_component).Content;

            if (Config.SubType.SelectedIndex == 0)
            {
                data = ConvertToLabelItems(((ScatterSeries)chart.Series[serie]).ItemsSource);
            }
            else if (Config.SubType.SelectedIndex == 1)
            {
                data = ConvertToLabelItems(((LineSeries)chart.Series[serie]).ItemsSource);
            }
            else
            {
                data = ConvertToLabelItems(((AreaSeries)chart.Series[serie]).ItemsSource);
            }
        }


        return data;
    }
    /// <summary>
    /// A collection that is already string-keyed is returned as the same instance, so edits go
    /// straight to the bound data. Other shapes are copied into a new collection that the series
    /// does not yet use, and that collection must be assigned back as ItemsSource.
    /// </summary>
    private ObservableCollection<KeyValuePair<string, double>> ConvertToLabelItems(object source)
    {
        ObservableCollection<KeyValuePair<string, double>> data = new ObservableCollection<KeyValuePair<string, double>>();
        if (source is ObservableCollection<KeyValuePair<string, double>>)
            return (ObservableCollection<KeyValuePair<string, double>>)source;
        // Each value is turned back into a double by formatting and re-parsing it in the current
        // culture. Pairs whose value does not parse are dropped, so the copy can be shorter than
        // the source and indexes can shift.
        if (source is ObservableCollection<KeyValuePair<object, object>> list)
        {
            foreach (var pair in list)
            {
                var key = pair.Key.ToString();

                if (double.TryParse(pair.Value.ToString(), out var value))
                {
                    data.Add(new KeyValuePair<string, double>(key, value));
                }
            }
        }
        else if (source is ObservableCollection<KeyValuePair<double, double>> list2)
        {
            foreach (var pair in list2)
            {
                var key = pair.Key.ToString();

                if (double.TryParse(pair.Value.ToString(), out var value))
                {
                    data.Add(new KeyValuePair<string, double>(key, value));
                }
            }
        }

        // Any other source type, including null, yields an empty collection.
        return data;
    }

    /// <summary>
    /// Returns the series' own double-keyed collection, or null when isDouble is false. This is a
    /// direct cast, so an ItemsSource of another collection type throws instead of being converted.
    /// </summary>
    private ObservableCollection<KeyValuePair<double, double>> GetNumericSeriesItems(bool isDouble, int serie)
    {
        ObservableCollection<KeyValuePair<double, double>> data = null;
        if (isDouble)
        {
            var chart = _component is Chart ? (Chart)_component : (Chart)((System.Windows.Controls.ContentControl)_component).Content;

            if (Config.SubType.SelectedIndex == 0)
            {
                data = (ObservableCollection<KeyValuePair<double, double>>)((ScatterSeries)chart.Series[serie]).ItemsSource;
            }
            else if (Config.SubType.SelectedIndex == 1)
            {
                data = (ObservableCollection<KeyValuePair<double, double>>)((LineSeries)chart.Series[serie]).ItemsSource;
            }
            else
            {
                data = (ObservableCollection<KeyValuePair<double, double>>)((AreaSeries)chart.Series[serie]).ItemsSource;
            }
        }


        return data;
    }

    /// <summary>
    /// String-keyed counterpart of UpdateLinePoint. The value is always read as ValueReal, whatever
    /// the tag type.
    /// </summary>
    private void UpdateLineLabelPoint(ITagProperty tagProperty, int serie, int index, ObservableCollection<KeyValuePair<string, double>> data, string xValue)
    {
        var count = data.Count;
        // In line mode a missing index appends a single ("0", value) entry at the end, with no
        // padding. Other subtypes only replace existing entries.
        if (Config.SubType.SelectedIndex == 1)
        {
            if (count > index)
            {
                data[index] = new KeyValuePair<string, double>(xValue, tagProperty.ValueReal);

            }
            else
            {
                var obj = new KeyValuePair<string, double>("0", tagProperty.ValueReal);
                data.Add(obj);
            }

        }
        else
        {
            if (count > index)
            {
                data[index] = new KeyValuePair<string, double>(xValue, tagProperty.ValueReal);

            }
        }
    }
    
    /// <summary>
    /// Puts the formatted tag value into one legend entry of one series. An out-of-range series or
    /// legend index returns without any change.
    /// </summary>
    private void UpdateLegendItem(ITagProperty tagProperty, int legendIndext, int serie)
    {
        var chart = _component is Chart ? (Chart)_component : (Chart)((System.Windows.Controls.ContentControl)_component).Content;

        if (chart.Series.Count <= serie)
            return;
        if (chart.Series[serie].LegendItems.Count <= legendIndext)
            return;
        var type = tagProperty.Type;

        // Floats are formatted through the shared exponential converter with the configured
        // decimals. Other tag types show their ValueScript text.
        if (type.Equals(EnumTagType.Float))
        {
            if (exponentialConverter == null)
                exponentialConverter = new ExponentialToDoubleConverter();
            var value = exponentialConverter.Convert(tagProperty.ValueReal, typeof(double), this.NumberOfDecimals.Value, System.Threading.Thread.CurrentThread.CurrentCulture).ToString();

            (chart.Series[serie].LegendItems[legendIndext] as LegendItem).Content = value.ToString();

        }
        else
        {
            var value = tagProperty.ValueScript;
            (chart.Series[serie].LegendItems[legendIndext] as LegendItem).Content = value.ToString();
        }

        
    }
    
    private bool ValidateTagList(string tag)
    {
        string[] tags = tag.Split(';');


        foreach(string singleTag in tags)
        {
            string name = singleTag;

            // Only entries that start with '@' are looked up, and the '@' is removed before the
            // lookup. Whitespace is not trimmed, so " @A" is skipped. An empty list gives false.
            if (!name.StartsWith("@"))
            {
                continue;
            }

            if (Kernel.Tag.ViewerTagManager.GetTagType(name.Substring(1)) == "Float")
            {
                return true;
            }
        }

        return false;
    }
    
    #endregion

    /// <summary>
    /// Applies a style to each configured series. The style goes to both the dataPointSeries list
    /// and the live chart series, wherever either one has an entry at that index.
    /// </summary>
    public override void updateSeriesStyle()
    {
        for (int i = 0; i < Config.Series.Count; i++)
        {
            // If the dataPointSeries list has no entry for i, the chart must have a series at i.
            // Otherwise the style lookup below would index past both.
            if (this.dataPointSeries == null || this.dataPointSeries.Count < i + 1)
            {
                if (this._chart is null) continue;
                if (this._chart.Series is null) continue;
                if (this._chart.Series.Count < i + 1) continue;
            }

            // Scatter charts, and any chart with markers shown, get a marker style. Series with no
            // color are skipped entirely in this branch.
            if (Config.SubType.SelectedIndex == 0 || Config.ShowMarkers.Value)
            {
                if (Config.Series[i].Color == null) continue;

                // Whether the series' value tags include a Float decides how the marker style is
                // built.
                bool isDouble = ValidateTagList(Config.Series[i].Values);

                // The template series comes from the chart when it has a series at i, and from the
                // dataPointSeries list otherwise.
                var dataPointStyle = Editors.PropertyObjects.PropChartConfig.GetDataPointStyleWithMarker(
                    (this._chart != null && this._chart.Series != null && this._chart.Series.Count > i) ? (DataPointSeries)this._chart.Series[i] : this.dataPointSeries[i],
                    Config.Series[i].Color, isDouble, this.NumberOfDecimals.Value);

                if (this.dataPointSeries != null && this.dataPointSeries.Count > i)
                    this.dataPointSeries[i].DataPointStyle = dataPointStyle;

                if (this._chart is null) continue;
                if (this._chart.Series is null) continue;
                if (this._chart.Series.Count <= i) continue;

                ((DataPointSeries)this._chart.Series[i]).DataPointStyle = dataPointStyle;
            }
            else
            {
                // Without markers a plain style is used, and the series color is only added as a
                // Background setter when it is set.
                var dataPointStyle = Editors.PropertyObjects.PropChartConfig.GetDataPointStyle();

                if (Config.Series[i].Color != null)
                    dataPointStyle.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.BackgroundProperty, Config.Series[i].Color));

                if (this.dataPointSeries != null && this.dataPointSeries.Count > i)
                    this.dataPointSeries[i].DataPointStyle = dataPointStyle;

                if (this._chart is null) continue;
                if (this._chart.Series is null) continue;
                if (this._chart.Series.Count <= i) continue;

                ((DataPointSeries)this._chart.Series[i]).DataPointStyle = dataPointStyle;
            }
        }

    }
}
