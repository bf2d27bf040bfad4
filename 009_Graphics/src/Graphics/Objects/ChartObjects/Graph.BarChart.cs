/*
 * Builds the bar or column chart preview from the configured series and category values, then
 * redraws the chart around them. Each category takes one expression from the members extracted
 * from a data value's header, and the next data value is read only after all of those members are
 * used. The current axes are captured before re-initialisation so they can be restored if the
 * chart comes back with none. The axis colour is applied later on the dispatcher through
 * updateAxisColor.
 */
using ConfigSuite.RuntimeConfiguration;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;

namespace Graphics.Objects.ChartObjects
{
    public partial class GBarGraph : GAbstractGraph
    {
        #region Methods

        public override void UpdatePreview()
        {
            List<DataPointSeries> SeriesList;
            List<Axis> ActualAxis;

            // One chart series is built per configured series, so the list is sized to that count
            // up front.
            SeriesList = new List<DataPointSeries>(Config.Series.Count);

            foreach (Editors.PropertyObjects.Serie serie in Config.Series)
            {
                DataPointSeries Serie;
                List<KeyValuePair<object, object>> SerieData;
                IEnumerator<Editors.PropertyObjects.ChartValue> DataValues;
                bool ReadNext;

                Editors.PropertyObjects.ChartValue ChartVal;
                string ExpChart;

                SerieData = new List<KeyValuePair<object, object>>();

                // Sub-type index 0 gives horizontal bars and any other index gives vertical
                // columns; the later layout step branches on the same index.
                if (Config.SubType.SelectedIndex == 0)
                    Serie = new BarSeries();
                else
                    Serie = new ColumnSeries();

                double Val;
                List<object> ListExp;
                DataValues = serie.DataValues.GetEnumerator();
                ListExp = new List<object>();
                ReadNext = true;
                foreach (Editors.PropertyObjects.ChartValue CategoryVal in serie.CategoryValues)
                {
                    Val = 0;
                    // The next data value is read only once the members of the previous one are
                    // used up. For example, members [x, 5] over categories A, B, C give A the
                    // value x and B the value 5, and C reads the next data value.
                    if (ReadNext && DataValues.MoveNext())
                        ListExp = Editors.PropertyObjects.PropChartConfig.ExtractMembers(DataValues.Current.Header, true);

                    // When no members are left, including after the data values run out, the
                    // category gets the value 0.
                    if (ListExp.Count > 0)
                    {
                        ReadNext = false;
                        ExpChart = ListExp[0].ToString();
                        // A name that does not parse as a number is given the "@" prefix only when
                        // a tag with that prefixed name exists.
                        if (!double.TryParse(ExpChart, out Val) && Kernel.Tag.TagManager.GetITag("@" + ExpChart) != null)
                            ExpChart = "@" + ExpChart;
                        ChartVal = new Editors.PropertyObjects.ChartValue(ExpChart);
                        ListExp.RemoveAt(0);
                    }
                    else
                    {
                        ChartVal = new Editors.PropertyObjects.ChartValue(Val.ToString());
                    }

                    if (ListExp.Count == 0)
                        ReadNext = true;

                    // If the header cannot be converted, Val keeps what the earlier parse left in
                    // it.
                    if (Kernel.Helpers.ParserHelper.TryToConvertStringToDouble(ChartVal.Header, ref Val))
                        RemoveErrorWhenDecimalSeparatorEqualsDot(ChartVal.Header, serie);

                    SerieData.Add(new KeyValuePair<object, object>(CategoryVal.Header, Val));
                }

                Serie.ItemsSource = SerieData;
                Serie.DependentValuePath = "Value";
                Serie.IndependentValuePath = "Key";
                SeriesList.Add(Serie);
            }

            ActualAxis = new List<Axis>();
            // The axes are captured before BeginInit so they can be re-added below if the chart
            // ends up with none.
            foreach (IAxis axis in _chart.ActualAxes)
            {
                ActualAxis.Add((Axis)axis);
            }

            _chart.BeginInit();
            UpdateTitle();
            _chart.Width = Size._Width;
            _chart.Height = Size._Height;

            // At runtime, series are replaced only when no property update is in progress.
            if (!Program.IsRuntime || !UpdatingProperties)
            {
                _chart.Series.Clear();
                foreach (DataPointSeries serie in SeriesList)
                    _chart.Series.Add(serie);
            }

            updateSeriesStyle();
            base.UpdatePreview();
            _chart.EndInit();

            // In design mode, a non-black axis colour is applied after a 100 ms delay.
            if (!Program.IsRuntime && !Config.AxisColor.SelectedBrush.Equals(Brushes.Black))
                Task.Delay(100).ContinueWith(OnSecondTaskCompleted);

            if (_chart.ActualAxes.Count == 0 && _chart.Axes.Count == 0 && ActualAxis.Count > 0)
            {
                foreach (Axis axis in ActualAxis)
                {
                    _chart.Axes.Add(axis);
                }
            }

            updateRoundValues();
            updateGridLinesVisibility();

            // This branches on the same sub-type index used to choose the series type.
            if (Config.SubType.SelectedIndex == 0)
                UpdateBarSeriesLayout();
            else
                UpdateAxisRange();

            if (Program.IsRuntime)
                Config.SendEvents();
        }

        public void updateAxisColor()
        {
            if (!disposed)
            {
                // The axis update is queued on the chart's dispatcher, so it runs on the UI
                // thread.
                _chart.Dispatcher.BeginInvoke(new System.Action(UpdateAxesForeground));
            }
        }

        public override void SetDefaults()
        {
            Title.Expression = "Bar Chart";
            base.SetDefaults();
        }

        #endregion                
    }
}
