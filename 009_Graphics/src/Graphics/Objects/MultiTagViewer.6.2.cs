/*
 * Turns WPF brushes into CSS color strings and builds the viewer's own stylesheet for its HTML
 * output. The helper method writes solid, linear-gradient and radial-gradient brushes as rgba() or
 * CSS gradient text. HTMLHeadCode appends a style block to the base head code and scopes every
 * rule under "#div" plus the object's name text, so several viewers on one page keep separate
 * styles. Colors come from the object's brush properties through their
 * GetSelectedColorHexaWithOpacity, and ShowGridLines and SpaceBetweenCells choose which border
 * rules are written.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using Kernel.Tag;
using Kernel.Tag.Fetchers.Hist;


using System.Windows.Markup;
using ConfigSuite.AttributeHelper;

using Graphics.Objects.Properties;
using Kernel.Plugins;
using Kernel.TableLibrary;

namespace Graphics.Objects
{
  public partial class MultiTagViewer : AbstractObjectWithItems, System.ICloneable, Kernel.Tag.IEventHandler,
                                INumberOfDecimals
  {
    #region Méthodes     
    /// <summary>
    /// Builds a CSS value from a brush and uses only its first two gradient stops, so a gradient
    /// needs at least two stops or the indexing throws. Alpha is scaled to 0..1 and rounded to four
    /// places, and the decimal comma is swapped for a dot because ToString follows the current
    /// culture and CSS needs a dot.
    /// </summary>
    public string GetSelectedColorHexaWithOpacityMTV(System.Windows.Media.Brush brush)
        {
      if (brush is System.Windows.Media.LinearGradientBrush)
      {
        System.Windows.Media.Color beginColor = (brush as System.Windows.Media.LinearGradientBrush).GradientStops[0].Color;
        // Example: alpha 128 gives 128/255 = 0.50196..., which rounds to 0.502.
        double beginOpacity = Math.Round(1.0 / 255.0 * (double)beginColor.A, 4);
        string beginColorHexa = "rgba(" + beginColor.R + ", " + beginColor.G + ", " + beginColor.B + ", " + beginOpacity.ToString().Replace(",", ".") + ")";

        System.Windows.Media.Color endColor = (brush as System.Windows.Media.LinearGradientBrush).GradientStops[1].Color;
        double endOpacity = Math.Round(1.0 / 255.0 * (double)endColor.A, 4);
        string endColorHexa = "rgba(" + endColor.R + ", " + endColor.G + ", " + endColor.B + ", " + endOpacity.ToString().Replace(",", ".") + ")";

        // The default of 90deg runs left to right; 180deg is chosen only when the end point is
        // (0,1), a top-to-bottom gradient.
        string direction = "90deg";

        // The (int) cast truncates X, so any X between -1 and 1 (exclusive) counts as 0, while Y
        // must equal 1 exactly.
        if ((int)(brush as System.Windows.Media.LinearGradientBrush).EndPoint.X == 0 && (brush as System.Windows.Media.LinearGradientBrush).EndPoint.Y == 1) direction = "180deg";

        return String.Format("linear-gradient({0}, {1}, {2})", direction, beginColorHexa, endColorHexa);
      }
      else if (brush is System.Windows.Media.GradientBrush)
            {
        System.Windows.Media.Color beginColor = (brush as System.Windows.Media.RadialGradientBrush).GradientStops[0].Color;
        double beginOpacity = Math.Round(1.0 / 255.0 * (double)beginColor.A, 4);
        string beginColorHexa = "rgba(" + beginColor.R + ", " + beginColor.G + ", " + beginColor.B + ", " + beginOpacity.ToString().Replace(",", ".") + ")";

        System.Windows.Media.Color endColor = (brush as System.Windows.Media.RadialGradientBrush).GradientStops[1].Color;
        double endOpacity = Math.Round(1.0 / 255.0 * (double)endColor.A, 4);
        string endColorHexa = "rgba(" + endColor.R + ", " + endColor.G + ", " + endColor.B + ", " + endOpacity.ToString().Replace(",", ".") + ")";

        return String.Format("radial-gradient({0}, {1})", beginColorHexa, endColorHexa);
      }
            else
            {
              // The remaining case reads the brush as a SolidColorBrush and writes one rgba()
              // value.
              double o = 1.0 / 255.0 * (double)(brush as System.Windows.Media.SolidColorBrush).Color.A;
              o = Math.Round(o, 4);
              return "rgba(" + (brush as System.Windows.Media.SolidColorBrush).Color.R + ", " + (brush as System.Windows.Media.SolidColorBrush).Color.G + ", " +
              (brush as System.Windows.Media.SolidColorBrush).Color.B + ", " + o.ToString().Replace(",", ".") + ")";
            }
        }
    #endregion

    /// <summary>
    /// Each rule is appended in a fixed order, so later rules of equal specificity win in the
    /// browser.
    /// </summary>
    public override string HTMLHeadCode
    {
      get
      {
        //header height is computed this way : font size + 6
        int headerHeight = (int)(Math.Round(Font.Size) + 6);

        System.Text.StringBuilder strCode = new System.Text.StringBuilder(base.HTMLHeadCode);
        strCode.Append("\t\t<style type='text/css'>\n");

        // Flexigrid format
        strCode.AppendFormat("\t\t#div{0} .flexigrid {{\n", this.Name.Text);
        strCode.AppendFormat("\t\t\theight: inherit!important;\n");
        strCode.AppendFormat("\t\t\tdisplay: flex;\n");
        strCode.AppendFormat("\t\t\tflex-direction: column;\n");
        strCode.Append("\t\t}\n\n");

        strCode.AppendFormat("\t\t#div{0} .bDiv {{\n", this.Name.Text);
        // The background image is sized to the whole object, with the document's web path used to
        // resolve image URLs when there is a parent document.
        strCode.AppendFormat("\t\t\t{0};\n", Background.GetHTML("background", this.Size._Width, this.Size._Height, this.ParentDocument?.WebRelativePath ?? null));
        strCode.AppendFormat("\t\t\twidth: auto;\n");
        strCode.Append("\t\t}\n\n");

        strCode.AppendFormat("\t\t#div{0} {{\n", this.Name.Text);
        // A gradient cannot be a border color, so it is drawn through border-image-source, and
        // slice 1 makes the image fill the 1px border.
        if (BorderColor.SelectedBrush is System.Windows.Media.GradientBrush)
        {
          strCode.Append("\t\t\tborder: 1px solid ;\n");
          strCode.AppendFormat("\t\t\tborder-image-source: {0};\n", BorderColor.GetSelectedColorHexaWithOpacity());
          strCode.Append("\t\t\tborder-image-slice: 1;\n");
        }
        else
        {
          strCode.Append("\t\t\tborder: 1px solid " + BorderColor.GetSelectedColorHexaWithOpacity() + ";\n");
        }
        strCode.Append("\t\t}\n\n");

        strCode.AppendFormat("\t\t#div{0} table input[type=checkbox] {{\n", this.Name.Text);
        strCode.Append("\t\t\tvertical-align: middle;\n");
        // With grid lines shown, checkboxes get bottom: 1px.
        if (ShowGridLines.Value)
        {
          strCode.Append("\t\t\tbottom: 1px;\n");
        }
        strCode.Append("\t\t}\n\n");

        //header    
        strCode.AppendFormat("\t\t#div{0} table thead tr th {{\n", this.Name.Text);
        // The header background is sized to the object's width and a fixed height of 20.
        strCode.AppendFormat("\t\t\t{0};\n", HeaderBackground.GetHTML("background", Size._Width, 20, this.ParentDocument?.WebRelativePath));
        strCode.AppendFormat("\t\t\tcolor: {0};\n", HeaderForeground.GetSelectedColorHexaWithOpacity());
        strCode.AppendFormat("\t\t\theight: {0}px !important;\n", headerHeight);
        strCode.Append("\t\t\tborder-right: solid 1.5px lightgrey;\n");
        strCode.Append("\t\t\tborder-bottom: solid 2px lightgrey;\n");
        strCode.Append("\t\t\tbackground: rgb(248, 248, 255);\n");
        strCode.Append("\t\t}\n\n");

        //content
        strCode.AppendFormat("\t\t#div{0} table tbody tr td,\n", this.Name.Text);
        strCode.AppendFormat("\t\t#div{0} table tbody tr td div input[type=text] {{\n", this.Name.Text);
        strCode.AppendFormat("\t\t\tbackground: {0};\n", LineStyle.GetSelectedColorHexaWithOpacity());
        strCode.Append("\t\t}\n\n");

        // Rows with the erow class use the alternate color; the class selector outranks the plain
        // td rule above.
        strCode.AppendFormat("\t\t#div{0} table tbody tr.erow td,\n", this.Name.Text);
        strCode.AppendFormat("\t\t#div{0} table tbody tr.erow td div input[type=text] {{\n", this.Name.Text);
        strCode.AppendFormat("\t\t\tbackground: {0};\n", AlternatedLineStyle.GetSelectedColorHexaWithOpacity());

        strCode.Append("\t\t}\n\n");

        // Highlighted rows use the selected-line color, written after the erow rule so it wins
        // when both classes apply.
        strCode.AppendFormat("\t\t#div{0} table tbody tr.highlight td,\n", this.Name.Text);
        strCode.AppendFormat("\t\t#div{0} table tbody tr.highlight td div input[type=text] {{\n", this.Name.Text);
        strCode.AppendFormat("\t\t\tbackground: {0};\n", SelectedLineStyle.GetSelectedColorHexaWithOpacity());

        strCode.Append("\t\t}\n\n");

        strCode.AppendFormat("\t\t#div{0} table tbody tr td div input[type=text],\n", this.Name.Text);
        strCode.AppendFormat("\t\t#div{0} table tbody tr.erow td div input[type=text],\n", this.Name.Text);
        strCode.AppendFormat("\t\t#div{0} table tbody tr.highlight td div input[type=text] {{\n", this.Name.Text);
        strCode.Append("\t\t\tborder: 0;\n");
        strCode.Append("\t\t}\n\n");

        // A cell marked highlightInput forces a white input background with !important, over every
        // row color.
        strCode.AppendFormat("\t\t#div{0} table tbody tr td.highlightInput div input[type=text] {{\n", this.Name.Text);
        strCode.Append("\t\t\tbackground: #FFF !important;\n");
        strCode.Append("\t\t}\n\n");

        if (ShowGridLines.Value)
        {
          strCode.AppendFormat("\t\t#div{0} .hDivBox {{\n", this.Name.Text);
          strCode.Append("\t\t\tmargin-left: 0px;\n");
          strCode.Append("\t\t}\n\n");

          strCode.AppendFormat("\t\t#div{0} td {{\n", this.Name.Text);
          // At zero or less spacing, each cell draws only its top and left borders, so
          // neighbouring cells do not double their shared lines; a positive value keeps full
          // borders and adds that many pixels of right margin.
          if (SpaceBetweenCells.Value <= 0)
          {
            strCode.Append("\t\t\tborder: 1px solid black;\n");
            strCode.Append("\t\t\tborder-bottom-width: 0px;\n\t\t\tborder-right-width: 0px;\n");
          }
          else
          {
            strCode.Append("\t\t\tborder: 1px solid black;\n");
            strCode.AppendFormat("\t\t\tmargin-right: {0}px;\n", SpaceBetweenCells.Value);
          }
          strCode.Append("\t\t}\n\n");
        }

        // These last rules remove the body border and bottom padding of every div inside the
        // viewer.
        strCode.AppendFormat("\t\t#div{0} div.bDiv {{\n", this.Name.Text);
        strCode.Append("\t\t\tborder: 0px !important;\n");
        strCode.Append("\t\t}\n");

        strCode.AppendFormat("\t\t#div{0} div {{\n", this.Name.Text);
        strCode.Append("\t\t\tpadding-bottom: 0px !important;\n");
        strCode.Append("\t\t}\n");

        strCode.Append("\t\t</style>\n");

        return strCode.ToString();
      }
    }
  }
}
