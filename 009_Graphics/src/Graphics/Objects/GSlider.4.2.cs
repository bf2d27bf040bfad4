/*
 * Builds the HTML for a range slider: an input of type range inside a positioned div. The step,
 * minimum, maximum and value expressions each go through the same three-way quoting rule so they
 * can sit inside double-quoted attributes. A Float tag in the value expression can turn an empty
 * step into "any". The vertical offset comes from the height, the thickness and the vertical
 * alignment, and all the parts are joined in one string.Format call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GSlider : AbstractGObjectWithActionRotatable, IEventHandler
    {
        #region Properties

        /// <summary>
        /// Each read rebuilds the markup from the current property values.
        /// </summary>
        public override string HTMLBodyCode
        {
            get
            {
                string tootipvalue = GetTooltipValue();
                string prefixStr = "";
                // The div gets the id "div" plus Name and the object's style. The input tag opened
                // here is closed by the format string, with closeDivStr placed after it as
                // argument 7.
                string output = "<div id='div" + this.Name.Text + "' " + this.GetStyle + "><input ";
                string closeDivStr = "</div>";
                StringBuilder builder = new StringBuilder();

                // Commas in the result become points before it goes into the step attribute, so a
                // decimal comma such as 0,5 is written as 0.5.
                string stepStr = "";
                string step = stepFrequency.Expression;
                // A quoted literal has its quotes turned into &quot; so it cannot end the
                // attribute; other expressions get single quotes instead, because the value sits
                // inside a double-quoted attribute.
                if (step.StartsWith("\"") && (step.EndsWith("\"") || step.EndsWith("\";")))
                    stepStr = step.Contains("\"") ? step.Replace("\"", "&quot;") : step;
                else if (step.Contains("@@"))
                    stepStr = step.Contains("\"") ? step.Replace("@@", "@") : step;
                else
                    stepStr = step.Contains("\"") ? step.Replace("\"", "'") : step;

                // Only an empty step is replaced. If any tag found in the value expression has
                // type Float, the step becomes "any" so the browser accepts non-integer values;
                // tags of other types leave it empty.
                if (!string.IsNullOrEmpty(Value.Expression) && string.IsNullOrEmpty(stepStr)
                    && (Value.Expression.Contains('#') || Value.Expression.Contains('@')))
                {
                    List<string> tags = AbstractGObject.GetTagsInExpression(Value.Expression);
                    for (int k = 0; k < tags.Count; k++)
                    {
                        if (GetTagType(tags[k]) == "Float")
                        {
                            stepStr = "any";
                            break;
                        }
                    }
                }

                string minStr = "";
                string min = minimum.Expression;
                // Same quoting rule as for the step; the result fills the min attribute, as the
                // next block does for max.
                if (min.StartsWith("\"") && (min.EndsWith("\"") || min.EndsWith("\";")))
                    minStr = min.Contains("\"") ? min.Replace("\"", "&quot;") : min;
                else if (min.Contains("@@"))
                    minStr = min.Contains("\"") ? min.Replace("@@", "@") : min;
                else
                    minStr = min.Contains("\"") ? min.Replace("\"", "'") : min;

                string maxStr = "";
                string max = maximum.Expression;
                if (max.StartsWith("\"") && (max.EndsWith("\"") || max.EndsWith("\";")))
                    maxStr = max.Contains("\"") ? max.Replace("\"", "&quot;") : max;
                else if (max.Contains("@@"))
                    maxStr = max.Contains("\"") ? max.Replace("@@", "@") : max;
                else
                    maxStr = max.Contains("\"") ? max.Replace("\"", "'") : max;

                string textStr = "";
                string value = valueExpr.Expression;
                if (value.StartsWith("\"") && (value.EndsWith("\"") || value.EndsWith("\";")))
                    textStr = value.Contains("\"") ? value.Replace("\"", "&quot;") : value;
                else if (value.Contains("@@"))
                    textStr = value.Contains("\"") ? value.Replace("@@", "@") : value;
                else
                    textStr = value.Contains("\"") ? value.Replace("\"", "'") : value;

                // Example: a height of 40 and a thickness of 2 give 20 - (8 + 18) / 2 = 7. Top
                // makes this -7, Center makes it 0, and any other alignment keeps 7 px.
                double top = Math.Round(Size._Height / 2d - (Thickness.Thickness * 4d + 18d) / 2d);
                if (VerticalAlignment.SelectedValue.Equals("Top"))
                    top *= -1d;
                else if (VerticalAlignment.SelectedValue.Equals("Center"))
                    top = 0d;

                double? fixedwidth = Size.Width.Value;
                // Width and height are rounded to whole pixels through decimal; a null Width or
                // Height makes .Value throw.
                double width = (int)Math.Round((decimal)fixedwidth.Value, 0);
                double? fixedheight = Size.Height.Value;
                double height = (int)Math.Round((decimal)fixedheight.Value, 0);

                // The tooltip and the other concatenated parts have their braces doubled, so
                // string.Format reads them as literal text. The element id and
                // the change handler are both built from Name.
                builder.AppendLine(string.Format(
                    (output + prefixStr + "title='" + tootipvalue + "'").Replace("{", "{{").Replace("}", "}}") + " id=\"{0}\" type=\"{1}\" step=\"{2}\" min=\"{3}\" max=\"{4}\" {5} value=\"{6}\" onchange=\"{0}_OnChange(this.value)\" data-step=\"{2}\">{7}",
                    this.Name.Text,
                    "range",
                    stepStr.Replace(",", "."),
                    minStr,
                    maxStr,
                    "style=\"position:absolute; left:-2px; top:" + top.ToString() + "px; width:" + width.ToString() + "px; height:" + height.ToString() + "px;\"",
                    textStr,
                    closeDivStr));

                // The result is the div, the input and the closing div, followed by the line break
                // that AppendLine adds.
                return builder.ToString();
            }
        }

        #endregion
    }
}
