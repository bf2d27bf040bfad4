/*
 * Turns the brush property into a single CSS declaration for web export, builds field-by-field
 * copies of itself, and compares two instances for equality. GetHTML first picks the brush to
 * render, either SelectedBrush or the dynamic color at the given index. It then adjusts the CSS
 * property name for borders and branches on the brush kind: image brushes produce a url with
 * position, size and repeat; gradients produce linear-gradient or radial-gradient from two stops;
 * anything else produces a hex color. Clone and CompareTo walk largely the same members, so a
 * member added to one usually belongs in the other.
 */
using Editors;
using Graphics.Objects.ItemObjects;
using Kernel.Helpers;
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// <summary>
        /// Returns a string of the form "property:value" with no trailing semicolon, although image
        /// output contains inner semicolons. Width and height are the element size in pixels and
        /// are only used for image sizing.
        /// </summary>
        public string GetHTML(string property, double width, double height, string webRelativePath, bool isBorder = false, int? index = null)
        {
            string styleSHEET = "";
            Brush theBrush = SelectedBrush;

            //Cambia el color solido del brush si el color es dinámico
            if (index is not null && DynamicColors is not null)
            {
                // An index past the end of DynamicColors silently keeps SelectedBrush; for
                // example, with 3 dynamic colors, index 3 renders the normal brush.
                if (DynamicColors.Count > index!.Value)
                    theBrush = DynamicColors[index.Value].Color;
            }

            if (isBorder)
            {// for image, property = "border-image", for color property = "border-color"
                // The property is renamed only when its name contains "border", so "border"
                // becomes "border-image" for an image brush and "border-color" otherwise.
                if (theBrush is ImageBrush && property.Contains("border"))
                    property = "border-image";
                else if (!(theBrush is ImageBrush) && property.Contains("border"))
                    property = "border-color";
            }

            if (theBrush is ImageBrush myImageBrush)
            {
                // The images folder prefix, with its backslashes turned into forward slashes, is
                // removed from UriToPicture; what remains is appended under "Images/" in the
                // emitted url.
                string fileNameForCss = UriToPicture.Replace(Paths.ImagesPath.Replace('\\', '/'), "");

                string fileName = Path.GetFileName(fileNameForCss);
                string newValue = WPFHelpers.WPFHelper.RemoveInvalidCharacters(fileName, true);
                // Only the file-name part is sanitized, and Replace changes every occurrence of
                // that name in the relative path, not just the last segment.
                fileNameForCss = fileNameForCss.Replace(fileName, newValue);

                if (isBorder)
                    styleSHEET = $"{property}:url('{webRelativePath}Images/{fileNameForCss}'); border-image-slice:30; border-image-repeat:no-repeat";
                else
                {
                    // Alignment enum names are printed as they are, e.g.
                    // "background-position:Right Top; ".
                    string style1 = property + "-position:" + myImageBrush.AlignmentX.ToString() + " " + myImageBrush.AlignmentY.ToString() + "; ";// "top right"
                    string style2 = "";

                    double sa, sb, sw, sh;
                    // Uniform fits the image inside the box. For a 200x100 image in a 300x300 box,
                    // 200*(300/100)=600 is not below 300, so height becomes 100*(300/200)=150,
                    // giving 300x150. If PathPicture does not exist, the box size is left
                    // unchanged.
                    if (myImageBrush.Stretch == Stretch.Uniform)
                    {
                        if (File.Exists(PathPicture))
                        {
                            BitmapImage b = new BitmapImage(new Uri(PathPicture));
                            sa = b.Width;
                            sb = b.Height;
                            if (sa * (height / sb) < width) // keep proportionality
                                width = sa * (height / sb);
                            else
                                height = sb * (width / sa);
                        }
                    }
                    else if (myImageBrush.Stretch == Stretch.UniformToFill)
                    {
                        // UniformToFill covers the box instead: the same 200x100 image in 300x300
                        // gives 600 > 300, so width becomes 600 and height stays 300.
                        BitmapImage sizes;
                        if (File.Exists(PathPicture))
                        {
                            sizes = new BitmapImage(new Uri(PathPicture));
                            sw = sizes.Width;
                            sh = sizes.Height;
                            if (sw * (height / sh) > width) // keep proportionality
                                width = sw * (height / sh);
                            else
                                height = sh * (width / sw);
                        }
                    }

                    // sentido del repeat
                    bool repeatX = false;
                    // A viewport width other than 1 means the image is tiled. The size shrinks to
                    // one tile, e.g. 300*0.25=75px, and the position style is dropped so tiling
                    // starts at the origin.
                    if (myImageBrush.Viewport.Width != 1.0)
                    {
                        width *= myImageBrush.Viewport.Width;
                        style1 = "";
                        repeatX = true;
                    }
                    bool repeatY = false;
                    if (myImageBrush.Viewport.Height != 1.0)
                    {
                        height *= myImageBrush.Viewport.Height;
                        style1 = "";
                        repeatY = true;
                    }

                    // The tiling flags map to CSS as follows: both give "repeat", one gives
                    // "repeat-x" or "repeat-y", and neither gives "no-repeat".
                    string bgRepeat = "no-repeat";
                    if (repeatX && repeatY)
                        bgRepeat = "repeat";
                    else if (repeatX)
                        bgRepeat = "repeat-x";
                    else if (repeatY)
                        bgRepeat = "repeat-y";

                    // A size is emitted only for these stretch modes. With Stretch.None the
                    // browser uses the image's natural size, and viewport scaling is not
                    // reflected. Commas are replaced so cultures with a comma decimal separator
                    // still give valid CSS numbers.
                    if (myImageBrush.Stretch is Stretch.UniformToFill or Stretch.Uniform or Stretch.Fill)
                        style2 = property + "-size:" + Math.Round(width, 2).ToString().Replace(",", ".") + "px "
                               + Math.Round(height, 2).ToString().Replace(",", ".") + "px; ";

                    if (!isBorder)
                        styleSHEET = $"{property}:url('{webRelativePath}Images/{fileNameForCss}'); {style2}{style1}background-repeat:{bgRepeat}";
                    else
                        styleSHEET = $"{property}:url('{webRelativePath}Images/{fileNameForCss}'); border-image-slice:30; border-image-repeat:no-repeat";
                }
            }
            else if (theBrush is GradientBrush)
            {
                // Only the first two gradient stops are used and any further stops are ignored. A
                // gradient that is not linear is cast as radial.
                Color c1 = theBrush is LinearGradientBrush ?
                    ((LinearGradientBrush)theBrush).GradientStops[0].Color : ((RadialGradientBrush)theBrush).GradientStops[0].Color;
                // Alpha is mapped from 0–255 to 0–1 and rounded to 4 places; for example, A=128
                // gives 0.502.
                double calfa = (1 / 255.0) * c1.A;
                calfa = Math.Round(calfa, 4);
                string rgba1 = "rgba(" + c1.R.ToString() + ", " + c1.G.ToString() + ", " + c1.B.ToString() + ", " + calfa.ToString().Replace(",", ".") + ")";
                Color c2 = theBrush is LinearGradientBrush ?
                    ((LinearGradientBrush)theBrush).GradientStops[1].Color : ((RadialGradientBrush)theBrush).GradientStops[1].Color;
                double salfa = (1 / 255.0) * c2.A;
                salfa = Math.Round(salfa, 4);
                string rgba2 = "rgba(" + c2.R.ToString() + ", " + c2.G.ToString() + ", " + c2.B.ToString() + ", " + salfa.ToString().Replace(",", ".") + ")";

                if (theBrush is LinearGradientBrush)
                {
                    string dir = "to right";
                    // The direction defaults to "to right". It is "to bottom" only when EndPoint.X
                    // truncates to 0 and EndPoint.Y is exactly 1, so EndPoint (0.5,1) also gives
                    // "to bottom". StartPoint is not considered.
                    if ((int)((LinearGradientBrush)theBrush).EndPoint.X == 0)
                        if (((LinearGradientBrush)theBrush).EndPoint.Y == 1)
                            dir = "to bottom";
                    styleSHEET = $"{property}:linear-gradient({dir}, {rgba1}, {rgba2})";
                }
                else
                    styleSHEET = $"{property}:radial-gradient({rgba1}, {rgba2})";
            }
            else
            {
                // For solid colors only "background" is renamed to "background-color"; other
                // property names pass through unchanged.
                if (property == "background")
                    property += "-color";

                styleSHEET = $"{property}:{GetSelectedColorHexaWithOpacity(index: index)}";
            }

            return styleSHEET;
        }

        /// <summary>
        /// Builds a new instance and copies members one by one instead of relying on a generic
        /// copy.
        /// </summary>
        public object Clone()
        {
            // Esta clase tiene autocontenidos (p.e. un ObservableCollection) q no se pueden clonar y no usa comparaciones con IdenticalTo sino con CompareTo y copyOf es super chungo.
            GPropBrush gpp = new GPropBrush();

            if (SelectedBrush != null)
            {
                ImageBrush myImageBrush = SelectedBrush as ImageBrush;
                if (myImageBrush != null)
                {
                    BitmapImage myBitmap = myImageBrush.ImageSource as BitmapImage;
                    // A bitmap without a UriSource is not cloned. The copy gets a fresh ImageBrush
                    // showing the packaged "no image selected" placeholder, while other image
                    // brushes are cloned normally.
                    if (myBitmap != null && myBitmap.UriSource == null)
                    {
                        gpp.SelectedBrush = new ImageBrush();
                        BitmapImage noImage = new BitmapImage();
                        noImage.BeginInit();
                        noImage.UriSource = WPFHelpers.Res.GetBmpPackedImageUri("/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png", "Graphics");
                        noImage.EndInit();
                        ((ImageBrush)gpp.SelectedBrush).ImageSource = noImage;
                    }
                    else
                    {
                        gpp.SelectedBrush = SelectedBrush.Clone();
                    }

                    ImageBrush gppImage = gpp.SelectedBrush as ImageBrush;

                    if (gppImage != null)
                    {
                        // Tiling and alignment settings are copied explicitly because the
                        // placeholder brush starts with default values.
                        gppImage.AlignmentX = myImageBrush.AlignmentX;
                        gppImage.AlignmentY = myImageBrush.AlignmentY;
                        gppImage.Stretch = myImageBrush.Stretch;
                        gppImage.TileMode = myImageBrush.TileMode;
                        gppImage.Viewport = myImageBrush.Viewport;
                    }
                }
                else
                {
                    gpp.SelectedBrush = SelectedBrush.Clone();
                }
            }

            gpp.UriToPicture = this.UriToPicture;
            // Expression and ExprMTVItem must be non-null here, since Clone is called on them
            // directly.
            gpp.Expression = this.Expression.Clone() as GExpr;

            gpp.ExprMTVItem = this.ExprMTVItem.Clone() as GItemExpr;

            gpp.ShowDynamic = ShowDynamic;
            gpp.OpacityVisibility = OpacityVisibility;
            gpp.ShowImage = ShowImage;
            gpp.ShowGradient = ShowGradient;
            gpp.ShowDynamicFill = ShowDynamicFill;
            gpp.ShowAngularFill = ShowAngularFill;

            // The backing fields are assigned directly, which bypasses the IsDynamic and
            // IsFillDynamic setters.
            gpp._isDynamic = _isDynamic;
            gpp._isFillDynamic = _isFillDynamic;

            // A null DynamicColors is replaced on the source itself before it is passed to
            // SetCollection, so cloning can modify the original.
            if (DynamicColors == null)
                DynamicColors = new PHIObservableCollectionWpf<DynamicColorColumns>();
            gpp.DynamicColors.SetCollection(DynamicColors);

            gpp.DynamicFillTag = dynamicFillTag;
            // A missing use-tag-limits value is treated as true.
            gpp.DynamicFillUseTagLimits = !dynamicFillUseTagLimits.HasValue || dynamicFillUseTagLimits.Value; // No era seleccionable en v2.90.
            gpp.DynamicFillMinValue = DynamicFillMinValue;
            gpp.DynamicFillMaxValue = DynamicFillMaxValue;
            gpp.DynamicFillBackground = dynamicFillBackground;
            gpp.DynamicFill = dynamicFillColor;
            gpp.DynamicFillOrientation = dynamicFillOrientation;
            gpp.DynamicFillFlip = dynamicFillFlip;

            gpp.HasDynDlgImage = HasDynDlgImage;
            gpp.HasDynDlgGrad = HasDynDlgGrad;

            gpp.TooltipPG = TooltipPG;
            return gpp;
        }

        /// <summary>
        /// Returns 1 for null, for a different type, or at the first mismatching member, and
        /// returns 0 only when all members match. It never returns a negative value, so it
        /// expresses equality rather than an ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            var brush = obj as GPropBrush;
            if (brush is null)
                return 1;
            if (!BrushesEquals(brush.SelectedBrush)) return 1;
            if (!(brush.UriToPicture == UriToPicture)) return 1;
            if (!brush.Expression.Expression.Equals(Expression.Expression)) return 1;
            if (!brush.ExprMTVItem.Expression.Equals(ExprMTVItem.Expression)) return 1;
            if (brush.IsDynamic != IsDynamic) return 1;
            if (brush.IsFillDynamic != IsFillDynamic) return 1;
            if (!IsDynamicColorsEquals(brush.DynamicColors)) return 1;
            if (!brush.DynamicFillTag.Equals(DynamicFillTag)) return 1;
            var limit = brush.DynamicFillUseTagLimits;
            if (!limit.Equals(DynamicFillUseTagLimits)) return 1;
            if (!brush.DynamicFillMinValue.Equals(DynamicFillMinValue)) return 1;
            if (!brush.DynamicFillMaxValue.Equals(DynamicFillMaxValue)) return 1;
            // The fill brushes are compared with the two-argument BrushesEquals, using the other
            // instance's backing fields against this instance's properties.
            if (!BrushesEquals(brush.dynamicFillBackground, DynamicFillBackground)) return 1;
            if (!BrushesEquals(brush.dynamicFillColor, DynamicFill)) return 1;
            if (!brush.dynamicFillOrientation.Equals(DynamicFillOrientation)) return 1;
            if (!brush.dynamicFillFlip.Equals(DynamicFillFlip)) return 1;

            return 0;
        }
    }
}
