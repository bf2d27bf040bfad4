/*
 * Recomputes the vertical range of a scatter chart. It scans every point of every series for the
 * smallest and largest dependent value, then widens that span by 5% at each end on each series'
 * linear dependent axis. The chart is either the component itself or the content of the control
 * wrapping it.
 */
using ConfigSuite;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

namespace Graphics.Objects.ChartObjects
{
    public partial class GScatterGraph : GAbstractGraph
    {

        public void UpdateScatterSeriesMinMaxValues()
        {
            // Both bounds start at zero, so zero always lies inside the range: values 10 to 50
            // give a minimum of 0 and a maximum of 50.
            double num = 0.0;
            double num2 = 0.0;
            // Chooses the cast for each items source: double keys for integer categories, string
            // keys otherwise.
            bool flag = Config.IsCategoryInteger();
            Chart chart = (Chart)((_component is Chart) ? _component : ((ContentControl)_component).Content);
            foreach (ScatterSeries item in chart.Series)
            {
                if (flag)
                {
                    foreach (KeyValuePair<double, double> item2 in item.ItemsSource as ObservableCollection<KeyValuePair<double, double>>)
                    {
                        if (item2.Value < num)
                        {
                            num = item2.Value;
                        }
                        if (item2.Value > num2)
                        {
                            num2 = item2.Value;
                        }
                    }
                }
                else
                {
                    foreach (KeyValuePair<string, double> item3 in item.ItemsSource as ObservableCollection<KeyValuePair<string, double>>)
                    {
                        if (item3.Value < num)
                        {
                            num = item3.Value;
                        }
                        if (item3.Value > num2)
                        {
                            num2 = item3.Value;
                        }
                    }
                }
            }
            foreach (ScatterSeries item in chart.Series)
            {
                // Only linear axes change. For a span of 0 to 50 the padding is 2.5, so the axis
                // runs from -2.5 to 52.5.
                if (item.ActualDependentRangeAxis is LinearAxis)
                {
                    ((LinearAxis)item.ActualDependentRangeAxis).Minimum = null;
                    ((LinearAxis)item.ActualDependentRangeAxis).Maximum = null;
                    ((LinearAxis)item.ActualDependentRangeAxis).Minimum = num - (num2 - num) * 0.05;
                    ((LinearAxis)item.ActualDependentRangeAxis).Maximum = num2 + (num2 - num) * 0.05;
                }
            }
        }
    }
}
