/*
 * Renders the combo box as HTML: a select element built from the configured items. Items starting
 * with '@' expand into one option per tag. When input is enabled, a search input and a datalist
 * follow the select so the user can type a value. HTMLBodyCode drives the output and calls
 * BuildTagOptions for tag items and BuildAlignmentStyle for the input's style. A counter passed by
 * reference numbers option ids in order across both paths.
 */
using Graphics.Objects.Properties;
using ConfigSuite.AttributeHelper;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using Kernel;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        public override string HTMLBodyCode
        {
            get
            {
                // cptr numbers the option ids. It is shared by ref with BuildTagOptions so ids
                // stay sequential across plain and tag options.
                int cptr = 0;
                string onChange;
                string disabled;
                string classValue;
                string direction;
                if (IsEnabled.ExpressionBool) disabled = ""; else disabled = "disabled ";

                if (!String.IsNullOrEmpty(HTMLActionClass())) classValue = $" class=\"{HTMLActionClass()}\" "; else classValue = "";

                // The handler copies the chosen option's text into the element after the select,
                // which is the search input emitted below. With no selection it writes an empty
                // string.
                if (InputEnabled.ExpressionBool) onChange = "onchange='this.nextElementSibling.value = (this.selectedIndex !== -1) ? this.options[this.selectedIndex].text :\"\"'"; else onChange = "";

                string name = Name.Text;
                string tooltip = GetTooltipValue();

                string value = "\n\t\t\t";
                value += $"<select id=\"{name}\" name=\"{name}\" {classValue} title=\"{tooltip}\" value=\"-1\" {onChange} {disabled} {GetStyle}\">";
                value += "\n";

                direction = "";
                // Horizontal index 2 (Right) also sets right-to-left direction on each plain
                // option.
                if (ItemsList.SelectedIndexHorizontal == 2) direction = "direction: rtl;";

                foreach (var v in CBItems)
                {
                    // A whitespace-trimmed expression starting with '@' names a tag and is
                    // expanded by BuildTagOptions instead of producing a single option.
                    if (v.Text.Expression.Trim().StartsWith('@'))
                    {
                        value += BuildTagOptions(v.Text.Expression.Trim(), name, ref cptr);
                        continue;
                    }
                    // Items starting with '#' still produce an option, hidden and with empty text,
                    // so their value stays in the list.
                    bool hidden = v.Text.Expression.Trim().StartsWith('#');
                    string _Style;
                    if (hidden) _Style = "display:none;"; else _Style = "";
                    string text;
                    if (hidden) text = ""; else text = v.Text.Expression.Trim('"');

                    // The last character of GetLegendStyle is dropped so the direction and hiding
                    // rules land inside the style attribute before the quote is appended again.
                    value = value + $"\t\t\t\t<option id=\"opt{cptr}{name}\" {GetLegendStyle.Substring(0, GetLegendStyle.Length - 1) + direction + _Style + "\""} value='{v.Text.Expression.Trim('"')}'>{text}</option>\n";
                    cptr++;
                }

                value = value + "\t\t\t</select>\n";

                if (InputEnabled.ExpressionBool)
                {
                    string textValue;
                    textValue = BuildAlignmentStyle() + "\"";
                    value += $"\r\n" +
                        $"            <input type=\"search\" id=\"{name}Edit\" list=\"{name}List\" {textValue} />\r\n" +
                        $"            <datalist id=\"{name}List\">\r\n";
                    // Datalist entries use the item index i rather than cptr, so a tag item gets
                    // one entry holding its raw '@' expression.
                    for (int i = 0; i < CBItems.Count; i++)
                    {
                        string _Value = CBItems[i].Text.Expression.Trim('"');
                        if (_Value.StartsWith('@'))
                        {
                            value = value + "\t\t\t\t" + $"<option id=\"opt{i}{name}List\" value=\"{_Value}\"/>" + "\n";
                            continue;
                        }
                        value = value + $"\t\t\t\t<option value=\"{_Value}\"/>" + "\n";
                    }
                    value = value + "           </datalist>\r\n";
                }

                return value;
            }
        }

        private string BuildAlignmentStyle()
        {
            string alignItemsValue = "";
            string justifyContentValue = "";

            string style = $"border-radius:{CornerRadius?.CornerRadius ?? 0d}px; border-color:transparent; color:{Foreground.GetSelectedColorHexaWithOpacity()}; outline:none;";

            // Index values outside 0–2 leave the property empty.
            if (ItemsList.SelectedIndexVertical == 0)
            {
                alignItemsValue = "Center";
            }
            else if (ItemsList.SelectedIndexVertical == 1)
            {
                alignItemsValue = "Flex-end";
            }
            else if (ItemsList.SelectedIndexVertical == 2)
            {
                alignItemsValue = "Start";
            }

            if (ItemsList.SelectedIndexHorizontal == 0)
            {
                justifyContentValue = "Left";
            }
            else if (ItemsList.SelectedIndexHorizontal == 1)
            {
                justifyContentValue = "Center";
            }
            else if (ItemsList.SelectedIndexHorizontal == 2)
            {
                justifyContentValue = "Right";
            }

            string selectStyle = $"align-items:{alignItemsValue}; Text-align:{justifyContentValue}; Text-align-last:{justifyContentValue};";

            // This is the length of the text between the first quote and the last character of
            // GetLegendStyle. For s="ab", IndexOf gives 2, so the length is 6 - 2 - 2 = 2 and
            // Substring(3, 2) gives "ab".
            int legendLength = GetLegendStyle.Length - GetLegendStyle.IndexOf("\"") - 2;

            // The box sits one pixel inside the control's location and shrinks by 21 px in width
            // and 6 px in height, so a width of 150.4 rounds to 150 and becomes 129. The attribute
            // is left open because the caller appends the closing quote.
            string value = $" style=\"margin: 2px; position:absolute; top:{(int)Location.Top.Value + 1}px; left:{(int)Location.Left.Value + 1}px; width:{Math.Round((decimal)Size._Width, 0) - 21}px; height:{Math.Round((decimal)Size._Height, 0) - 6}px; z-index: {ZIndex};" +
                $"{Background?.GetHTML("background", Size._Width - 21, Size._Height - 2, ParentDocument?.WebRelativePath)};" +
                $"{style}" +
                $"{selectStyle}" +
                $"{GetLegendStyle.Substring(GetLegendStyle.IndexOf("\"") + 1, legendLength)}";

            return value;
        }

        private string BuildTagOptions(string tagName, string Name, ref int cptr)
        {
            string value = "";
            string str;
            string root = "";

            // Inserted before the last character of GetLegendStyle, so the rule falls inside the
            // style attribute.
            if (ItemsList.SelectedIndexHorizontal == 2) root = @" direction: rtl;";

            ITypeString runtimeTag = TagManager.GetRuntimeTagFromTagName(tagName);

            List<ITag> iTags = new();

            // A dynamic vector renders one option for the whole vector, flags the control for
            // reload and records the option id. optionIds is created on first use.
            if (runtimeTag is DynamicVector)
            {
                str = $"\t\t\t\t<option id=\"opt{cptr}{Name}\" {GetLegendStyle.Insert(GetLegendStyle.Length - 1, root)} value='{cptr}'>@{((DynamicVector)runtimeTag).AtomicName}</option>\n";
                dynamicReload = true;
                if (optionIds == null)
                {
                    optionIds = new();
                }
                optionIds.Add("opt" + cptr.ToString() + Name);
                value += str;
                cptr++;
                return value;
            }

            // Other tags fill iTags, and each one gets an option whose value is the counter, not
            // the tag name. An empty list adds nothing and leaves cptr unchanged.
            TagManager.GetAllITags(runtimeTag, iTags);

            for (int i = 0; i < iTags.Count; i++)
            {
                str = $"\t\t\t\t<option id=\"opt{cptr}{Name}\" {GetLegendStyle.Insert(GetLegendStyle.Length - 1, root)}value='{cptr}'>@{iTags[i].AtomicName}</option>\n";
                value += str;
                cptr++;
            }

            return value;
        }
    }
}
