/*
 * Builds the JavaScript that drives a dynamic fill in an HTML export, rewrites screen-tag paths
 * into a name#SUFFIX form, and reports whether the selected brush is a fully transparent solid
 * color. HTMLDynamicFill reads the dynamicFill fields of this partial class and uses the parent
 * GDocument to parse tags and register expressions. It emits script that stores the two fill
 * colors, defines a function calling generateDynamicFill, and adds the needed expressions to a
 * list. FormatScreenTag formats every '#'-prefixed tag written into that script.
 */
using Editors;
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Windows.Media;
using Newtonsoft.Json.Linq;
using Graphics.Objects.Properties.BrushPanel;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Cette classe contient la description d'une propriété graphique gérant un pinceau (couleur...). 
    /// Elle est représentée par un PropertyContainer en édition.
    /// </summary>
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// <summary>
        /// Returns an empty string when parent is null or no dynamic fill tag is set; otherwise
        /// returns several indented script lines named after the name argument.
        /// </summary>
        public string HTMLDynamicFill(string name, GDocument parent)
        {
            string code = string.Empty;

            if (parent != null)
            {
                if (!string.IsNullOrEmpty(dynamicFillTag))
                {
                    string tag = "DynamicFill" + name;
                    string expTag;

                    // The tag is parsed with an '@' prefix, added if missing, and the result is
                    // joined to the function name with '$' to form the expression registered
                    // later.
                    parent.Parse(dynamicFillTag.StartsWith("@") ? dynamicFillTag : "@" + dynamicFillTag, out expTag, false, false);
                    string fullExpTag = tag + "$" + expTag;

                    /* couleur de background */
                    Color c = ((SolidColorBrush)DynamicFillBackground).Color;
                    // Both casts require the brushes to be SolidColorBrush. ScA is the 0 to 1
                    // alpha; the comma is replaced so a culture with decimal commas still yields a
                    // JS number, e.g. "0,5" becomes "0.5".
                    string colorBg = "rgba(" + c.R.ToString() + ", " + c.G.ToString() + ", " + c.B.ToString() + ", " + c.ScA.ToString().Replace(",", ".") + ")";

                    /* couleur de remplissage */
                    c = ((SolidColorBrush)DynamicFill).Color;
                    string colorFg = "rgba(" + c.R.ToString() + ", " + c.G.ToString() + ", " + c.B.ToString() + ", " + c.ScA.ToString().Replace(",", ".") + ")";

                    string indent = "\t\t\t";

                    // The background color is pushed first (index 0) and the fill color second
                    // (index 1).
                    code += indent + name + ".dynamicFillColors = [];\n";
                    code += indent + name + ".dynamicFillColors.push('" + colorBg + "');\n";
                    code += indent + name + ".dynamicFillColors.push('" + colorFg + "');\n";

                    code += indent + "function " + tag + "()\n";
                    code += indent + "{\n";

                    /* regarde s'il faut utiliser les limites des tags */
                    string limits = "";
                    // When dynamicFillUseTagLimits is null or true, no limit arguments are passed.
                    // When it is false, min and max are appended as extra arguments: a '#' value
                    // becomes a GetTagFromScreenTag call and any other value a quoted literal.
                    if (dynamicFillUseTagLimits != null)
                    {
                        if (!dynamicFillUseTagLimits.Value)
                        {
                            string minValueBinding = (dynamicFillMinValue.StartsWith('#') ? "GetTagFromScreenTag('" + FormatScreenTag(dynamicFillMinValue.Substring(1)) + "')" : $"'{dynamicFillMinValue}'");
                            string maxValueBinding = (dynamicFillMaxValue.StartsWith('#') ? "GetTagFromScreenTag('" + FormatScreenTag(dynamicFillMaxValue.Substring(1)) + "')" : $"'{dynamicFillMaxValue}'");

                            limits = ", " + minValueBinding + ", " + maxValueBinding;
                        }
                    }

                    // A '#' screen tag is read through GetTagFromScreenTag, and the call only runs
                    // once its value is defined in ScriptTagValues. Any other tag is passed as a
                    // string literal.
                    if (dynamicFillTag.StartsWith('#'))
                    {
                        string screenTag = FormatScreenTag(dynamicFillTag.Substring(1));
                        code += $"{indent}\tif (ScriptTagValues[GetKey('{screenTag}')] != undefined)\n";
                        // The flip flag is lowercased so it becomes a JS boolean literal.
                        code += $"{indent}\t\t{name}.generateDynamicFill(GetTagFromScreenTag('{screenTag}'), '{name}', {dynamicFillOrientation.ToString()}, {dynamicFillFlip.ToString().ToLower()}{limits});\n";
                    }
                    else
                    {
                        code += $"{indent}\t{name}.generateDynamicFill('{dynamicFillTag}', '{name}', {dynamicFillOrientation.ToString()}, {dynamicFillFlip.ToString().ToLower()}{limits});\n";
                    }

                    code += indent + "}\n";

                    /* ajoute un tag pour le tag d'animation */
                    string exp = parent.ParseAddExpressionTags(fullExpTag);
                    code += $"{indent}AddExpressionToList('{exp}');\n";

                    /* ajoute les tags des limites */
                    string minExp = null;
                    string maxExp = null;
                    if (dynamicFillUseTagLimits != null)
                    {
                        if (dynamicFillUseTagLimits.Value)
                        {
                            // With tag limits, the min/max expressions are built from exp. If it
                            // contains ';', everything after the last ';' is replaced by the
                            // integer of MinValue or MaxValue, so "A;B;C" becomes "A;B;" plus that
                            // integer. If it instead ends with '#', "." plus the upper-cased enum
                            // name is appended. Otherwise no limit expression is added.
                            int index = exp.LastIndexOf(';');
                            if (index != -1)
                            {
                                minExp = exp.Substring(0, index + 1) + ((int)PropArrayNames.MinValue).ToString();
                                maxExp = exp.Substring(0, index + 1) + ((int)PropArrayNames.MaxValue).ToString();
                            }
                            else if (exp.EndsWith('#'))
                            {
                                minExp = exp + "." + PropArrayNames.MinValue.ToString().ToUpper();
                                maxExp = exp + "." + PropArrayNames.MaxValue.ToString().ToUpper();
                            }
                        }
                        else
                        {
                            // Only limit values starting with '@' or '#' are parsed and
                            // registered; plain literal limits add no expression.
                            if (dynamicFillMinValue.StartsWith('@') || dynamicFillMinValue.StartsWith('#'))
                            {
                                string minTag;
                                parent.Parse(dynamicFillMinValue, out minTag, false, false);
                                minExp = parent.ParseAddExpressionTags(tag + "$" + minTag);
                            }

                            if (dynamicFillMaxValue.StartsWith('@') || dynamicFillMaxValue.StartsWith('#'))
                            {
                                string maxTag;
                                parent.Parse(dynamicFillMaxValue, out maxTag, false, false);
                                maxExp = parent.ParseAddExpressionTags(tag + "$" + maxTag);
                            }
                        }
                    }

                    // Null or empty limit expressions are skipped, so at most two extra
                    // AddExpressionToList lines follow the main one.
                    if (!string.IsNullOrEmpty(minExp))
                        code += $"{indent}AddExpressionToList('{minExp}');\n";

                    if (!string.IsNullOrEmpty(maxExp))
                        code += $"{indent}AddExpressionToList('{maxExp}');\n";
                }
            }

            return code;
        }


        /// <summary>
        /// Splits at the first '.' or '[' and upper-cases everything from there on. Math.Min gives
        /// -1 when only one of the two is present, so the other index is taken instead. Example:
        /// "Pump.speed[2]" has dot 4 and bracket 10, giving "Pump#.SPEED[2]". "Pump" gives "Pump#"
        /// and "" gives "#".
        /// </summary>
        public string FormatScreenTag(string screenTag)
        {
            string formattedScreenTag = "";

            string name = "";
            int dotIndex = screenTag.IndexOf(".");
            int bracketIndex = screenTag.IndexOf("[");
            if (dotIndex == -1 && bracketIndex == -1)
            {
                name = screenTag; // Any modifier not applied
            }
            else
            {
                var minIndex = System.Math.Min(dotIndex, bracketIndex);
                if(minIndex == -1)
                {
                    if (dotIndex != -1)
                        minIndex = dotIndex;
                    else
                        minIndex = bracketIndex;
                }
                name = screenTag.Substring(0, minIndex);
                formattedScreenTag = screenTag.Substring(minIndex);
            }

            return $"{name}#{formattedScreenTag.ToUpper()}";
        }

        /// <summary>
        /// Hidden from the property browser. True only for a SolidColorBrush whose alpha byte is 0;
        /// any other brush type returns false, even if it draws nothing.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsTransparentBrush
        {
            get
            {
                if (this.SelectedBrush is SolidColorBrush)
                {
                    Color c = (this.SelectedBrush as System.Windows.Media.SolidColorBrush).Color;

                    return (c.A == 0);
                }
                else
                {
                    return false;
                }
            }
        }

    }
}
