/*
 * Builds the inline HTML style attribute for a label: GetStyle gathers position, size, colours,
 * background, wrapping, font flags and padding from the label's properties into one CSS string,
 * then collapses its whitespace. Two private helpers each read the same selected foreground colour
 * string.
 */
namespace Graphics.Objects;

using System;
using System.Linq;
using System.Text.RegularExpressions;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;

public partial class GLabel : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IScriptSetText {

    public override string GetStyle {
        get {
            string background = "";
            string foreground = Foreground.GetForegroundSelectedColorHexaWithOpacity();
            string textStyle = "";
            // The background declaration is emitted only for a non-transparent brush, with a
            // semicolon appended to whatever GetHTML returns.
            if (Background.IsTransparentBrush == false)
                background = Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath, default, default) + ";";

            // Index 0 gives break-word, 1 gives soft wrap, and any other index disables wrapping.
            string wrapping = TextWrapping.SelectedIndex == 0 ? "word-wrap:break-word;" : TextWrapping.SelectedIndex == 1 ? "wrap:soft;" : "white-space:nowrap;";

            double paddingTop = 0;
            // Padding pushes text below a rounded top; e.g. radius 10, height 40, font size 10
            // gives round(10 - 8) = 2. A radius of exactly half the height matches neither branch
            // and keeps 0.
            if (CornerRadius.CornerRadius > 0 && CornerRadius.CornerRadius < Size._Height / 2d)
                paddingTop = Math.Round(CornerRadius.CornerRadius - formatFont.Size * 0.8);
            else if (CornerRadius.CornerRadius > Size._Height / 2d)
                paddingTop = Math.Round(Size._Height / 2d - formatFont.Size * 0.8);

            textStyle += Format.Bold == true ? " font-weight:bold;" : "";
            textStyle += Format.Italic == true ? " font-style:italic;" : "";
            textStyle += Format.Underline == true ? " text-decoration:underline;" : "";
            // Text containing CRLF gets pre-wrap so its line breaks show.
            textStyle += expression.Expression.Contains("\r\n") ? "white-space:pre-wrap;" : "";
            // Fonts of size 20 or more get a fixed line-height equal to the size.
            textStyle += Format.Size >= 20 ? $" line-height:{Format.Size}px;" : " line-height: normal;";

            string cursor = string.IsNullOrEmpty(Url.Expression) ? "default" : "pointer";

            string style = $@"style=""cursor:{cursor};
                    position:absolute;
                    left:{Math.Floor(Location.Left.Value ?? 0)}px;
                    top:{Math.Floor(Location.Top.Value ?? 0)}px;
                    min-width:{Math.Floor(Size.Width.Value ?? 0)}px;
                    width:auto;
                    min-height:{Math.Floor(Size.Height.Value ?? 0)}px;
                    height:auto;
                    color:{foreground};
                    {background}
                    font-size:{Format.Size}px;
                    font-family:{Format.Family}, sans;
                    z-index:{ZIndex};
                    {wrapping}
                    overflow:hidden;
                    {textStyle}
                    border-radius:{CornerRadius.CornerRadius}px;
                    padding-top:{paddingTop}px;
                    box-sizing:border-box;
                    {GetShapeTransformHTML()}""";

            // Each whitespace run, including the verbatim string's newlines, becomes one space, so
            // the attribute is a single line.
            return Regex.Replace(style, "\\s+", " ");
        }
    }

    private bool HasTwoCharHexColor() {
        // True only when exactly two characters of the colour string pass IsHexaChar.
        return Foreground.GetForegroundSelectedColorHexaWithOpacity().Count(GlobalFunctions.IsHexaChar) == 2;
    }

    private string BuildTextFillStyle() {
        string color = Foreground.GetForegroundSelectedColorHexaWithOpacity();
        return "background: " + color + " -webkit-background-clip: text; -webkit-text-fill-color: transparent;";
    }
}
