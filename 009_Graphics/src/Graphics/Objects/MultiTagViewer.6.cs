/*
 * Turns the viewer's brushes and style settings into CSS for its HTML export.
 * GetSelectedColorHexaWithOpacityMTV maps a WPF brush to a CSS rgba, linear-gradient or
 * radial-gradient value. HTMLHeadCode appends a style block to the base class head code. Every
 * rule in that block is scoped to the id made of "div" plus Name.Text, and its selectors name
 * flexigrid table parts (.flexigrid, .bDiv, .hDivBox, erow and highlight rows), so they only match
 * page markup that uses that id and those classes.
 */
using Graphics.Objects.Properties;
using Kernel;
using System;
using System.Text;
using System.Windows.Media;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Builds a CSS color value from a brush: a solid brush becomes rgba, a linear gradient
        /// becomes linear-gradient, and a radial gradient becomes radial-gradient.
        /// </summary>
        public string GetSelectedColorHexaWithOpacityMTV(System.Windows.Media.Brush brush)
        {
            if (brush != null)
            {
                // Any brush that is not a GradientBrush is read as a SolidColorBrush.
                if (brush as GradientBrush == null)
                {
                    // Scales alpha from 0–255 to 0–1 by multiplying by 1/255 and rounding to 4
                    // decimals. For example, A = 128 gives 0.50196…, which rounds to 0.502.
                    double opacity = Math.Round(0.0039215686274509803921568627451 * (brush as SolidColorBrush).Color.A, 4);
                    // ToString follows the current culture, so a comma decimal separator is
                    // replaced with a dot to keep the CSS number valid.
                    return "rgba(" + (brush as SolidColorBrush).Color.R + ", " + (brush as SolidColorBrush).Color.G + ", " + (brush as SolidColorBrush).Color.B + ", " + opacity.ToString().Replace(",", ".") + ")";
                }
                else
                {
                    // Only the gradient stops at index 0 and 1 are read, so the brush needs at
                    // least two stops. Any further stops do not appear in the output.
                    Color color1;
                    if (brush as LinearGradientBrush != null)
                        color1 = (brush as LinearGradientBrush).GradientStops[0].Color;
                    else
                        color1 = (brush as RadialGradientBrush).GradientStops[0].Color;
                    Color color = color1;
                    Color color2;
                    if (brush as LinearGradientBrush != null)
                        color2 = (brush as LinearGradientBrush).GradientStops[1].Color;
                    else
                        color2 = (brush as RadialGradientBrush).GradientStops[1].Color;
                    Color color2_ = color2;
                    // Each stop's alpha goes through the same 1/255 scaling and 4-decimal rounding
                    // as the solid case.
                    double opacity1 = Math.Round(0.0039215686274509803921568627451 * color.A, 4);
                    double opacity2 = Math.Round(0.0039215686274509803921568627451 * color2_.A, 4);
                    string bColor = "rgba(" + color.R + ", " + color.G + ", " + color.B + ", " + opacity1.ToString().Replace(",", ".") + ")";
                    string hColor = "rgba(" + color2_.R + ", " + color2_.G + ", " + color2_.B + ", " + opacity2.ToString().Replace(",", ".") + ")";
                    if (brush as LinearGradientBrush != null)
                    {
                        // The direction is 90deg by default. It is 180deg when EndPoint.X,
                        // truncated to int, is 0 and EndPoint.Y is exactly 1. For example,
                        // EndPoint (0, 1) gives 180deg, while (1, 0) and (0.5, 0.8) give 90deg.
                        string direction = "90deg";
                        if ((int)(brush as LinearGradientBrush).EndPoint.X == 0 && (brush as LinearGradientBrush).EndPoint.Y == 1.0)
                            direction = "180deg";
                        return string.Format("linear-gradient({0}, {1}, {2})", direction, bColor, hColor);
                    }
                    else
                        return string.Format("radial-gradient({0}, {1})", bColor, hColor);
                }
            }
            // A null brush yields fully transparent white.
            return "rgba(255, 255, 255, 0)";
        }


        /// <summary>
        /// Returns the base head code followed by a style element for this viewer's grid.
        /// </summary>
        public override string HTMLHeadCode
        {
            get
            {
                // Row height is the rounded font size plus 6 pixels; a size of 12.4 rounds to 12
                // and gives 18px header cells.
                int rowHeight = (int)(Math.Round(Font.Size) + 6);
                StringBuilder stringBuilder = new StringBuilder(base.HTMLHeadCode);

                stringBuilder.Append("\t\t<style type='text/css'>\n");
                // Doubled braces in the format strings write literal CSS braces; the single {0} is
                // replaced by Name.Text.
                stringBuilder.AppendFormat("\t\t#div{0} .flexigrid {{\n", Name.Text);
                stringBuilder.AppendFormat("\t\t\theight: inherit!important;\n");
                stringBuilder.AppendFormat("\t\t\tdisplay: flex;\n");
                stringBuilder.AppendFormat("\t\t\tflex-direction: column;\n");
                stringBuilder.Append("\t\t}\n\n");
                stringBuilder.AppendFormat("\t\t#div{0} .bDiv {{\n", Name.Text);
                // The body area takes the Background declaration sized to the whole control and
                // resolved against the document's web path, which is null when there is no parent
                // document.
                stringBuilder.AppendFormat("\t\t\t{0};\n", Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath));
                stringBuilder.AppendFormat("\t\t\twidth: auto;\n");
                stringBuilder.Append("\t\t}\n\n");
                stringBuilder.AppendFormat("\t\t#div{0} {{\n", Name.Text);
                // A CSS border color cannot be a gradient, so gradient brushes are drawn through
                // border-image-source. A border-image-slice of 1 makes the image fill the whole
                // 1px border.
                if (BorderColor.SelectedBrush is GradientBrush)
                {
                    stringBuilder.Append("\t\t\tborder: 1px solid ;\n");
                    stringBuilder.AppendFormat("\t\t\tborder-image-source: {0};\n", BorderColor.GetSelectedColorHexaWithOpacity());
                    stringBuilder.Append("\t\t\tborder-image-slice: 1;\n");
                }
                else
                    stringBuilder.AppendFormat("\t\t\tborder: 1px solid {0};\n", BorderColor.GetSelectedColorHexaWithOpacity());
                stringBuilder.Append("\t\t}\n\n");
                stringBuilder.AppendFormat("\t\t#div{0} table input[type=checkbox] {{\n", Name.Text);
                stringBuilder.Append("\t\t\tvertical-align: middle;\n");
                // With grid lines shown, checkboxes are also given bottom: 1px.
                if (ShowGridLines.Value)
                    stringBuilder.Append("\t\t\tbottom: 1px;\n");
                stringBuilder.Append("\t\t}\n\n");

                stringBuilder.AppendFormat("\t\t#div{0} table thead tr th {{\n", Name.Text);
                // Header cells get the HeaderBackground declaration computed for a fixed height of
                // 20, plus the header text color and the row height.
                stringBuilder.AppendFormat("\t\t\t{0};\n", HeaderBackground.GetHTML("background", Size._Width, 20, ParentDocument?.WebRelativePath));
                stringBuilder.AppendFormat("\t\t\tcolor: {0};\n", HeaderForeground.GetSelectedColorHexaWithOpacity());
                stringBuilder.AppendFormat("\t\t\theight: {0}px !important;\n", rowHeight);
                stringBuilder.Append("\t\t\tborder-right: solid 1.5px lightgrey;\n");
                stringBuilder.Append("\t\t\tborder-bottom: solid 2px lightgrey;\n");
                stringBuilder.Append("\t\t\tbackground: rgb(248, 248, 255);\n");
                stringBuilder.Append("\t\t}\n\n");

                stringBuilder.AppendFormat("\t\t#div{0} table tbody tr td,\n", Name.Text);
                stringBuilder.AppendFormat("\t\t#div{0} table tbody tr td div input[type=text] {{\n", Name.Text);
                // Plain rows, the alternate "erow" rows and "highlight" rows each get their own
                // brush. Text inputs inside cells share that background so they blend with their
                // row.
                stringBuilder.AppendFormat("\t\t\tbackground: {0};\n", LineStyle.GetSelectedColorHexaWithOpacity());
                stringBuilder.Append("\t\t}\n\n");

                stringBuilder.AppendFormat("\t\t#div{0} table tbody tr.erow td,\n", Name.Text);
                stringBuilder.AppendFormat("\t\t#div{0} table tbody tr.erow td div input[type=text] {{\n", Name.Text);
                stringBuilder.AppendFormat("\t\t\tbackground: {0};\n", AlternatedLineStyle.GetSelectedColorHexaWithOpacity());
                stringBuilder.Append("\t\t}\n\n");

                stringBuilder.AppendFormat("\t\t#div{0} table tbody tr.highlight td,\n", Name.Text);
                stringBuilder.AppendFormat("\t\t#div{0} table tbody tr.highlight td div input[type=text] {{\n", Name.Text);
                stringBuilder.AppendFormat("\t\t\tbackground: {0};\n", SelectedLineStyle.GetSelectedColorHexaWithOpacity());
                stringBuilder.Append("\t\t}\n\n");

                // Borders are removed from in-cell text inputs in all three row states.
                stringBuilder.AppendFormat("\t\t#div{0} table tbody tr td div input[type=text],\n", Name.Text);
                stringBuilder.AppendFormat("\t\t#div{0} table tbody tr.erow td div input[type=text],\n", Name.Text);
                stringBuilder.AppendFormat("\t\t#div{0} table tbody tr.highlight td div input[type=text] {{\n", Name.Text);
                stringBuilder.Append("\t\t\tborder: 0;\n");
                stringBuilder.Append("\t\t}\n\n");

                // A cell marked highlightInput forces its text input to white over any row color.
                stringBuilder.AppendFormat("\t\t#div{0} table tbody tr td.highlightInput div input[type=text] {{\n", Name.Text);
                stringBuilder.Append("\t\t\tbackground: #FFF !important;\n");
                stringBuilder.Append("\t\t}\n\n");

                if (ShowGridLines.Value)
                {
                    stringBuilder.AppendFormat("\t\t#div{0} .hDivBox {{\n", Name.Text);
                    stringBuilder.Append("\t\t\tmargin-left: 0px;\n");
                    stringBuilder.Append("\t\t}\n\n");
                    stringBuilder.AppendFormat("\t\t#div{0} td {{\n", Name.Text);
                    // With positive spacing, every cell gets a full black border and a right
                    // margin of that many pixels. At zero spacing, only the top and left edges
                    // keep a width.
                    if (SpaceBetweenCells.Value > 0)
                    {
                        stringBuilder.Append("\t\t\tborder: 1px solid black;\n");
                        stringBuilder.AppendFormat("\t\t\tmargin-right: {0}px;\n", SpaceBetweenCells.Value);
                    }
                    else
                    {
                        stringBuilder.Append("\t\t\tborder: 1px solid black;\n");
                        stringBuilder.Append("\t\t\tborder-bottom-width: 0px;\n\t\t\tborder-right-width: 0px;\n");
                    }
                    stringBuilder.Append("\t\t}\n\n");
                }

                // These closing rules remove the body area border and bottom padding inside the
                // control, using !important.
                stringBuilder.AppendFormat("\t\t#div{0} div.bDiv {{\n", Name.Text);
                stringBuilder.Append("\t\t\tborder: 0px !important;\n");
                stringBuilder.Append("\t\t}\n");
                stringBuilder.AppendFormat("\t\t#div{0} div {{\n", Name.Text);
                stringBuilder.Append("\t\t\tpadding-bottom: 0px !important;\n");
                stringBuilder.Append("\t\t}\n");
                stringBuilder.Append("\t\t</style>\n");

                return stringBuilder.ToString();
            }
        }
    }
}
