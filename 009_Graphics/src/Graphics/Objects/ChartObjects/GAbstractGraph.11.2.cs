/*
 * Turns WPF brushes into CSS color strings and keeps the chart title and series legend texts in
 * step with the language dictionary. GetHTMLBrushWithOpacity maps a solid brush to rgba() and a
 * two-stop gradient to linear-gradient or radial-gradient. UpdateLanguageExpression adds entries
 * to the dictionary while language support is on, and drops the title's expression when it is off.
 * UpdateLanguageChanged then replaces the displayed texts with their translated values.
 */
using System;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using Editors.PropertyObjects;
using Graphics.Objects.Charts;
using Graphics.Objects.Helpers;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Graphics.Objects.Enum;
using Kernel.Tag;
using Graphics.Extentions.Colors;
using Editors.ServicePropertyObjects;
using Editors.Binding;

namespace Graphics.Objects.ChartObjects
{
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        public string GetHTMLBrushWithOpacity(Brush brush)
        {
            double Opacity1;
            Color Color1;
            double Alpha1;
            string ColorString1;

            Color Color2;
            double Alpha2;
            string ColorString2;

            string Direction = "";

            if (brush is SolidColorBrush)
            {
                // The factor is 1/255, which scales alpha to 0..1. For example, A=128 gives
                // 0.50196, rounded to 0.502. Replacing the comma keeps the CSS valid under
                // cultures that use a decimal comma.
                Opacity1 = 0.00392156862745098 * ((SolidColorBrush)brush).Color.A;

                Opacity1 = Math.Round(Opacity1, 4);
                return "rgba(" + ((SolidColorBrush)brush).Color.R + ", " + ((SolidColorBrush)brush).Color.G + ", " + ((SolidColorBrush)brush).Color.B + ", " + Opacity1.ToString().Replace(",", ".") + ")";
            }

            if (brush is GradientBrush)
            {
                // Only stops 0 and 1 are read, so the brush must have at least two stops. Any
                // gradient brush that is not linear is cast to RadialGradientBrush.
                if (brush is LinearGradientBrush)
                    Color1 = ((LinearGradientBrush)brush).GradientStops[0].Color;
                else
                    Color1 = ((RadialGradientBrush)brush).GradientStops[0].Color;

                Alpha1 = 0.00392156862745098 * Color1.A;

                Alpha1 = Math.Round(Alpha1, 4);


                ColorString1 = "rgba(" + Color1.R + ", " + Color1.G + ", " + Color1.B + ", " + Alpha1.ToString().Replace(",", ".") + ")";


                if (brush is LinearGradientBrush)
                    Color2 = ((LinearGradientBrush)brush).GradientStops[1].Color;
                else
                    Color2 = ((RadialGradientBrush)brush).GradientStops[1].Color;

                Alpha2 = 0.00392156862745098 * Color2.A;

                Alpha2 = Math.Round(Alpha2, 4);


                ColorString2 = "rgba(" + Color2.R + ", " + Color2.G + ", " + Color2.B + ", " + Alpha2.ToString().Replace(",", ".") + ")";

                if (brush is LinearGradientBrush)
                {
                    // The gradient runs horizontally unless EndPoint.Y is exactly 1. The default
                    // diagonal from (0,0) to (1,1) therefore yields "to bottom".
                    Direction = "to right";

                    if (((LinearGradientBrush)brush).EndPoint.Y == 1)
                        Direction = "to bottom";

                    return "linear-gradient(" + Direction + ", " + ColorString1 + ", " + ColorString2 + ")";
                }
                else
                {
                    return "radial-gradient(" + ColorString1 + ", " + ColorString2 + ")";
                }
            }
            // Null fails both type checks and reaches this line. Any other brush type falls
            // through to black.
            if (brush == null)
                return "";

            return "#000000";
        }
        public override void UpdateLanguageExpression()
        {
            if (LanguageHelper.IsLanguageEnabled)
            {
                // A title that has text but no logical expression gets its language expression
                // created before it is registered.
                if (titleExpression.LogicalExpr == null && !string.IsNullOrEmpty(titleExpression.Expression))
                    titleExpression.UpdateLanguageExpression(titleExpression.Expression);
                titleExpression.UpdateLanguageDictionary();

                foreach (var item in Config.Series)
                {
                    // Series names that are empty or contain '@' or '#' are never added to the
                    // dictionary.
                    if (string.IsNullOrEmpty(item.NameSerie)) continue;
                    if (item.NameSerie.Contains('@')) continue;
                    if (item.NameSerie.Contains('#')) continue;
                    LanguageHelper.UpdateLanguageDictionary(item.NameSerie);
                }
            }
            else if (titleExpression.LogicalExpr != null
                     && !titleExpression.Expr.Contains('@'.ToString())
                     && !titleExpression.Expr.Contains('#'.ToString()))
            {
                // With language support off, a plain title loses its logical expression. Titles
                // containing '@' or '#' keep theirs.
                RemoveExpr(titleExpression.LogicalExpr);
                titleExpression.UpdateLanguageExpression(null);
            }
            base.UpdateLanguageExpression();
        }
        public override void UpdateLanguageChanged()
        {
            if (LanguageHelper.IsLanguageEnabled)
            {
                if (titleExpression.IsLanguage)
                    _chart.Title = LanguageHelper.GetLanguageValue(titleExpression.Expr);
                foreach (LegendItem item in _chart.LegendItems)
                {
                    // The first call saves the untranslated content in Tag. Later language
                    // switches then look up the original key rather than the already translated
                    // text.
                    var name = item.Tag as string ?? item.Content.ToString();
                    item.Tag = name;
                    // Names starting with '#' or '@' keep their displayed content unchanged.
                    if (name.StartsWith('#')) continue;
                    if (name.StartsWith('@')) continue;
                    item.Content = LanguageHelper.GetLanguageValue(name);
                }
                // The base update runs only while language support is enabled.
                base.UpdateLanguageChanged();
            }
        }
    }
}
