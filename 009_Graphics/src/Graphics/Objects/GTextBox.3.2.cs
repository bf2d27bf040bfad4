/*
 * Builds the HTML for a text box from its settings. It reads the password flag, the vertical
 * alignment index, the wrapping index and the bound expression, then emits either an input element
 * or a textarea. The expression goes into the value attribute or the element body. A kiosk
 * placeholder is substituted last.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Text;

namespace Graphics.Objects
{
    public partial class GTextBox : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, Properties.IScriptSetText
    {
        public override string HTMLBodyCode
        {
            get
            {
                string _kioskCode = "";
                string _actionClass = "";
                string _exp;
                StringBuilder html;
                // Index 0 maps to Top, 1 to Center and 2 to Bottom.
                int verticalAlign = TextVerticalAlign.SelectedIndex;
                string verticalAlignText;
                string type;
                string tag1;
                string tag2;

                string tooltip = GetTooltipValue();


                // Without a password, the type attribute is written empty.
                if (!Password.Value)
                    type = "";
                else
                    type = "password";

                switch (verticalAlign)
                {
                    case 0: //Top
                        verticalAlignText = "Top";
                        break;
                    case 1: //Center
                        verticalAlignText = "Center";
                        break;
                    case 2: //Bottom
                        verticalAlignText = "Bottom";
                        break;
                    // Any other index falls back to Top.
                    default:
                        verticalAlignText = "Top";
                        break;
                }

                html = new StringBuilder();

                // Because _actionClass is empty, the class comes only from HTMLActionClass, and
                // the attribute is omitted when that result is null or empty.
                string _styleClass = HTMLActionClass() + _actionClass;

                string _class;

                if (!String.IsNullOrEmpty(_styleClass))
                {
                    _class = " class=\"" + _styleClass + "\"";
                }
                else
                {
                    _class = "";
                }


                // A whole quoted literal keeps its quotes as &quot; so it cannot end the value
                // attribute early.
                if (expressionValue.Expression.StartsWith("\"") && expressionValue.Expression.EndsWith("\""))
                {
                    _exp = expressionValue.Expression.Replace("\"", "&quot;");
                }
                else
                if (expressionValue.Expression.StartsWith("\"") && expressionValue.Expression.EndsWith("\";"))
                {

                    _exp = expressionValue.Expression.Replace("\"", "&quot;");

                }
                else
                if (expressionValue.Expression.Contains("@@"))
                {
                    // Quotes are present, so @@ collapses to @ and the quotes are escaped;
                    // otherwise the expression, including @@, passes through unchanged.
                    _exp = expressionValue.Expression.Contains("\"") ? expressionValue.Expression.Replace("@@", "@").Replace("\"", "&quot;") : expressionValue.Expression;
                }
                else
                {
                    // Double quotes become single quotes and line breaks become spaces, so a"b
                    // followed by CRLF and then c yields a'b c.
                    _exp = expressionValue.Expression.Replace("\"", "'");
                    _exp = _exp.Replace("\r\n", " ").Replace("\r", " ");
                }

                // A password or wrap index 1 selects an input with no closing tag; every other
                // case selects a textarea.
                if (Password.Value || TextWrapping.SelectedIndex == 1) //Wrap
                    tag1 = "<input ";
                else
                    tag1 = "<textarea ";

                if (Password.Value || TextWrapping.SelectedIndex == 1) //Wrap
                    tag2 = "";
                else
                    tag2 = "</textarea>";


                // For an input, the expression fills value and the body is empty; for a textarea,
                // value is empty and the body holds the expression followed by the closing tag.
                html.AppendLine(string.Format(tag1 + _class + " title='{6}' id=\"{0}\" type=\"{1}\" {2} value=\"{3}\" data-vertical-align=\"{4}\"[KIOSKCODE]>{5}",
                    Name.Text, type, GetStyle,
                    (TextWrapping.SelectedIndex == 1) || Password.Value ?
                        _exp : "",
                    verticalAlignText,
                    (TextWrapping.SelectedIndex == 1) || Password.Value ?
                        tag2 : _exp + tag2, tooltip));

                // The token is replaced after formatting, and _kioskCode stays empty here.
                html = html.Replace("[KIOSKCODE]", _kioskCode);

                return html.ToString();
            }
        }
    }
}
