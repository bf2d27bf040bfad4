using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using Kernel.Tag;
using Kernel.Helpers;
using ConfigSuite;

#if MODE_WPF
using System.Windows.Threading;
using Graphics.Objects.Properties;
using Graphics.UserControls;
using System.Windows.Controls;
#elif MODE_WPF_NETCORE
using Graphics.Objects.Properties;
using Graphics.UserControls;
using System.Windows.Controls;
#else
using AppGraphicsManager;
#endif

using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, Properties.INumberOfDecimals
    {
        #region Brushes
#if false // repeat of GTrend.13.2.cs
        /// <summary>
        /// Frame and background brushes
        /// </summary>
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeCategory("Category_Brushes")]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeTooltip("PropertyGrid_Brushes")]
        public Graphics.Objects.Properties.GBrushes _Brushes
        {
            get
            {
                if (disposed)
                    return null;
                if (brushes == null)
                {
                    brushes = new Graphics.Objects.Properties.GBrushes(this);
                }
                return brushes;
            }
        }
#endif
        #endregion
        #region NumberOfDecimals

#if false // repeat of GTrend.13.2.cs
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [OrderCategory(5)]
        [AttributeCategory("Category_Configuration")]
        public Graphics.Objects.Properties.GNumberOfDecimals NumberOfDecimals
        {
            get { return this.numberOfDecimals; }
            set { this.numberOfDecimals = value; }
        }
#endif
        #endregion

        #region HTML
        [System.ComponentModel.Browsable(false)]
        public string HTMLChartLib
        {
            get
            {
                string html = "";

                html += "\n\t\t<!-- ChartLib's -->";
                html += "\n\t\t<script language=\"javascript\" type=\"text/javascript\" src=\"" + this.ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiJqPlotPath + "/jquery.jqplot.min.js\"></script>";

                html += "\n\t\t<script type=\"text/javascript\" src=\"" + this.ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiJqPlotPath + "/plugins/jqplot.canvasTextRenderer.min.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + this.ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiJqPlotPath + "/plugins/jqplot.barRenderer.min.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + this.ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiJqPlotPath + "/plugins/jqplot.categoryAxisRenderer.min.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + this.ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiJqPlotPath + "/plugins/jqplot.pointLabels.min.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + this.ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiJqPlotPath + "/plugins/jqplot.pieRenderer.min.js\"></script>";

                return html;
            }
        }

        public override string HTMLHeadScript
        {
            get
            {
                string html = base.HTMLHeadScript;

                if (TrendDefinitions.StartPaused) 
                    html += "\n\t\t\tsetTimeout(function (trend) { trend.Pause(); }, 100, " + this.Name.Text + ");";
                return html;
            }
        }

        public override string HTMLHeadCode
        {
            get
            {
                string html = "";

                html += "\n\t\t<!-- TrendLib's -->";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiFlotPath + "/jquery.flot.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiFlotPath + "/jquery.flot.time.js\"></script>";

                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiFlotPath + "/jquery.flot.symbol.min.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiFlotPath + "/jquery.flot.navigate.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiFlotPath + "/jquery.flot.axislabels.js\"></script>";
                html += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiFlotPath + "/jquery.flot.crosshair.js\"></script>";

                html += "\n\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/tinycolor-0.9.15.min.js\"></script>\n";
                html += "\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/colorPicker/js/pick-a-color-1.1.7.min.js\"></script>\n";
                html += "\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/dateTimePicker/js/bootstrap-datetimepicker.min.js\"></script>\n";
                html += "\t\t<script src=\"" + ParentDocument.WebRelativePath + "API/datetime.1-1.js\"></script>\n";

                html += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + "API/colorPicker/css/pick-a-color-1.1.7.min.css\">";
                html += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + "API/bootstrap/css/bootstrap.min.css\" >";
                html += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + "API/dateTimePicker/css/bootstrap-datetimepicker.min.css\">";

                html += "\n\t\t<link rel=\"stylesheet\" href=\"" + ParentDocument.WebRelativePath + Kernel.Helpers.Paths.WebApiPathTrend + "/PlotterHelper.css\" />";

                html += "\n\t\t<style type='text/css'>";
                html += "\n\t\t\t#" + Name.Text + " .pick-a-color-markup {";
                html += "\n\t\t\t\tmargin-bottom: 0px !important;";
                html += "\n\t\t\t}";
                html += "\n\t\t</style>";

                return html;
            }
        }
        #endregion
    }
}
