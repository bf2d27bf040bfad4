/*
 * Builds, on every read, the HTML for a hidden dialog form whose fields describe a trend pen: tag,
 * description, marker, line style, line thickness, interpolation, colour, legend, and a group of
 * SPC options. Labels come from StringTable, the kiosk-mode flag from ProjectSettingsHandler, and
 * the tag field's shape from the class's trendDefinitions field. Nothing is cached, so changes to
 * those inputs show up on the next get.
 */
using System.ComponentModel;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Properties

        /// <summary>
        /// Hidden from property grids by Browsable(false); the getter rebuilds the full string by
        /// concatenation each time it is read.
        /// </summary>
        [Browsable(false)]
        public string HTMLAddPenaPopUp
        {
            get
            {
                string htmlPlotPopUp = "";
                // Indentation prefixes for the emitted markup: nl is a newline plus two tabs, lt
                // adds one tab (three), and tb adds two more (five), so nesting depth shows in the
                // output.
                string nl = "\n\t\t";
                string lt = nl + "\t";
                string tb = lt + "\t\t";

                // The whole form starts with display:none, and the div carries the id dialog-form
                // and a localized title attribute.
                htmlPlotPopUp += nl + "<div id=\"dialog-form\" title='" + StringTable.NewPen_Title + "' style =\"overflow:auto; display:none;\">";
                htmlPlotPopUp += lt + "<table style=\"width:100%; margin-top:5px; margin-left:2px;\">";

                htmlPlotPopUp += lt + "\t<tr>";
                htmlPlotPopUp += tb + "<td><label for=\"tagname\" size=\"1\">" + StringTable.TrendPenaDlg_Tag + "</label></td>";

                // With no trendDefinitions, or with LimitAdditionalPens false, the tag is free
                // text. Otherwise it becomes a drop-down of allowed tags. Both branches keep the
                // id tagname, so whatever reads the form finds it under one id.
                if (trendDefinitions == null || !trendDefinitions.LimitAdditionalPens)
                {
                    // In kiosk mode each text input also gets an onmousedown handler that calls
                    // VirtualKeyboardToPopups with the element's id.
                    htmlPlotPopUp += tb + "<td colspan=\"4\" style=\"vertical-align:center\"><input type=\"text\" name=\"tagname\" id=\"tagname\"" +
                        (ProjectSettingsHandler.KioskMode ? " onmousedown=\"VirtualKeyboardToPopups(tagname)\"" : "") + " style=\"width:180px; height:25px; text-indent:4px; font-size:12px; background-color:#FFFFFF; border-color:darkgray; outline:none; overflow:hidden;\"/></td>";
                }
                else
                {
                    htmlPlotPopUp += tb + "<td colspan=\"4\" style=\"vertical-align:center\"><select name=\"tagname\" id=\"tagname\" style=\"width:180px; height:30px; font-size:12px;\">";
                    // AdditionalPens are listed first and InitialPens after them. Duplicates are
                    // not removed, so a tag in both lists appears twice.
                    foreach (var pena in trendDefinitions.AdditionalPens)
                    {
                        htmlPlotPopUp += "<option value=\"" + pena + "\">" + pena + "</option>";
                    }
                    foreach (var pen in trendDefinitions.InitialPens)
                    {
                        // Every "@" is removed from both value and text, for example "@Tank1"
                        // gives "Tank1" and "A@B" gives "AB".
                        htmlPlotPopUp += "<option value=\"" + pen.Tag.Replace("@", "") + "\">" + pen.Tag.Replace("@", "") + "</option>";
                    }
                    htmlPlotPopUp += "</select></td>";
                }

                htmlPlotPopUp += lt + "\t</tr>";

                htmlPlotPopUp += lt + "\t<tr>";
                htmlPlotPopUp += tb + "<td><label for=\"description\" size=\"1\">" + StringTable.TrendPenaDlg_Description + "</label></td>";

                // The description input starts empty.
                htmlPlotPopUp += tb + "<td colspan=\"4\" style=\"vertical-align:center\"><input type=\"text\" name=\"description\" id=\"description\" value=\"\"" +
                    (ProjectSettingsHandler.KioskMode ? " onmousedown=\"VirtualKeyboardToPopups(description)\"" : "") + " style=\"width:180px; height:25px; text-indent:4px; font-size:12px; background-color:#FFFFFF; border-color:darkgray; outline:none; overflow:hidden;\"/></td>";

                htmlPlotPopUp += lt + "\t</tr>";
                htmlPlotPopUp += lt + "\t<tr>";
                htmlPlotPopUp += tb + "<td><label for=\"marker\" size=\"1\">" + StringTable.TrendPenaDlg_Marker + "</label></td>";

                htmlPlotPopUp += tb + "<td colspan=\"4\" style=\"vertical-align:center\">";
                htmlPlotPopUp += tb + "\t<select name=\"marker\" id=\"marker\" style=\"width:180px; height:30px; font-size:12px;\">";
                // Marker choices are posted as numeric codes 0 to 2. None (0) is first and so is
                // selected by default.
                htmlPlotPopUp += tb + "\t\t<option value=0>None</option>";
                htmlPlotPopUp += tb + "\t\t<option value=1>Circle</option>";
                htmlPlotPopUp += tb + "\t\t<option value=2>Triangle</option>";
                htmlPlotPopUp += tb + "\t</select>";

                htmlPlotPopUp += lt + "\t</tr>";
                htmlPlotPopUp += lt + "\t<tr>";
                htmlPlotPopUp += tb + "<td><label for=\"lstyle\" size=\"1\">" + StringTable.TrendPenaDlg_LineStyle + "</label></td>";

                htmlPlotPopUp += tb + "<td colspan=\"4\" style=\"vertical-align:center\">";
                htmlPlotPopUp += tb + "\t<select name=\"lstyle\" id=\"lstyle\" value=\"\" style=\"width:180px; height:28px; font-size:12px;\">";
                // Line style codes run 0 to 4. The option texts only sketch the dash pattern, so
                // code and text must stay paired if entries are reordered.
                htmlPlotPopUp += tb + "\t\t<option value=0>___</option>";
                htmlPlotPopUp += tb + "\t\t<option value=1>- -</option>";
                htmlPlotPopUp += tb + "\t\t<option value=2>_.</option>";
                htmlPlotPopUp += tb + "\t\t<option value=3>_..</option>";
                htmlPlotPopUp += tb + "\t\t<option value=4>...</option>";
                htmlPlotPopUp += tb + "\t</select>";
                htmlPlotPopUp += tb + "</td>";

                htmlPlotPopUp += lt + "\t</tr>";
                htmlPlotPopUp += lt + "\t<tr>";
                htmlPlotPopUp += tb + "<td style=\"vertical-align:center\"><label for=\"lthick\" size=\"1\">" + StringTable.TrendPenaDlg_LineThickness + "</label></td>";

                // tfStyle ends with "/></td>" and a newline, so it closes both the input and its
                // cell. A line that appends it must not add its own </td>.
                string tfStyle = " style=\"width:50px; height:25px; text-indent:4px; font-size:12px; background-color:#FFFFFF; border-color:darkgray; outline:none; overflow:hidden;\"/></td>\n";
                // Thickness defaults to "1" and is a plain text field, so no numeric check happens
                // in this markup.
                htmlPlotPopUp += tb + "<td><input type=\"text\" name=\"lthick\" id=\"lthick\" value=\"1\"" + (ProjectSettingsHandler.KioskMode ? " onmousedown=\"VirtualKeyboardToPopups(lthick)\"" : "") + tfStyle;

                htmlPlotPopUp += tb + "<td style=\"vertical-align:center\"><label for=\"interpolated\" size=\"1\">" + StringTable.TrendPenaDlg_IsInterpol + "</label></td>";
                // Interpolation is on by default.
                htmlPlotPopUp += tb + "<td><input type=\"checkbox\" name=\"interpolated\" id=\"interpolated\" checked style=\"display:inline-block; margin-top:-5px;\"/></td>";

                htmlPlotPopUp += lt + "\t</tr>";
                htmlPlotPopUp += lt + "\t<tr>";
                htmlPlotPopUp += tb + "<td><label for=\"pencolor\" size=\"1\">" + StringTable.TrendPenaDlg_PenColor + "</label></td>";

                // Colour defaults to "000". Unlike most fields here it has no name attribute, so
                // it can only be found by its id, pencolor.
                htmlPlotPopUp += tb + "<td colspan=\"4\" style=\"vertical-align:center\"><input id=\"pencolor\" type=\"text\" value=\"000\" class=\"pick-a-color\" style=\"width:180px; height:25px\"></td>";

                htmlPlotPopUp += lt + "\t</tr>";
                htmlPlotPopUp += lt + "\t<tr>";
                htmlPlotPopUp += tb + "<td><label for=\"legend\" size=\"1\">" + StringTable.TrendPenaDlg_ShowLegend + "</label></td>";
                // The legend checkbox is checked by default.
                htmlPlotPopUp += tb + "<td><input type=\"checkbox\" name=\"legend\" id=\"legend\" checked style=\"display:inline-block; margin-top:-5px;\"/></td>";

                htmlPlotPopUp += lt + "\t</tr>";

                htmlPlotPopUp += lt + "\t<tr>";

                // The SPC group spans four columns inside a fieldset with its own nested table.
                // Its checkboxes have ids only and start unchecked.
                htmlPlotPopUp += tb + "<td colspan=\"4\">";
                htmlPlotPopUp += tb + "\t<fieldset style=\"margin:0px; margin-top:5px\">";
                htmlPlotPopUp += tb + "\t\t<legend style=\"font-size:16px; margin:0px\">" + StringTable.SPC_Name + ":</legend>";
                htmlPlotPopUp += tb + "\t\t<table style=\"width:100%; margin:0px; margin-top:2px\">";

                htmlPlotPopUp += tb + "\t\t\t<tr>";
                // Min and Max share the first row of the SPC table.
                htmlPlotPopUp += tb + "\t\t\t\t<td style=\"vertical-align:center; margin-bottom:-5px\">"
                    + "<input type='checkbox' id='spcMin' style='display: inline-block;vertical-align: top;'><label style='display: inline-block;margin-right:2px'> "
                    + StringTable.SPC_Min + "</label></input></td>";
                htmlPlotPopUp += tb + "\t\t\t\t<td style=\"vertical-align:center\">"
                    + "<input type='checkbox' id='spcMax' style='display: inline-block;vertical-align: top;'><label style='display: inline-block;margin-right:2px'> "
                    + StringTable.SPC_Max + "</label></input></td>";
                htmlPlotPopUp += tb + "\t\t\t</tr>";

                htmlPlotPopUp += tb + "\t\t\t<tr>";
                // Average, standard deviation and the sigma selector share the second row, so the
                // selector sits next to the standard deviation box.
                htmlPlotPopUp += tb + "\t\t\t\t<td style=\"vertical-align:center\">"
                    + "<input type='checkbox' id='spcAverage' style='display: inline-block;vertical-align: top;'><label style='display: inline-block;margin-right:2px'> "
                    + StringTable.SPC_Average + "</label></input></td>";
                htmlPlotPopUp += tb + "\t\t\t\t<td style=\"vertical-align:center\">"
                    + "<input type='checkbox' id='spcStandardDeviation' style='display: inline-block;vertical-align: top;'><label style='display: inline-block;'> "
                    + StringTable.SPC_StandardDeviation + "</label></input></td>";
                htmlPlotPopUp += tb + "\t\t\t\t<td style=\"vertical-align:center\">";
                // The sigma multiplier values are 1, 2 and 3. The first option (1) is the default
                // when nothing is chosen.
                htmlPlotPopUp += tb + "\t\t\t\t\t<select id='spcStandardDeviationSigmaIndex' style='display: inline-block; width:50px; height:28px; font-size:12px;'>";

                htmlPlotPopUp += tb + "\t\t\t\t\t\t<option value=1>1s</option>";
                htmlPlotPopUp += tb + "\t\t\t\t\t\t<option value=2>2s</option>";
                htmlPlotPopUp += tb + "\t\t\t\t\t\t<option value=3>3s</option>";

                htmlPlotPopUp += tb + "\t\t\t\t\t</select>";
                htmlPlotPopUp += tb + "\t\t\t\t</td>";
                htmlPlotPopUp += tb + "\t\t\t</tr>";
                htmlPlotPopUp += tb + "\t\t</table>";
                htmlPlotPopUp += tb + "\t</fieldset>";
                htmlPlotPopUp += tb + "</td>";

                htmlPlotPopUp += lt + "\t</tr>";
                // Closing tags are appended in reverse order of opening: the outer table, then the
                // dialog div.
                htmlPlotPopUp += lt + "</table>";
                htmlPlotPopUp += nl + "</div>";

                // The returned string starts with a newline, because every fragment is prefixed
                // with nl, lt or tb.
                return htmlPlotPopUp;
            }
        }

        #endregion
    }
}
