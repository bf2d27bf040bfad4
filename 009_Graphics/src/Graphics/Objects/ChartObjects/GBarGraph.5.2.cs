/*
 * Builds the bar or column chart preview from the configured series, then refreshes its axes and
 * styling. UpdatePreview turns each series into category/value pairs, choosing horizontal bars for
 * subtype index 0 and columns for any other index. It swaps the new series into the chart inside a
 * BeginInit/EndInit block and re-adds the previous axes if the chart ends up with none.
 * updateAxisColor queues the axis color change on the chart's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using ConfigSuite.AttributeHelper;
using System.Windows.Media;
using Editors;
using Editors.PropertyObjects;
using System.Threading.Tasks;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects.ChartObjects
{
    public partial class GBarGraph : GAbstractGraph
    {
        public override void UpdatePreview()
        {
            List<DataPointSeries> ls = new List<DataPointSeries>(Config.Series.Count);
            foreach (Serie s in Config.Series)
            {
                var data = new List<KeyValuePair<object, object>>();
                DataPointSeries ds;
                if (Config.SubType.SelectedIndex == 0)
                    ds = new BarSeries();
                else
                    ds = new ColumnSeries();

                // One enumerator over the data values is shared by all categories. A header can
                // yield several members, each used by a following category, and the next data
                // value is read only once they run out. For example, members "3" and "t" (where t
                // is a tag) over two categories give the first category 3 and the second the key
                // "@t".
                IEnumerator<ChartValue> values = s.DataValues.GetEnumerator();
                List<object> keyMembers = new List<object>();
                bool nextValue = true;
                foreach (ChartValue category in s.CategoryValues)
                {
                    double value = 0d;
                    ChartValue item;
                    if (nextValue && values.MoveNext())
                        keyMembers = PropChartConfig.ExtractMembers(values.Current.Header, true);

                    if (keyMembers.Count > 0)
                    {
                        nextValue = false;
                        string key = keyMembers[0].ToString();
                        // A non-numeric member that names a known tag gets the "@" prefix so the
                        // header refers to that tag.
                        if (!double.TryParse(key, out value) && TagManager.GetITag("@" + key) != null)
                            key = "@" + key;
                        item = new ChartValue(key);
                        keyMembers.RemoveAt(0);
                    }
                    else
                    {
                        // Once the data values are used up, value is still 0 here, so the category
                        // is charted as "0".
                        item = new ChartValue(value.ToString());
                    }

                    if (keyMembers.Count == 0)
                        nextValue = true;

                    // If the header cannot be converted, value is 0.
                    if (ParserHelper.TryToConvertStringToDouble(item.Header, out value))
                        RemoveErrorWhenDecimalSeparatorEqualsDot(item.Header, s);

                    data.Add(new KeyValuePair<object, object>(category.Header, value));
                }

                ds.ItemsSource = data;
                ds.DependentValuePath = "Value";
                ds.IndependentValuePath = "Key";
                ls.Add(ds);
            }

            // The axes are copied before the series are replaced so they can be restored below if
            // the rebuild leaves the chart without any.
            List<Axis> np = new List<Axis>();
            foreach (Axis ax in _chart.ActualAxes)
                np.Add(ax);

            _chart.BeginInit();
            UpdateTitle();
            _chart.Width = Size._Width;
            _chart.Height = Size._Height;
            // At runtime, while properties are being updated, the existing series are kept and the
            // newly built ones are discarded.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime || !UpdatingProperties)
            {
                _chart.Series.Clear();
                foreach (var ds in ls)
                    _chart.Series.Add(ds);
            }

            updateSeriesStyle();
            base.UpdatePreview();
            _chart.EndInit();

            // Outside runtime, a non-black axis color is applied by a continuation after a 100 ms
            // delay rather than in this pass.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime && !Config.AxisColor.SelectedBrush.Equals(Brushes.Black))
                Task.Delay(100).ContinueWith(OnAxisColorContinuation);

            if (_chart.ActualAxes.Count == 0 && _chart.Axes.Count == 0 && np.Count > 0)
            {
                foreach (var ax in np)
                    _chart.Axes.Add(ax);
            }

            updateRoundValues();
            updateGridLinesVisibility();

            // The bar subtype rescales its axes, while the column subtype only updates the axis
            // ranges.
            if (Config.SubType.SelectedIndex == 0)
                ScaleChartAxes();
            else
                UpdateAxisRanges();

            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                Config.SendEvents();
        }

        public void updateAxisColor()
        {
            // After disposal, no color update is queued.
            if (!disposed)
            {
                _chart.Dispatcher.BeginInvoke(new Action(ApplyAxisColors));
            }
        }
        public override void SetDefaults()
        {
            Title.Expression = "Bar Chart";
            base.SetDefaults();
        }
    }
}
