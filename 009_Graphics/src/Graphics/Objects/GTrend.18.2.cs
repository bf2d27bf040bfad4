/*
 * Builds, as one HTML string, a hidden dialog form for defining an extra trend pen: tag,
 * description, marker, line style, thickness, interpolation, color, legend visibility and SPC
 * statistic options. The getter reads trendDefinitions and ProjectSettingsHandler.KioskMode on
 * every call, so the markup follows the current pen limits and kiosk setting. Visible labels come
 * from StringTable, while option captions such as None, Circle and the line-style patterns are
 * fixed text. The outer div has the id dialog-form and starts with display:none, so it stays
 * invisible until something on the page reveals it.
 */
using System;
using System.ComponentModel;
using Graphics.Objects.Trend;
using Graphics.Objects.Properties;
using Kernel.Tag;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;

namespace Graphics.Objects
{
    /// <summary>
    /// Trend.
    /// </summary>
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region HTML Trend Script
         /// <summary>
         /// Browsable(false) keeps this generated markup out of designer property grids; it is read
         /// only in code.
         /// </summary>
         [Browsable(false)]
        public string HTMLAddPenaPopUp
        {
            get
            {
                // The whole string is rebuilt by concatenation on every access; nothing is cached
                // between calls.
                string text = "";
                // The three indents only format the output: each begins with a newline, so every
                // fragment starts a new line. indent has two tabs, rowIndent three, and cellIndent
                // five (rowIndent plus two).
                string indent = "\n\t\t";
                string rowIndent = indent + "\t";
                string cellIndent = rowIndent + "\t\t";
                // The title attribute is wrapped in single quotes around the localized
                // NewPen_Title, unlike the double-quoted attributes elsewhere.
                text += indent + "<div id=\"dialog-form\" title='" + StringTable.NewPen_Title + "' style =\"overflow:auto; display:none;\">";
                text += rowIndent + "<table style=\"width:100%; margin-top:5px; margin-left:2px;\">";
                text += rowIndent + "\t<tr>";
                text += cellIndent + "<td><label for=\"tagname\" size=\"1\">" + (StringTable.TrendPenaDlg_Tag) + "</label></td>";

                // Pens drop down menu.
                if (trendDefinitions != null && trendDefinitions.LimitAdditionalPens == true)
                {
                    // With LimitAdditionalPens set, the tag is picked from a fixed list instead of
                    // typed. A null trendDefinitions falls through to the free-text input in the
                    // else branch.
                    text += cellIndent + "<td colspan=\"4\" style=\"vertical-align:center\"><select name=\"tagname\" id=\"tagname\" style=\"width:180px; height:30px; font-size:12px;\">";
                    // AdditionalPens entries are written unchanged as both option value and
                    // visible text.
                    foreach (var penos in trendDefinitions.AdditionalPens)
                    {
                        text += "<option value=\"" + penos + "\">" + (penos) + "</option>";
                    }

                    // Initial pens are listed after the additional ones. Every "@" is stripped
                    // from the tag, so a tag "@A@B" appears as "AB" in both value and text.
                    foreach (Pena pena in trendDefinitions.InitialPens)
                    {
                        text += "<option value=\"" + pena.Tag.Replace("@", "") + "\">" + pena.Tag.Replace("@", "") + "</option>";
                    }

                    // The closing select is appended without an indent, so it lands on the same
                    // line as the last option.
                    text += "</select></td>";
                }
                else
                {
                    // In kiosk mode an onmousedown handler calls VirtualKeyboardToPopups with the
                    // field's id. Otherwise an empty string is inserted and the attribute is
                    // absent. The description and thickness inputs below use the same pattern.
                    text += cellIndent + "<td colspan=\"4\" style=\"vertical-align:center\"><input type=\"text\" name=\"tagname\" id=\"tagname\"" + (ProjectSettingsHandler.KioskMode == false ? "" : " onmousedown=\"VirtualKeyboardToPopups(tagname)\"") + " style=\"width:180px; height:25px; text-indent:4px; font-size:12px; background-color:#FFFFFF; border-color:darkgray; outline:none; overflow:hidden;\"/></td>";
                }

                text += rowIndent + "\t</tr>";
                text += rowIndent + "\t<tr>";
                text += cellIndent + "<td><label for=\"description\" size=\"1\">" + StringTable.TrendPenaDlg_Description + "</label></td>";
                // The description input starts with an empty value.
                text += cellIndent + "<td colspan=\"4\" style=\"vertical-align:center\"><input type=\"text\" name=\"description\" id=\"description\" value=\"\"" + (ProjectSettingsHandler.KioskMode == false ? "" : " onmousedown=\"VirtualKeyboardToPopups(description)\"") + " style=\"width:180px; height:25px; text-indent:4px; font-size:12px; background-color:#FFFFFF; border-color:darkgray; outline:none; overflow:hidden;\"/></td>";
                text += rowIndent + "\t</tr>";
                text += rowIndent + "\t<tr>";
                text += cellIndent + "<td><label for=\"marker\" size=\"1\">" + (StringTable.TrendPenaDlg_Marker) + "</label></td>";
                text += cellIndent + "<td colspan=\"4\" style=\"vertical-align:center\">";
                text += cellIndent + "\t<select name=\"marker\" id=\"marker\" style=\"width:180px; height:30px; font-size:12px;\">";
                // Marker choices carry numeric values 0 to 2, so the form reports a number rather
                // than the caption.
                text += cellIndent + "\t\t<option value=0>None</option>";
                text += cellIndent + "\t\t<option value=1>Circle</option>";
                text += cellIndent + "\t\t<option value=2>Triangle</option>";
                text += cellIndent + "\t</select>";
                text += rowIndent + "\t</tr>";
                text += rowIndent + "\t<tr>";
                text += cellIndent + "<td><label for=\"lstyle\" size=\"1\">" + (StringTable.TrendPenaDlg_LineStyle) + "</label></td>";
                text += cellIndent + "<td colspan=\"4\" style=\"vertical-align:center\">";
                text += cellIndent + "\t<select name=\"lstyle\" id=\"lstyle\" value=\"\" style=\"width:180px; height:28px; font-size:12px;\">";
                // Line style values run from 0 to 4. The captions are text patterns drawn with
                // underscores, dashes and dots.
                text += cellIndent + "\t\t<option value=0>___</option>";
                text += cellIndent + "\t\t<option value=1>- -</option>";
                text += cellIndent + "\t\t<option value=2>_.</option>";
                text += cellIndent + "\t\t<option value=3>_..</option>";
                text += cellIndent + "\t\t<option value=4>...</option>";
                text += cellIndent + "\t</select>";
                text += cellIndent + "</td>";
                text += rowIndent + "\t</tr>";
                text += rowIndent + "\t<tr>";
                text += cellIndent + "<td style=\"vertical-align:center\"><label for=\"lthick\" size=\"1\">" + (StringTable.TrendPenaDlg_LineThickness) + "</label></td>";
                // Thickness is a plain text input defaulting to "1". The trailing "\n" adds an
                // extra line break before the next cell.
                text += cellIndent + "<td><input type=\"text\" name=\"lthick\" id=\"lthick\" value=\"1\"" + (ProjectSettingsHandler.KioskMode == false ? "" : " onmousedown=\"VirtualKeyboardToPopups(lthick)\"") + " style=\"width:50px; height:25px; text-indent:4px; font-size:12px; background-color:#FFFFFF; border-color:darkgray; outline:none; overflow:hidden;\"/></td>\n";
                text += cellIndent + "<td style=\"vertical-align:center\"><label for=\"interpolated\" size=\"1\">" + (StringTable.TrendPenaDlg_IsInterpol) + "</label></td>";
                // Interpolation starts checked, so a new pen defaults to interpolated unless the
                // user clears it.
                text += cellIndent + "<td><input type=\"checkbox\" name=\"interpolated\" id=\"interpolated\" checked style=\"display:inline-block; margin-top:-5px;\"/></td>";
                text += rowIndent + "\t</tr>";
                text += rowIndent + "\t<tr>";
                text += cellIndent + "<td><label for=\"pencolor\" size=\"1\">" + (StringTable.TrendPenaDlg_PenColor) + "</label></td>";
                // The color input starts with the value "000" and carries the pick-a-color class.
                text += cellIndent + "<td colspan=\"4\" style=\"vertical-align:center\"><input id=\"pencolor\" type=\"text\" value=\"000\" class=\"pick-a-color\" style=\"width:180px; height:25px\"></td>";
                text += rowIndent + "\t</tr>";
                text += rowIndent + "\t<tr>";
                text += cellIndent + "<td><label for=\"legend\" size=\"1\">" + (StringTable.TrendPenaDlg_ShowLegend) + "</label></td>";
                // The legend checkbox also starts checked.
                text += cellIndent + "<td><input type=\"checkbox\" name=\"legend\" id=\"legend\" checked style=\"display:inline-block; margin-top:-5px;\"/></td>";
                text += rowIndent + "\t</tr>";
                text += rowIndent + "\t<tr>";
                text += cellIndent + "<td colspan=\"4\">";
                // The SPC options are grouped in a nested fieldset and table inside one cell that
                // spans four columns, captioned with the localized SPC name.
                text += cellIndent + "\t<fieldset style=\"margin:0px; margin-top:5px\">";
                text += cellIndent + "\t\t<legend style=\"font-size:16px; margin:0px\">" + (StringTable.SPC_Name) + ":</legend>";
                text += cellIndent + "\t\t<table style=\"width:100%; margin:0px; margin-top:2px\">";
                text += cellIndent + "\t\t\t<tr>";
                // Each SPC statistic is a checkbox with its own id (spcMin, spcMax, spcAverage,
                // spcStandardDeviation). All start unchecked.
                text += cellIndent + "\t\t\t\t<td style=\"vertical-align:center; margin-bottom:-5px\"><input type='checkbox' id='spcMin' style='display: inline-block;vertical-align: top;'><label style='display: inline-block;margin-right:2px'> " + StringTable.SPC_Min + "</label></input></td>";
                text += cellIndent + "\t\t\t\t<td style=\"vertical-align:center\"><input type='checkbox' id='spcMax' style='display: inline-block;vertical-align: top;'><label style='display: inline-block;margin-right:2px'> " + StringTable.SPC_Max + "</label></input></td>";
                text += cellIndent + "\t\t\t</tr>";
                text += cellIndent + "\t\t\t<tr>";
                text += cellIndent + "\t\t\t\t<td style=\"vertical-align:center\"><input type='checkbox' id='spcAverage' style='display: inline-block;vertical-align: top;'><label style='display: inline-block;margin-right:2px'> " + StringTable.SPC_Average + "</label></input></td>";
                text += cellIndent + "\t\t\t\t<td style=\"vertical-align:center\"><input type='checkbox' id='spcStandardDeviation' style='display: inline-block;vertical-align: top;'><label style='display: inline-block;'> " + StringTable.SPC_StandardDeviation + "</label></input></td>";
                text += cellIndent + "\t\t\t\t<td style=\"vertical-align:center\">";
                // This select sets the sigma multiplier for the standard deviation option, with
                // values 1 to 3.
                text += cellIndent + "\t\t\t\t\t<select id='spcStandardDeviationSigmaIndex' style='display: inline-block; width:50px; height:28px; font-size:12px;'>";
                text += cellIndent + "\t\t\t\t\t\t<option value=1>1s</option>";
                text += cellIndent + "\t\t\t\t\t\t<option value=2>2s</option>";
                text += cellIndent + "\t\t\t\t\t\t<option value=3>3s</option>";
                text += cellIndent + "\t\t\t\t\t</select>";
                text += cellIndent + "\t\t\t\t</td>";
                text += cellIndent + "\t\t\t</tr>";
                text += cellIndent + "\t\t</table>";
                text += cellIndent + "\t</fieldset>";
                text += cellIndent + "</td>";
                text += rowIndent + "\t</tr>";
                // The inner form table and the outer dialog div are closed last, so the returned
                // string is one self-contained dialog block.
                text += rowIndent + "</table>";
                text += indent + "</div>";
                return text;
            }
        }
        #endregion
    }
}
