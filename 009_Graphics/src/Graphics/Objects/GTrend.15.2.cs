/*
 * Builds the HTML5 markup for a trend object as one string: an absolutely positioned outer div
 * holding a toolbar of buttons, an empty chart container, and a details area with start, duration,
 * end and cursor timestamp fields above a pen grid that has only a header row. The object's height
 * is divided among these sections, so the chart gets whatever the toolbar, details area and a
 * fixed 52 px reserve leave over. Every element id starts with the object's Name text, and every
 * onclick handler calls a script object or a function named from that same text, so several trends
 * can share one page. TrendDefinitions decides which whole sections are shown, and
 * TrendShownSettings decides which individual buttons and grid columns are shown.
 */
using System;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, Properties.INumberOfDecimals
    {
        #region Html 5
        /// <summary>
        /// Rebuilds the full markup on every read; nothing is cached, so changes to size, location
        /// or settings show up on the next read.
        /// </summary>
        public override string HTMLBodyCode
        {
            get
            {
                // Used as the prefix of every element id and as the name of the client script
                // object the buttons call, so it must be a valid script identifier.
                string ID = Name.Text;
                int ToolBarHeight = 0;
                int TrendDetailsHeight = 0;
                int IllustrationHeight = 0;
                // The timestamp strip has a fixed 55 px height when shown, and that height is also
                // taken out of the pen editor's share below.
                int TimestampAreaHeight = TrendDefinitions.ShowTimestampArea ? 55 : 0;
                int PropertyPenEditorHeight = 0;
                // This is a complete unquoted style attribute, so it can be dropped straight into
                // a tag; it cannot be merged with another style attribute on the same tag.
                string hidden = "style=display:none;";
                string title = GetTooltipValue();
                // The outer div is 15 px narrower than the object, and the chart div below uses a
                // -15px right margin.
                string TrendWidth = ((int)Size._Width - 15).ToString();

                string html = $"\n\t\t\t<div id=\"{ID}\" title=\"{title}\" style=\"position:absolute; top:{(int)Location._Top}px; left:{(int)Location._Left}px; width:{TrendWidth}px; height:{(int)Math.Round((decimal)Size._Height, 0)}px; border:none; border-color:black; margin:0px; z-index:{ZIndex}; background:{Background.GetSelectedColorHexaWithOpacity()};\">";

                // The toolbar is hidden if either the definition or the shown settings turn it
                // off.
                bool hideToolbar = !TrendDefinitions.ShowToolbar || !TrendShownSettings.ShowToolbar;
                // The toolbar takes 10% of the height, e.g. 400 px gives 40 px before clamping.
                if (!hideToolbar) ToolBarHeight = (int)Size._Height * 10 / 100;

                // The pen editor gets 30% of the height minus the timestamp strip, e.g. 400 * 30 /
                // 100 - 55 = 65 px; for heights under about 184 px with the strip shown, the
                // result drops below zero.
                if (TrendDefinitions.ShowPenArea)
                    PropertyPenEditorHeight = (int)Size._Height * 30 / 100 - TimestampAreaHeight;
                // The details div wraps both the timestamp strip and the pen grid, so its height
                // is their sum, e.g. 65 + 55 = 120.
                TrendDetailsHeight = PropertyPenEditorHeight + TimestampAreaHeight;

                // Clamps the toolbar to 10..37 px, so 40 becomes 37; the lower bound of 10 applies
                // whenever TrendDefinitions.ShowToolbar is set, even if TrendShownSettings hides
                // the toolbar.
                if (ToolBarHeight > 37) ToolBarHeight = 37;
                else if (ToolBarHeight < 10 && TrendDefinitions.ShowToolbar) ToolBarHeight = 10;

                // The chart gets the remainder after details, toolbar and 52 px; with 400 px, 120
                // px of details and a 37 px toolbar: 400 - 157 - 52 = 191.
                IllustrationHeight = (int)Math.Round((decimal)Size._Height) - (TrendDetailsHeight + ToolBarHeight) - 52;

                // Hidden sections use visibility rather than display, so they keep occupying their
                // computed height.
                string TimestampVisibility = TrendDefinitions.ShowTimestampArea ? "visibility: visible;" : "visibility: hidden;";
                string Visibility = hideToolbar ? "visibility: hidden;" : "visibility: visible;";
                string PenAreaVisibility = TrendDefinitions.ShowPenArea ? "visibility: visible;" : "visibility: hidden;";

                // The button shows the mode it switches to: the single-scale icon and tooltip
                // while multiple scales are active, and the reverse otherwise.
                string Scales = TrendDefinitions.ShowMultipleScales ? "htmlImages/SingleScale.png" : "htmlImages/MultiScales.png";
                string ShowScaleTooltip = TrendDefinitions.ShowMultipleScales
                    ? Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Menu_SingleScale
                    : Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Menu_MultipleScales;

                // The toolbar keeps its computed height even when hidden, and that height is
                // already taken out of IllustrationHeight.
                html += $"\n\t\t\t<div id=\"{ID}_ToolBar\" style=\"position:relative;width:100%;height:{ToolBarHeight}px;overflow:visible;margin-left:10px;margin-bottom:7px;{Visibility}\" >";
                // Play starts out disabled while Pause does not; both call the same playPause
                // handler and differ only in its boolean argument.
                html += $"\n\t\t\t\t<table class=\"trendTools\">\n\t\t\t\t\t<tr>\n\t\t\t\t\t\t<td {(TrendShownSettings.ShowPlay.Value ? "" : hidden)}><button id=\"{ID}_Play\" type=\"button\" onclick=\"{ID}.playPause(false)\"";
                html += $" class=\"trendTools\" style=\"width: 30px; height: 30px; background-image:url({ParentDocument.WebRelativePath}htmlImages/play.png);background-size:contain;\" disabled=\"disabled\"";
                html += $" title=\"{Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Menu_Play}\"></button></td>";
                html += $"\n\t\t\t\t\t\t<td {(TrendShownSettings.ShowPause.Value ? "" : hidden)}><button id=\"{ID}_Pause\" type=\"button\" onclick=\"{ID}.playPause(true)\"";
                html += $" class=\"trendTools\" style=\"width: 30px; height: 30px; background-image:url({ParentDocument.WebRelativePath}htmlImages/pause.png);background-size:contain;\"";
                html += $" title=\"{Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Menu_Pause}\"></button></td>";
                html += $"\n\t\t\t\t\t\t<td {(TrendShownSettings.ShowAddPen.Value ? "" : hidden)}><button id=\"{ID}_addPen\" type=\"button\" onclick=\"{ID}.idPlotter()\" class=\"trendTools\" style=\"width: 30px; height: 30px; background-image:url({ParentDocument.WebRelativePath}htmlImages/Add_Pen.png);background-size:contain;\"";
                html += $" title=\"{Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Menu_AddPen}\"></button></td>";
                // Unlike the other buttons, this one calls a global function named from the id
                // instead of a method on the id's script object, since it also has to swap the
                // icon.
                html += $"\n\t\t\t\t\t\t<td {(TrendShownSettings.ShowSingleMultiScale.Value ? "" : hidden)}><button id=\"{ID}_showYAxis\" type=\"button\" onclick=\"{ID}_ChangeScaleIcon();\" class=\"trendTools\" style=\"width: 30px; height: 30px; background-image:url({ParentDocument.WebRelativePath}{Scales});background-size:contain;\" title=\"{ShowScaleTooltip}\" ></button></td>";
                html += $"\n\t\t\t\t\t\t<td {(TrendShownSettings.ShowAdjustScale.Value ? "" : hidden)}><button id=\"{ID}_autoScale\" type=\"button\" onclick=\"{ID}.autoScale();\" class=\"trendTools\" style=\"width: 30px; height: 30px; background-image:url({ParentDocument.WebRelativePath}htmlImages/auto_scale.ico);background-size:contain;\"";
                html += $" title=\"{Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Menu_AutoScale}\"></button></td>";
                html += $"\n\t\t\t\t\t\t<td {(TrendShownSettings.ShowPensDatagrid.Value ? "" : hidden)}><button id=\"{ID}_showDetails\" type=\"button\" onclick=\"{ID}.showDetails();\" class=\"trendTools\" style=\"width: 30px; height: 30px; background-image:url({ParentDocument.WebRelativePath}htmlImages/collapse.png);background-size:contain;\"";
                html += $" title=\"{Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_Show_DataGrid_Pens}\"></button></td>";
                html += $"\n\t\t\t\t\t\t<td {(TrendShownSettings.ShowZoomPositive.Value ? "" : hidden)}><button id=\"{ID}_zoomIn\" type=\"button\" onclick=\"{ID}.zoomIn();\" class=\"trendTools\" style=\"width: 30px; height: 30px; background-image:url({ParentDocument.WebRelativePath}htmlImages/zoom_in.png);background-size:contain;\" title=\"{Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_ZoomIn}\"></button></td>";
                html += $"\n\t\t\t\t\t\t<td {(TrendShownSettings.ShowZoomNegative.Value ? "" : hidden)}><button id=\"{ID}_zoomOut\" type=\"button\" onclick=\"{ID}.zoomOut();\" class=\"trendTools\" style=\"width: 30px; height: 30px; background-image:url({ParentDocument.WebRelativePath}htmlImages/zoom_out.png);background-size:contain;\" title=\"{Microsoft.Research.DynamicDataDisplay.Internationalization.StringTable.Trend_ZoomOut}\"></button></td>";

                // Both the header cell and the input cell get the same style string, so the label
                // and the picker are shown or hidden together.
                string CursorColorStyle = TrendShownSettings.ShowCursorColor.Value ? "" : hidden;
                // The pick-a-color class and the initial value of 000 are what a client-side color
                // picker attaches to; changes are passed to changeCursorColor.
                html += $"\n\t\t\t\t\t\t<th {CursorColorStyle}>Cursor Color</th>\n\t\t\t\t\t\t<td {CursorColorStyle}><input id=\"{ID}_CursorColor\" type=\"text\" onchange=\"{ID}.changeCursorColor();\" value=\"000\" class=\"pick-a-color\" style=\"width:50px;background:white;\"></td>";
                html += "\n\t\t\t\t\t</tr>";
                html += "\n\t\t\t\t</table>\n\t\t\t</div>";

                // The chart div is left empty for client script to draw into, located by its
                // _Chart id suffix.
                html += $"\n\t\t\t<div id=\"{ID}_Chart\" style=\"position:relative;height:{IllustrationHeight}px;margin-right:-15px;margin-top:-2px;\"></div>";
                // This div stays open until the final closing tags, so it encloses both the
                // timestamp strip and the pen grid.
                html += $"\n\t\t\t<div id=\"{ID}_Details\" style=\"width:100%;height:{TrendDetailsHeight}px;\">";

                // The strip's visibility is set on this inner div, which keeps the fixed 55 px
                // from TimestampAreaHeight whether shown or not.
                html += $"\n\t\t\t<div style=\"position:relative;width:100%;height:{TimestampAreaHeight}px;{TimestampVisibility}overflow-x:hidden;overflow-y:hidden;\">";
                // The empty 50% header cells on both sides centre the four date and duration
                // fields across the width.
                html += "\n\t\t\t<table style=\"width:100%;text-align:center; vertical-align:middle;\"><tr><th style=\"width:50%;\"></th>";
                html += "\n\t\t\t<th><span style='height:20px;vertical-align:middle;display:inline-block;'>Start Date</span>";
                // The input-append date wrapper with its add-on icon spans is the structure a
                // date-time picker script binds to through the _StartDate id; the end date below
                // uses the same structure.
                html += $"\n\t\t\t<div id=\"{ID}_StartDate\" class=\"input-append date\">";
                html += $"\n\t\t\t<input type=\"text\" id=\"{ID}_StartDateText\" style='text-align:center; width:170px; height:30px; background:white;'>";
                html += "\n\t\t\t<span class=\"add-on\">\n\t\t\t<i data-time-icon=\"icon-time\" data-date-icon=\"icon-calendar\"></i>\n\t\t\t</span></div></th>";
                html += "\n\t\t\t<th><span style='height:20px;vertical-align:middle;display:inline-block;'>Duration</span>";
                html += $"\n\t\t\t<div id='{ID}_Duration' class=\"input-append date\" style='margin-left:2px;margin-right:2px;'>";
                html += $"\n\t\t\t<input type='text' id=\"{ID}_StartDateDuration\" mw=25 style=\"text-align:center; width:80px; height:30px; background:white;\" value=\"\">";
                html += "\n\t\t\t</div></th>";
                html += "\n\t\t\t<th><span style='height:20px;vertical-align:middle;display:inline-block;'>End Date</span>";
                html += $"\n\t\t\t<div id=\"{ID}_EndDate\" class=\"input-append date\">";
                html += $"\n\t\t\t<input type=\"text\" id=\"{ID}_EndDateText\" style='text-align:center; width:170px; height:30px; background:white;'>";
                html += "\n\t\t\t<span class=\"add-on\">\n\t\t\t<i data-time-icon=\"icon-time\" data-date-icon=\"icon-calendar\"></i>\n\t\t\t</span></div></th>";
                // The cursor label has its own id, unlike the other labels, so script can reach it
                // separately.
                html += $"\n\t\t\t<th><span id=\"{ID}_LabelCursorTimestamp\" style='height:20px;vertical-align:middle;display:inline-block;'>Cursor (Timestamp)</span>";
                html += $"\n\t\t\t<div id='{ID}_CursorTimestamp' class=\"input-append date\" style='margin-left:2px;'>";
                html += $"\n\t\t\t<input type='text' id=\"{ID}_DateCursorTimestamp\" mw=25 style=\"text-align:center; width:170px; height:30px; background:white;\" value=\"\">";
                html += "\n\t\t\t</div></th><th style=\"width:50%;\"></th></tr>\n\t\t\t</table></div>";

                // Uses the pen editor height alone, not TrendDetailsHeight, since the timestamp
                // strip's 55 px sits above it inside the same details div.
                string GridHeightStyle = "height: " + PropertyPenEditorHeight.ToString() + "px;";
                // The grid is given only its header row here; overflow:auto lets rows added later
                // scroll within the fixed height.
                html += $"\n\t\t\t<div style=\"{GridHeightStyle}overflow:auto;{PenAreaVisibility}\">\n\t\t\t<table class=\"gridtable\" id=\"{ID}_Grid\" border=\"1\" >";
                html += $"\n\t\t\t<tr><th class=\"tag\" {(TrendShownSettings.ShowTag.Value ? "" : hidden)}> Tag</th><th class=\"desc\" {(TrendShownSettings.ShowDescription.Value ? "" : hidden)}> Description</th><th class=\"sample\" {(TrendShownSettings.ShowSample.Value ? "" : hidden)}>Sample</th><th class=\"lstyle\" {(TrendShownSettings.ShowLineStyle.Value ? "" : hidden)}>Line Style</th>";
                html += $"\n\t\t\t<th class=\"thick\" {(TrendShownSettings.ShowThickness.Value ? "" : hidden)}>Thickness</th><th class=\"pencolor\" {(TrendShownSettings.ShowPenColor.Value ? "" : hidden)}>Pen Color</th><th class=\"interpol\" {(TrendShownSettings.ShowInterpolated.Value ? "" : hidden)}>Interpol</th>";
                html += $"\n\t\t\t<th class=\"min\" {(TrendShownSettings.ShowMin.Value ? "" : hidden)}>Min</th><th class=\"cursorValue\" {(TrendShownSettings.ShowCursorValue.Value ? "" : hidden)}>Cursor Value</th><th class=\"tagValue\" {(TrendShownSettings.ShowTagValue.Value ? "" : hidden)}>Tag Value</th>";
                html += $"\n\t\t\t<th class=\"max\" {(TrendShownSettings.ShowMax.Value ? "" : hidden)}>Max</th><th class=\"resetScales\" {(TrendShownSettings.ShowReset.Value ? "" : hidden)}>Reset</th>";
                // The SPC header builds its own style attribute instead of using hidden, because
                // it also needs min-width and a tag can carry only one style attribute.
                html += $"\n\t\t\t<th class=\"marker\" {(TrendShownSettings.ShowMarker.Value ? "" : hidden)}>Marker</th><th class=\"legend\" {(TrendShownSettings.ShowShowLegend.Value ? "" : hidden)}>Legend</th><th class=\"hidePen\" {(TrendShownSettings.ShowHide.Value ? "" : hidden)}>Hide</th><th class=\"spc\" style='{(TrendShownSettings.ShowSPC.Value ? "" : "display:none;")}min-width:460px'>Statistical Process Control (SPC)</th><th class=\"remove\" {(TrendShownSettings.ShowRemove.Value ? "" : hidden)}></th></tr>";
                // Closes the grid table, the grid div, the details div opened at _Details, and the
                // outer object div.
                html += "\n\t\t\t</table>\n\t\t\t</div>\n\t\t\t</div>\n\t\t\t</div>";
                return html;
            }
        }
        #endregion
    }
}
