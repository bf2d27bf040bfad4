using Graphics.Configuration;
using Graphics.Editors.Converters;
using Graphics.Editors.Properties;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Graphics.Objects.ChartObjects;

public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
{
    /// <summary>
    /// Disposes the animator of the animated background brush and nulls the field, so a second call
    /// does nothing.
    /// </summary>
    private void ReleaseGifAnimator()
    {
        if (brushAnimator is not null)
        {
            brushAnimator.Dispose();
            brushAnimator = null;
        }
    }

#if false // repeat of GAbstractGraph.5.cs
    public void ChangeLineType(int serieNumber, int type)
    {
        if (_chart is null)
            return;
        if (_chart.Series.Count <= serieNumber)
            return;
        var serie = _chart.Series[serieNumber];
        // Only 0 (solid), 1 (dashed) and 2 (dotted) are accepted; any other value leaves the
        // series unchanged.
        if (type < 0 || type >= 3)
            return;
        if (serie is LineSeries)
        {
            // A Style cannot be changed once it is in use, so a new Polyline style is built from
            // the old setters and assigned in place of the old one.
            var polyline = ((LineSeries)serie).PolylineStyle;
            Style newPolyline = new Style(typeof(Polyline));
            if (polyline is not null)
            {
                foreach (Setter setter in polyline.Setters)
                {
                    // Dash setters from the old style are left out so the chosen line type does
                    // not stack on an earlier one.
                    if (setter.Property.Name == "StrokeDashArray")
                        continue;
                    if (setter.Property.Name == "StrokeDashCap")
                        continue;
                    if (setter.Property.Name == "StrokeStartLineCap")
                        continue;
                    newPolyline.Setters.Add(setter);
                }
            }
            switch(type)
            {
                // Solid adds no dash setters, so dropping the old ones is all that is needed.
                case 0:
                    break;
                case 1:
                    newPolyline.Setters.Add(new Setter(Shape.StrokeDashArrayProperty, new DoubleCollection(new double[] { 2, 3, 2 })));
                    break;
                case 2:
                    // A zero-length dash with round caps draws each dash as a round dot; the gap
                    // of 2 is measured in stroke thicknesses.
                    newPolyline.Setters.Add(new Setter(Shape.StrokeDashArrayProperty, new DoubleCollection(new double[] { 0, 2 })));
                    newPolyline.Setters.Add(new Setter(Shape.StrokeDashCapProperty, PenLineCap.Round));
                    newPolyline.Setters.Add(new Setter(Shape.StrokeEndLineCapProperty, PenLineCap.Round));
                    newPolyline.Setters.Add(new Setter(Shape.StrokeStartLineCapProperty, PenLineCap.Round));
                    newPolyline.Setters.Add(new Setter(Shape.StrokeEndLineCapProperty, PenLineCap.Round));
                    break;
            }
            
            ((LineSeries)serie).PolylineStyle = newPolyline;
        }
    }

    public void ChangeSeriesThickness(double thickness)
    {
        // This loop reads _chart before any null check, unlike the single-series method it calls.
        for (int serieNumber = 0; serieNumber < _chart.Series.Count; serieNumber++)
            ChangeSerieThickness(serieNumber, thickness);
    }

    public void ChangeSerieThickness(int serieNumber, double thickness)
    {
        if (_chart is null)
            return;
        if (_chart.Series.Count <= serieNumber)
            return;
        var serie = _chart.Series[serieNumber];
        // Series other than LineSeries are skipped, as is any index past the end of Series.
        if (serie is LineSeries)
        {
            var polyline = ((LineSeries)serie).PolylineStyle;
            Style newPolyline = new Style(typeof(Polyline));
            if (polyline is null)
            {
                newPolyline = new Style(typeof(Polyline));
            }
            else
            {
                var setters = polyline.Setters.GetEnumerator();
                Setter setter;
                while (setters.MoveNext())
                {
                    setter = ((Setter)setters.Current);
                    // The old thickness setter is dropped so the new one below is the only
                    // StrokeThickness in the style.
                    if (setter.Property.Name != "StrokeThickness")
                        newPolyline.Setters.Add(setter);
                }

            }
            newPolyline.Setters.Add(new Setter(Shape.StrokeThicknessProperty, thickness));
            ((LineSeries)serie).PolylineStyle = newPolyline;
        }
    }

    public virtual void SetDefaults()
    {
        // An existing title expression is kept; "Chart" is used only when it is null or empty.
        if(string.IsNullOrEmpty(Title.Expression))
            Title.Expression = "Chart";
        Title.AcceptStringConstants = true;
        Title.AcceptNumericConstants = true;
        Title.IsEnabled = true;
        TitleFormat.Size = 18;
        TitleFormat.Family = "Segoe UI";
        LegendFormat.Size = 12;
        LegendFormat.Family = "Segoe UI";
        titleAlignment.Options = new List<string>();
        titleAlignment.Options.Add("Center");
        titleAlignment.Options.Add("Left");
        titleAlignment.Options.Add("Right");
        // Index 0 selects "Center", the first option added.
        titleAlignment.SelectedIndex = 0;
        legendSize = new GSizeLegend();
        legendSize.Height.Value = 100;
        legendSize.Width.Value = 100;
        Config.loadSubTypes(getTypeIndex());
    }

    public override void InitializeCacheFunctions()
    {
        base.InitializeCacheFunctions();
        // The reload routine is set up after the base cache functions.
        InitReloadChart();
    }
#endif

}
