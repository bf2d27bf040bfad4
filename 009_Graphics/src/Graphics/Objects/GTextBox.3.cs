/*
 * Builds the HTML markup for the text box from its properties and bound expression. It emits a
 * textarea for wrapped plain text, or an input element when TextWrapping index is 1 or Password is
 * set. The expression is escaped one of three ways, and the result fills a format template with
 * name, type, style, value, vertical alignment and tooltip.
 */
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects
{
    /// <summary>
    /// textbox
    /// </summary>
    public partial class GTextBox : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IScriptSetText
    {
        public override string HTMLBodyCode
        {
            get
            {
                // Being empty, this always removes the [KIOSKCODE] placeholder from the result.
                var finalState = "";

                string type = "";
                if (this.Password.Value)
                {
                    type = "password";
                }

                var _TooltipValue = this.GetTooltipValue();

                string classess = HTMLActionClass();
                var classNames = !string.IsNullOrEmpty(classess) ? " class=\"" + classess + "\"" : "";

                var _Header = "<textarea ";

                // For an input element the text goes into the value attribute, not the element
                // body.
                if (TextWrapping.SelectedIndex == 1 || Password.Value)
                {
                    _Header = "<input ";
                }

                // Only a textarea gets a closing tag, and its text is placed before it in the
                // body.
                var value = TextWrapping.SelectedIndex == 1 || Password.Value ? "" : "</textarea>";

                var alignV = "Top";
                // Index 0 or any unlisted index keeps "Top".
                switch (TextVerticalAlign.SelectedIndex)
                {
                    case 1:
                        alignV = "Center";
                        break;

                    case 2:
                        alignV = "Bottom";
                        break;
                }

                var expression = this.expressionHolder.Expression;
                var _Value_ = (!expression.Contains("\"")) ? expression : expression.Replace("\"", "&quot;");
                var _Value_WithExpression = (!expression.Contains("\"")) ? expression : expression.Replace("@@", "@").Replace("\"", "&quot;");
                var _Value_WithExpression_Enum = (!expression.Contains("\"")) ? expression : expression.Replace("\"", "'");

                var title = " title='";
                // A quoted literal keeps quotes as &quot;, so "\"Hi\"" becomes &quot;Hi&quot;.
                // Otherwise quotes become apostrophes and line breaks become spaces, unless "@@"
                // appears.
                if (expression.StartsWith("\"") && (expression.EndsWith("\"") || expression.EndsWith("\";")))
                {
                    title = "title='";
                }
                else if (expression.Contains("@@"))
                {
                    _Value_ = _Value_WithExpression;
                }
                else
                {
                    _Value_ = _Value_WithExpression_Enum.Replace("\r\n", " ").Replace("\r", " ");
                }

                // Placeholder {6} holds the tooltip inside the single-quoted title attribute.
                var drag = _Header + classNames + title + "{6}' id=\"{0}\" type=\"{1}\" {2} value=\"{3}\" data-vertical-align=\"{4}\"[KIOSKCODE]>{5}";

                // For a password box with expression "\"Hi\"", this yields type="password",
                // value="&quot;Hi&quot;" and an empty body; a textarea instead gets value="" and
                // the text plus "</textarea>" as its body.
                var tmpString = string.Format(drag, Name.Text, type, GetStyle, TextWrapping.SelectedIndex == 1 || Password.Value ? _Value_ : "", alignV, TextWrapping.SelectedIndex == 1 || Password.Value ? value : _Value_ + value, _TooltipValue) + Environment.NewLine;
                return tmpString.Replace("[KIOSKCODE]", finalState);
            }
        }
    }
}
