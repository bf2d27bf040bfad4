/*
 * Builds the JavaScript text that an HTML export embeds for a chart. HTMLLanguageCode produces
 * localization statements for the title, tooltip and legend labels. HTMLExpressions emits
 * tag-driven functions for the title, tooltip and background and plot-area colours. It then wraps
 * the localization code and the collected tag-function calls in one jQuery document-ready handler,
 * and appends the base class's expressions. Reading HTMLExpressions has side effects: it reassigns
 * Config.BackgroundBrush and Config.PlotAreaBrush, and through HTMLLanguageCode it may build
 * Tooltip.LogicalExpr.
 */
using Editors.Helpers;
using Editors.PropertyObjects;
using Graphics.Objects.Utils;
using Kernel.Helpers;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Graphics.Objects.ChartObjects
{
    public partial class GAbstractGraph
    {
        /// <summary>
        /// Returns an empty string when language support is off. Otherwise it returns statements
        /// indented four tabs, meant to sit inside the ready handler that HTMLExpressions writes.
        /// </summary>
        public override string HTMLLanguageCode
        {
            get
            {
                var str = "";
                var str2 = Name.Text;

                if (LanguageHelper.IsLanguageEnabled)
                {
                    // Only a title with no '#' or '@' is translated here. A title containing
                    // either character is left untranslated by this code.
                    if (!string.IsNullOrEmpty(Title.Expression) && !Title.Expression.Contains('#') && !Title.Expression.Contains('@'))
                    {
                        str = str + "\t\t\t\tvar divTitle = document.getElementById('" + str2 + "').getElementsByClassName('jqplot-title');\n";
                        str += "\t\t\t\tif(divTitle.length > 0)\n";
                        str = str + "\t\t\t\t\tdivTitle[0].innerText = " + LanguageHelper.GetHtmlLanguegeValue(Title.Expression, true);
                    }

                    if (!string.IsNullOrEmpty(Tooltip.Expression))
                    {
                        // LogicalExpr is built on demand so HasTagExpression can be read. A
                        // tooltip that refers to a tag gets no static translation here.
                        if (Tooltip.LogicalExpr is null)
                            Tooltip.UpdateLanguageExpression(Tooltip.Expression);
                        if (!Tooltip.LogicalExpr.HasTagExpression)
                        {
                            str = str + "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                        }
                    }

                    // The translated series names form a JS array in Config.Series order, and the
                    // legend cells are rewritten by index. For example, series A and B give "[a,
                    // b]" once the trailing ", " is cut.
                    var seriesKeys = "var languageSeriesKeys = [";
                    foreach (Serie item in Config.Series)
                    {
                        seriesKeys = seriesKeys + LanguageHelper.GetHtmlLanguegeValue(item.NameSerie, false) + ", ";
                    }
                    // With no series the length check skips Remove, so the array is emitted as
                    // "[]" and the legend loop changes nothing.
                    if (seriesKeys.Length > "var languageSeriesKeys = [".Length)
                        seriesKeys = seriesKeys.Remove(seriesKeys.Length - 2);

                    seriesKeys = "\t\t\t\t" + seriesKeys + "];\n";
                    seriesKeys = seriesKeys + "\t\t\t\t$('#" + str2 + "').find('.jqplot-table-legend-label').each((i, td) => {\n";
                    seriesKeys += "\t\t\t\t\t$(td).text(languageSeriesKeys[i]);\n";
                    seriesKeys += "\t\t\t\t});\n";
                    str += seriesKeys;
                }
                return str;
            }
        }

        public override string HTMLExpressions
        {
            get
            {
                string baseExpressions = base.HTMLExpressions;
                string text = "";

                // Tooltip update code is added only when the tooltip's parsed expression refers to
                // a tag.
                if (Tooltip.Expression?.Contains("##") == true && Tooltip.LogicalExpr is not null)
                {
                    if (Tooltip.LogicalExpr.HasTagExpression)
                    {
                        text += HTMLToolTipCode;
                    }
                }
                else if (Tooltip.LogicalExpr is not null && Tooltip.LogicalExpr.HasTagExpression)
                {
                        text += HTMLToolTipCode;
                }

                if (Title.LogicalExpr is not null && Title.LogicalExpr.HasTagExpression)
                {
                    string text3 = "Expr_" + Name.Text + "_Title";
                    // Parse turns the title expression into a JS expression and reports a format
                    // string. The result is wrapped in ValueWithLowQuality with that format.
                    string text2 = ParentDocument.Parse(Title.Expression, out var format).TrimEnd('\n');
                    text2 = $"ValueWithLowQuality({text2}, '{format}')";
                    // The function name and format are joined with '$' and passed to
                    // AddExpressionToList in the generated script.
                    string exprTag = text3 + "$" + format;
                    text2 = "(" + text2 + ")";

                    // Float tags are formatted with NumberOfDecimals and Integer tags with
                    // ParseTagIntHtml. Any other type is used unchanged.
                    if (GetTagType(Title.Expression) == "Float")
                        text2 = ParseTagFloatHtml(text2, NumberOfDecimals.Value);
                    else if (GetTagType(Title.Expression) == "Integer")
                        text2 = ParseTagIntHtml(text2);

                    // The tag name written by Expr_<name>_SetTitle is the part of the format
                    // before the first ';'. For example, "T1;x" gives "T1", and a format without
                    // ';' gives an empty name.
                    string tagName = format.Contains(";") ? format.Split(';')[0] : "";

                    string titleFunction = "\n\t\t\tfunction " + text3 + "()\n\t\t\t{\n";
                    titleFunction = titleFunction + "\t\t\t\tlet title = " + text2 + ";\n";
                    // If the chart's plot already exists, the title is set and the plot redrawn.
                    // Otherwise the text is stored in options for when the plot is created.
                    titleFunction = titleFunction + "\t\t\t\tif (" + Name.Text + ".plot) {\n";
                    titleFunction = titleFunction + "\t\t\t\t\t" + Name.Text + ".plot.title.text = title.toString();\n";
                    titleFunction = titleFunction + "\t\t\t\t\t" + Name.Text + ".plot.redraw();\n";
                    titleFunction += "\t\t\t\t} else {\n";
                    titleFunction = titleFunction + "\t\t\t\t\t" + Name.Text + ".options.title.text = title.toString();\n";
                    titleFunction += "\t\t\t\t}\n";
                    titleFunction += "\t\t\t}\n";
                    titleFunction = titleFunction + "\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(exprTag) + "');\n";
                    titleFunction += "\n";
                    titleFunction = titleFunction + "\t\t\tfunction Expr_" + Name.Text + "_SetTitle(value)\n";
                    titleFunction += "\t\t\t{\n";
                    titleFunction = titleFunction + "\t\t\t\tDirectWriteTag(\"" + tagName + "\", 0, value);\n";
                    titleFunction += "\t\t\t}\n";
                    text += titleFunction;
                }

                // The brushes are recomputed from the colour properties every time this getter
                // runs, so reading it updates Config.
                Config.BackgroundBrush = PropBrushToGPropBrush(Config.BackgroundColor);
                // GetHTMLDynamicExpressions adds, through the ref list, names of functions that
                // are called once the page is ready.
                List<string> tagFunctions = new List<string>();

                if (Config.BackgroundBrush is not null && Config.BackgroundColor.IsDynamic)
                {
                    text += Config.BackgroundBrush.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "background", ref tagFunctions, null, false, "", "", "", "");
                }

                Config.PlotAreaBrush = PropBrushToGPropBrush(Config.PlotAreaColor);
                if (Config.PlotAreaBrush is not null && Config.PlotAreaColor.IsDynamic)
                {
                    text += Config.PlotAreaBrush.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "plot", ref tagFunctions, null, false, "", "", "", "");
                    // Expr_<name>_plotArea reapplies the plot-area colour, then calls
                    // tagChanged_<name>.
                    text = text + "\n\t\t\tfunction Expr_" + Name.Text + "_plotArea() {\n";
                    text += getPlotAreaColorHtml("\t\t\t");
                    text = text + "\t\t\t\ttagChanged_" + Name.Text + "();\n";
                    text += "\t\t\t}";
                }

                string languageCode = HTMLLanguageCode;
                // The ready handler is written only when there is localization code or at least
                // one tag function to call.
                if (tagFunctions.Count > 0 || !string.IsNullOrEmpty(languageCode))
                {
                    text += "\n\t\t\t$(document).ready(function() {\n";
                    if (!string.IsNullOrEmpty(languageCode))
                    {
                        text += languageCode;
                    }
                    foreach (string function in tagFunctions)
                    {
                        text = text + "\t\t\t" + function + "();\n";
                    }
                    text += "\t\t\t});\n";
                }

                // The chart-specific script comes before the base class's expressions.
                return text + baseExpressions;
            }
        }
    }
}
