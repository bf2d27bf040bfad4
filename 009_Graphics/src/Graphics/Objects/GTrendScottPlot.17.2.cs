/*
 * Builds, on every read, the HTML markup for a hidden dialog form that collects one line series'
 * settings: tag, description, marker, line style, thickness, interpolation, color, legend and a
 * group of statistics checkboxes. This part of the partial class adds only the HTMLAddPenaPopUp
 * property and writes no state. The markup depends on two things read at call time: the global
 * kiosk-mode setting, which attaches on-screen keyboard handlers to the text inputs, and the
 * trendDefinitions field, which decides whether the tag is typed freely or picked from a fixed
 * list. All visible labels come from the localized StringTable, so the result follows the current
 * language each time it is read.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DynamicExpresso;
using Graphics.Objects.Trend;
using Kernel.Tag;
using Newtonsoft.Json;
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, Properties.INumberOfDecimals
    {
        #region properties of the UIPopup

        /// <summary>
        /// Hidden from property grids through System.ComponentModel. The getter builds a new string
        /// on each access rather than caching it, so changes to kiosk mode or to the pen lists show
        /// up the next time the markup is read.
        /// </summary>
        [Browsable(false)]
        public string HTMLAddPenaPopUp 
        { 
            get
            {
                // Each row is appended as a separate line. The element ids set below (tagname,
                // description, marker, lstyle, lthick, interpolated, pencolor, legend and the spc*
                // ids) are the names that client script must use to find the values, so renaming
                // one here means changing that script too.
                StringBuilder popup = new();
                // Assigned on both branches of the kiosk check further down, so it never reaches
                // the thickness input unassigned.
                string vkb;

                // HTML AND STYLE
                popup.AppendLine("<div id=\"dialog-form\" title='" + StringTable.NewPen_Title + "' style=\"overflow:auto; display:none; min-width:400px; width:100%; max-width:900px; font-family:Arial, sans-serif; font-size:13px;\">");
                popup.AppendLine("  <table style=\"width:100%; margin-top:5px; margin-left:2px; border-collapse:collapse;\">");

                //TAG NAME
                popup.AppendLine("    <tr>");

                // These default to empty so that, outside kiosk mode, the tag and description
                // inputs get no mousedown handler and the string concatenation still works.
                string onmousedownTagname = "";
                string onmousedownDescription = "";

                // In kiosk mode each text input gets an onmousedown attribute that calls
                // VirtualKeyboardToPopups, passing the input's own id as a bare identifier. The
                // thickness input gets the same handling further down through vkb.
                if (ProjectSettingsHandler.KioskMode)
                {
                    onmousedownTagname = @" onmousedown=""VirtualKeyboardToPopups(tagname)""";
                    onmousedownDescription = @" onmousedown=""VirtualKeyboardToPopups(description)""";
                }
                popup.AppendLine("      <td style=\"width:15%; padding-right:4px;\"><label for=\"tagname\" style=\"white-space:nowrap;\">" + StringTable.TrendPenaDlg_Tag + "</label></td>");

                // A null trendDefinitions takes the same path as LimitAdditionalPens being false
                // and renders a free-text input. Only when definitions exist and the limit is set
                // does the user get a drop-down and lose the ability to type an arbitrary tag.
                if (trendDefinitions != null && trendDefinitions.LimitAdditionalPens)
                {
                    popup.AppendLine("      <td colspan=\"4\" style=\"width:75%; vertical-align:middle; padding-left:0;\">");
                    popup.AppendLine("        <select name=\"tagname\" id=\"tagname\" style=\"width:100%; height:30px; font-size:13px; box-sizing:border-box;\">");

                    // The allowed additional tags are listed first, unchanged, with the same text
                    // used as both option value and label. A tag that also appears among the
                    // initial pens gets a second option from the loop below.
                    foreach (string tag in trendDefinitions.AdditionalPens)
                    {
                        popup.AppendLine("          <option value=\"" + tag + "\">" + tag + "</option>");
                    }

                    // The explicit enumerator sits in a using block, so it is disposed even if
                    // building an option throws.
                    using (IEnumerator<Pena> penEnumerator = trendDefinitions.InitialPens.GetEnumerator())
                    {
                        while (penEnumerator.MoveNext())
                        {
                            // Every "@" is removed from an initial pen's tag before it becomes an
                            // option. For example, "@Line1.Temp" becomes value and label
                            // "Line1.Temp", so the submitted value holds the stripped tag, not the
                            // stored one.
                            string relationTag = penEnumerator.Current.Tag.Replace("@","");
                            popup.AppendLine("          <option value=\"" + relationTag + "\">" + relationTag + "</option>");
                        }
                    }

                    popup.AppendLine("        </select>");
                    popup.AppendLine("      </td>");
                }
                else
                {
                    // The free-text branch keeps the same id and name, tagname, as the select, so
                    // whatever reads the form can find the tag the same way in both cases.
                    popup.AppendLine("      <td colspan=\"4\" style=\"width:75%; vertical-align:middle; padding-left:0;\"><input type=\"text\" name=\"tagname\" id=\"tagname\" " + onmousedownTagname +" style=\"width:100%; height:28px; padding-left:4px; font-size:13px; background-color:#fff; border:1px solid darkgray; outline:none; box-sizing:border-box;\"/></td>");
                }

                popup.AppendLine("    </tr>");

                //DESCRIPTION
                popup.AppendLine("    <tr>");
                popup.AppendLine("      <td style=\"padding-right:4px;\"><label for=\"description\" style=\"white-space:nowrap;\">" + StringTable.TrendPenaDlg_Description + "</label></td>");
                popup.AppendLine("      <td colspan=\"4\" style=\"padding-left:0;\"><input type=\"text\" name=\"description\" id=\"description\" " + onmousedownDescription + " style=\"width:100%; height:28px; padding-left:4px; font-size:13px; background-color:#fff; border:1px solid darkgray; outline:none; box-sizing:border-box;\"/></td>");
                popup.AppendLine("    </tr>");

                //MARKER
                popup.AppendLine("    <tr>");
                popup.AppendLine("      <td style=\"padding-right:4px;\"><label for=\"marker\" style=\"white-space:nowrap;\">" + StringTable.TrendPenaDlg_Marker + "</label></td>");
                // Marker choices are submitted as the numeric strings 0 to 2, not as names. None
                // is listed first and is therefore what the select shows when the dialog opens.
                popup.AppendLine("      <td colspan=\"4\" style=\"padding-left:0;\"><select name=\"marker\" id=\"marker\" style=\"width:100%; height:30px; font-size:13px; box-sizing:border-box;\">");
                popup.AppendLine("        <option value=\"0\">None</option>");
                popup.AppendLine("        <option value=\"1\">Circle</option>");
                popup.AppendLine("        <option value=\"2\">Triangle</option>");
                popup.AppendLine("      </select></td>");
                popup.AppendLine("    </tr>");

                //LINE STYLE
                popup.AppendLine("    <tr>");
                popup.AppendLine("      <td style=\"padding-right:4px;\"><label for=\"lstyle\" style=\"white-space:nowrap;\">" + StringTable.TrendPenaDlg_LineStyle + "</label></td>");
                // Line style is likewise sent as 0 to 3, and each option shows an ASCII picture of
                // its dash pattern as the label. The first option, value 0, is the one shown by
                // default.
                popup.AppendLine("      <td colspan=\"4\" style=\"padding-left:0;\"><select name=\"lstyle\" id=\"lstyle\" style=\"width:100%; height:28px; font-size:13px; box-sizing:border-box;\">");
                popup.AppendLine("        <option value=\"0\">_______</option>");
                popup.AppendLine("        <option value=\"1\">_  _  _</option>");
                popup.AppendLine("        <option value=\"2\">_ _ _</option>");
                popup.AppendLine("        <option value=\"3\">........</option>");
                popup.AppendLine("      </select></td>");
                popup.AppendLine("    </tr>");

                //LINE THICKNESS
                popup.AppendLine("    <tr>");
                popup.AppendLine("      <td style=\"padding-right:4px;\"><label for=\"lthick\" style=\"white-space:nowrap;\">" + StringTable.TrendPenaDlg_LineThickness + "</label></td>");

                // This is the same kiosk check as above, repeated for the thickness field, which
                // is built after the earlier inputs.
                if (ProjectSettingsHandler.KioskMode)
                {
                    vkb = @" onmousedown=""VirtualKeyboardToPopups(lthick)""";
                }
                else 
                {
                    vkb = "";
                }

                // Thickness is a plain text input with a preset value of "1". No numeric
                // restriction is set in the markup, so any text typed here reaches whatever reads
                // the form.
                popup.AppendLine("      <td colspan=\"4\" style=\"padding-left:0;\"><input type=\"text\" name=\"lthick\" id=\"lthick\" value=\"1\" " + vkb + " style=\"width:100%; height:28px; padding-left:4px; font-size:13px; background-color:#fff; border:1px solid darkgray; outline:none; box-sizing:border-box;\"/></td>");
                popup.AppendLine("    </tr>");

                //INTERPOLATED
                popup.AppendLine("    <tr>");
                popup.AppendLine("      <td style=\"padding-right:4px;\"><label for=\"interpolated\" style=\"white-space:nowrap;\">" + StringTable.TrendPenaDlg_IsInterpol + "</label></td>");
                // Interpolation starts checked, so a pen added without touching this box is
                // interpolated.
                popup.AppendLine("      <td colspan=\"4\" style=\"padding-left:0;\"><input type=\"checkbox\" name=\"interpolated\" id=\"interpolated\" checked style=\"margin-top:0; vertical-align:middle;\"/></td>");
                popup.AppendLine("    </tr>");

                //PEN COLOR
                popup.AppendLine("    <tr>");
                popup.AppendLine("      <td style=\"padding-right:4px;\"><label for=\"pencolor\" style=\"white-space:nowrap;\">" + StringTable.TrendPenaDlg_PenColor + "</label></td>");
                // The color field starts as the text "000" and carries the pick-a-color class. Any
                // color-picker behavior depends on page script that targets that class.
                popup.AppendLine("      <td colspan=\"4\" style=\"padding-left:0;\"><input id=\"pencolor\" type=\"text\" value=\"000\" class=\"pick-a-color\" style=\"width:100%; height:28px; font-size:13px; box-sizing:border-box;\"/></td>");
                popup.AppendLine("    </tr>");

                //LEGEND
                popup.AppendLine("    <tr>");
                popup.AppendLine("      <td style=\"padding-right:4px;\"><label for=\"legend\" style=\"white-space:nowrap;\">" + StringTable.TrendPenaDlg_ShowLegend + "</label></td>");
                popup.AppendLine("      <td colspan=\"4\" style=\"padding-left:0;\"><label style=\"display:inline-flex; align-items:center; gap:4px;\">");
                // The legend box starts checked, so a new pen appears in the legend by default.
                popup.AppendLine("        <input type=\"checkbox\" name=\"legend\" id=\"legend\" checked style=\"margin-top:0; vertical-align:middle;\"/>");
                popup.AppendLine("      </label></td>");
                popup.AppendLine("    </tr>");

                // MIN - MAX - AVERAGE - STD
                popup.AppendLine("  <tr>");
                // The statistics block spans all five columns of the outer table and lays out its
                // four checkboxes in its own two-by-two table. The checkboxes have ids but no name
                // attributes, and they start unchecked.
                popup.AppendLine("    <td colspan=\"5\">");
                popup.AppendLine("      <fieldset style=\"margin-top:10px; padding:10px; border:1px solid #ccc; box-sizing:border-box;\">");
                popup.AppendLine("        <legend style=\"font-size:14px; font-weight:bold;\">" + StringTable.SPC_Name + ":</legend>");
                popup.AppendLine("        <table style=\"width:100%; font-size:13px; border-collapse:collapse;\">");
                popup.AppendLine("          <tr>");
                popup.AppendLine("            <td style=\"vertical-align: middle; padding-right:20px;\">");
                popup.AppendLine("              <label style=\"display:inline-flex; align-items:center; gap:4px; white-space:nowrap;\">");
                popup.AppendLine("                <input type=\"checkbox\" id=\"spcMin\"/>");
                popup.AppendLine("                <span>" + StringTable.SPC_Min + "</span>");    
                popup.AppendLine("              </label>");
                popup.AppendLine("            </td>");
                popup.AppendLine("            <td style=\"vertical-align: middle;\">");
                popup.AppendLine("              <label style=\"display:inline-flex; align-items:center; gap:4px; white-space:nowrap;\">");
                popup.AppendLine("                <input type=\"checkbox\" id=\"spcMax\"/>");
                popup.AppendLine("                <span>" + StringTable.SPC_Max + "</span>");
                popup.AppendLine("              </label>");
                popup.AppendLine("            </td>");
                popup.AppendLine("          </tr>");
                popup.AppendLine("          <tr>");
                popup.AppendLine("            <td style=\"vertical-align: middle; padding-right:20px;\">");
                popup.AppendLine("              <label style=\"display:inline-flex; align-items:center; gap:4px; white-space:nowrap;\">");
                popup.AppendLine("                <input type=\"checkbox\" id=\"spcAverage\"/>");
                popup.AppendLine("                <span>" + StringTable.SPC_Average + "</span>");
                popup.AppendLine("              </label>");
                popup.AppendLine("            </td>");
                popup.AppendLine("            <td style=\"vertical-align: middle;\">");
                popup.AppendLine("              <label style=\"display:inline-flex; align-items:center; gap:4px; white-space:nowrap;\">");
                popup.AppendLine("                <input type=\"checkbox\" id=\"spcStandardDeviation\"/>");
                popup.AppendLine("                <span>" + StringTable.SPC_StandardDeviation + "</span>");
                popup.AppendLine("              </label>");
                // The sigma multiplier sits beside the standard-deviation checkbox and is sent as
                // 1, 2 or 3. With no option marked selected, 1 is the default.
                popup.AppendLine("              <select id=\"spcStandardDeviationSigmaIndex\" style=\"width:55px; height:28px; font-size:12px; box-sizing:border-box; margin-left:6px;\">");
                popup.AppendLine("                <option value=\"1\">1s</option>");
                popup.AppendLine("                <option value=\"2\">2s</option>");
                popup.AppendLine("                <option value=\"3\">3s</option>");
                popup.AppendLine("              </select>");
                popup.AppendLine("            </td>");
                popup.AppendLine("          </tr>");
                popup.AppendLine("        </table>");
                popup.AppendLine("      </fieldset>");
                popup.AppendLine("    </td>");
                popup.AppendLine("  </tr>");
                popup.AppendLine("  </table>");
                popup.AppendLine("</div>");

                // The finished string holds the whole dialog as one block, with one element per
                // line because of AppendLine.
                return popup.ToString();
            }
        }

        #endregion
    }
}
