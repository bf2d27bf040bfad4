/*
 * Renders the HTML markup for this network control on a web page, choosing the element from the
 * wrapped control's type name. Unsupported controls get a placeholder div. Trackbars and sliders
 * become range inputs, date pickers become datetime-local inputs, list boxes become selects and
 * list views become divs. The range and date values are read from the configured control
 * properties.
 */
#nullable disable
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Dialogs.Controls;
using Graphics.Objects.Properties;
using System;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
    {
        public override string HTMLBodyCode
        {
            get
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                // The tooltip is computed before the support check, but only the supported
                // branches use it.
                string tooltipValue = GetTooltipValue();
                if (!IsSupported)
                {
                    // Instead of an input, the localized not-supported text is shown inside a div
                    // that carries the control's id and style.
                    stringBuilder.AppendLine(string.Format("<div id=\"{0}\"{1}>{2}</div>", Name.Text, GetStyle + "\"", StringTable.GNetControl_WebNotSupported));
                    return stringBuilder.ToString();
                }

                string cType = controlTypeName;
                // Both the Windows Forms trackbar and the WPF slider map to the same HTML range
                // input.
                if (cType == "System.Windows.Forms.TrackBar" || cType == "System.Windows.Controls.Slider")
                {
                    string maximum = "";
                    string minimum = "";
                    string value = "";
                    // If a property name appears twice, the later entry overwrites the earlier
                    // one, and entries with no name are skipped.
                    foreach (PropertiesConfiguration item in content.ControlProperties)
                    {
                        if (item.PropertyName == null)
                        {
                            continue;
                        }

                        switch (item.PropertyName)
                        {
                            case "Maximum":
                                maximum = "max=\"" + item.PropertyTag + "\"";
                                continue;
                            case "Minimum":
                                minimum = "min=\"" + item.PropertyTag + "\"";
                                continue;
                            case "Value":
                                // Setting Value also wires a change handler named after the
                                // control. For example, Name "Speed" gives OnChange_Speed().
                                value = "value=\"" + item.PropertyTag + "\" onChange=\"OnChange_" + Name.Text + "()\"";
                                continue;
                        }
                    }
                    // Any bound that was not configured falls back to a default, giving a 0 to 10
                    // range that starts at 0.
                    if (string.IsNullOrEmpty(minimum)) minimum = "min=\"0\"";
                    if (string.IsNullOrEmpty(maximum)) maximum = "max=\"10\"";
                    if (string.IsNullOrEmpty(value)) value = "value=\"0\"";
                    stringBuilder.AppendLine(string.Format("<input id=\"{0}\" type=\"range\" title=\"{2}\" {1} {3} {4} {5}></input>", Name.Text, GetStyle + "\"", tooltipValue, minimum, maximum, value));
                }
                else if (cType == "System.Windows.Forms.DateTimePicker")
                {
                    string value = "";
                    foreach (PropertiesConfiguration item in content.ControlProperties)
                    {
                        if (item.PropertyTag == null)
                        {
                            continue;
                        }

                        if (item.PropertyName == "Value")
                        {
                            value = item.PropertyTag;
                        }
                        // This check runs for every entry with a non-null tag, not just Value.
                        // Once any such entry is seen, the value carries exactly one "@" prefix,
                        // so tag "X" becomes "@X".
                        if (!value.StartsWith("@"))
                        {
                            value = "@" + value;
                        }
                    }
                    stringBuilder.AppendLine(string.Format("<input id=\"{0}\" title=\"{3}\" type=\"datetime-local\" {1} value=\"{2}\">", Name.Text, GetStyle + "\"", value, tooltipValue));
                }
                else if (cType == "System.Windows.Forms.ListBox")
                {
                    // The select has a fixed height of two rows and is emitted with no options.
                    stringBuilder.AppendLine(string.Format("<select id=\"{0}\" title=\"{2}\" {1} size=\"2\" ></select>", Name.Text, GetStyle + "\"", tooltipValue));
                }
                else if (cType == "System.Windows.Forms.ListView")
                {
                    stringBuilder.AppendLine(string.Format("<div id=\"{0}\" title=\"{2}\" {1}></div>", Name.Text, GetStyle + "\"", tooltipValue));
                }

                // A control type that matches no branch yields an empty string.
                return stringBuilder.ToString();
            }
        }
    }
}
