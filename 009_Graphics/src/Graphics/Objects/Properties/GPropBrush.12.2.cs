/*
 * Turns the brush property into CSS declarations for HTML export, makes a deep copy of it, and
 * tests two instances for equality. GetHTML reads the selected brush (or one of the DynamicColors
 * entries when an index is given) and writes one CSS declaration string for image, gradient or
 * solid brushes. Clone copies the brush, expressions, visibility flags, dynamic colours and
 * dynamic-fill settings into a new instance. CompareTo works as an equality test over those same
 * settings.
 */
using Editors;
using Kernel.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Graphics.Objects.ItemObjects;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace Graphics.Objects.Properties {
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip {

        #region HTML

        /// <summary>
        /// Builds one CSS declaration string, such as "background:linear-gradient(...)", for the
        /// given CSS property name. The width and height are the element's box in pixels and are
        /// used to size image backgrounds. The isBorder flag switches to border-image or
        /// border-color output, and index selects a dynamic colour entry.
        /// </summary>
        public string GetHTML(string property, double width, double height, string webRelativePath, bool isBorder = false, int? index = null) {

            string result = "";
            var sl = SelectedBrush;
            // A valid index overrides SelectedBrush with that DynamicColors entry's colour. An
            // index that is out of range, or a null collection, keeps the selected brush.
            if(index != null && DynamicColors != null && DynamicColors.Count > index)
                sl = DynamicColors[(int)index].Color;

            
            // Any property name containing "border" is rewritten, so the declaration matches the
            // brush kind: border-image for image brushes and border-color for all others.
            if(isBorder) {
                if(sl is ImageBrush && property.Contains("border"))
                    property = "border-image";
                else if(!(sl is ImageBrush) && property.Contains("border"))
                    property = "border-color";
            }

            if(sl is ImageBrush imgBr) {
                // Builds the web-relative image name by removing the images folder (with
                // backslashes turned into forward slashes) from UriToPicture. Invalid characters
                // are then stripped from the file name part only.
                string imgName = UriToPicture.Replace(Paths.ImagesPath.Replace('\\', '/'), "");
                String filename = Path.GetFileName(imgName);
                String legal_filename = WPFHelper.RemoveInvalidCharacters(filename, true);
                imgName = imgName.Replace(filename, legal_filename);
                if(isBorder) {
                    result = $"{property}:url('{webRelativePath}Images/{imgName}'); border-image-slice:30; border-image-repeat:no-repeat";
                }
                else {
                    string backPos = $"{property}-position:{imgBr.AlignmentX} {imgBr.AlignmentY}; ";
                    string imageSize = "";

                    // Uniform fits the picture inside the box while keeping its aspect ratio. For
                    // a 200x100 box and a 400x100 picture, 400*(100/100)=400 is not below 200, so
                    // height becomes 100*(200/400)=50, giving 200x50.
                    if(imgBr.Stretch == Stretch.Uniform) {
                        // The pixel size is read from the file at PathPicture. If that file is
                        // missing, the box size is used unchanged.
                        if(File.Exists(PathPicture)) {
                            var bt = new BitmapImage(new Uri(PathPicture));
                            double rimWidth = bt.Width;
                            double rimHeight = bt.Height;

                            if(rimWidth * (height / rimHeight) < width) {
                                width = (rimWidth * (height / rimHeight));
                            }
                            else {
                                height = (rimHeight * (width / rimWidth));
                            }
                        }
                    }
                    else if(imgBr.Stretch == Stretch.UniformToFill) {
                        if(File.Exists(PathPicture)) {
                            var bt = new BitmapImage(new Uri(PathPicture));
                            double rimWidth = bt.Width;
                            double rimHeight = bt.Height;

                            if(rimWidth * (height / rimHeight) > width) {
                                width = (rimWidth * (height / rimHeight));
                            }
                            else {
                                height = (rimHeight * (width / rimWidth));
                            }
                        }
                    }

                    bool fx = false;
                    // A viewport width other than 1 means the brush tiles horizontally. The tile
                    // width is the box width times that fraction (0.5 of 200 gives 100px). The
                    // position declaration is dropped and the image repeats along x.
                    if(imgBr.Viewport.Width != 1) {
                        width *= imgBr.Viewport.Width;
                        backPos = "";
                        fx = true;
                    }

                    bool fy = false;
                    if(imgBr.Viewport.Height != 1) {
                        height *= imgBr.Viewport.Height;
                        backPos = "";
                        fy = true;
                    }

                    // Tiling on both axes gives repeat, one axis gives repeat-x or repeat-y, and
                    // no tiling gives no-repeat.
                    string imRepeat = "no-repeat";
                    if(fx && fy)
                        imRepeat = "repeat";
                    else if(fx)
                        imRepeat = "repeat-x";
                    else if(fy)
                        imRepeat = "repeat-y";

                    // A size is written for every stretch mode except None. Commas are replaced
                    // with dots so that cultures using a decimal comma still produce valid CSS
                    // numbers.
                    if(imgBr.Stretch != Stretch.None) {
                        imageSize = property + "-size:" + Math.Round(width, 2).ToString().Replace(",", ".") + "px " + Math.Round(height, 2).ToString().Replace(",", ".") + "px; ";
                    }
                    if(!isBorder)
                        result = $"{property}:url('{webRelativePath}Images/{imgName}'); {imageSize}{backPos}background-repeat:{imRepeat}";
                    else
                        result = $"{property}:url('{webRelativePath}Images/{imgName}'); border-image-slice:30; border-image-repeat:no-repeat";
                }
            }
            else if(sl is GradientBrush) {
                // Only the first two gradient stops are exported, so a gradient with fewer than
                // two stops cannot be indexed here.
                Color color1 = (sl is LinearGradientBrush linearBrush1) ? linearBrush1.GradientStops[0].Color : (sl as RadialGradientBrush).GradientStops[0].Color;
                // Alpha is mapped from 0..255 to a CSS opacity from 0 to 1 and rounded to four
                // places. For example, A=128 gives 0.502.
                double opacity1 = (1 / 255.0) * color1.A;
                opacity1 = Math.Round(opacity1, 4);
                string colorstring1 = "rgba(" + color1.R + ", " + color1.G + ", " + color1.B + ", " + opacity1.ToString().Replace(",", ".") + ")";
                Color color2 = (sl is LinearGradientBrush linearBrush2) ? linearBrush2.GradientStops[1].Color : (sl as RadialGradientBrush).GradientStops[1].Color;
                double opacity2 = (1 / 255.0) * color2.A;
                opacity2 = Math.Round(opacity2, 4);
                string colorstring2 = "rgba(" + color2.R + ", " + color2.G + ", " + color2.B + ", " + opacity2.ToString().Replace(",", ".") + ")";
                if(sl is LinearGradientBrush linearBrush) {
                    string direction = "to right";
                    // The direction is "to bottom" only when EndPoint.X truncates to 0 and
                    // EndPoint.Y is exactly 1, as with (0.5, 1). Every other linear gradient is
                    // exported as "to right".
                    if((int)linearBrush.EndPoint.X == 0 && linearBrush.EndPoint.Y == 1)
                        direction = "to bottom";
                    result = $"{property}:linear-gradient({direction}, {colorstring1}, {colorstring2})";
                }
                else result = $"{property}:radial-gradient({colorstring1}, {colorstring2})";
            }
            else {
                // Solid colours use background-color in place of background. Other property names
                // are kept as given, and the index again selects the dynamic colour.
                if(property == "background")
                    property += "-color";
                result = $"{property}:{GetSelectedColorHexaWithOpacity(index: index)}";
            }
            return result;
        }

        #endregion

        #region OVERRIDE

        /// <summary>
        /// Builds a new GPropBrush and copies the brush, picture path, expressions, flags and
        /// dynamic settings into it.
        /// </summary>
        public object Clone() {
            GPropBrush gProp = new GPropBrush();

            if(SelectedBrush != null) {
                if(SelectedBrush is ImageBrush imgSrc) {
                    // An image brush whose bitmap has no UriSource is not cloned. It is replaced
                    // by the packed "no image selected" picture from the Graphics assembly.
                    if((imgSrc).ImageSource is BitmapImage bImg && bImg.UriSource == null) {
                        gProp.SelectedBrush = new ImageBrush();
                        BitmapImage newImg = new BitmapImage();
                        newImg.BeginInit();
                        newImg.UriSource = WPFHelpers.Res.GetBmpPackedImageUri(
                            uri: "/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png", assemblyName: "Graphics"
                            );
                        newImg.EndInit();
                        (gProp.SelectedBrush as ImageBrush).ImageSource = newImg;
                    }
                    else
                        gProp.SelectedBrush = SelectedBrush.Clone();

                    // Alignment, stretch, tile mode and viewport are copied explicitly, because
                    // the placeholder branch starts from a fresh ImageBrush with default values.
                    var rt = (gProp.SelectedBrush as ImageBrush);
                    if(rt != null) {
                        rt.AlignmentX = imgSrc.AlignmentX;
                        rt.AlignmentY = imgSrc.AlignmentY;
                        rt.Stretch = imgSrc.Stretch;
                        rt.TileMode = imgSrc.TileMode;
                        rt.Viewport = imgSrc.Viewport;
                    }
                } else
                    gProp.SelectedBrush = SelectedBrush.Clone();
            }

            gProp.UriToPicture = UriToPicture;
            // Both expressions are cloned through their own Clone methods, so the copy does not
            // share them with the source.
            gProp.Expression = Expression.Clone() as GExpr;
            gProp.ExprMTVItem = ExprMTVItem.Clone() as GItemExpr;

            gProp.ShowGradient = ShowGradient;
            gProp.ShowImage = ShowImage;
            gProp.OpacityVisibility = OpacityVisibility;
            gProp.ShowDynamic = ShowDynamic;
            gProp.ShowDynamicFill = ShowDynamicFill;
            gProp.ShowAngularFill = ShowAngularFill;
            gProp._isDynamic = _isDynamic;
            gProp._isFillDynamic = _isFillDynamic;

            // If the source has no DynamicColors collection yet, one is created on the source
            // itself before its items are handed to the copy's collection.
            if(DynamicColors == null)
                DynamicColors = new PHIObservableCollectionWpf<DynamicColorColumns>();
            gProp.DynamicColors.SetCollection(DynamicColors);

            gProp.DynamicFillBackground = dynamicFillBackground;
            gProp.DynamicFillTag = dynamicFillTag;
            // A null dynamicFillUseTagLimits is copied as true.
            gProp.DynamicFillUseTagLimits = dynamicFillUseTagLimits ?? true;
            gProp.DynamicFillMinValue = DynamicFillMinValue;
            gProp.DynamicFillMaxValue = DynamicFillMaxValue;
            gProp.DynamicFill = dynamicFillColor;
            gProp.DynamicFillOrientation = dynamicFillOrientation;
            gProp.DynamicFillFlip = dynamicFillFlip;
            gProp.HasDynDlgGrad = HasDynDlgGrad;
            gProp.HasDynDlgImage = HasDynDlgImage;
            gProp.TooltipPG = TooltipPG;

            return gProp;
        }

        #endregion OVERRIDE

        /// <summary>
        /// Returns 0 only when every compared setting matches and 1 otherwise, so it never returns
        /// a negative value. Checks run in order and stop at the first mismatch.
        /// </summary>
        public int CompareTo(object obj) {
            GPropBrush cmpBrushes = obj as GPropBrush;

            // A null argument, or an object that is not a GPropBrush, counts as different.
            if(cmpBrushes is null)
                return 1;
            else if(!this.BrushesEquals(cmpBrushes.SelectedBrush))
                return 1;
            else if(cmpBrushes.IsDynamic != IsDynamic)
                return 1;
            else if(cmpBrushes.IsFillDynamic != IsFillDynamic)
                return 1;
            else if(!BrushesEquals(cmpBrushes.dynamicFillBackground, DynamicFillBackground))
                return 1;
            else if(!BrushesEquals(cmpBrushes.dynamicFillColor, DynamicFill))
                return 1;
            else if(!cmpBrushes.DynamicFillTag.Equals(DynamicFillTag))
                return 1;
            else if(!cmpBrushes.DynamicFillUseTagLimits.Equals(DynamicFillUseTagLimits))
                return 1;
            else if(!cmpBrushes.DynamicFillMinValue.Equals(DynamicFillMinValue))
                return 1;
            else if(!cmpBrushes.DynamicFillMaxValue.Equals(DynamicFillMaxValue))
                return 1;
            else if(!cmpBrushes.dynamicFillOrientation.Equals(DynamicFillOrientation))
                return 1;
            else if(!cmpBrushes.dynamicFillFlip.Equals(DynamicFillFlip))
                return 1;
            else if(cmpBrushes.UriToPicture != UriToPicture)
                return 1;
            else if(!cmpBrushes.Expression.Expression.Equals(Expression.Expression))
                return 1;
            else if(!IsDynamicColorsEquals(cmpBrushes.DynamicColors))
                return 1;
            else if(!cmpBrushes.ExprMTVItem.Expression.Equals(ExprMTVItem.Expression))
                return 1;
            else return 0;
        }
    }
}
