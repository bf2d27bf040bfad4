/*
 * Builds the HTML markup for a trend chart widget as one string each time HTMLBodyCode is read.
 * The markup is an absolutely positioned outer div placed by Location, Size and ZIndex, holding a
 * toolbar of icon buttons, a small style block, an empty chart div, and a details area with date
 * inputs and a pen grid header. Vertical space is split from Size._Height: about 10% for the
 * toolbar, 40% for the details area (timestamp row plus pen grid), and the rest, less a fixed 52
 * px, for the chart. TrendDefinitions decides which areas exist, while TrendShownSettings toggles
 * each toolbar button and grid column through inline visibility or display styles. Every element
 * id and every button handler uses Name.Text as its prefix or target object.
 */
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using System;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, INumberOfDecimals
    {

        /// <summary>
        /// Returns a fresh string on each read; nothing is cached and no fields are written, so the
        /// result follows the current property values at the moment of the read.
        /// </summary>
        public override string HTMLBodyCode
        {
            get
            {

                // name is the prefix of every element id (name + "_ToolBar", "_Chart", "_Grid" and
                // so on); the handlers read Name.Text directly, which is the same value.
                String name = this.Name.Text;
                String HTML = "";

                // All four heights are whole pixels, and the integer arithmetic below truncates
                // rather than rounds.
                int lToolBarHeight = 0;
                int lToolAreaHeight = 0;
                int lPenAreaHeight = 0;
                int lTimestampAreaHeight = 0;

                // The timestamp row has a fixed height of 55 px whatever the object's size.
                Func<int> getTimestampAreaHeight = () =>
                {
                    int height = 55;
                    return height;
                };

                // When the timestamp area is off, its height stays 0, so it takes nothing out of
                // the pen area's share below.
                if (!TrendDefinitions.ShowTimestampArea)
                {
                    lTimestampAreaHeight = 0;
                }
                else
                {
                    lTimestampAreaHeight = getTimestampAreaHeight();
                }

                // The font color is used only for the labels in the timestamp row.
                string lPlotString_FontColorHexa = FontColor.GetSelectedColorHexaWithOpacity();

                // DETAILS
                String lToolTip = GetTooltipValue();
                // The outer div is 15 px narrower than Size._Width; the chart div later takes
                // margin-right:-15px, which lets it extend past that width by the same amount.
                int lXPlotWidth = (int)Size._Width - 15;
                // Top, left and width are truncated by the int cast while the height is rounded,
                // so a height of 300.6 gives 301px. The outer div is left open here and is closed
                // only by the final append at the end of the getter.
                HTML += "\n\t\t\t<div id=\"" + name + "\" title=\"" + lToolTip + "\" style=\"position:absolute; top:" + (int)Location._Top + "px; left:" + (int)Location._Left + "px; width:" + lXPlotWidth + "px; height:" + Math.Round(Size._Height) + "px; border:none; border-color:black; margin:0px; z-index:" + ZIndex + "; background:" + Background.GetSelectedColorHexaWithOpacity() + ";\">";

                // Starts as the timestamp height; once the pen share is computed it becomes pen
                // height plus timestamp height.
                lToolAreaHeight = lTimestampAreaHeight;

                string lToolBarVisibility;
                // The toolbar gets space only when both the definition and the shown settings
                // enable it; if either flag is off, the height is 0 before the clamp below.
                if (!TrendDefinitions.ShowToolbar || !TrendShownSettings.ShowToolbar)
                {
                    lToolBarHeight = 0;
                }
                else
                {
                    // The cast applies to Size._Height before the multiply, so 250.9 becomes 250,
                    // and 250*10/100 gives 25.
                    lToolBarHeight = (int)Size._Height * 10 / 100;

                }

                // The pen area gets 40% of the height minus the timestamp row; a height of 500
                // with the timestamp area on gives 200 - 55 = 145. With the timestamp area on, any
                // integer height below 138 makes this negative, e.g. 100 gives 40 - 55 = -15.
                lPenAreaHeight = (int)Size._Height * 40 / 100 - lToolAreaHeight;
                // The sum always equals the 40% share (145 + 55 = 200 in the example), so the
                // details div height does not depend on whether the timestamp row is shown.
                lToolAreaHeight = lPenAreaHeight + lToolAreaHeight;

                // Hard limits to avoid excessive or too small toolbar height
                if (lToolBarHeight > 37)
                {
                    // A height of 500 gives 50 here, which is cut to 37.
                    lToolBarHeight = 37;
                }
                else if (lToolBarHeight < 10 && TrendDefinitions.ShowToolbar)
                {
                    // The lower bound checks only TrendDefinitions.ShowToolbar; a height of 80
                    // gives 8, which is raised to 10.
                    lToolBarHeight = 10;
                }


                // The chart gets what remains after the details area, the toolbar and a fixed 52
                // px. With a height of 500 this is 500 - (200 + 37) - 52 = 211. Unlike the toolbar
                // share, the total height here is rounded, not truncated.
                int lPlotHeight = (int)Math.Round(Size._Height) - (lToolAreaHeight + lToolBarHeight) - 52;
                string lDisplayPlot_label;

                // Hides the timestamp row's content; its height is already 0 in that case, so the
                // hidden row takes no space.
                if (TrendDefinitions.ShowTimestampArea)
                    lDisplayPlot_label = "visibility: visible;";
                else
                    lDisplayPlot_label = "visibility: hidden;";

                // Each lDisplay* string below is either empty, which leaves its cell shown, or an
                // unquoted style attribute that sets display:none; it is spliced straight into the
                // opening td tag.
                string lDisplayToolbar;
                string lDisplayPlay;
                string lDisplayZoomIn;
                string lDisplayZoomOut;
                string lDisplayExportToCsv;
                string lDisplayCursorColor;
                string lDisplayFitToNow;
                string lDisplayShowDetails;
                string lDisplayShowTooltip;
                string lDisplayShowLockYAxis;
                string lDisplayAutoScale;
                string lDisplayAddPen;
                string lDisplayShowSingleMultiScale;
                // Default icon for the scale toggle; it is replaced below when multiple scales are
                // on.
                var lIconSingleScale = "htmlImages/MultiScales.png";
                string lScaleMode;

                // TOOLBAR
                if (TrendDefinitions.ShowToolbar == false || TrendShownSettings.ShowToolbar == false)
                    lToolBarVisibility = "visibility: hidden;";
                else
                    lToolBarVisibility = "visibility: visible;";

                string lPenAreaVisibility = "visibility: visible;";

                // Each flag below controls one toolbar cell on its own; hiding a cell removes it
                // from the row without changing the toolbar height.
                if (TrendShownSettings.ShowPlay.Value == false)
                    lDisplayPlay = "style=display:none;";
                else
                    lDisplayPlay = "";

                // The pause button's cell is driven by ShowPause, through lDisplayToolbar.
                if (TrendShownSettings.ShowPause.Value == false)
                    lDisplayToolbar = "style=display:none;";
                else
                    lDisplayToolbar = "";

                if (TrendShownSettings.ShowAddPen.Value)
                    lDisplayAddPen = "";
                else
                    lDisplayAddPen = "style=display:none;";

                if (TrendShownSettings.ShowSingleMultiScale.Value)
                    lDisplayShowSingleMultiScale = "";
                else
                    lDisplayShowSingleMultiScale = "style=display:none;";

                if (TrendShownSettings.ShowAdjustScale.Value)
                    lDisplayAutoScale = "";
                else
                    lDisplayAutoScale = "style=display:none;";

                if (TrendShownSettings.ShowFitToNow.Value)
                    lDisplayFitToNow = "";
                else
                    lDisplayFitToNow = "style=display:none;";

                if (TrendShownSettings.ShowPensDatagrid.Value)
                    lDisplayShowDetails = "";
                else
                    lDisplayShowDetails = "style=display:none;";

                if (TrendShownSettings.ShowTooltipButton.Value)
                    lDisplayShowTooltip = "";
                else
                    lDisplayShowTooltip = "style=display:none;";

                if (TrendShownSettings.ShowLockYAxis.Value)
                    lDisplayShowLockYAxis = "";
                else
                    lDisplayShowLockYAxis = "style=display:none;";

                if (TrendShownSettings.ShowZoomPositive.Value)
                    lDisplayZoomIn = "";
                else
                    lDisplayZoomIn = "style=display:none;";

                if (TrendShownSettings.ShowZoomNegative.Value)
                    lDisplayZoomOut = "";
                else
                    lDisplayZoomOut = "style=display:none;";

                if (TrendShownSettings.ShowExportToCsv.Value)
                    lDisplayExportToCsv = "";
                else
                    lDisplayExportToCsv = "style=display:none;";

                if (TrendShownSettings.ShowCursorColor.Value)
                    lDisplayCursorColor = "";
                else
                    lDisplayCursorColor = "style=display:none;";

                // The toolbar div is relative, full width and light grey, with overflow visible,
                // so 25 px buttons spill out rather than being clipped when the clamped height is
                // as small as 10 px.
                HTML += "\n\t\t\t<div id=\"" + name + "_ToolBar\" style=\"position:relative;width:100%;" + "height:" + lToolBarHeight
                     + "px;overflow:visible;padding-left:8px;padding-bottom:5px;margin-left:2px;margin-bottom:2px;background-color: lightgrey;"
                     + lToolBarVisibility + "\" >";

                // The scale button shows the mode it switches to. With multiple scales on, it
                // carries the single-scale icon and title; otherwise it keeps the default
                // multi-scale icon with the multiple-scales title.
                if (TrendDefinitions.ShowMultipleScales == true)
                {
                    lIconSingleScale = "htmlImages/SingleScale.png";
                    lScaleMode = ConfigSuite.Internationalization.StringTable.Trend_Menu_SingleScale;
                }
                else
                {
                    lScaleMode = ConfigSuite.Internationalization.StringTable.Trend_Menu_MultipleScales;
                }



                // Builds the whole toolbar row in one expression. Each td holds a 25 px button
                // whose id is name plus a suffix and whose onclick calls a method on Name.Text, so
                // a trend named T1 gets button T1_Play calling T1.playPause(false). Play starts
                // disabled while Pause is enabled. Add Pen passes refreshTime's value, read
                // through a PropEditInt cast, to idPlotter. The tooltip and lock-Y-axis buttons
                // carry an alternate icon in swapimage. The row ends with a pick-a-color text
                // input preset to 000, then the toolbar div closes.
                HTML += "\n\t\t\t\t<table class=\"trendTools\">\n\t\t\t\t\t<tr>\n\t\t\t\t\t\t<td " + lDisplayPlay + "><button id=\""
                      + name + "_Play\" type=\"button\" onclick=\"" + this.Name.Text + ".playPause(false)\""
                      + " class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/play.png);\" disabled=\"disabled\""
                      + " title=\"" + Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Menu_Play + "\"></button></td>\n\t\t\t\t\t\t<td " + lDisplayToolbar + "><button id=\""
                      + name + "_Pause\" type=\"button\" onclick=\"" + Name.Text + ".playPause(true)\""
                      + " class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/pause.png);background-size:contain;\""
                      + " title=\"" + Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Menu_Pause + "\"></button></td>"
                      + "\n\t\t\t\t\t\t<td " + lDisplayAddPen + "><button id=\"" + name + "_addPen\" type=\"button\" onclick=\"" + Name.Text + ".idPlotter(" + ((PropEditInt)refreshTime).Value + ")\" trend-id=\"" + name + "\""
                      + " class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/Add_Pen.png);;\""
                      + " title=\"" + Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Menu_AddPen + "\"></button></td>"
                      + "\n\t\t\t\t\t\t<td " + lDisplayShowSingleMultiScale + "><button id=\"" + name + "_showYAxis\" type=\"button\" onclick=\"" + Name.Text + ".showYAxis();\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + lIconSingleScale + ");;\" title=\"" + lScaleMode 
                      + "\" ></button></td>"
                      + "\n\t\t\t\t\t\t<td " + lDisplayAutoScale + "><button id=\"" + name + "_autoScale\" type=\"button\" onclick=\"" + Name.Text + ".autoScale();\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/auto_scale.ico);;\""
                      + " title=\"" + Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Menu_AutoScale + "\"></button></td>"                   
                      + "\n\t\t\t\t\t\t<td " + lDisplayFitToNow + "><button id=\"" + name + "_fitToNow\" type=\"button\" onclick=\"" + Name.Text + ".fitToNow()\""
                      + " class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/FitToNow.png);;\""
                      + " title=\"" + ConfigSuite.Internationalization.StringTable.Trend_Menu_FitToNow + "\"></button></td>"
                      + "\n\t\t\t\t\t\t<td " + lDisplayShowDetails + "><button id=\"" + name + "_showDetails\" type=\"button\" onclick=\"" + Name.Text + ".showDetails();\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/collapse.png);;\""
                      + " title=\"" + Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Show_DataGrid_Pens + "\"></button></td>"
                      + "\n\t\t\t\t\t\t<td " + lDisplayShowTooltip + "><button id=\"" + name + "_showTooltip\" type=\"button\" swapimage=\"url(" + ParentDocument.WebRelativePath + "htmlImages/icons8-info-popup-96.png)\" onclick=\"" + Name.Text + ".toggleTooltip();\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/icons8-info-popup-96.png);;\""
                      + " title=\"" + ConfigSuite.Internationalization.StringTable.Trend_ShowTooltip + "\"></button></td>"
                      + "\n\t\t\t\t\t\t<td " + lDisplayShowLockYAxis + "><button id=\"" + name + "_lockYAxis\" type=\"button\" swapimage=\"url(" + ParentDocument.WebRelativePath + "htmlImages/icons8-resize-vertical-96.png)\" onclick=\"" + Name.Text + ".lockYAxis();\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/forbidden-icons8-resize-vertical-96.png);;\""
                      + " title=\"" + ConfigSuite.Internationalization.StringTable.Trend_ShowLockYAxis + "\"></button></td>"
                      + "\n\t\t\t\t\t\t<td " + lDisplayZoomIn + "><button id=\""
                      + name + "_zoomIn\" type=\"button\" onclick=\"" + Name.Text + ".zoomIn();\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/zoom_in.png);;\" title=\"" + Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_ZoomIn + "\"></button></td>"
                      + "\n\t\t\t\t\t\t<td " + lDisplayZoomOut + "><button id=\"" + name + "_zoomOut\" type=\"button\" onclick=\"" + Name.Text + ".zoomOut();\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/zoom_out.png);;\" title=\"" + Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_ZoomOut + "\"></button></td>"
                      + "\n\t\t\t\t\t\t<td " + lDisplayExportToCsv + "><button id=\"" + name + "_exportToCsv\" type=\"button\" onclick=\"" + Name.Text + ".exportToCsv()\""
                      + " class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/ExportToCsv.png);;\""
                      + " title=\"" + ConfigSuite.Internationalization.StringTable.Trend_Menu_ExportToCsv + "\"></button></td>"
                      + "\n\t\t\t\t\t\t<th style=\"min-width: 80px; text-align: left; vertical-align: center; font-size: 12px;\"" + lDisplayCursorColor + ">Cursor Color</th>\n\t\t\t\t\t\t<td " + lDisplayCursorColor + "><input id=\"" + name + "_CursorColor\" type=\"text\" onchange=\"" + Name.Text + ".changeCursorColor();\" value=\"000\" class=\"pick-a-color\" style=\"width:50px;background:white;\"></td>"
                      + "\n\t\t\t\t\t</tr>"
                      + "\n\t\t\t\t</table>"
                      + "\n\t\t\t</div>";

                // STYLE
                HTML += "\n\t\t\t\t\t<style>";
                // Make the TOOLBAR buttons transparent
                HTML += "\n\t\t\t\t\t\t.trendTools button {";
                // Zero padding plus contain sizing makes each icon fill its 25 px button, and the
                // 5 px right margin spaces the buttons apart.
                HTML += "\n\t\t\t\t\t\t\tmargin: 0;";
                HTML += "\n\t\t\t\t\t\t\tpadding: 0;";
                HTML += "\n\t\t\t\t\t\t\tmargin-right: 5px;";
                HTML += "\n\t\t\t\t\t\t\tbackground-size: contain;";
                HTML += "\n\t\t\t\t\t\t\tbackground-color: transparent;";
                HTML += "\n\t\t\t\t\t\t\tborder: none;";
                HTML += "\n\t\t\t\t\t\t\toutline: none;";
                HTML += "\n\t\t\t\t\t\t}";
                // Enabled buttons are reset to full opacity with no filter and a default cursor;
                // the rule does not cover disabled buttons, such as Play as first rendered.
                HTML += "\n\t\t\t\t\t\t.trendTools button:enabled {";
                HTML += "\n\t\t\t\t\t\t\topacity: 1;";
                HTML += "\n\t\t\t\t\t\t\tfilter: none;";
                HTML += "\n\t\t\t\t\t\t\tcursor: default;";
                HTML += "\n\t\t\t\t\t\t\tbackground-color: transparent;";
                HTML += "\n\t\t\t\t\t\t\tborder-color: transparent;";
                HTML += "\n\t\t\t\t\t\t}";
                
                // The style block sits inside the outer div after the toolbar, and its selectors
                // are not scoped by name, so they apply to every .trendTools button on the page.
                HTML += "\n\t\t\t\t\t</style>";

                // PLOT
                HTML += "\n\t\t\t<div id=\"" + name + "_Chart\" style=\"position:relative;height:" + lPlotHeight + "px;margin-right:-15px;margin-top:-2px;\"></div>";

                // The details div holds the timestamp row and the pen area, and its height is the
                // full 40% share computed above.
                HTML += "\n\t\t\t<div id=\"" + name + "_Details\" style=\"width:100%;height:" + lToolAreaHeight + "px;\">";
                // The timestamp row is 55 px or 0 high and is clipped in both directions, so its
                // inputs cannot enlarge it.
                HTML += "\n\t\t\t<div style=\"position:relative;width:100%;height:" + lTimestampAreaHeight + "px;" + lDisplayPlot_label + "overflow-x:hidden;overflow-y:hidden;\">";

                // Empty 50% header cells on both sides center the four input groups in the row.
                HTML += "\n\t\t\t<table style=\"width:100%;text-align:center; vertical-align:middle;\"><tr><th style=\"width:50%;\"></th>";
                HTML += "\n\t\t\t<th><span style='height:20px;vertical-align:middle;display:inline-block;color:" + lPlotString_FontColorHexa + ";'>Start Date</span>";
                // Start date, duration, end date and cursor timestamp each get an input whose id
                // is name plus a suffix. The input-append date wrapper and the add-on span with
                // icon data attributes mark the date fields as date-time inputs.
                HTML += "\n\t\t\t<div id=\"" + name + "_StartDate\" class=\"input-append date\">";
                HTML += "\n\t\t\t<input type=\"text\" id=\"" + name + "_StartDateText\" style='text-align:center; width:170px; height:30px; background:white;'>";
                HTML += "\n\t\t\t<span class=\"add-on\">\n\t\t\t<i data-time-icon=\"icon-time\" data-date-icon=\"icon-calendar\"></i>\n\t\t\t</span></div></th>";
                HTML += "\n\t\t\t<th><span style='height:20px;vertical-align:middle;display:inline-block;color:" + lPlotString_FontColorHexa + ";'>Duration</span>";
                HTML += "\n\t\t\t<div id='" + name + "_Duration' class=\"input-append date\" style='margin-left:2px;margin-right:2px;'>";
                // The duration input starts empty and is narrower, at 80 px; mw=25 is an unquoted
                // custom attribute written out as it is.
                HTML += "\n\t\t\t<input type='text' id=\"" + name + "_StartDateDuration\" mw=25 style=\"text-align:center; width:80px; height:30px; background:white;\" value=\"\">";
                HTML += "\n\t\t\t</div></th>";
                HTML += "\n\t\t\t<th><span style='height:20px;vertical-align:middle;display:inline-block;color:" + lPlotString_FontColorHexa + ";'>End Date</span>";
                HTML += "\n\t\t\t<div id=\"" + name + "_EndDate\" class=\"input-append date\">";
                HTML += "\n\t\t\t<input type=\"text\" id=\"" + name + "_EndDateText\" style='text-align:center; width:170px; height:30px; background:white;'>";
                HTML += "\n\t\t\t<span class=\"add-on\">\n\t\t\t<i data-time-icon=\"icon-time\" data-date-icon=\"icon-calendar\"></i>\n\t\t\t</span></div></th>";

                // Unlike the other labels in this row, the cursor label has its own id.
                HTML += "\n\t\t\t<th><span id=\"" + name + "_LabelCursorTimestamp\" style='height:20px;vertical-align:middle;display:inline-block;color:" + lPlotString_FontColorHexa + ";'>Cursor (Timestamp)</span>";
                HTML += "\n\t\t\t<div id='" + name + "_CursorTimestamp' class=\"input-append date\" style='margin-left:2px;'>";
                HTML += "\n\t\t\t<input type='text' id=\"" + name + "_DateCursorTimestamp\" mw=25 style=\"text-align:center; width:170px; height:30px; background:white;\" value=\"\">";
                // Closes the timestamp row's table and div; the details div stays open for the pen
                // area.
                HTML += "\n\t\t\t</div></th><th style=\"width:50%;\"></th></tr>\n\t\t\t</table></div>";

                // PEN DATAGRID
                var lDisplayDefaultUnitGrid = "style= \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowTag.Value ? "" : "display:none")
                                           + "\"";
                // Each column style has the same border and transparent background and appends
                // display:none when its TrendShownSettings flag is off; the Tag column above
                // follows ShowTag.
                var lDisplayDefaultDescriptionGrid = "style= \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowDescription.Value ? "" : "display:none")
                                           + "\"";
                var lDisplaySampleGrid = "style=\"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowSample.Value ? "" : "display:none;")
                                           + "\"";
                var lDisplayLineStyleGrid = "style= \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowLineStyle.Value ? "" : "display:none;")
                                           + "\"";
                var lDisplayLineThicknessGrid = "style= \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowThickness.Value ? "" : "display:none;")
                                           + "\"";
                // The Pen Color column's visibility follows ShowPenColor.
                var lDisplayAlignmentGrid = "style= \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowPenColor.Value ? "" : "display:none;")
                                           + "\"";
                var lDisplayLineInterpolGrid = "style= \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowInterpolated.Value ? "" : "display:none;")
                                           + "\"";
                var lDisplayMinGrid = "style= \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowMin.Value ? "" : "display:none;")
                                           + "\"";
                var lDisplayCursorValueGrid = "style= \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowCursorValue.Value ? "" : "display:none;")
                                           + "\"";
                var lDisplayTagValueGrid = "style= \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowTagValue.Value ? "" : "display:none;")
                                           + "\"";
                var lDisplayMaxGrid = "style= \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowMax.Value ? "" : "display:none;")
                                           + "\"";
                var lDisplayResetGrid = "style= \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowReset.Value ? "" : "display:none;")
                                           + "\"";
                var lDisplayMarkerGrid = "style= \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowMarker.Value ? "" : "display:none;")
                                           + "\"";

                var lDisplayShowLegendGrid = "style=  \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowShowLegend.Value ? "" : "display:none;")
                                           + "\"";

                var lDisplayHideGrid = "style= \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowHide.Value ? "" : "display:none;")
                                           + "\"";
                // The SPC column also sets a min-width of 460px, which can make the grid wider
                // than the pen area and bring up its scroll bar.
                var lDisplay_SPC = "style= \"border: 1px solid #2196F3; background-color: transparent;min-width:460px;"
                                           + (TrendShownSettings.ShowSPC.Value ? "" : "display:none;")
                                           + "\"";

                var lDisplay_Remove = "style= \"border: 1px solid #2196F3; background-color: transparent;"
                                           + (TrendShownSettings.ShowRemove.Value ? "" : "display:none;")
                                           + "\"";

                // The pen area height is the 40% share minus the timestamp row, which is 145 px in
                // the example.
                var datagridHeight = "height: " + lPenAreaHeight + "px;";

                string lDisplayPensDatagrid;
                // Only TrendDefinitions.ShowPenArea removes the pen area. With display none it
                // takes no space, but the details div keeps its full height.
                lDisplayPensDatagrid = "display:" + (TrendDefinitions.ShowPenArea ? "block" : "none") + ";";

                // The pen area scrolls with overflow:auto when the grid is larger than its fixed
                // height.
                HTML += "\n\t\t\t<div id=\"" + Name.Text + "_PenArea\" style=\"" + datagridHeight + "overflow:auto;" + lDisplayPensDatagrid + lPenAreaVisibility + "\">\n\t\t\t<table class=\"gridtable\" id=\"" + name + "_Grid\" border=\"1\" >";

                // Only the header row is written; this getter adds no pen rows. Each th carries a
                // class naming its column, plus the style computed above.
                HTML += "\n\t\t\t<tr><th class=\"tag\" " + lDisplayDefaultUnitGrid + "> Tag</th><th class=\"desc\" " + lDisplayDefaultDescriptionGrid + "> Description</th><th class=\"sample\" " + lDisplaySampleGrid + ">Sample</th><th class=\"lstyle\" " + lDisplayLineStyleGrid + ">Line Style</th>";
                HTML += "\n\t\t\t<th class=\"thick\" " + lDisplayLineThicknessGrid + ">Thickness</th><th class=\"pencolor\" " + lDisplayAlignmentGrid + ">Pen Color</th><th class=\"interpol\" " + lDisplayLineInterpolGrid + ">Interpol</th>";
                HTML += "\n\t\t\t<th class=\"min\" " + lDisplayMinGrid + ">Min</th><th class=\"cursorValue\" " + lDisplayCursorValueGrid + ">Cursor Value</th><th class=\"tagValue\" " + lDisplayTagValueGrid + ">Tag Value</th>";
                HTML += "\n\t\t\t<th class=\"max\" " + lDisplayMaxGrid + ">Max</th><th class=\"resetScales\" " + lDisplayResetGrid + ">Reset</th>";
                // The Remove column's header has no text.
                HTML += "\n\t\t\t<th class=\"marker\" " + lDisplayMarkerGrid + ">Marker</th><th class=\"legend\" " + lDisplayShowLegendGrid + ">Legend</th><th class=\"hidePen\" " + lDisplayHideGrid + ">Hide</th><th class=\"spc\" " + lDisplay_SPC + ">Statistical Process Control (SPC)</th><th class=\"remove\" " + lDisplay_Remove + "></th></tr>";

                // Closes, in order, the grid table, the pen area div, the details div and the
                // outer div opened at the start.
                HTML += "\n\t\t\t</table>\n\t\t\t</div>\n\t\t\t</div>\n\t\t\t</div>";

                // The result is a body fragment rather than a full page, and it starts with a
                // newline.
                return HTML;
            }
        }
    }
}
