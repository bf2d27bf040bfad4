/*
 * Converts WPF brushes into CSS color strings and keeps the chart title, series names and legend
 * text in step with the language dictionary. GetHTMLBrushWithOpacity maps each color's channels to
 * an rgba() string, and gradients to a CSS gradient built from their first two stops.
 * UpdateLanguageExpression registers translatable text when languages are enabled.
 * UpdateLanguageChanged then rewrites the visible title and legend items from that dictionary.
 */
using Editors.PropertyObjects;
using System.Windows.Media;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using Graphics.Objects.Properties;

namespace Graphics.Objects.ChartObjects
{
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Returns "" for null, rgba() for a solid brush, a CSS gradient for a gradient brush and
        /// "#000000" for any other brush type.
        /// </summary>
        public string GetHTMLBrushWithOpacity(Brush brush)
        {
            double opacity;
            string htmlBrushGradient;
            string htmlBrushMinimum;
            string orientation;
            if (brush == null)
            {
                return "";
            }
            if (brush is SolidColorBrush solidBrush)
            {
                // The alpha byte times this constant is rounded to four places, so A=128 gives
                // 0.502. The comma replacement keeps the decimal point valid CSS when the current
                // culture formats decimals with a comma.
                opacity = Math.Round(0.00392156862745098 * solidBrush.Color.A, 4);
                return "rgba(" + solidBrush.Color.R + ", " + solidBrush.Color.G + ", " + solidBrush.Color.B + ", " +
                       opacity.ToString().Replace(",", ".") + ")";
            }
            if (!(brush is GradientBrush gradientBrush))
            {
                return "#000000";
            }

            // Only stops 0 and 1 are read, so a gradient needs at least two stops and any further
            // stops are dropped.
            var gradientBrushInitial = gradientBrush.GradientStops[0].Color;
            opacity = Math.Round(0.00392156862745098 * gradientBrushInitial.A, 4);
            htmlBrushGradient = "rgba(" + gradientBrushInitial.R + ", " + gradientBrushInitial.G +
                                ", " + gradientBrushInitial.B + ", " + opacity.ToString().Replace(",", ".") +
                                ")";

            var colorGradient1 = gradientBrush.GradientStops[1].Color;
            opacity = Math.Round(0.00392156862745098 * colorGradient1.A, 4);
            htmlBrushMinimum = "rgba(" + colorGradient1.R + ", " + colorGradient1.G + ", " + colorGradient1.B + ", " +
                               opacity.ToString().Replace(",", ".") + ")";

            // Any gradient that is not linear, such as a radial one, becomes a radial-gradient.
            if (!(brush is LinearGradientBrush linearBrush))
            {
                return string.Format("radial-gradient({0}, {1})", htmlBrushGradient, htmlBrushMinimum);
            }

            orientation = "to right";
            Point endPoint = linearBrush.EndPoint;
            // "to bottom" is used only when EndPoint.X truncates to 0 and Y is exactly 1. The
            // default end point (1,1) therefore stays "to right".
            if ((int)endPoint.X == 0 && endPoint.Y == 1)
            {
                orientation = "to bottom";
            }
            return string.Format("linear-gradient({0}, {1}, {2})", orientation, htmlBrushGradient, htmlBrushMinimum);
        }

        public override void UpdateLanguageExpression()
        {
            if (LanguageHelper.IsLanguageEnabled)
            {
                // Series names are registered only when the title has an expression or a logical
                // expression.
                if (titleExpression.LogicalExpr != null || !string.IsNullOrEmpty(titleExpression.Expression))
                {
                    // Builds the title's logical expression from its text when it has not been
                    // built yet.
                    if (titleExpression.LogicalExpr == null)
                    {
                        titleExpression.UpdateLanguageExpression(titleExpression.Expression);
                    }
                    titleExpression.UpdateLanguageDictionary();

                    foreach (Editors.PropertyObjects.Serie serie in Config.Series)
                    {
                        if (String.IsNullOrEmpty(serie.NameSerie))
                        {
                            continue;
                        }

                        // Names containing '#' or '@' are skipped and left out of the dictionary.
                        if (
                            serie.NameSerie.Contains('#') ||
                            serie.NameSerie.Contains('@'))
                        {
                            continue;
                        }
                        if (LanguageHelper.IsLanguageEnabled)
                        {
                            LanguageHelper.UpdateLanguageDictionary(serie.NameSerie);
                        }
                    }
                }
            }
            else if (titleExpression.LogicalExpr != null &&
                     !titleExpression.Expr.Contains('@'.ToString()) &&
                     !titleExpression.Expr.Contains('#'.ToString()))
            {
                RemoveExpr(titleExpression.LogicalExpr);
                titleExpression.UpdateLanguageExpression(null);
            }
            base.UpdateLanguageExpression();
        }

        public override void UpdateLanguageChanged()
        {
            // Returns before calling the base method, so nothing is refreshed while languages are
            // off.
            if (!LanguageHelper.IsLanguageEnabled)
            {
                return;
            }
            if (titleExpression.IsLanguage)
            {
                _chart.Title = LanguageHelper.GetLanguageValue(titleExpression.Expr);
            }
            foreach (LegendItem item in _chart.LegendItems)
            {
                // The first pass stores the original legend text in Tag. Later language switches
                // then translate that key rather than text that was already translated.
                var element = item.Tag as string ?? item.Content.ToString();
                item.Tag = element;
                // Items starting with '@' or '#' keep their content unchanged.
                if (element.StartsWith('@'))
                {
                    continue;
                }
                if (element.StartsWith('#'))
                {
                    continue;
                }
                item.Content =
                    LanguageHelper.GetLanguageValue(element);
            }
            base.UpdateLanguageChanged();
        }
    }
}
