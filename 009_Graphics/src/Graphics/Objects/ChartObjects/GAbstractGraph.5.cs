/*
 * Restyles the chart's line series by building a new polyline style for each one. Each change
 * copies the setters of the current style, leaves out the ones it replaces, adds the new setters
 * and assigns the result. The class also sets defaults for the title, its alignment options, the
 * fonts and the legend size, releases the brush animator, and reloads the chart after the base
 * cache setup.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using System.Windows.Shapes;
using XamlAnimatedGif;

namespace Graphics.Objects.ChartObjects
{
  public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
  {

    /// <summary>
    /// serieNumber indexes _chart.Series. Type 0 only removes the dash and cap setters, so the line
    /// draws solid. Type 1 makes it dashed and type 2 makes it dotted.
    /// </summary>
    public void ChangeLineType(int serieNumber, int type)
    {
      if (_chart == null || _chart.Series.Count <= serieNumber)
        return;

      var serie = _chart.Series[serieNumber];
      // Any type outside 0 to 2 leaves the series unchanged.
      if (type < 0 || type >= 3)
        return;

      if (serie is LineSeries)
      {
        // A new Style is built because a WPF Style that is already in use is sealed and cannot
        // take new setters.
        var style = new Style(typeof(Polyline));

        var polyStyle = ((LineSeries)serie).PolylineStyle;
        if (polyStyle != null)
        {
          foreach (var setter in polyStyle.Setters)
          {
            var set = (Setter)setter;
            // Setters for other properties, such as colour and thickness, are carried over to the
            // new style.
            if (!(set.Property.Name == "StrokeDashArray" || set.Property.Name == "StrokeStartLineCap" || set.Property.Name == "StrokeDashCap"))
            {
              style.Setters.Add(set);
            }
          }
        }

        if (type == 1)
        {
          // Dash and gap lengths are multiples of the stroke thickness. With an odd count, the
          // pattern of 2, 3, 2 keeps alternating between dash and gap as it repeats.
          style.Setters.Add(new Setter(Polyline.StrokeDashArrayProperty, new DoubleCollection(new double[] { 2, 3, 2 })));
        }
        else if (type == 2)
        {
          // Dashes of length 0 with gaps of 2 draw as dots only because the round caps added below
          // give each dash a visible end.
          style.Setters.Add(new Setter(Polyline.StrokeDashArrayProperty, new DoubleCollection(new double[] { 0, 2})));
          style.Setters.Add(new Setter(Polyline.StrokeDashCapProperty, PenLineCap.Round));
          style.Setters.Add(new Setter(Polyline.StrokeEndLineCapProperty, PenLineCap.Round));
          style.Setters.Add(new Setter(Polyline.StrokeStartLineCapProperty, PenLineCap.Round));
          style.Setters.Add(new Setter(Polyline.StrokeEndLineCapProperty, PenLineCap.Round));
        }

        ((LineSeries)serie).PolylineStyle = style;
      }
    }

    public void ChangeSeriesThickness(double thickness)
    {
      // The method is called for every series, and ChangeSerieThickness ignores series that are
      // not line series.
      for (int i = 0; _chart != null && i < _chart.Series.Count; i++)
      {
        ChangeSerieThickness(i, thickness);
      }
    }

    public void ChangeSerieThickness(int serieNumber, double thickness)
    {
      if (_chart == null || _chart.Series.Count <= serieNumber)
        return;

      var serie = _chart.Series[serieNumber];
            
      if (serie is LineSeries)
      {
        var polyStyle = ((LineSeries)serie).PolylineStyle;
        var newStyle = new Style(typeof(Polyline));
        if (polyStyle != null)
        {
          foreach (var setter in polyStyle.Setters)
          {
            var set = (Setter)setter;
            // The old thickness setter is left out so the new style holds a single StrokeThickness
            // setter.
            if (set.Property.Name != "StrokeThickness")
            {
              newStyle.Setters.Add(set);
            }
          }          
        }
        newStyle.Setters.Add(new Setter(Polyline.StrokeThicknessProperty, thickness));
          
        ((LineSeries)serie).PolylineStyle = newStyle;
      }
    }

    public virtual void SetDefaults()
    {
      Title.IsEnabled = true;
      // An existing title expression is kept, and "Chart" is used only when it is empty.
      if(string.IsNullOrEmpty(this.Title.Expression))
        Title.Expression = "Chart";
      Title.AcceptNumericConstants = true;
      Title.AcceptStringConstants = true;

      titleAlignment.Options = new List<string>();
      titleAlignment.Options.Add("Center");
      titleAlignment.Options.Add("Left");
      titleAlignment.Options.Add("Right");
      // Index 0 selects "Center".
      titleAlignment.SelectedIndex = 0;

      TitleFormat.Family = "Segoe UI";
      TitleFormat.Size = 18;

      legendSize = new GSizeLegend();
      
      legendSize.Height.Value = 100;
      legendSize.Width.Value = 100;
      
      LegendFormat.Family = "Segoe UI";
      LegendFormat.Size = 12;

      Config.loadSubTypes(getTypeIndex());

      return;
    }

    void DisposeAnimator()
    {
      if (brushAnimator == null)
        return;

            brushAnimator.Dispose();
      // Setting the field to null makes a second call return early.
      brushAnimator = null;
    }

    public override void InitializeCacheFunctions()
    {
      base.InitializeCacheFunctions();
      InitReloadChart();
    }

  }
}
