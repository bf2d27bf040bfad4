/*
 * Generates JavaScript text for an HTML export that colours a named element according to a tag
 * value. HTMLDynamicFill writes a two-colour array and a wrapper function that calls
 * generateDynamicFill. It then registers the main tag expression, plus any min/max limit
 * expressions, through AddExpressionToList, using the parent GDocument to resolve tag names.
 * FormatScreenTag rewrites screen-tag references (those starting with '#') into the key form the
 * generated script looks up. IsTransparentBrush reports whether the selected brush is a fully
 * transparent solid colour.
 */
using Editors;
using Graphics.Helpers;
using System;
using System.Windows.Media;
using Kernel;
using Kernel.Helpers;
using System.ComponentModel;
using System.Windows;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush: AbstractPropertyContainer,ICloneable,IComparable,IGraphicProperty, ICommonProperty, ITooltip
    {
        public string HTMLDynamicFill(string name, GDocument parent)
        {
            string generated = string.Empty;
            // Returns an empty string when there is no parent or no tag, so a caller can append
            // the result without checking.
            if (parent == null || string.IsNullOrEmpty(dynamicFillTag))
                return generated;

            string method = "DynamicFill" + name;
            string tag;
            // Parse always receives an '@'-prefixed tag. The resolved tag is joined to the
            // function name with '$' to build the expression registered further down.
            parent.Parse(dynamicFillTag.StartsWith("@") ? dynamicFillTag : "@" + dynamicFillTag, out tag, false, false);
            string expression = method + "$" + tag;

            // Both brushes are cast to SolidColorBrush. ScA is formatted with the current culture,
            // so a comma separator is replaced, turning "0,5" into "0.5" for JavaScript.
            string backgroundColor = "rgba(" + ((SolidColorBrush)DynamicFillBackground).Color.R + ", " + ((SolidColorBrush)DynamicFillBackground).Color.G + ", " + ((SolidColorBrush)DynamicFillBackground).Color.B + ", " + ((SolidColorBrush)DynamicFillBackground).Color.ScA.ToString().Replace(",", ".") + ")";
            string fillColor = "rgba(" + ((SolidColorBrush)DynamicFill).Color.R + ", " + ((SolidColorBrush)DynamicFill).Color.G + ", " + ((SolidColorBrush)DynamicFill).Color.B + ", " + ((SolidColorBrush)DynamicFill).Color.ScA.ToString().Replace(",", ".") + ")";
            string indent = "\t\t\t";

            generated += indent + name + ".dynamicFillColors = [];\n";
            // Background goes in at index 0 and the fill colour at index 1.
            generated += indent + name + ".dynamicFillColors.push('" + backgroundColor + "');\n";
            generated += indent + name + ".dynamicFillColors.push('" + fillColor + "');\n";
            generated += indent + "function " + method + "()\n";
            generated += indent + "{\n";

            string limits = "";
            // Explicit limit arguments are added only when the flag is set and false; a null flag
            // adds none. Values starting with '#' become runtime screen-tag lookups, and other
            // values are passed as quoted literals.
            if (dynamicFillUseTagLimits.HasValue && !dynamicFillUseTagLimits.Value)
            {
                string minValue = dynamicFillMinValue.StartsWith('#')
                    ? "GetTagFromScreenTag('" + FormatScreenTag(dynamicFillMinValue.Substring(1)) + "')"
                    : "'" + dynamicFillMinValue + "'";
                string maxValue = dynamicFillMaxValue.StartsWith('#')
                    ? "GetTagFromScreenTag('" + FormatScreenTag(dynamicFillMaxValue.Substring(1)) + "')"
                    : "'" + dynamicFillMaxValue + "'";
                limits += ", " + minValue + ", " + maxValue;
            }

            // A plain tag is passed by name. A '#' screen tag is resolved at runtime, and the call
            // is skipped while its value is still undefined.
            if (!dynamicFillTag.StartsWith("#"))
            {
                generated += indent + "\t" + name + ".generateDynamicFill('" + dynamicFillTag + "', '" + name + "', " + dynamicFillOrientation.ToString() + ", " + dynamicFillFlip.ToString().ToLower() + limits + ");\n";
            }
            else
            {
                string screenTag = FormatScreenTag(dynamicFillTag.Substring(1));
                generated += indent + "\tif (ScriptTagValues[GetKey('" + screenTag + "')] != undefined)\n";
                generated += indent + "\t\t" + name + ".generateDynamicFill(GetTagFromScreenTag('" + screenTag + "'), '" + name + "', " + dynamicFillOrientation.ToString() + ", " + dynamicFillFlip.ToString().ToLower() + limits + ");\n";
            }

            generated += indent + "}\n";

            string parsedExpression = parent.ParseAddExpressionTags(expression);
            generated += indent + "AddExpressionToList('" + parsedExpression + "');\n";

            string minExpression = null;
            string maxExpression = null;
            if (dynamicFillUseTagLimits.HasValue)
            {
                if (dynamicFillUseTagLimits.Value)
                {
                    // With tag limits, text up to and including the last ';' is kept and the
                    // integer of MinValue or MaxValue is appended. Without a ';', an expression
                    // ending in '#' gets ".MINVALUE" or ".MAXVALUE". Otherwise no limit
                    // expressions are made.
                    int index = parsedExpression.LastIndexOf(';');
                    if (index != -1)
                    {
                        minExpression = parsedExpression.Substring(0, index + 1) + (int)Kernel.Tag.PropArrayNames.MinValue;
                        maxExpression = parsedExpression.Substring(0, index + 1) + (int)Kernel.Tag.PropArrayNames.MaxValue;
                    }
                    else if (parsedExpression.EndsWith('#'))
                    {
                        minExpression = parsedExpression + "." + Kernel.Tag.PropArrayNames.MinValue.ToString().ToUpper();
                        maxExpression = parsedExpression + "." + Kernel.Tag.PropArrayNames.MaxValue.ToString().ToUpper();
                    }
                }
                else
                {
                    // Only tag references ('@' or '#') are registered as limit expressions, since
                    // literal limits were already written into the call.
                    if (dynamicFillMinValue.StartsWith('@') || dynamicFillMinValue.StartsWith('#'))
                    {
                        string minTag;
                        parent.Parse(dynamicFillMinValue, out minTag, false, false);
                        minExpression = parent.ParseAddExpressionTags(method + "$" + minTag);
                    }

                    if (dynamicFillMaxValue.StartsWith('@') || dynamicFillMaxValue.StartsWith('#'))
                    {
                        string maxTag;
                        parent.Parse(dynamicFillMaxValue, out maxTag, false, false);
                        maxExpression = parent.ParseAddExpressionTags(method + "$" + maxTag);
                    }
                }
            }

            // A null or empty limit expression is not emitted.
            if (!string.IsNullOrEmpty(minExpression))
                generated += indent + "AddExpressionToList('" + minExpression + "');\n";

            if (!string.IsNullOrEmpty(maxExpression))
                generated += indent + "AddExpressionToList('" + maxExpression + "');\n";

            return generated;
        }
        /// <summary>
        /// Splits at whichever of '.' or '[' comes first, inserts '#', and upper-cases the rest.
        /// For example, "Pump1.Speed" becomes "Pump1#.SPEED", "Arr[2].x" becomes "Arr#[2].X", and
        /// "Pump1" becomes "Pump1#".
        /// </summary>
        public string FormatScreenTag(string screenTag)
        {
            string firstPart;
            string lastPart;
            int idx1 = screenTag.IndexOf(".");
            int idx2 = screenTag.IndexOf("[");
            if (idx1 == -1 && idx2 == -1)
            {
                firstPart = screenTag;
                lastPart = "";
            }
            else
            {
                int minIndx;
                if (idx1 != -1 && idx2 == -1)
                {
                    minIndx = idx1;
                }
                else if (idx1 == -1 && idx2 != -1)
                {
                    minIndx = idx2;
                }
                else
                {
                    // When both separators occur, the earlier one wins, so "a[1].b" splits at '['.
                    minIndx = Math.Min(idx1, idx2);
                }

                firstPart = screenTag.Substring(0, minIndx);
                lastPart = screenTag.Substring(minIndx);
            }
            return firstPart + "#" + lastPart.ToUpper();
        }

        [Browsable(false)]
        public bool IsTransparentBrush
        {
            get
            {
                // Only a SolidColorBrush with alpha 0 counts; any other brush type returns false.
                return this.SelectedBrush is SolidColorBrush solidBrush 
                    && solidBrush.Color.A == 0;
            }
        }
    }
}
