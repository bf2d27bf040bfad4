/*
 * Generates the HTML head style block and body element for an alarm grid. Every selector and class
 * is keyed on Name.Text, so its rules apply only to this instance. HTMLHeadCode turns the column
 * configuration, colors and font into CSS rules, both as id-scoped nth-child selectors and as
 * name-prefixed classes. HTMLBodyCode emits the absolutely positioned regular-table element whose
 * id those selectors target. HTMLHeadScript adds nothing to the base script.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Text;

namespace Graphics.Objects {

    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler {

        #region Properties

        /// <summary>
        /// Appends one style element to the base head code. Because each class name begins with
        /// Name.Text, two alarm objects on the same page keep separate rules.
        /// </summary>
        public override string HTMLHeadCode {
            get {
                var result = new StringBuilder(base.HTMLHeadCode);
                result.Append("\t\t<style type='text/css'>\n");

                // CSS nth-child is 1-based, so col is incremented before it is used: the first
                // configured column gets td:nth-child(1).
                int col = 0;
                foreach (GAlarmPropItem item in alarmConfiguration.GridConfig.ColumnsFields) {
                    col++;
                    result.AppendFormat("\t\t#{0} td:nth-child({1}) {{\n", Name.Text, col);
                    result.AppendFormat("\t\t\twidth: {0}px;\n", item.Width);
                    result.AppendFormat("\t\t\tmin-width: {0}px;\n", item.Width);
                    result.AppendFormat("\t\t\tmax-width: {0}px;\n", item.Width);
                    result.AppendFormat("\t\t\ttext-align: {0};\n", item.GetHtmlHorizontalAlign());
                    result.Append("\t\t}\n\n");
                }


                // The same widths and alignments are repeated as classes with a 0-based suffix,
                // for example columnWidth0 for the first column. Markup can then apply a column's
                // width by class instead of by position.
                int i = 0;
                while (i < alarmConfiguration.GridConfig.ColumnsFields.Count) {
                    GAlarmPropItem item = alarmConfiguration.GridConfig.ColumnsFields[i];
                    result.AppendFormat("\t\t.{0}-columnWidth{1} {{\n", Name.Text, i);
                    result.AppendFormat("\t\t\twidth: {0}px;\n", item.Width);
                    result.AppendFormat("\t\t\tmin-width: {0}px;\n", item.Width);
                    result.AppendFormat("\t\t\tmax-width: {0}px;\n", item.Width);
                    result.AppendFormat("\t\t\ttext-align: {0};\n", item.GetHtmlHorizontalAlign());

                    result.Append("\t\t}\n\n");
                    i++;
                }

                // After the loop, i equals the column count, so this targets the header cell just
                // past the configured columns. With three columns it is th:nth-child(4), which
                // gets the icon font.
                result.AppendFormat("\t\t#{0} th:nth-child({1}) {{\n", Name.Text, i + 1);
                result.Append("\t\t\tfont-family: 'Material Icons';\n");
                result.Append("\t\t\tfont-size: 10px;;\n");
                result.Append("\t\t}\n\n");

                // The :after pseudo-element shows an icon-font ligature next to a sorted header.
                // As written, ascending shows arrow_downward and descending shows arrow_upward.
                result.AppendFormat("\t\t.{0}-header-sort-asc:after {{\n", Name.Text);
                result.Append("\t\t\tfont-family: 'Material Icons';\n");
                result.Append("\t\t\tfont-size: 10px;;\n");
                result.Append("\t\t\tcontent: 'arrow_downward';\n");
                result.Append("\t\t}\n\n");

                result.AppendFormat("\t\t.{0}-header-sort-desc:after {{\n", Name.Text);
                result.Append("\t\t\tfont-family: 'Material Icons';\n");
                result.Append("\t\t\tfont-size: 10px;;\n");
                result.Append("\t\t\tcontent: 'arrow_upward';\n");
                result.Append("\t\t}\n\n");

                result.AppendFormat("\t\t#{0} th {{\n", Name.Text);
                result.AppendFormat("\t\t\tbackground: {0};\n", HeaderBackground.GetSelectedColorHexaWithOpacity());
                result.AppendFormat("\t\t\tcolor: {0};\n", HeaderForeground.GetSelectedColorHexaWithOpacity());
                result.AppendFormat("\t\t\tfont-size: {0}px;\n", Font.Size);
                result.AppendFormat("\t\t\tfont-family: {0}, sans;\n", Font.Family);

                // Font.Bold and Font.Italic are nullable, and null is treated like false, so no
                // weight or style line is written for it.
                bool? aux = Font.Bold;
                if (aux != null && (bool)aux) {
                    result.Append("\t\t\tfont-weight: bold;\n");
                }
                aux = Font.Italic;
                if (aux != null && (bool)aux) {
                    result.Append("\t\t\tfont-style: italic;\n");
                }

                // The header border is written only when grid lines are switched on.
                if (showGridLines.Value) {
                    result.Append("\t\t\tborder: 1px solid black;\n");
                }
                result.Append("\t\t}\n\n");
                // Odd and even rows get alternating backgrounds through nth-child on tr. The
                // selected-line class below uses !important so it can override both.
                result.AppendFormat("\t\t#{0} tr:nth-child(odd) td {{\n", Name.Text);
                result.AppendFormat("\t\t\tbackground: {0};\n", LineStyle.GetSelectedColorHexaWithOpacity());
                result.Append("\t\t}\n\n");

                result.AppendFormat("\t\t#{0} tr:nth-child(even) td {{\n", Name.Text);
                result.AppendFormat("\t\t\tbackground: {0};\n", AlternatedLineStyle.GetSelectedColorHexaWithOpacity());
                result.Append("\t\t}\n\n");
                
                // The selected-line rule is left out when the alarm type index is 3. The
                // event-color rule that follows is written only for indexes 2 and 3.
                if (alarmConfiguration.AlarmType.SelectedIndex != 3) {
                    result.AppendFormat("\t\t.{0}-selected-line-color {{\n", Name.Text);
                    result.AppendFormat("\t\t\tbackground: {0} !important;\n", SelectedLineStyle.GetSelectedColorHexaWithOpacity());
                    result.Append("\t\t}\n\n");
                }

                if (alarmConfiguration.AlarmType.SelectedIndex == 2 || alarmConfiguration.AlarmType.SelectedIndex == 3) {
                    result.AppendFormat("\t\t.{0}-event-color {{\n", Name.Text);
                    result.AppendFormat("\t\t\tcolor: {0};\n", EventBrush.GetSelectedColorHexaWithOpacity());
                    result.Append("\t\t}\n\n");
                }

                // These three text-color classes are written for every alarm type.
                result.AppendFormat("\t\t.{0}-acknowledge-color {{\n", Name.Text);
                result.AppendFormat("\t\t\tcolor: {0};\n", ActiveAckBrush.GetSelectedColorHexaWithOpacity());
                result.Append("\t\t}\n\n");

                result.AppendFormat("\t\t.{0}-activate-color {{\n", Name.Text);
                result.AppendFormat("\t\t\tcolor: {0};\n", ActiveUnackBrush.GetSelectedColorHexaWithOpacity());
                result.Append("\t\t}\n\n");

                result.AppendFormat("\t\t.{0}-returned-color {{\n", Name.Text);
                result.AppendFormat("\t\t\tcolor: {0};\n", ReturnedUnackBrush.GetSelectedColorHexaWithOpacity());
                result.Append("\t\t}\n\n");

                // Rows given this class are hidden but stay in the table.
                result.AppendFormat("\t\t.{0}-row-invisible {{\n", Name.Text);
                result.Append("\t\t\tdisplay: none;\n");
                result.Append("\t\t}\n\n");

                result.Append("\t\t</style>\n");

                return result.ToString();
            }
        }

        /// <summary>
        /// Returns the base script unchanged and adds no script of its own.
        /// </summary>
        public override string HTMLHeadScript {
            get {
                return base.HTMLHeadScript;
            }
        }

        public override string HTMLBodyCode {
            get {
                string colorBackground = background.GetSelectedColorHexaWithOpacity();
                // Math.Round on a decimal with no mode rounds halves to even. A width of 200.5
                // therefore becomes 200, and subtracting 12 gives 188. Height is handled the same
                // way.
                int width = (int)Math.Round(Convert.ToDecimal(Size._Width), 0) - 12;
                int height = (int)Math.Round(Convert.ToDecimal(Size._Height), 0) - 12;
                string tooltip = GetTooltipValue();

                // Name.Text becomes the element id, which the "#name" selectors in the head code
                // rely on. GetTooltipValue returns the text HTML-encoded, so quotes and markup in
                // it stay inside the single-quoted attribute.
                return "\t\t\t<regular-table id=\"" + Name.Text + "\" name=\"div" + Name.Text + "\" style=\"position:absolute; background-color: " + colorBackground + "; top:" + (int)Location._Top + "px; left:" + (int)Location._Left + "px; z-index: " + ZIndex + ";width:" + width + "px;height: " + height + "px;border: 1px solid black;\"  title='" + tooltip + "'>\n" +
                       "\t\t\t</regular-table>" + "\n\n";
            }
        }

        #endregion Properties
    }
}
