/*
 * Builds the HTML for a trend chart object as one string: an absolutely positioned outer div
 * holding a toolbar of buttons, a small CSS block for those buttons, an empty chart div, and a
 * details div with date and cursor inputs above a pen grid header. All vertical sizes come from
 * Size._Height: the toolbar takes about 10%, the details area 40%, and the chart whatever is left
 * after a fixed 52px allowance. Toolbar buttons and grid columns whose TrendShownSettings flag is
 * off are still written, only hidden with display:none, so every element id derived from Id is
 * present. The onclick handlers call methods such as playPause or zoomIn on a page object named by
 * Id, so the page script has to provide an object under that name.
 */
using System;
using System.Text;
using ConfigSuite;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, Objects.Properties.INumberOfDecimals
    {
        #region HTML Bodcode

        /// <summary>
        /// Rebuilds the whole markup on each read from the current size, location, colours and
        /// settings, with nothing cached between reads.
        /// </summary>
        public override string HTMLBodyCode
        {
            get
            {
                // Declare et assign des variables statics
                String Id = Name.Text;
                // The timestamp row gets a fixed 55px when enabled and no space at all otherwise.
                int timestampAreaHeight = TrendDefinitions.ShowTimestampArea ? 55 : 0;
                string fontColor = FontColor.GetSelectedColorHexaWithOpacity(null, null, default(int?));
                string tooltipValue = GetTooltipValue();
                // The toolbar is shown only when both TrendDefinitions and TrendShownSettings
                // enable it.
                bool showToolbar = TrendDefinitions.ShowToolbar && TrendShownSettings.ShowToolbar;
                // Integer arithmetic that multiplies before dividing, e.g. a height of 300 gives
                // 10 * 300 / 100 = 30px.
                int toolbarHeight = showToolbar ? 10 * (int)Size._Height / 100 : 0;

                // Declare et assign des variables dynamics
                int TitleHeight = (int)Size._Height * 40 / 100 - timestampAreaHeight;
                // Adding the timestamp height back makes penAreaTop always 40% of the height, e.g.
                // 300 gives 120 whether or not the timestamp row is shown, and TitleHeight is
                // whatever part of that the pen grid keeps.
                int penAreaTop = TitleHeight + timestampAreaHeight;

                // Clamps the toolbar to 10..37px, e.g. a height of 500 gives 50 and becomes 37.
                if (toolbarHeight > 37)
                {
                    toolbarHeight = 37;
                }
                else if (toolbarHeight < 10 && (TrendDefinitions.ShowToolbar))
                {
                    // The lower bound looks only at TrendDefinitions, so a toolbar hidden by
                    // TrendShownSettings alone still keeps 10px of space (hidden through
                    // visibility) instead of 0.
                    toolbarHeight = 10;
                }

                // The chart gets the remainder, e.g. a height of 300 with toolbar and timestamp
                // row gives 300 - (120 + 30) - 52 = 98px, and a height of 500 gives 500 - (200 +
                // 37) - 52 = 211px.
                int graphHeight = (int)Math.Round((decimal)Size._Height) - (penAreaTop + toolbarHeight) - 52;
                // visibility:hidden is used rather than display:none, so a hidden timestamp row or
                // toolbar still occupies its computed height in the layout.
                string visibilityTimestamp = TrendDefinitions.ShowTimestampArea ? "visibility: visible;" : "visibility: hidden;";
                string visibility = showToolbar ? "visibility: visible;" : "visibility: hidden;";
                string penAreaVisibility = "visibility: visible;";

                StringBuilder sb = new StringBuilder();

                #region mainDiv

                // Outer container positioned from Location, 15px narrower than Size._Width and
                // with its height rounded to whole pixels; the chart div below uses
                // margin-right:-15px to reach back over that gap. tooltipValue is inserted into
                // the title attribute as it is.
                sb.Append("\n\t\t\t<div id=\"" + Id + "\" title=\"" + tooltipValue + "\" style=\"position:absolute; top:" + ((int)Location._Top).ToString() + "px; left:" + ((int)Location._Left).ToString() + "px; width:" + ((int)Size._Width - 15).ToString() + "px; height:" + ((int)Math.Round((decimal)Size._Height, 0)).ToString() + "px; border:none; border-color:black; margin:0px; z-index:" + ZIndex.ToString() + "; background:" + Background.GetSelectedColorHexaWithOpacity(null, null, default(int?)) + ";\">");
                #endregion

                #region div toolbar

                // Toolbar strip whose height is the clamped toolbarHeight and whose visibility
                // follows showToolbar.
                sb.Append("\n\t\t\t<div id=\"" + Id + "_ToolBar\" style=\"position:relative;width:100%;height:" + toolbarHeight.ToString() + "px;overflow:visible;padding-left:8px;padding-bottom:5px;margin-left:2px;margin-bottom:2px;background-color: lightgrey;" + visibility + "\" >");

                // Each button cell is hidden with display:none when its flag is off. Play starts
                // disabled while Pause starts enabled, and both call playPause, with false for
                // Play and true for Pause.
                sb.Append("\n\t\t\t\t<table class=\"trendTools\">\n\t\t\t\t\t<tr>\n\t\t\t\t\t\t<td " + ((TrendShownSettings.ShowPlay.Value) ? "" : "style=display:none;") + "><button id=\"" + Id + "_Play\" type=\"button\" onclick=\"" + Id + ".playPause(false)\"");
                sb.Append(" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/play.png);\" disabled=\"disabled\"");
                sb.Append(" title=\"" + Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Menu_Play + "\"></button></td>");

                sb.Append("\n\t\t\t\t\t\t<td " + ((TrendShownSettings.ShowPause.Value) ? "" : "style=display:none;") + "><button id=\"" + Id + "_Pause\" type=\"button\" onclick=\"" + Id + ".playPause(true)\"");
                sb.Append(" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/pause.png);background-size:contain;\"");
                sb.Append(" title=\"" + Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Menu_Pause + "\"></button></td>");

                // The add-pen button passes the current refreshTime value as the argument to
                // idPlotter.
                sb.Append("\n\t\t\t\t\t\t<td " + ((TrendShownSettings.ShowAddPen.Value) ? "" : "style=display:none;") + "><button id=\"" + Id + "_addPen\" type=\"button\" onclick=\"" + Id + ".idPlotter(" + refreshTime.Value.ToString() + ")\" trend-id=\"" + Id + "\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/Add_Pen.png);;\"");
                sb.Append(" title=\"" + Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Menu_AddPen + "\"></button></td>");

                // Icon and title show the mode the button switches to: with multiple scales on, it
                // shows the single-scale image and title, and the other way round.
                sb.Append("\n\t\t\t\t\t\t<td " + ((TrendShownSettings.ShowSingleMultiScale.Value) ? "" : "style=display:none;") + "><button id=\"" + Id + "_showYAxis\" type=\"button\" onclick=\"" + Id + ".showYAxis();\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + (TrendDefinitions.ShowMultipleScales ? "htmlImages/SingleScale.png" : "htmlImages/MultiScales.png") + ");;\" title=\"" + (TrendDefinitions.ShowMultipleScales ? ConfigSuite.Internationalization.StringTable.Trend_Menu_SingleScale : ConfigSuite.Internationalization.StringTable.Trend_Menu_MultipleScales) + "\" ></button></td>");

                sb.Append("\n\t\t\t\t\t\t<td " + ((TrendShownSettings.ShowAdjustScale.Value) ? "" : "style=display:none;") + "><button id=\"" + Id + "_autoScale\" type=\"button\" onclick=\"" + Id + ".autoScale();\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/auto_scale.ico);;\"");
                sb.Append(" title=\"" + Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Menu_AutoScale + "\"></button></td>");

                sb.Append("\n\t\t\t\t\t\t<td " + ((TrendShownSettings.ShowFitToNow.Value) ? "" : "style=display:none;") + "><button id=\"" + Id + "_fitToNow\" type=\"button\" onclick=\"" + Id + ".fitToNow()\"");
                sb.Append(" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/FitToNow.png);;\"");
                sb.Append(" title=\"" + ConfigSuite.Internationalization.StringTable.Trend_Menu_FitToNow + "\"></button></td>");

                // Toggles the pen details grid through showDetails.
                sb.Append("\n\t\t\t\t\t\t<td " + ((TrendShownSettings.ShowPensDatagrid.Value) ? "" : "style=display:none;") + "><button id=\"" + Id + "_showDetails\" type=\"button\" onclick=\"" + Id + ".showDetails();\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/collapse.png);;\"");
                sb.Append(" title=\"" + Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Show_DataGrid_Pens + "\"></button></td>");

                // swapimage holds an alternate background image; here it is the same image the
                // button starts with.
                sb.Append("\n\t\t\t\t\t\t<td " + ((TrendShownSettings.ShowTooltipButton.Value) ? "" : "style=display:none;") + "><button id=\"" + Id + "_showTooltip\" type=\"button\" swapimage=\"url(" + ParentDocument.WebRelativePath + "htmlImages/icons8-info-popup-96.png)\" onclick=\"" + Id + ".toggleTooltip();\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/icons8-info-popup-96.png);;\"");
                sb.Append(" title=\"" + ConfigSuite.Internationalization.StringTable.Trend_ShowTooltip + "\"></button></td>");

                // Starts with the forbidden resize icon, and swapimage holds the plain resize
                // icon.
                sb.Append("\n\t\t\t\t\t\t<td " + ((TrendShownSettings.ShowLockYAxis.Value) ? "" : "style=display:none;") + "><button id=\"" + Id + "_lockYAxis\" type=\"button\" swapimage=\"url(" + ParentDocument.WebRelativePath + "htmlImages/icons8-resize-vertical-96.png)\" onclick=\"" + Id + ".lockYAxis();\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/forbidden-icons8-resize-vertical-96.png);;\"");
                sb.Append(" title=\"" + ConfigSuite.Internationalization.StringTable.Trend_ShowLockYAxis + "\"></button></td>");

                sb.Append("\n\t\t\t\t\t\t<td " + ((TrendShownSettings.ShowZoomPositive.Value) ? "" : "style=display:none;") + "><button id=\"" + Id + "_zoomIn\" type=\"button\" onclick=\"" + Id + ".zoomIn();\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/zoom_in.png);;\" title=\"" + Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_ZoomIn + "\"></button></td>");
                sb.Append("\n\t\t\t\t\t\t<td " + ((TrendShownSettings.ShowZoomNegative.Value) ? "" : "style=display:none;") + "><button id=\"" + Id + "_zoomOut\" type=\"button\" onclick=\"" + Id + ".zoomOut();\" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/zoom_out.png);;\" title=\"" + Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_ZoomOut + "\"></button></td>");

                sb.Append("\n\t\t\t\t\t\t<td " + ((TrendShownSettings.ShowExportToCsv.Value) ? "" : "style=display:none;") + "><button id=\"" + Id + "_exportToCsv\" type=\"button\" onclick=\"" + Id + ".exportToCsv()\"");
                sb.Append(" class=\"trendTools\" style=\"width: 25px; height: 25px; background-image:url(" + ParentDocument.WebRelativePath + "htmlImages/ExportToCsv.png);;\"");
                sb.Append(" title=\"" + ConfigSuite.Internationalization.StringTable.Trend_Menu_ExportToCsv + "\"></button></td>");

                // One style string is shared by the header cell and the input cell, so the label
                // and the colour field are always shown or hidden together.
                string cursorColorDisplay = (TrendShownSettings.ShowCursorColor.Value) ? "" : "style=display:none;";
                // The colour input starts with the value 000, uses the pick-a-color class and
                // calls changeCursorColor when it changes.
                sb.Append("\n\t\t\t\t\t\t<th style=\"min-width: 80px; text-align: left; vertical-align: center; font-size: 12px;\"" + cursorColorDisplay + ">Cursor Color</th>\n\t\t\t\t\t\t<td " + cursorColorDisplay + "><input id=\"" + Id + "_CursorColor\" type=\"text\" onchange=\"" + Id + ".changeCursorColor();\" value=\"000\" class=\"pick-a-color\" style=\"width:50px;background:white;\"></td>");

                sb.Append("\n\t\t\t\t\t</tr>");
                // Closes the single toolbar row, its table and the toolbar div.
                sb.Append("\n\t\t\t\t</table>\n\t\t\t</div>");
                #endregion

                #region Css

                // The style block is written inside the outer div. Its selectors match buttons
                // inside elements with the trendTools class, which is the toolbar table above.
                sb.Append("\n\t\t\t\t\t<style>");
                sb.Append("\n\t\t\t\t\t\t.trendTools button {");
                sb.Append("\n\t\t\t\t\t\t\tmargin: 0;");
                sb.Append("\n\t\t\t\t\t\t\tpadding: 0;");
                sb.Append("\n\t\t\t\t\t\t\tmargin-right: 5px;");
                sb.Append("\n\t\t\t\t\t\t\tbackground-size: contain;");
                sb.Append("\n\t\t\t\t\t\t\tbackground-color: transparent;");
                sb.Append("\n\t\t\t\t\t\t\tborder: none;");
                sb.Append("\n\t\t\t\t\t\t\toutline: none;");
                sb.Append("\n\t\t\t\t\t\t}");
                // Enabled buttons keep full opacity and no filter.
                sb.Append("\n\t\t\t\t\t\t.trendTools button:enabled {");
                sb.Append("\n\t\t\t\t\t\t\topacity: 1;");
                sb.Append("\n\t\t\t\t\t\t\tfilter: none;");
                sb.Append("\n\t\t\t\t\t\t\tcursor: default;");
                sb.Append("\n\t\t\t\t\t\t\tbackground-color: transparent;");
                sb.Append("\n\t\t\t\t\t\t\tborder-color: transparent;");
                sb.Append("\n\t\t\t\t\t\t}");
                sb.Append("\n\t\t\t\t\t</style>");
                #endregion

                #region div trend, details, timestamp area

                // Div graph
                sb.Append("\n\t\t\t<div id=\"" + Id + "_Chart\" style=\"position:relative;height:" + graphHeight.ToString() + "px;margin-right:-15px;margin-top:-2px;\"></div>");

                // The details div is penAreaTop high, which is exactly the timestamp row
                // (timestampAreaHeight) plus the pen area (TitleHeight) it contains.
                sb.Append("\n\t\t\t<div id=\"" + Id + "_Details\" style=\"width:100%;height:" + penAreaTop.ToString() + "px;\">");

                // Timestamp row with its height set to timestampAreaHeight, so it takes 0px and is
                // hidden when the row is disabled.
                sb.Append("\n\t\t\t<div style=\"position:relative;width:100%;height:" + timestampAreaHeight.ToString() + "px;" + visibilityTimestamp + "overflow-x:hidden;overflow-y:hidden;\">");
                // Empty 50% header cells at both ends push the four input groups into the middle
                // of the row.
                sb.Append("\n\t\t\t<table style=\"width:100%;text-align:center; vertical-align:middle;\"><tr><th style=\"width:50%;\"></th>");

                // Start date picker; the label uses the object's font colour and the text box is
                // found by the _StartDateText id.
                sb.Append("\n\t\t\t<th><span style='height:20px;vertical-align:middle;display:inline-block;color:" + fontColor + ";'>Start Date</span>");
                sb.Append("\n\t\t\t<div id=\"" + Id + "_StartDate\" class=\"input-append date\">");
                sb.Append("\n\t\t\t<input type=\"text\" id=\"" + Id + "_StartDateText\" style='text-align:center; width:170px; height:30px; background:white;'>");
                sb.Append("\n\t\t\t<span class=\"add-on\">\n\t\t\t<i data-time-icon=\"icon-time\" data-date-icon=\"icon-calendar\"></i>\n\t\t\t</span></div></th>");

                // Duration box between the two date pickers, starting empty.
                sb.Append("\n\t\t\t<th><span style='height:20px;vertical-align:middle;display:inline-block;color:" + fontColor + ";'>Duration</span>");
                sb.Append("\n\t\t\t<div id='" + Id + "_Duration' class=\"input-append date\" style='margin-left:2px;margin-right:2px;'>");
                sb.Append("\n\t\t\t<input type='text' id=\"" + Id + "_StartDateDuration\" mw=25 style=\"text-align:center; width:80px; height:30px; background:white;\" value=\"\">");
                sb.Append("\n\t\t\t</div></th>");

                // End date picker, built the same way as the start date.
                sb.Append("\n\t\t\t<th><span style='height:20px;vertical-align:middle;display:inline-block;color:" + fontColor + ";'>End Date</span>");
                sb.Append("\n\t\t\t<div id=\"" + Id + "_EndDate\" class=\"input-append date\">");
                sb.Append("\n\t\t\t<input type=\"text\" id=\"" + Id + "_EndDateText\" style='text-align:center; width:170px; height:30px; background:white;'>");
                sb.Append("\n\t\t\t<span class=\"add-on\">\n\t\t\t<i data-time-icon=\"icon-time\" data-date-icon=\"icon-calendar\"></i>\n\t\t\t</span></div></th>");

                // Cursor timestamp field; its label has its own id, _LabelCursorTimestamp.
                sb.Append("\n\t\t\t<th><span id=\"" + Id + "_LabelCursorTimestamp\" style='height:20px;vertical-align:middle;display:inline-block;color:" + fontColor + ";'>Cursor (Timestamp)</span>");
                sb.Append("\n\t\t\t<div id='" + Id + "_CursorTimestamp' class=\"input-append date\" style='margin-left:2px;'>");
                sb.Append("\n\t\t\t<input type='text' id=\"" + Id + "_DateCursorTimestamp\" mw=25 style=\"text-align:center; width:170px; height:30px; background:white;\" value=\"\">");
                // Closes the last header cell, the row, the table and the timestamp div.
                sb.Append("\n\t\t\t</div></th><th style=\"width:50%;\"></th></tr>\n\t\t\t</table></div>");
                #endregion

                #region div penArea

                // Opens a style attribute without closing its quote. Each header below appends an
                // optional display:none and then the closing quote itself.
                string headerStyle = "style= \"border: 1px solid #2196F3; background-color: transparent;";

                // Pen area div, TitleHeight high and scrollable, removed from the layout with
                // display:none when ShowPenArea is off. Its id uses Name.Text, which is the same
                // value as Id.
                sb.Append("\n\t\t\t<div id=\"" + Name.Text + "_PenArea\" style=\"" + "height: " + TitleHeight.ToString() + "px;" + "overflow:auto;" + "display:" + (TrendDefinitions.ShowPenArea ? "block" : "none") + ";" + penAreaVisibility + "\">\n\t\t\t<table class=\"gridtable\" id=\"" + Id + "_Grid\" border=\"1\" >");

                // Sample and later Legend write out the same style text as headerStyle instead of
                // using the variable. Each header's class names its column.
                sb.Append("\n\t\t\t<tr><th class=\"tag\" " + headerStyle + ((TrendShownSettings.ShowTag.Value) ? "" : "display:none") + "\"" + "> Tag</th><th class=\"desc\" " + headerStyle + ((TrendShownSettings.ShowDescription.Value) ? "" : "display:none") + "\"" + "> Description</th><th class=\"sample\" " + "style=\"border: 1px solid #2196F3; background-color: transparent;" + ((TrendShownSettings.ShowSample.Value) ? "" : "display:none;") + "\"" + ">Sample</th><th class=\"lstyle\" " + headerStyle + ((TrendShownSettings.ShowLineStyle.Value) ? "" : "display:none;") + "\"" + ">Line Style</th>");
                sb.Append("\n\t\t\t<th class=\"thick\" " + headerStyle + ((TrendShownSettings.ShowThickness.Value) ? "" : "display:none;") + "\"" + ">Thickness</th><th class=\"pencolor\" " + headerStyle + ((TrendShownSettings.ShowPenColor.Value) ? "" : "display:none;") + "\"" + ">Pen Color</th><th class=\"interpol\" " + headerStyle + ((TrendShownSettings.ShowInterpolated.Value) ? "" : "display:none;") + "\"" + ">Interpol</th>");
                sb.Append("\n\t\t\t<th class=\"min\" " + headerStyle + ((TrendShownSettings.ShowMin.Value) ? "" : "display:none;") + "\"" + ">Min</th><th class=\"cursorValue\" " + headerStyle + ((TrendShownSettings.ShowCursorValue.Value) ? "" : "display:none;") + "\"" + ">Cursor Value</th><th class=\"tagValue\" " + headerStyle + ((TrendShownSettings.ShowTagValue.Value) ? "" : "display:none;") + "\"" + ">Tag Value</th>");
                sb.Append("\n\t\t\t<th class=\"max\" " + headerStyle + ((TrendShownSettings.ShowMax.Value) ? "" : "display:none;") + "\"" + ">Max</th><th class=\"resetScales\" " + headerStyle + ((TrendShownSettings.ShowReset.Value) ? "" : "display:none;") + "\"" + ">Reset</th>");
                // The SPC header also gets a 460px minimum width, and the remove column has an
                // empty header.
                sb.Append("\n\t\t\t<th class=\"marker\" " + headerStyle + ((TrendShownSettings.ShowMarker.Value) ? "" : "display:none;") + "\"" + ">Marker</th><th class=\"legend\" " + "style=  \"border: 1px solid #2196F3; background-color: transparent;" + ((TrendShownSettings.ShowShowLegend.Value) ? "" : "display:none;") + "\"" + ">Legend</th><th class=\"hidePen\" " + headerStyle + ((TrendShownSettings.ShowHide.Value) ? "" : "display:none;") + "\"" + ">Hide</th><th class=\"spc\" " + headerStyle + "min-width:460px;" + ((TrendShownSettings.ShowSPC.Value) ? "" : "display:none;") + "\"" + ">Statistical Process Control (SPC)</th><th class=\"remove\" " + headerStyle + ((TrendShownSettings.ShowRemove.Value) ? "" : "display:none;") + "\"" + "></th></tr>");
                #endregion

                // Closes, in order, the grid table, the pen area div, the details div and the
                // outer div opened at the start.
                sb.Append("\n\t\t\t</table>\n\t\t\t</div>\n\t\t\t</div>\n\t\t\t</div>");
                // The grid holds only its header row at this point.
                return sb.ToString();
            }
        }
        #endregion
    }
}
