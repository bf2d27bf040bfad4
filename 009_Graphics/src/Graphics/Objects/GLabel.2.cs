/*
 * Builds the HTML markup for a label. An outer div carries the element name as its id, plus an
 * optional tooltip, the GetStyle output and an optional action class. It wraps an inner div whose
 * inline flex style sets the size, padding, fill and alignment of the expression text.
 */
using System.Windows;
using Kernel;
using ConfigSuite.AttributeHelper;
using System;
using System.Linq;
using Kernel.Tag;
using Kernel.Exceptions;
using System.Windows.Controls;
using System.Runtime;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// Classe rappresentante un TextBlock all'interno della grafica di un symbol
    /// </summary>
    public partial class GLabel : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IScriptSetText
    {
        #region Public Properties
        public override string HTMLBodyCode
        {
            get
            {
                // The class and title attributes are omitted when their values are null or empty,
                // which leaves only a blank space in the tag.
                string HTMLActionClass = !string.IsNullOrEmpty(this.HTMLActionClass()) ? $"class=\"{this.HTMLActionClass()}\"" : "";
                string tooltip = !string.IsNullOrEmpty(this.GetTooltipValue()) ? $"title=\"{this.GetTooltipValue()}\"" : "";
                string textFill = HasTwoCharHexColor() ? BuildTextFillStyle() : "";
                // This value is used as both top and bottom padding: Size/26*6, truncated, minus
                // 2, never below 0. For example, size 26 gives 6-2=4px, while size 8 gives 1-2=-1,
                // clamped to 0.
                int fontSize = Math.Max((int)((this.Format.Size / 26.0) * 6.0) - 2, 0);
                string HTMLDisplay = String.Format("padding-top:{0}px; padding-bottom:{0}px;", fontSize);
                string topBottomMargin = HTMLDisplay;
                string HTMLDisplayFlex = "display:flex;";

                string HTMLTextAlign;
                // Any value other than Center, Right or Justify, including an unknown one, falls
                // back to flex-start.
                switch (TextAlign.SelectedValue)
                {
                    case "Center":
                        HTMLTextAlign = "justify-content:center;";
                        break;
                    case "Right":
                        HTMLTextAlign = "justify-content:flex-end;";
                        break;
                    case "Justify":
                        HTMLTextAlign = "justify-content:space-between;";
                        break;
                    default:
                        HTMLTextAlign = "justify-content:flex-start;";
                        break;
                }
                // Index 1 centers and 2 aligns to the bottom; any other index aligns to the top.
                string HTMLTextVerticalAlign = TextVerticalAlign.SelectedIndex switch
                {
                    1 => "align-items:center;",
                    2 => "align-items:flex-end;",
                    _ => "align-items:flex-start;"
                };

                // The cast truncates, so a height of 100.7 becomes 100px.
                string heightDisplay = $"height: {(int)Size.Height.Value}px;";
                string widthDisplay = $"width: {(int)Size.Width.Value}px;";

                return $"<div id=\"{Name.Text}\" " +
                        $"{tooltip} " +
                        $"{GetStyle} " +
                        $"{HTMLActionClass}><div id=\"{Name.Text}_Text\" style=\"" +
                        $"{heightDisplay} " +
                        $"{widthDisplay} " +
                        $"{textFill} " +
                        $"{topBottomMargin} " +
                        $"{HTMLDisplayFlex} " +
                        $"{HTMLTextAlign} " +
                        $"{HTMLTextVerticalAlign}\">{expression.Expression}</div></div>";
            }
        }
        #endregion

    }
}
