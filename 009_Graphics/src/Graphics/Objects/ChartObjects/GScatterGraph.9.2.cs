/*
 * Rebuilds the chart preview from the configured series. Each series becomes a scatter, line or
 * area series of key/value points: keys come from category headers, and values come from data
 * value headers expanded into members. The new series replace the old ones between BeginInit and
 * EndInit, and axes are put back if the chart ends up with none. Axis colouring is deferred
 * through a delayed continuation in design mode. SetDefaults makes the line subtype the default.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Input;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects.ChartObjects;

public partial class GScatterGraph : GAbstractGraph
{
    // ------------------------------------- METHODS
    #region METHODS

    public override void UpdatePreview()
    {
        var charts = new List<DataPointSeries>(Config.Series.Count);

        foreach (var serie in Config.Series)
        {
            var categories = new ObservableCollection<KeyValuePair<object, object>>();

            DataPointSeries chart = null;

            // Subtype index 0 gives scatter, 1 gives line, and any other index gives area.
            if (Config.SubType.SelectedIndex == 0)
                chart = new ScatterSeries();
            else if (Config.SubType.SelectedIndex == 1)
                chart = new LineSeries();
            else
                chart = new AreaSeries();

            // Stays true only if every category header parses as a double, so an empty category
            // list leaves it true.
            var categoryName = true;

            foreach (var ser in serie.CategoryValues)
            {
                if (!double.TryParse(ser.Header, out _))
                {
                    categoryName = false;
                    break;
                }
            }

            // One data value header can expand into several members, and each member fills one
            // category in turn. For example, a header that yields 3 members fills 3 categories
            // before the next data value is read.
            var dataValues = serie.DataValues.GetEnumerator();
            List<object> cos = new List<object>();
            var readNext = true;

            foreach (var categoryValue in serie.CategoryValues)
            {
                double _value = 0;

                // Once the data values run out, cos is already empty, so the remaining categories
                // get the value 0.
                if (readNext && dataValues.MoveNext())
                    cos = PropChartConfig.ExtractMembers(dataValues.Current.Header, true);

                ChartValue temp;
                if (cos.Count > 0)
                {
                    readNext = false;
                    var value = cos[0].ToString();
                    // A non-numeric member that names an existing tag is prefixed with "@" and
                    // becomes a tag reference.
                    if (!double.TryParse(value, out _value) && TagManager.GetITag("@" + value) != null)
                        value = "@" + value;
                    temp = new ChartValue(value);
                    cos.RemoveAt(0);
                }
                else
                {
                    temp = new ChartValue(_value.ToString());
                }

                if (cos.Count == 0)
                    readNext = true;

                // _value is overwritten here, so the plotted number is whatever this conversion
                // produces for the header.
                if (Kernel.Helpers.ParserHelper.TryToConvertStringToDouble(temp.Header, out _value))
                    RemoveErrorWhenDecimalSeparatorEqualsDot(temp.Header, serie);

                // Numeric keys are used only when the option is on and every category header is
                // numeric.
                if (Config.ShowCategoriesAsInt.Value & categoryName)
                {
                    categories.Add(new KeyValuePair<object, object>(double.Parse(categoryValue.Header), _value));
                }
                else
                {
                    categories.Add(new KeyValuePair<object, object>(categoryValue.Header, _value));
                }
            }

            chart.ItemsSource = categories;
            // The paths bind to the Key and Value members of the KeyValuePair items.
            chart.DependentValuePath = "Value";
            chart.IndependentValuePath = "Key";
            charts.Add(chart);
        }

        /* AXIS */

        var axes = new List<Axis>();

        // Snapshot of the current axes, re-added at the end only if the chart is left with no axes
        // at all.
        foreach (var ax in _chart.ActualAxes)
        {
            axes.Add((Axis)ax);
        }

        _chart.BeginInit();

        UpdateTitle();

        /* CHART SIZE */
        _chart.Width = Size._Width;
        _chart.Height = Size._Height;

        // At runtime, while properties are updating, the existing series are kept and the newly
        // built ones are discarded.
        if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime || !UpdatingProperties)
        {
            _chart.Series.Clear();

            foreach (var chart in charts)
            {
                _chart.Series.Add(chart);
            }
        }

        updateSeriesStyle();

        base.UpdatePreview();

        _chart.EndInit();

        // Only in design mode, and only when the axis colour is not black, is colouring retried
        // after 100 ms.
        if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime && !Config.AxisColor.SelectedBrush.Equals(Brushes.Black))
        {
            Task.Delay(100).ContinueWith(new Action<Task>(OnAxisColorCompleted));
        }

        if (_chart.ActualAxes.Count == 0 && _chart.Axes.Count == 0 && axes.Count > 0)
        {
            foreach (var ax in axes)
            {
                _chart.Axes.Add(ax);
            }
        }

        updateRoundValues();

        updateGridLinesVisibility();

        UpdateSeriesMinMaxValues();

        if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            Config.SendEvents();
    }


    public void updateAxisColor()
    {
        if (disposed)
            return;

        // Queues the work on the chart's dispatcher, so this can be called from a non-UI thread
        // such as a task continuation.
        _chart.Dispatcher.BeginInvoke(new Action(ApplyAxisColors));
    }

    public override void SetDefaults()
    {
        Title.Expression = "Line Chart";
        base.SetDefaults();
        // Set after the base defaults, so the line subtype is the value left in place.
        Config.SubType.SelectedIndex = 1;
    }

    #endregion
}
