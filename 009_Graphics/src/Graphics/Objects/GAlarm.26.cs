/*
 * Produces the HTML export of the alarm grid: a style block for the page head, the head script,
 * and the body element. Every CSS selector is keyed on Name.Text, so the `#id` rules in the head
 * apply to the element that HTMLBodyCode emits with the same id. The per-state and per-column
 * classes are only defined here, and any page script can use them by name. The two properties can
 * be read in any order.
 */
using System;
using System.Text;
using System.Windows;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Messages;
using Newtonsoft.Json;
using Kernel.Tag;
using SYROZA.SymbolFactory.API;

namespace Graphics.Objects
{
	public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
	{
        #region HTML
        /// <summary>
        /// Appends to the base head code, then opens a single style block that is closed only after
        /// the column rules at the end.
        /// </summary>
        public override string HTMLHeadCode
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(base.HTMLHeadCode);
				sb.Append("\t\t<style type='text/css'>\n");

				#region Table CSS				

				//table properties
				sb.AppendFormat("\t\t#{0} td {{\n", Name.Text);
				sb.AppendFormat("\t\t\tfont-size: {0}px;\n", Font.Size);
				sb.AppendFormat("\t\t\tfont-family: {0}, sans;\n", Font.Family);

                // Bold and italic add a declaration only when set; otherwise the font's default
                // weight and style apply.
                bool? isBold = Font.Bold;
                if (isBold.Value)
                    sb.Append("\t\t\tfont-weight: bold;\n");

                bool? isItalic = Font.Italic;
                if (isItalic.Value)
                    sb.Append("\t\t\tfont-style: italic;\n");

				// The grid-line border is put on each cell rather than on the table.
				if (showGridLinesProp.Value)
					sb.Append("\t\t\tborder: 1px solid black;\n");

                sb.Append("\t\t}\n\n");

                // Header cells repeat the body font rules and add their own background and text
                // color.
                sb.AppendFormat("\t\t#{0} th {{\n", Name.Text);
				sb.AppendFormat("\t\t\tbackground: {0};\n", HeaderBackground.GetSelectedColorHexaWithOpacity());
				sb.AppendFormat("\t\t\tcolor: {0};\n", HeaderForeground.GetSelectedColorHexaWithOpacity());
				sb.AppendFormat("\t\t\tfont-size: {0}px;\n", Font.Size);
				sb.AppendFormat("\t\t\tfont-family: {0}, sans;\n", Font.Family);

				isBold = Font.Bold;
				if (isBold.Value)
					sb.Append("\t\t\tfont-weight: bold;\n");

				isItalic = Font.Italic;
				if (isItalic.Value)
					sb.Append("\t\t\tfont-style: italic;\n");

				if (showGridLinesProp.Value)
					sb.Append("\t\t\tborder: 1px solid black;\n");

				sb.Append("\t\t}\n\n");

				#endregion

				#region Lines config

				// nth-child counts from 1, so the first row takes LineStyle and the second takes
				// AlternatedLineStyle.
				sb.AppendFormat("\t\t#{0} tr:nth-child(odd) td {{\n", Name.Text);
				sb.AppendFormat("\t\t\tbackground: {0};\n", LineStyle.GetSelectedColorHexaWithOpacity());
				sb.Append("\t\t}\n\n");

				sb.AppendFormat("\t\t#{0} tr:nth-child(even) td {{\n", Name.Text);
				sb.AppendFormat("\t\t\tbackground: {0};\n", AlternatedLineStyle.GetSelectedColorHexaWithOpacity());
				sb.Append("\t\t}\n\n");

				// The three state color classes are emitted unless the AlarmType index is 2. The
				// event class below is emitted for index 2 or 3, so index 3 gets all four classes,
				// index 2 only the event class, and other indexes only the state classes.
				if (alarmConfiguration.AlarmType.SelectedIndex != 2)
				{
					sb.AppendFormat("\t\t.{0}-activate-color {{\n", Name.Text);
					sb.AppendFormat("\t\t\tcolor: {0};\n", ActiveUnackBrush.GetSelectedColorHexaWithOpacity());
					sb.Append("\t\t}\n\n");

					sb.AppendFormat("\t\t.{0}-returned-color {{\n", Name.Text);
					sb.AppendFormat("\t\t\tcolor: {0};\n", ReturnedUnackBrush.GetSelectedColorHexaWithOpacity());
					sb.Append("\t\t}\n\n");

					sb.AppendFormat("\t\t.{0}-acknowledge-color {{\n", Name.Text);
					sb.AppendFormat("\t\t\tcolor: {0};\n", ActiveAckBrush.GetSelectedColorHexaWithOpacity());
					sb.Append("\t\t}\n\n");
				}

				if (alarmConfiguration.AlarmType.SelectedIndex == 2 || alarmConfiguration.AlarmType.SelectedIndex == 3)
				{
					sb.AppendFormat("\t\t.{0}-event-color {{\n", Name.Text);
					sb.AppendFormat("\t\t\tcolor: {0};\n", EventBrush.GetSelectedColorHexaWithOpacity());
					sb.Append("\t\t}\n\n");
				}

				// !important is needed because this class selector is less specific than the `#id
				// tr td` row rules and would otherwise lose to them.
				sb.AppendFormat("\t\t.{0}-selected-line-color {{\n", Name.Text);
				sb.AppendFormat("\t\t\tbackground: {0} !important;\n", SelectedLineStyle.GetSelectedColorHexaWithOpacity());
				sb.Append("\t\t}\n\n");

				// The arrow is drawn by the icon font from the ligature name given in content.
				sb.AppendFormat("\t\t.{0}-header-sort-desc:after {{\n", Name.Text);
				sb.Append("\t\t\tfont-family: 'Material Icons';\n");
				sb.Append("\t\t\tfont-size: 10px;;\n");
				sb.Append("\t\t\tcontent: 'arrow_downward';\n");
				sb.Append("\t\t}\n\n");
				sb.AppendFormat("\t\t.{0}-header-sort-asc:after {{\n", Name.Text);
				sb.Append("\t\t\tfont-family: 'Material Icons';\n");
				sb.Append("\t\t\tfont-size: 10px;;\n");
				sb.Append("\t\t\tcontent: 'arrow_upward';\n");
				sb.Append("\t\t}\n\n");

				sb.AppendFormat("\t\t.{0}-row-invisible {{\n", Name.Text);
				sb.Append("\t\t\tdisplay: none;\n");
				sb.Append("\t\t}\n\n");

				#endregion

				#region Columns config

				// Each column gets a zero-based class and a one-based header rule. For example,
				// the third column (i = 2) yields class name-columnWidth2 and th:nth-child(3).
				// Setting width, min-width and max-width to the same value stops the browser from
				// resizing the column.
				for (int i = 0; i < alarmConfiguration.GridConfig.ColumnsFields.Count; i++)
				{
					GAlarmPropItem column = alarmConfiguration.GridConfig.ColumnsFields[i];
					sb.AppendFormat("\t\t.{0}-columnWidth{1} {{\n", Name.Text, i);
					sb.AppendFormat("\t\t\twidth: {0}px;\n", column.Width);
					sb.AppendFormat("\t\t\tmin-width: {0}px;\n", column.Width);
					sb.AppendFormat("\t\t\tmax-width: {0}px;\n", column.Width);
					sb.AppendFormat("\t\t\ttext-align: {0};\n", column.GetHtmlHorizontalAlign());
					sb.Append("\t\t}\n\n");

					sb.AppendFormat("\t\t#{0} th:nth-child({1}) {{\n", Name.Text, i + 1);
					sb.AppendFormat("\t\t\twidth: {0}px;\n", column.Width);
					sb.AppendFormat("\t\t\tmin-width: {0}px;\n", column.Width);
					sb.AppendFormat("\t\t\tmax-width: {0}px;\n", column.Width);
					sb.AppendFormat("\t\t\ttext-align: {0};\n", column.GetHtmlHorizontalAlign());
					sb.Append("\t\t}\n\n");
				}

                #endregion
                sb.Append("\t\t</style>\n");
				
					return sb.ToString();
			}
		}
		
		/// <summary>
		/// Adds nothing of its own and returns the base script unchanged.
		/// </summary>
		public override string HTMLHeadScript
		{
			get
			{
				return base.HTMLHeadScript;
			}
		}

		public override string HTMLBodyCode
		{
			get
			{
				string strack_r_t;

				// Math.Round with zero digits rounds half to even, then 12 pixels are taken off
				// each side. For example, a width of 200.5 becomes 200 and then 188.
				int _width = (int)Math.Round(Size._Width,0) - 12;
				int _height = (int)Math.Round(Size._Height,0) - 12;

                string backgroundColor = backgroundBrush.GetSelectedColorHexaWithOpacity();

                strack_r_t = GetTooltipValue();
				// The id must equal Name.Text for the head CSS to match. The location is truncated
				// by the cast rather than rounded, and the tooltip text goes into a single-quoted
				// title attribute.
				string htmlCode = "\t\t\t<regular-table id=\"" + Name.Text + "\" name=\"div" + Name.Text + "\" style=\"position:absolute; background-color: " + backgroundColor + "; top:" + (int)Location._Top + "px; left:" + (int)Location._Left + "px; z-index: " + ZIndex + ";"
								  + "width:" + _width + "px;"
								  + "height: " + _height + "px;"
								  + "border: 1px solid black;\"  title='" + strack_r_t + "'>\n"
								  + "\t\t\t</regular-table>\n\n";
				return htmlCode;
			}
		}
        #endregion
    }
}
