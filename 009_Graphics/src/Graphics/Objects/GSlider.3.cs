/*
 * Builds the HTML for a slider: a div carrying the object's style that wraps an input of type
 * range. The getter turns the step, minimum, maximum and value expressions into attribute text
 * using one set of quoting rules. When no step is given and the Value expression names a tag whose
 * type is Float, it uses step "any". It computes the input's top offset from the height, line
 * thickness and vertical alignment. Each read rebuilds the string from the current property
 * values, and nothing is kept between reads.
 */
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Text;

namespace Graphics.Objects
{
    public partial class GSlider : AbstractGObjectWithActionRotatable, IEventHandler
    {
        public override string HTMLBodyCode
        {
            get
            {
                // The tooltip text ends up in the input's title attribute.
                var tooltipValue = GetTooltipValue();
                // Stays empty, so the append after "<input " adds nothing before the attributes.
                var oclick_template = "";
                var sb = new StringBuilder();
                var step = "";
                var min = "";
                var max = "";
                var value = "";

                // A quoted literal, with or without a trailing semicolon, has its double quotes
                // written as &quot; so they cannot close the attribute early.
                if ((stepFrequency.Expression.StartsWith("\"") && stepFrequency.Expression.EndsWith("\"")) ||
                    (stepFrequency.Expression.StartsWith("\"") && stepFrequency.Expression.EndsWith("\";")))
                {
                    if (stepFrequency.Expression.Contains("\""))
                        step = stepFrequency.Expression.Replace("\"", "&quot;");
                    else
                        step = stepFrequency.Expression;
                }
                else if (stepFrequency.Expression.Contains("@@"))
                {
                    // For an expression containing "@@" and a double quote, only "@@" is collapsed
                    // to "@", and the quotes stay as they are; for example a@@b"c becomes a@b"c.
                    if (stepFrequency.Expression.Contains("\""))
                        step = stepFrequency.Expression.Replace("@@", "@");
                    else
                        step = stepFrequency.Expression;
                }
                else
                {
                    // Any other expression has double quotes turned into single quotes, so f("x")
                    // becomes f('x') and fits inside the double-quoted attribute.
                    if (stepFrequency.Expression.Contains("\""))
                        step = stepFrequency.Expression.Replace("\"", "'");
                    else
                        step = stepFrequency.Expression;
                }

                // Runs only when the stepFrequency rules above produced an empty step. The first
                // tag in Value.Expression whose type is Float sets step to "any", which lets an
                // HTML range input take values between whole steps.
                if (!string.IsNullOrEmpty(Value.Expression) && string.IsNullOrEmpty(step) &&
                    (Value.Expression.Contains('#') || Value.Expression.Contains('@')))
                {
                    List<string> tags = GetTagsInExpression(Value.Expression);
                    for (int step_min_max = 0; step_min_max < tags.Count; step_min_max++)
                    {
                        if (GetTagType(tags[step_min_max]) == "Float")
                        {
                            step = "any";
                            break;
                        }
                    }
                }

                // The min attribute text comes from minimum using the same three rules as step.
                if ((minimum.Expression.StartsWith("\"") && minimum.Expression.EndsWith("\"")) ||
                    (minimum.Expression.StartsWith("\"") && minimum.Expression.EndsWith("\";")))
                {
                    if (minimum.Expression.Contains("\""))
                        min = minimum.Expression.Replace("\"", "&quot;");
                    else
                        min = minimum.Expression;
                }
                else if (minimum.Expression.Contains("@@"))
                {
                    if (minimum.Expression.Contains("\""))
                        min = minimum.Expression.Replace("@@", "@");
                    else
                        min = minimum.Expression;
                }
                else
                {
                    if (minimum.Expression.Contains("\""))
                        min = minimum.Expression.Replace("\"", "'");
                    else
                        min = minimum.Expression;
                }

                // The same rules give the max attribute text from maximum.
                if ((maximum.Expression.StartsWith("\"") && maximum.Expression.EndsWith("\"")) ||
                    (maximum.Expression.StartsWith("\"") && maximum.Expression.EndsWith("\";")))
                {
                    if (maximum.Expression.Contains("\""))
                        max = maximum.Expression.Replace("\"", "&quot;");
                    else
                        max = maximum.Expression;
                }
                else if (maximum.Expression.Contains("@@"))
                {
                    if (maximum.Expression.Contains("\""))
                        max = maximum.Expression.Replace("@@", "@");
                    else
                        max = maximum.Expression;
                }
                else
                {
                    if (maximum.Expression.Contains("\""))
                        max = maximum.Expression.Replace("\"", "'");
                    else
                        max = maximum.Expression;
                }

                // The same rules give the value attribute text from sliderValue.
                if ((sliderValue.Expression.StartsWith("\"") && sliderValue.Expression.EndsWith("\"")) ||
                    (sliderValue.Expression.StartsWith("\"") && sliderValue.Expression.EndsWith("\";")))
                {
                    if (sliderValue.Expression.Contains("\""))
                        value = sliderValue.Expression.Replace("\"", "&quot;");
                    else
                        value = sliderValue.Expression;
                }
                else if (sliderValue.Expression.Contains("@@"))
                {
                    if (sliderValue.Expression.Contains("\""))
                        value = sliderValue.Expression.Replace("@@", "@");
                    else
                        value = sliderValue.Expression;
                }
                else
                {
                    if (sliderValue.Expression.Contains("\""))
                        value = sliderValue.Expression.Replace("\"", "'");
                    else
                        value = sliderValue.Expression;
                }

                // Example: with _Height 100 and thickness 2, 100/2 - (2*4 + 18)/2 = 50 - 13 = 37.
                // Math.Round rounds a midpoint to the even number, so 36.5 becomes 36.
                var helth = Math.Round(Size._Height / 2d - (Thickness.Thickness * 4d + 18d) / 2d);
                // "Top" negates the offset to -37 in the example, "Center" sets it to 0, and any
                // other alignment keeps 37.
                if (VerticalAlignment.SelectedValue.Equals("Top"))
                    helth = -helth;
                else if (VerticalAlignment.SelectedValue.Equals("Center"))
                    helth = 0;
                // Width and height are rounded through decimal to whole pixels for the inline
                // style; midpoints go to the even number here as well.
                var width = (int)Math.Round((decimal)Size.Width.Value, 0);
                var height = (int)Math.Round((decimal)Size.Height.Value, 0);

                // The wrapper's id is "div" plus the object name, which keeps it apart from the
                // input, whose id is the bare name.
                sb.Append("<div id='div" + Name.Text + "' " + GetStyle + "><input " + oclick_template);
                // Commas in step become periods, so "0,5" is written as 0.5, and the same text
                // fills both step and data-step. A change on the slider calls a script function
                // named after the object plus _OnChange with the new value. Slot 7 closes the
                // wrapper div right after the input.
                sb.AppendLine(string.Format(@"title='{8}' id=""{0}"" type=""{1}"" step=""{2}"" min=""{3}"" max=""{4}"" {5} value=""{6}"" onchange=""{0}_OnChange(this.value)"" data-step=""{2}"">{7}", Name.Text, "range",
                step.Replace(",", "."), min, max,
                "style=\"position:absolute; left:-2px; top:" + helth + "px; width:" + width + "px; height:" + height + "px;\""
               , value, "</div>", tooltipValue));

                // The result is one line: the div with its input, followed by a line break.
                return sb.ToString();
            }
        }
    }
}
