/*
 * Turns the brush held by this property, or a dynamic color picked by index, into CSS text for web
 * output. Solid colors become rgba(), two-stop gradients become linear or radial gradients, and
 * image brushes have their file copied into the web Images folder and are emitted as url() with
 * sizing, repeat and position rules. A foreground variant builds webkit gradient and mask text
 * from the same gradient stops and hands every other brush to the first converter or to
 * GetSelectedColorHexaWithoutOpacity. The rest of the part holds visibility and dialog flags that
 * call SetChanged only on a real change, an undo/redo flag pushed down to the dynamic color
 * columns, and a constructor that seeds the dynamic fill defaults.
 */
using Graphics.Objects;
using Graphics.Objects.ItemObjects;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using ConfigSuite.ProjectSettings;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Editors;
using System.Xml.Linq;
using WPFHelpers.Controls;
using Kernel.Helpers;
using WPFHelpers.Collections;
using Newtonsoft.Json.Linq;
using Microsoft.Web.WebView2.Core;
using System.Runtime.Serialization;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Graphical property which store and manage Brush / Bitmap properties
    /// </summary>
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        #region Dynamic Colors
        /// <summary>
        /// The brush is chosen in order: the argument, else SelectedBrush, then
        /// DynamicColors[index] when index is in range. The index override applies even when a
        /// brush was passed in.
        /// </summary>
        public string GetSelectedColorHexaWithOpacity(Brush brush = null, string path=null, int? index=null)
        {
            if (brush == null)
            {
                brush = SelectedBrush;
            }
            if (index != null && DynamicColors != null && DynamicColors.Count>index)
                brush = DynamicColors[index.Value].Color;
            if (brush != null && brush is SolidColorBrush solidBrush)
            {
                // Alpha is scaled to 0..1 and rounded to four places, so A=128 gives 0.50196...
                // and then 0.502. Replacing the comma keeps a dot decimal in cultures that format
                // numbers with a comma.
                double valueOpacity = (1 / 255.0) * solidBrush.Color.A;
                valueOpacity = Math.Round(valueOpacity, 4);
                return "rgba(" + solidBrush.Color.R.ToString() + ", " + solidBrush.Color.G.ToString() + ", " + solidBrush.Color.B.ToString() + ", " + valueOpacity.ToString().Replace(",", ".") + ")";
            }
            else if (brush != null && brush is GradientBrush)
            {
                // Only stops 0 and 1 are read, so the gradient needs at least two stops and any
                // further stops are ignored. A gradient brush that is not linear is treated as
                // radial.
                Color fromColor = brush is LinearGradientBrush ? ((LinearGradientBrush)brush).GradientStops[0].Color : ((RadialGradientBrush)brush).GradientStops[0].Color;
                double fromValueOpacity = (1 / 255.0) * fromColor.A;
                fromValueOpacity = Math.Round(fromValueOpacity, 4);
                string from = "rgba(" + fromColor.R.ToString() + ", " + fromColor.G.ToString() + ", " + fromColor.B.ToString() + ", " + fromValueOpacity.ToString().Replace(",", ".") + ")";
                
                Color toColor = brush is LinearGradientBrush ? ((LinearGradientBrush)brush).GradientStops[1].Color : ((RadialGradientBrush)brush).GradientStops[1].Color;
                double toValueOpacity = (1 / 255.0) * toColor.A;
                toValueOpacity = Math.Round(toValueOpacity, 4);
                string to = "rgba(" + toColor.R.ToString() + ", " + toColor.G.ToString() + ", " + toColor.B.ToString() + ", " + toValueOpacity.ToString().Replace(",", ".") + ")";

                if (brush is LinearGradientBrush)
                {
                    // Only one case changes the direction: EndPoint.X truncates to 0 and
                    // EndPoint.Y is exactly 1. So (0,1) gives "to bottom", while (1,0) or
                    // (0.4,0.5) stays "to right".
                    string gradientDirection = "to right";
                    if ((int)((LinearGradientBrush)brush).EndPoint.X == 0)
                    {
                        if (((LinearGradientBrush)brush).EndPoint.Y == 1)
                        {
                            gradientDirection = "to bottom";
                        }
                    }

                    return string.Format("linear-gradient({0}, {1}, {2})", 
                        gradientDirection,
                        from,
                        to);
                }
                else
                {
                    // The radial form passes no shape or position, only the two stop colors.
                    return string.Format("radial-gradient({0}, {1})", from, to);
                }
            }
            else if (brush != null && brush is ImageBrush)
            {
                // The image path comes from the source URI with the file prefix removed. If that
                // file is missing, the path argument is tried first, then PathPicture, and each is
                // used only if it exists on disk.
                string filename = ((ImageBrush)brush).ImageSource.ToString().Replace("file:///", "");
                if (path != null && !System.IO.File.Exists(filename) && filename!=path && System.IO.File.Exists(path))
                {
                    ((ImageBrush)brush).ImageSource = new BitmapImage(new Uri(path));
                }
                if (!System.IO.File.Exists(((ImageBrush)brush).ImageSource.ToString().Replace("file:///", "")) && !string.IsNullOrEmpty(PathPicture) && System.IO.File.Exists(PathPicture))
                {
                    ((ImageBrush)brush).ImageSource = new BitmapImage(new Uri(PathPicture));
                }
                // Read again because either fallback above may have replaced ImageSource.
                filename = ((ImageBrush)brush).ImageSource.ToString().Replace("file:///", "");
                if (System.IO.File.Exists(filename))
                {
                    // The image is copied into the Images folder under the web folder only when no
                    // file of that name is there yet. An existing file with the same name is kept,
                    // not overwritten.
                    if (!System.IO.Directory.Exists(ProjectSettingsHandler.DefaultWebFolder + "\\Images"))
                    {
                         System.IO.Directory.CreateDirectory(ProjectSettingsHandler.DefaultWebFolder + "\\Images");
                    }
                    if (!System.IO.File.Exists(ProjectSettingsHandler.DefaultWebFolder + "\\Images\\" + System.IO.Path.GetFileName(filename)))
                    {
                        System.IO.File.Copy(filename, ProjectSettingsHandler.DefaultWebFolder + "\\Images\\" + System.IO.Path.GetFileName(filename));
                    }
                    // Viewport size is taken as a fraction and turned into percent, so a 0.5 by
                    // 1.0 viewport gives "background-size: 50% 100%". A Stretch rule below may add
                    // a second background-size after it in the same string.
                    string result = "url('Images/" + System.IO.Path.GetFileName(filename) + "'); background-size: " + (Math.Round(((TileBrush)brush).Viewport.Size.Width * 100, 0)).ToString() + "% " + (Math.Round(((TileBrush)brush).Viewport.Size.Height * 100, 0)).ToString() + "%";
                    // TileMode.None means the picture is drawn once, so CSS repetition is switched
                    // off.
                    if (((TileBrush)brush).TileMode == TileMode.None){
                        result = result + "; background-repeat: no-repeat";
                    }
                    if (((TileBrush)brush).Stretch == Stretch.Fill)
                    {
                        result = result + "; background-size: cover";
                    }
                    else if (((TileBrush)brush).Stretch == Stretch.Uniform)
                    {
                        result = result + "; background-size: auto";
                    }
                    else if (((TileBrush)brush).Stretch == Stretch.UniformToFill)
                    {
                        result = result + "; background-size: contain";
                    }
                    else if (((TileBrush)brush).Stretch == Stretch.None)
                    {
                        // Alignment is only written when Stretch is None. Center/Center and any
                        // pair not listed fall through to "center center".
                        if (((ImageBrush)brush).AlignmentX == AlignmentX.Left && ((ImageBrush)brush).AlignmentY == AlignmentY.Top)
                            result = result + "; background-position: left top";
                        else if (((ImageBrush)brush).AlignmentX == AlignmentX.Left && ((ImageBrush)brush).AlignmentY == AlignmentY.Center)
                            result = result + "; background-position: left center";
                        else if (((ImageBrush)brush).AlignmentX == AlignmentX.Left && ((ImageBrush)brush).AlignmentY == AlignmentY.Bottom)
                            result = result + "; background-position: left bottom";
                        else if (((ImageBrush)brush).AlignmentX == AlignmentX.Right && ((ImageBrush)brush).AlignmentY == AlignmentY.Top)
                            result = result + "; background-position: right top";
                        else if (((ImageBrush)brush).AlignmentX == AlignmentX.Right && ((ImageBrush)brush).AlignmentY == AlignmentY.Center)
                            result = result + "; background-position: right center";
                        else if (((ImageBrush)brush).AlignmentX == AlignmentX.Right && ((ImageBrush)brush).AlignmentY == AlignmentY.Bottom)
                            result = result + "; background-position: right bottom";
                        else if (((ImageBrush)brush).AlignmentX == AlignmentX.Center && ((ImageBrush)brush).AlignmentY == AlignmentY.Top)
                            result = result + "; background-position: center top";
                        else if (((ImageBrush)brush).AlignmentX == AlignmentX.Center && ((ImageBrush)brush).AlignmentY == AlignmentY.Bottom)
                            result = result + "; background-position: center bottom";
                        else
                            result = result + "; background-position: center center";
                    }
                    return result; 
                }
                else
                {
                    // With no image file found, a fully transparent color is returned so the
                    // background shows nothing.
                    return "rgba(255, 255, 255, 0)";
                }
                
            }
            else
            {
                // Null brushes and brush types other than solid, gradient and image end up here.
                return GetSelectedColorHexaWithoutOpacity();
            }
        }
        /// <summary>
        /// Same brush selection as GetSelectedColorHexaWithOpacity. Only gradients are converted
        /// here; an image brush passed directly falls through to
        /// GetSelectedColorHexaWithoutOpacity.
        /// </summary>
        public string GetForegroundSelectedColorHexaWithOpacity(Brush brush = null, string path = null, int? index = null)
        {
            if (brush == null)
            {
                brush = SelectedBrush;
            }
            if (index != null && DynamicColors != null && DynamicColors.Count > index)
            {
                brush = DynamicColors[index.Value].Color;
                // A dynamic color that is not a gradient goes to the other converter with the path
                // but without the index, which is already applied.
                if (!(brush is GradientBrush))
                    return GetSelectedColorHexaWithOpacity(brush, path);
            }
            if (brush != null && brush is GradientBrush)
            {
                Color fromColor = brush is LinearGradientBrush ? ((LinearGradientBrush)brush).GradientStops[0].Color : ((RadialGradientBrush)brush).GradientStops[0].Color;
                Color toColor = brush is LinearGradientBrush ? ((LinearGradientBrush)brush).GradientStops[1].Color : ((RadialGradientBrush)brush).GradientStops[1].Color;
                // Unlike the other converter, these opacities are not rounded, so they may carry
                // many decimal places.
                double fromValueOpacity = (1 / 255.0) * fromColor.A;
                double toValueOpacity = (1 / 255.0) * toColor.A;
                string from, to;
                if (brush is LinearGradientBrush)
                {
                    // The colors and opacities are swapped: the gradient runs from toColor to
                    // fromColor, and the mask from toOpacity to fromOpacity. By default both run
                    // from the right edge to the left.
                    from = "-webkit-gradient(linear, 100% 0, 0 0, from(";
                    to = "-webkit-mask-image: -webkit-gradient(linear, 100% 0, 0 0, from(rgba(0, 0, 0, " + toValueOpacity.ToString().Replace(",", ".") + ")), to(rgba(0, 0, 0, " + fromValueOpacity.ToString().Replace(",", ".") + ")));";
                    if ((int)((LinearGradientBrush)brush).EndPoint.X == 0)
                    {
                        if (((LinearGradientBrush)brush).EndPoint.Y == 1)
                        {
                            // The same EndPoint test as in the linear CSS case switches both the
                            // gradient and the mask to run from the bottom edge upward.
                            from = "-webkit-gradient(linear, 0 100% , 0 0, from(";
                            to = "-webkit-mask-image: -webkit-gradient(linear, 0 100% , 0 0, from(rgba(0, 0, 0, " + toValueOpacity.ToString().Replace(",", ".") + ")), to(rgba(0, 0, 0, " + fromValueOpacity.ToString().Replace(",", ".") + ")));";
                        }
                    }
                    // Color.ToString gives "#AARRGGBB" for an sRGB color, so Substring(3, 6) drops
                    // the hash and the alpha. For example, #80FF0000 becomes FF0000. Transparency
                    // is carried only by the mask text.
                    from = from + "#" + toColor.ToString().Substring(3, 6) + ")";
                    from = from + ", to(#" + fromColor.ToString().Substring(3, 6) + "));";
                }
                else
                {
                    // The radial case keeps the colors but not the stop opacities. Its mask is a
                    // fixed black-to-transparent fade.
                    from = "-webkit-radial-gradient(circle,#" + toColor.ToString().Substring(3, 6) + ",#" + fromColor.ToString().Substring(3, 6) + ");";
                    to = "-webkit-mask-image: radial-gradient( black 0, transparent 75%);";
                }
                // The result is the gradient value followed at once by a mask-image declaration,
                // so the caller gets two declarations in one string.
                return from + to;
            }
            return GetSelectedColorHexaWithoutOpacity();
        }
        #endregion

        /// <summary>
        /// Did We show colors that can be dynamized
        /// </summary>
        [DataMember(Name = "ShowDynamic")]
        public Visibility ShowDynamic
        {
            // This setter and its sibling flag setters call SetChanged only when the value
            // actually differs, so assigning the same value raises nothing.
            get => dynamicFillVisibility; set { if (dynamicFillVisibility != value) { dynamicFillVisibility = value; SetChanged(); } }
        }

        /// <summary>
        /// Did we show transparent color
        /// </summary>
        [DataMember(Name = "OpacityVisibility")]
        public Visibility OpacityVisibility { get => dynamicFillVisibility2; set { if (dynamicFillVisibility2 != value) { dynamicFillVisibility2 = value; SetChanged(); } } }

        /// <summary>
        /// Did display and allow to chose a picture
        /// </summary>
        [DataMember(Name = "ShowImage")]
        public Visibility ShowImage { get => gradientFillVisibility; 
            set { if (gradientFillVisibility != value) 
                { gradientFillVisibility = value; SetChanged(); 
                } 
            } 
        }

        /// <summary>
        /// Unlike the other flags, setting HideBrush does not call SetChanged.
        /// </summary>
        public bool HideBrush { get => hideBrush; set => hideBrush = value; }

        /// <summary>
        /// Setting the flag also copies it to each dynamic color column, so the whole collection
        /// follows the container into and out of undo/redo. Reading returns only the base value.
        /// </summary>
        public override bool InUndoRedo
        {
            get => base.InUndoRedo;
            set
            {
                base.InUndoRedo = value;
                foreach (var item in dynamicColorColumns)
                {
                    item.InUndoRedo = InUndoRedo;
                }
            }
        }

        /// <summary>
        /// Did we show gradients
        /// </summary>
        [DataMember(Name = "ShowGradient")]
        public Visibility ShowGradient
        {
            get => showGradientVisibility; set { if (showGradientVisibility != value) { showGradientVisibility = value; SetChanged(); } }
        }


        public bool HasDynDlgImage
        {
            get => hasDynDlgImage;
            set
            {
                if (hasDynDlgImage != value)
                {
                    hasDynDlgImage = value;
                    SetChanged();
                }
            }
        }

        public bool HasDynDlgGrad
        {
            get => hasDynDlgGrad;
            set
            {
                if (hasDynDlgGrad != value)
                {
                    hasDynDlgGrad= value;
                    SetChanged();
                }
            }
        }
        /// <summary>
        /// Nullable, so null is a third state separate from every Visibility value, and changing to
        /// or from null also calls SetChanged.
        /// </summary>
        public Visibility? ShowDynamicFill { get => showDynamicFill; set { if (showDynamicFill != value) { showDynamicFill = value; SetChanged(); } } }

        public Visibility? ShowAngularFill { get => dynamicVisibility; set { if (dynamicVisibility != value) { dynamicVisibility = value; SetChanged(); } } }

        /// <summary>
        /// Backing fields are assigned directly, not through the properties, so no SetChanged is
        /// raised during construction. The fill range defaults to the strings "0" and "100", with
        /// tag limits turned on and white fill and background.
        /// </summary>
        public GPropBrush()
        {
            _expression = new GExpr();
            dynamicFillTag = "";
            dynamicFillUseTagLimits = true;
            dynamicFillMinValue = "0";
            dynamicFillMaxValue = "100";
            dynamicFillBackground = Brushes.White;
            dynamicFillColor = Brushes.White;
            _exprMTVItem = new GItemExpr(false);
            dynamicColorColumns = new PHIObservableCollectionWpf<DynamicColorColumns>();
            hasDynDlgImage = true;
            hasDynDlgGrad = true;
            isCommonEqual = true;
            // Called after the fields are seeded and before the expression's PropertyName is set.
            SetNotificationChanges(false);
            _expression.PropertyName = "Expression";
        }
    }
}
