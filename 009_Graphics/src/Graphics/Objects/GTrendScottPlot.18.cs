/*
 * Builds, as one HTML string, a hidden dialog with a form table whose rows ask for a tag,
 * description, marker, line style, line thickness, interpolation, colour and legend, followed by a
 * fieldset of SPC options. Labels come from StringTable, while the marker and line-style option
 * texts are fixed. The tag row is a dropdown when trendDefinitions limits additional pens and a
 * free-text input otherwise. In kiosk mode the text inputs get an onmousedown handler for a
 * virtual keyboard. The getter reads state but changes none, and each read rebuilds the markup.
 */
#nullable disable
namespace Graphics.Objects;

using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Tag;
using ScottPlot;
using System;
using System.ComponentModel;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using Point = System.Drawing.Point;

public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
{
  #region HTML output

  /// <summary>
  /// Browsable(false) keeps this property out of property grids and designers that honour
  /// System.ComponentModel attributes.
  /// </summary>
  [Browsable(false)]
  public string HTMLAddPenaPopUp
  {
    get
    {
      // A new builder on every get means the result always reflects the current trendDefinitions
      // and kiosk setting, at the cost of rebuilding the whole string each time.
      StringBuilder htmlBuilder = new StringBuilder();
      // The div starts with display:none, so it stays invisible until page script shows it; the
      // width can vary between 400 and 900 pixels.
      htmlBuilder.AppendLine("<div id=\"dialog-form\" title='" + StringTable.NewPen_Title +
                             "' style=\"overflow:auto; display:none; min-width:400px; width:100%; max-width:900px; font-family:Arial, sans-serif; font-size:13px;\">");
      htmlBuilder.AppendLine("  <table style=\"width:100%; margin-top:5px; margin-left:2px; border-collapse:collapse;\">");

      htmlBuilder.AppendLine("    <tr>");
      // The first cell of every row holds the label and the next cell spans four columns, giving
      // five columns in all; the SPC row at the end relies on this with colspan 5.
      htmlBuilder.AppendLine("      <td style=\"width:15%; padding-right:4px;\"><label for=\"tagname\" style=\"white-space:nowrap;\">" + StringTable.TrendPenaDlg_Tag + "</label></td>");
      // The property pattern is false when trendDefinitions is null, so a null definition falls
      // through to the free-text input in the else branch.
      if (trendDefinitions is { LimitAdditionalPens: true })
      {
        htmlBuilder.AppendLine("      <td colspan=\"4\" style=\"width:75%; vertical-align:middle; padding-left:0;\">");
        htmlBuilder.AppendLine("        <select name=\"tagname\" id=\"tagname\" style=\"width:100%; height:30px; font-size:13px; box-sizing:border-box;\">");

        // Additional pens are listed before the initial pens, and the two lists are not merged, so
        // a tag present in both appears twice. With both lists empty the select has no options.
        foreach (string pen in trendDefinitions.AdditionalPens)
        {
          htmlBuilder.AppendLine("          <option value=\"" + pen + "\">" + pen + "</option>");
        }

        foreach (Pena pena in trendDefinitions.InitialPens)
        {
          // Every '@' is removed from the tag, so "@Line1.Temp" becomes "Line1.Temp"; the stripped
          // text serves as both the option value and its visible label.
          string tag = pena.Tag.Replace("@", "");
          htmlBuilder.AppendLine("          <option value=\"" + tag + "\">" + tag + "</option>");
        }

        htmlBuilder.AppendLine("        </select>");
        htmlBuilder.AppendLine("      </td>");
      }
      else
      {
        // In kiosk mode the attribute calls VirtualKeyboardToPopups with the field's id as a bare
        // name rather than a quoted string; outside kiosk mode the empty string leaves the input
        // with no handler at all.
        string tagKeyboard = ProjectSettingsHandler.KioskMode
          ? " onmousedown=\"VirtualKeyboardToPopups(tagname)\""
          : "";
        htmlBuilder.AppendLine("      <td colspan=\"4\" style=\"width:75%; vertical-align:middle; padding-left:0;\"><input type=\"text\" name=\"tagname\" id=\"tagname\" " +
          tagKeyboard +
          " style=\"width:100%; height:28px; padding-left:4px; font-size:13px; background-color:#fff; border:1px solid darkgray; outline:none; box-sizing:border-box;\"/></td>");
      }
      htmlBuilder.AppendLine("    </tr>");

      htmlBuilder.AppendLine("    <tr>");
      htmlBuilder.AppendLine(
        "      <td style=\"padding-right:4px;\"><label for=\"description\" style=\"white-space:nowrap;\">" +
        StringTable.TrendPenaDlg_Description + "</label></td>");
      // Same kiosk-only keyboard hook as the tag field, here aimed at the description input.
      string descriptionKeyboard = ProjectSettingsHandler.KioskMode
        ? " onmousedown=\"VirtualKeyboardToPopups(description)\""
        : "";
      htmlBuilder.AppendLine(
        "      <td colspan=\"4\" style=\"padding-left:0;\"><input type=\"text\" name=\"description\" id=\"description\" " +
        descriptionKeyboard + " style=\"width:100%; height:28px; padding-left:4px; font-size:13px; background-color:#fff; border:1px solid darkgray; outline:none; box-sizing:border-box;\"/></td>");
      htmlBuilder.AppendLine("    </tr>");

      htmlBuilder.AppendLine("    <tr>");
      htmlBuilder.AppendLine(
        "      <td style=\"padding-right:4px;\"><label for=\"marker\" style=\"white-space:nowrap;\">" +
        StringTable.TrendPenaDlg_Marker + "</label></td>");
      htmlBuilder.AppendLine("      <td colspan=\"4\" style=\"padding-left:0;\"><select name=\"marker\" id=\"marker\" style=\"width:100%; height:30px; font-size:13px; box-sizing:border-box;\">");
      // Marker values run 0 to 2 and their display texts are fixed English words rather than
      // StringTable entries.
      htmlBuilder.AppendLine("        <option value=\"0\">None</option>");
      htmlBuilder.AppendLine("        <option value=\"1\">Circle</option>");
      htmlBuilder.AppendLine("        <option value=\"2\">Triangle</option>");
      htmlBuilder.AppendLine("      </select></td>");
      htmlBuilder.AppendLine("    </tr>");

      htmlBuilder.AppendLine("    <tr>");
      htmlBuilder.AppendLine(
        "      <td style=\"padding-right:4px;\"><label for=\"lstyle\" style=\"white-space:nowrap;\">" +
        StringTable.TrendPenaDlg_LineStyle + "</label></td>");
      htmlBuilder.AppendLine(
        "      <td colspan=\"4\" style=\"padding-left:0;\"><select name=\"lstyle\" id=\"lstyle\" style=\"width:100%; height:28px; font-size:13px; box-sizing:border-box;\">");
      // Line-style values run 0 to 3, and each option is labelled with a small text drawing of its
      // pattern instead of a word.
      htmlBuilder.AppendLine("        <option value=\"0\">_______</option>");
      htmlBuilder.AppendLine("        <option value=\"1\">_  _  _</option>");
      htmlBuilder.AppendLine("        <option value=\"2\">_ _ _</option>");
      htmlBuilder.AppendLine("        <option value=\"3\">........</option>");
      htmlBuilder.AppendLine("      </select></td>");
      htmlBuilder.AppendLine("    </tr>");

      htmlBuilder.AppendLine("    <tr>");
      htmlBuilder.AppendLine(
        "      <td style=\"padding-right:4px;\"><label for=\"lthick\" style=\"white-space:nowrap;\">" +
        StringTable.TrendPenaDlg_LineThickness + "</label></td>");
      string thicknessKeyboard = ProjectSettingsHandler.KioskMode
        ? " onmousedown=\"VirtualKeyboardToPopups(lthick)\""
        : "";
      // The thickness field is a plain text input preset to "1", so nothing in the markup limits
      // it to numbers; any checking has to happen where the value is read.
      htmlBuilder.AppendLine(
        "      <td colspan=\"4\" style=\"padding-left:0;\"><input type=\"text\" name=\"lthick\" id=\"lthick\" value=\"1\" " +
        thicknessKeyboard +
        " style=\"width:100%; height:28px; padding-left:4px; font-size:13px; background-color:#fff; border:1px solid darkgray; outline:none; box-sizing:border-box;\"/></td>");
      htmlBuilder.AppendLine("    </tr>");

      htmlBuilder.AppendLine("    <tr>");
      htmlBuilder.AppendLine("      <td style=\"padding-right:4px;\"><label for=\"interpolated\" style=\"white-space:nowrap;\">" +
                             StringTable.TrendPenaDlg_IsInterpol + "</label></td>");
      // The bare checked attribute makes interpolation on by default.
      htmlBuilder.AppendLine("      <td colspan=\"4\" style=\"padding-left:0;\"><input type=\"checkbox\" name=\"interpolated\" id=\"interpolated\" checked style=\"margin-top:0; vertical-align:middle;\"/></td>");
      htmlBuilder.AppendLine("    </tr>");

      htmlBuilder.AppendLine("    <tr>");
      htmlBuilder.AppendLine(
        "      <td style=\"padding-right:4px;\"><label for=\"pencolor\" style=\"white-space:nowrap;\">" +
        StringTable.TrendPenaDlg_PenColor + "</label></td>");
      // The pick-a-color class is the hook that page script can use to turn this text field into a
      // colour picker; the field starts with the value "000".
      htmlBuilder.AppendLine(
        "      <td colspan=\"4\" style=\"padding-left:0;\"><input id=\"pencolor\" type=\"text\" value=\"000\" class=\"pick-a-color\" style=\"width:100%; height:28px; font-size:13px; box-sizing:border-box;\"/></td>");
      htmlBuilder.AppendLine("    </tr>");

      htmlBuilder.AppendLine("    <tr>");
      htmlBuilder.AppendLine(
        "      <td style=\"padding-right:4px;\"><label for=\"legend\" style=\"white-space:nowrap;\">" +
        StringTable.TrendPenaDlg_ShowLegend + "</label></td>");
      htmlBuilder.AppendLine("      <td colspan=\"4\" style=\"padding-left:0;\"><label style=\"display:inline-flex; align-items:center; gap:4px;\">");
      // The legend checkbox is also checked by default, so a new entry starts with both
      // interpolation and legend enabled.
      htmlBuilder.AppendLine(
        "        <input type=\"checkbox\" name=\"legend\" id=\"legend\" checked style=\"margin-top:0; vertical-align:middle;\"/>");
      htmlBuilder.AppendLine("      </label></td>");
      htmlBuilder.AppendLine("    </tr>");

      // The SPC block sits in a single cell spanning all five columns of the outer table, with its
      // own nested table laid out as a two-by-two grid.
      htmlBuilder.AppendLine("  <tr>");
      htmlBuilder.AppendLine("    <td colspan=\"5\">");
      htmlBuilder.AppendLine(
        "      <fieldset style=\"margin-top:10px; padding:10px; border:1px solid #ccc; box-sizing:border-box;\">");
      // The fieldset caption is the localized SPC name followed by a colon.
      htmlBuilder.AppendLine(
        "        <legend style=\"font-size:14px; font-weight:bold;\">" + StringTable.SPC_Name + ":</legend>");
      htmlBuilder.AppendLine("        <table style=\"width:100%; font-size:13px; border-collapse:collapse;\">");

      htmlBuilder.AppendLine("          <tr>");
      htmlBuilder.AppendLine(
        "            <td style=\"vertical-align: middle; padding-right:20px;\">");
      htmlBuilder.AppendLine(
        "              <label style=\"display:inline-flex; align-items:center; gap:4px; white-space:nowrap;\">");
      // The SPC checkboxes carry only an id, with no name and no checked attribute, so they start
      // unchecked and must be read by id rather than through normal form submission.
      htmlBuilder.AppendLine(
        "                <input type=\"checkbox\" id=\"spcMin\"/>");
      htmlBuilder.AppendLine(
        "                <span>" + StringTable.SPC_Min + "</span>");
      htmlBuilder.AppendLine(
        "              </label>");
      htmlBuilder.AppendLine(
        "            </td>");
      htmlBuilder.AppendLine(
        "            <td style=\"vertical-align: middle;\">");
      htmlBuilder.AppendLine(
        "              <label style=\"display:inline-flex; align-items:center; gap:4px; white-space:nowrap;\">");
      htmlBuilder.AppendLine(
        "                <input type=\"checkbox\" id=\"spcMax\"/>");
      htmlBuilder.AppendLine(
        "                <span>" + StringTable.SPC_Max + "</span>");
      htmlBuilder.AppendLine(
        "              </label>");
      htmlBuilder.AppendLine(
        "            </td>");
      htmlBuilder.AppendLine(
        "          </tr>");

      htmlBuilder.AppendLine("          <tr>");
      htmlBuilder.AppendLine(
        "            <td style=\"vertical-align: middle; padding-right:20px;\">");
      htmlBuilder.AppendLine(
        "              <label style=\"display:inline-flex; align-items:center; gap:4px; white-space:nowrap;\">");
      htmlBuilder.AppendLine(
        "                <input type=\"checkbox\" id=\"spcAverage\"/>");
      htmlBuilder.AppendLine(
        "                <span>" + StringTable.SPC_Average + "</span>");
      htmlBuilder.AppendLine(
        "              </label>");
      htmlBuilder.AppendLine(
        "            </td>");
      htmlBuilder.AppendLine(
        "            <td style=\"vertical-align: middle;\">");
      htmlBuilder.AppendLine(
        "              <label style=\"display:inline-flex; align-items:center; gap:4px; white-space:nowrap;\">");
      htmlBuilder.AppendLine(
        "                <input type=\"checkbox\" id=\"spcStandardDeviation\"/>");
      htmlBuilder.AppendLine(
        "                <span>" + StringTable.SPC_StandardDeviation + "</span>");
      htmlBuilder.AppendLine(
        "              </label>");
      // The sigma multiplier offers 1 to 3, and the browser selects the first option, 1, when
      // nothing else is chosen; the select sits beside the standard-deviation checkbox and is not
      // disabled when that box is unchecked.
      htmlBuilder.AppendLine(
        "              <select id=\"spcStandardDeviationSigmaIndex\" style=\"width:55px; height:28px; font-size:12px; box-sizing:border-box; margin-left:6px;\">");
      htmlBuilder.AppendLine(
        "                <option value=\"1\">1s</option>");
      htmlBuilder.AppendLine(
        "                <option value=\"2\">2s</option>");
      htmlBuilder.AppendLine(
        "                <option value=\"3\">3s</option>");
      htmlBuilder.AppendLine(
        "              </select>");
      htmlBuilder.AppendLine(
        "            </td>");
      htmlBuilder.AppendLine(
        "          </tr>");
      htmlBuilder.AppendLine("        </table>");
      htmlBuilder.AppendLine("      </fieldset>");
      htmlBuilder.AppendLine("    </td>");
      htmlBuilder.AppendLine("  </tr>");
      // Closes the outer table and then the dialog div; because every piece uses AppendLine, the
      // returned string ends with a newline.
      htmlBuilder.AppendLine("  </table>");
      htmlBuilder.AppendLine("</div>");
      return htmlBuilder.ToString();
    }
  }

  #endregion HTML output
}
