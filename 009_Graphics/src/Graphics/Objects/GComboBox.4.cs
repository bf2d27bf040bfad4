/*
 * Builds the JavaScript that a combo box contributes to the exported HTML page when multiple
 * languages are on: a translated tooltip and translated option texts, each addressed by the
 * element id derived from the control's name.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using Kernel.Helpers;

namespace Graphics.Objects {

    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals {

        public override string HTMLLanguageCode
        {
            get {
                string html = "";

                var name = Name.Text;

                // With languages disabled nothing is emitted, not even the tooltip.
                if (!LanguageHelper.IsLanguageEnabled)
                {
                    return html;
                }

                if (!string.IsNullOrEmpty(Tooltip.Expression))
                {
                    // The parsed expression is built lazily on first use, so HasTagExpression
                    // below can be read.
                    if (Tooltip.LogicalExpr == null)
                    {
                        Tooltip.UpdateLanguageExpression(Tooltip.Expression);
                    }

                    // Tooltips that depend on tags are skipped.
                    if (!(Tooltip.LogicalExpr).HasTagExpression)
                    {
                        html += "\t\t\t\tdocument.getElementById('" + name + "').title = " +
                                        LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                    }
                }

                // i pairs each option with its element id, e.g. option 2 of control "cb1" targets
                // "#opt2cb1".
                int i = 0;
                foreach (var item in CBItems)
                {
                    var title = comboItems[i].Text.Expression;

                    if (LanguageHelper.IsLanguageEnabled)
                    {
                        // Options with an empty text expression get no statement.
                        if (!string.IsNullOrEmpty(title))
                        {
                            html += "\t\t\t\t$('#opt" + i + name + "').text(" + LanguageHelper.GetHtmlLanguegeValue(title, false) + ");\n";
                        }
                    }
                    i++;
                }

                return html;
            }

        }
    }
}
