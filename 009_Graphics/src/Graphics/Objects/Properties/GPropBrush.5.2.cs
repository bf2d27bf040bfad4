/*
 * Turns a brush into CSS text for web output and holds this part of the brush property's editor
 * state. The brush comes from the argument, from SelectedBrush, or from a DynamicColors entry
 * chosen by index. Solid colours become rgba() values. Gradients become
 * linear-gradient/radial-gradient, or -webkit-gradient plus a mask for foregrounds. Image brushes
 * have their file copied into the web folder's Images directory and are referenced by url with
 * size, repeat and position settings. The visibility and flag properties raise SetChanged only on
 * a real change. InUndoRedo is pushed down to the dynamic colour columns, and the constructor
 * seeds the defaults.
 */
using System.Windows;
using System.Runtime.Serialization;
using System.Windows.Media;
using WPFHelpers.Collections;
using System;
using System.Windows.Media.Imaging;
using System.IO;
using Kernel.Project;
using WPFHelpers.Controls;
using Dynamic_Expresso;
using Graphics.Helpers;
using static WPFHelpers.Controls.DynamicColorColumns;
using System.Windows.Media.Animation;
using Memento;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : Editors.AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, Kernel.Helpers.ICommonProperty, Kernel.Helpers.ITooltip
    {
        /// <summary>
        /// Obtient le string du color ARGB QT
        /// </summary>
        public string GetSelectedColorHexaWithOpacity(Brush brush = null, string path = null, int? index = null)
        {
            // With no brush passed, SelectedBrush is used, so a call with no arguments describes
            // the current selection.
            if (brush == null)
                brush = SelectedBrush;

            // A DynamicColors entry replaces whatever brush was chosen above, but only when index
            // is below Count; an out-of-range index silently keeps the earlier brush.
            if (index != null && DynamicColors != null)
            {
                if (DynamicColors.Count > index)
                {
                    brush = DynamicColors[index.Value].Color;
                }
            }

            if (brush != null && brush is SolidColorBrush b)
            {
                // Alpha is scaled from 0–255 to a 0–1 opacity: A=255 gives about 1.0 and A=128
                // gives 0.50196…, which rounds to 0.502 on the next line.
                double op = .00392156862745098 * b.Color.A;

                op = Math.Round(op, 4);

                // Replace turns a culture comma decimal separator into the dot CSS needs, so 0,502
                // becomes 0.502.
                return "rgba(" + b.Color.R.ToString() + ", " + b.Color.G.ToString() + ", " + b.Color.B.ToString() + ", " + op.ToString().Replace(",", ".") + ")";
            }
            else if (brush != null && brush is GradientBrush c)
            {
                // Only the first two gradient stops are read; any further stops are ignored in the
                // CSS output.
                Color col1 = brush is LinearGradientBrush ? (brush as LinearGradientBrush).GradientStops[0].Color : (brush as RadialGradientBrush).GradientStops[0].Color;

                double op1 = .00392156862745098 * col1.A;
                op1 = Math.Round(op1, 4);
                string op1s = "rgba(" + col1.R.ToString() + ", " + col1.G.ToString() + ", " + col1.B.ToString() + ", " + op1.ToString().Replace(",", ".") + ")";

                Color col2 = brush is LinearGradientBrush ? (brush as LinearGradientBrush).GradientStops[1].Color : (brush as RadialGradientBrush).GradientStops[1].Color;

                double op2 = .00392156862745098 * col2.A;
                op2 = Math.Round(op2, 4);
                string op2s = "rgba(" + col2.R.ToString() + ", " + col2.G.ToString() + ", " + col2.B.ToString() + ", " + op2.ToString().Replace(",", ".") + ")";

                // Direction is "to bottom" only when EndPoint.X truncates to 0 and EndPoint.Y is
                // exactly 1, so EndPoint (0,1) gives "to bottom"; every other end point, such as
                // (1,0) or (0,0.5), gives "to right".
                if (brush is LinearGradientBrush d)
                {
                    string dir = "to right";

                    if ((int)d.EndPoint.X == 0)
                    {
                        if (d.EndPoint.Y == 1)
                        {
                            dir = "to bottom";
                        }
                    }

                    return string.Format("linear-gradient({0}, {1}, {2})", dir, op1s, op2s);
                }
                // Radial gradients carry no shape or position, only the two stop colours.
                return string.Format("radial-gradient({0}, {1})", op1s, op2s);
            
            }
            else if (brush != null && brush is ImageBrush e)
            {
                string fileNamePath = e.ImageSource.ToString().Replace("file:///", "");
                //change the image of the brush if path of the image doesn't exist, ou new path is specified
                if (path != null && !File.Exists(fileNamePath) && fileNamePath != path && File.Exists(path))
                {
                    // The brush itself is changed here, so the new image source remains on the
                    // brush after the call, not just in the returned text.
                    e.ImageSource = new BitmapImage(new Uri(path));
                }

                // As a second fallback, when the current source file still does not exist,
                // PathPicture is used if it names an existing file.
                if (!File.Exists(e.ImageSource.ToString().Replace("file:///", "")))
                {
                    if (!string.IsNullOrEmpty(PathPicture) && File.Exists(PathPicture))
                        e.ImageSource = new BitmapImage(new Uri(PathPicture));
                }

                // The path is read again because either fallback above may have replaced
                // ImageSource.
                fileNamePath = e.ImageSource.ToString().Replace("file:///", "");
                if (File.Exists(fileNamePath))
                {
                    // The Images folder under DefaultWebFolder is created on demand, and a file
                    // already present under the same name is not overwritten. Two different images
                    // with the same file name therefore share whichever copy arrived first.
                    if (!Directory.Exists(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DefaultWebFolder + "\\Images"))
                        Directory.CreateDirectory(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DefaultWebFolder + "\\Images");

                    if (!File.Exists(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DefaultWebFolder + "\\Images\\" + Path.GetFileName(fileNamePath)))
                        File.Copy(fileNamePath, ConfigSuite.ProjectSettings.ProjectSettingsHandler.DefaultWebFolder + "\\Images\\" + Path.GetFileName(fileNamePath));

                    // Viewport size is treated as a fraction and written as a percentage: a Width
                    // of 0.5 and a Height of 1 gives "background-size: 50% 100%". Later Stretch
                    // cases can append a second background-size that follows this one in the text.
                    string imageString = "url('Images/" + Path.GetFileName(fileNamePath) + "'); background-size: " + Math.Round(e.Viewport.Size.Width * 100, 0).ToString() + "% " + Math.Round(e.Viewport.Size.Height * 100, 0).ToString() + "%";

                    // TileMode.None stops repetition; any other tile mode leaves the CSS default
                    // repeat.
                    if (e.TileMode == TileMode.None)
                        imageString += "; background-repeat: no-repeat";

                    if (e.Stretch == Stretch.UniformToFill)
                        imageString += "; background-size: cover";
                    else if (e.Stretch == Stretch.None)
                        imageString += "; background-size: auto";
                    else if (e.Stretch == Stretch.Uniform)
                        imageString += "; background-size: contain";
                    else if (e.Stretch == Stretch.Fill)
                    {
                        // Position is only written for Stretch.Fill, mapping the nine alignment
                        // pairs to CSS keywords. Center/Center and any unlisted pair fall to
                        // "center center".
                        if (e.AlignmentX == AlignmentX.Left && e.AlignmentY == AlignmentY.Top)
                            imageString += "; background-position: left top";
                        else if (e.AlignmentX == AlignmentX.Left && e.AlignmentY == AlignmentY.Center)
                            imageString += "; background-position: left center";
                        else if (e.AlignmentX == AlignmentX.Left && e.AlignmentY == AlignmentY.Bottom)
                            imageString += "; background-position: left bottom";
                        else if (e.AlignmentX == AlignmentX.Right && e.AlignmentY == AlignmentY.Top)
                            imageString += "; background-position: right top";
                        else if (e.AlignmentX == AlignmentX.Right && e.AlignmentY == AlignmentY.Center)
                            imageString += "; background-position: right center";
                        else if (e.AlignmentX == AlignmentX.Right && e.AlignmentY == AlignmentY.Bottom)
                            imageString += "; background-position: right bottom";
                        else if (e.AlignmentX == AlignmentX.Center && e.AlignmentY == AlignmentY.Top)
                            imageString += "; background-position: center top";
                        else if (e.AlignmentX == AlignmentX.Center && e.AlignmentY == AlignmentY.Bottom)
                            imageString += "; background-position: center bottom";
                        else
                            imageString += "; background-position: center center";
                    }

                    return imageString;
                }
                else
                {
                    // When no image file can be found, a fully transparent white is returned so
                    // the element shows nothing rather than a broken url.
                    return "rgba(255, 255, 255, 0)";
                }
            }

            // A null brush, or one that is not solid, gradient or image, falls through to
            // GetSelectedColorHexaWithoutOpacity.
            return GetSelectedColorHexaWithoutOpacity();
        }

        /// <summary>
        /// Obtient le string du color ARGB QT
        /// </summary>
        public string GetForegroundSelectedColorHexaWithOpacity(Brush brush = null, string path = null, int? index = null)
        {
            // Same brush selection as GetSelectedColorHexaWithOpacity, but the gradient output is
            // for foreground use, built from -webkit-gradient and a mask image.
            if (brush == null)
                brush = SelectedBrush;

            // When the index is valid, the dynamic colour entry is looked up and its brush is
            // used for the result.
            if (index != null && DynamicColors != null)
            {
                if (DynamicColors.Count > index)
                {
                    brush = DynamicColors[index.Value].Color;
                    // Non-gradient dynamic entries are handed to GetSelectedColorHexaWithOpacity
                    // without the index, so that method does not look the entry up a second time.
                    if (!(brush is GradientBrush))
                        return GetSelectedColorHexaWithOpacity(brush, path);
                }
            }

            if (brush != null && brush is GradientBrush c)
            {
                Color col1 = brush is LinearGradientBrush ? (brush as LinearGradientBrush).GradientStops[0].Color : (brush as RadialGradientBrush).GradientStops[0].Color;

                // Unlike the background version, these opacities are not rounded, so they can
                // carry many decimal places into the mask text.
                double op1 = .00392156862745098 * col1.A;

                Color col2 = brush is LinearGradientBrush ? (brush as LinearGradientBrush).GradientStops[1].Color : (brush as RadialGradientBrush).GradientStops[1].Color;

                double op2 = .00392156862745098 * col2.A;

                string gradient;
                string mask;
                if (brush is LinearGradientBrush)
                {
                    // The default direction runs from the right edge (100% 0) to the left (0 0).
                    // The colours are written from the second stop to the first, and the mask
                    // alphas follow the same reversed order.
                    gradient = "-webkit-gradient(linear, 100% 0, 0 0, from(";
                    mask = "-webkit-mask-image: -webkit-gradient(linear, 100% 0, 0 0, from(rgba(0, 0, 0, " + op2.ToString().Replace(",", ".") + ")), to(rgba(0, 0, 0, " + op1.ToString().Replace(",", ".") + ")));";
                    // The same end-point test as the background version, where X truncating to 0
                    // and Y equal to 1 give a vertical bottom-to-top gradient instead.
                    if ((int)(brush as LinearGradientBrush).EndPoint.X == 0)
                    {
                        if ((brush as LinearGradientBrush).EndPoint.Y == 1)
                        {
                            gradient = "-webkit-gradient(linear, 0 100% , 0 0, from(";
                            mask = "-webkit-mask-image: -webkit-gradient(linear, 0 100% , 0 0, from(rgba(0, 0, 0, " + op2.ToString().Replace(",", ".") + ")), to(rgba(0, 0, 0, " + op1.ToString().Replace(",", ".") + ")));";
                        }
                    }
                    // Color.ToString() yields "#AARRGGBB" for these colours, so Substring(3, 6)
                    // drops the hash and alpha and keeps RRGGBB; transparency is carried by the
                    // mask instead.
                    gradient += "#" + col2.ToString().Substring(3, 6) + ")";

                    gradient += ", to(#" + col1.ToString().Substring(3, 6) + "));";
                }
                else
                {
                    gradient = "-webkit-radial-gradient(circle,#" + col2.ToString().Substring(3, 6) + ",#" + col1.ToString().Substring(3, 6) + ");";
                    // The radial mask is fixed and fades from black at the centre to transparent
                    // at 75%, whatever the stop alphas are.
                    mask = "-webkit-mask-image: radial-gradient( black 0, transparent 75%);";
                }
                
                // Gradient and mask are joined into one string of CSS declarations, each ending in
                // a semicolon.
                return gradient + mask;
            }

            // A null brush, or one that is not a gradient and was not handed off above, falls back
            // to GetSelectedColorHexaWithoutOpacity.
            return GetSelectedColorHexaWithoutOpacity();
        }

        /// <summary>
        /// Gets and sets visibility of the dynamics properties
        /// </summary>
        [DataMember(Name = "ShowDynamic")]
        public Visibility ShowDynamic
        {
            get
            {
                // ShowDynamic is stored in dynamicFillVisibility2; the backing fields do not match
                // the property names, so edits must keep each pairing as it stands.
                return dynamicFillVisibility2;
            }
            set
            {
                // The equality check means SetChanged fires only on a real change, so re-assigning
                // the same value raises no notification.
                if (dynamicFillVisibility2 != value)
                {
                    dynamicFillVisibility2 = value;
                    SetChanged("ShowDynamic");
                }
            }
        }
        /// <summary>
        /// OpacityVisibility is stored in dynamicFillVisibility and is serialised under the
        /// "OpacityVisibility" name.
        /// </summary>
        [DataMember(Name = "OpacityVisibility")]
        public Visibility OpacityVisibility
        {
            get
            {
                return dynamicFillVisibility;
            }
            set
            {
                if (dynamicFillVisibility != value)
                {
                    dynamicFillVisibility = value;
                    SetChanged("OpacityVisibility");
                }
            }
        }
        /// <summary>
        /// Gets and sets visibility of the image properties
        /// </summary>
        [DataMember(Name = "ShowImage")]
        public Visibility ShowImage
        {
            get
            {
                return dynamicBackgroundVisibility;
            }
            set
            {
                if (dynamicBackgroundVisibility != value)
                {
                    // ShowImage is stored in dynamicBackgroundVisibility.
                    dynamicBackgroundVisibility = value;
                    SetChanged("ShowImage");
                }
            }
        }
        /// <summary>
        /// Gets and sets HideBrush value to not show colors and images in dynamic screen of brushes
        /// </summary>
        public bool HideBrush
        {
            get
            {
                return hideBrushFlag;
            }
            set
            {
                // HideBrush has no change check, raises no SetChanged and carries no DataMember
                // attribute, so it is neither notified nor serialised by this declaration.
                hideBrushFlag = value;
            }
        }
        /// <summary>
        /// Gets and sets visibility of the gradient properties
        /// </summary>
        [DataMember(Name = "ShowGradient")]
        public Visibility ShowGradient
        {
            get
            {
                // ShowGradient is stored in colorVisibility.
                return colorVisibility;
            }
            set
            {
                if (colorVisibility != value)
                {
                    colorVisibility = value;
                    SetChanged("ShowGradient");
                }
            }
        }
        /// <summary>
        /// Gets and sets a value if the dynamics window has the image as a visible field
        /// </summary>
        public bool HasDynDlgImage
        {
            // HasDynDlgImage and HasDynDlgGrad both start as true in the constructor.
            get { return dynDlgImageFlag; }
            set
            {
                if (dynDlgImageFlag != value)
                {
                    dynDlgImageFlag = value;
                    SetChanged("HasDynDlgImage");
                }
            }
        }
        /// <summary>
        /// Gets and sets a value if the dynamics window has the colors visible on the interface
        /// </summary>
        public bool HasDynDlgGrad
        {
            get
            {
                return dynDlgGradFlag;
            }
            set
            {
                if (dynDlgGradFlag != value)
                {
                    dynDlgGradFlag = value;
                    SetChanged("HasDynDlgGrad");
                }
            }
        }

        public override bool InUndoRedo
        {
            get
            {
                return base.InUndoRedo;
            }
            // Setting the flag also copies it to each DynamicColorColumns item present at that
            // moment, so the columns share the container's undo/redo state.
            set
            {
                base.InUndoRedo = value;
                foreach (DynamicColorColumns item in dynamicColorColumns)
                {
                    // The base value is read back rather than the incoming value, so the items get
                    // whatever the base setter stored.
                    item.InUndoRedo = base.InUndoRedo;
                }
            }
        }

        /// <summary>
        /// Gets and sets visibility of the dynamics properties for the Dynamic Filling fields
        /// </summary>
        public Visibility? ShowDynamicFill
        {
            get
            {
                return showDynamicFill;
            }
            // Being nullable, ShowDynamicFill can also be null, and a change between null and a
            // value counts as a change.
            set
            {
                if (showDynamicFill != value)
                {
                    showDynamicFill = value;
                    SetChanged("ShowDynamicFill");
                }
            }
        }

        /// <summary>
        /// Gets and sets visibility of the angular form properties for the Dynamic Filling fields
        /// </summary>
        public Visibility? ShowAngularFill
        {
            get
            {
                return angularFillVisibility;
            }
            set
            {
                // ShowAngularFill follows the same nullable rule as ShowDynamicFill.
                if (angularFillVisibility != value)
                {
                    angularFillVisibility = value;
                    SetChanged("ShowAngularFill");
                }
            }
        }

        public GPropBrush()
            : base()
        {
            // _expression is created first because its PropertyName is set at the end of the
            // constructor.
            _expression = new GExpr();

            // Dynamic fill defaults are written to the fields directly, bypassing the property
            // setters, so no SetChanged is raised during construction. They are an empty tag, tag
            // limits in use, a range of "0" to "100" kept as strings, and white background and
            // fill.
            dynamicFillTag = "";
            dynamicFillUseTagLimits = true;
            dynamicFillMinValue = "0";
            dynamicFillMaxValue = "100";
            dynamicFillBackground = Brushes.White;
            dynamicFillColor = Brushes.White;

            _exprMTVItem = new Graphics.Objects.ItemObjects.GItemExpr(false);
            // The collection starts empty and must exist before InUndoRedo is set, because that
            // setter iterates it.
            dynamicColorColumns = new PHIObservableCollectionWpf<DynamicColorColumns>();

            dynDlgImageFlag = true;
            dynDlgGradFlag = true;

            // The common-property equality flag starts true.
            isCommonPropertyEqualValue = true;

            // SetNotificationChanges(false) is called once the defaults are in place.
            SetNotificationChanges(false);

            _expression.PropertyName = "Expression";
        }
    }
}
