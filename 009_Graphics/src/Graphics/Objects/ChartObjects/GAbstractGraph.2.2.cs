/*
 * Applies appearance settings to the chart held in _chart: legend text and a generated legend
 * Style, border thickness, plot area background and axis label formatting. Each method builds a
 * new Style or value and assigns it over the chart's current one, so calling it again replaces
 * earlier settings rather than adding to them. Legend text comes from the Config.Series names or,
 * for XY scatter graphs, from the data point series titles when their count matches the legend
 * items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using System.Windows.Media;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects.ChartObjects {
	public partial class GAbstractGraph: AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals {

        /// <summary>
        /// Update legend appearance
        /// </summary>
        public void updateLegend( Brush legendColor = null) {
			// Legend items are matched to series by position, so Config.Series needs at least as
			// many entries as the chart has legend items.
			for (int i = 0; i < _chart.LegendItems.Count; ++i) {
				var legendItem = _chart.LegendItems[i] as LegendItem;
				if (legendItem != null) {
					if (this is GScatterGraph) {
						if (((GScatterGraph) this).Config.SubType.SelectedIndex == (int) ScatterSubTypes.XY) {
							// Titles are used only when the counts are equal, so index i points at
							// the same series in both lists; otherwise the series name is used.
							if (((GScatterGraph) this).ChartDataPointSeries != null &&
								((GScatterGraph) this).ChartDataPointSeries.Count == _chart.LegendItems.Count)
								legendItem.Content =
                                    ((GScatterGraph)this).ChartDataPointSeries[i].Title;
							else
								legendItem.Content = Config.Series[_chart.LegendItems.IndexOf(legendItem)].NameSerie;
						} else
							legendItem.Content = Config.Series[_chart.LegendItems.IndexOf(legendItem)].NameSerie;
					} else
						legendItem.Content = Config.Series[_chart.LegendItems.IndexOf(legendItem)].NameSerie;

					// Translation runs after the text is chosen and looks up its string form.
					if (LanguageHelper.IsLanguageEnabled)
						legendItem.Content = LanguageHelper.GetLanguageValue(legendItem.Content.ToString());
				}
			}

			Style legendStyle = new Style() {TargetType = typeof (System.Windows.Controls.DataVisualization.Legend)};
            if (legendColor != null)
				legendStyle.Setters.Add(new Setter (Control.ForegroundProperty, legendColor));
			else
				legendStyle.Setters.Add(new Setter (Control.ForegroundProperty, chartConfig.LegendColor.SelectedBrush));

			// A zero font size, height or width collapses the legend to zero in every dimension,
			// which hides it.
			if (legendFont.Size == 0 || legendSize.Height.Value == 0 || legendSize.Width.Value == 0) {
				legendStyle.Setters.Add(new Setter (FrameworkElement.WidthProperty, 0.0));
				legendStyle.Setters.Add(new Setter (FrameworkElement.HeightProperty, 0.0));
				legendStyle.Setters.Add (new Setter(FrameworkElement.MinHeightProperty, 0.0));
				legendStyle.Setters.Add(new Setter (FrameworkElement.MaxHeightProperty, 0.0));
				legendStyle.Setters.Add(new Setter (FrameworkElement.MinWidthProperty, 0.0));
				legendStyle.Setters.Add(new Setter (FrameworkElement.MaxWidthProperty, 0.0));
			} else {

				// Setting Min and Max to the same value fixes the size; a height of 40 gives
				// MinHeight and MaxHeight both 40.
				var height = legendSize.Height.Value.Value;
				var width = legendSize.Width.Value.Value;
				legendStyle.Setters.Add(new Setter  (FrameworkElement.MinHeightProperty, height));
				legendStyle.Setters.Add (new Setter (FrameworkElement.MaxHeightProperty, height));
				legendStyle.Setters.Add(new Setter (FrameworkElement.MinWidthProperty, width));
				legendStyle.Setters.Add(new Setter (FrameworkElement.MaxWidthProperty, width));
				legendStyle.Setters.Add(new Setter(Control.FontFamilyProperty, new FontFamily(legendFont.Family)));
				// Comparing with true treats an unset flag as not bold; the italic check below
				// works the same way.
				if (legendFont.Bold == true)
					legendStyle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
				if (legendFont.Italic == true)
					legendStyle.Setters.Add(new Setter(Control.FontStyleProperty, FontStyles.Italic));
				legendStyle.Setters.Add(new Setter (Control.FontSizeProperty, legendFont.Size));
				legendStyle.Setters.Add(new Setter (FrameworkElement.MarginProperty, new Thickness(5)));
            }

			_chart.LegendStyle = legendStyle;
		}
		
		/// <summary>
		/// Returns -1 unless a derived graph overrides it.
		/// </summary>
		protected virtual int getTypeIndex() => -1;

		/// <summary>
		/// Update grid border appearance
		/// </summary>
		public void updateGridBorder(bool showGridBorder) {
			// The border is either one unit wide or absent.
			if (showGridBorder == true)
				_chart.BorderThickness = new Thickness(1);
			else
				_chart.BorderThickness = new Thickness(0);
		}

		/// <summary>
		/// Update Plot area appearance
		/// </summary>
		public void createPlotAreaStyle(Brush color) {
			Style style = new Style() {TargetType = typeof(Grid)};
			style.Setters.Add(new Setter (Panel.BackgroundProperty, color));
			// Grid lines are switched off so only the background colour shows in the plot area.
			style.Setters.Add(new Setter (Grid.ShowGridLinesProperty, false));

			_chart.PlotAreaStyle = style;
		}

		/// <summary>
		/// Update axis label rounding (DisplayAxis)
		/// </summary>
		public void updateRoundValues () {
			Style roundValuesStyle = new Style(typeof(AxisLabel));
			// When rounding is off or unset the style becomes null, which clears any rounding
			// style set earlier on each axis.
			if (Config.RoundValues != null && Config.RoundValues.Value == true) {
				// A binding with no path hands the label's data context to the converter, whose
				// result becomes the label's format string.
				roundValuesStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty,
					new Binding() {
						Converter = new DecimalCountConverter() {DecimalCount = (int)Config.DecimalCount.Value}
					}));
			} else
				roundValuesStyle = null;

			// Only axes that are DisplayAxis instances receive the style; other axes are left
			// unchanged.
			foreach (var axis in _chart.ActualAxes)
				if (axis is DisplayAxis)
					((DisplayAxis) axis).AxisLabelStyle = roundValuesStyle;
		}
	}
}
