/*
 * Builds the HTML markup for a combo box. A `select` element gets one option per entry in
 * `CBItems`, and entries beginning with "@" are expanded through `ConnectVector` from runtime
 * tags. When input is enabled, a search `input` and a `datalist` follow the select. The running
 * option index `i` is passed by reference into `ConnectVector`, so option ids stay sequential
 * across plain and tag-driven entries. `ConnectVector` also sets `hasDynamicItems` and records
 * dynamic-vector option ids in `itemStrings`.
 */
using ConfigSuite.AttributeHelper;
using Files;
using Graphics.Objects.GCommands;
using Graphics.Objects.Properties;
using Graphics.View;
using Kernel;
using Kernel.DataClasse;
using Kernel.Debugging;
using Kernel.Tag;
using Memento;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Properties and Fields

        public override string HTMLBodyCode
        {
            get
            {
                int i = 0;
                var enabled = IsEnabled.ExpressionBool ? "" : "disabled ";
                var id = string.IsNullOrEmpty(HTMLActionClass()) ? "" : $" class=\"{HTMLActionClass()}\" ";
                string CBeditId = $"";

                if (InputEnabled.ExpressionBool)
                {
                    // The handler copies the selected option's text into the element right after
                    // the select, which is the search input emitted below; the empty string is
                    // used when nothing is selected.
                    CBeditId = "onchange='this.nextElementSibling.value = (this.selectedIndex !== -1) ? this.options[this.selectedIndex].text :\"\"'";
                }

                string tooltip = GetTooltipValue();
                var comboInnerCode = "\n\t\t\t";

                comboInnerCode += $"<select id=\"{Name.Text}\" name=\"{Name.Text}\" {id} title=\"{tooltip}\" value=\"-1\" {CBeditId} {enabled} {GetStyle}\">";
                comboInnerCode += "\n";

                // With right horizontal alignment, each option gets right-to-left direction.
                var direction = ItemsList.SelectedIndexHorizontal == (int)GSelectIndexEnumHorizontalMode.Right ? "direction: rtl;" : "";

                foreach (var item in CBItems)
                {
                    if (item.Text.Expression.Trim().StartsWith("@"))
                    {
                        comboInnerCode += ConnectVector(item.Text.Expression.Trim(), Name.Text, ref i);
                    }
                    else
                    {
                        // Items starting with "#" are rendered hidden with empty text, yet their
                        // value attribute still carries the quote-trimmed expression.
                        var isHidden = item.Text.Expression.Trim().StartsWith("#");
                        var hiddenStyle = isHidden ? "display:none;" : "";
                        var realText = isHidden ? "" : item.Text.Expression.Trim('"');
                        // The legend style's final character is cut off so direction and hidden
                        // styles can be appended, and a quote is then added back to close the
                        // attribute.
                        comboInnerCode += $"\t\t\t\t<option id=\"opt{i}{Name.Text}\" {GetLegendStyle.Substring(0, GetLegendStyle.Length - 1) + direction + hiddenStyle + "\""} value='{item.Text.Expression.Trim('"')}'>{realText}</option>\n";
                        i++;
                    }
                }

                comboInnerCode += "\t\t\t</select>\n";

                if (InputEnabled.ExpressionBool)
                {
                    var inputStyle = GetInputStyle() + "\"";
                    comboInnerCode += $"\r\n            <input type=\"search\" id=\"{Name.Text}Edit\" list=\"{Name.Text}List\" {inputStyle} />\r\n            <datalist id=\"{Name.Text}List\">\r\n";
                    // Datalist ids restart at zero and carry a "List" suffix, so they don't clash
                    // with the select's option ids. Only "@" entries get an id here, and the check
                    // runs after trimming quotes rather than whitespace.
                    i = 0;
                    foreach (var item in CBItems)
                    {
                        var real = item.Text.Expression.Trim('"');
                        if (real.StartsWith('@'))
                        {
                            comboInnerCode += "\t\t\t\t" + $"<option id=\"opt{i}{Name.Text}List\" value=\"{real}\"/>" + "\n";
                        }
                        else
                        {
                            comboInnerCode += $"\t\t\t\t<option value=\"{real}\"/>\n";
                        }
                        i++;
                    }
                    comboInnerCode += "           </datalist>\r\n";
                }

                return comboInnerCode;
            }
        }

        private string GetInputStyle()
        {
            string a = "";
            // A missing corner radius falls back to 0px; the border is transparent and the text
            // color follows the foreground color.
            a = "border-radius:" + (CornerRadius?.CornerRadius ?? 0) + "px; border-color:transparent; color:" + Foreground.GetSelectedColorHexaWithOpacity() + "; outline:none;";

            string b = "";
            // Top maps to "Flex-end" and Bottom to "Start"; any unknown mode leaves align-items
            // empty.
            switch (ItemsList.SelectedIndexVertical)
            {
                case (int)GSelectIndexEnumVerticalMode.Top:
                    b = "Flex-end"; break;
                case (int)GSelectIndexEnumVerticalMode.Center:
                    b = "Center"; break;
                case (int)GSelectIndexEnumVerticalMode.Bottom:
                    b = "Start"; break;
                default: b = ""; break;
            }

            string c = "";
            switch (ItemsList.SelectedIndexHorizontal)
            {
                case (int)GSelectIndexEnumHorizontalMode.Left:
                    c = "Left"; break;
                case (int)GSelectIndexEnumHorizontalMode.Center:
                    c = "Center"; break;
                case (int)GSelectIndexEnumHorizontalMode.Right:
                    c = "Right"; break;
                default: c = ""; break;
            }
            string d = "align-items:" + b + "; Text-align:" + c + "; Text-align-last:" + c + ";";

            // Offset is the length between the first quote and the final character. For
            // `style="a;"` (length 10, quote at 6), offset is 10-6-2=2 and the substring is "a;".
            // The caller appends the closing quote.
            int offset = GetLegendStyle.Length - GetLegendStyle.IndexOf("\"") - 2;
            // The input sits 1px inside the control, 21px narrower and 6px shorter than it, and is
            // layered at the same z-index.
            return " style=\"margin: 2px; position:absolute; top:" + ((int)Location.Top.Value + 1) + "px; left:" + ((int)Location.Left.Value + 1) + "px; width:" +
                (Math.Round((decimal)this.Size._Width, 0) - 21) + "px; height:" + (Math.Round((decimal)this.Size._Height, 0) - 6) + "px; z-index: " + ZIndex + ";"
                + this.Background?.GetHTML("background", this.Size._Width - 21, this.Size._Height - 2, this.ParentDocument?.WebRelativePath) + ";" + a + d + GetLegendStyle.Substring(GetLegendStyle.IndexOf("\"") + 1, offset);
        }

        private string ConnectVector(string vectorNameString, string name, ref int ItemIndex)
        {
            string toReturn = "";
            string direction = "";
            if (ItemsList.SelectedIndexHorizontal == (int)GSelectIndexEnumHorizontalMode.Right)
            {
                direction = " direction: rtl;";
            }

            // The lookup uses the whole trimmed expression, including the leading "@".
            var vector = TagManager.GetRuntimeTagFromTagName(vectorNameString);

            List<ITag> flattenedList = new List<ITag>();

            // A dynamic vector yields a single option named after the vector, and its id is
            // recorded for later use. `flattenedList` then stays empty, so the loop below emits
            // nothing.
            if (vector is DynamicVector)
            {
                var TagDynVect = vector as DynamicVector;
                string s = $"\t\t\t\t<option id=\"opt{ItemIndex}{name}\" {GetLegendStyle.Insert(GetLegendStyle.Length - 1, direction)}" +
                           $" value='{ItemIndex}'>{'@' + TagDynVect.AtomicName}</option>\n";//vect name
                hasDynamicItems = true;

                if (itemStrings == null)
                {
                    itemStrings = new List<string>();
                }

                itemStrings.Add("opt" + ItemIndex.ToString() + name);

                toReturn += s;
                ItemIndex++;
            }
            else
            {
                // Other tags are flattened into their component tags, and each one becomes an
                // option.
                TagManager.GetAllITags(vector, flattenedList);
            }

            int j = 0;
            while (j < flattenedList.Count)
            {
                // Each flattened tag is cast to `ITypeString` to read its atomic name.
                var v = (ITypeString)flattenedList[j];

                // The option value is the running index, not the tag's content, so a selection
                // reports a position.
                toReturn += $"\t\t\t\t<option id=\"opt{ItemIndex}{name}\" {GetLegendStyle.Insert(GetLegendStyle.Length - 1, direction)}" +
                    $"value='{ItemIndex}'>{"@"+v.AtomicName}</option>\n";//vect name

                // Advancing the shared index lets the caller's later plain options continue the
                // numbering without duplicate ids.
                ItemIndex++;
                j++;
            }
            return toReturn;
        }

        #endregion
    }
}
