/*
 * Generates the JavaScript that a scatter chart writes into a static HTML page, returned as three
 * joined parts: a subscription call listing the screen tags the chart reads, plot-creation code
 * appended to the base class's text, and a set of script functions. The functions are a tooltip
 * editor, optional historical-data setup, a refresh function, an optional automatic y-axis
 * function and a tag-changed handler. On its first call, the refresh function writes the tick
 * labels, the series arrays and the series options. Later calls rewrite only the labels and the
 * array slots of live tags, whose positions are recorded in a per-series map while the series text
 * is built. screenTags collects entries from categories, series values and series labels, and is
 * trimmed and handed to the subscription template at the end. Every generated function and page
 * variable is named from Name.Text.
 */
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Tag;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shapes;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Graphics.Objects.ChartObjects
{
    public partial class GScatterGraph : GAbstractGraph
    {
        #region Properties

        #region HTML

        /// <summary>
        /// Get Logics to Static HTML Generation
        /// </summary>
        public override string HTMLLogics
        {
            // The script is rebuilt from the current Config on every read; nothing is cached
            // between reads.
            get
            {
                // Inserted as-is into JavaScript identifiers and function names, so Name.Text must
                // form a valid identifier.
                string nObjectName = Name.Text;

                // Tooltip function
                string scriptLogics = "\n\t\t\tfunction tooltipContentEditor" + nObjectName + "(str, seriesIndex, pointIndex, plot) {";
                // The tooltip ignores the formatted string str and returns the raw data point from
                // plot.data. It is wired up as the highlighter editor in plotLogics below.
                scriptLogics = scriptLogics + "\n\t\t\t\treturn plot.data[seriesIndex][pointIndex];";
                scriptLogics = scriptLogics + "\n\t\t\t}";

                // Historical data configuration
                if (Config.HistoricalData.Value)
                {
                    // The combo-box indexes are cast directly, so their order must match the
                    // DateBoundKind values.
                    DateBoundKind startKind = (DateBoundKind)Config.HistoricalDataDates.IndexCBStart;
                    DateBoundKind endKind = (DateBoundKind)Config.HistoricalDataDates.IndexCBEnd;
                    // The date is stored relative to createdAt and shifted back by the local UTC
                    // offset of that date. For example, a start date two hours after createdAt
                    // with a +01:00 offset gives 3600000 ms.
                    long startMilliseconds = (long)(Config.HistoricalDataDates.StartDate.Value - createdAt - TimeZoneInfo.Local.GetUtcOffset(Config.HistoricalDataDates.StartDate.Value)).TotalMilliseconds;
                    // Computed for every bound kind, but used only when the bound is neither Tag
                    // nor Now.
                    long endMilliseconds = (long)(Config.HistoricalDataDates.EndDate.Value - createdAt - TimeZoneInfo.Local.GetUtcOffset(Config.HistoricalDataDates.EndDate.Value)).TotalMilliseconds;

                    // Read only when the matching bound kind is Tag.
                    string startTagName = Config.HistoricalDataDates.TagNameStartDate;
                    string endTagName = Config.HistoricalDataDates.TagNameEndDate;

                    string startDate;
                    // A Tag bound emits the quoted tag name, with a leading '#' moved to the end,
                    // so "#Temp" becomes "Temp#". A Now bound emits the string "Now", and any
                    // other kind emits the millisecond offset as a bare number.
                    if (startKind == DateBoundKind.Tag)
                        startDate = "\"" + (startTagName.StartsWith('#') ? startTagName.Substring(1) + "#" : startTagName) + "\"";
                    else if (startKind == DateBoundKind.Now)
                        startDate = "\"Now\"";
                    else
                        startDate = startMilliseconds.ToString();

                    string endDate;
                    // Same three cases as the start bound, applied to the end bound.
                    if (endKind == DateBoundKind.Tag)
                        endDate = "\"" + (endTagName.StartsWith('#') ? endTagName.Substring(1) + "#" : endTagName) + "\"";
                    else if (endKind == DateBoundKind.Now)
                        endDate = "\"Now\"";
                    else
                        endDate = endMilliseconds.ToString();

                    // Each entry is a quoted series source, so two series give a JavaScript array
                    // such as ["A","B#"].
                    List<string> seriesNames = new List<string>();

                    for (int j = 0; j < Config.Series.Count; ++j)
                    {
                        // Uses the series Values, not its label, with the same '#' relocation as
                        // the dates. A null Values would throw on StartsWith.
                        string serieValues = Config.Series[j].Values;

                        if (serieValues.StartsWith('#'))
                            serieValues = serieValues.Substring(1) + "#";

                        seriesNames.Add("\"" + serieValues + "\"");
                    }

                    // Emits a document-ready handler that fills the page object's config and then
                    // calls its UpdateHistory. The C# booleans become lowercase JavaScript
                    // literals, so True becomes true.
                    scriptLogics = scriptLogics + "\r\n\r\n            $(document).ready(() => {\r\n                " +
                        nObjectName + ".config = { x: {}, y: {} };\r\n                " +
                        nObjectName + ".config.series = [" + string.Join(",", seriesNames) + "];\r\n                " +
                        nObjectName + ".config.startDate = " + startDate + ";\r\n                " +
                        nObjectName + ".config.endDate = " + endDate + ";\r\n                " +
                        nObjectName + ".config.x.showGridline = " + Config.ShowVerticalLines.Value.ToString().ToLower() + ";\r\n                " +
                        nObjectName + ".config.y.showGridline = " + Config.ShowHorizontalLines.Value.ToString().ToLower() + ";\r\n                " +
                        nObjectName + ".UpdateHistory();\r\n            });\r\n\r\n";
                }

                // Refresh function logics
                scriptLogics = scriptLogics + "\n\t\t\tfunction refreshData_" + nObjectName + "(firstRefresh) {";
                // The first-refresh branch builds ticks, data and options from scratch. The else
                // branch, written further down, only refreshes labels and live values.
                scriptLogics = scriptLogics + "\n\t\t\t\tif (firstRefresh != undefined && firstRefresh == true) {";

                // Categories logics
                string ticksLogics = "\n\t\t\t\t\t" + nObjectName + ".options.axes.xaxis.ticks = [{0}];";
                // Gathers subscription entries from categories, series values and labels. Trailing
                // '$' separators are trimmed before the string is used.
                string screenTags = "";

                // A single category with an empty header counts as no categories. When the list is
                // empty, Count != 1 short-circuits, so Categories[0] is never read.
                if (Config.Categories.Count != 1 || !string.IsNullOrEmpty(Config.Categories[0].Header))
                {
                    foreach (ChartValue category in Config.Categories)
                    {
                        string id = "";

                        // A header starting with '@' is a live tag, either a scalar or a
                        // one-dimensional vector. One starting with '#' is an expression parsed by
                        // ParentDocument, and anything else is a literal label.
                        if (category.Header.StartsWith("@"))
                        {
                            string tagName = category.Header.Substring(1);
                            // The enumerator gets the full header including '@', and only the
                            // first tag it yields is used.
                            VectorGeneralTagEnumerator generalEnumerator = new VectorGeneralTagEnumerator(category.Header, (Dictionary<string, string>)null);

                            if (generalEnumerator.MoveNext())
                            {
                                object nTag = generalEnumerator.FindTag(generalEnumerator.Current);

                                // A vector gives one tick per element. With Size1 of 3, the ticks
                                // read name[0], name[1] and name[2], each formatted by its own
                                // element type. The rounding applied to scalar tags is not applied
                                // here.
                                if (nTag is Vector1Dim)
                                {
                                    Vector1Dim vector = nTag as Vector1Dim;

                                    for (int index = 0; index < vector.Size1.ValueInt; ++index)
                                    {
                                        // Only the out id is kept, to subscribe each element; the
                                        // return value is discarded.
                                        ParentDocument.Parse(tagName + "[" + index.ToString() + "]", out id, true, false);
                                        screenTags = screenTags + id;

                                        // getTagTemplate is a format string whose {0} takes the
                                        // tag name. The Float and Int helpers wrap it with
                                        // type-specific formatting.
                                        string tagTemplate = getTagTemplate;

                                        if (vector[index] is ITag elementTag)
                                        {
                                            if (elementTag.Type == EnumTagType.Float)
                                                tagTemplate = ParseTagFloatHtml(tagTemplate, NumberOfDecimals.Value);
                                            else if (elementTag.Type == EnumTagType.Int)
                                                tagTemplate = ParseTagIntHtml(tagTemplate);
                                        }

                                        // The inner Format puts in the element name. The outer
                                        // Format fills the running {0} and re-adds a new {0} for
                                        // the next category.
                                        ticksLogics = string.Format(ticksLogics, "(" + string.Format(tagTemplate, tagName + "[" + index.ToString() + "]") + ").toString(),{0} ");
                                    }
                                }
                                else if (nTag is ITag)
                                {
                                    ITag categoryTag = nTag as ITag;

                                    // A scalar tag subscribes under the id that Parse returns for
                                    // it.
                                    ParentDocument.Parse(tagName, out id, true, false);
                                    screenTags = screenTags + id;

                                    string tagTemplate = getTagTemplate;

                                    if (categoryTag.Type == EnumTagType.Float)
                                        tagTemplate = ParseTagFloatHtml(tagTemplate, NumberOfDecimals.Value);
                                    else if (categoryTag.Type == EnumTagType.Int)
                                        tagTemplate = ParseTagIntHtml(tagTemplate);

                                    string tagString = "(" + string.Format(tagTemplate, tagName) + ")";

                                    // roundValue is wrapped around the tick only when both
                                    // ShowCategoriesAsInt and RoundValues are set.
                                    if (Config.ShowCategoriesAsInt.Value && Config.RoundValues.Value)
                                        tagString = "roundValue(" + tagString + ", " + Config.DecimalCount.Value.ToString() + ")";

                                    ticksLogics = string.Format(ticksLogics, tagString + ".toString(),{0} ");
                                }
                            }

                            // Disposed once the header is handled, whether or not MoveNext found a
                            // tag.
                            generalEnumerator.Dispose();
                        }
                        else if (category.Header.StartsWith("#"))
                        {
                            // Called with false so it returns a JavaScript expression. The
                            // trailing newline is trimmed so the expression fits inline in the
                            // ticks array.
                            string headerLogic = ParentDocument.Parse(category.Header, out id, false, false).TrimEnd('\n');

                            if (Config.ShowCategoriesAsInt.Value && Config.RoundValues.Value)
                                headerLogic = "roundValue(" + headerLogic + ", " + Config.DecimalCount.Value.ToString() + ")";

                            ticksLogics = string.Format(ticksLogics, headerLogic + ",{0} ");
                        }
                        else
                        {
                            // A literal header is emitted as a quoted string. When rounding is on
                            // and the header parses as a number, it becomes a numeric roundValue
                            // call instead. The comma replacement turns a culture-formatted "2,5"
                            // into "2.5" for JavaScript.
                            string tagString = "\"" + category.Header + "\"";

                            if (Config.ShowCategoriesAsInt.Value && Config.RoundValues.Value && double.TryParse(category.Header, out double nValue))
                                tagString = "roundValue(" + nValue.ToString().Replace(",", ".") + ", " + Config.DecimalCount.Value.ToString() + ")";

                            ticksLogics = string.Format(ticksLogics, tagString + ",{0} ");
                        }
                    }
                }

                // Closes the running placeholder. For literal categories A and B, the text goes
                // from [{0}] to ["A",{0} ] to ["A","B",{0}  ], and finally to ["A","B",  ].
                ticksLogics = string.Format(ticksLogics, "");

                // Series logics
                var tags = new Dictionary<int, Dictionary<int, string>>();
                // Collects the page-side array of series variable names, such as name.data = [s0,
                // s1, ];.
                string seriesLogics = "\n\t\t\t\t\t" + nObjectName + ".data = [";
                // Each series is declared as its own JavaScript variable, var sN, whose members
                // are appended in order.
                string serieTemplate = "\n\t\t\t\t\tvar s{0} = [";
                string seriesValues = "";
                // Collects one label object per series, in the same order as the data arrays.
                string seriesOptions = string.Format("\n\t\t\t\t\t{0}.options.series = [", nObjectName);
                string serieScreenTag = "";

                for (int i = 0; i < Config.Series.Count; ++i)
                {
                    Serie newSerie = Config.Series[i];
                    // IndexOf returns the first matching entry, so serieIndex equals i when each
                    // entry is distinct. The live-tag map below is keyed by i.
                    int serieIndex = Config.Series.IndexOf(newSerie);

                    string tagvalues = string.Format(serieTemplate, serieIndex);
                    seriesLogics = seriesLogics + string.Format("s{0}, ", serieIndex);

                    // tagscounter counts every member written to the array, including literal constants, so each live
                    // tag's key is its position inside the series array. The later per-point
                    // updates depend on these positions.
                    int tagscounter = 0;

                    // All members of all DataValues headers in a series are flattened into that
                    // series' single array.
                    for (int k = 0; k < newSerie.DataValues.Count; ++k)
                    {
                        string screenTag = "";

                        foreach (object member in PropChartConfig.ExtractMembers(newSerie.DataValues[k].Header, false))
                        {
                            string memberName = member.ToString();

                            if (memberName.StartsWith("@"))
                            {
                                // Resolved here only to decide whether the member is usable and to
                                // read its type.
                                ITag nITag = TagManager.GetITag(memberName);

                                // A '@' member is used only when the tag resolves and has a
                                // parent. Otherwise it is skipped entirely, with no slot in the
                                // array, and tagscounter does not advance.
                                if (nITag != null && nITag.GetParent() != null)
                                {
                                    ParentDocument.Parse(memberName, out screenTag, true, false);
                                    screenTags = screenTags + screenTag;

                                    // Every live value is read through ZeroOnLowQuality. Float
                                    // tags also round to NumberOfDecimals through
                                    // ParseTagFloatToString, and parseFloat turns the result back
                                    // into a number.
                                    string valueTemplate = "ZeroOnLowQuality(" + getTagTemplate + ")";

                                    if (nITag.Type == EnumTagType.Float)
                                        valueTemplate = "parseFloat(ParseTagFloatToString(ZeroOnLowQuality(" + getTagTemplate + "), " + NumberOfDecimals.Value.ToString() + "))";

                                    // Every '@' in the member is removed and the name is
                                    // upper-cased before it is put into the template.
                                    string tagValue = string.Format(valueTemplate, memberName.Replace("@", string.Empty).ToUpper());

                                    if (!tags.ContainsKey(i))
                                        tags.Add(i, new Dictionary<int, string>());

                                    // tagscounter only increases within a series, so
                                    // Dictionary.Add never gets a duplicate key here.
                                    tags[i].Add(tagscounter, tagValue);
                                    tagvalues = tagvalues + tagValue + ",";
                                }
                                else
                                    continue;
                            }
                            else if (memberName.StartsWith("#"))
                            {
                                // A '#' screen tag is subscribed through the list template and
                                // read through the screen-tag template, both filled with the
                                // FormatScreenTag name.
                                string screenTagName = FormatScreenTag(memberName.Substring(1));

                                screenTags = screenTags + string.Format(getScreenTagListTemplate, screenTagName);

                                string tagValue = string.Format(getScreenTagTemplate, screenTagName);

                                if (!tags.ContainsKey(i))
                                    tags.Add(i, new Dictionary<int, string>());

                                tags[i].Add(tagscounter, tagValue);
                                tagvalues = tagvalues + tagValue + ",";
                            }
                            else
                            {
                                // A member that is neither '@' nor '#' is a constant. If it does
                                // not parse, TryParse leaves 0, so 0 is written. Note that
                                // ToString uses the invariant culture.
                                double.TryParse(memberName, out double nValue);
                                tagvalues = tagvalues + nValue.ToString(CultureInfo.InvariantCulture) + ",";
                            }

                            // Advances once per written member. The continue on unusable '@'
                            // members skips this line, which keeps the keys equal to array
                            // positions.
                            tagscounter++;
                        }
                    }

                    // Serie label
                    if (newSerie.NameSerie.StartsWith("#") || newSerie.NameSerie.StartsWith("@"))
                    {
                        string serieName = ParentDocument.Parse(newSerie.NameSerie, out serieScreenTag, false, false).TrimEnd('\n');
                        screenTags = screenTags + serieScreenTag;

                        // An empty type for an '@' name leads to the array-length path. A -1
                        // result from GetArrayTagLength emits the raw name in single quotes, and
                        // any other result emits the length as the label.
                        string tagType = GetTagType(newSerie.NameSerie);

                        if (string.IsNullOrEmpty(tagType) && !newSerie.NameSerie.StartsWith("#"))
                        {
                            int arrayLength = GetArrayTagLength(newSerie.NameSerie);

                            if (arrayLength == -1)
                                seriesOptions = seriesOptions + "{label: '" + newSerie.NameSerie + "'},";
                            else
                                seriesOptions = seriesOptions + "{label: " + arrayLength.ToString() + "},";
                        }
                        else
                        {
                            // A typed label is formatted like category ticks, with Float using
                            // NumberOfDecimals and Integer using the int helper.
                            if (tagType == "Float")
                                serieName = ParseTagFloatHtml(serieName, NumberOfDecimals.Value);
                            else if (tagType == "Integer")
                                serieName = ParseTagIntHtml(serieName);

                            serieName = ReplaceZeroOnLowQuality(serieName);

                            seriesOptions = seriesOptions + "{label: " + serieName + "},";
                            // The label's name, with '@' and spaces removed, is subscribed with a
                            // ";0$" suffix. This happens for both '#' and typed '@' names.
                            screenTags = screenTags + newSerie.NameSerie.Replace("@", "").Replace(" ", "") + ";0$";
                        }
                    }
                    else
                    {
                        // JsonConvert.ToString quotes and escapes the label, so He said "hi"
                        // becomes "He said \"hi\"".
                        seriesOptions = seriesOptions + "{label: " + JsonConvert.ToString(newSerie.NameSerie) + "},";
                    }

                    // Completes the declaration, for example var s0 = [1,2,];.
                    seriesValues = seriesValues + tagvalues + "];";
                }

                // Removes the trailing '$' separators after every entry has been added.
                screenTags = screenTags.TrimEnd('$');
                seriesLogics = seriesLogics + "];";
                seriesOptions = seriesOptions + "];";

                // XAxis limits
                double minaxisx = 0;
                double maxaxisx = 0;

                // The limits are swapped when reversed, so a Min of 100 and a Max of 0 give an
                // axis from 0 to 100.
                if (Config.MinAxisX.Value > Config.MaxAxisX.Value)
                {
                    maxaxisx = Config.MinAxisX.Value;
                    minaxisx = Config.MaxAxisX.Value;
                }
                else
                {
                    minaxisx = Config.MinAxisX.Value;
                    maxaxisx = Config.MaxAxisX.Value;
                }

                // YAxis limits
                double minaxisy = 0;
                double maxaxisy = 0;

                if (Config.MinAxisY.Value > Config.MaxAxisY.Value)
                {
                    maxaxisy = Config.MinAxisY.Value;
                    minaxisy = Config.MaxAxisY.Value;
                }
                else
                {
                    minaxisy = Config.MinAxisY.Value;
                    maxaxisy = Config.MaxAxisY.Value;
                }

                // YAxis config logic
                if (Config.AutoValueAxis.Value)
                {
                    // With an automatic axis, the fixed limits are ignored and UpdateAxis is
                    // called instead. It returns early while data is undefined or empty.
                    scriptLogics = scriptLogics + "\n\t\t\t\t\tUpdateAxis_" + nObjectName + "();\n";
                }
                else if (minaxisy != maxaxisy)
                {
                    // Fixed limits are emitted only for a non-empty range. When IntervalAxisY is 0
                    // or less, the tick interval is 20% of the range, so 0 to 50 gives ticks every
                    // 10.
                    scriptLogics = scriptLogics + "\n\t\t\t\t\t" + Name.Text + ".options.axes.yaxis = {min:" + minaxisy.ToString(CultureInfo.InvariantCulture) + ", max:" + maxaxisy.ToString(CultureInfo.InvariantCulture) +
                        ", tickInterval:" + (Config.IntervalAxisY.Value <= 0 ? (maxaxisy - minaxisy) * 0.2 : Config.IntervalAxisY.Value).ToString(CultureInfo.InvariantCulture) + "};\n";
                }

                // XAxis config logic
                if (Config.AxisXVisibility == System.Windows.Visibility.Visible && minaxisx != maxaxisx)
                {
                    // The x limits are emitted only when the axis is visible and the range is
                    // non-empty, with the same 20% default interval.
                    scriptLogics = scriptLogics + "\n\t\t\t\t\t" + Name.Text + ".options.axes.xaxis = {min:" + minaxisx.ToString(CultureInfo.InvariantCulture) + ", max:" + maxaxisx.ToString(CultureInfo.InvariantCulture) +
                        ", tickInterval:" + (Config.IntervalAxisX.Value <= 0 ? (maxaxisx - minaxisx) * 0.2 : Config.IntervalAxisX.Value).ToString(CultureInfo.InvariantCulture) + "};\n";
                }

                // The first-refresh order is ticks, the series variable declarations, the data
                // array built from them, and then the labels.
                scriptLogics = scriptLogics + ticksLogics + seriesValues + seriesLogics + seriesOptions + "\n";
                scriptLogics = scriptLogics + getPlotAreaColorHtml("\t\t\t\t\t");
                scriptLogics = scriptLogics + getTitleFormatHtml();
                scriptLogics = scriptLogics + "\t\t\t\t}\n";
                scriptLogics = scriptLogics + "\t\t\t\telse {\n";
                // Later refreshes rebuild the ticks and labels so that live category and label
                // expressions are re-read. After that, only the recorded live slots change.
                scriptLogics = scriptLogics + "\t\t\t\t\t" + ticksLogics + seriesOptions + "\n";

                foreach (KeyValuePair<int, Dictionary<int, string>> element in tags)
                {
                    foreach (KeyValuePair<int, string> tag in element.Value)
                    {
                        // Each recorded slot is written only if the series and the position exist.
                        // The map entry for series 1, position 2 emits a check that 1 is less than
                        // data.length and 2 is less than data[1].length.
                        scriptLogics = scriptLogics + "\t\t\t\t\tif (" + element.Key.ToString() + " < " + nObjectName + ".data.length && " +
                            tag.Key.ToString() + " < " + nObjectName + ".data[" + element.Key.ToString() + "].length)\n";
                        scriptLogics = scriptLogics + "\t\t\t\t\t\t" + nObjectName + ".data[" + element.Key.ToString() + "][" + tag.Key.ToString() + "] = " + tag.Value + "\n";
                    }
                }

                scriptLogics = scriptLogics + "\t\t\t\t}\n";
                scriptLogics = scriptLogics + "\t\t\t}\n\n";

                // Automatic value axis logics
                if (Config.AutoValueAxis.Value)
                {
                    // Defined only when the value axis is automatic. It is called from the refresh
                    // branch, the tag-changed handler and the plot code.
                    scriptLogics = scriptLogics + "\t\t\tfunction UpdateAxis_" + nObjectName + "() {\n";
                    scriptLogics = scriptLogics + "\t\t\t\tif (" + nObjectName + ".data == undefined || " + nObjectName + ".data == null || " + nObjectName +
                        ".data.length == 0 ||\t\t\t\t\t" + Name.Text + ".options == undefined || " + Name.Text + ".options.axes == undefined)\n";
                    scriptLogics = scriptLogics + "\t\t\t\t\treturn;\n\n";
                    // valueCount ends up as the length of the longest series.
                    scriptLogics = scriptLogics + "\t\t\t\tvar valueCount = 0, minValue, maxValue;\n";

                    // Interval logics
                    scriptLogics = scriptLogics + "\t\t\t\tfor (var i = 0; i < " + nObjectName + ".data.length; i++) {\n";
                    scriptLogics = scriptLogics + "\t\t\t\t\tfor (var j = 0; j < " + nObjectName + ".data[i].length; j++) {\n";
                    // The minimum and maximum, like valueCount, are carried across
                    // all series.
                    scriptLogics = scriptLogics + "\t\t\t\t\t\tif (minValue === undefined || " + nObjectName + ".data[i][j] < minValue)\n";
                    scriptLogics = scriptLogics + "\t\t\t\t\t\t\tminValue = " + nObjectName + ".data[i][j];\n";
                    scriptLogics = scriptLogics + "\t\t\t\t\t\tif (maxValue === undefined || " + nObjectName + ".data[i][j] > maxValue)\n";
                    scriptLogics = scriptLogics + "\t\t\t\t\t\t\tmaxValue = " + nObjectName + ".data[i][j];\n";
                    scriptLogics = scriptLogics + "\t\t\t\t\t}\n";
                    scriptLogics = scriptLogics + "\t\t\t\t\tif (" + nObjectName + ".data[i].length > valueCount)\n";
                    scriptLogics = scriptLogics + "\t\t\t\t\t\tvalueCount = " + nObjectName + ".data[i].length;\n";
                    scriptLogics = scriptLogics + "\t\t\t\t}\n";

                    // The axis is recomputed only when there are values and they are not all
                    // equal.
                    scriptLogics = scriptLogics + "\t\t\t\tif (valueCount > 0 && minValue != maxValue) {\n";
                    // Both ends are padded by 5% of the larger magnitude and floored. With a
                    // minimum of 3 and a maximum of 47, hiNumber is 47, so the range becomes 0 to
                    // 49.
                    scriptLogics = scriptLogics + "\t\t\t\t\tvar hiNumber = Math.abs(maxValue) >=  Math.abs(minValue) ? Math.abs(maxValue) : Math.abs(minValue);\n";
                    scriptLogics = scriptLogics + "\t\t\t\t\tminValue = Math.floor(minValue - (hiNumber /20));\n";
                    scriptLogics = scriptLogics + "\t\t\t\t\tmaxValue = Math.floor(maxValue + (hiNumber / 20));\n";
                    scriptLogics = scriptLogics + "\t\t\t\t\n";
                    scriptLogics = scriptLogics + "\t\t\t\t\tvar interval = Math.round((maxValue - minValue), 0);\n";

                    // The step is 1 for ranges up to 10. Otherwise an even range is divided by 4,
                    // and any other range by the first of 3, 5, 7 and 11 that divides it, or else
                    // by 10. For 49, the step is 7, and a range of 60 gives 15.
                    scriptLogics = scriptLogics + "\t\t\t\t\tif (interval <= 10)\n" +
                                                  "\t\t\t\t\t\tinterval = 1;\n" +
                                                  "\t\t\t\t\telse if (interval % 2 === 0)\n" +
                                                  "\t\t\t\t\t\tinterval = Math.round(interval / 4, 0);\n" +
                                                  "\t\t\t\t\telse if (interval % 3 === 0)\n" +
                                                  "\t\t\t\t\t\tinterval = Math.round(interval / 3, 0);\n" +
                                                  "\t\t\t\t\telse if (interval % 5 === 0)\n" +
                                                  "\t\t\t\t\t\tinterval = Math.round(interval / 5, 0);\n" +
                                                  "\t\t\t\t\telse if (interval % 7 === 0)\n" +
                                                  "\t\t\t\t\t\tinterval = Math.round(interval / 7, 0);\n" +
                                                  "\t\t\t\t\telse if (interval % 11 === 0)\n" +
                                                  "\t\t\t\t\t\tinterval = Math.round(interval / 11, 0);\n" +
                                                  "\t\t\t\t\telse\n" +
                                                  "\t\t\t\t\t\tinterval = Math.round(interval / 10, 0);\n";

                    // These counts give the number of steps on each side of zero, with 1 as the
                    // lowest. A side that does not cross zero is set to 0, so the axis always
                    // includes zero. For 0 to 49 with a step of 7, this gives -1 and 8, so the
                    // axis runs from -7 to 56.
                    scriptLogics = scriptLogics + "\t\t\t\t\n" +
                                                  "\t\t\t\t\tpercentMax = Math.round((Math.abs(maxValue) / interval), 0) === 0 ? 1 : Math.round((Math.abs(maxValue) / interval), 0);\n" +
                                                  "\t\t\t\t\tpercentMin = Math.round((Math.abs(minValue) / interval), 0) === 0 ? 1 : Math.round((Math.abs(minValue) / interval), 0);\n" +
                                                  "\t\t\t\t\t\tif(interval * Math.abs(minValue) > hiNumber && minValue <= 0)\n" +
                                                  "\t\t\t\t\t\tpercentMin++;\n" +
                                                  "\t\t\t\t\tif(interval * Math.abs(maxValue) > hiNumber && maxValue >= 0)\n" +
                                                  "\t\t\t\t\t\tpercentMax++;\n" +
                                                  "\t\t\t\t\t\t\t\tpercentMax = maxValue >= 0 ? percentMax : 0; \n" +
                                                  "\t\t\t\t\t\t\t\tpercentMin = minValue <= 0 ? percentMin * -1 : 0; \n" +
                                                  "\t\t\t\t\n";

                    scriptLogics = scriptLogics + "\n\t\t\t\t" + Name.Text + ".options.axes.yaxis = { min: interval * percentMin , max: interval * percentMax , tickInterval: interval };\n";
                    scriptLogics = scriptLogics + "\t\t\t\t}\n";
                    scriptLogics = scriptLogics + "\t\t\t}\n\n";
                }

                // Tag Changed function logics
                scriptLogics = scriptLogics + "\t\t\tfunction tagChanged_" + nObjectName + "() {\n";

                // In historical mode the handler body is empty, because the data comes from
                // UpdateHistory instead.
                if (!Config.HistoricalData.Value)
                {
                    scriptLogics = scriptLogics + "\t\t\t\tif (" + nObjectName + ".plot != null) {\n";
                    // The handler refreshes the values and copies them into the plot. With an
                    // automatic axis it then recomputes the axis, and finally redraws.
                    scriptLogics = scriptLogics + "\t\t\t\t\trefreshData_" + nObjectName + "();\n";
                    scriptLogics = scriptLogics + "\t\t\t\t\t" + nObjectName + ".plot.data = " + nObjectName + ".data;\n";
                    if (Config.AutoValueAxis.Value)
                        scriptLogics = scriptLogics + "\t\t\t\t\tUpdateAxis_" + nObjectName + "();\n";
                    scriptLogics = scriptLogics + "\t\t\t\t\tChart_Replot(" + nObjectName + ", " + nObjectName + ".options);\n";
                    scriptLogics = scriptLogics + "\t\t\t\t}\n";
                }

                scriptLogics = scriptLogics + "\t\t\t}";

                // Plot logics
                string plotLogics = base.HTMLLogics;

                // Subtype index 2 gets no highlighter. Every other subtype shows the raw-point
                // tooltip defined above.
                if (Config.SubType.SelectedIndex != 2)
                {
                    plotLogics = plotLogics + "\n\t\t\t\t" + nObjectName + ".options.highlighter = {show: true, showMarker: false, tooltipContentEditor:tooltipContentEditor" + nObjectName + "};";
                }

                if (Config.AutoValueAxis.Value)
                {
                    plotLogics = plotLogics + "\n\t\t\t\tUpdateAxis_" + nObjectName + "();";
                }

                // An empty data set is replaced with [[null]], so jqPlot always receives at least
                // one series.
                plotLogics = plotLogics + "\n\t\t\t\tif(" + nObjectName + ".data.length === 0 || " + nObjectName + ".data[0].length === 0)";
                plotLogics = plotLogics + "\n\t\t\t\t\t" + nObjectName + ".data = [[null]];";
                // With no configured series, the literal [[null]] is passed whatever data holds.
                plotLogics = plotLogics + "\n\t\t\t\t" + nObjectName + ".plot = $.jqplot(" + nObjectName + ".id, " +
                    (Config.Series.Count != 0 ? nObjectName + ".data" : "[[null]]") + ", " + nObjectName + ".options);";
                // Gridline options are applied after the plot is created. The plot is redrawn only
                // when its first point is not null.
                plotLogics = plotLogics + "\n\t\t\t\tif (" + nObjectName + ".plot.axes != undefined && " + nObjectName + ".plot.axes != null) {";
                plotLogics = plotLogics + "\n\t\t\t\t\t" + nObjectName + ".plot.axes.yaxis.tickOptions = { showGridline: " + Config.ShowHorizontalLines.Value.ToString().ToLower() + "};";
                plotLogics = plotLogics + "\n\t\t\t\t\t" + nObjectName + ".plot.axes.xaxis.tickOptions = { showGridline: " + Config.ShowVerticalLines.Value.ToString().ToLower() + "};";
                plotLogics = plotLogics + "\n\t\t\t\t\tif (" + nObjectName + ".data[0][0] != null) " + nObjectName + ".plot.replot();";
                plotLogics = plotLogics + "\n\t\t\t\t}\n";
                plotLogics = plotLogics + getTitleHorizontalAlignmentHtml();
                plotLogics = plotLogics + getLegendFormatHtml();
                plotLogics = plotLogics + "\t\t\t})";

                // Subscription logics
                screenTags = screenTags.TrimEnd('$');

                string subscribeLogics = "";

                // The subscription is emitted only when some screen tag was collected.
                // subscribeTemplate takes the object name and the tag list.
                if (!string.IsNullOrEmpty(screenTags))
                    subscribeLogics = string.Format(subscribeTemplate, nObjectName, screenTags);

                // The page receives the subscription, then the plot code, then the function
                // definitions.
                return subscribeLogics + plotLogics + scriptLogics;
            }
        }

        #endregion

        #endregion
    }
}
