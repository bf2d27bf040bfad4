namespace Editors.PropertyObjects {
    using System;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using WPFHelpers;
    using System.ComponentModel;
    using Kernel;
    using ConfigSuite;
    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings;
    using System.Threading;
    using WPFHelpers.Collections;
    using Kernel.AppClient;
    using Kernel.Clients;
    using Kernel.Helpers;
    using WPFHelpers.Controls;
    using Path = System.IO.Path;
    using File = System.IO.File;
    using Directory = System.IO.Directory;
    using LogLevel = ConfigSuite.ProjectSettings.LogLevel;

    /// <summary>
    ///     This object contains a brush property for dynamic editing
    /// </summary>
    [DataContract(Name = "PropBrush", Namespace = "Editors.PropertyObjects")]
    [KnownType(typeof(RadialGradientBrush)),
     KnownType(typeof(LinearGradientBrush))]
    [KnownType(typeof(ImageBrush)),
     KnownType(typeof(BitmapImage)),
     KnownType(typeof(ArcSegment)),
     KnownType(typeof(SolidColorBrush)),
     KnownType(typeof(LineSegment)),
     KnownType(typeof(GeometryDrawing)),
     KnownType(typeof(RectangleGeometry))]
    [KnownType(typeof(PathGeometry)),
     KnownType(typeof(DrawingGroup))]
    [KnownType(typeof(DrawingBrush))]
    public class PropBrush : AbstractPropertyContainer, ICloneable, IComparable {

        #region members

        /// <summary> method for deserialization 
        ///           the brush object will be reset
        /// </summary> 
        [OnDeserialized] private void OnDeserialized_Action(StreamingContext a) {
            // Keeps a copy of the loaded brush as the baseline for InitialValue. Brushes that
            // cannot be cloned fall back to sharing the same instance, so later edits to m_Brush
            // would show in InitialValue too.
            try { m_InitialBrush = m_Brush.Clone(); }
            catch { m_InitialBrush = m_Brush; }
        }

        /// <summary> m_Brush </summary> 
        [DataMember(Name = "SelectedBrush")]
        protected Brush m_Brush;

        /// <summary> initial value brush </summary> 
        Brush m_InitialBrush;

        /// <summary> path of the image </summary> 
        [DataMember(Name = "PicturePath")]
        protected string m_PicturePath;

        /// <summary> has changed test </summary> 
        bool m_HasChanged;

        /// <summary> is dynamic changed </summary> 
        bool m_DynamicChanged;

        /// <summary> value of dynamic param </summary> 
        protected string _expression;

        /// <summary> collection of dynamic colors </summary> 
        PHIObservableCollectionWpf<DynamicColorColumns> m_DynamicColors;

        /// <summary> is disposed </summary> 
        bool m_Disposed;

        #endregion

        #region properties

        /// <summary>
        ///     Gets and SetChanged value
        /// </summary>
        [HideProperty]
        public virtual Brush SelectedBrush {
            get {
                // When the current thread carries the validation caption name, the getter always
                // returns black and the stored brush is never exposed. Every member that reads
                // SelectedBrush inherits this, including PGBackground, the CSS export and Clone.
                if (System.Threading.Thread.CurrentThread.Name == StringTable.ValidateApp_Caption)
                    return Brushes.Black;
                return m_Brush;
            }
            set {
                // The picture path is taken from an image brush before the equality check. An
                // unchanged brush still refreshes PicturePath. Only values holding a slash or
                // backslash are kept, so a bare name leaves the old path in place.
                if (value is ImageBrush && ((ImageBrush)value).ImageSource != null) {
                    string path = ((ImageBrush)value).ImageSource.ToString().Replace("file:///", "");
                    if (!string.IsNullOrWhiteSpace(path) && (path.Contains('/') || path.Contains('\\')))
                        PicturePath = path;
                }
                // An equal brush raises no change notification and creates no undo entry. When
                // m_Brush is null the check is skipped, so the first assignment always notifies,
                // even for null.
                if (m_Brush != null && BrushesEquals(value)) return;
                // SetChanging is skipped during undo or redo so replaying a change does not record
                // a new step. SetChanged still runs either way.
                if (!InUndoRedo) SetChanging("SelectedBrush");
                m_Brush = value;
                SetChanged("SelectedBrush");
                // SelectedBrushDesc is derived from m_Brush, so it is notified with SelectedBrush
                // to keep bound views in step.
                SetChanged("SelectedBrushDesc");
            }
        }

        /// <summary> initial value brush </summary> 
        [Browsable(false)]
        public Brush InitialValue {
            get { return m_InitialBrush; }
        }

        /// <summary>
        ///     compares the given brush with the current brush
        /// </summary>
        public bool BrushesEquals(Brush value) {

            // Despite the name, true here means "equal". A null value with a null m_Brush returns
            // true.
            bool ischanged = true;
            if ((m_Brush == null) != (value == null)) {
                return false;
            }
            // Brushes of different concrete types are never equal. The later type checks in the
            // image and gradient branches repeat this and always pass.
            if (m_Brush != null && value != null && !m_Brush.GetType().Equals(value.GetType())) {
                return false;
            }

            // Solid colors are compared by their text form, the hex ARGB string. Opacity and
            // transforms on the brush are not part of it.
            if (value is SolidColorBrush) {
                ischanged = m_Brush.ToString().Equals(value.ToString());
            } else if (value is ImageBrush) {
                ischanged &= m_Brush.GetType().Equals(value.GetType());
                if (ischanged) {
                    // Image sources are compared by their text form, which for file images is the
                    // URI. Two null sources count as equal, one null and one set do not.
                    if (((ImageBrush)m_Brush).ImageSource != null && ((ImageBrush)value).ImageSource != null)
                        ischanged = ((ImageBrush)m_Brush).ImageSource.ToString().Equals(((ImageBrush)value).ImageSource.ToString());
                    else ischanged = ((ImageBrush)m_Brush).ImageSource == null && ((ImageBrush)value).ImageSource == null;
                    if (ischanged) {
                        ischanged &= (((ImageBrush)m_Brush).AlignmentX.Equals(((ImageBrush)value).AlignmentX));
                        ischanged &= (((ImageBrush)m_Brush).AlignmentY.Equals(((ImageBrush)value).AlignmentY));
                        ischanged &= (((ImageBrush)m_Brush).Stretch.Equals(((ImageBrush)value).Stretch));
                        ischanged &= (((ImageBrush)m_Brush).TileMode.Equals(((ImageBrush)value).TileMode));
                        ischanged &= (((ImageBrush)m_Brush).Viewport.Equals(((ImageBrush)value).Viewport));
                        ischanged &= (((ImageBrush)m_Brush).Viewport.Width.Equals(((ImageBrush)value).Viewport.Width));
                        ischanged &= (((ImageBrush)m_Brush).Viewport.Height.Equals(((ImageBrush)value).Viewport.Height));
                        ischanged &= (((ImageBrush)m_Brush).ViewportUnits.Equals(((ImageBrush)value).ViewportUnits));
                    }
                }
            } else if (value is GradientBrush) {
                ischanged &= m_Brush.GetType().Equals(value.GetType());
                if (ischanged && value is LinearGradientBrush) {
                    ischanged &= ((LinearGradientBrush)m_Brush).StartPoint.Equals(((LinearGradientBrush)value).StartPoint);
                    ischanged &= ((LinearGradientBrush)m_Brush).EndPoint.Equals(((LinearGradientBrush)value).EndPoint);
                }
                if (ischanged) {
                    // Only stop colors are compared, never stop offsets. Stops 0 and 1 are read
                    // unguarded, so a gradient with fewer than two stops throws here.
                    ischanged &= ((GradientBrush)m_Brush).GradientStops[0].Color.Equals(((GradientBrush)value).GradientStops[0].Color);
                    ischanged &= ((GradientBrush)m_Brush).GradientStops[1].Color.Equals(((GradientBrush)value).GradientStops[1].Color);
                    // Brushes with different stop counts differ, and every further stop color is
                    // compared.
                    ischanged &= ((GradientBrush)m_Brush).GradientStops.Count == ((GradientBrush)value).GradientStops.Count;
                    for (int i = 2; ischanged && i < ((GradientBrush)value).GradientStops.Count; i++) {
                        ischanged &= ((GradientBrush)m_Brush).GradientStops[i].Color.Equals(((GradientBrush)value).GradientStops[i].Color);
                    }
                }
            }

            return ischanged;
        }


        /// <summary> this property is used to get and set a description for the current brush object 
        ///           this is the seria1ized object </summary> 
        [HideProperty]
        [DataMember(Name = "SelectedBrushDesc")]
        public virtual string SelectedBrushDesc {
            // This is the serialized description of the brush. For a solid brush it is
            // "#AARRGGBB", which GetSelectedColorHexaWithoutOpacity depends on. The setter drops
            // the value, so deserializing it has no effect.
            get { return m_Brush == null ? "" : m_Brush.ToString(); }
            set { }
        }

        /// <summary>
        /// Getter used by pgPickers. Because of pgColorPicker, that will always allow us to set a background for the color picker
        /// wich will looks like image choice, i need to delegate it to a dynamic property so when PGBackground is called, instead of returning
        /// the solid brush object(default behavior) it will return an image icon.
        /// </summary>
        public Brush PGBackground {
            get {
                //This is defined in pgColorPicker, so the drop down has a background and not just use style that does not works.
                if (SelectedBrush is ImageBrush) {
                    // The color picker drop-down cannot show an arbitrary image brush, so a fixed
                    // bitmap icon from the "Suite" resources stands in for any image selection. A
                    // new brush is built on every read.
                    ImageBrush img = new ImageBrush();
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.UriSource = Res.GetBmpPackedImageUri(@"/images/Bitmap.png", "Suite");
                    bmp.EndInit();
                    img.ImageSource = bmp;
                    return img;
                }
                return SelectedBrush;
            }
        }

        /// <summary> path of the picture file </summary> 
        [HideProperty]
        public string PicturePath {
            get { return m_PicturePath; }
            set { m_PicturePath = value; }
        }

        /// <summary> has changed flag </summary> 
        public bool HasChanged {
            get { return m_HasChanged; }
        }

        /// <summary> this is used to determine if a dynamic change has been done using the dynamic editor. </summary> 
        public bool DynamicChanged {
            get { return m_DynamicChanged; }
            set { m_DynamicChanged = value; }
        }

        /// <summary>
        ///     Gets an indicator if this brush is dynamic
        /// </summary>
        public bool IsDynamic { get { return !string.IsNullOrEmpty(_expression); } }

        /// <summary>
        ///     Gets and sets the value for any dynamic parameter for this property
        /// </summary>
        [DataMember(Name = "Expression")]
        public virtual string Expression {
            get { return _expression; }
            set { _expression = value; }
        }

        /// <summary> collection of dynamic colors </summary> 
        [DataMember(Name = "DynamicColors")]
        public PHIObservableCollectionWpf<DynamicColorColumns> DynamicColors {
            get { return m_DynamicColors; }
            set { m_DynamicColors = value; }
        }

        #endregion

        #region methods

        /// <summary> Gets the hexa format of the selected brush </summary> 
        public string GetSelectedColorHexaWithoutOpacity() { return m_Brush is SolidColorBrush ? "#" + SelectedBrushDesc.Substring(3) : ""; }

        /// <summary> gets the selected color of a dynamic property </summary> 
        public string GetSelectedColorHexaWithOpacity(string path = null) {
            double opacity; Color c1; double op1;
            string c2 = null; string c3 = null;/*css colors of the first and second gradient stop*/
            System.Windows.Point p; string lp = null; ImageBrush image; string pr = null;

            if (SelectedBrush is SolidColorBrush) {
                // The constant is 1/255, so alpha maps to a CSS opacity in 0..1, rounded to 4
                // places. For example, A=128 gives 0.502. The comma is replaced so cultures with a
                // decimal comma still emit valid CSS.
                opacity = 0.003921568627450980392156862745098;
                opacity *= ((SolidColorBrush)SelectedBrush).Color.A;
                opacity = Math.Round(opacity, 4);
                return "rgba(" + ((SolidColorBrush)SelectedBrush).Color.R.ToString() + ", " + ((SolidColorBrush)SelectedBrush).Color.G.ToString() + ", " +
                                 ((SolidColorBrush)SelectedBrush).Color.B.ToString() + ", " + opacity.ToString().Replace(",", ".") + ")";
            }
            if (SelectedBrush is GradientBrush) {
                // Only the first two stops are exported. Further stops, offsets and radial
                // geometry are not part of the CSS output.
                c1 = ((GradientBrush)SelectedBrush).GradientStops[0].Color;
                opacity = 0.003921568627450980392156862745098;
                opacity *= c1.A;
                opacity = Math.Round(opacity, 4);
                c2 = "rgba(" + c1.R.ToString() + ", " + c1.G.ToString() + ", " + c1.B.ToString() + ", " + opacity.ToString().Replace(",", ".") + ")";
                c1 = ((GradientBrush)SelectedBrush).GradientStops[1].Color;
                op1 = 0.003921568627450980392156862745098;
                op1 *= c1.A;
                op1 = Math.Round(op1, 4);
                c3 = "rgba(" + c1.R.ToString() + ", " + c1.G.ToString() + ", " + c1.B.ToString() + ", " + op1.ToString().Replace(",", ".") + ")";
                if (SelectedBrush is LinearGradientBrush) {
                    lp = "to right";
                    p = ((LinearGradientBrush)SelectedBrush).EndPoint;
                    // The direction defaults to "to right". It becomes "to bottom" only when
                    // EndPoint.X truncates to 0 and Y is exactly 1, for example an EndPoint of
                    // (0,1). Any other direction, including diagonals, is exported as "to right".
                    if ((int)p.X == 0) {
                        p = ((LinearGradientBrush)SelectedBrush).EndPoint;
                        if (p.Y == 1) lp = "to bottom";
                    }
                    return string.Format("linear-gradient({0}, {1}, {2})", lp, c2, c3);
                }
                return string.Format("radial-gradient({0}, {1})", c2, c3);
            }

            image = SelectedBrush as ImageBrush;
            // Anything other than solid, gradient or image has no color to give, so the result is
            // empty.
            if (image == null) return GetSelectedColorHexaWithoutOpacity();
            // This strips the file URI prefix to get a local path. If the image file is missing
            // and a different replacement path is given, the brush's source is repointed to it.
            // This mutates the live SelectedBrush.
            pr = image.ImageSource.ToString().Replace(@"file:///", "");
            if (path != null && !File.Exists(pr) && pr != path) {
                image.ImageSource = new BitmapImage(new Uri(path));
            }
            pr = image.ImageSource.ToString().Replace(@"file:///", "");
            // A missing image gives an empty result. Otherwise the file is copied
            // once into the web Images folder, and an existing file with the same name is kept.
            // The return value is the relative CSS path.
            if (!File.Exists(pr)) return GetSelectedColorHexaWithoutOpacity();
            //If destination folder does not exists, then should be created.
            if (!Directory.Exists(ProjectSettingsHandler.DefaultWebFolder + "\\Images")) {
                Directory.CreateDirectory(ProjectSettingsHandler.DefaultWebFolder + "\\Images");
            }
            //Also should be copied if not exists
            if (!File.Exists(ProjectSettingsHandler.DefaultWebFolder + "\\Images\\" + Path.GetFileName(pr)))
                File.Copy(pr, ProjectSettingsHandler.DefaultWebFolder + "\\Images\\" + Path.GetFileName(pr));
            return "Images/" + Path.GetFileName(pr);
        }

        /// <summary> gets the default color that are defined in the collection of dynamic colors that will determine the configuration the developer want on 
        /// this property, and then the default color will be the one that is set on the property when we make a copy of this property into a css class wich will
        /// only contains static properties. </summary> 
        public Brush GetDefaultColor() {

            Brush defcolor = null;
            // This walks the rules in order and stops at the first value match. Image rules assign
            // defcolor before matching is tried, so if nothing matches, the last image rule wins
            // over "_default_". A missing image file becomes transparent.
            foreach (DynamicColorColumns col in DynamicColors) {
                double val;
                if (col.Color is ImageBrush && ((ImageBrush)col.Color).ImageSource != null) {
                    if (File.Exists(((ImageBrush)col.Color).ImageSource.ToString().Replace(@"file:///", ""))) {
                        defcolor = col.Color;
                    } else if (File.Exists(col.PathPicture)) {
                        ((ImageBrush)col.Color).ImageSource = new BitmapImage(new Uri(col.PathPicture));
                        defcolor = col.Color;
                    } else {
                        defcolor = Brushes.Transparent;
                    }
                }
                // Boolean expressions match "TRUE"/"1" or "FALSE"/"0" case-insensitively, ignoring
                // surrounding spaces. The comparison with Expression itself is case-sensitive.
                if (Expression == "True" && (col.Value.Trim().ToUpper() == "TRUE" || col.Value == "1")) {
                    defcolor = col.Color;
                    break;
                } else if (Expression == "False" && (col.Value.Trim().ToUpper() == "FALSE" || col.Value == "0")) {
                    defcolor = col.Color;
                    break;
                } else if (double.TryParse(Expression, out val)) {
                    double value;
                    if (double.TryParse(col.Value, out value) && value == double.Parse(Expression)) {
                        defcolor = col.Color;
                        break;
                    }
                } else if (col.Value == Expression) {
                    defcolor = col.Color;
                    break;
                }
            }
            // The "_default_" rule is used only when nothing else set defcolor. A null return
            // means no rule applies.
            if (defcolor == null) {
                var e = DynamicColors.FirstOrDefault(col => col.Value == "_default_");
                if (e == null) return null;
                else defcolor = e.Color;
            }
            return defcolor;
        }

        /// <summary> in undo redo flag </summary> 
        public override bool InUndoRedo {
            get { return base.InUndoRedo; }
            set { base.InUndoRedo = value; }
        }

        #endregion

        #region ctor

        /// <summary>
        ///     Zero constructor, you must set at least the property base name
        /// </summary>
        public PropBrush() {
            // An empty expression means the property is not dynamic, see IsDynamic.
            _expression = "";
            DynamicColors = new PHIObservableCollectionWpf<DynamicColorColumns>();
        }

        #endregion

        #region methods
        
        /// <summary>
        /// Update the image source.
        /// </summary>
        public void UpdateImageSource() {
            try {
                ImageBrush ib = SelectedBrush as ImageBrush;
                if (ib == null) { return; }//If no image brush then leave
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                // A null path is replaced with the built-in placeholder, which persists into
                // PicturePath.
                if (PicturePath == null) {
                    PicturePath = "/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png";
                }
                // Resolution order: the built-in placeholder resources, the absolute file, the
                // file name under the local images folder, then the same name through the remote
                // file stream. Only names with an extension are tried remotely.
                if (PicturePath == StringTable.ImagePicker_DefaultImage
                    || PicturePath == "/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png") {
                    bi.UriSource = Res.GetBmpPackedImageUri(PicturePath, "Graphics");
                } else if (File.Exists(PicturePath)) {
                    bi.UriSource = new Uri(PicturePath);
                } else if (File.Exists(Paths.ImagesPath + Path.GetFileName(PicturePath))) {
                    bi.UriSource = new Uri(Paths.ImagesPath + Path.GetFileName(PicturePath));
                } else if (PicturePath.Contains(".") && RStream.FileExists(Paths.ImagesPath + Path.GetFileName(PicturePath), null)) {
                    bi.StreamSource = new RStream(Paths.ImagesPath + Path.GetFileName(PicturePath), null, false);
                } else {
                    bi.UriSource = Res.GetBmpPackedImageUri("/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png", "Graphics");
                    // When nothing resolves, the placeholder is shown. An error is logged only if
                    // the path was not already a placeholder.
                    if (!PicturePath.Contains(StringTable.ImagePicker_DefaultImage)
                        && !PicturePath.Contains(@"/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png"))
                        Logger.Log(LogLevel.MessageSeverity.EXCEPTION, string.Format(StringTable.ImageError, Path.GetFileName(PicturePath)));
                }
                bi.EndInit();
                // A frozen brush cannot be modified, so a clone receives the image. That clone
                // replaces the stored brush.
                if (ib.IsFrozen) { ib = ib.Clone(); m_Brush = ib; }
                ib.ImageSource = bi;
            } catch (Exception ex) {
                Logger.Log(LogLevel.MessageSeverity.EXCEPTION, ex);
            }
        }

        /// <summary> indicates if the selected brush is a fully transparent solid color
        /// </summary> 
        [Browsable(false)]
        public bool IsTransparentBrush {
            get {
                if (SelectedBrush is SolidColorBrush) {
                    Color selectedColor = ((SolidColorBrush)SelectedBrush).Color;
                    return (selectedColor.A == 0);
                }
                return false;
            }
        }

        /// <summary> returns a clone of this objec
        /// </summary> 
        public object Clone() {
            var result = new PropBrush();
            if (SelectedBrush is ImageBrush) {
                BitmapImage b = ((ImageBrush)SelectedBrush).ImageSource as BitmapImage;
                // A bitmap without a URI source, for example one loaded from a stream, cannot be
                // cloned back from a file. The clone gets the placeholder image instead.
                if (b != null && b.UriSource == null) {
                    result.SelectedBrush = new ImageBrush();
                    BitmapImage bi = new BitmapImage();
                    bi.BeginInit();
                    bi.UriSource = Res.GetBmpPackedImageUri("/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png", "Graphics");
                    bi.EndInit();
                    ((ImageBrush)result.SelectedBrush).ImageSource = bi;
                } else {
                    result.SelectedBrush = SelectedBrush.Clone();
                }
            } else {
                result.SelectedBrush = SelectedBrush == null ? null : SelectedBrush.Clone();
            }

            result.PicturePath = this.PicturePath;
            result.Expression = this.Expression;
            // A null collection is replaced on this instance, not only on the clone, before its
            // items are copied.
            if (DynamicColors == null) {
                DynamicColors = new PHIObservableCollectionWpf<DynamicColorColumns>();
            }
            result.DynamicColors.SetCollection(DynamicColors);
            return result;
        }

        /// <summary> compare to method </summary> 
        public int CompareTo(object obj) {
            PropBrush other = obj as PropBrush;
            if (other != null) {
                // This gives only equality. Unequal brushes and non-PropBrush objects both return
                // 1, so it does not define an ordering for sorting.
                if (this.BrushesEquals(other.SelectedBrush)) return 0;
                else return 1;
            }
            return 1;
        }

        /// <summary> dispose
        /// </summary> 
        protected override void Dispose(bool disposing) {
            // Repeated Dispose calls are ignored. The brush is released only on an explicit
            // dispose.
            if (m_Disposed) return;
            if (disposing) {
                m_Brush = null;
            }
            base.Dispose(disposing);
            m_Disposed = true;
        }

        #endregion
    }
}
