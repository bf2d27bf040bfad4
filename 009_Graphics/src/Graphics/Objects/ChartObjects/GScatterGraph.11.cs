/*
 * Generates the JavaScript for a scatter chart drawn with jqPlot, as one string built from the
 * chart's configuration. A tooltip function comes first. In historical mode a document-ready block
 * follows, which passes the date range, series and gridline flags to the chart object and calls
 * its history update. A refreshData function builds ticks, series arrays, data and labels on its
 * first call; later calls rewrite only ticks, labels and live tag values, and tagChanged reruns it
 * and replots outside historical mode. Tag ids collected while parsing form an optional
 * subscription, returned ahead of the plot script and the functions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Versioning;
using System.Windows;
using System.Xml.Serialization;
using ConfigSuite;
using Editors;
using Editors.PropertyObjects;
using ICSharpCode.AvalonEdit;
using Kernel.Tag;

namespace Graphics.Objects.ChartObjects
{
    public partial class GScatterGraph : GAbstractGraph
    {
        #region HTMLLogics

        /// <summary>
        /// The getter builds a new string on every read and caches nothing, so configuration
        /// changes show up in the next generated script.
        /// </summary>
        public override string HTMLLogics
        {
            get
            {
                // The object's name text is both the JavaScript identifier of the chart object and
                // the suffix of each generated function name, such as refreshData_ and
                // UpdateAxis_.
                var idFormat = Name.Text;
                // The tooltip returns the raw data value at the hovered series and point index; it
                // is used only through the highlighter set up further down.
                var script = "\n\t\t\tfunction tooltipContentEditor" + idFormat + "(str, seriesIndex, pointIndex, plot) {";
                script += "\n\t\t\t\treturn plot.data[seriesIndex][pointIndex];";
                script += "\n\t\t\t}";

                // Historical mode adds a document-ready configuration block, and tagChanged is
                // then emitted with an empty body.
                if (Config.HistoricalData.Value)
                {
                    // The combo-box indices are cast to GraphFlags, so their order must match the
                    // enum: Tag and Now are tested by name, and any other value falls back to the
                    // fixed date offset.
                    var startType = (GraphFlags)Config.HistoricalDataDates.IndexCBStart;
                    var endType = (GraphFlags)Config.HistoricalDataDates.IndexCBEnd;
                    var finalDate = Config.HistoricalDataDates.StartDate;
                    // Milliseconds from EpochStart, shifted from local to UTC by the offset of that
                    // date. With offset +2h and a start one local day after EpochStart:
                    // 86,400,000 - 7,200,000 = 79,200,000.
                    var span = finalDate.Value - EpochStart - TimeZoneInfo.Local.GetUtcOffset(finalDate.Value);
                    var startOffset = (long)span.TotalMilliseconds;
                    // The end date is converted the same way, using the UTC offset of the end date
                    // itself, so each date gets its own daylight-saving offset.
                    finalDate = Config.HistoricalDataDates.EndDate;
                    span = finalDate.Value - EpochStart - TimeZoneInfo.Local.GetUtcOffset(finalDate.Value);
                    var endOffset = (long)span.TotalMilliseconds;

                    var startTagName = Config.HistoricalDataDates.TagNameStartDate;
                    var endTagName = Config.HistoricalDataDates.TagNameEndDate;

                    string startDate;
                    string endDate;
                    // Each bound is written as a quoted tag name, the quoted word Now, or a bare
                    // millisecond number, so the JavaScript receives either a string or a number.
                    if (startType == GraphFlags.Tag)
                    {
                        // A leading '#' is moved to the end, so "#Start" is emitted as "Start#";
                        // names without it are quoted unchanged.
                        startDate = "\"" + (startTagName.StartsWith('#') ? startTagName.Substring(1) + "#" : startTagName) + "\"";
                    }
                    else if (startType == GraphFlags.Now)
                    {
                        startDate = "\"Now\"";
                    }
                    else
                    {
                        // Both offsets are computed even when a bound uses a tag or Now; they are
                        // written only in this fallback case.
                        startDate = startOffset.ToString();
                    }

                    if (endType == GraphFlags.Tag)
                    {
                        endDate = "\"" + (endTagName.StartsWith('#') ? endTagName.Substring(1) + "#" : endTagName) + "\"";
                    }
                    else if (endType == GraphFlags.Now)
                    {
                        endDate = "\"Now\"";
                    }
                    else
                    {
                        endDate = endOffset.ToString();
                    }

                    var listSeries = new List<string>();

                    // Series values get the same '#' relocation and quoting, giving a JavaScript
                    // array of strings such as ["Flow#","@Level"].
                    for (var i = 0; i < Config.Series.Count; i++)
                    {
                        string values = Config.Series[i].Values;
                        if (values.StartsWith('#'))
                        {
                            values = values.Substring(1) + "#";
                        }
                        listSeries.Add("\"" + values + "\"");
                    }

                    // bool.ToString yields "True" or "False", so ToLower is needed to produce
                    // JavaScript literals; doubled braces in the interpolated string become single
                    // braces in the output.
                    script += $"\r\n\r\n            $(document).ready(() => {{\r\n                {idFormat}.config = {{ x: {{}}, y: {{}} }};\r\n                {idFormat}.config.series = [{string.Join(",", listSeries)}];\r\n                {idFormat}.config.startDate = {startDate};\r\n                {idFormat}.config.endDate = {endDate};\r\n                {idFormat}.config.x.showGridline = {Config.ShowVerticalLines.Value.ToString().ToLower()};\r\n                {idFormat}.config.y.showGridline = {Config.ShowHorizontalLines.Value.ToString().ToLower()};\r\n                {idFormat}.UpdateHistory();\r\n            }});\r\n\r\n";
                }

                // The generated refreshData runs the full build branch only when firstRefresh is
                // exactly true; undefined or false runs the update branch emitted further down.
                script += "\n\t\t\tfunction refreshData_" + idFormat + "(firstRefresh) {";
                script += "\n\t\t\t\tif (firstRefresh != undefined && firstRefresh == true) {";
                // The ticks line keeps a {0} placeholder; each category is formatted in together
                // with a new placeholder, and a final format with an empty string closes it.
                // Categories A and B give [{0}] → ["A",{0} ] → ["A","B",{0} ] → ["A","B", ].
                var ticksFormat = "\n\t\t\t\t\t" + idFormat + ".options.axes.xaxis.ticks = [{0}];";
                // Collects tag ids for the subscription by concatenation; trailing '$' characters
                // are trimmed at the end.
                var subscribedTags = "";

                // Categories are skipped only when there is exactly one and its header is empty;
                // an empty list passes the test but adds nothing, leaving an empty ticks array.
                if (Config.Categories.Count != 1 || !string.IsNullOrEmpty(Config.Categories[0].Header))
                {
                    foreach (var category in Config.Categories)
                    {
                        var tagIds = "";
                        // '@' headers are live tags, '#' headers are parsed expressions, and
                        // anything else is a literal label.
                        if (category.Header.StartsWith("@"))
                        {
                            var tagName = category.Header.Substring(1);
                            // The enumerator resolves the first tag matching the header; if
                            // MoveNext finds none, no tick is added for this category.
                            var enumerator = new VectorGeneralTagEnumerator(category.Header, null);
                            if (enumerator.MoveNext())
                            {
                                var foundTag = enumerator.FindTag(enumerator.Current);
                                // A one-dimensional vector adds one tick per element, for indices
                                // 0 to Size1 minus one, and each element is parsed and subscribed
                                // separately; roundValue is not applied to these ticks.
                                if (foundTag is Vector1Dim vector)
                                {
                                    for (var index = 0; index < vector.Size1.ValueInt; index++)
                                    {
                                        ParentDocument.Parse(tagName + "[" + index + "]", out tagIds, true, false);
                                        subscribedTags += tagIds;
                                        var itemTemplate = getTagTemplate;
                                        // The element type picks float or integer formatting of
                                        // the template; other types keep the plain tag template.
                                        var element = (object)vector[index] as ITag;
                                        if (element != null && element.Type == EnumTagType.Float)
                                        {
                                            itemTemplate = ParseTagFloatHtml(itemTemplate, NumberOfDecimals.Value);
                                        }
                                        else if (element != null && element.Type == EnumTagType.Integer)
                                        {
                                            itemTemplate = ParseTagIntHtml(itemTemplate);
                                        }
                                        ticksFormat = string.Format(ticksFormat, "(" + string.Format(itemTemplate, tagName + "[" + index + "]") + ").toString(),{0} ");
                                    }
                                }
                                else if (foundTag is ITag tag)
                                {
                                    // A scalar tag yields a single tick, formatted by its type and
                                    // wrapped in roundValue when categories are shown as integers
                                    // with rounding enabled.
                                    ParentDocument.Parse(tagName, out tagIds, true, false);
                                    subscribedTags += tagIds;
                                    var tagTemplate = getTagTemplate;
                                    if (tag.Type == EnumTagType.Float)
                                    {
                                        tagTemplate = ParseTagFloatHtml(tagTemplate, NumberOfDecimals.Value);
                                    }
                                    else if (tag.Type == EnumTagType.Integer)
                                    {
                                        tagTemplate = ParseTagIntHtml(tagTemplate);
                                    }
                                    var tagValue = "(" + string.Format(tagTemplate, tagName) + ")";
                                    if (Config.ShowCategoriesAsInt.Value && Config.RoundValues.Value)
                                    {
                                        tagValue = "roundValue(" + tagValue + ", " + Config.DecimalCount.Value + ")";
                                    }
                                    ticksFormat = string.Format(ticksFormat, tagValue + ".toString(),{0} ");
                                }
                            }
                            // Disposed after either branch, including when MoveNext found nothing.
                            enumerator.Dispose();
                        }
                        else if (category.Header.StartsWith("#"))
                        {
                            // The parsed expression loses its trailing newline so it can sit
                            // inside the ticks array; its tag ids are not added to the
                            // subscription here.
                            var categoryValue = ParentDocument.Parse(category.Header, out tagIds, false, false).TrimEnd('\n');
                            if (Config.ShowCategoriesAsInt.Value && Config.RoundValues.Value)
                            {
                                categoryValue = "roundValue(" + categoryValue + ", " + Config.DecimalCount.Value + ")";
                            }
                            ticksFormat = string.Format(ticksFormat, categoryValue + ",{0} ");
                        }
                        else
                        {
                            var headerValue = "\"" + category.Header + "\"";
                            // Rounding applies only to headers that parse as a number in the
                            // current culture; others stay quoted strings.
                            if (Config.ShowCategoriesAsInt.Value && Config.RoundValues.Value && double.TryParse(category.Header, out var headerNumber))
                            {
                                // ToString uses the current culture, so a comma decimal separator
                                // is replaced: 2.5 printed as "2,5" is emitted as roundValue(2.5,
                                // n).
                                headerValue = "roundValue(" + headerNumber.ToString().Replace(",", ".") + ", " + Config.DecimalCount.Value + ")";
                            }
                            ticksFormat = string.Format(ticksFormat, headerValue + ",{0} ");
                        }
                    }
                }

                ticksFormat = string.Format(ticksFormat, "");

                // Maps series index, then value index, to the JavaScript expression for a live
                // value; the update branch reassigns exactly these positions in the data array.
                var initialValues = new Dictionary<int, Dictionary<int, string>>();
                var dataArray = "\n\t\t\t\t\t" + idFormat + ".data = [";
                var seriesVarFormat = "\n\t\t\t\t\tvar s{0} = [";
                var seriesArrays = "";
                var seriesLabels = string.Format("\n\t\t\t\t\t{0}.options.series = [", idFormat);
                var serieTagIds = "";

                // Each series becomes a JavaScript variable s0, s1, ..., and its name is also
                // added to the data array, which ends up as [s0, s1, ].
                for (var serieIndex = 0; serieIndex < Config.Series.Count; serieIndex++)
                {
                    var series = Config.Series[serieIndex];
                    var seriesIndex = Config.Series.IndexOf(series);
                    var seriesArray = string.Format(seriesVarFormat, seriesIndex);
                    dataArray += string.Format("s{0}, ", seriesIndex);
                    // Counts the members of every data value in this series and keys
                    // initialValues. It advances only for members that add an array element.
                    var valueIndex = 0;

                    for (var dataIndex = 0; dataIndex < series.DataValues.Count; dataIndex++)
                    {
                        var memberTagIds = "";
                        double number = 0d;
                        // ExtractMembers splits a data value's header into members; each member
                        // adds at most one array element.
                        foreach (var item in PropChartConfig.ExtractMembers(series.DataValues[dataIndex].Header, false))
                        {
                            var member = item.ToString();
                            if (member.StartsWith("@"))
                            {
                                var tag = TagManager.GetITag(member);
                                // A tag without a parent is skipped entirely: it adds no element
                                // and no subscription, and the value index does not advance.
                                if (tag != null && tag.GetParent() != null)
                                {
                                    ParentDocument.Parse(member, out memberTagIds, true, false);
                                    subscribedTags += memberTagIds;
                                    // Non-float tags are wrapped only in ZeroOnLowQuality. Floats
                                    // are also formatted to NumberOfDecimals and turned back into
                                    // a number with parseFloat, so the array holds numbers.
                                    var template = "ZeroOnLowQuality(" + getTagTemplate + ")";
                                    if (tag.Type == EnumTagType.Float)
                                    {
                                        template = "parseFloat(ParseTagFloatToString(ZeroOnLowQuality(" + getTagTemplate + "), " + NumberOfDecimals.Value + "))";
                                    }
                                    // The tag name loses its '@' and is upper-cased before it goes
                                    // into the template, so "@level" is read as LEVEL.
                                    var tagValue = string.Format(template, member.Replace("@", string.Empty).ToUpper());
                                    if (!initialValues.ContainsKey(serieIndex))
                                    {
                                        initialValues.Add(serieIndex, new Dictionary<int, string>());
                                    }
                                    // Dictionary.Add throws on a duplicate key; keys stay unique
                                    // because valueIndex only grows within a series.
                                    initialValues[serieIndex].Add(valueIndex, tagValue);
                                    seriesArray += tagValue + ",";
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (member.StartsWith("#"))
                            {
                                // Screen tags go through FormatScreenTag and a separate list
                                // template for the subscription, and are recorded in initialValues
                                // the same way as live tags.
                                var screenTag = FormatScreenTag(member.Substring(1));
                                subscribedTags += string.Format(getScreenTagListTemplate, screenTag);
                                var screenTagValue = string.Format(getScreenTagTemplate, screenTag);
                                if (!initialValues.ContainsKey(serieIndex))
                                {
                                    initialValues.Add(serieIndex, new Dictionary<int, string>());
                                }
                                initialValues[serieIndex].Add(valueIndex, screenTagValue);
                                seriesArray += screenTagValue + ",";
                            }
                            else
                            {
                                // A literal member is parsed in the current culture and written in
                                // the invariant one; when parsing fails, TryParse sets number to
                                // 0, so "abc" becomes 0 in the array.
                                double.TryParse(member, out number);
                                seriesArray += number.ToString(CultureInfo.InvariantCulture) + ",";
                            }
                            valueIndex++;
                        }
                    }

                    // Series names starting with '#' or '@' are treated as expressions; all others
                    // are written as string literals.
                    if (series.NameSerie.StartsWith("#") || series.NameSerie.StartsWith("@"))
                    {
                        var labelValue = ParentDocument.Parse(series.NameSerie, out serieTagIds, false, false).TrimEnd('\n');
                        subscribedTags += serieTagIds;
                        var tagType = GetTagType(series.NameSerie);
                        // A resolvable tag type or a '#' name gives a live, formatted label and
                        // subscribes to the name with '@' and spaces removed, followed by ";0$".
                        if (!string.IsNullOrEmpty(tagType) || series.NameSerie.StartsWith("#"))
                        {
                            if (tagType == "Float")
                            {
                                labelValue = ParseTagFloatHtml(labelValue, NumberOfDecimals.Value);
                            }
                            else if (tagType == "Integer")
                            {
                                labelValue = ParseTagIntHtml(labelValue);
                            }
                            labelValue = ReplaceZeroOnLowQuality(labelValue);
                            seriesLabels += "{label: " + labelValue + "},";
                            subscribedTags += series.NameSerie.Replace("@", "").Replace(" ", "") + ";0$";
                        }
                        else
                        {
                            // Otherwise the name is looked up as an array tag: -1 puts the quoted
                            // name in as the label, and any other value puts the length in as a
                            // numeric label.
                            var arrayLength = GetArrayTagLength(series.NameSerie);
                            if (arrayLength == -1)
                            {
                                seriesLabels += "{label: '" + series.NameSerie + "'},";
                            }
                            else
                            {
                                seriesLabels += "{label: " + arrayLength + "},";
                            }
                        }
                    }
                    else
                    {
                        // JsonConvert.ToString returns a double-quoted, escaped literal, so a name
                        // containing quotes or backslashes stays valid JavaScript.
                        seriesLabels += "{label: " + Newtonsoft.Json.JsonConvert.ToString(series.NameSerie) + "},";
                    }

                    seriesArrays += seriesArray + "];";
                }

                // Removes the trailing '$' separators left by the last appended entry.
                subscribedTags = subscribedTags.TrimEnd('$');
                dataArray += "];";
                seriesLabels += "];";

                // Reversed bounds are swapped rather than rejected: MinAxisY 100 with MaxAxisY 0
                // gives minY 0 and maxY 100.
                var minX = Config.MinAxisX.Value > Config.MaxAxisX.Value ? Config.MaxAxisX.Value : Config.MinAxisX.Value;
                var maxX = Config.MinAxisX.Value > Config.MaxAxisX.Value ? Config.MinAxisX.Value : Config.MaxAxisX.Value;
                var minY = Config.MinAxisY.Value > Config.MaxAxisY.Value ? Config.MaxAxisY.Value : Config.MinAxisY.Value;
                var maxY = Config.MinAxisY.Value > Config.MaxAxisY.Value ? Config.MinAxisY.Value : Config.MaxAxisY.Value;

                // Automatic scaling leaves the y range to UpdateAxis at run time. Otherwise a
                // fixed range is written only when the bounds differ; equal bounds leave the y
                // axis options unset.
                if (Config.AutoValueAxis.Value)
                {
                    script += "\n\t\t\t\t\tUpdateAxis_" + idFormat + "();\n";
                }
                else if (minY != maxY)
                {
                    // A zero or negative interval is replaced by a fifth of the range, so a range
                    // of 0 to 100 gets ticks every 20.
                    var intervalY = Config.IntervalAxisY.Value <= 0d ? (maxY - minY) * 0.2 : Config.IntervalAxisY.Value;
                    script += "\n\t\t\t\t\t" + Name.Text + ".options.axes.yaxis = {min:" + minY.ToString(CultureInfo.InvariantCulture) + ", max:" + maxY.ToString(CultureInfo.InvariantCulture) + ", tickInterval:" + intervalY.ToString(CultureInfo.InvariantCulture) + "};\n";
                }

                // The x range is fixed only when the axis is visible and its bounds differ, and it
                // uses the same one-fifth default interval.
                if (Config.AxisXVisibility == Visibility.Visible && minX != maxX)
                {
                    var intervalX = Config.IntervalAxisX.Value <= 0d ? (maxX - minX) * 0.2 : Config.IntervalAxisX.Value;
                    script += "\n\t\t\t\t\t" + Name.Text + ".options.axes.xaxis = {min:" + minX.ToString(CultureInfo.InvariantCulture) + ", max:" + maxX.ToString(CultureInfo.InvariantCulture) + ", tickInterval:" + intervalX.ToString(CultureInfo.InvariantCulture) + "};\n";
                }

                // The first-refresh branch emits the ticks, the series variables, the data array
                // and the labels, then the plot-area color and title settings.
                script += ticksFormat + seriesArrays + dataArray + seriesLabels + "\n";
                script += getPlotAreaColorHtml("\t\t\t\t\t");
                script += getTitleFormatHtml();
                script += "\t\t\t\t}\n";
                script += "\t\t\t\telse {\n";
                // Later refreshes rewrite only ticks and labels, then the live values below;
                // literal numbers set on the first call are left as they are.
                script += "\t\t\t\t\t" + ticksFormat + seriesLabels + "\n";

                foreach (var serieValues in initialValues)
                {
                    foreach (var value in serieValues.Value)
                    {
                        // Each assignment is guarded by bounds checks, so positions missing from a
                        // shorter data array are not written.
                        script += "\t\t\t\t\tif (" + serieValues.Key + " < " + idFormat + ".data.length && " + value.Key + " < " + idFormat + ".data[" + serieValues.Key + "].length)\n";
                        script += "\t\t\t\t\t\t" + idFormat + ".data[" + serieValues.Key + "][" + value.Key + "] = " + value.Value + "\n";
                    }
                }

                script += "\t\t\t\t}\n";
                script += "\t\t\t}\n\n";

                // UpdateAxis returns early when there is no data or no axes object; otherwise it
                // scans all series for the overall minimum, maximum and longest length.
                if (Config.AutoValueAxis.Value)
                {
                    script += "\t\t\tfunction UpdateAxis_" + idFormat + "() {\n";
                    script += "\t\t\t\tif (" + idFormat + ".data == undefined || " + idFormat + ".data == null || " + idFormat + ".data.length == 0 ||\t\t\t\t\t" + Name.Text + ".options == undefined || " + Name.Text + ".options.axes == undefined)\n";
                    script += "\t\t\t\t\treturn;\n\n";
                    script += "\t\t\t\tvar valueCount = 0, minValue, maxValue;\n";
                    script += "\t\t\t\tfor (var i = 0; i < " + idFormat + ".data.length; i++) {\n";
                    script += "\t\t\t\t\tfor (var j = 0; j < " + idFormat + ".data[i].length; j++) {\n";
                    script += "\t\t\t\t\t\tif (minValue === undefined || " + idFormat + ".data[i][j] < minValue)\n";
                    script += "\t\t\t\t\t\t\tminValue = " + idFormat + ".data[i][j];\n";
                    script += "\t\t\t\t\t\tif (maxValue === undefined || " + idFormat + ".data[i][j] > maxValue)\n";
                    script += "\t\t\t\t\t\t\tmaxValue = " + idFormat + ".data[i][j];\n";
                    script += "\t\t\t\t\t}\n";
                    script += "\t\t\t\t\tif (" + idFormat + ".data[i].length > valueCount)\n";
                    script += "\t\t\t\t\t\tvalueCount = " + idFormat + ".data[i].length;\n";
                    script += "\t\t\t\t}\n";
                    // With no values, or when every value is equal, the y axis keeps its previous
                    // settings.
                    script += "\t\t\t\tif (valueCount > 0 && minValue != maxValue) {\n";
                    // Worked example: values 3 to 47 give hiNumber 47 and padded bounds floor(3 -
                    // 2.35) = 0 and floor(47 + 2.35) = 49, so the raw interval is 49.
                    script += "\t\t\t\t\tvar hiNumber = Math.abs(maxValue) >=  Math.abs(minValue) ? Math.abs(maxValue) : Math.abs(minValue);\n";
                    script += "\t\t\t\t\tminValue = Math.floor(minValue - (hiNumber /20));\n";
                    script += "\t\t\t\t\tmaxValue = Math.floor(maxValue + (hiNumber / 20));\n";
                    script += "\t\t\t\t\n";
                    // A span up to 10 gets an interval of 1. Above that, an even span is divided
                    // by 4, otherwise by the first of 3, 5, 7 or 11 that divides it, else by 10;
                    // 49 is a multiple of 7, giving 7.
                    script += "\t\t\t\t\tvar interval = Math.round((maxValue - minValue), 0);\n";
                    script += "\t\t\t\t\tif (interval <= 10)\n";
                    script += "\t\t\t\t\t\tinterval = 1;\n";
                    script += "\t\t\t\t\telse if (interval % 2 === 0)\n";
                    script += "\t\t\t\t\t\tinterval = Math.round(interval / 4, 0);\n";
                    script += "\t\t\t\t\telse if (interval % 3 === 0)\n";
                    script += "\t\t\t\t\t\tinterval = Math.round(interval / 3, 0);\n";
                    script += "\t\t\t\t\telse if (interval % 5 === 0)\n";
                    script += "\t\t\t\t\t\tinterval = Math.round(interval / 5, 0);\n";
                    script += "\t\t\t\t\telse if (interval % 7 === 0)\n";
                    script += "\t\t\t\t\t\tinterval = Math.round(interval / 7, 0);\n";
                    script += "\t\t\t\t\telse if (interval % 11 === 0)\n";
                    script += "\t\t\t\t\t\tinterval = Math.round(interval / 11, 0);\n";
                    script += "\t\t\t\t\telse\n";
                    script += "\t\t\t\t\t\tinterval = Math.round(interval / 10, 0);\n";
                    script += "\t\t\t\t\n";
                    // Tick counts on each side of zero are rounded ratios with a floor of 1: 49 /
                    // 7 gives 7 and 0 / 7 gives 1, and the check below raises the top count to 8
                    // because 7 × 49 exceeds 47.
                    script += "\t\t\t\t\tpercentMax = Math.round((Math.abs(maxValue) / interval), 0) === 0 ? 1 : Math.round((Math.abs(maxValue) / interval), 0);\n";
                    script += "\t\t\t\t\tpercentMin = Math.round((Math.abs(minValue) / interval), 0) === 0 ? 1 : Math.round((Math.abs(minValue) / interval), 0);\n";
                    script += "\t\t\t\t\t\tif(interval * Math.abs(minValue) > hiNumber && minValue <= 0)\n";
                    script += "\t\t\t\t\t\tpercentMin++;\n";
                    script += "\t\t\t\t\tif(interval * Math.abs(maxValue) > hiNumber && maxValue >= 0)\n";
                    script += "\t\t\t\t\t\tpercentMax++;\n";
                    script += "\t\t\t\t\t\t\t\tpercentMax = maxValue >= 0 ? percentMax : 0; \n";
                    script += "\t\t\t\t\t\t\t\tpercentMin = minValue <= 0 ? percentMin * -1 : 0; \n";
                    script += "\t\t\t\t\n";
                    // The counts become signed multiples of the interval; in the example
                    // percentMin becomes -1, giving min -7, max 56 and ticks every 7.
                    script += "\n\t\t\t\t" + Name.Text + ".options.axes.yaxis = { min: interval * percentMin , max: interval * percentMax , tickInterval: interval };\n";
                    script += "\t\t\t\t}\n";
                    script += "\t\t\t}\n\n";
                }

                // In historical mode tagChanged gets an empty body, so tag updates do not redraw
                // the chart.
                script += "\t\t\tfunction tagChanged_" + idFormat + "() {\n";
                // Live mode refreshes the data, hands it to the plot, rescales when scaling is
                // automatic and replots, but only once the plot exists.
                if (!Config.HistoricalData.Value)
                {
                    script += "\t\t\t\tif (" + idFormat + ".plot != null) {\n";
                    script += "\t\t\t\t\trefreshData_" + idFormat + "();\n";
                    script += "\t\t\t\t\t" + idFormat + ".plot.data = " + idFormat + ".data;\n";
                    if (Config.AutoValueAxis.Value)
                    {
                        script += "\t\t\t\t\tUpdateAxis_" + idFormat + "();\n";
                    }
                    script += "\t\t\t\t\tChart_Replot(" + idFormat + ", " + idFormat + ".options);\n";
                    script += "\t\t\t\t}\n";
                }
                script += "\t\t\t}";

                // The base class script is extended with the highlighter, axis and plot creation
                // code; plotScript ends with the closing "})" appended below.
                var plotScript = base.HTMLLogics;
                // Every subtype except index 2 gets the hover highlighter with the tooltip
                // function defined above.
                if (Config.SubType.SelectedIndex != 2)
                {
                    plotScript += "\n\t\t\t\t" + idFormat + ".options.highlighter = {show: true, showMarker: false, tooltipContentEditor:tooltipContentEditor" + idFormat + "};";
                }
                if (Config.AutoValueAxis.Value)
                {
                    plotScript += "\n\t\t\t\tUpdateAxis_" + idFormat + "();";
                }
                // Empty data, or an empty first series, is replaced by [[null]] before plotting;
                // with no configured series, [[null]] is passed directly.
                plotScript += "\n\t\t\t\tif(" + idFormat + ".data.length === 0 || " + idFormat + ".data[0].length === 0)";
                plotScript += "\n\t\t\t\t\t" + idFormat + ".data = [[null]];";
                plotScript += "\n\t\t\t\t" + idFormat + ".plot = $.jqplot(" + idFormat + ".id, " + (Config.Series.Count == 0 ? "[[null]]" : idFormat + ".data") + ", " + idFormat + ".options);";
                plotScript += "\n\t\t\t\tif (" + idFormat + ".plot.axes != undefined && " + idFormat + ".plot.axes != null) {";
                plotScript += "\n\t\t\t\t\t" + idFormat + ".plot.axes.yaxis.tickOptions = { showGridline: " + Config.ShowHorizontalLines.Value.ToString().ToLower() + "};";
                plotScript += "\n\t\t\t\t\t" + idFormat + ".plot.axes.xaxis.tickOptions = { showGridline: " + Config.ShowVerticalLines.Value.ToString().ToLower() + "};";
                // The replot after the gridline options are set runs only when the first point is
                // not null.
                plotScript += $"\n\t\t\t\t\tif ({idFormat}.data[0][0] != null) {idFormat}.plot.replot();";
                plotScript += "\n\t\t\t\t}\n";
                plotScript += getTitleHorizontalAlignmentHtml();
                plotScript += getLegendFormatHtml();
                plotScript += "\t\t\t})";

                subscribedTags = subscribedTags.TrimEnd('$');
                // No subscription text is produced when no tags were collected.
                var subscription = string.IsNullOrEmpty(subscribedTags) ? "" : string.Format(subscribeTemplate, idFormat, subscribedTags);

                // The subscription comes first, then the plot creation script, then the function
                // definitions.
                return subscription + plotScript + script;
            }
        }
        #endregion  HTMLLogics
    }
}
