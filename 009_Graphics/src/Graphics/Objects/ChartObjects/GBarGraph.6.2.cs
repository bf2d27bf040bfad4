/*
 * Builds, as one string, the client-side JavaScript that draws and updates a bar chart with
 * jqPlot. Category headers become axis ticks, and series become arrays of tag, screen-tag or
 * constant values. Every tag read along the way is added to a '$'-separated subscription list.
 * When historical data is on, the live values are replaced by a script that fetches tag history
 * between two dates and turns the timestamps into ticks. The result joins the subscription text,
 * then the base class's logic text followed by code that creates the plot, then a refreshData
 * function that fills data and labels and a tagChanged function that reruns it and replots.
 */
using DynamicDataDisplay.Markers;
using Editors;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Utils;

namespace Graphics.Objects.ChartObjects
{
    public partial class GBarGraph : GAbstractGraph
    {

        /// <summary>
        /// Three pieces are built side by side and joined only at the end: script functions in
        /// strr, plot setup in command, and the subscription list in dataSubscribe. The category,
        /// series and label steps all append to dataSubscribe.
        /// </summary>
        public override string HTMLLogics
        {
            get
            {
                string objectName = Name.Text;

                // The tooltip returns the raw value stored in the plot's data at the hovered
                // series and point, not the preformatted string jqPlot passes in; the highlighter
                // option set in command points to this function.
                string strr = "\n\t\t\tfunction tooltipContentEditor" + objectName + "(str, seriesIndex, pointIndex, plot) {";
                strr += "\n\t\t\t\treturn plot.data[seriesIndex][pointIndex];";
                strr += "\n\t\t\t}";
                strr += "\n\t\t\tfunction refreshData_" + objectName + "(firstRefresh){";

                // ticks is a format string whose {0} placeholder is carried forward. Each category
                // replaces {0} with its own text followed by a new {0}, and a final Format clears
                // it, so categories A and B end as [\"A\",\"B\",  ]. With SubType 0 the ticks go
                // on the y axis, otherwise on the x axis.
                string ticks;
                if (Config.SubType.SelectedIndex == 0)
                    ticks = "\n\t\t\t\t" + objectName + ".options.axes.yaxis.ticks = [{0}];";
                else
                    ticks = "\n\t\t\t\t" + objectName + ".options.axes.xaxis.ticks = [{0}];";

                string dataSubscribe = "";

                // The categories are copied before reversing so Config.Categories keeps its order;
                // with SubType 0 they are emitted last to first.
                List<ChartValue> values = new List<ChartValue>(Config.Categories);
                if (Config.SubType.SelectedIndex == 0)
                    values.Reverse();

                if (values != null)
                {
                    foreach (ChartValue value in values)
                    {
                        string tag = "";
                        // A header starting with '@' names a tag. The first tag the enumerator
                        // yields picks the branch: a one-dimension vector gives one tick per
                        // element, a plain tag gives one tick.
                        if (value.Header.StartsWith("@"))
                        {
                            string tagName = value.Header.Substring(1);
                            VectorGeneralTagEnumerator enumerator = new VectorGeneralTagEnumerator(value.Header, (Dictionary<string, string>)null);
                            if (enumerator.MoveNext())
                            {
                                object foundTag = enumerator.FindTag(enumerator.Current);
                                string parentName = "";
                                if (foundTag is Vector1Dim)
                                {
                                    Vector1Dim vector = foundTag as Vector1Dim;
                                    parentName = vector.GetParent().Name;
                                    if (parentName.Contains("/"))
                                        parentName = parentName.Substring(0, parentName.LastIndexOf('/'));

                                    // Each index i yields the name tagName[i], which is parsed for
                                    // its subscription text and wrapped in the value template.
                                    // Floats are rounded to NumberOfDecimals and parsed as float,
                                    // integers are parsed as int, and other types keep the plain
                                    // template. The expression is then turned into text with
                                    // toString().
                                    for (int index = 0; index < vector.Size1.ValueInt; index++)
                                    {
                                        ParentDocument.Parse(tagName + "[" + index.ToString() + "]", out tag, true, false);
                                        dataSubscribe += tag;

                                        string template = getTagTemplate;
                                        object element = vector[index];
                                        if (element is ITag && ((ITag)element).Type == EnumTagType.FLOAT)
                                            template = ParseToFloatHtml(RoundFloatToStringHtml(template, NumberOfDecimals.Value));
                                        else if (element is ITag && ((ITag)element).Type == EnumTagType.INTEGER)
                                            template = ParseTagIntHtml(template);

                                        ticks = string.Format(ticks, "(" + string.Format(template, tagName + "[" + index.ToString() + "]") + ").toString(),{0} ");
                                    }
                                }
                                else if (foundTag is ITag)
                                {
                                    ITag itemTag = foundTag as ITag;
                                    parentName = ((ITypeString)itemTag).GetParent().Name;
                                    if (parentName.Contains("/"))
                                        parentName = parentName.Substring(0, parentName.LastIndexOf('/'));

                                    ParentDocument.Parse(tagName, out tag, true, false);
                                    dataSubscribe += tag;

                                    string template = getTagTemplate;
                                    if (itemTag.Type == EnumTagType.FLOAT)
                                        template = ParseToFloatHtml(RoundFloatToStringHtml(template, NumberOfDecimals.Value));
                                    else if (itemTag.Type == EnumTagType.INTEGER)
                                        template = ParseTagIntHtml(template);

                                    ticks = string.Format(ticks, "(" + string.Format(template, tagName) + ").toString(),{0} ");
                                }
                            }
                            // Reached whether or not MoveNext found a tag.
                            enumerator.Dispose();
                        }
                        else if (value.Header.StartsWith("#"))
                        {
                            char[] charsTrim = { '\n' };
                            // A '#' header is parsed by the document into a script expression;
                            // trailing newlines are trimmed so it sits on one line inside the tick
                            // array.
                            string scrParsed = ParentDocument.Parse(value.Header, out tag, false, false).TrimEnd(charsTrim);
                            ticks = string.Format(ticks, scrParsed + ",{0} ");
                        }
                        else
                        {
                            // Any other header is a fixed label, inserted as a double-quoted
                            // string literal.
                            ticks = string.Format(ticks, "\"" + value.Header + "\",{0} ");
                        }
                    }
                }

                // Removes the last placeholder; with no categories the result is an empty ticks
                // array.
                ticks = string.Format(ticks, "");

                // commoneSerie collects the s variable names into the data array, serieTemplate
                // opens one array variable per series, and labels collects one label object per
                // series for options.series.
                string commoneSerie = "\n\t\t\t\t" + objectName + ".data = [";
                string serieTemplate = "\n\t\t\t\tvar s{0} = [";
                string seriesValues = "";
                string labels = string.Format("\n\t\t\t\t{0}.options.series = [", objectName);
                string serieTag = "";

                // Reversed for SubType 0 just like the categories, on a copy so Config.Series
                // keeps its order.
                List<Serie> series = new List<Serie>(Config.Series);
                if (Config.SubType.SelectedIndex == 0)
                    series.Reverse();

                string dataRefresh = "";
                // In historical mode no per-series arrays or labels are built, so options.series
                // ends up empty; the script instead gathers tag names and fetches their history.
                if (Config.HistoricalData.Value)
                {
                    dataRefresh = "\n";
                    // dataRefresh is passed by reference, so each const line is appended after
                    // whatever the date call leaves in it.
                    string start = Config.HistoricalDataDates.GetHtmlDate(true, ref dataRefresh);
                    dataRefresh += "\t\t\t\tconst start = " + start + ";\n";
                    string end = Config.HistoricalDataDates.GetHtmlDate(false, ref dataRefresh);
                    dataRefresh += "\t\t\t\tconst end = " + end + ";\n";
                    dataRefresh += "\t\t\t\tvar names = [];\n";

                    // Series are walked from last to first; with SubType 0 the list was reversed
                    // above, so this visits them in configured order. '@' members push their tag
                    // name, while '#' members resolve the screen tag at run time and push the
                    // result only when it is not the string 'undefined'.
                    for (int i = series.Count - 1; i >= 0; i--)
                    {
                        foreach (ChartValue value in series[i].DataValues)
                        {
                            string header = value.Header;
                            if (header.StartsWith('@'))
                            {
                                header = header.Substring(1);
                                dataRefresh += "\t\t\t\tnames.push('" + header + "');\n";
                            }
                            else if (header.StartsWith('#'))
                            {
                                string screenTag = FormatScreenTag(header.Substring(1));
                                dataRefresh += "\t\t\t\tvar name" + i.ToString() + " = GetTagFromScreenTag('" + screenTag + "');\n";
                                dataRefresh += "\t\t\t\tif(name" + i.ToString() + " != 'undefined')\n";
                                dataRefresh += "\t\t\t\t\tnames.push(name" + i.ToString() + ");\n";
                            }
                        }
                    }
                }
                else
                {
                    // serieIndex comes from the unreversed Config.Series, so each s variable keeps
                    // its configured number; with three series and SubType 0 the data line reads
                    // s2, s1, s0.
                    foreach (Serie serie in series)
                    {
                        int serieIndex = Config.Series.IndexOf(serie);
                        string serieValues = string.Format(serieTemplate, serieIndex);
                        commoneSerie += string.Format("s{0}, ", serieIndex);

                        for (int idx = 0; idx < serie.DataValues.Count; idx++)
                        {
                            // One data value can hold several members, each adding one array
                            // entry, so a series' length is its total member count rather than
                            // DataValues.Count.
                            foreach (object memberObject in PropChartConfig.ExtractMembers(serie.DataValues[idx].Header, false))
                            {
                                string member = memberObject.ToString();
                                if (member.StartsWith("@"))
                                {
                                    // Tags that cannot be found, or that have no parent, are
                                    // skipped and add no entry, which shortens that series' array.
                                    ITag memberTag = TagManager.GetITag(member);
                                    if (memberTag == null || ((ITypeString)memberTag).GetParent() == null)
                                        continue;

                                    string parentName = ((ITypeString)memberTag).GetParent().Name;
                                    if (parentName.Contains("/"))
                                        parentName = parentName.Substring(0, parentName.LastIndexOf('/'));

                                    string parsedTag;
                                    ParentDocument.Parse(member, out parsedTag, true, false);
                                    dataSubscribe += parsedTag;

                                    string template = getTagTemplate;
                                    if (memberTag.Type == EnumTagType.FLOAT)
                                        template = ParseToFloatHtml(RoundFloatToStringHtml(getTagTemplate, NumberOfDecimals.Value));
                                    else if (memberTag.Type == EnumTagType.INTEGER)
                                        template = ParseTagIntHtml(getTagTemplate);

                                    // The '@' is removed so the template receives the bare tag
                                    // name.
                                    serieValues += string.Format(template, member.Replace("@", string.Empty)) + ",";
                                }
                                else if (member.StartsWith("#"))
                                {
                                    // A screen tag adds both a subscription entry and a run-time
                                    // lookup expression for its value.
                                    string screenTag = FormatScreenTag(member.Substring(1));
                                    dataSubscribe += string.Format(getScreenTagListTemplate, screenTag);
                                    serieValues += string.Format(getScreenTagTemplate, screenTag) + ",";
                                }
                                else
                                {
                                    double number;
                                    // A constant that fails to parse becomes 0 because TryParse
                                    // leaves the default value. ToString uses the invariant
                                    // culture, so the script always gets a dot as the decimal
                                    // separator.
                                    double.TryParse(member, out number);
                                    serieValues += number.ToString(CultureInfo.InvariantCulture) + ",";
                                }
                            }
                        }

                        // Series names starting with '#' or '@' are parsed into a script
                        // expression, and the parse also yields subscription text.
                        if (serie.NameSerie.StartsWith("#") || serie.NameSerie.StartsWith("@"))
                        {
                            char[] charsTrim = { '\n' };
                            string parsedSerie = ParentDocument.Parse(serie.NameSerie, out serieTag, false, false).TrimEnd(charsTrim);
                            dataSubscribe += serieTag;

                            string tagType = GetTagType(serie.NameSerie);
                            // A name with an empty tag type that does not start with '#' is used
                            // verbatim as a quoted label. Otherwise the parsed expression,
                            // formatted by tag type, becomes the label, and the name without '@'
                            // and spaces is also subscribed with a ';0$' suffix.
                            if (string.IsNullOrEmpty(tagType) && !serie.NameSerie.StartsWith("#"))
                            {
                                labels += "{label: '" + serie.NameSerie + "'},";
                            }
                            else
                            {
                                if (tagType == "Float")
                                    parsedSerie = ParseTagFloatHtml(parsedSerie, NumberOfDecimals.Value);
                                else if (tagType == "Integer")
                                    parsedSerie = ParseTagIntHtml(parsedSerie);

                                labels += "{label: " + parsedSerie + "},";
                                dataSubscribe += serie.NameSerie.Replace("@", "").Replace(" ", "") + ";0$";
                            }
                        }
                        else
                        {
                            // Plain names are wrapped in single quotes, so single quotes inside
                            // them are escaped.
                            labels += "{label: '" + serie.NameSerie.Replace("'", "\\'") + "'},";
                        }

                        // Closes this series' array, giving for example var s0 = [1,2,]; .
                        seriesValues += serieValues + "];";
                    }
                }

                commoneSerie += "];";
                labels += "];";

                if (Config.HistoricalData.Value)
                {
                    // In the history script, only the first key of the returned object (index 0)
                    // supplies timestamps as category ticks. Each key's entries supply the second
                    // element of the parsed value as one data series. The ticks are replaced only
                    // when some arrived and the axis options exist.
                    string histAxis = Config.SubType.SelectedIndex == 0 ? "yaxis" : "xaxis";
                    dataRefresh += "\t\t\t\tvar hist = names.length > 0 ? GetTagsHistory(names, start.getTime(), end.getTime(), 0) : [];\n";
                    dataRefresh += "\t\t\t\tvar dataValue = [];\n";
                    dataRefresh += "\t\t\t\tvar yaxis = [];\n";
                    dataRefresh += "\t\t\t\tvar index = 0;\n";
                    dataRefresh += "\t\t\t\tObject.keys(hist).forEach(key => {\n";
                    dataRefresh += "\t\t\t\t\tvar serieData = [];\n";
                    dataRefresh += "\t\t\t\t\tfor(var i =0;i<hist[key].length;i++) {\n";
                    dataRefresh += "\t\t\t\t\t\tvar value = hist[key][i];\n";
                    dataRefresh += "\t\t\t\t\t\t\tif(index == 0)\n";
                    dataRefresh += "\t\t\t\t\t\t\t\tyaxis.push(ReformatDate(new Date(JSON.parse(value)[0])));\n";
                    dataRefresh += "\t\t\t\t\t\t\tserieData.push(JSON.parse(value)[1]);\n";
                    dataRefresh += "\t\t\t\t\t}\n";
                    dataRefresh += "\t\t\t\t\tdataValue.push(serieData);\n";
                    dataRefresh += "\t\t\t\t\tindex++;\n";
                    dataRefresh += "\t\t\t\t});\n";
                    dataRefresh += "\t\t\t\tif(yaxis.length > 0 && " + Name.Text + ".options.axes." + histAxis + " != undefined)\n";
                    dataRefresh += "\t\t\t\t\t" + Name.Text + ".options.axes." + histAxis + ".ticks = yaxis;\n";

                    // The chart data becomes the history arrays instead of the s variable list.
                    commoneSerie = "\t\t\t\t" + Name.Text + ".data = dataValue;\n";

                    // Until history arrives, the category axis shows a single tick holding the
                    // current time. The check guards against a chart that has no such axis options.
                    ticks = "\n\t\t\t\tif(" + Name.Text + ".options.axes." + histAxis + " != undefined)\n\t\t\t\t\t";
                    ticks += Name.Text + ".options.axes." + histAxis + ".ticks = [ReformatDate(new Date())];\n";
                }

                // Order matters: the s variables are declared before the data line that refers to
                // them. In historical mode the single current-time tick is set before the history
                // script may overwrite it.
                strr += ticks + dataRefresh + seriesValues + commoneSerie + labels + "\n";
                // Plot area color and title format are written only when refreshData is called
                // with true.
                strr += "\t\t\t\tif (firstRefresh != undefined && firstRefresh == true) {\n";
                strr += getPlotAreaColorHtml("\t\t\t\t\t");
                strr += getTitleFormatHtml();
                strr += "\t\t\t\t}\n";
                strr += "\t\t\t}\n";
                // tagChanged does nothing until the plot exists; then it rebuilds the data, copies
                // it into the plot and replots with the current options.
                strr += "\n\t\t\tfunction tagChanged_" + objectName + "(){";
                strr += "\n\t\t\t\tif(" + objectName + ".plot != null){";
                strr += "\n\t\t\t\t\trefreshData_" + objectName + "();";
                strr += "\n\t\t\t\t\t" + objectName + ".plot.data = " + objectName + ".data;";
                strr += "\n\t\t\t\t\tChart_Replot(" + objectName + ", " + objectName + ".options);";
                strr += "\n\t\t\t\t}\n\t\t\t}";

                string command = base.HTMLLogics;
                command += "\n\t\t\t\t" + objectName + ".options.highlighter = {show: true, useAxesFormatters: false, tooltipContentEditor:tooltipContentEditor" + objectName + "};";
                // An empty data set, or an empty first series, is replaced by one null point. With
                // no configured series at all, the plot is created from [[null]] directly.
                command += "\n\t\t\t\tif(" + objectName + ".data.length === 0 || " + objectName + ".data[0].length === 0)";
                command += "\n\t\t\t\t\t" + objectName + ".data = [[null]];";
                command += "\n\t\t\t\t" + objectName + ".plot = $.jqplot(" + objectName + ".id, "
                    + (Config.Series.Count == 0 ? "[[null]]" : objectName + ".data")
                    + ", " + objectName + ".options);";
                command += "\n\t\t\t\tif(" + objectName + ".plot.axes != undefined && " + objectName + ".plot.axes != null)";
                command += "\n\t\t\t\t{";
                // The booleans become the script literals true or false through a lowercase
                // ToString.
                command += "\n\t\t\t\t\t" + objectName + ".plot.axes.yaxis.tickOptions = { showGridline: " + Config.ShowHorizontalLines.Value.ToString().ToLower() + "};";
                command += "\n\t\t\t\t\t" + objectName + ".plot.axes.xaxis.tickOptions = { showGridline: " + Config.ShowVerticalLines.Value.ToString().ToLower() + "};";
                // The replot that applies the gridline options runs only when the first point
                // holds a value.
                command += "\n\t\t\t\t\tif (" + objectName + ".data[0][0] != null) " + objectName + ".plot.replot();";
                command += "\n\t\t\t\t}\n";
                command += getTitleHorizontalAlignmentHtml();
                command += getLegendFormatHtml();
                command += "\t\t\t})";

                // Drops trailing '$' separators so the list ends on its last entry; when nothing
                // was collected, no subscription text is emitted.
                dataSubscribe = dataSubscribe.TrimEnd('$');

                string subscribe = "";
                if (!string.IsNullOrEmpty(dataSubscribe))
                    subscribe = string.Format(subscribeTemplate, objectName, dataSubscribe);

                // The subscription comes first, then the plot setup, then the function definitions
                // that the setup and tag changes call.
                return subscribe + command + strr;
            }
        }
    }
}
