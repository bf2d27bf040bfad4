using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using System.IO;
using ConfigSuite.AttributeHelper;
using Editors;
using Editors.PropertyObjects;

namespace Graphics.Objects.ChartObjects;

public partial class GBarGraph : GAbstractGraph
{
    void UpdateAxisRanges()
    {
        // Both bounds start at 0, so the computed range always includes zero, even when every
        // value is positive or every value is negative.
        double v2 = 0;
        double v3 = 0;
        Chart ch;
        if (_component is Chart)
            ch = _component as Chart;
        else
            ch = (_component as ContentControl).Content as Chart;
        // One range is taken over all series, so every series is drawn against the same value
        // scale.
        foreach (ISeries s in ch.Series)
        {
            var lb = (DataPointSingleSeriesWithAxes)s;
            IEnumerable v = lb.ItemsSource;
            if (v is ObservableCollection<KeyValuePair<string, double>> opair)
            {
                foreach (var v1 in opair)
                {
                    if (v1.Value > v2) v2 = v1.Value;
                    if (v1.Value < v3) v3 = v1.Value;
                }
            }
            else if (v is List<KeyValuePair<object, object>> pair)
            {
                foreach (var v1 in pair)
                {
                    double v0;
                    // Values that do not parse as a double are skipped and leave the range
                    // unchanged.
                    if (double.TryParse(v1.Value.ToString(), out v0) && v0 > v2) v2 = v0;
                    if (double.TryParse(v1.Value.ToString(), out v0) && v0 < v3) v3 = v0;
                }
            }
        }
        foreach (ISeries s in ch.Series)
        {
            // This cast throws if any series is not a single series with axes.
            var cs = (DataPointSingleSeriesWithAxes)s;
            LinearAxis li;
            if (cs.ActualDependentRangeAxis is LinearAxis)
            {
                li = cs.ActualDependentRangeAxis as LinearAxis;
                // Each side gets a margin of 5% of the span; values from -10 to 30 give a span of
                // 40 and an axis from -12 to 32. With no nonzero value the span is 0, so both
                // bounds end up at 0.
                li.Minimum = v3 - (v2 - v3) * 0.05;
                li.Maximum = v2 + (v2 - v3) * 0.05;
            }
            if (cs.ActualDependentRangeAxis is Axis)
                ((Axis)cs.ActualDependentRangeAxis).Foreground = Config.AxisColor.SelectedBrush;
            if (cs.ActualIndependentAxis is Axis)
                ((Axis)cs.ActualIndependentAxis).Foreground = Config.AxisColor.SelectedBrush;
        }
    }
#if false // repeat of GBarGraph.4.cs
    protected override int getTypeIndex()
    {
        return 3;
    }
    public override void updateSeriesStyle()
    {
        for (int i = 0; i < Config.Series.Count; i++)
        {
            if (Config.Series[i].Color == null) continue;
            // The series is skipped only when neither dataSeries nor _chart.Series has an entry at
            // index i.
            if (!(dataSeries != null && dataSeries.Count >= i + 1)
                && (_chart == null || _chart.Series == null || _chart.Series.Count < i + 1))
                continue;

            Style style = new Style();
            // Bars get their 1-pixel gap above and below, columns to the left and right.
            bool isBar = dataSeries != null && dataSeries.Count >= i + 1
                ? dataSeries[i] is System.Windows.Controls.DataVisualization.Charting.BarSeries
                : _chart.Series[i] is System.Windows.Controls.DataVisualization.Charting.BarSeries;
            
            // The series fill XAML is spliced straight into the template text, so it must be
            // well-formed XAML or XamlReader.Load throws.
            byte[] byteArray = Encoding.UTF8.GetBytes(
                @"
                    <ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
                                     xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'                        
                                     xmlns:s='clr-namespace:System;assembly=mscorlib'>
                        <Border BorderBrush='Black' BorderThickness='1' Margin='" + (isBar ? "0,1,0,1" : "1,0,1,0") + @"'>" +
                        Config.Series[i].GetXamlFill() + @"</Border>
                    </ControlTemplate>");
            MemoryStream stream = new MemoryStream(byteArray);

            style.Setters.Add(new Setter(
                    Control.TemplateProperty,
                    (ControlTemplate)XamlReader.Load(stream)));
            style.Setters.Add(new Setter(
                    Control.BackgroundProperty,
                    Config.Series[i].Color));

            if (dataSeries != null && dataSeries.Count >= i + 1)
                dataSeries[i].DataPointStyle = style;
            else
                ((DataPointSeries)_chart.Series[i]).DataPointStyle = style;
        }
        
    }
#endif
}
