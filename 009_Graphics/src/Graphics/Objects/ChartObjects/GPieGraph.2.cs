/*
 * Shows a pie chart whose slices come from the configured series, in the WPF designer and at
 * runtime, and produces the JavaScript that draws the same chart in a browser with jqPlot. At load
 * time the chart is filled either from the configuration (runtime) or from a preview built out of
 * each series' first value (designer), and change handlers are then registered. At runtime,
 * ProcessEvent receives tag updates, works out the series and point they affect, and rewrites that
 * point's label or value through UpdateDataPoint and UpdateDataPointFromTag. Both helpers accept
 * either of the two point collection types a series may hold. HTMLLogics and HTMLScreenTagChanged
 * work as a pair: the first defines the refreshData_ and tagChanged_ functions, and the second
 * calls tagChanged_.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Editors.TagManager;
using Graphics.Objects.ScriptObjects;
using Kernel;
using Kernel.Compiler.Language.Components;
using Kernel.GenericTree;
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using Kernel.Logic;
using Kernel.Tag;
using Editors.PropertyObjects;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using WPFHelpers.Converters;
using System.Threading;
using static Editors.PropertyObjects.PropChartConfig;
using System.Collections.ObjectModel;
using Kernel.Script.ScriptTree.Components.Components;
using Kernel.Script;
using Kernel.Helpers;
using static Kernel.Helpers.ParserHelper;
using static Editors.PropertyObjects.TitleFormat;

namespace Graphics.Objects.ChartObjects
{
    /// <summary>
    /// Pie variant of the chart object. The whole chart is one PieSeries, and each configured Serie
    /// becomes one slice of it.
    /// </summary>
    [AttributeDisplayName("DisplayName_GPieGraph")]
    [DataContract(Name = "GPieGraph", Namespace = "Graphics.Objects.ChartObjects")]
    public class GPieGraph : GAbstractGraph
    {
        /// <summary>
        /// Created lazily on the first Real-typed legend update, reused after that, and released in
        /// Dispose.
        /// </summary>
        private ExponentialToDoubleConverter exponentialConverter;

        /// <summary>
        /// Hidden from the property grid. The value is a localized prefix read from the string
        /// table.
        /// </summary>
        [Browsable(false)]
        public override string NamePrefix
        {
            get
            {
                return ConfigSuite.Internationalization.StringTable.GPieGraph_NamePrefix;
            }
        }

        /// <summary>
        /// Skips everything when CheckViability fails. Otherwise it selects chart type 1, which is
        /// the value getTypeIndex also returns, and fills the chart. A subscribed runtime chart is
        /// rebuilt from the configuration. In the designer a preview is drawn, except while the
        /// application is being validated. Legend styling and change registration run in every
        /// remaining case.
        /// </summary>
        protected override void LoadComponentData()
        {
            if (!CheckViability())
            {
                return;
            }

            base.LoadComponentData();

            Config.ChartType.SelectedIndex = 1;

            if (Program.IsRuntime)
            {
                if (IsSubscribed)
                {
                    InitReloadChart();
                }
            }
            else if (!LogicalCompiler.ValidatingApplication)
            {
                UpdatePreview();
            }
            SetLegendItemStyle();
            SetNotificationChanges();
        }

        /// <summary>
        /// Discards the current series and rebuilds them from Config.GetSeries, using the selected
        /// subtype and the decimal count. Each result is added as a PieSeries, and the title is
        /// refreshed afterwards.
        /// </summary>
        protected override void InitReloadChart()
        {
            List<DataPointSeries> series = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);

            _chart.Series.Clear();
            foreach (DataPointSeries data in series)
            {
                AddPieSeries(data as PieSeries);
            }
            UpdateTitle();
        }

        /// <summary>
        /// Registers the PropertyChanging handlers only in the designer on an unsubscribed object.
        /// The PropertyChanged handlers and the series collection handler are registered in every
        /// case.
        /// </summary>
        public void SetNotificationChanges()
        {
            if (!IsSubscribed && !Program.IsRuntime)
            {
                Config.ChartType.RegisterOnPropertyChanging(ProcessPropertyChanging);
                Size.RegisterOnPropertyChanging(ProcessPropertyChanging);
                Name.RegisterOnPropertyChanging(ProcessPropertyChanging);
                Config.RegisterOnPropertyChanging(ProcessPropertyChanging);
                Config.Series.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            Config.ChartType.RegisterOnPropertyChanged(ProcessPropertyChanged);
            Size.RegisterOnPropertyChanged(ProcessPropertyChanged);
            Name.RegisterOnPropertyChanged(ProcessPropertyChanged);
            Config.RegisterOnPropertyChanged(ProcessPropertyChanged);
            Config.Series.RegisterOnCollectionChanged(Series_CollectionChanged);
        }


        /// <summary>
        /// Any add, remove or replace in the series collection marks the "Series" property as
        /// changed, whatever the details of the change are.
        /// </summary>
        public void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetChanged("Series");
        }

        /// <summary>
        /// Wraps the add in BeginInit and EndInit so the chart handles the new series as one
        /// batched change.
        /// </summary>
        private void AddPieSeries(PieSeries series)
        {
            _chart.BeginInit();
            _chart.Series.Add(series);
            _chart.EndInit();
        }

        /// <summary>
        /// Adds nothing to the base clone.
        /// </summary>
        public override object Clone()
        {
            return base.Clone();
        }

        /// <summary>
        /// Colors are refreshed before the null and subscription checks, so this happens even for
        /// events that are then ignored. Info must be an object[] holding the property name, a
        /// sender and a payload. When the sender is a nested dictionary (series, then point index,
        /// then change kinds), the payload is an ITagProperty and every listed point is updated
        /// from it. Otherwise the sender names a vector-index kind and the payload is a
        /// ChartVectorIndexItem.
        /// </summary>
        public override void ProcessEvent(IEvent ev)
        {
            UpdateDynamicColors();

            if (ev == null || !IsSubscribed)
                return;

            object[] e = ev.Info as object[];

            if (e == null)
                return;

            string sPropName = (string)e[0];

            object sender = e[1];

            Dictionary<int, Dictionary<int, List<string>>> changes = null;
            if (sender is Dictionary<int, Dictionary<int, List<string>>>)
                changes = (Dictionary<int, Dictionary<int, List<string>>>)sender;

            // The chart is either the component itself or the content of a ContentControl that
            // wraps it.
            Chart chart = null;
            if (_component is Chart)
                chart = _component as Chart;
            else
                chart = (_component as ContentControl).Content as Chart;

            // Keys of the outer map are series numbers. Inner keys are point indexes, each with
            // the kinds of change made to that point.
            if (changes != null)
            {
                ITagProperty tag = e[2] as ITagProperty;

                foreach (KeyValuePair<int, Dictionary<int, List<string>>> serieChanges in changes)
                {
                    int serieNumber = serieChanges.Key;

                    if (serieChanges.Value.Count <= 0)
                        continue;

                    // A series holds either integer pairs or ChartDataPoint objects, so at most
                    // one of these two casts yields a collection.
                    ObservableCollection<KeyValuePair<string, int>> data = (chart.Series[serieNumber] as DataPointSeries).ItemsSource as ObservableCollection<KeyValuePair<string, int>>;
                    ObservableCollection<ChartDataPoint> data2 = (chart.Series[serieNumber] as DataPointSeries).ItemsSource as ObservableCollection<ChartDataPoint>;

                    foreach (KeyValuePair<int, List<string>> indexChanges in serieChanges.Value)
                    {
                        int index = indexChanges.Key;

                        foreach (string kind in indexChanges.Value)
                        {
                            // "Category" keeps the point's existing label and replaces its value
                            // with the tag's value. If ValueString does not parse, the double
                            // becomes 0.
                            if (kind == "Category")
                            {
                                double value;
                                double.TryParse(tag.ValueString, out value);

                                // Out-of-range indexes are skipped.
                                if (data != null && index < data.Count)
                                    UpdateDataPoint(serieNumber, index, data[index].Key.ToString(), tag.ValueInt, value);
                                else if (data2 != null && index < data2.Count)
                                    UpdateDataPoint(serieNumber, index, data2[index].Key, tag.ValueInt, value);
                            }
                            else if (kind == "Legend")
                            {
                                if (data != null && index < data.Count)
                                    UpdateDataPointFromTag(tag, serieNumber, index, data[index].Value, data[index].Value);
                                else if (data2 != null && index < data2.Count)
                                {
                                    int intValue = 0;
                                    double pointValue = data2[index].Value;
                                    // A double such as 12 prints as "12" and parses to 12. A value
                                    // such as 12.5 does not parse, so 0 is passed as the integer
                                    // value.
                                    int.TryParse(pointValue.ToString(), out intValue);
                                    UpdateDataPointFromTag(tag, serieNumber, index, intValue, data2[index].Value);
                                }
                            }
                        }
                    }
                }
                return;
            }

            // Any other sender text ends processing here.
            if (sender.ToString() != "Vector_Index_Values" && sender.ToString() != "Vector_Index_Category" && sender.ToString() != "Vector_Index_Legend")
                return;

            ChartVectorIndexItem item = e[2] as ChartVectorIndexItem;

            if (item == null)
                return;

            // Resolves nested index tags from the inside out. For example, "@Arr[@Idx]" gives
            // start 5 and end 9, so the inner name is "@Idx". If that tag's value is "3", the name
            // becomes "@Arr[3]", and the next search finds no '@' after position 0. The loop stops
            // when no ']' follows or the inner tag is unknown.
            string tagName = item.TagName;
            int start = tagName.IndexOf('@', 1);
            while (start > 0)
            {
                int end = tagName.IndexOf(']', start);
                if (end < 0)
                    break;

                string innerTagName = tagName.Substring(start, end - start);
                ITagProperty innerTag = getTagValue(innerTagName);
                if (innerTag == null)
                    break;

                tagName = tagName.Replace(innerTagName, innerTag.ValueString);
                start = tagName.IndexOf('@', 1);
            }

            int serieIndex = item.SerieNumber;
            int itemIndex = item.Index;

            // Stops if the resolved name matches no tag. Otherwise the item is subscribed under
            // the resolved name before the point is updated.
            ITagProperty v = getTagValue(tagName);
            if (v == null)
                return;

            subscribeRuntimeItem(v, tagName, item);

            ObservableCollection<KeyValuePair<string, int>> values = (chart.Series[serieIndex] as DataPointSeries).ItemsSource as ObservableCollection<KeyValuePair<string, int>>;
            ObservableCollection<ChartDataPoint> realValues = (chart.Series[serieIndex] as DataPointSeries).ItemsSource as ObservableCollection<ChartDataPoint>;

            // For a Legend change, an integer-pair series is updated directly. For a
            // ChartDataPoint series, the update happens only when the double value prints as a
            // whole number.
            if (sender.ToString() == "Vector_Index_Legend")
            {
                if (values != null && itemIndex < values.Count)
                {
                    UpdateDataPointFromTag(v, serieIndex, itemIndex, values[itemIndex].Value, values[itemIndex].Value);
                    return;
                }

                if (realValues == null || itemIndex >= realValues.Count)
                    return;

                double realValue = realValues[itemIndex].Value;
                int intValue;
                if (int.TryParse(realValue.ToString(), out intValue))
                    UpdateDataPointFromTag(v, serieIndex, itemIndex, intValue, realValues[itemIndex].Value);
            }
            else if (sender.ToString() == "Vector_Index_Category")
            {
                double key;
                double.TryParse(v.ValueString, out key);

                if (values != null && itemIndex < values.Count)
                    UpdateDataPoint(serieIndex, itemIndex, values[itemIndex].Key.ToString(), v.ValueInt, key);
                else if (realValues != null && itemIndex < realValues.Count)
                    UpdateDataPoint(serieIndex, itemIndex, realValues[itemIndex].Key.ToString(), v.ValueInt, key);
            }
        }

        /// <summary>
        /// Writes a label and a value into one point. For an integer pair, the pair is replaced
        /// with intValue, and the double is not used. For a ChartDataPoint, Key and Value are set
        /// on the existing object, and intValue is not used.
        /// </summary>
        private void UpdateDataPoint(int serieNumber, int index, string key, int intValue, double value)
        {
            Chart chart = null;
            if (_component is Chart)
                chart = _component as Chart;
            else
                chart = (_component as ContentControl).Content as Chart;

            // A KeyValuePair cannot be changed, so the element is replaced by index. The
            // ObservableCollection then reports the replacement.
            if ((chart.Series[serieNumber] as DataPointSeries).ItemsSource is ObservableCollection<KeyValuePair<string, int>>)
            {
                ((ObservableCollection<KeyValuePair<string, int>>)(chart.Series[serieNumber] as DataPointSeries).ItemsSource)[index] = new KeyValuePair<string, int>(key, intValue);
                return;
            }

            ObservableCollection<ChartDataPoint> data2 = (chart.Series[serieNumber] as DataPointSeries).ItemsSource as ObservableCollection<ChartDataPoint>;
            if (data2 != null)
            {
                data2[index].Key = key;
                data2[index].Value = value;
            }
        }

        /// <summary>
        /// Sets a point's label from the tag. A Real tag is formatted through the converter with
        /// the configured decimal count and the current thread culture. Any other tag uses the text
        /// of ValueScript. Integer-pair series take intValue, and ChartDataPoint series take the
        /// double value.
        /// </summary>
        private void UpdateDataPointFromTag(ITagProperty tag, int serieNumber, int index, int intValue, double value)
        {
            Chart chart = null;
            if (_component is Chart)
                chart = _component as Chart;
            else
                chart = (_component as ContentControl).Content as Chart;

            if (tag.Type.Equals(EnumTagType.Real))
            {
                if (exponentialConverter == null)
                    exponentialConverter = new ExponentialToDoubleConverter();

                string formattedValue = exponentialConverter.Convert(tag.ValueReal, typeof(double), NumberOfDecimals.Value, Thread.CurrentThread.CurrentCulture).ToString();

                if ((chart.Series[serieNumber] as DataPointSeries).ItemsSource is ObservableCollection<KeyValuePair<string, int>>)
                {
                    ((ObservableCollection<KeyValuePair<string, int>>)(chart.Series[serieNumber] as DataPointSeries).ItemsSource)[index] = new KeyValuePair<string, int>(formattedValue, intValue);
                    return;
                }

                ObservableCollection<ChartDataPoint> realPoints = (chart.Series[serieNumber] as DataPointSeries).ItemsSource as ObservableCollection<ChartDataPoint>;
                if (realPoints != null)
                {
                    realPoints[index].Key = formattedValue;
                    realPoints[index].Value = value;
                }
                return;
            }

            if ((chart.Series[serieNumber] as DataPointSeries).ItemsSource is ObservableCollection<KeyValuePair<string, int>>)
            {
                ((ObservableCollection<KeyValuePair<string, int>>)(chart.Series[serieNumber] as DataPointSeries).ItemsSource)[index] = new KeyValuePair<string, int>(tag.ValueScript.ToString(), intValue);
                return;
            }

            ObservableCollection<ChartDataPoint> points = (chart.Series[serieNumber] as DataPointSeries).ItemsSource as ObservableCollection<ChartDataPoint>;
            if (points != null)
            {
                points[index].Key = tag.ValueScript.ToString();
                points[index].Value = value;
            }
        }

        /// <summary>
        /// Must stay equal to the ChartType index set in LoadComponentData.
        /// </summary>
        protected override int getTypeIndex()
        {
            return 1;
        }

        /// <summary>
        /// Builds a single PieSeries with one slice per configured Serie. The slice label is the
        /// series name, and its value is the first member of the first DataValue header, or 0. For
        /// example, series A with header "10" and series B with no values give the slices (A, 10)
        /// and (B, 0). The palette gains one color per series, so slice i takes the color of series
        /// i.
        /// </summary>
        public override void UpdatePreview()
        {
            List<DataPointSeries> list = new List<DataPointSeries>((int)Config.Series.Count);

            ObservableCollection<ChartDataPoint> xValues = new ObservableCollection<ChartDataPoint>();

            DataPointSeries data = new PieSeries();

            ResourceDictionaryCollection palette = new ResourceDictionaryCollection();

            foreach (Serie serie in Config.Series)
            {
                palette.Add(GenerateDataPointColor(serie.Color));

                double yValue = 0;

                if (serie.DataValues.Count > 0)
                {
                    List<object> members = PropChartConfig.ExtractMembers(serie.DataValues.First().Header, true);

                    // The decimal-separator error is cleared only when the text converts to a
                    // double.
                    if (Kernel.Helpers.ParserHelper.TryToConvertStringToDouble(members.First().ToString(), ref yValue))
                        GAbstractGraph.RemoveErrorWhenDecimalSeparatorEqualsDot(members.First().ToString(), serie);
                }

                xValues.Add(new ChartDataPoint(serie.NameSerie, yValue));
            }

            data.ItemsSource = xValues;

            // These paths bind the chart to the Key and Value properties of ChartDataPoint.
            data.DependentValuePath = "Value";
            data.IndependentValuePath = "Key";

            // An empty palette is not assigned, so a chart with no series keeps its existing
            // palette.
            if (palette.Count > 0)
                ((PieSeries)data).Palette = palette;

            list.Add(data);

            // The title and the size are applied inside the init block, so they are batched with
            // the series swap.
            _chart.BeginInit();
            UpdateTitle();

            _chart.Width = Size._Width;

            _chart.Height = Size._Height;

            // At runtime, while properties are being updated, the current series are left in place
            // and only the size and title change.
            if (!Program.IsRuntime || !UpdatingProperties)
            {
                _chart.Series.Clear();
                foreach (DataPointSeries series in list)
                {
                    _chart.Series.Add(series);
                }
            }

            base.UpdatePreview();

            _chart.EndInit();

            // Runs after EndInit, so the events go out once the chart has been rebuilt.
            if (Program.IsRuntime)
            {
                Config.SendEvents();
            }
        }

        /// <summary>
        /// Returns the ScriptWrapperClassType
        /// </summary>
        public override Type getScriptWrapper()
        {
            // Evaluators see the chart through the IChart interface type.
            return typeof(IChart);
        }

        /// <summary>
        /// Returns the ScriptWrapper object to be used inside evaluators
        /// </summary>
        public override IAbstractGObject getScriptWrapperObject()
        {
            // A new wrapper around this chart is returned on each call.
            return new ScriptChart(this);
        }

        /// <summary>
        /// Rebuilds the series like InitReloadChart, then restyles the legend items and registers
        /// the change handlers again.
        /// </summary>
        public override void UpdateSeries()
        {
            List<DataPointSeries> series = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);

            _chart.Series.Clear();
            foreach (DataPointSeries data in series)
            {
                AddPieSeries(data as PieSeries);
            }
            UpdateTitle();
            SetLegendItemStyle();
            SetNotificationChanges();
        }

        /// <summary>
        /// The title expression is set before the base defaults run.
        /// </summary>
        public override void SetDefaults()
        {
            Title.Expression = "Pie Chart";
            base.SetDefaults();
        }

        /// <summary>
        /// The HTML representation of the component logics
        /// </summary>
        public override string HTMLLogics
        {
            // The result is the subscription call, then the base template with the chart setup
            // appended, then the helper functions. Those functions are: a tooltip editor,
            // refreshData_ (which fills the data array with one [label, value] pair per series),
            // and tagChanged_. For example, a plain series "Sales" with header "5" gives ["Sales",
            // 5].
            get
            {
                string chartName = Name.Text;

                // The tooltip shows the slice value and its share of the total, rounded to 2
                // decimals. For example, with slices 30 and 70, hovering over 30 shows
                // "30<br>30%".
                string javaScriptFunctions = "\n\t\t\tfunction tooltipContentEditor" + chartName + "(str, seriesIndex, pointIndex, plot) {";
                javaScriptFunctions += "\n\t\t\t\tvar total = 0.0;";
                javaScriptFunctions += "\n\t\t\t\tfor (var i = 0; i < " + chartName + ".data.length; i++) {";
                javaScriptFunctions += "\n\t\t\t\t\ttotal += plot.data[seriesIndex][i][1];";
                javaScriptFunctions += "\n\t\t\t\t}";
                javaScriptFunctions += "\n\t\t\t\treturn plot.data[seriesIndex][pointIndex][1]+'<br>'+parseFloat((plot.data[seriesIndex][pointIndex][1]*100/total).toFixed(2))+'%';";
                javaScriptFunctions += "\n\t\t\t}";
                javaScriptFunctions += "\n\t\t\tfunction refreshData_" + chartName + "(firstRefresh){\n\t\t\t\t" + chartName + ".data = [";

                // Collects subscription entries separated by '$'. The trailing separator is
                // trimmed after the loop.
                string subscribeList = "";
                List<Brush> colors = new List<Brush>();

                int serieIndex = 0;
                foreach (Serie serie in Config.Series)
                {
                    string formatedTagString = "";
                    string serieLabel = "";

                    // A name starting with '#' or '@' is parsed into a JavaScript expression. The
                    // text after '=' is kept, without its trailing ';'. A known tag type, or a
                    // screen tag, makes the label an unquoted expression. Float and Integer labels
                    // are wrapped for formatting.
                    if (serie.NameSerie.StartsWith("#") || serie.NameSerie.StartsWith("@"))
                    {
                        serieLabel = ParentDocument.Parse(serie.NameSerie, out formatedTagString, false, false).TrimEnd('\n');
                        subscribeList += formatedTagString;
                        serieLabel = serieLabel.Substring(serieLabel.IndexOf('=') + 1).Trim().TrimEnd(';');

                        string labelValue = serieLabel;
                        string tagType = GetTagType(serie.NameSerie);

                        if (!string.IsNullOrEmpty(tagType) || serie.NameSerie.StartsWith("#"))
                        {
                            if (tagType == "Float")
                                labelValue = ParseTagFloatHtml(labelValue, NumberOfDecimals.Value);
                            else if (tagType == "Integer")
                                labelValue = ParseTagIntHtml(labelValue);

                            javaScriptFunctions += "\n\t\t\t\t[" + labelValue;
                            subscribeList += serie.NameSerie.Replace("@", "").Replace(" ", "") + ";0$";
                        }
                        else
                        {
                            // The label is cleared, so the separator below closes the quoted name.
                            serieLabel = string.Empty;
                            javaScriptFunctions += "\n\t\t\t\t[\"" + serie.NameSerie;
                        }
                    }
                    else
                    {
                        javaScriptFunctions += "\n\t\t\t\t[\"" + serie.NameSerie;
                    }

                    colors.Add(serie.Color);

                    if (serie.DataValues.Count > 0)
                    {
                        string header = serie.DataValues.First().Header;
                        List<object> members = PropChartConfig.ExtractMembers(header, false);
                        // An empty serieLabel means the label was opened as a quoted string, so
                        // the separator adds the closing quote. An expression label needs only the
                        // comma.
                        string separator = serieLabel == string.Empty ? "\", " : ", ";

                        // A tag value gets the tag template only if the tag exists and has a
                        // parent. Real tags are also formatted to the configured decimals. In
                        // every other case the value stays "0".
                        if (members.First().ToString().StartsWith("@"))
                        {
                            string tagName = header.StartsWith("@") ? header.Substring(1) : header;
                            string tagValue = "0";

                            ITag tag = Kernel.Tag.TagManager.GetITag(tagName);
                            if (tag != null && ((ITypeString)tag).GetParent() != null)
                            {
                                ParentDocument.Parse(tagName, out formatedTagString, true, false);
                                subscribeList += formatedTagString;

                                string tagTemplate = getTagTemplate;
                                if (tag.Type == Kernel.Tag.EnumTagType.Real)
                                    tagTemplate = "parseFloat(ParseTagFloatToString(" + tagTemplate + ", " + NumberOfDecimals.Value.ToString() + "))";

                                tagValue = string.Format(tagTemplate, tagName.Replace("@", string.Empty));
                            }

                            javaScriptFunctions += separator + tagValue + "]";
                        }
                        else if (members.First().ToString().StartsWith("#"))
                        {
                            // The screen tag is subscribed through the list template and read
                            // through the value template.
                            string screenTag = FormatScreenTag(header.StartsWith("#") ? header.Substring(1) : header);

                            subscribeList += string.Format(getScreenTagListTemplate, screenTag);
                            javaScriptFunctions += separator + string.Format(getScreenTagTemplate, screenTag) + "]";
                        }
                        else
                        {
                            // A literal value is printed with the invariant culture, so the
                            // decimal separator is always '.'. Text that does not parse becomes 0.
                            double value;
                            double.TryParse(members.First().ToString(), out value);
                            javaScriptFunctions += separator + value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]";
                        }

                    }
                    else
                    {
                        // A series without values gets the value 0, as in the preview.
                        javaScriptFunctions += (serieLabel == string.Empty ? "\", " : ", ") + "0]";
                    }

                    // The comma between slice arrays is added when the series is not the last one.
                    if (serieIndex < Config.Series.Count - 1)
                        javaScriptFunctions += ",";

                    serieIndex++;
                }

                subscribeList = subscribeList.TrimEnd('$');

                javaScriptFunctions += "];\n";
                javaScriptFunctions += "\t\t\t\tif (firstRefresh != undefined && firstRefresh == true) {\n";

                // A gradient plot-area color is replaced by an opaque white grid background. Other
                // colors use the generated plot-area setup.
                if (getPlotAreaColorHtml("\t\t\t\t\t").Contains("gradient"))
                    javaScriptFunctions += "\t\t\t\t\tvar plotAreaBackground = \"rgba(255, 255, 255, 1)\";" + Name.Text + ".options.grid = { backgroundColor: plotAreaBackground, shadow: false};\n ";
                else
                    javaScriptFunctions += getPlotAreaColorHtml("\t\t\t\t\t");

                javaScriptFunctions += getTitleFormatHtml();

                // For example, a 400x300 chart with a legend 100 wide and a title size of 16 gives
                // width 400 - 119 = 281 and height 300 - 24 = 276. The diameter is then 276 - 40 =
                // 236. A diameter of 0 or less is left out of the renderer options.
                int width = (int)Size.Width.Value - (int)(LegendSize.Width.Value + (LegendSize.Width.Value > 0 ? 19 : 9));
                int height = (int)Size.Height.Value - (8 + (int)TitleFormat.Size);
                int diameter = (height < width ? height : width) - 40;

                javaScriptFunctions += "\t\t\t\t" + Name.Text + ".options.seriesDefaults = {renderer:$.jqplot.PieRenderer, shadow:false, rendererOptions:{sliceMargin:1, startAngle:-90" + (diameter > 0 ? ", diameter:" + diameter : "") + ", showDataLabels:true}};\n";
                javaScriptFunctions += "\t\t\t\t}\n";
                javaScriptFunctions += "\t\t\t}\n";

                // Redraws only when the plot already exists. It refreshes the data and then
                // replots with the current options.
                javaScriptFunctions += "\n\t\t\tfunction tagChanged_" + chartName + "(){";
                javaScriptFunctions += "\n\t\t\t\tif(" + chartName + ".plot != null){";
                javaScriptFunctions += "\n\t\t\t\t\trefreshData_" + chartName + "();";
                javaScriptFunctions += "\n\t\t\t\t\t" + chartName + ".plot.data = [" + chartName + ".data];";
                javaScriptFunctions += "\n\t\t\t\t\tChart_Replot(" + chartName + ", " + chartName + ".options);";
                javaScriptFunctions += "\n\t\t\t\t}\n\t\t\t}";

                string template = base.HTMLLogics;

                // Each brush's text form is written without its first three characters. For a
                // #AARRGGBB brush this leaves the RRGGBB part. The comma is removed when the loop
                // reaches the last brush.
                string seriesColors = "\n\t\t\t\t" + chartName + ".options.seriesColors = [";
                foreach (Brush color in colors)
                {
                    seriesColors += " '#" + color.ToString().Substring(3) + "',";

                    if (colors.Last() == color)
                        seriesColors = seriesColors.Remove(seriesColors.LastIndexOf(','), 1);
                }
                template += seriesColors + "];";

                // An empty data set is replaced by [[null]] before plotting.
                template += "\n\t\t\t\tif(" + chartName + ".data.length === 0 || " + chartName + ".data[0].length === 0)";
                template += "\n\t\t\t\t\t" + chartName + ".data = [[null]];";
                // A first plot is drawn only to measure the title height and is then destroyed.
                // That height becomes the top grid padding of the final plot.
                template += "\n\t\t\t\tvar " + chartName + "plot = $.jqplot(" + chartName + ".id, "
                    + (Config.Series.Count == 0 ? "[[null]]" : "[" + chartName + ".data]") + ", " + chartName + ".options);";
                template += "\n\t\t\t\tvar titleHei = " + chartName + "plot.title._elem.context.offsetHeight - 1;";
                template += "\n\t\t\t\t" + chartName + "plot.destroy();";

                if (Config.Series.Count > 0)
                    template += "\n\t\t\t\t" + chartName + ".options.gridPadding = {top:titleHei, bottom:9, left:9, right:" + (LegendSize.Width.Value + (LegendSize.Width.Value > 0 ? 25 : 9)) + "};";

                template += "\n\t\t\t\t" + chartName + ".options.highlighter = {show: true, useAxesFormatters: false, tooltipContentEditor:tooltipContentEditor" + chartName + "};";
                template += "\n\t\t\t\t" + chartName + ".plot = $.jqplot(" + chartName + ".id, " + (Config.Series.Count == 0 ? "[[null]]" : "[" + chartName + ".data]") + ", " + chartName + ".options);\n";
                template += getTitleHorizontalAlignmentHtml();
                template += getLegendFormatHtml();
                template += "\t\t\t})";

                // A chart with no subscribed tags produces no subscription call.
                string subscribe = string.IsNullOrEmpty(subscribeList) ? "" : string.Format(subscribeTemplate, chartName, subscribeList);

                return subscribe + template + javaScriptFunctions;
            }
        }

        /// <summary>
        /// The HTML logic to execute when screen tags change
        /// </summary>
        public override string HTMLScreenTagChanged
        {
            // Calls the tagChanged_ function that HTMLLogics defines for the same chart name.
            get
            {
                return
                "\t\t\ttagChanged_" + Name.Text + "();\n";
            }
        }

        /// <summary>
        /// The chart type
        /// </summary>
        public override string getIndex()
        {
            // This chart-type name is returned to callers of getIndex.
            return "pie";
        }

        /// <summary>
        /// Returns at once on repeated calls. The converter is released only when disposing is
        /// true, before the base class disposes and the flag is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                exponentialConverter = null;
            }

            base.Dispose(disposing);
            disposed = true;
        }
    }
}
