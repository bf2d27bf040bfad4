/*
 * Builds the HTML and JavaScript text that shows this chart on an exported web page. HTMLHeadCode
 * references the jqPlot scripts and stylesheet, and HTMLBodyCode writes the placeholder div whose
 * id is the object name. The protected helpers return script fragments that set title, legend,
 * plot-area and padding options on a JavaScript variable with that same name, or that find the
 * rendered elements by that id. There are also format templates for tag subscriptions and value
 * lookups, and GetArrayTagLength finds the size of a vector tag among the document's screen tags.
 */
using System;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Kernel.Tag;
using Kernel.Helpers;
using Kernel.Messages;
using Graphics.Objects.Properties;
using ConfigSuite;
using ConfigSuite.Internationalization;

namespace Graphics.Objects.ChartObjects
{
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        #region HTML

        /// <summary>
        /// Each path is built from the parent document's relative web path plus the jqPlot folder,
        /// so the references resolve from wherever the page is placed. The core library is written
        /// before the plugins that extend it.
        /// </summary>
        public override string HTMLHeadCode
        {
            get
            {
                string htmlHeadCode = string.Empty;

                htmlHeadCode += "\n\t\t<script language=\"javascript\" type=\"text/javascript\" src=\""
                                 + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/jquery.jqplot.min.js\"></script>";

                htmlHeadCode += "\n\t\t<script type=\"text/javascript\" src=\""
                                 + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/plugins/jqplot.canvasTextRenderer.min.js\"></script>";

                htmlHeadCode += "\n\t\t<script type=\"text/javascript\" src=\""
                                + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/plugins/jqplot.barRenderer.min.js\"></script>";

                htmlHeadCode += "\n\t\t<script type=\"text/javascript\" src=\""
                                 + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/plugins/jqplot.categoryAxisRenderer.min.js\"></script>";

                htmlHeadCode += "\n\t\t<script type=\"text/javascript\" src=\""
                                 + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/plugins/jqplot.pointLabels.min.js\"></script>";

                htmlHeadCode += "\n\t\t<script type=\"text/javascript\" src=\""
                                 + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/plugins/jqplot.pieRenderer.min.js\"></script>";

                htmlHeadCode += "\n\t\t<script type=\"text/javascript\" src=\""
                                  + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/plugins/jqplot.dateAxisRenderer.min.js\"></script>";

                htmlHeadCode += "\n\t\t<script type=\"text/javascript\" src=\""
                                + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/plugins/jqplot.canvasAxisTickRenderer.min.js\"></script>";

                htmlHeadCode += "\n\t\t<script type=\"text/javascript\" src=\""
                                  + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/plugins/jqplot.highlighter.js\"></script>";

                htmlHeadCode += "\n\t\t<link rel=\"stylesheet\" type=\"text/css\" href=\""
                                + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/jquery.jqplot.css\" />";

                return htmlHeadCode;
            }
        }

        /// <summary>
        /// Name.Text becomes the div id, and the helpers below find the rendered chart by that id,
        /// so the name must be unique on the page.
        /// </summary>
        public override string HTMLBodyCode
        {
            get
            {
                string htmlBodyCode = "";

                string tooltip = GetTooltipValue();
                string options;
                // The interactivity flag is not a separate attribute. It is appended into the same
                // style attribute as the border, background and colour.
                if (IsEnabled.ExpressionBool == false)
                    options = " enableInteractivity:false; ";
                else
                    options = "";

                string border;
                if (Config.ShowGridBorder.Value)
                    border = " border:2px solid; border-color:black;";
                else
                    border = " ";

                // With an image brush the returned value is placed inside url('...') as a picture
                // reference. Any other brush value is written directly as a CSS background colour.
                string backgroundColor = Config.BackgroundColor.GetSelectedColorHexaWithOpacity(Config.BackgroundColor.PicturePath);
                string back;
                if (Config.BackgroundColor.SelectedBrush is ImageBrush)
                    back = " background:url('" + backgroundColor + "');";
                else
                    back = " background:" + backgroundColor + ";";

                string color = " color:" + Config.AxisColor.GetSelectedColorHexaWithOpacity() + ";";

                // The style attribute starts from GetStyle and then gets border, background,
                // options and colour appended in that order before it is closed.
                htmlBodyCode += "\n\t\t\t\t<div id=\"" + Name.Text + "\" title=\"" + tooltip + "\"" + GetStyle + border + back + options + color + "\" ></div>\n";

                return htmlBodyCode;
            }
        }

        /// <summary>
        /// {0} and {1} are joined with '$' into the expression key, so ("T1", "x") gives
        /// AddExpressionToList('tagChanged_T1$x').
        /// </summary>
        protected string subscribeTemplate
        {
            get
            {
                return "\n\t\t\t\tAddExpressionToList('tagChanged_{0}${1}');";
            }
        }
        /// <summary>
        /// ";0" is appended to the tag name before the key lookup, so "Speed" becomes
        /// ScriptTagValues[GetKey("Speed;0")].
        /// </summary>
        protected string getTagTemplate
        {
            get
            {
                return "ScriptTagValues[GetKey(\"{0};0\")]";
            }
        }
        /// <summary>
        /// Unlike getTagTemplate, the screen tag name is passed to GetKey unchanged.
        /// </summary>
        protected string getScreenTagTemplate
        {
            get
            {
                return "ScriptTagValues[GetKey(\"{0}\")]";
            }
        }

        /// <summary>
        /// The leading and trailing quotes close and reopen a single-quoted JavaScript string. The
        /// template therefore only works when inserted inside such a string, where it resolves the
        /// screen tag at run time and appends ";0$".
        /// </summary>
        protected string getScreenTagListTemplate
        {
            get
            {
                return "' +GetTagFromScreenTag('{0}') + ';0$";
            }
        }

        /// <summary>
        /// Each line assigns one title option on the chart variable. textColor is read from
        /// chartConfig, while color is read from Config.
        /// </summary>
        protected string getTitleFormatHtml()
        {
            string title = Name.Text;
            string ident = "\t\t\t\t\t";
            string html = ident + title + ".options.title.fontFamily = '" + TitleFormat.Family + "';\n";

            html += ident + title + ".options.title.textColor = '" + chartConfig.TitleColor.GetSelectedColorHexaWithOpacity() + "';\n";
            html += ident + title + ".options.title.fontSize = '" + TitleFormat.Size + "px';\n";
            html += ident + title + ".options.title.fontWeight = '" + (TitleFormat.Bold == true ? "bold" : "normal") + "';\n";
            html += ident + title + ".options.title.fontStyle = '" + (TitleFormat.Italic == true ? "italic" : "normal") + "';\n";
            // The selected alignment value is lowercased to give text-align values, for example
            // "Center" becomes "center".
            html += ident + title + ".options.title.textAlign = '" + TitleHorizontalAlignment.SelectedValue.ToLower() + "';\n";
            html += ident + title + ".options.title.color = '" + Config.TitleColor.GetSelectedColorHexaWithOpacity() + "';\n";

            return html;
        }

        /// <summary>
        /// The script checks for null because the legend table may not be present in the rendered
        /// chart. When it is missing, the styling is skipped.
        /// </summary>
        protected string getLegendFormatHtml()
        {
            string ident = "\t\t\t\t";

            //Creo una variabile per la legenda del grafico
            string html = ident + "var divLegend = func('#" + Name.Text + "')[0].querySelector('table.jqplot-table-legend');\n";

            //Settaggio del font
            html += ident + "if(divLegend !== null)\n";
            html += ident + "{\n";
            html += ident + "	divLegend.style.fontFamily = '" + LegendFormat.Family + "';\n";
            html += ident + "	divLegend.style.fontSize = '" + LegendFormat.Size + "px';\n";
            html += ident + "	divLegend.style.fontWeight = '" + (LegendFormat.Bold == true ? "bold" : "normal") + "';\n";
            html += ident + "	divLegend.style.fontStyle = '" + (LegendFormat.Italic == true ? "italic" : "normal") + "';\n";
            html += ident + "	divLegend.style.color = '" + Config.LegendColor.GetSelectedColorHexaWithOpacity() + "';\n";
            html += ident + "}\n";

            return html;
        }

        /// <summary>
        /// Image brushes are not rendered as the web plot-area background. In that case a warning
        /// naming the chart and its containing GDocument is logged, and the colour stays white.
        /// </summary>
        protected string getPlotAreaColorHtml(string ident = "\t\t\t\t\t")
        {
            string plotAreaColor = "#FFFFFF";
            if (Config.PlotAreaColor.SelectedBrush is ImageBrush)
            {
                // The object name is set on the editor reference so that the logged message points
                // back to this chart.
                EditorReference editorReference = GetEditorReference();
                GraphicEditorReference graphicEditorReference = editorReference as GraphicEditorReference;
                if (graphicEditorReference != null)
                    graphicEditorReference.GraphicObjectName = Name.Text;

                string filePath = string.Format(StringTable.Chart_PlotArea_Image_web, Name.Text);
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning,
                new MessageData(filePath, ParentSecurity as GDocument != null ? (ParentSecurity as GDocument).Name : "", editorReference));
            }
            else
                plotAreaColor = Config.PlotAreaColor.GetSelectedColorHexaWithOpacity();

            // A dynamic colour takes priority even over an image brush. It calls the generated
            // function named by GPropBrush.GetHTMLExpressionName when the script runs, instead of
            // using a quoted literal.
            return ident + "var plotAreaBackground = " + (Config.PlotAreaColor.IsDynamic == true ? (GPropBrush.GetHTMLExpressionName(Name.Text, "plot") + "();\n") : ("\"" + plotAreaColor + "\";\n"))
                    + ident + Name.Text + ".options.grid = {backgroundColor: plotAreaBackground, shadow:false};\n";
        }

        protected string getPlotAreaGridPaddingHtml()
        {
            // top is 8 plus the truncated title size. right is the legend width plus 19, or 9 when
            // the width is 0. For example, title 14 and legend 100 give top 22 and right 119. The
            // invariant culture keeps a dot as the decimal separator in the script.
            return "\t\t\t\t" + Name.Text + ".options.gridPadding = {top:" + (8 + (int)TitleFormat.Size).ToString() + ", bottom:9, left:9, right:" + (LegendSize.Width.Value.Value + (LegendSize.Width.Value.Value > 0 ? 19 : 9)).ToString(System.Globalization.CultureInfo.InvariantCulture) + "};\n";
        }

        protected string getTitleHorizontalAlignmentHtml()
        {
            string ret = "";
            // getElementsByClassName returns a collection, so its length is checked before the
            // first element is styled.
            ret += "\t\t\t\tvar divTitle = document.getElementById('" + Name.Text + "').getElementsByClassName('jqplot-title');\n";
            ret += "\t\t\t\tif(divTitle.length > 0)\n";
            ret += "\t\t\t\t{\n";

            ret += "\t\t\t\t\tdivTitle[0].style.fontWeight = '" + (TitleFormat.Bold == true ? "bold" : "normal") + "';\n";
            ret += "\t\t\t\t\tdivTitle[0].style.fontStyle = '" + (TitleFormat.Italic == true ? "italic" : "normal") + "';\n";
            ret += "\t\t\t\t\tdivTitle[0].style.marginTop = '6px';\n";
            // SelectedIndex 1 gives a margin of +8px. Every other index gives -8px.
            ret += "\t\t\t\t\tdivTitle[0].style.marginLeft = '" + (TitleHorizontalAlignment.SelectedIndex == 1 ? "" : "-") + "8px';\n";

            // When the title expression is empty, the text is made transparent instead of removed,
            // so the title element stays in place.
            if (string.IsNullOrEmpty(Title.Expression))
                ret += "\t\t\t\t\tdivTitle[0].style.color = 'transparent';\n";
            ret += "\t\t\t\t}\n";

            return ret;
        }

        /// <summary>
        /// Walks the vector tags matching tagName among the screen tags, with tags allowed inside
        /// indexes. On the first exact name match it returns the tag's size from TagManager. It
        /// returns -1 when no entry matches.
        /// </summary>
        protected int GetArrayTagLength(string tagName)
        {
            VectorTagEnumerator enumeratorTag = new VectorTagEnumerator(tagName, ParentDocument.ScreenTags.Dic);
            enumeratorTag.AllowTagInIndex = true;
            while (enumeratorTag.MoveNext())
                if (enumeratorTag.Current.Tag == tagName)
                    return TagManager.GetTagSize(tagName, 0);

            return -1;
        }

        #endregion
    }
}
