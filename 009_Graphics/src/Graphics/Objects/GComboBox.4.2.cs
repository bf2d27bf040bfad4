/*
 * Builds the JavaScript lines a combo box adds to an HTML page for language switching. It first
 * emits a title assignment when the tooltip holds a tag expression, then one text update for each
 * item whose expression is non-empty, addressed by the item's position and the box's name.
 */
using System.Runtime.Serialization;
using System;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Kernel.Logic;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects;

[AttributeDisplayName("DisplayName_GComboBox")]
[DataContract(Name = "GComboBox", Namespace = "Graphics.Objects")]
public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
{
    public override string HTMLLanguageCode
    {
        get
        {
            // Stays empty when the tooltip has no tag expression and every item expression is
            // empty.
            string res = "";

            string id = this.Name.Text;

            if (Tooltip.LogicalExpr != null && Tooltip.LogicalExpr.HasTagExpression)
            {
                // Targets the element whose id is the box name.
                res += "\t\t\t\tdocument.getElementById('" + id + "').title = " + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
            }

            if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
            {
                if (!string.IsNullOrEmpty(Tooltip.Expression))
                {
                    // Runs after the tooltip line is built, so the line above already holds its
                    // value.
                    Tooltip.UpdateLanguageExpression(Tooltip.Expression);
                }
            }

            int count = 0;

            foreach (GText text in CBItems)
            {
                string expr = text.Text.Expression;

                if (!string.IsNullOrEmpty(expr))
                {
                    // Every item uses a number, as its option does, so items with empty text get
                    // no line but still count; with item ids "Combo1", the second item targets
                    // "#opt1Combo1".
                    res += "\t\t\t\t$('#opt" + count + id +"').text(" + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(expr, false) + ");\n";
                }         
                count++;
            }

            return res;
        }
    }
}
