using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;
using System.ComponentModel;


#nullable enable

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, Properties.INumberOfDecimals
    {
        #region Styles and Scripts

#if false // repeat of CGObject.GTrendScottPlot.cs
        /// <summary>
        /// This is hidden from the property grid because it is generated output, not a setting.
        /// </summary>
        [Browsable(false)]
        public string HTMLChartLib
        {
            get
            {
                string html = "\n\t\t<!-- ChartLib's -->";

                // The jqPlot core must come before its plugins; every path starts with
                // WebRelativePath so it still resolves when the page sits in a subfolder.
                html += "\n\t\t<script language=\"javascript\" type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/jquery.jqplot.min.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/plugins/jqplot.canvasTextRenderer.min.js\"></script>";

                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/plugins/jqplot.barRenderer.min.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/plugins/jqplot.categoryAxisRenderer.min.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/plugins/jqplot.pointLabels.min.js\"></script>";

                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath + "/plugins/jqplot.pieRenderer.min.js\"></script>";

                return html;
            }
        }

        public override string HTMLHeadScript
        {
            get
            {
                string str;
                // The base script is kept and the pause call is added after it.
                str = base.HTMLHeadScript;


                // The third setTimeout argument names the page's global trend object by Name.Text,
                // so that name must be a valid script identifier that exists once the page has
                // loaded.
                if (TrendDefinitions.StartPaused == true)
                {
                    // Minor delay to be sure that all JS are loaded.
                    str += "\n\t\t\tsetTimeout(function (trend) { trend.Pause(); }, 100, " + Name.Text + ");";
                }

                return str;

            }
        }
#endif

        public override string HTMLHeadCode
        {
            get
            {
                string html = "\n\t\t<!-- TrendLib's -->";

                // The Flot core must come before its plugins, because they extend the object the
                // core defines.
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiFlotPath + "/jquery.flot.js\"></script>";

                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiFlotPath + "/jquery.flot.time.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiFlotPath + "/jquery.flot.symbol.min.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiFlotPath + "/jquery.flot.navigate.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiFlotPath + "/jquery.flot.axislabels.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiFlotPath + "/jquery.flot.crosshair.js\"></script>";

                // The versioned file names must match the files deployed under API.
                html += "\n\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/tinycolor-0.9.15.min.js\"></script>\n";
                html += "\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/colorPicker/js/pick-a-color-1.1.7.min.js\"></script>\n";

                html += "\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/dateTimePicker/js/bootstrap-datetimepicker.min.js\"></script>\n";

                html += "\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/datetime.1-1.js\"></script>\n";

                html += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + "API/colorPicker/css/pick-a-color-1.1.7.min.css\">";

                html += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + "API/bootstrap/css/bootstrap.min.css\" >";

                html += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + "API/dateTimePicker/css/bootstrap-datetimepicker.min.css\">";

                html += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + Paths.WebApiPathTrend + "/PlotterHelper.css\" />";


                // This block comes after the Bootstrap and color picker links, so at equal
                // specificity these rules win.
                html += "\n\t\t<style type='text/css'>";


                html += "\n\t\t\t#" + Name.Text + " .pick-a-color-markup {";
                // (remove 5px margin random)
                html += "\n\t\t\t\tmargin-bottom: 0px !important;";
                html += "\n\t\t\t}";


                // Graph browsable
                string transparentColorGP1 = string.Empty;
                // A transparent brush becomes the CSS keyword "transparent"; any other colour is
                // written as hex without its opacity, so a semi-transparent legend background ends
                // up fully opaque.
                if (legendBackgroundBrush.IsTransparentBrush == true)
                    transparentColorGP1 = "transparent";
                else
                    transparentColorGP1 = legendBackgroundBrush.GetSelectedColorHexaWithoutOpacity();

                string transparentColorGP2 = string.Empty;
                // Same rule as the background: the border becomes either "transparent" or an
                // opaque hex colour.
                if (legendBorderColor.IsTransparentBrush == true)
                    transparentColorGP2 = "transparent";
                else
                    transparentColorGP2 = legendBorderColor.GetSelectedColorHexaWithoutOpacity();


                // Scoping by the element id lets several trends on one page keep their own legend
                // colours.
                html += "\n\t\t\t#" + Name.Text + " .legend > table {";
                // (add border)
                html += "\n\t\t\t\tborder: 1px solid " + transparentColorGP2 + " !important;";
                html += "\n\t\t\t\tbackground: " + transparentColorGP1 + " !important;";
                html += "\n\t\t\t}";

                html += "\n\t\t</style>";

                return html;
            }
        }

        #endregion Styles and Scripts
    }
}
