/*
 * Builds the HTML that a page's head needs before this trend object can render. It emits script
 * tags for the Flot plotting library and its plugins, then for the color and date-time pickers,
 * then stylesheets, then a style rule scoped to this object's name. Every URL is prefixed with the
 * parent document's web-relative path, so the page's location decides how the assets resolve.
 */
#region

using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;

#endregion

#pragma warning disable 1591

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region IGObject

        /// <summary>
        /// Rebuilt by concatenation on every read, with no caching, so ParentDocument and Name must
        /// already be set when it is read.
        /// </summary>
        public override string HTMLHeadCode
        {
            get
            {
                // Fragments carry their own newline and tab prefixes, so the emitted tags sit
                // indented inside the head.
                string returnString = "";


                returnString += "\n\t\t<!-- TrendLib's -->";
                // The Flot core must come before the plugin scripts below, because Flot plugins
                // register themselves with the already loaded core.
                returnString += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiFlotPath +
                                "/jquery.flot.js\"></script>";


                returnString += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiFlotPath +
                                "/jquery.flot.time.js\"></script>";
                returnString += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiFlotPath +
                                "/jquery.flot.symbol.min.js\"></script>";
                returnString += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiFlotPath +
                                "/jquery.flot.navigate.js\"></script>";
                returnString += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiFlotPath +
                                "/jquery.flot.axislabels.js\"></script>";
                returnString += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiFlotPath +
                                "/jquery.flot.crosshair.js\"></script>";

                // DateTimePicker
                returnString += "\n\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/tinycolor-0.9.15.min.js\"></script>\n";
                // Placed after tinycolor, which pick-a-color relies on to parse colors.
                returnString += "\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/colorPicker/js/pick-a-color-1.1.7.min.js\"></script>\n";
                returnString += "\t\t<script src=\"" + ParentDocument.WebRelativePath +
                                "API/dateTimePicker/js/bootstrap-datetimepicker.min.js\"></script>\n";

                returnString += "\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/datetime.1-1.js\"></script>\n";
                returnString += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + "API/colorPicker/css/pick-a-color-1.1.7.min.css\">";
                returnString += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + "API/bootstrap/css/bootstrap.min.css\" >";
                returnString += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath +
                                "API/dateTimePicker/css/bootstrap-datetimepicker.min.css\">";
                returnString += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + Paths.WebApiPathTrend +
                                "/PlotterHelper.css\" />";
                returnString += "\n\t\t<style type='text/css'>";
                // The selector is scoped by an id equal to Name.Text, so only this object's picker
                // markup loses its bottom margin; for a name such as "Trend1" this gives "#Trend1
                // .pick-a-color-markup".
                returnString += "\n\t\t\t#" + Name.Text + " .pick-a-color-markup {";
                returnString += "\n\t\t\t\tmargin-bottom: 0px !important;";
                returnString += "\n\t\t\t}";


                returnString += "\n\t\t</style>";

                // The result has no trailing newline.
                return returnString;
            }
        }

        #endregion
    }
}
