/*
 * Generates the client-side JavaScript that a chart object adds to an exported HTML page. The
 * expressions getter joins several pieces in order: tooltip code, a title-update function with its
 * setter, and dynamic background and plot-area brush scripts. It then adds a document-ready block
 * that runs the language code and calls each function name collected by the brush generators, and
 * appends the base class script last. The language getter emits code only when language support is
 * enabled, replacing the title, tooltip and legend labels with translated text.
 */
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;

namespace Graphics.Objects.ChartObjects
{
    /// <summary>
    /// Class GAbstractGraph
    /// Implements the IEventHandler interface
    /// </summary>
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// HTMLExpressions
        /// </summary>
        public override string HTMLExpressions
        {
            get
            {
                // The base script is read first but appended after everything else, so the chart's
                // own functions come before it in the output.
                String baseHtml = base.HTMLExpressions;
                String html = "";
                List<String> list = new List<String>();
                string tmpHtml = "";

                // Tooltip script is added only when the tooltip expression references a tag.
                if (Tooltip is not null && Tooltip.LogicalExpr is not null && Tooltip.LogicalExpr.HasTagExpression)
                {
                    html += HTMLToolTipCode;
                }

                if (Title is not null && Title.LogicalExpr is not null && Title.LogicalExpr.HasTagExpression)
                {
                    string functionString;
                    string Name2;
                    string expressionKey;

                    // For a chart named Chart1 this gives Expr_Chart1_Title, which is also the
                    // prefix of the expression key registered below.
                    functionString = "Expr_" + Name.Text + "_Title";

                    // Parse returns the script expression and reports the referenced tag name
                    // through the out parameter. The trailing newline is trimmed because the
                    // result is embedded inline in a let statement.
                    Name2 = ParentDocument.Parse(Title.Expression, out string tagName, false, false).TrimEnd('\n');
                    Name2 = $"ValueWithLowQuality({Name2}, '{tagName}')";
                    expressionKey = functionString + "$" + tagName;
                    Name2 = "(" + Name2 + ")";

                    // Float tags are formatted with NumberOfDecimals and Integer tags with
                    // ParseTagIntHtml. Any other type keeps the raw expression.
                    if (GetTagType(Title.Expression) == "Float")
                        Name2 = ParseTagFloatHtml(Name2, NumberOfDecimals.Value);
                    else if (GetTagType(Title.Expression) == "Integer")
                        Name2 = ParseTagIntHtml(Name2);

                    // A tag name such as "T1;x" gives "T1" as the tag written by the generated
                    // setter. A name without ';' gives an empty string.
                    string NameWithQuality = tagName.Contains(";") ? tagName.Split(';', StringSplitOptions.None)[0] : "";

                    html = html + "\n\t\t\t" + "function " + functionString + "()\n\t\t\t{\n";
                    html = html + "\t\t\t\t" + "let title = " + Name2 + ";\n";
                    // Once the plot has been rendered, its title is changed and redrawn. Before
                    // that, only the options are set, so the title applies when the plot is first
                    // drawn.
                    html = html + "\t\t\t\t"  + "if (" + Name.Text +".plot) {\n";
                    html = html + "\t\t\t\t\t" + Name.Text +".plot.title.text = title.toString();\n";
                    html = html + "\t\t\t\t\t" + Name.Text +".plot.redraw();\n";
                    html = html + "\t\t\t\t" + "} else {\n";
                    html = html + "\t\t\t\t\t" + Name.Text +".options.title.text = title.toString();\n";
                    html = html + "\t\t\t\t" + "}\n";
                    html = html + "\t\t\t}\n";
                    html = html + "\t\t\t" + "AddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionKey) + "');\n";
                    html = html + "\n";
                    html = html + "\t\t\tfunction Expr_" + Name.Text + "_SetTitle(value)\n"; 
                    html = html + "\t\t\t{\n";
                    html = html + "\t\t\t\t" + "DirectWriteTag(\"" + NameWithQuality + "\", 0, value);\n";
                    html = html + "\t\t\t}\n";
                }

                // The brushes are rebuilt from the colors on every read and overwrite the Config
                // fields. Only dynamic colors produce script.
                Config.BackgroundBrush = PropBrushToGPropBrush(Config.BackgroundColor);
                if (Config.BackgroundBrush is not null && Config.BackgroundColor.IsDynamic)
                {
                    // The brush generator adds function names to list. These are called later
                    // inside the document-ready block.
                    html += Config.BackgroundBrush.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "background", ref list, null, false, "", "", "", "");
                }

                Config.PlotAreaBrush = PropBrushToGPropBrush(Config.PlotAreaColor);
                if (Config.PlotAreaBrush is not null && Config.PlotAreaColor.IsDynamic)
                {
                    html += Config.PlotAreaBrush.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "plot", ref list, null, false, "", "", "", "");
                    // Generates Expr_<name>_plotArea, which applies the plot-area color and then
                    // calls tagChanged_<name>.
                    html += "\n\t\t\t" + "function Expr" + '_' + Name.Text + "_plotArea() {\n";
                    html += getPlotAreaColorHtml("\t\t\t");
                    html += "\t\t\t\ttagChanged_" + Name.Text + "();\n";
                    html += "\t\t\t}";
                }

                // The language code is read once. The ready block is emitted only when there are
                // collected functions or language code to run.
                tmpHtml = HTMLLanguageCode;
                if (list.Count > 0 || !string.IsNullOrEmpty(tmpHtml))
                {
                    html += "\n\t\t\t$(document).ready(function() {\n";
                    if (!string.IsNullOrEmpty(tmpHtml))
                    {
                        html += tmpHtml;
                    }
                    foreach (string functionName in list)
                    {
                        html += "\t\t\t" + functionName + "();\n";
                    }
                    html += "\t\t\t});\n";
                }

                return html + baseHtml;
            }
        }

        /// <summary>
        /// HTMLLanguageCode
        /// </summary>
        public override string HTMLLanguageCode
        {
            get 
            {
                string html = "";
                string id;
                string tmpHtml = "";
                id = Name.Text;

                // When language support is off, the result is an empty string and nothing is
                // localized.
                if (!LanguageHelper.IsLanguageEnabled)
                    return html;

                if (!string.IsNullOrEmpty(Title.Expression))
                {
                    // Title expressions containing '#' or '@' are not translated here. Other
                    // titles replace the text of the first jqplot-title element inside the chart.
                    if (!Title.Expression.Contains('#') && !Title.Expression.Contains('@'))
                    {
                        html = html + "\t\t\t" + "\tvar divTitle = document.getElementById('" + id + "').getElementsByClassName(\'jqplot-title\');\n";
                        html += "\t\t\t"+"\t"+"if(divTitle.length > 0)\n";
                        html = html + "\t\t\t" + "\t\t" + "divTitle[0].innerText = " + LanguageHelper.GetHtmlLanguegeValue(Title.Expression, true);
                    }
                }

                if (!string.IsNullOrEmpty(Tooltip.Expression))
                {
                    // LogicalExpr is built on demand so the tag check below can run. Tooltips that
                    // reference tags are handled by the tooltip script instead.
                    if (Tooltip.LogicalExpr is null)
                        Tooltip.UpdateLanguageExpression(Tooltip.Expression);

                    if (!Tooltip.LogicalExpr.HasTagExpression)
                        html += "\t\t\t" + "\t" + "document.getElementById('" + Name.Text + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                }

                // With series A and B this builds "var languageSeriesKeys = [a, b" and then drops
                // the trailing ", ". With no series the array stays empty.
                tmpHtml = "var languageSeriesKeys = [";
                foreach (Serie serie in Config.Series)
                {
                    tmpHtml += LanguageHelper.GetHtmlLanguegeValue(serie.NameSerie, false) + ", ";
                }

                if (tmpHtml.Length > "var languageSeriesKeys = [".Length)
                    tmpHtml = tmpHtml.Remove(tmpHtml.Length - 2);

                tmpHtml = "\t\t\t" + "\t" + tmpHtml + "];\n";
                // Each legend label cell gets the key at the same index, so legend order must
                // match Config.Series order.
                tmpHtml += "\t\t\t" + "\t" + "$('#" + id + "').find('.jqplot-table-legend-label').each((i, td) => {\n";
                tmpHtml += "\t\t\t" + "\t\t" + "$(td).text(languageSeriesKeys[i]);\n";
                tmpHtml += "\t\t\t" + "\t" + "});\n";

                html += tmpHtml;

                return html;
            }
        }
    }
}
