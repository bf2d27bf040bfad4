/*
 * Rebuilds the chart preview for a scatter-type graph: each configured series becomes a scatter,
 * line or area series whose points pair a category header with a value taken from the series' data
 * headers. The chart is rebuilt between BeginInit and EndInit. The series list is replaced except
 * while runtime property updates are in progress, and axes captured beforehand are restored if the
 * rebuild leaves none. Styling, rounding, grid lines and min/max values are applied afterwards,
 * and at runtime the config's events are sent last.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using ConfigSuite.RuntimeConfiguration;
using Editors.PropertyObjects;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects.ChartObjects
{
    [AttributeDisplayName("DisplayName_GScatterGraph")]
    [DataContract(Name = "GScatterGraph", Namespace = "Graphics.Objects.ChartObjects")]
    public partial class GScatterGraph : GAbstractGraph
    {
        public override void UpdatePreview()
        {
            var lDataSeries = new List<DataPointSeries>(Config.Series.Count);

            foreach (Serie serie in Config.Series)
            {
                var iValue = new ObservableCollection<KeyValuePair<object, object>>();

                DataPointSeries lSeries = null;
                // SubType index 0 gives a scatter series, 1 gives a line series, and any other
                // index falls back to an area series.
                switch (Config.SubType.SelectedIndex)
                {
                    case 0:
                        lSeries = new ScatterSeries();
                        break;
                    case 1:
                        lSeries = new LineSeries();
                        break;
                    default:
                        lSeries = new AreaSeries();
                        break;
                }

                // One non-numeric category header turns numeric keys off for the whole series, so
                // keys are never mixed.
                bool categoriesAreNumeric = true;
                foreach (ChartValue category in serie.CategoryValues)
                {
                    if (!double.TryParse(category.Header, out double lParsed))
                    {
                        categoriesAreNumeric = false;
                    }
                }

                // A data header can expand to several members. One member is used per category,
                // and the next data header is read only when the current members run out. For
                // example, members [1, 2] against categories A, B, C give A=1 and B=2, and C reads
                // the next data header, or gets 0 if there is none.
                IEnumerator<ChartValue> dataEnumerator = serie.DataValues.GetEnumerator();
                List<object> extractedMembers = new List<object>();
                bool fetchNext = true;

                foreach (ChartValue category in serie.CategoryValues)
                {
                    double lValue = 0;

                    if (fetchNext && dataEnumerator.MoveNext())
                    {
                        extractedMembers = PropChartConfig.ExtractMembers(dataEnumerator.Current.Header, true);
                    }

                    ChartValue cValue;
                    if (extractedMembers.Count > 0)
                    {
                        fetchNext = false;
                        var tag = extractedMembers[0].ToString();

                        // A non-numeric member is treated as a tag name and gets the @ prefix only
                        // when TagManager knows the prefixed tag.
                        if (!double.TryParse(tag, out lValue))
                        {
                            if (TagManager.GetITag("@" + tag) != null)
                            {
                                tag = "@" + tag;
                            }
                        }

                        cValue = new ChartValue(tag);
                        extractedMembers.RemoveAt(0);
                    }
                    else
                    {
                        // lValue is still 0 here, so categories beyond the available data get a
                        // zero point.
                        cValue = new ChartValue(lValue.ToString());
                    }

                    if (extractedMembers.Count == 0)
                    {
                        fetchNext = true;
                    }

                    // If conversion fails, lValue keeps its earlier value, which is 0 after a
                    // failed double.TryParse.
                    if (ParserHelper.TryToConvertStringToDouble(cValue.Header, ref lValue)) // standardize the value to the local format
                    {
                        RemoveErrorWhenDecimalSeparatorEqualsDot(cValue.Header, serie);
                    }

                    if (this.Config.ShowCategoriesAsInt.Value && categoriesAreNumeric)
                    {
                        iValue.Add(new KeyValuePair<object, object>(Double.Parse(category.Header), lValue));
                    }
                    else
                    {
                        iValue.Add(new KeyValuePair<object, object>(category.Header, lValue));
                    }
                }

                // Points are key/value pairs, so these paths bind the independent axis to the
                // category and the dependent axis to the value.
                lSeries.ItemsSource = iValue;
                lSeries.DependentValuePath = "Value";
                lSeries.IndependentValuePath = "Key";
                lDataSeries.Add(lSeries);
            }

            // Axes are copied before the rebuild so they can be added back below if the chart ends
            // up with no axes at all.
            var lAxes = new List<Axis>();
            foreach (IAxis axis in _chart.ActualAxes)
            {
                lAxes.Add((Axis)axis);
            }

            _chart.BeginInit();

            UpdateTitle();

            _chart.Width = Size._Width;
            _chart.Height = Size._Height;

            // At runtime, existing series are kept while UpdatingProperties is set; otherwise they
            // are replaced by the newly built ones.
            if (!Program.IsRuntime || !UpdatingProperties)
            {
                _chart.Series.Clear();

                foreach (DataPointSeries series in lDataSeries)
                {
                    _chart.Series.Add(series);
                }
            }

            updateSeriesStyle();

            base.UpdatePreview();

            ((FrameworkElement)_chart).EndInit();

            if (!Program.IsRuntime && !Config.AxisColor.SelectedBrush.Equals(Brushes.Black))
            {
                // At design time, a non-black axis colour is applied after a 100 ms delay instead
                // of inside this update.
                Task.Delay(100).ContinueWith(new Action<Task>(OnAxisColorTaskFinished));
            }

            if (_chart.ActualAxes.Count == 0 && _chart.Axes.Count == 0 && lAxes.Count > 0)
            {
                foreach (Axis axis in lAxes)
                {
                    _chart.Axes.Add(axis);
                }
            }

            updateRoundValues();

            updateGridLinesVisibility();

            UpdateSeriesMinMaxValues();

            if (Program.IsRuntime)
            {
                // Events are sent only at runtime, after the chart has been fully rebuilt.
                Config.SendEvents();
            }
        }

        public void updateAxisColor()
        {
            if (!disposed)
            {
                // BeginInvoke queues ApplyAxisColors on the chart's dispatcher thread, so this
                // method can be called from a non-UI thread; nothing is queued once the graph is
                // disposed.
                _chart.Dispatcher.BeginInvoke(new Action(ApplyAxisColors));
            }
        }
    }
}
