/*
 * Builds the JavaScript that a chart's HTML export runs when the page is ready: it sets the chart
 * title, may hide the legend, calls the chart's refresh function, and, for all graphs except pie
 * graphs, emits series labels and colours. Title and tag-based labels become JS expressions
 * through the parent document's parser, and their tag type picks the Float, Integer or plain
 * toString formatting. Each step appends to one string in order.
 */
#region

using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

#endregion

namespace Graphics.Objects.ChartObjects;

/// <summary>
///     Abstract Graph
/// </summary>
public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
{
    public override string HTMLLogics
    {
        get
        {
            var name = Name.Text;
            // A non-empty parse result means the title is a computed expression, so the plain
            // literal below is replaced by the function's JS code.
            var functionUnmodifiedOrAsketched = ParentDocument.ParseExpression(Title.Expression);

            string jscode;
            // Single quotes are escaped so the title stays a valid JS string literal.
            if (!string.IsNullOrEmpty(Title.Expression))
                jscode = $"'{Title.Expression.Replace("'", "\\'")}'";
            else
                jscode = "'NoTitle'";

            if (functionUnmodifiedOrAsketched != "")
            {
                var func = ParentDocument.GetJsCodeByFunctionName(
                    GenerateCsToJsFunctionName(Title.LogicalExpr.FunctionName), false, null);
                // Keeps only the right-hand side of the generated declaration, so "var f =
                // getX();" becomes "getX()". With no '=', IndexOf gives -1 and the whole string is
                // kept.
                func = func[(func.IndexOf('=') + 1)..].Trim().TrimEnd(';');

                jscode = $"ValueWithLowQuality({func}, '{functionUnmodifiedOrAsketched}')";
            }

            // Everything after this point lands inside the $(document).ready callback opened here.
            var logics = "\n\t\t\t$(document).ready(function(){";

            //set title
            if (GetTagType(Title.Expression) != "Float")
            {
                // Integer tags use the integer helper; any other non-Float type is just converted
                // with toString().
                if (GetTagType(Title.Expression) == "Integer")
                {
                    jscode = ParseTagIntHtml(jscode);
                }
                else
                {
                    jscode += ".toString()";
                }
            }
            else
            {
                jscode = ParseTagFloatHtml(jscode, NumberOfDecimals.Value);
            }

            logics += string.Format("\n\t\t\t\t{0}.options.title.text = {1};", name, jscode);

            double? width = LegendSize.Width.Value;
            double? height = LegendSize.Height.Value;

            // The legend is hidden when either legend dimension is zero or when the chart has no
            // series.
            if (width.Value == 0 ||
                height.Value == 0 ||
                Config.Series.Count == 0)
                logics +=
                    "\n\t\t\t\t" + name + ".options.legend = { show:false };"; // disable base chart.js legend by default

            logics += "\n\t\t\t\trefreshData_" + name + "(true);";

            // Pie graphs end here, with no series labels or colours.
            if (this is GPieGraph) return logics;

            var seriesColor = string.Format("\n\t\t\t\t{0}.options.seriesColors = [", name);
            var seriesLabel = string.Format("\n\t\t\t\t{0}.options.series = [", name);
            // A copy is taken so that reversing it for bar subtype 0 leaves Config.Series in its
            // own order.
            var serieslist = new List<Serie>(Config.Series);


            // For BarChart invert the order to put it in the right order on the graph
            if (this is GBarGraph && Config.SubType.SelectedIndex == 0) serieslist.Reverse();


            foreach (var serie in serieslist)
            {
                var brush = serie.Color;

                // Only scatter subtype 2 fades the colours. Alpha is scaled to 20%, so 255 becomes
                // 51. A copy of the brush is changed, so the serie keeps its own colour
                // after this call.
                if (this is GScatterGraph && Config.SubType.SelectedIndex == 2)
                {
                    brush = brush?.Clone();
                    if (brush is SolidColorBrush solidBrush)
                    {
                        var color = solidBrush.Color;
                        color.A = (byte)Math.Round(solidBrush.Color.A * 0.2);
                        solidBrush.Color = color;
                    }
                    else if (brush is GradientBrush gradientBrush)
                    {
                        foreach (var stop in gradientBrush.GradientStops)
                        {
                            var color = stop.Color;
                            color.A = (byte)Math.Round(stop.Color.A * 0.2);
                            stop.Color = color;
                        }
                    }
                }

                // Colours and labels are appended in the same serie order, so entry i of each list
                // describes the same serie.
                seriesColor += "'" + GetHTMLBrushWithOpacity(brush) + "', ";

                // Names starting with '#' or '@' are parsed as expressions rather than emitted as
                // fixed text.
                if (serie.NameSerie.StartsWith("#") || serie.NameSerie.StartsWith("@"))
                {
                    var temp = ParentDocument.Parse(serie.NameSerie, out _, false, false).TrimEnd('\n');
                    var seriesType = GetTagType(serie.NameSerie);

                    // An '@' name with no known type is labelled with its name, or with the array
                    // length when GetArrayTagLength returns anything but -1. Its colour is already
                    // added, so continue keeps both lists aligned.
                    if (string.IsNullOrEmpty(seriesType) && !serie.NameSerie.StartsWith("#"))
                    {
                        var arrayTagLength = GetArrayTagLength(serie.NameSerie);

                        if (arrayTagLength == -1)
                            //Check if the serie is a simple tag
                            seriesLabel += "{label: '" + serie.NameSerie + "'},";
                        else
                            seriesLabel += "{label: '" + arrayTagLength.ToString() + "' },";

                        continue;
                    }

                    if (seriesType == "Float")
                        temp = ParseTagFloatHtml(temp, NumberOfDecimals.Value);
                    else if (seriesType == "Integer")
                        temp = ParseTagIntHtml(temp);

                    // The parsed label passes through ReplaceZeroOnLowQuality after formatting.
                    temp = ReplaceZeroOnLowQuality(temp);

                    seriesLabel += "{label: " + temp + ".toString()},";
                }
                else
                {
                    // Plain names become quoted literals with their single quotes escaped.
                    seriesLabel += "{label: '" + serie.NameSerie.Replace("'", "\\'") + "'},";
                }
            }

            seriesColor += "];";
            seriesLabel += "];";

            // The series label assignment is emitted before the colour assignment.
            logics += seriesLabel + seriesColor;

            return logics;
        }
    }
}
