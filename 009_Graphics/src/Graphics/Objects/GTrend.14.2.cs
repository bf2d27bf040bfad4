/*
 * Builds the HTML head fragments that a trend object adds to a generated web page. These are
 * script tags for the jqPlot chart library, tags for Flot, the colour and date pickers and
 * Bootstrap, a startup script, and a small scoped style block. Every URL starts with the parent
 * document's WebRelativePath. A library folder from Kernel.Helpers.Paths or a fixed API path
 * follows, so the tags resolve relative to where the page sits. HTMLHeadScript adds to the base
 * class's script, while HTMLHeadCode builds its whole fragment itself.
 */
using System.Windows;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {

        /// <summary>
        /// Browsable(false) keeps this generated markup out of property browsers.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string HTMLChartLib
        {
            get
            {
                // Starts empty and appends one tag at a time, each with a newline and two tabs in
                // front so the tags line up in the page's head.
                string result = "";

                result += "\n\t\t<!-- ChartLib's -->";
                result += "\n\t\t<script language=\"javascript\" type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiJqPlotPath + "/jquery.jqplot.min.js\"></script>";
                result += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiJqPlotPath + "/plugins/jqplot.categoryAxisRenderer.min.js\"></script>";
                result += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiJqPlotPath + "/plugins/jqplot.barRenderer.min.js\"></script>";
                result += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiJqPlotPath + "/plugins/jqplot.pointLabels.min.js\"></script>";
                result += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiJqPlotPath + "/plugins/jqplot.canvasTextRenderer.min.js\"></script>";
                result += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiJqPlotPath + "/plugins/jqplot.pieRenderer.min.js\"></script>";

                return result;
            }
        }

        public override string HTMLHeadScript
        {
            get
            {
                // Starts from the base script, so whatever the base class emits comes before the
                // pause call.
                string result = base.HTMLHeadScript;

                if (TrendDefinitions.StartPaused)
                {
                    // setTimeout passes its third argument to the callback, so after 100 ms the
                    // function receives the object whose global name is Name.Text and pauses it.
                    // The name goes in unquoted, so it must be a valid JavaScript identifier that
                    // is defined by then.
                    result += "\n\t\t\tsetTimeout(function (trend) { trend.Pause(); }, 100, " + Name.Text + ");";
                }

                return result;
            }
        }

        public override string HTMLHeadCode
        {
            get
            {
                // This does not call the base property; the fragment below is the whole result.
                string result =  "\n\t\t<!-- TrendLib's -->";
                result += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiFlotPath + "/jquery.flot.js\"></script>";
                result += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiFlotPath + "/jquery.flot.crosshair.js\"></script>";
                result += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiFlotPath + "/jquery.flot.navigate.js\"></script>";
                result += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiFlotPath + "/jquery.flot.symbol.min.js\"></script>";
                result += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiFlotPath + "/jquery.flot.time.js\"></script>";
                result += "\n\t\t<!-- <script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiFlotPath + "/jquery.flot.stack.js\"></script>";
                result += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiFlotPath + "/jquery.flot.pie.js\"></script> -->";
                result += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiFlotPath + "/jquery.flot.axislabels.js\"></script>";
                // These paths are fixed under API/ rather than taken from Kernel.Helpers.Paths.
                result += "\n\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/tinycolor-0.9.15.min.js\"></script>\n";
                result += "\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/colorPicker/js/pick-a-color-1.1.7.min.js\"></script>\n";
                result += "\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + "API/colorPicker/css/pick-a-color-1.1.7.min.css\">";
                result += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + "API/bootstrap/css/bootstrap.min.css\" >";
                result += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + "API/dateTimePicker/css/bootstrap-datetimepicker.min.css\">";
                result += "\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/dateTimePicker/js/bootstrap-datetimepicker.min.js\"></script>\n";
                result += "\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/datetime.1-1.js\"></script>\n";
                result += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiPathTrend + "/PlotterHelper.css\" />";
                result += "\n\t\t<style type='text/css'>";

                // The selector uses Name.Text as an element id, so the zero bottom margin applies
                // only to colour picker markup inside this trend's element. For example, a trend
                // named Trend1 yields #Trend1 .pick-a-color-markup. The !important lets it
                // override the picker's own stylesheet.
                result += "\n\t\t\t#" + Name.Text + " .pick-a-color-markup {";
                result += "\n\t\t\t\tmargin-bottom: 0px !important;";
                result += "\n\t\t\t}";
                result += "\n\t\t</style>";

                return result;
            }
        }
    }
}
