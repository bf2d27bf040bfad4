/*
 * Applies styling from this graph's configuration to the chart held in _chart: legend text,
 * colour, font and size; border thickness; plot area background; and axis label number format.
 * Each method builds a new Style or value and assigns it to the chart, replacing what was there,
 * so the methods can be called in any order and again after the configuration changes.
 * updateLegend expects the chart's legend items to line up by position with the configured series.
 */
using Graphics.Editor.Controls;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using System.Windows.Media;

namespace Graphics.Objects.ChartObjects
{
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// A non-null legendColor is used in place of the configured legend colour for this call
        /// only.
        /// </summary>
        public void updateLegend(Brush legendColor = null)
        {
            for (int i = 0; i < this._chart.LegendItems.Count; i++)
            {
                LegendItem li = this._chart.LegendItems[i] as LegendItem;
                if (li != null)
                {
                    // Scatter graphs with subtype index 1 take titles from ChartDataPointSeries,
                    // but only when its count equals the number of legend items; otherwise the
                    // title comes from Config.Series at the item's own position.
                    if (this is GScatterGraph && ((GScatterGraph)this).Config.SubType.SelectedIndex == 1 && ((GScatterGraph)this).ChartDataPointSeries != null && ((GScatterGraph)this).ChartDataPointSeries.Count == this._chart.LegendItems.Count)
                        li.Content = ((GScatterGraph)this).ChartDataPointSeries[i].Title;
                    else
                        li.Content = this.Config.Series[this._chart.LegendItems.IndexOf(li)].NameSerie;
                    // Translation runs after the title is chosen, so it applies to both title
                    // sources.
                    if (LanguageHelper.IsLanguageEnabled)
                        li.Content = LanguageHelper.GetLanguageValue(li.Content.ToString());
                }
            }

            Style legendStyle = new Style { TargetType = typeof(Legend) };

            if (legendColor != null)
                legendStyle.Setters.Add(new Setter(Control.ForegroundProperty, legendColor));
            else
                legendStyle.Setters.Add(new Setter(Control.ForegroundProperty, this.chartConfig.LegendColor.SelectedBrush));

            // If the font size, width or height is zero, the legend is collapsed by forcing every
            // size bound to 0. For example, height 40 with width 0 still hides it.
            if (this.legendFont.Size == 0 || this.legendSize.Height.Value == 0 || this.legendSize.Width.Value == 0)
            {
                legendStyle.Setters.Add(new Setter(WidthProperty, 0.0));
                legendStyle.Setters.Add(new Setter(HeightProperty, 0.0));
                legendStyle.Setters.Add(new Setter(MinHeightProperty, 0.0));
                legendStyle.Setters.Add(new Setter(MaxHeightProperty, 0.0));
                legendStyle.Setters.Add(new Setter(MinWidthProperty, 0.0));
                legendStyle.Setters.Add(new Setter(MaxWidthProperty, 0.0));
            }
            else
            {
                // Min and max get the same value, pinning the legend to exactly the configured
                // size (e.g. 120 by 40) regardless of its content.
                double minHeight = this.legendSize.Height.Value;
                double minWidth = this.legendSize.Width.Value;
                legendStyle.Setters.Add(new Setter(MinHeightProperty, minHeight));
                legendStyle.Setters.Add(new Setter(MaxHeightProperty, minHeight));
                legendStyle.Setters.Add(new Setter(MinWidthProperty, minWidth));
                legendStyle.Setters.Add(new Setter(MaxWidthProperty, minWidth));
                legendStyle.Setters.Add(new Setter(Control.FontFamilyProperty, new FontFamily(this.legendFont.Family)));
                // Bold and Italic are nullable; null or false leaves the default weight and style.
                if (this.legendFont.Bold.HasValue && this.legendFont.Bold.Value)
                    legendStyle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
                if (this.legendFont.Italic.HasValue && this.legendFont.Italic.Value)
                    legendStyle.Setters.Add(new Setter(Control.FontStyleProperty, FontStyles.Italic));
                legendStyle.Setters.Add(new Setter(Control.FontSizeProperty, this.legendFont.Size));
                legendStyle.Setters.Add(new Setter(MarginProperty, new Thickness(5.0)));
            }
            // A new Style replaces the old one whole, so a setter from an earlier call, such as
            // bold, does not carry over once unset.
            this._chart.LegendStyle = legendStyle;
        }

        /// <summary>
        /// The base class returns -1; derived graphs may override it.
        /// </summary>
        protected virtual int getTypeIndex()
        {
            return -1;
        }

        public void updateGridBorder(bool showGridBorder)
        {
            // Shows the border at thickness 1 or hides it with thickness 0.
            if (showGridBorder)
            {
                this._chart.BorderThickness = new Thickness(1.0);
            }
            else
            {
                this._chart.BorderThickness = new Thickness(0.0);
            }
        }

        public void createPlotAreaStyle(Brush color)
        {
            Style plotAreaStyle = new Style();
            plotAreaStyle.TargetType = typeof(Grid);
            plotAreaStyle.Setters.Add(new Setter(Panel.BackgroundProperty, color));
            // Setting the plot area Grid's own grid lines to false leaves only the background from
            // this style.
            plotAreaStyle.Setters.Add(new Setter(Grid.ShowGridLinesProperty, false));
            this._chart.PlotAreaStyle = plotAreaStyle;
        }

        public void updateRoundValues()
        {
            Style axisStyle;

            // A null RoundValues counts as off; a null axisStyle then clears any earlier label
            // format so axes fall back to their default labels.
            if (this.Config.RoundValues != null && this.Config.RoundValues.Value)
            {
                axisStyle = new Style(typeof(AxisLabel));
                axisStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, new Binding() { Converter = new DecimalCountConverter() { DecimalCount = (int)this.Config.DecimalCount.Value } }));
            }
            else
                axisStyle = null;

            IEnumerator<IAxis> axisEnum = this._chart.ActualAxes.GetEnumerator();
            try
            {
                // Only DisplayAxis instances carry AxisLabelStyle; other axes are passed over. The
                // try/finally disposes the enumerator as a foreach loop would.
                while (axisEnum.MoveNext())
                {
                    var axis = (Axis)axisEnum.Current;
                    if (axis is DisplayAxis)
                        ((DisplayAxis)axis).AxisLabelStyle = axisStyle;
                }
            }
            finally
            {
                if (axisEnum != null)
                    axisEnum.Dispose();
            }
        }
    }
}
