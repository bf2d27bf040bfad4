/*
 * Builds the browser script for a bar chart as one string by overriding HTMLLogics. The script has
 * three parts: a jqPlot setup block, a refreshData function that rebuilds axis ticks, series
 * arrays and series labels from the configured categories and series, and a tagChanged function
 * that calls that refresh and replots. Headers starting with '@' (tags) or '#' (screen tags)
 * become live JavaScript expressions built from shared templates. Every tag they reference is
 * collected in gHistData, which feeds a subscription line placed before the rest. With historical
 * data enabled, series values instead come from a runtime history query over a date range, which
 * also supplies the tick labels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using Editors.PropertyObjects;
using Kernel.Tag;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects.ChartObjects
{
    /// <summary>
    /// Classe que descreve um grafico de barras
    /// </summary>
	public partial class GBarGraph: GAbstractGraph
    {
        #region overrides
        /// <summary>
        /// Metodo que retorna logica javascript para criacao e atualizacao de um grafico
        /// </summary>
        public override string HTMLLogics
        {
            get
            {
                // The chart name is used directly as the JavaScript variable and as a suffix on
                // every generated function name, so it must be a valid JavaScript identifier.
                string what = Name.Text;
                // The tooltip shows the raw data value at the hovered point and ignores the
                // formatted string that jqPlot passes in.
                string method = "\n\t\t\tfunction tooltipContentEditor" + what + "(str, seriesIndex, pointIndex, plot) {";
                method += "\n\t\t\t\treturn plot.data[seriesIndex][pointIndex];";
                method += "\n\t\t\t}";
                method += "\n\t\t\tfunction refreshData_" + what + "(firstRefresh){";

                string yAxisFormat;
                // Subtype 0 puts category labels on the y axis, and any other subtype puts them on
                // the x axis. The string keeps a {0} placeholder that each category fills while
                // leaving a new {0} for the next one.
                if (Config.SubType.SelectedIndex == 0)
                    yAxisFormat = "\n\t\t\t\t" + what + ".options.axes.yaxis.ticks = [{0}];";
                else
                    yAxisFormat = "\n\t\t\t\t" + what + ".options.axes.xaxis.ticks = [{0}];";

                // Collects the tag references that the page must subscribe to, as the text
                // returned by ParentDocument.Parse plus extra entries for screen tags and series
                // names.
                string gHistData = "";

                // Categories are copied so that reversing them for subtype 0 leaves
                // Config.Categories untouched. The series list is reversed the same way further
                // down, so both stay in matching order.
                List<ChartValue> categories = new List<ChartValue>(Config.Categories);
                if (Config.SubType.SelectedIndex == 0)
                    categories.Reverse();

                if (categories != null)
                {
                    foreach (ChartValue header in categories)
                    {
                        string parseTags = "";
                        string nameTag1 = "";

                        // An '@' header can name a one-dimensional vector, which yields one tick
                        // per element, or a single tag, which yields one tick. If the enumerator
                        // finds nothing, no tick is added for that header.
                        if (header.Header.StartsWith("@"))
                        {
                            string tagName = header.Header.Substring(1);
                            // The enumerator receives the full header including '@', while tagName
                            // without '@' is used for parsing and for the generated JavaScript.
                            var enumerator = new VectorGeneralTagEnumerator(header.Header, null);
                            if (enumerator.MoveNext())
                            {
                                object tag = enumerator.FindTag(enumerator.Current);
                                string parentName = "";

                                if (tag is Vector1Dim)
                                {
                                    parentName = (tag as Vector1Dim).GetParent().Name;
                                    if (parentName.Contains("/"))
                                        parentName = parentName.Substring(0, parentName.LastIndexOf('/'));

                                    // For a vector of Size1 = 3 named V, this emits three ticks
                                    // for V[0], V[1] and V[2], and each element is also parsed so
                                    // it is subscribed.
                                    for (int k = 0; k < (tag as Vector1Dim).Size1.ValueInt; k++)
                                    {
                                        ParentDocument.Parse(tagName + "[" + k.ToString() + "]", out parseTags, true, false);
                                        gHistData += parseTags;

                                        var gTag = getTagTemplate;
                                        object item = (tag as Vector1Dim)[k];
                                        // The template is chosen per element, so Float elements
                                        // are formatted with NumberOfDecimals, Integer elements as
                                        // integers, and any other type keeps the plain
                                        // getTagTemplate.
                                        if (item is ITag && ((ITag)item).Type == EnumTagType.Float)
                                            gTag = ParseTagFloatHtml(gTag, NumberOfDecimals.Value);
                                        else if (item is ITag && ((ITag)item).Type == EnumTagType.Integer)
                                            gTag = ParseTagIntHtml(gTag);

                                        // Each pass replaces {0} with an expression plus ",{0} ".
                                        // For example, with categories A and B the text goes from
                                        // "ticks = [{0}];" to "[(A).toString(),{0} ]" and then to
                                        // "[(A).toString(),(B).toString(),{0}  ]".
                                        yAxisFormat = string.Format(yAxisFormat,
                                            string.Concat("(", string.Format(gTag, tagName + "[" + k.ToString() + "]"), ").toString(),{0} "));
                                    }
                                }
                                else if (tag is ITag)
                                {
                                    parentName = (tag as ITag).GetParent().Name;
                                    if (parentName.Contains("/"))
                                        parentName = parentName.Substring(0, parentName.LastIndexOf('/'));

                                    // A single tag is handled the same way as one vector element,
                                    // using the tag name without an index.
                                    ParentDocument.Parse(tagName, out parseTags, true, false);
                                    gHistData += parseTags;

                                    var gTag = getTagTemplate;
                                    if (((ITag)tag).Type == EnumTagType.Float)
                                        gTag = ParseTagFloatHtml(gTag, NumberOfDecimals.Value);
                                    else if (((ITag)tag).Type == EnumTagType.Integer)
                                        gTag = ParseTagIntHtml(gTag);

                                    yAxisFormat = string.Format(yAxisFormat,
                                        string.Concat("(", string.Format(gTag, tagName), ").toString(),{0} "));
                                }
                            }
                            // The enumerator is disposed whether or not MoveNext found a tag.
                            enumerator.Dispose();
                        }
                        else if (header.Header.StartsWith("#"))
                        {
                            // For a '#' header, the expression returned by Parse is inserted
                            // unquoted so that it is evaluated in the browser. Trailing newlines
                            // are trimmed so the tick list stays on one line.
                            nameTag1 = ParentDocument.Parse(header.Header, out parseTags, false, false).TrimEnd('\n');
                            yAxisFormat = string.Format(yAxisFormat, nameTag1 + ",{0} ");
                        }
                        else
                            yAxisFormat = string.Format(yAxisFormat, "\"" + header.Header + "\",{0} ");
                    }
                }

                // Removes the last placeholder. The list then ends with a trailing comma, for
                // example ["A","B",  ].
                yAxisFormat = string.Format(yAxisFormat, "");

                // Series arrays are declared as s0, s1, and so on, and the data array lists them
                // by name.
                string dataArray = "\n\t\t\t\t" + what + ".data = [";
                string serieTemplate = "\n\t\t\t\tvar s{0} = [";
                string seriesData = "";
                string seriesLabels = string.Format("\n\t\t\t\t{0}.options.series = [", what);
                string serieTags = "";

                // The series list is reversed for subtype 0 to match the reversed categories.
                List<Serie> dados = new List<Serie>(Config.Series);
                if (Config.SubType.SelectedIndex == 0)
                    dados.Reverse();

                string histScript = "";

                // In historical mode no s-arrays or labels are built. Only a list of tag names to
                // query is emitted.
                if (Config.HistoricalData.Value)
                {
                    histScript = "\n";
                    // GetHtmlDate returns a JavaScript date expression and may append helper lines
                    // to histScript through the ref argument, which is why each const line is
                    // added after its call.
                    string start = Config.HistoricalDataDates.GetHtmlDate(true, ref histScript);
                    histScript += "\t\t\t\tconst start = " + start + ";\n";
                    string ende = Config.HistoricalDataDates.GetHtmlDate(false, ref histScript);
                    histScript += "\t\t\t\tconst end = " + ende + ";\n";
                    histScript += "\t\t\t\tvar names = [];\n";

                    // The loop runs backwards over the possibly reversed list, which restores the
                    // configured series order for subtype 0.
                    for (int s = dados.Count - 1; s >= 0; s--)
                    {
                        foreach (ChartValue value in dados[s].DataValues)
                        {
                            string header = value.Header;
                            // Tag names are pushed as literals. Screen tags are resolved to a tag
                            // name at runtime and pushed only when the lookup does not return the
                            // string 'undefined'.
                            if (header.StartsWith('@'))
                            {
                                header = header.Substring(1);
                                histScript += "\t\t\t\tnames.push('" + header + "');\n";
                            }
                            else if (header.StartsWith('#'))
                            {
                                string screenTag = FormatScreenTag(header.Substring(1));
                                histScript += $"\t\t\t\tvar name{s} = GetTagFromScreenTag('{screenTag}');\n";
                                histScript += $"\t\t\t\tif(name{s} != 'undefined')\n";
                                histScript += $"\t\t\t\t\tnames.push(name{s});\n";
                            }
                        }
                    }
                }
                else
                {
                    // Each series becomes "var sN = [v1,v2,...,];" plus one label entry. N is the
                    // series position in Config.Series, so variable names do not change when the
                    // list is reversed.
                    foreach (Serie serie in dados)
                    {
                        int index = Config.Series.IndexOf(serie);
                        string values = string.Format(serieTemplate, index);
                        dataArray += string.Format("s{0}, ", index);

                        for (int v = 0; v < serie.DataValues.Count; v++)
                        {
                            string parseTags = "";
                            double number = 0d;
                            string parentName = "";

                            // One data value header can hold several members, and each member adds
                            // one value to the array.
                            foreach (var member in PropChartConfig.ExtractMembers(serie.DataValues[v].Header, false))
                            {
                                var tagName = member.ToString();
                                if (tagName.StartsWith("@"))
                                {
                                    var tag = TagManager.GetITag(tagName);
                                    // A tag that is not found, or that has no parent, contributes
                                    // no value, so the array is shorter than the number of
                                    // members.
                                    if (tag != null && tag.GetParent() != null)
                                    {
                                        parentName = tag.GetParent().Name;
                                        if (parentName.Contains("/"))
                                            parentName = parentName.Substring(0, parentName.LastIndexOf('/'));

                                        ParentDocument.Parse(tagName, out parseTags, true, false);
                                        gHistData += parseTags;

                                        var gTag = getTagTemplate;
                                        if (tag.Type == EnumTagType.Float)
                                            gTag = ParseTagFloatHtml(getTagTemplate, NumberOfDecimals.Value);
                                        else if (tag.Type == EnumTagType.Integer)
                                            gTag = ParseTagIntHtml(getTagTemplate);

                                        // The template receives the tag name without '@', for
                                        // example "@T1" becomes "T1".
                                        values += string.Format(gTag, tagName.Replace("@", string.Empty)) + ",";
                                    }
                                }
                                else if (tagName.StartsWith("#"))
                                {
                                    // A screen tag is added both to the subscription list, through
                                    // getScreenTagListTemplate, and to the values, through
                                    // getScreenTagTemplate.
                                    var screenTag = FormatScreenTag(tagName.Substring(1));
                                    gHistData += string.Format(getScreenTagListTemplate, screenTag);
                                    values += string.Format(getScreenTagTemplate, screenTag) + ",";
                                }
                                else
                                {
                                    // Any other member is a number literal. double.TryParse uses
                                    // the current culture and leaves 0 on failure, and the value
                                    // is written in invariant form, so "abc" is emitted as 0.
                                    double.TryParse(tagName, out number);
                                    values += number.ToString(CultureInfo.InvariantCulture) + ",";
                                }
                            }
                        }

                        // A series name that refers to a tag or screen tag is parsed so the label
                        // can be a live expression and the name can be subscribed.
                        if (serie.NameSerie.StartsWith("#") || serie.NameSerie.StartsWith("@"))
                        {
                            var nameTag = ParentDocument.Parse(serie.NameSerie, out serieTags, false, false).TrimEnd('\n');
                            gHistData += serieTags;

                            var tagType = GetTagType(serie.NameSerie);
                            // An '@' name with no known tag type falls back to a quoted literal
                            // label. Screen tag names always take the expression path.
                            if (string.IsNullOrEmpty(tagType) && !serie.NameSerie.StartsWith("#"))
                            {
                                seriesLabels += "{label: '" + serie.NameSerie + "'},";
                            }
                            else
                            {
                                if (tagType == "Float")
                                    nameTag = ParseTagFloatHtml(nameTag, NumberOfDecimals.Value);
                                else if (tagType == "Integer")
                                    nameTag = ParseTagIntHtml(nameTag);

                                seriesLabels += "{label: " + nameTag + "},";
                                // The series name, stripped of '@' and spaces, is appended to the
                                // subscription list with the ";0$" suffix used by the other
                                // entries.
                                gHistData += serie.NameSerie.Replace("@", "").Replace(" ", "") + ";0$";
                            }
                        }
                        else
                            seriesLabels += "{label: '" + serie.NameSerie.Replace("'", "\\'") + "'},";

                        // Closes this series array. The trailing comma left by the value loop
                        // stays inside the brackets.
                        seriesData += values + "];";
                    }
                }

                // Removes the '$' separator left after the last entry.
                gHistData = gHistData.TrimEnd('$');
                dataArray += "];";
                seriesLabels += "];";

                if (Config.HistoricalData.Value)
                {
                    // Time ticks go on the same axis that holds the category ticks in normal mode.
                    string histAxis = Config.SubType.SelectedIndex == 0 ? "yaxis" : "xaxis";
                    // The history query runs only when at least one name was collected. Each key
                    // of the result becomes one series, and each entry is parsed as JSON with the
                    // time at [0] and the value at [1].
                    histScript += "\t\t\t\tvar hist = names.length > 0 ? GetTagsHistory(names, start.getTime(), end.getTime(), 0) : [];\n";
                    histScript += "\t\t\t\tvar dataValue = [];\n";
                    histScript += "\t\t\t\tvar yaxis = [];\n";
                    histScript += "\t\t\t\tvar index = 0;\n";
                    histScript += "\t\t\t\tObject.keys(hist).forEach(key => {\n";
                    histScript += "\t\t\t\t\tvar serieData = [];\n";
                    histScript += "\t\t\t\t\tfor(var i =0;i<hist[key].length;i++) {\n";
                    histScript += "\t\t\t\t\t\tvar value = hist[key][i];\n";
                    // Tick dates are taken only from the first series, so every series is assumed
                    // to share those timestamps.
                    histScript += "\t\t\t\t\t\t\tif(index == 0)\n";
                    histScript += "\t\t\t\t\t\t\t\tyaxis.push(ReformatDate(new Date(JSON.parse(value)[0])));\n";
                    histScript += "\t\t\t\t\t\t\tserieData.push(JSON.parse(value)[1]);\n";
                    histScript += "\t\t\t\t\t}\n";
                    histScript += "\t\t\t\t\tdataValue.push(serieData);\n";
                    histScript += "\t\t\t\t\tindex++;\n";
                    histScript += "\t\t\t\t});\n";
                    // The ticks are replaced only when history returned points and the axis object
                    // exists.
                    histScript += "\t\t\t\tif(yaxis.length > 0 && " + Name.Text + ".options.axes." + histAxis + " != undefined)\n";
                    histScript += "\t\t\t\t\t" + Name.Text + ".options.axes." + histAxis + ".ticks = yaxis;\n";

                    // The static data array is replaced by the history result built at runtime.
                    dataArray = "\t\t\t\t" + Name.Text + ".data = dataValue;\n";
                    // The category ticks are replaced by a single current-date tick. This runs
                    // before histScript, so real history dates override it when they exist.
                    yAxisFormat = $"\n\t\t\t\tif({Name.Text}.options.axes.{histAxis} != undefined)\n\t\t\t\t\t{Name.Text}.options.axes.{histAxis}.ticks = [ReformatDate(new Date())];\n";
                }

                // Order matters here. The ticks come first, then the history script, then the sN
                // declarations, which must precede the data array that references them, and then
                // the labels.
                method += yAxisFormat + histScript + seriesData + dataArray + seriesLabels + "\n";
                // Plot area color and title formatting are applied only when refreshData is called
                // with true.
                method += "\t\t\t\tif (firstRefresh != undefined && firstRefresh == true) {\n";
                method += getPlotAreaColorHtml("\t\t\t\t\t");
                method += getTitleFormatHtml();
                method += "\t\t\t\t}\n";
                method += "\t\t\t}\n";

                // tagChanged does nothing until the plot has been created. After that it rebuilds
                // the data, copies it into the plot and calls Chart_Replot with the current
                // options.
                method += "\n\t\t\tfunction tagChanged_" + what + "(){";
                method += "\n\t\t\t\tif(" + what + ".plot != null){";
                method += "\n\t\t\t\t\trefreshData_" + what + "();";
                method += "\n\t\t\t\t\t" + what + ".plot.data = " + what + ".data;";
                method += "\n\t\t\t\t\tChart_Replot(" + what + ", " + what + ".options);";
                method += "\n\t\t\t\t}\n\t\t\t}";

                // The base setup text comes first, and the lines below append the bar-specific
                // options and the plot creation.
                string plot = base.HTMLLogics;
                plot += "\n\t\t\t\t" + what + ".options.highlighter = {show: true, useAxesFormatters: false, tooltipContentEditor:tooltipContentEditor" + what + "};";
                // An empty data array, or an empty first series, is replaced by [[null]] so jqPlot
                // still receives one series.
                plot += "\n\t\t\t\tif(" + what + ".data.length === 0 || " + what + ".data[0].length === 0)";
                plot += "\n\t\t\t\t\t" + what + ".data = [[null]];";
                // If no series are configured, [[null]] is passed directly instead of the data
                // variable.
                plot += "\n\t\t\t\t" + what + ".plot = $.jqplot(" + what + ".id, " + ((Config.Series.Count != 0) ? what + ".data" : "[[null]]") + ", " + what + ".options);";
                plot += "\n\t\t\t\tif(" + what + ".plot.axes != undefined && " + what + ".plot.axes != null)";
                plot += "\n\t\t\t\t{";
                // C# writes booleans as "True" or "False", so they are lowercased to become
                // JavaScript literals.
                plot += "\n\t\t\t\t\t" + what + ".plot.axes.yaxis.tickOptions = { showGridline: " + Config.ShowHorizontalLines.Value.ToString().ToLower() + "};";
                plot += "\n\t\t\t\t\t" + what + ".plot.axes.xaxis.tickOptions = { showGridline: " + Config.ShowVerticalLines.Value.ToString().ToLower() + "};";
                // A replot runs only when the first point holds real data, which skips the
                // [[null]] placeholder.
                plot += $"\n\t\t\t\t\tif ({what}.data[0][0] != null) {what}.plot.replot();";
                plot += "\n\t\t\t\t}\n";
                plot += getTitleHorizontalAlignmentHtml();
                plot += getLegendFormatHtml();
                plot += "\t\t\t})";

                gHistData = gHistData.TrimEnd('$');

                string subscribe = "";
                // A subscription is emitted only when at least one tag or screen tag was
                // collected.
                if (!string.IsNullOrEmpty(gHistData))
                    subscribe = string.Format(subscribeTemplate, what, gHistData);

                // The subscription line comes first, then the plot setup, then the tooltip,
                // refresh and tag change functions.
                return subscribe + plot + method;
            }
        }
        #endregion 
    }
}
