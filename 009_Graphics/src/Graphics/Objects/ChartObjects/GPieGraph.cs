/*
 * Drives a pie chart object in three modes. In the designer, UpdatePreview builds one PieSeries in
 * which each configured serie becomes a slice. At runtime, InitReloadChart and UpdateSeries
 * rebuild the chart from Config.GetSeries, and ProcessEvent rewrites single points when tag events
 * arrive. HTMLLogics emits jqPlot JavaScript for the exported page. All paths share the
 * `_chart`/`_component` control and Config. LoadComponentData fixes the chart type, picks the
 * runtime or design path, and then wires legend style and change notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using Kernel;
using Kernel.Tag;
using Editors;
using Editors.PropertyObjects;
using System.Collections.ObjectModel;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.DataVisualization;
using Kernel.Logic;

namespace Graphics.Objects.ChartObjects
{
    /// <summary>
    /// The contract name and namespace are given as literal strings, so the serialized identity of
    /// this type does not depend on its CLR name.
    /// </summary>
    [DataContract(Name = "GPieGraph", Namespace = "Graphics.Objects.ChartObjects"), AttributeDisplayName("DisplayName_GPieGraph")]
    public class GPieGraph : GAbstractGraph
    {
        /// <summary>
        /// Created on first use by UpdateDataValues for Float tags, reused for later updates, and
        /// released in Dispose.
        /// </summary>
        WPFHelpers.Converters.ExponentialToDoubleConverter converter0 = null;
        [Browsable(false)]
        public override string NamePrefix
        {
            get { return ConfigSuite.Internationalization.StringTable.GPieGraph_NamePrefix; }
        }
        /// <summary>
        /// Returns before any setup when CheckViability fails, so a non-viable object gets neither
        /// series nor notification handlers.
        /// </summary>
        protected override void LoadComponentData()
        {
            if (!CheckViability()) return;
            base.LoadComponentData();
            // Index 1 matches the value returned by getTypeIndex.
            Config.ChartType.SelectedIndex = 1;

            // At runtime the chart is filled from live series only when subscribed. In the
            // designer the preview is skipped while LogicalCompiler validates the application.
            if (RuntimeConfiguration.Program.IsRuntime)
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
        /// Builds series for the current sub-type and decimal count, then replaces the chart
        /// contents. Only PieSeries instances are added; any other series type from GetSeries is
        /// not placed on the chart.
        /// </summary>
        protected override void InitReloadChart()
        {
            
            List<DataPointSeries> series = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);
                

            _chart.Series.Clear();
            foreach (DataPointSeries serie in series)
            {
                switch (serie)
                {
                    case PieSeries pieSeries:
                        AddToChart(pieSeries);
                        break;
                }
            }
            UpdateTitle();
        }
        /// <summary>
        /// Changing handlers are attached only in the designer, and only when the object is not
        /// subscribed. Changed handlers and the series collection handler are attached in every
        /// mode.
        /// </summary>
        public void SetNotificationChanges()
        {
            if (!IsSubscribed && !RuntimeConfiguration.Program.IsRuntime)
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
        /// Any add, remove or replace in Config.Series marks the "Series" property as changed.
        /// </summary>
        public void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetChanged("Series");
        }

        /// <summary>
        /// BeginInit/EndInit wrap the add so the chart treats it as one batched initialization.
        /// </summary>
        private void AddToChart(PieSeries pie)
        {
            _chart.BeginInit();
            _chart.Series.Add(pie);
            _chart.EndInit();
        }
        public override object Clone()
        {
            var clone = (GPieGraph)base.Clone();
            return clone;
        }
        /// <summary>
        /// Event Info must be an object array: [0] the source, [1] either a change map or a
        /// vector-index keyword, [2] the payload for that form. Dynamic colors are refreshed before
        /// any of these checks, even for a null event.
        /// </summary>
        public override void ProcessEvent(IEvent ev)
        {
            UpdateDynamicColors();

            if (ev == null) return;
            if (!IsSubscribed) return;

            object[] ob = ev.Info as object[];
            if (ob == null) return;

            string source = (string)ob[0];
            object argument = ob[1];

            Dictionary<int, Dictionary<int, List<string>>> changes = null;
            if (argument is Dictionary<int, Dictionary<int, List<string>>>)
            {
                changes = (Dictionary<int, Dictionary<int, List<string>>>)argument;
            }

            // The component is either the Chart itself or a ContentControl that hosts it.
            Chart chart = _component is Chart ? (Chart)this._component : (Chart)((System.Windows.Controls.ContentControl)this._component).Content;

            if (changes != null)
            {
                // The change-map form carries one tag in slot 2, and that tag supplies the value
                // for every series and point listed in the map.
                ITagProperty tag = ob[2] as ITagProperty;

                foreach (KeyValuePair<int, Dictionary<int, List<string>>> serieChanges in changes)
                {
                    int serieNumber = serieChanges.Key;
                    // The map is series index, then point index, then a list of change kinds
                    // ("Category" or "Legend"). Series with no point entries are skipped.
                    if (serieChanges.Value.Count == 0) continue;

                    // A series is bound either to int pairs or to ChartDataPoint objects, so at
                    // most one of these two casts yields a collection. The index checks below skip
                    // points beyond its length.
                    ObservableCollection<KeyValuePair<string, int>> dt_items = ((DataPointSeries)chart.Series[serieNumber]).ItemsSource as ObservableCollection<KeyValuePair<string, int>>;
                    ObservableCollection<ChartDataPoint> points = ((DataPointSeries)chart.Series[serieNumber]).ItemsSource as ObservableCollection<ChartDataPoint>;

                    foreach (KeyValuePair<int, List<string>> pointChanges in serieChanges.Value)
                    {
                        int pointIndex = pointChanges.Key;

                        foreach (string kind in pointChanges.Value)
                        {
                            if (kind == "Category")
                            {
                                // double.TryParse always writes its out value, so the result is
                                // the parsed text: "12.5" gives 12.5, and text that does not parse
                                // gives 0.
                                double categoryValue = tag.ValueInt;
                                double.TryParse(tag.ValueString, out categoryValue);

                                if (dt_items != null && pointIndex < dt_items.Count)
                                {
                                    UpdateDataCategories(serieNumber, pointIndex, dt_items[pointIndex].Key.ToString(), tag.ValueInt, categoryValue);
                                }
                                else if (points != null && pointIndex < points.Count)
                                {
                                    UpdateDataCategories(serieNumber, pointIndex, points[pointIndex].Key, tag.ValueInt, categoryValue);
                                }
                            }
                            else if (kind == "Legend")
                            {
                                if (dt_items != null && pointIndex < dt_items.Count)
                                {
                                    // For int pairs the point's current integer is passed as both
                                    // numbers. Only the label is replaced, by the tag's text.
                                    UpdateDataValues(tag, serieNumber, pointIndex, dt_items[pointIndex].Value, dt_items[pointIndex].Value);
                                }
                                else if (points != null && pointIndex < points.Count)
                                {
                                    int value_int = 0;
                                    double pointValue = points[pointIndex].Value;
                                    // Only whole-number text parses: a value of 42 gives 42, while
                                    // 42.5 prints as "42.5", fails, and leaves 0.
                                    int.TryParse(pointValue.ToString(), out value_int);
                                    UpdateDataValues(tag, serieNumber, pointIndex, value_int, points[pointIndex].Value);
                                }
                            }
                        }
                    }
                }
                // The change-map form ends here, so it never reaches the vector-index handling
                // below.
                return;
            }

            // Any argument other than the three vector-index keywords is ignored.
            if (argument.ToString() != "Vector_Index_Values" && argument.ToString() != "Vector_Index_Category" && argument.ToString() != "Vector_Index_Legend")
            {
                return;
            }

            ChartVectorIndexItem item = ob[2] as ChartVectorIndexItem;
            if (item == null) return;

            string TagName = item.TagName;
            // The search starts at index 1, so a leading '@' is not resolved here. Each later
            // "@name" up to the next ']' is replaced with that tag's text. For example
            // "@Arr[@Idx]" with Idx = 3 gives pos_1 5 and pos_2 9, replaces "@Idx", and yields
            // "@Arr[3]". The loop stops when no '@' remains, a ']' is missing, or a tag is not
            // found.
            int pos_1 = TagName.IndexOf('@', 1);

            while (pos_1 > 0)
            {
                int pos_2 = TagName.IndexOf(']', pos_1);
                if (pos_2 < 0) break;

                string TagName_temp = TagName.Substring(pos_1, pos_2 - pos_1);

                ITagProperty inner_tag = getTagValue(TagName_temp);
                if (inner_tag == null) break;

                TagName = TagName.Replace(TagName_temp, inner_tag.ValueString);
                pos_1 = TagName.IndexOf('@', 1);
            }

            // SerieNumber is used directly as the index into chart.Series, and Index as the point
            // position inside that series.
            int TagID = item.SerieNumber;
            int Index = item.Index;

            ITagProperty tag_value = getTagValue(TagName);
            if (tag_value == null) return;

            subscribeRuntimeItem(tag_value, TagName, item);

            // The two casts cover int-valued and double-valued pair collections; at most one is
            // non-null.
            ObservableCollection<KeyValuePair<string, int>> dt = ((DataPointSeries)chart.Series[TagID]).ItemsSource as ObservableCollection<KeyValuePair<string, int>>;
            ObservableCollection<KeyValuePair<string, double>> ed = ((DataPointSeries)chart.Series[TagID]).ItemsSource as ObservableCollection<KeyValuePair<string, double>>;

            if (argument.ToString() == "Vector_Index_Legend")
            {
                if (dt != null && Index < dt.Count)
                {
                    UpdateDataValues(tag_value, TagID, Index, dt[Index].Value, dt[Index].Value);
                    return;
                }

                if (ed != null && Index < ed.Count)
                {
                    int value_int;
                    // Double values are passed on only when their text is a whole number: 7
                    // proceeds, 7.5 is skipped.
                    if (int.TryParse(ed[Index].Value.ToString(), out value_int))
                    {
                        UpdateDataValues(tag_value, TagID, Index, value_int, ed[Index].Value);
                    }
                }
                return;
            }

            if (argument.ToString() == "Vector_Index_Category")
            {
                // As in the change-map branch, the out value becomes the parsed text, or 0 when
                // ValueString does not parse.
                double value = tag_value.ValueInt;
                double.TryParse(tag_value.ValueString, out value);

                if (dt != null && Index < dt.Count)
                {
                    UpdateDataCategories(TagID, Index, dt[Index].Key.ToString(), tag_value.ValueInt, value);
                    return;
                }

                if (ed != null && Index < ed.Count)
                {
                    UpdateDataCategories(TagID, Index, ed[Index].Key.ToString(), tag_value.ValueInt, value);
                }
            }
        }
        /// <summary>
        /// serieName and seriePos are indexes, not names. KeyValuePair is immutable, so an int-pair
        /// entry is replaced whole with the integer valuecat. A ChartDataPoint is mutated in place
        /// and takes the double value.
        /// </summary>
        private void UpdateDataCategories(int serieName, int seriePos, string category, int valuecat, double value)
        {
            Chart _chart = _component is Chart ? (Chart)this._component : (Chart)((System.Windows.Controls.ContentControl)this._component).Content;

            if (((DataPointSeries)_chart.Series[serieName]).ItemsSource is ObservableCollection<KeyValuePair<string, int>>)
            {
                ((ObservableCollection<KeyValuePair<string, int>>)((DataPointSeries)_chart.Series[serieName]).ItemsSource)[seriePos] = new KeyValuePair<string, int>(category, valuecat);
            }
            else
            {
                ObservableCollection<ChartDataPoint> id = ((DataPointSeries)_chart.Series[serieName]).ItemsSource as ObservableCollection<ChartDataPoint>;
                if (id != null)
                {
                    id[seriePos].Key = category;
                    id[seriePos].Value = value;
                }
            }
        }
        /// <summary>
        /// Sets a point's label to the tag's current text while keeping its numeric value. Float
        /// tags are formatted by the converter with NumberOfDecimals and the current culture. Other
        /// types use ValueScript. Int-pair collections receive value_int, and ChartDataPoint
        /// collections receive value.
        /// </summary>
        private void UpdateDataValues(ITagProperty tag, int serieName, int seriePos, int value_int, double value)
        {
            Chart _chart = _component is Chart ? (Chart)this._component : (Chart)((System.Windows.Controls.ContentControl)this._component).Content;

            EnumTagType type = tag.Type;
            if (type.Equals(EnumTagType.Float))
            {
                if (converter0 == null)
                    converter0 = new WPFHelpers.Converters.ExponentialToDoubleConverter();

                // The converter gets the decimal count as its parameter, so the label shows the
                // float rounded as configured.
                string value_string = converter0.Convert(tag.ValueReal, typeof(double), NumberOfDecimals.Value, Thread.CurrentThread.CurrentCulture).ToString(); 

                if (((DataPointSeries)_chart.Series[serieName]).ItemsSource is ObservableCollection<KeyValuePair<string, int>>)
                {
                    ((ObservableCollection<KeyValuePair<string, int>>)((DataPointSeries)_chart.Series[serieName]).ItemsSource)[seriePos] = new KeyValuePair<string, int>(value_string.ToString(), value_int);
                }
                else
                {
                    ObservableCollection<ChartDataPoint> id = ((DataPointSeries)_chart.Series[serieName]).ItemsSource as ObservableCollection<ChartDataPoint>;
                    if (id != null)
                    {
                        id[seriePos].Key = value_string.ToString();
                        id[seriePos].Value = value;
                    }
                }
            }
            else
            {
                if (((DataPointSeries)_chart.Series[serieName]).ItemsSource is ObservableCollection<KeyValuePair<string, int>>)
                {
                    ((ObservableCollection<KeyValuePair<string, int>>)((DataPointSeries)_chart.Series[serieName]).ItemsSource)[seriePos] = new KeyValuePair<string, int>(tag.ValueScript.ToString(), value_int);
                }
                else
                {
                    ObservableCollection<ChartDataPoint> id = ((DataPointSeries)_chart.Series[serieName]).ItemsSource as ObservableCollection<ChartDataPoint>;
                    if (id != null)
                    {
                        id[seriePos].Key = tag.ValueScript.ToString();
                        id[seriePos].Value = value;
                    }
                }
            }
        }


        /// <summary>
        /// Kept equal to the ChartType index set in LoadComponentData.
        /// </summary>
        protected override int getTypeIndex()
        {
            return 1;
        }
        /// <summary>
        /// Builds one PieSeries for the preview. Each configured serie becomes a slice keyed by
        /// NameSerie. Its value is the first member of its first data header when that converts to
        /// a double; otherwise d stays 0. Colors are added in the same loop, so slice i takes serie
        /// i's color.
        /// </summary>
        public override void UpdatePreview()
        {
            List<DataPointSeries> series = new List<DataPointSeries>(Config.Series.Count());

            ObservableCollection<ChartDataPoint> oc = new ObservableCollection<ChartDataPoint>();
            DataPointSeries line = new PieSeries();
            ResourceDictionaryCollection rdc = new ResourceDictionaryCollection();

            #region Generate DataCollection
            foreach (Serie serie in Config.Series)
            {
                rdc.Add(PropChartConfig.GenerateDataPointColor(serie.Color));

                double d = 0;

                if (serie.DataValues.Count > 0)
                {
                    // Only the first extracted member of the first data value is used; later
                    // members and values do not affect the preview.
                    List<object> lo = PropChartConfig.ExtractMembers(serie.DataValues.First().Header, true);

                    if (Kernel.Helpers.ParserHelper.TryToConvertStringToDouble(lo.First().ToString(), out d))
                    {
                        RemoveErrorWhenDecimalSeparatorEqualsDot(lo.First().ToString(), serie);
                    }
                }

                oc.Add(new ChartDataPoint(serie.NameSerie, d));
            }

            // The value paths bind to ChartDataPoint's Value and Key properties.
            line.ItemsSource = oc;
            line.DependentValuePath = "Value";
            line.IndependentValuePath = "Key";

            // With no configured series the palette is left unassigned and the chart keeps its
            // default.
            if (rdc.Count > 0)
            {
                ((PieSeries)line).Palette = rdc;
            }

            series.Add(line);
            #endregion Generate DataCollection

            // Title, size, series and the base preview are applied inside one BeginInit/EndInit
            // batch.
            _chart.BeginInit();

            UpdateTitle();

            _chart.Width = Size._Width;
            _chart.Height = Size._Height;

            // At runtime, a property update leaves the existing live series in place; otherwise
            // they are replaced by the preview series.
            if (!RuntimeConfiguration.Program.IsRuntime || !UpdatingProperties)
            {
                _chart.Series.Clear();

                foreach (var s in series)
                {
                    _chart.Series.Add(s);
                }
            }

            base.UpdatePreview();

            _chart.EndInit();

            // At runtime, Config.SendEvents runs only after the chart has been rebuilt and EndInit
            // has run.
            if (RuntimeConfiguration.Program.IsRuntime) 
            {
                Config.SendEvents();
            }
        }

        public override Type getScriptWrapper()
        {
            return typeof(Graphics.Objects.ScriptObjects.IChart);
        }

        public override Graphics.Objects.ScriptObjects.IAbstractGObject getScriptWrapperObject()
        {
            return new Graphics.Objects.ScriptObjects.ScriptChart(this);
        }
        /// <summary>
        /// Repeats the InitReloadChart rebuild, then reapplies legend style and notification wiring
        /// as LoadComponentData does.
        /// </summary>
        public override void UpdateSeries()
        {
            List<DataPointSeries> series = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);
            
            _chart.Series.Clear();
            foreach (DataPointSeries serie in series)
            {
                switch (serie)
                {
                    case PieSeries pieSeries:
                        AddToChart(pieSeries);
                        break;
                }

            }


            UpdateTitle();
            SetLegendItemStyle();
            SetNotificationChanges();
        }
        public override void SetDefaults()
        {
            // The title is set before base.SetDefaults runs.
            Title.Expression = "Pie Chart";

            base.SetDefaults();
        }

        /// <summary>
        /// Returns the subscription call, then Logics, then Datas. Datas defines a tooltip editor,
        /// a refreshData_ function that rebuilds the [label, value] pairs, and a tagChanged_
        /// function that replots. Logics adds colors to the base script and creates the plot.
        /// </summary>
        public override string HTMLLogics
        {
            get
            {
                string id = Name.Text;

                // The tooltip shows the slice value and its share of the total, rounded to two
                // places: with values 30 and 10, slice 0 shows "30<br>75%".
                string Datas = "\n\t\t\tfunction tooltipContentEditor" + id + "(str, seriesIndex, pointIndex, plot) {";
                Datas += "\n\t\t\t\tvar total = 0.0;";
                Datas += "\n\t\t\t\tfor (var i = 0; i < " + id + ".data.length; i++) {";
                Datas += "\n\t\t\t\t\ttotal += plot.data[seriesIndex][i][1];";
                Datas += "\n\t\t\t\t}";
                Datas += "\n\t\t\t\treturn plot.data[seriesIndex][pointIndex][1]+'<br>'+parseFloat((plot.data[seriesIndex][pointIndex][1]*100/total).toFixed(2))+'%';";
                Datas += "\n\t\t\t}";
                Datas += "\n\t\t\tfunction refreshData_" + id + "(firstRefresh){\n\t\t\t\t" + id + ".data = [";

                string subscriptions = "";
                List<Brush> m_brush = new List<Brush>();
                int serieIndex = 0;

                foreach (Serie item in Config.Series)
                {
                    string parsed = "";
                    string tagExpression = "";
                    bool quotedName = false;

                    // Names starting with '#' or '@' are expressions. ParentDocument.Parse returns
                    // the generated statement and appends subscription text, and the part after
                    // the first '=' without ';' becomes the label, so "a = expr;" gives "expr".
                    if (item.NameSerie.StartsWith("#") || item.NameSerie.StartsWith("@"))
                    {
                        tagExpression = ParentDocument.Parse(item.NameSerie, out parsed, false, false).TrimEnd('\n');
                        subscriptions += parsed;
                        tagExpression = tagExpression.Substring(tagExpression.IndexOf('=') + 1).Trim().TrimEnd(';');

                        string label = tagExpression;
                        string tagType = GetTagType(item.NameSerie);

                        // An '@' name whose tag type cannot be found is written as a quoted
                        // literal. Otherwise the label is a JavaScript expression, formatted for
                        // Float or Integer tags, and the name without '@' and spaces is added as a
                        // subscription entry.
                        if (string.IsNullOrEmpty(tagType) && !item.NameSerie.StartsWith("#"))
                        {
                            Datas += "\n\t\t\t\t[\"" + item.NameSerie;
                            quotedName = true;
                        }
                        else
                        {
                            if (tagType == "Float")
                            {
                                label = ParseTagFloatHtml(label, NumberOfDecimals.Value);
                            }
                            else if (tagType == "Integer")
                            {
                                label = ParseTagIntHtml(label);
                            }

                            Datas += "\n\t\t\t\t[" + label;
                            // Entries are separated by '$'; the trailing separator is trimmed
                            // after the loop.
                            subscriptions += item.NameSerie.Replace("@", "").Replace(" ", "") + ";0$";
                        }
                    }
                    else
                    {
                        Datas += "\n\t\t\t\t[\"" + item.NameSerie;
                        quotedName = true;
                    }

                    m_brush.Add(item.Color);

                    double value = 0;

                    // The slice value comes from the first member of the first header. A member
                    // starting with '@' reads a tag, one starting with '#' reads a screen tag, and
                    // anything else is a literal number. A serie with no data values gets 0.
                    if (item.DataValues.Count > 0)
                    {
                        string header = item.DataValues.First().Header;
                        List<object> lo = PropChartConfig.ExtractMembers(header, false);
                        string first = lo.First().ToString();
                        // For a literal name (written with an opening quote)
                        // the separator closes that quote.
                        string separator = quotedName ? "\", " : ", ";

                        if (first.StartsWith("@"))
                        {
                            string tagName = header.StartsWith("@") ? header.Substring(1) : header;
                            string tag_value = "0";

                            ITag tag = TagManager.GetITag(tagName);
                            // The tag template is used only when the tag exists and has a parent;
                            // otherwise the emitted value is the literal 0.
                            if (tag != null && tag.GetParent() != null)
                            {
                                ParentDocument.Parse(tagName, out parsed, true, false);
                                subscriptions += parsed;

                                string template = getTagTemplate;
                                if (tag.Type == EnumTagType.Float)
                                {
                                    // Float tags are wrapped so the page rounds them to
                                    // NumberOfDecimals before parseFloat.
                                    template = "parseFloat(ParseTagFloatToString(" + template + ", " + NumberOfDecimals.Value.ToString() + "))";
                                }

                                tag_value = string.Format(template, tagName.Replace("@", string.Empty));
                            }

                            Datas += separator + tag_value + "]";
                        }
                        else if (first.StartsWith("#"))
                        {
                            string screenTag = FormatScreenTag(header.StartsWith("#") ? header.Substring(1) : header);
                            subscriptions += string.Format(getScreenTagListTemplate, screenTag);

                            Datas += separator + string.Format(getScreenTagTemplate, screenTag) + "]";
                        }
                        else
                        {
                            // The text is parsed with the current culture, and text that does not
                            // parse gives 0. It is written with the invariant culture so the
                            // JavaScript always sees a dot decimal: under a comma culture "2,5"
                            // becomes 2.5.
                            double.TryParse(first, out value);
                            Datas += separator + value.ToString(CultureInfo.InvariantCulture) + "]";
                        }
                    }
                    else
                    {
                        Datas += (quotedName ? "\", " : ", ") + "0]";
                    }

                    // A comma separates entries, and none follows the last one.
                    if (serieIndex < Config.Series.Count - 1)
                    {
                        Datas += ",";
                    }

                    serieIndex++;
                }

                subscriptions = subscriptions.TrimEnd('$');

                Datas += "];\n";
                Datas += "\t\t\t\tif (firstRefresh != undefined && firstRefresh == true) {\n";

                // When the plot-area HTML contains "gradient", an opaque white grid background
                // without shadow is emitted instead.
                if (getPlotAreaColorHtml("\t\t\t\t\t").Contains("gradient"))
                {
                    Datas += "\t\t\t\t\tvar plotAreaBackground = \"rgba(255, 255, 255, 1)\";" + Name.Text + ".options.grid = { backgroundColor: plotAreaBackground, shadow: false};\n ";
                }
                else
                {
                    Datas += getPlotAreaColorHtml("\t\t\t\t\t");
                }

                Datas += getTitleFormatHtml();

                // Example: width 300, height 250, legend 80 and title size 12 give plotWidth 300 -
                // 99 = 201, plotHeight 250 - 20 = 230, and diameter min(230, 201) - 40 = 161. A
                // diameter of 0 or less is left out of the options.
                double legendWidth = (double)LegendSize.Width.Value;
                int plotWidth = (int)Size.Width.Value - (int)(legendWidth + (legendWidth > 0 ? 19 : 9));
                int plotHeight = (int)Size.Height.Value - (8 + (int)TitleFormat.Size);
                int diameter = (plotHeight < plotWidth ? plotHeight : plotWidth) - 40;

                Datas += "\t\t\t\t" + Name.Text + ".options.seriesDefaults = {renderer:$.jqplot.PieRenderer, shadow:false, rendererOptions:{sliceMargin:1, startAngle:-90" + (diameter > 0 ? ", diameter:" + diameter.ToString() : "") + ", showDataLabels:true}};\n";
                Datas += "\t\t\t\t}\n";
                Datas += "\t\t\t}\n";
                // tagChanged_ does nothing until the plot exists. It then rebuilds the data and
                // replots with the current options.
                Datas += "\n\t\t\tfunction tagChanged_" + id + "(){";
                Datas += "\n\t\t\t\tif(" + id + ".plot != null){";
                Datas += "\n\t\t\t\t\trefreshData_" + id + "();";
                Datas += "\n\t\t\t\t\t" + id + ".plot.data = [" + id + ".data];";
                Datas += "\n\t\t\t\t\tChart_Replot(" + id + ", " + id + ".options);";
                Datas += "\n\t\t\t\t}\n\t\t\t}";

                string Logics = base.HTMLLogics;

                string colors = "\n\t\t\t\t" + id + ".options.seriesColors = [";

                foreach (Brush item in m_brush)
                {
                    // A solid brush prints as "#AARRGGBB", so Substring(3) drops '#' and alpha,
                    // and '#' is added back: "#FF336699" becomes '#336699'. The trailing comma is
                    // removed on the last brush.
                    colors += " '#" + item.ToString().Substring(3) + "',";

                    if (Enumerable.Last(m_brush) == item)
                    {
                        colors = colors.Remove(colors.LastIndexOf(','), 1);
                    }
                }

                Logics += colors + "];";
                // Empty data is replaced with [[null]] so the plot call still receives a series.
                Logics += "\n\t\t\t\tif(" + id + ".data.length === 0 || " + id + ".data[0].length === 0)";
                Logics += "\n\t\t\t\t\t" + id + ".data = [[null]];";

                string plotData = Config.Series.Count == 0 ? "[[null]]" : "[" + id + ".data]";

                // A first plot is created only to measure the rendered title height, then
                // destroyed. That height becomes the top padding for the plot that is kept.
                Logics += "\n\t\t\t\tvar " + id + "plot = $.jqplot(" + id + ".id, " + plotData + ", " + id + ".options);";
                Logics += "\n\t\t\t\tvar titleHei = " + id + "plot.title._elem.context.offsetHeight - 1;";
                Logics += "\n\t\t\t\t" + id + "plot.destroy();";

                if (Config.Series.Count > 0)
                {
                    // Right padding leaves room for the legend: a legend width of 80 gives 105,
                    // and no legend gives 9.
                    double rightPadding = legendWidth + (legendWidth > 0 ? 25 : 9);
                    Logics += "\n\t\t\t\t" + id + ".options.gridPadding = {top:titleHei, bottom:9, left:9, right:" + rightPadding.ToString() + "};";
                }

                Logics += "\n\t\t\t\t" + id + ".options.highlighter = {show: true, useAxesFormatters: false, tooltipContentEditor:tooltipContentEditor" + id + "};";
                Logics += "\n\t\t\t\t" + id + ".plot = $.jqplot(" + id + ".id, " + plotData + ", " + id + ".options);\n";
                Logics += getTitleHorizontalAlignmentHtml();
                Logics += getLegendFormatHtml();
                Logics += "\t\t\t})";

                // The subscribe call is emitted only when some tag or screen tag contributed
                // subscription text.
                string subscribe = string.IsNullOrEmpty(subscriptions) ? "" : string.Format(subscribeTemplate, id, subscriptions);

                return subscribe + Logics + Datas;
            }
        }
        public override string HTMLScreenTagChanged
        {
            get
            {
                // Calls the tagChanged_ function that HTMLLogics defines for this chart name.
                return "\t\t\ttagChanged_" + Name.Text + "();\n";
            }
        }

        public override string getIndex()
        {
            // Returns the literal "pie" for every instance.
            return "pie";
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated calls return early. The converter is dropped only when disposing, and the
            // base class is disposed before the flag is set.
            if (this.disposed)
                return;
            if (disposing)
            {
                converter0 = null;
            }
            base.Dispose(disposing);
            disposed = true;
        }
    }
}
