/*
 * Builds a JavaScript snippet for the list box's HTML output. When language support is enabled, it
 * sets the element's title from the tooltip expression and each option's text from its item
 * expression.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using Graphics.Helpers;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// ListBox
    /// </summary>
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        public override string HTMLLanguageCode
        {
            get
            {
                // Stays empty when language support is off, or when neither the tooltip nor any
                // item has an expression.
                var code = "";

                if (LanguageHelper.IsLanguageEnabled && 
                    Tooltip != null &&
                    !string.IsNullOrEmpty(Tooltip.Expression))
                {
                    Tooltip.UpdateLanguageExpression(Tooltip.Expression);

                    // The title assignment is emitted only when the tooltip's logical expression
                    // contains a tag expression.
                    if (Tooltip.LogicalExpr.HasTagExpression)
                        code = @$"
                document.getElementById('{Name.Text}').title = {LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression)}";
                }

                // j counts every item, including skipped ones, so option ids keep matching item
                // positions; if item 1 has empty text, item 2 still targets #opt2.
                int j = 0;
                foreach (var item in LBItems)
                {
                    var sText = item.Text.Expression;

                    if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(sText))
                    {
                        code += $@"
                $('#opt{j}').text({LanguageHelper.GetHtmlLanguegeValue(sText, false)});
";
                    }
                    j++;
                }

                return code;
            }
        }
    }
}
