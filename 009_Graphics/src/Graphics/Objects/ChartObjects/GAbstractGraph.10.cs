/*
 * Builds the script a chart writes into its HTML page: a document-ready handler that sets the
 * chart title, hides the legend when needed, requests the first data refresh and, for charts other
 * than pie, rebuilds the series labels and colours. The title and any series name starting with
 * '#' or '@' are turned into script expressions through the parent document and formatted by tag
 * type, while other names become quoted literals. All parts are joined into one string in the
 * order they must run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Kernel.Logic;
using Kernel.Tag;

namespace Graphics.Objects.ChartObjects
{
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
	{
        public override string HTMLLogics
        {
            get
            {
                string chartName = Name.Text;
                string titleText = ParentDocument.ParseExpression(Title.Expression);
                string title;
                // Default title is the raw expression as a quoted script string, with single
                // quotes escaped, or 'NoTitle' when there is no expression.
                if (!String.IsNullOrEmpty(Title.Expression))
                    title = "'" + Title.Expression.Replace("'", "\\'") + "'";
                else
                    title = "'NoTitle'";
                // When the expression parses to text, the title becomes the generated function's
                // script with everything up to the first '=' and the trailing ';' removed, so "x =
                // f();" yields "f()", wrapped with the parsed text.
                if (titleText != "")
                {
                    title = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(Title.LogicalExpr.FunctionName), false, null);
                    string titleJs = title.Substring(title.IndexOf('=') + 1).Trim().TrimEnd(';');
                    title = "ValueWithLowQuality(" + titleJs + ", '" + titleText + "')";
                }

                string asyncUpdater = "\n\t\t\t$(document).ready(function(){";
                string titleToDisplay = title;
                // Float tags get NumberOfDecimals applied, Integer tags get integer formatting,
                // and any other type is converted with toString().
                if (GetTagType(Title.Expression) == "Float")
                    titleToDisplay = ParseTagFloatHtml(titleToDisplay, NumberOfDecimals.Value);
                else if (GetTagType(Title.Expression) == "Integer")
                    titleToDisplay = ParseTagIntHtml(titleToDisplay);
                else
                    titleToDisplay += ".toString()";
                //Update title
                asyncUpdater += string.Format("\n\t\t\t\t{0}.options.title.text = {1};", chartName, titleToDisplay);

                // The legend is hidden when it has no width or no height, or when there are no
                // series to list.
                if (LegendSize.Width.Value == 0 || LegendSize.Height.Value == 0 || Config.Series.Count == 0)
                {
                    asyncUpdater += "\n\t\t\t\t" + chartName + ".options.legend = { show:false };";
                }
                asyncUpdater += "\n\t\t\t\trefreshData_" + chartName + "(true);";

                // Pie charts stop here, so their series labels and colours are not set by this
                // code.
                if (this is GPieGraph)
                    return asyncUpdater;

                string seriesColorslist = string.Format("\n\t\t\t\t{0}.options.seriesColors = [", chartName);
                string seriesList = string.Format("\n\t\t\t\t{0}.options.series = [", chartName);

                // A copy is used so reversing it leaves Config.Series in its own order.
                List<Serie> seriesArray = new List<Serie>(Config.Series);
                if (this is GBarGraph)
                {
                    // For bar charts with subtype index 0, labels and colours are emitted in
                    // reverse series order.
                    if (Config.SubType.SelectedIndex == 0)
                    {
                        seriesArray.Reverse();
                    }
                }

                string nameToString;
                string y;
                string htmlB;
                int dataBundleLength;
                Brush brush;
                Color c;
                foreach (Serie serie in seriesArray)
                {
                    brush = serie.Color;
                    // For scatter subtype index 2 the brush is cloned before its alpha is cut to
                    // 20%, so the serie's own brush keeps its colour; alpha 255 becomes 51. A null
                    // brush stays null.
                    if (this is GScatterGraph && Config.SubType.SelectedIndex == 2)
                    {
                        brush = brush?.Clone();
                        if (brush is SolidColorBrush)
                        {
                            c = ((SolidColorBrush)brush).Color;
                            c.A = (byte)Math.Round(((SolidColorBrush)brush).Color.A * 0.2);
                            ((SolidColorBrush)brush).Color = c;
                        }
                        else if (brush is GradientBrush)
                        {
                            GradientStopCollection stops = ((GradientBrush)brush).GradientStops;
                            foreach (GradientStop s in stops)
                            {
                                Color col = s.Color;
                                col.A = (byte)Math.Round(s.Color.A * 0.2);
                                s.Color = col;
                            }
                        }
                    }
                    // Each serie adds one colour and one label, so both arrays keep the same index
                    // per serie.
                    seriesColorslist += "'" + GetHTMLBrushWithOpacity(brush) + "', ";

                    if (serie.NameSerie.StartsWith("#") || serie.NameSerie.StartsWith("@"))
                    {
                        y = ParentDocument.Parse(serie.NameSerie, out htmlB, false, false).TrimEnd(new char[] { '\n' });
                        nameToString = GetTagType(serie.NameSerie);
                        // Names with a known tag type, or starting with '#', become script values;
                        // low-quality zeros are replaced before the label is built.
                        if (!String.IsNullOrEmpty(nameToString) || serie.NameSerie.StartsWith("#"))
                        {
                            if (nameToString == "Float")
                            {
                                y = ParseTagFloatHtml(y, NumberOfDecimals.Value);
                            }
                            else if (nameToString == "Integer")
                            {
                                y = ParseTagIntHtml(y);
                            }
                            y = ReplaceZeroOnLowQuality(y);
                            seriesList += "{label: " + y + ".toString()},";
                        }
                        else
                        {
                            // Otherwise the label is the array tag length, or the raw name when
                            // the length is -1.
                            dataBundleLength = GetArrayTagLength(serie.NameSerie);
                            if (dataBundleLength == -1)
                            {
                                seriesList += "{label: '" + serie.NameSerie + "'},";
                            }
                            else
                            {
                                seriesList += "{label: '" + dataBundleLength.ToString() + "' },";
                            }
                        }
                    }
                    else
                    {
                        // Plain names are emitted as literal labels with single quotes escaped.
                        seriesList += "{label: '" + serie.NameSerie.Replace("'", "\\'") + "'},";
                    }
                }
                // Both arrays keep the trailing comma after their last item; labels are appended
                // before colours.
                seriesColorslist += "];";
                seriesList += "];";
                asyncUpdater += seriesList + seriesColorslist;
                return asyncUpdater;
            }
        }
    }
}
