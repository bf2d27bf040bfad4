/*
 * Sets the dependent (vertical) axis range of a scatter chart from its data. The chart is either
 * the component itself or the content of the component's ContentControl. A first pass finds the
 * smallest and largest point values across all series. A second pass gives every series' linear
 * dependent axis that range, widened by 5% on each side.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using Kernel.DialogHelper;
using Kernel.Kernel;

namespace Graphics.Objects.ChartObjects;

public partial class GScatterGraph : GAbstractGraph
{
    /// <summary>
    /// Update min and max values of the scatter series.
    /// </summary>
    public void UpdateScatterSeriesMinMaxValues()
    {
        // Both bounds start at zero, so the range always includes zero; for values 2 to 10 the
        // result is min 0, max 10.
        var max = 0.0;
        var min = 0.0;
        var chart = _component is Chart
            ? (Chart)_component
            : (Chart)((ContentControl)_component).Content;

        foreach (var series in chart.Series)
        {
            var serie = (ScatterSeries)series;

            // The key type of each series' ItemsSource follows the category setting: double keys
            // for integer categories, string keys otherwise.
            if (Config.IsCategoryInteger())
                foreach (var values in (serie.ItemsSource as ObservableCollection<KeyValuePair<double, double>>))
                {
                    if (values.Value > max)
                        max = values.Value;
                    if (values.Value < min)
                        min = values.Value;
                }
            else
                foreach (var values in (serie.ItemsSource as ObservableCollection<KeyValuePair<string, double>>))
                {
                    if (values.Value > max)
                        max = values.Value;
                    if (values.Value < min)
                        min = values.Value;
                }
        }

        // This runs only after every series has been scanned, so all axes get the same shared
        // range; for min 0 and max 10 the axis becomes -0.5 to 10.5.
        foreach (var series in chart.Series)
        {
            var serie = (ScatterSeries)series;
            // Series whose dependent axis is not a LinearAxis keep their current range.
            if (serie.ActualDependentRangeAxis is not LinearAxis)
                continue;

            ((LinearAxis)serie.ActualDependentRangeAxis).Minimum = null;
            ((LinearAxis)serie.ActualDependentRangeAxis).Maximum = null;
            ((LinearAxis)serie.ActualDependentRangeAxis).Minimum = min - (max - min) * 0.05;
            ((LinearAxis)serie.ActualDependentRangeAxis).Maximum = max + (max - min) * 0.05;
        }
    }
}
