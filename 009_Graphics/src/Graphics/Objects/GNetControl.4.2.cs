/*
 * Builds the HTML markup that stands for this network control on a web page. It takes the
 * control's type name and its configured properties and turns them into a matching input, select
 * or div element. The element's id is always Name.Text. When the control is not supported, it
 * emits a div with a localized "not supported" message instead.
 */
using ConfigSuite;
using Graphics.Dialogs.Controls;
using Kernel;
using System;
using System.Text;

namespace Graphics.Objects
{
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, Tag.IEventHandler
    {
        /// <summary>
        /// Each call starts from an empty builder and returns a single element followed by a line
        /// break, or an empty string when the type matches none of the branches below.
        /// </summary>
        public override string HTMLBodyCode
        {
            get
            {
                StringBuilder htmlCode = new();
                string Max = "";
                string Value = "";
                string Min = "";
                string Type;
                string toolTip;

                // The tooltip is read before the support check, but only the supported branches
                // use it.
                toolTip = GetTooltipValue();
                if (!IsSupported)
                {
                    // A double quote is appended right after GetStyle's text before it goes into
                    // the tag.
                    htmlCode.AppendLine(string.Format("<div id=\"{0}\"{1}>{2}</div>",
                      Name.Text,
                      GetStyle + "\"",
                      Internationalization.StringTable.GNetControl_WebNotSupported));
                    return htmlCode.ToString();
                }

                Type = controlTypeName;

                //Recupero le informazioni per costruire il componente javascript
                foreach (PropertiesConfiguration pc in ControlContent.ControlProperties)
                {
                    // If a property name appears more than once, the last match wins, because each
                    // match overwrites the earlier attribute string.
                    if (pc.PropertyName == "Minimum")
                    {
                        Min = "min=\"" + pc.PropertyTag + "\"";
                    }
                    else if (pc.PropertyName == "Maximum")
                    {
                        Max = "max=\"" + pc.PropertyTag + "\"";
                    }
                    else if (pc.PropertyName == "Value")
                    {
                        // Only a configured Value wires the onChange handler, which is OnChange_
                        // followed by the control name; the default value set further down has no
                        // handler.
                        Value = "value=\"" + pc.PropertyTag + "\" " +
                            "onChange=\"OnChange_" + Name.Text + "()\"";
                    }
                }

                // Slider and TrackBar get the same range input. A missing attribute falls back to
                // min 0, max 10 and value 0, so an empty configuration gives a 0 to 10 range
                // starting at 0.
                if (Type == "System.Windows.Controls.Slider")
                {
                    if (string.IsNullOrEmpty(Min))
                    {
                        Min = "min=\"0\"";
                    }

                    if (string.IsNullOrEmpty(Max))
                    {
                        Max = "max=\"10\"";
                    }

                    if (string.IsNullOrEmpty(Value))
                    {
                        Value = "value=\"0\"";
                    }

                    htmlCode.AppendLine(string.Format("<input id=\"{0}\" type=\"range\" title=\"{2}\" {1} {3} {4} {5}></input>",
                      Name.Text,
                      GetStyle + "\"",
                      toolTip,
                      Min,
                      Max,
                      Value));
                }
                else if (Type == "System.Windows.Forms.DateTimePicker")
                {
                    string dt = "";

                    foreach (PropertiesConfiguration pc in ControlContent.ControlProperties)
                    {
                        // Properties with a null tag are skipped entirely, so they never add the @
                        // prefix.
                        if (pc.PropertyTag == null)
                        {
                            continue;
                        }

                        if (pc.PropertyName == "Value")
                        {
                            dt = pc.PropertyTag;
                        }

                        // This runs for every property with a non-null tag, not only Value. For
                        // example, a Value tag of 2020 becomes "@2020". If no Value exists but
                        // another tag does, dt ends up as just "@".
                        if (!dt.StartsWith("@"))
                        {
                            dt = "@" + dt;
                        }
                    }

                    htmlCode.AppendLine(string.Format("<input id=\"{0}\" title=\"{3}\" type=\"datetime-local\" {1} value=\"{2}\">",
                      Name.Text,
                      GetStyle + "\"",
                      dt,
                      toolTip
                      ));
                }
                else if (Type == "System.Windows.Forms.TrackBar")
                {
                    if (string.IsNullOrEmpty(Min))
                    {
                        Min = "min=\"0\"";
                    }

                    if (string.IsNullOrEmpty(Max))
                    {
                        Max = "max=\"10\"";
                    }

                    if (string.IsNullOrEmpty(Value))
                    {
                        Value = "value=\"0\"";
                    }

                    htmlCode.AppendLine(string.Format("<input id=\"{0}\" type=\"range\" title=\"{2}\" {1} {3} {4} {5}></input>",
                      Name.Text,
                      GetStyle + "\"",
                      toolTip,
                      Min,
                      Max,
                      Value));
                }
                else if (Type == "System.Windows.Forms.ListBox")
                {
                    // A ListBox becomes an empty two-row select. Any options have to be added
                    // after the page loads.
                    htmlCode.AppendLine(string.Format("<select id=\"{0}\" title=\"{2}\" {1} size=\"2\" ></select>",
                      Name.Text,
                      GetStyle + "\"",
                      toolTip));
                }
                else if (Type == "System.Windows.Forms.ListView")
                {
                    // A ListView becomes an empty div that carries only its id, style and tooltip.
                    htmlCode.AppendLine(string.Format("<div id=\"{0}\" title=\"{2}\" {1}></div>",
                      Name.Text,
                      GetStyle + "\"",
                      toolTip));
                }

                return htmlCode.ToString();
            }
        }
    }
}
