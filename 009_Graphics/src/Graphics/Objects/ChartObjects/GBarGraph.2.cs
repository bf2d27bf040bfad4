/*
 * Writes tag values into a bar chart in place. Each helper first resolves the Chart, which is
 * either _component itself or the Content of a ContentControl wrapping it, and then replaces one
 * entry of a series' bound items or sets the text of one legend item. A Float tag's label is
 * formatted by a lazily created exponentialConverter, using NumberOfDecimals and the current
 * thread culture; any other tag uses the text of ValueScript. Data point indexes past the end of
 * the bound collection are skipped rather than written.
 */
using Kernel.Tag;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using WPFHelpers.Converters;

namespace Graphics.Objects.ChartObjects
{
    /// <summary>
    /// A bar graph.
    /// </summary>
    public partial class GBarGraph : GAbstractGraph
    {
        /// <summary>
        /// Replaces one data point with a new label and the value passed in by the caller. It
        /// handles two ItemsSource shapes, ObservableCollection&lt;KeyValuePair&lt;string,
        /// double&gt;&gt; and List&lt;KeyValuePair&lt;object, object&gt;&gt;. For example, if the
        /// series has 3 items and dataPointIndex is 3, useObs is false and the list check 3 &lt;= 3
        /// makes the method return.
        /// </summary>
        private void UpdateSeriesValues(ITagProperty model, int serieIndex, int dataPointIndex, double value)
        {
            System.Windows.Controls.DataVisualization.Charting.Chart chart;
            if (_component is System.Windows.Controls.DataVisualization.Charting.Chart)
                chart = (System.Windows.Controls.DataVisualization.Charting.Chart)_component;
            else
                chart = (System.Windows.Controls.DataVisualization.Charting.Chart)(((ContentControl)_component)).Content;

            var listObs = ((DataPointSeries)chart.Series[serieIndex]).ItemsSource as ObservableCollection<KeyValuePair<string, double>>;
            var listObs2 = ((DataPointSeries)chart.Series[serieIndex]).ItemsSource as List<KeyValuePair<object, object>>;

            // When both checks could match, the ObservableCollection is tested first and so takes
            // priority.
            bool useObs = listObs != null && listObs.Count > dataPointIndex;
            if (!useObs && (listObs2 == null || listObs2.Count <= dataPointIndex))
                return;

            string order;
            if (model.Type == EnumTagType.Float)
            {
                // The converter is created once and then kept for later calls, and
                // UpdateLegendItem reuses the same instance.
                if (exponentialConverter == null)
                    exponentialConverter = new ExponentialToDoubleConverter();
                order = exponentialConverter.Convert(model.ValueReal, typeof(double), NumberOfDecimals.Value, Thread.CurrentThread.CurrentCulture).ToString();
            }
            else
                order = model.ValueScript.ToString();

            // KeyValuePair is immutable, so the whole entry is replaced. Replacing through the
            // ObservableCollection indexer raises a Replace change notification, while assigning
            // into a List raises no notification.
            if (useObs)
                listObs[dataPointIndex] = new KeyValuePair<string, double>(order, value);
            else
                listObs2[dataPointIndex] = new KeyValuePair<object, object>(order, value);
        }

        /// <summary>
        /// Differs from UpdateSeriesValues in two ways: the label is the order string the caller
        /// supplies, and the value is model.ValueReal. It uses the same two collection shapes and
        /// the same bounds rule, and does nothing when neither shape matches.
        /// </summary>
        private void SetSeriesPoint(ITagProperty model, int serieIndex, int dataPointIndex, string order)
        {
            if (_component is System.Windows.Controls.DataVisualization.Charting.Chart)
            {
                var chart = (System.Windows.Controls.DataVisualization.Charting.Chart)_component;
                if (((DataPointSingleSeriesWithAxes)chart.Series[serieIndex]).ItemsSource is ObservableCollection<KeyValuePair<string, double>> && ((ObservableCollection<KeyValuePair<string, double>>)((DataPointSingleSeriesWithAxes)chart.Series[serieIndex]).ItemsSource).Count > dataPointIndex)
                    ((ObservableCollection<KeyValuePair<string, double>>)((DataPointSingleSeriesWithAxes)chart.Series[serieIndex]).ItemsSource)[dataPointIndex] = new KeyValuePair<string, double>(order, model.ValueReal);
                else if (((DataPointSingleSeriesWithAxes)chart.Series[serieIndex]).ItemsSource is List<KeyValuePair<object, object>> && ((List<KeyValuePair<object, object>>)((DataPointSingleSeriesWithAxes)chart.Series[serieIndex]).ItemsSource).Count > dataPointIndex)
                    ((List<KeyValuePair<object, object>>)((DataPointSingleSeriesWithAxes)chart.Series[serieIndex]).ItemsSource)[dataPointIndex] = new KeyValuePair<object, object>(order, model.ValueReal);
                // Returning here stops the direct-Chart case from reaching the code below, which
                // casts _component to a ContentControl.
                return;
            }
            // This is the wrapped case, where the Chart is the Content of a ContentControl held in
            // _component.
            var chart2 = (System.Windows.Controls.DataVisualization.Charting.Chart)(((ContentControl)_component)).Content;

            if (((DataPointSingleSeriesWithAxes)chart2.Series[serieIndex]).ItemsSource is ObservableCollection<KeyValuePair<string, double>> && ((ObservableCollection<KeyValuePair<string, double>>)((DataPointSingleSeriesWithAxes)chart2.Series[serieIndex]).ItemsSource).Count > dataPointIndex)
                ((ObservableCollection<KeyValuePair<string, double>>)((DataPointSingleSeriesWithAxes)chart2.Series[serieIndex]).ItemsSource)[dataPointIndex] = new KeyValuePair<string, double>(order, model.ValueReal);
            else if (((DataPointSingleSeriesWithAxes)chart2.Series[serieIndex]).ItemsSource is List<KeyValuePair<object, object>> && ((List<KeyValuePair<object, object>>)((DataPointSingleSeriesWithAxes)chart2.Series[serieIndex]).ItemsSource).Count > dataPointIndex)
                ((List<KeyValuePair<object, object>>)((DataPointSingleSeriesWithAxes)chart2.Series[serieIndex]).ItemsSource)[dataPointIndex] = new KeyValuePair<object, object>(order, model.ValueReal);
        }

        /// <summary>
        /// Sets the displayed text of one legend item, formatted the same way as a data point
        /// label.
        /// </summary>
        private void UpdateLegendItem(ITagProperty model, int legendItemIndex, int serieIndex)
        {
            System.Windows.Controls.DataVisualization.Charting.Chart chart;
            if (_component is System.Windows.Controls.DataVisualization.Charting.Chart)
                chart = (System.Windows.Controls.DataVisualization.Charting.Chart)_component;
            else
                chart = (System.Windows.Controls.DataVisualization.Charting.Chart)(((ContentControl)_component)).Content;

            // Both the series index and the legend index are checked against their counts, so an
            // index out of range leaves the legend unchanged instead of throwing.
            if (chart.Series.Count <= serieIndex)
                return;

            if (chart.Series[serieIndex].LegendItems.Count <= legendItemIndex)
                return;

            if (model.Type == EnumTagType.Float)
            {
                if (exponentialConverter == null)
                    exponentialConverter = new ExponentialToDoubleConverter();

                ((LegendItem)chart.Series[serieIndex].LegendItems[legendItemIndex]).Content = exponentialConverter.Convert(model.ValueReal, typeof(double), NumberOfDecimals.Value, Thread.CurrentThread.CurrentCulture).ToString();
            }
            else
            {
                var order = model.ValueScript;
                ((LegendItem)chart.Series[serieIndex].LegendItems[legendItemIndex]).Content = order.ToString();
            }
        }
    }
}
