/*
 * Builds the HTML markup for a trend object on an exported web page. The markup is an absolutely
 * positioned container holding a toolbar, a chart placeholder, a timestamp strip and the header of
 * a pen grid. The object's height is split among them: the toolbar gets about 10% (clamped), the
 * timestamp strip and pen grid get about 30%, and the chart gets what remains less a fixed 52px.
 * Each TrendShownSettings flag becomes an inline style fragment that hides one toolbar button or
 * grid column. Every element id and click handler starts with the trend's name, so page script can
 * reach the parts of each trend separately.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay.Internationalization;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TagsGroupEditor;

namespace Graphics.Objects
{
    #region Class GTrend
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region IGHTMLObject
        public override string HTMLBodyCode
        {
            get
            {
                string trend_Name = Name.Text;
                int toolBarSize = 0;
                // The timestamp strip is a fixed 55px when shown and takes no height otherwise.
                int legendAreaHeight = TrendDefinitions.ShowTimestampArea ? 55 : 0, pensAreaHeight = 0, pensMainAreaTotalHeight = 0;
                int chartHeight = 0;
                string timestampsAreaVisibilityStyle = "visibility: visible;";
                // The toolbar counts as disabled when either the trend definition or the shown
                // settings turn it off. In that case its height starts at 0 and its div is hidden.
                bool disablePlayPauseInRT = !TrendDefinitions.ShowToolbar || !TrendShownSettings.ShowToolbar;
                // The height is truncated to int before the integer percentage. For example, a
                // height of 300.7 gives 300 * 10 / 100 = 30px.
                toolBarSize = (disablePlayPauseInRT)? 0: (int)Size._Height * 10 / 100;


                // The pen grid gets 30% of the height minus the timestamp strip. With a height of
                // 300 and timestamps shown, that is 90 - 55 = 35px. A height of 150 gives 45 - 55
                // = -10.
                pensAreaHeight = TrendDefinitions.ShowPenArea ? ((int)Size._Height * 30 / 100 - legendAreaHeight) : 0;
                // This total is the height of the _Details div, which wraps both the timestamp
                // strip and the grid.
                pensMainAreaTotalHeight = pensAreaHeight + legendAreaHeight;

                // Clamps the toolbar to 10..37px. A height of 500 gives 50, cut to 37. A height of
                // 50 gives 5, raised to 10. The lower bound depends only on
                // TrendDefinitions.ShowToolbar, so a toolbar hidden by the shown settings alone
                // goes from 0 to 10px while its div stays hidden.
                if (toolBarSize > 37) toolBarSize = 37;               // limit the ToolBar Area height
                else if (toolBarSize < 10 && TrendDefinitions.ShowToolbar) toolBarSize = 10;                                                                                                            // limit the ToolBar Area height
                // The chart takes the rest of the rounded height less a fixed 52px. Height 300
                // with everything shown: 300 - (35 + 55) - 30 - 52 = 128px.
                chartHeight = (int)Math.Round(Size._Height) - (pensMainAreaTotalHeight + toolBarSize) - 52;

                // This uses the same condition as the initial value, so the result matches
                // legendAreaHeight being 55 or 0.
                timestampsAreaVisibilityStyle = TrendDefinitions.ShowTimestampArea ? "visibility: visible;" : "visibility: hidden;";

                // visibility:hidden keeps the toolbar's height in the layout, so the chart below
                // does not move up into its space.
                string trend_visibility_style = (disablePlayPauseInRT) ? "visibility: hidden;" : "visibility: visible;";

                // Each fragment is empty or a complete style attribute, pasted directly into a td
                // or th opening tag. display:none removes the cell from the layout entirely.
                string autoserialPlay_style = TrendShownSettings.ShowPlay.Value ? "" : "style=display:none;";
                string autoserialPause_style = TrendShownSettings.ShowPause.Value ? "" : "style=display:none;";
          
                // The grid wrapper is hidden with visibility, but its height is already 0 when the
                // pen area is off.
                string dataSetInserted_style = TrendDefinitions.ShowPenArea ? "visibility: visible;" : "visibility: hidden;";

              
                string showLegend_style= TrendShownSettings.ShowShowLegend.Value ? "" : "style=display:none;";
                string showMarker_style= TrendShownSettings.ShowMarker.Value ? "" : "style=display:none;";
                string showAdjustScale_style = TrendShownSettings.ShowAdjustScale.Value ? "" : "style=display:none;";
                string showCursorColor_style = TrendShownSettings.ShowCursorColor.Value ? "" : "style=display:none;";
                string showLineStyle_style = TrendShownSettings.ShowLineStyle.Value ? "" : "style=display:none;";
                string showInterpolated_style = TrendShownSettings.ShowInterpolated.Value ? "" : "style=display:none;";
                string showThickness_style = TrendShownSettings.ShowThickness.Value ? "" : "style=display:none;";
                string showPenColor_style = TrendShownSettings.ShowPenColor.Value ? "" : "style=display:none;";
                string showSample_style = TrendShownSettings.ShowSample.Value ? "" : "style=display:none;";
                string showDescription_style = TrendShownSettings.ShowDescription.Value ? "" : "style=display:none;";
                string showTag_style = TrendShownSettings.ShowTag.Value ? "" : "style=display:none;";
                // This fragment has no "style=" prefix because the SPC header concatenates it into
                // its own style attribute, ahead of min-width.
                string showSPC_style = TrendShownSettings.ShowSPC.Value ? "" : "display:none;";
                string showHide_style = TrendShownSettings.ShowHide.Value ? "" : "style=display:none;";
                string showMax_style = TrendShownSettings.ShowMax.Value ? "" : "style=display:none;";
                string showMin_style = TrendShownSettings.ShowMin.Value ? "" : "style=display:none;";
                string showReset_style = TrendShownSettings.ShowReset.Value ? "" : "style=display:none;";
                string showRemove_style = TrendShownSettings.ShowRemove.Value ? "" : "style=display:none;";
                string showCursorValue_style = TrendShownSettings.ShowCursorValue.Value ? "" : "style=display:none;";
                string showTagValue_style = TrendShownSettings.ShowTagValue.Value ? "" : "style=display:none;";
                string showPensDatagrid_style = TrendShownSettings.ShowPensDatagrid.Value ? "" : "style=display:none;";
                string showZoomIn_style = TrendShownSettings.ShowZoomPositive.Value? "" : "style=display:none;";
                string showZoomOut_style = TrendShownSettings.ShowZoomNegative.Value? "" : "style=display:none;";
                string showAddPen_style = TrendShownSettings.ShowAddPen.Value ? "" : "style=display:none;";
                string showSingleMultiScale_style = TrendShownSettings.ShowSingleMultiScale.Value ? "" : "style=display:none;";

                // The icon and tooltip name the mode the button switches to. While multiple scales
                // are shown, the single-scale icon is offered, and the reverse.
                string iconShowYAxis = (TrendDefinitions.ShowMultipleScales) ? "htmlImages/SingleScale.png" : "htmlImages/MultiScales.png";
                string iconShowYAxis_ToolTip = (TrendDefinitions.ShowMultipleScales) ? StringTable.Trend_Menu_SingleScale : StringTable.Trend_Menu_MultipleScales;

                string html = "";
                // The outer div sits at the object's location and z-index. It is 15px narrower
                // than the object, uses the rounded height, and takes its background colour with
                // opacity. GetTooltipValue supplies its title.
                html += "\n\t\t\t<div id=\"" + trend_Name + "\" title=\"" + GetTooltipValue() + "\" style=\"position:absolute; top:" + ((int)Location._Top).ToString() + "px; left:" + ((int)Location._Left).ToString() + "px; width:" + ((int)Size._Width - 15).ToString() + "px; height:" + ((int)Math.Round(Size._Height, 0)).ToString() + "px; border:none; border-color:black; margin:0px; z-index:" + ZIndex.ToString() + "; background:" + Background.GetSelectedColorHexaWithOpacity() + ";\">";

                // Tool Bar
                html += "\n\t\t\t<div id=\"" + trend_Name + "_ToolBar\" style=\"position:relative;width:100%;height:" + toolBarSize.ToString() + "px;overflow:visible;margin-left:10px;margin-bottom:7px;" + trend_visibility_style + "\" >";

                // The toolbar is a single table row, with one cell per button. Each cell carries
                // its own hide fragment.
                html += "\n\t\t\t\t<table class=\"trendTools\">\n\t\t\t\t\t<tr>";
                // Play calls playPause(false) and starts disabled, while Pause calls
                // playPause(true) and starts enabled.
                html += "\n\t\t\t\t\t\t<td " + autoserialPlay_style + "><button id=\"" + trend_Name + "_Play\" type=\"button\" onclick=\"" + trend_Name + ".playPause(false)\"";
                // Image URLs are resolved against ParentDocument.WebRelativePath, so the page
                // finds the htmlImages folder relative to its own location.
                html += " class=\"trendTools\" style=\"width: 30px; height: 30px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/play.png);background-size:contain;\" disabled=\"disabled\"";
                html += " title=\"" + StringTable.Trend_Menu_Play + "\"></button></td>";

                html += "\n\t\t\t\t\t\t<td " + autoserialPause_style + "><button id=\"" + trend_Name + "_Pause\" type=\"button\" onclick=\"" + trend_Name + ".playPause(true)\"";
                html += " class=\"trendTools\" style=\"width: 30px; height: 30px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/pause.png);background-size:contain;\"";
                html += " title=\"" + StringTable.Trend_Menu_Pause + "\"></button></td>";

                // The add-pen button calls idPlotter on the trend's page object.
                html += "\n\t\t\t\t\t\t<td " + showAddPen_style + "><button id=\"" + trend_Name + "_addPen\" type=\"button\" onclick=\"" + trend_Name + ".idPlotter()\" class=\"trendTools\"";
                html += " style=\"width: 30px; height: 30px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/Add_Pen.png);background-size:contain;\"";
                html += " title=\"" + StringTable.Trend_Menu_AddPen + "\"></button></td>";

                // Unlike the other buttons, this handler is a page function, named after the trend
                // so that each trend on the page has its own.
                html += "\n\t\t\t\t\t\t<td " + showSingleMultiScale_style + "><button id=\"" + trend_Name + "_showYAxis\" type=\"button\" onclick=\"" + trend_Name + "_ChangeScaleIcon();\" class=\"trendTools\"";
                html += " style=\"width: 30px; height: 30px; background-image:url(" + ParentDocument.WebRelativePath + "" + iconShowYAxis + ");background-size:contain;\"";
                html += " title=\"" + iconShowYAxis_ToolTip + "\" ></button></td>";

                // Auto-scale uses a .ico image, unlike the other buttons, which use .png images.
                html += "\n\t\t\t\t\t\t<td " + showAdjustScale_style + "><button id=\"" + trend_Name + "_autoScale\" type=\"button\" onclick=\"" + trend_Name + ".autoScale();\" class=\"trendTools\"";
                html += " style=\"width: 30px; height: 30px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/auto_scale.ico);background-size:contain;\"";
                html += " title=\"" + StringTable.Trend_Menu_AutoScale + "\"></button></td>";

                // This button toggles the pens datagrid, with collapse.png as its starting image.
                html += "\n\t\t\t\t\t\t<td " + showPensDatagrid_style + "><button id=\"" + trend_Name + "_showDetails\" type=\"button\" onclick=\"" + trend_Name + ".showDetails();\" class=\"trendTools\"";
                html += " style=\"width: 30px; height: 30px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/collapse.png);background-size:contain;\"";
                html += " title=\"" + StringTable.Trend_Show_DataGrid_Pens + "\"></button></td>";

                // Zoom in and zoom out follow the same cell and button pattern, each calling a
                // method on the trend's page object.
                html += "\n\t\t\t\t\t\t<td " + showZoomIn_style + "><button id=\"" + trend_Name + "_zoomIn\" type=\"button\" onclick=\"" + trend_Name + ".zoomIn();\" class=\"trendTools\"";
                html += " style=\"width: 30px; height: 30px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/zoom_in.png);background-size:contain;\"";
                html += " title=\"" + StringTable.Trend_ZoomIn + "\"></button></td>";
                
                html += "\n\t\t\t\t\t\t<td " + showZoomOut_style + "><button id=\"" + trend_Name + "_zoomOut\" type=\"button\" onclick=\"" + trend_Name + ".zoomOut();\" class=\"trendTools\"";
                html += " style=\"width: 30px; height: 30px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/zoom_out.png);background-size:contain;\"";
                html += " title=\"" + StringTable.Trend_ZoomOut + "\"></button></td>";

                // cursor color
                html += "\n\t\t\t\t\t\t<th " + showCursorColor_style + ">Cursor Color</th>\n\t\t\t\t\t\t<td " + showCursorColor_style + "><input id=\"" + trend_Name + "_CursorColor\" type=\"text\" onchange=\"" + trend_Name + ".changeCursorColor();\" value=\"000\" class=\"pick-a-color\" style=\"width:50px;background:white;\"></td>";

                // Closes the toolbar row, its table and the toolbar div opened above.
                html += "\n\t\t\t\t\t</tr>";
                html += "\n\t\t\t\t</table>";
                html += "\n\t\t\t</div>";

                // The chart div is empty here. Its -15px right margin extends it past the outer
                // div's right edge by the 15px trimmed from the outer width.
                html += "\n\t\t\t<div id=\"" + trend_Name + "_Chart\" style=\"position:relative;height:" + chartHeight.ToString() + "px;margin-right:-15px;margin-top:-2px;\"></div>";

                // Pens Area
                html += "\n\t\t\t<div id=\"" + trend_Name + "_Details\" style=\"width:100%;height:" + pensMainAreaTotalHeight.ToString() + "px;\">";
                // The timestamp strip's height is legendAreaHeight, and its overflow is clipped in
                // both directions.
                html += "\n\t\t\t<div style=\"position:relative;width:100%;height:" + legendAreaHeight.ToString() + "px;" + timestampsAreaVisibilityStyle + "overflow-x:hidden;overflow-y:hidden;\">"; 

                // Timestamps Area
                html += "\n\t\t\t<table style=\"width:100%;text-align:center; vertical-align:middle;\"><tr><th style=\"width:50%;\"></th>";
                // These labels are fixed English text, whereas the toolbar tooltips come from
                // StringTable.
                html += "\n\t\t\t<th><span style='height:20px;vertical-align:middle;display:inline-block;'>Start Date</span>";
                // Each date field is an input-append date wrapper around a text input and an
                // add-on span with time and calendar icon attributes. The ids _StartDate and
                // _StartDateText distinguish the wrapper from the input.
                html += "\n\t\t\t<div id=\"" + trend_Name + "_StartDate\" class=\"input-append date\">";
                html += "\n\t\t\t<input type=\"text\" id=\"" + trend_Name + "_StartDateText\" style='text-align:center; width:170px; height:30px; background:white;'>";
                html += "\n\t\t\t<span class=\"add-on\">\n\t\t\t<i data-time-icon=\"icon-time\" data-date-icon=\"icon-calendar\"></i>\n\t\t\t</span></div></th>";

                html += "\n\t\t\t<th><span style='height:20px;vertical-align:middle;display:inline-block;'>Duration</span>";
                html += "\n\t\t\t<div id='" + trend_Name + "_Duration' class=\"input-append date\" style='margin-left:2px;margin-right:2px;'>";
                // The duration input has no add-on icon and starts with an empty value.
                html += "\n\t\t\t<input type='text' id=\"" + trend_Name + "_StartDateDuration\" mw=25 style=\"text-align:center; width:80px; height:30px; background:white;\" value=\"\">";
                html += "\n\t\t\t</div></th>";

                html += "\n\t\t\t<th><span style='height:20px;vertical-align:middle;display:inline-block;'>End Date</span>";
                html += "\n\t\t\t<div id=\"" + trend_Name + "_EndDate\" class=\"input-append date\">";
                html += "\n\t\t\t<input type=\"text\" id=\"" + trend_Name + "_EndDateText\" style='text-align:center; width:170px; height:30px; background:white;'>";
                html += "\n\t\t\t<span class=\"add-on\">\n\t\t\t<i data-time-icon=\"icon-time\" data-date-icon=\"icon-calendar\"></i>\n\t\t\t</span></div></th>";

                // The cursor timestamp label has its own id, unlike the other labels, so it can be
                // addressed by id.
                html += "\n\t\t\t<th><span id=\"" + trend_Name + "_LabelCursorTimestamp\" style='height:20px;vertical-align:middle;display:inline-block;'>Cursor (Timestamp)</span>";
                html += "\n\t\t\t<div id='" + trend_Name + "_CursorTimestamp' class=\"input-append date\" style='margin-left:2px;'>";
                html += "\n\t\t\t<input type='text' id=\"" + trend_Name + "_DateCursorTimestamp\" mw=25 style=\"text-align:center; width:170px; height:30px; background:white;\" value=\"\">";
                // Empty 50%-wide header cells on both sides keep the four fields centred in the
                // strip.
                html += "\n\t\t\t</div></th><th style=\"width:50%;\"></th></tr>\n\t\t\t</table></div>";

                // Pen and Diff values area (datagrid)                   
                html += "\n\t\t\t<div style=\"height: " + pensAreaHeight.ToString() + "px;overflow:auto;" + dataSetInserted_style + "\">";

                // Only the header row of the grid is emitted here. Each th has a class naming its
                // column.
                html += "\n\t\t\t<table class=\"gridtable\" id=\"" + trend_Name + "_Grid\" border=\"1\" >";
                // Each header cell gets its hide fragment, so a column is dropped when its setting
                // is false.
                html += "\n\t\t\t<tr><th class=\"tag\" " + showTag_style + "> Tag</th><th class=\"desc\" " + showDescription_style + "> Description</th><th class=\"sample\" " + showSample_style + ">Sample</th><th class=\"lstyle\" " + showLineStyle_style + ">Line Style</th>";
                html += "\n\t\t\t<th class=\"thick\" " + showThickness_style + ">Thickness</th><th class=\"pencolor\" " + showPenColor_style + ">Pen Color</th><th class=\"interpol\" " + showInterpolated_style + ">Interpol</th>";
                html += "\n\t\t\t<th class=\"min\" " + showMin_style + ">Min</th><th class=\"cursorValue\" " + showCursorValue_style + ">Cursor Value</th><th class=\"tagValue\" " + showTagValue_style + ">Tag Value</th>";
                html += "\n\t\t\t<th class=\"max\" " + showMax_style + ">Max</th><th class=\"resetScales\" " + showReset_style + ">Reset</th>";
                // The SPC column has a 460px minimum width. The remove column has an empty header.
                html += "\n\t\t\t<th class=\"marker\" " + showMarker_style + ">Marker</th><th class=\"legend\" " + showLegend_style + ">Legend</th><th class=\"hidePen\" " + showHide_style + ">Hide</th><th class=\"spc\" style='" + showSPC_style + "min-width:460px'>Statistical Process Control (SPC)</th><th class=\"remove\" " + showRemove_style + "></th></tr>";
                html += "\n\t\t\t</table>";
                // Closes, in order, the grid wrapper, the _Details div and the outer trend div.
                html += "\n\t\t\t</div>";
                html += "\n\t\t\t</div>";
                html += "\n\t\t\t</div>";

                // The result begins with a newline and tabs, so it can be appended directly into a
                // surrounding page body.
                return html;
            }
        }
        #endregion
    }
    #endregion Class GTrend
}
