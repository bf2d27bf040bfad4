/*
 * Represents a polygon shape in a WPF graphics editor and runtime. Its border brush, fill brush,
 * thickness and line style are serialized as data members, applied to a
 * System.Windows.Shapes.Polygon, and also exported as an SVG fragment with supporting script for
 * an HTML page. CreateComponent builds the WPF polygon and LoadComponentData pushes every setting
 * onto it. Later edits arrive through the handlers wired in SetNotificationChange and are routed
 * to ApplyPropertyChanged, which patches only the affected shape property. AddPoint, RemovePoint
 * and RecalculatePoints keep the shape's point collection in step with the inherited Points list,
 * while HTMLBodyCode, GetStyle and GenerateDefs produce the SVG markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Shape = System.Windows.Shapes.Shape;
using Polygon = System.Windows.Shapes.Polygon;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using Kernel.Logic;
using System.ComponentModel;
using Kernel.Messages;
using Kernel.Helpers;
using System.Threading;
using System.IO;
using System.Globalization;
using ConfigSuite.Internationalization;
using ConfigSuite.AttributeHelper;
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.ProjectSettings;

namespace Graphics.Objects
{
    /// <summary>
    /// Serialized through DataContract under the name and namespace given here, so saved documents
    /// depend on these strings and on the DataMember names of the fields below.
    /// </summary>
    [DataContract(Name = "GPolygon", Namespace = "Graphics.Objects")]
    [AttributeDisplayName("DisplayName_GPolygon")]
    public class GPolygon : AbstractGObjectWithPoints, ICloneable, IEventHandler
    {
        #region Atributtes

        /// <summary>
        /// The member order must match the order of LineStyle.Options set in the constructor and in
        /// OnDeserialized, because the code compares LineStyle.SelectedIndex with these values cast
        /// to int (Solid 0, Dashed 1, Dotted 2).
        /// </summary>
        public enum GPolygonStyle
        {
            Solid,
            Dashed,
            Dotted
        }

        /// <summary>
        /// Hidden from the property grid; returns the localized prefix from StringTable, used when
        /// naming new instances.
        /// </summary>
        [Browsable(false)]
        public override string NamePrefix
        {
            get
            {
                return StringTable.GPolygon_NamePrefix;
            }
        }

        #region Colors

        /// <summary>
        /// Created lazily on first read and bound to this polygon; returns null once the object is
        /// disposed, so callers after Dispose get null rather than a new GBrushes.
        /// </summary>
        [AttributeCategory("Category_Brushes")]
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeTooltip("PropertyGrid_Brushes")]
        public GBrushes _Brushes
        {
            get
            {
                // The disposed check comes first so that a read after Dispose cannot recreate
                // _GBrushes, which Dispose has just unregistered and disposed.
                if (disposed) return null;
                if (_GBrushes == null) _GBrushes = new GBrushes(this);
                return _GBrushes;
            }
        }

        #endregion

        /// <summary>
        /// Plain pass-through to _Thickness; changes reach the shape through the PropertyChanged
        /// handler registered on the GThickness instance, not through this setter.
        /// </summary>
        [OrderCategory((short)2)]
        [AttributeDisplayName("DisplayName_Thickness")]
        [AttributeTooltip("PropertyGrid_Config_Thickness")]
        [AttributeCategory("Category_Configuration")]
        [AttributeDescription("Description_ThicknessBorder")]
        public GThickness Thickness
        {
            get
            {
                return _Thickness;
            }
            set
            {
                _Thickness = value;
            }
        }

        /// <summary>
        /// Not shown in the property grid. Replacing the instance through this setter does not move
        /// the handlers registered in SetNotificationChange onto the new object.
        /// </summary>
        [Browsable(false)]
        [AttributeDisplayName("DisplayName_FillColor")]
        [AttributeDescription("Description_FillColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Fill")]
        public GPropBrush Fill
        {
            get
            {
                return _Fill;
            }
            set
            {
                _Fill = value;
            }
        }

        [Browsable(false)]
        [AttributeDisplayName("DisplayName_BorderColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Border")]
        [AttributeDescription("Description_BorderColor")]
        public GPropBrush Stroke
        {
            get
            {
                return _Stroke;
            }
            set
            {
                _Stroke = value;
            }
        }

        /// <summary>
        /// Its SelectedIndex selects a GPolygonStyle value, which LoadComponentData,
        /// ApplyPropertyChanged and GetStyle turn into dash patterns.
        /// </summary>
        [AttributeDisplayName("DisplayName_LineStyle")]
        [AttributeTooltip("PropertyGrid_Config_LineStyle")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)1)]
        [AttributeDescription("Description_LineStyle")]
        public GPropCombo LineStyle
        {
            get
            {
                return _LineStyle;
            }
            set
            {
                _LineStyle = value;
            }
        }

        #endregion
        #region Variables

        /// <summary>
        /// The serialized names (Thickness, BorderColor, FillColor, LineStyle) are what stored
        /// documents contain; they differ from the field names, so renaming a field is harmless but
        /// changing a Name breaks reading existing files.
        /// </summary>
        [DataMember(Name = "Thickness")]
        private GThickness _Thickness;

        [DataMember(Name = "BorderColor")]
        private GPropBrush _Stroke;

        [DataMember(Name = "FillColor")]
        private GPropBrush _Fill;

        [DataMember(Name = "LineStyle")]
        private GPropCombo _LineStyle;

        /// <summary>
        /// The WPF shape built by CreateComponent; null until then and after Dispose. Most
        /// rendering methods write to it directly.
        /// </summary>
        private Polygon _Polygon;
        /// <summary>
        /// Backing store for the lazily created _Brushes property.
        /// </summary>
        private GBrushes _GBrushes;
        /// <summary>
        /// The engine passed to Subscribe, kept so DynamicFill_ScreenTagChanged can unsubscribe and
        /// resubscribe the dynamic fill later; null until Subscribe runs.
        /// </summary>
        private Kernel.Engine.IEngine _engine;
        #endregion
        #region ClassConstructors

        /// <summary>
        /// Defaults for a newly drawn polygon: 200 by 200 size, 1 px black border, light gray fill,
        /// solid line. The serializer does not run this constructor, so OnDeserialized restores
        /// what loaded data may lack.
        /// </summary>
        public GPolygon()
        {
            Thickness = new GThickness();
            Stroke = new GPropBrush();
            Fill = new GPropBrush();
            LineStyle = new GPropCombo();

            // Writes the size fields directly rather than through the setters.
            Size._Height = 200d;
            Size._Width = 200d;

            Thickness.Thickness = 1;

            Stroke.SelectedBrush = Brushes.Black;
            Stroke.Expression = new GExpr();
            // PropertyName labels the expression, for example in the validation messages that
            // Validate passes "Border Color" and "Fill Color" to.
            Stroke.Expression.PropertyName = "Border Color";

            Fill.SelectedBrush = Brushes.LightGray;
            Fill.Expression = new GExpr();
            Fill.Expression.PropertyName = "Fill Color";
            // Makes the dynamic fill option visible for the fill brush only; the stroke brush does
            // not get it.
            Fill.ShowDynamicFill = Visibility.Visible;

            // The order of these strings is the index mapping used everywhere via GPolygonStyle,
            // so the list and the enum must stay in the same order.
            List<string> _list = new List<string>() { "Solid", "Dashed", "Dotted" };
            LineStyle.Options = _list;
            LineStyle.SelectedIndex = (int)GPolygonStyle.Solid;
        }

        #endregion

        /// <summary>
        /// Inserts the clicked point into the WPF shape at the marker index first, then lets the
        /// base class update its own point model and supply the return value.
        /// </summary>
        public override object AddPoint(int _clickedMarker, FrameworkElement _lastReferencedObject, Point clickedPoint)
        {
            ((Polygon)this.ContentControlComponent).Points.Insert(_clickedMarker, new Point(clickedPoint.X, clickedPoint.Y));

            return base.AddPoint(_clickedMarker, _lastReferencedObject, clickedPoint);
        }

        /// <summary>
        /// Refuses the removal when the shape has 2 or fewer points, returning null. With 3 points,
        /// one is removed and the base class updates the model. With 2, nothing changes on either
        /// side.
        /// </summary>
        public override object RemovePoint(int _clickedMarker, FrameworkElement _lastReferencedObject)
        {
            Polygon _polygon = (Polygon)ContentControlComponent;
            if (_polygon.Points.Count > 2)
            {
                _polygon.Points.RemoveAt(_clickedMarker);
                return base.RemovePoint(_clickedMarker, _lastReferencedObject);
            }

            return null;
        }

        /// <summary>
        /// Builds the WPF Polygon, seeded with the current Points and a provisional 1 px black
        /// stroke; LoadComponentData later replaces these with the configured brushes, thickness
        /// and dash style.
        /// </summary>
        protected override FrameworkElement CreateComponent()
        {
            // After Dispose no shape is produced, and null is returned to the caller.
            if (disposed) return null;

            if (_Polygon == null)
                _Polygon = new Polygon();

            // Copies each GPosition into a new WPF Point, so later changes to Points are not seen
            // by the shape until RecalculatePoints or LoadComponentData rebuild the collection.
            foreach (GPosition _p in Points)
                _Polygon.Points.Add(new Point(_p._X, _p._Y));

            _Polygon.Stroke = Brushes.Black;
            _Polygon.StrokeThickness = 1;

            return _Polygon;
        }

        /// <summary>
        /// Rebuilds the shape's points from Points after the model's vertices change. It does
        /// nothing when the component has not been created yet.
        /// </summary>
        public override void RecalculatePoints()
        {
            if (_Polygon == null) return;

            // Clearing before re-adding keeps the shape from accumulating duplicate vertices
            // across calls.
            _Polygon.Points.Clear();
            foreach (GPosition _p in Points)
                _Polygon.Points.Add(new Point(_p._X, _p._Y));
        }

        /// <summary>
        /// Called after all properties have been loaded
        /// </summary>
        public override void LoadContainer()
        {
            // Skipped entirely on the thread named "SaveHTMLThread", so HTML export does not
            // attach expression containers or enable the tooltip.
            if (Thread.CurrentThread.Name == "SaveHTMLThread") return;

            base.LoadContainer();
            // The fill and border expressions are bound to this polygon as their container after
            // the base container is loaded; CleanContainer detaches them again.
            Fill.Expression.Container = this;
            Stroke.Expression.Container = this;

            Tooltip.IsEnabled = true;
        }

        /// <summary>
        /// Reverses LoadContainer: base cleanup first, then the brush expressions lose their
        /// container reference.
        /// </summary>
        public override void CleanContainer()
        {
            base.CleanContainer();
            Fill.Expression.Container = null;
            Stroke.Expression.Container = null;
        }

        /// <summary>
        /// Applies every configured property to the WPF shape in one pass; ApplyPropertyChanged
        /// later patches single properties as they change.
        /// </summary>
        protected override void LoadComponentData()
        {
            // Stops when the base viability check fails, leaving the shape as it was.
            if (!base.CheckViability()) return;

            base.LoadComponentDataEx(2);

            if (!string.IsNullOrEmpty(Tooltip.Expression))
            {
                // The tooltip is translated when language support is on and either the object is
                // not subscribed or the tooltip is marked as a language text; otherwise the raw
                // expression text is shown.
                if ((!IsSubscribed || Tooltip.IsLanguage) && LanguageHelper.IsLanguageEnabled)
                    _Polygon.ToolTip = LanguageHelper.GetLanguageValue(Tooltip.Expression);
                else
                    _Polygon.ToolTip = Tooltip.Expression;
            }

            _Polygon.Points.Clear();
            foreach (GPosition _p in Points)
                _Polygon.Points.Add(new Point(_p._X, _p._Y));

            // When a stroke expression has already produced a brush (DynamicChanged, set in
            // ApplyPropertyChanged), the static SelectedBrush must not overwrite it.
            if (!Stroke.DynamicChanged)
                _Polygon.Stroke = Stroke.SelectedBrush;

            _Polygon.StrokeThickness = Thickness.Thickness;

            // A dynamic fill takes priority. A static fill is applied only when no expression
            // brush is active and the object is subscribed or the program is not in runtime mode;
            // in the remaining case the existing fill is left untouched.
            if (Fill.IsFillDynamic)
                _Polygon.Fill = Fill.GenerateDynamicFill(ParentDocument, CompiledObject);
            else if (!Fill.DynamicChanged && (IsSubscribed || !ConfigSuite.RuntimeConfiguration.Program.IsRuntime))
            {
                // A SolidColorBrush prints as "#AARRGGBB", so a "#00" prefix means alpha 0; such a
                // fully transparent fill becomes null instead. Other brush types print differently
                // and never match.
                if (Fill.SelectedBrush.ToString().StartsWith("#00"))
                    _Polygon.Fill = null;
                else
                {
                    _Polygon.Fill = Fill.SelectedBrush;
                    // The GIF background is created asynchronously on the dispatcher, after this
                    // method returns; nothing happens when DispatcherObject is null.
                    DispatcherObject?.InvokeAsync(() =>
                    {
                        Fill.CreateGifBackground(_Polygon);
                    });
                }
            }

            // WPF dash lengths are multiples of StrokeThickness. Solid leaves the array empty with
            // a flat cap. Dashed uses a single length of 5 with square caps. Dotted uses a
            // zero-length dash plus a gap of 3, where the round caps make each zero-length dash a
            // dot. An index outside the three values also ends with an empty array.
            DoubleCollection _dash = new DoubleCollection();
            if (LineStyle.SelectedIndex == (int)GPolygonStyle.Solid)
                _Polygon.StrokeDashCap = PenLineCap.Flat;
            else if (LineStyle.SelectedIndex == (int)GPolygonStyle.Dashed)
            {
                _Polygon.StrokeDashCap = PenLineCap.Square;
                _dash.Add(5);
            }
            else if (LineStyle.SelectedIndex == (int)GPolygonStyle.Dotted)
            {
                _Polygon.StrokeDashCap = PenLineCap.Round;
                _dash.Add(0);
                _dash.Add(3);
            }
            _Polygon.StrokeDashArray = _dash;

            // Refreshes the image sources of both brushes after the shape has its brushes.
            Fill.UpdateImageSource();
            Stroke.UpdateImageSource();
        }

        /// <summary>
        /// Tells the scripting layer which interface exposes this object to scripts.
        /// </summary>
        public override Type getScriptWrapper()
        {
            return typeof(IPolygon);
        }

        /// <summary>
        /// Wraps this polygon in its script object; the wrapper holds a reference to this instance.
        /// </summary>
        public override IAbstractGObject getScriptWrapperObject()
        {
            return new global::PolygonScripts.PolygonScript(this);
        }

        /// <summary>
        /// Starts from the base clone, then gives the copy the Clone results of each property
        /// object so it does not hold the original's property instances; the tooltip is re-enabled
        /// on the copy.
        /// </summary>
        public override object Clone()
        {
            GPolygon _clone = (GPolygon)base.Clone();
            _clone.Stroke = Stroke.Clone() as GPropBrush;
            _clone.LineStyle = LineStyle.Clone() as GPropCombo;
            _clone.Fill = Fill.Clone() as GPropBrush;
            _clone.Thickness = Thickness.Clone() as GThickness;
            _clone.Tooltip.IsEnabled = true;
            return _clone;
        }

        /// <summary>
        /// At runtime property changes may arrive off the UI thread, so they are queued with
        /// BeginInvoke on the dispatcher; in the editor they are applied at once. A null dispatcher
        /// at runtime drops the change.
        /// </summary>
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                DispatcherObject?.BeginInvoke(new Action(() => ApplyPropertyChanged(obj, e)));
            else
                ApplyPropertyChanged(obj, e);
        }

        /// <summary>
        /// Applies one property change to the WPF shape. The sender is matched by reference against
        /// each property object and its expression, and unmatched senders go to the base class.
        /// Each branch calls SetChanged with a name for that property.
        /// </summary>
        private void ApplyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Nothing is applied before the component exists; LoadComponentData will apply
            // everything when it is created. "IsCommonPropertyEqual" notifications are ignored.
            if (_component == null || e.PropertyName == "IsCommonPropertyEqual") return;

            // Same dash mapping as in LoadComponentData; both places must be changed together.
            if (sender == LineStyle)
            {
                DoubleCollection _dash = new DoubleCollection();
                if (LineStyle.SelectedIndex == (int)GPolygonStyle.Solid)
                    _Polygon.StrokeDashCap = PenLineCap.Flat;
                else if (LineStyle.SelectedIndex == (int)GPolygonStyle.Dashed)
                {
                    _Polygon.StrokeDashCap = PenLineCap.Square;
                    _dash.Add(5);
                }
                else if (LineStyle.SelectedIndex == (int)GPolygonStyle.Dotted)
                {
                    _Polygon.StrokeDashCap = PenLineCap.Round;
                    _dash.Add(0);
                    _dash.Add(3);
                }
                _Polygon.StrokeDashArray = _dash;
                SetChanged("LineStyle");
            }
            else if (sender == Stroke)
            {
                // The brush is reassigned only when it differs from the current one, or when the
                // dynamic color list itself changed while the brush is dynamic, to avoid redundant
                // SetChanged calls.
                if (_Polygon.Stroke != Stroke.SelectedBrush || (Stroke.IsDynamic && e.PropertyName.Equals("DynamicColors")))
                {
                    _Polygon.Stroke = Stroke.SelectedBrush;
                    SetChanged("BorderColor");
                }
            }
            else if (sender == Fill)
            {
                // A dynamic fill is regenerated. SetChanged is suppressed while the fill is inside
                // an undo or redo, so replaying history does not record a new change.
                if (Fill.IsFillDynamic)
                {
                    _Polygon.Fill = Fill.GenerateDynamicFill(ParentDocument, CompiledObject);
                    if (!Fill.InUndoRedo)
                        SetChanged("Fill");
                }
                else if (_Polygon.Fill != Fill.SelectedBrush || (Fill.IsDynamic && e.PropertyName.Equals("DynamicColors")))
                {
                    _Polygon.Fill = Fill.SelectedBrush;
                    // As in LoadComponentData, the GIF background is built later on the
                    // dispatcher, after the new brush is set.
                    DispatcherObject?.InvokeAsync(() =>
                    {
                        Fill.CreateGifBackground(_Polygon);
                    });
                    SetChanged("Fill");
                }
            }
            else if (sender == Thickness)
            {
                // Thickness changes are applied and reported only when the value actually differs
                // from the shape's current StrokeThickness.
                if (_Polygon.StrokeThickness != Thickness.Thickness)
                {
                    _Polygon.StrokeThickness = Thickness.Thickness;
                    SetChanged("Thickness");
                }
            }
            else if (sender == Fill.Expression)
            {
                // When the fill is dynamic, the expression result is converted to a brush. A null
                // result leaves the current fill in place. On success, DynamicChanged is set so
                // LoadComponentData keeps the expression brush instead of SelectedBrush.
                // SetChanged is called in every case.
                if (Fill.IsDynamic)
                {
                    Brush _brush = Fill.ConvertToBrush(true);
                    if (_brush != null)
                    {
                        _Polygon.Fill = _brush;
                        DispatcherObject?.InvokeAsync(() =>
                        {
                            Fill.CreateGifBackground(_Polygon);
                        });
                        Fill.DynamicChanged = true;
                    }
                }
                SetChanged("FillColor.Expression");
            }
            else if (sender == Stroke.Expression)
            {
                // Same as the fill expression branch, without the GIF background step.
                if (Stroke.IsDynamic)
                {
                    Brush _brush = Stroke.ConvertToBrush(true);
                    if (_brush != null)
                    {
                        _Polygon.Stroke = _brush;
                        Stroke.DynamicChanged = true;
                    }
                }
                SetChanged("BorderColor.Expression");
            }
            else
                base.ProcessPropertyChanged(sender, e);
        }

        /// <summary>
        /// Records the pending change with SetChanging. A brush and its expression share one key,
        /// so both report as the same property. Unknown senders fall through to the base class.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == LineStyle)
                base.SetChanging("PLineStyle");
            else if (obj == Stroke || obj == Stroke.Expression)
                base.SetChanging("PBorderColor");
            else if (obj == Fill || obj == Fill.Expression)
                base.SetChanging("PFillCollor");
            else if (obj == Thickness)
                base.SetChanging("PThickness");
            else
                base.ProcessPropertyChanging(obj, e);
        }

        /// <summary>
        /// Wires change handling for the property objects after the base class has done its own.
        /// Which handlers are attached depends on validation mode, subscription and runtime state.
        /// It always returns true.
        /// </summary>
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();

            // During application validation no PropertyChanged handlers are attached, so edits
            // made then never reach the shape.
            if (!LogicalCompiler.ValidatingApplication)
            {
                Fill.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                Fill.Expression.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                Stroke.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                Stroke.Expression.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                Thickness.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                LineStyle.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            }

            Fill.SetNotificationChanges(IsSubscribed);
            Stroke.SetNotificationChanges(IsSubscribed);
            // Gives _Brushes a callback for looking up screen tags; Dispose unregisters the same
            // callback.
            _Brushes.RegisterScreenTag(new GBrushes.ScreenTags(GetScreenTags));

            // Subscribed or runtime objects stop accepting expression values and get no
            // PropertyChanging handlers. The undo-related changing notifications and expression
            // acceptance are wired only in the editor.
            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                Fill.Expression.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                Stroke.Expression.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
            }
            else
            {
                if (!LogicalCompiler.ValidatingApplication)
                {
                    Fill.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    Fill.Expression.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    Stroke.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    Stroke.Expression.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    LineStyle.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    Thickness.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                }
                Fill.Expression.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                Stroke.Expression.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
            }

            return true;
        }

        /// <summary>
        /// Returns the parent document's screen tags, or a new empty dictionary when the polygon
        /// has no parent document.
        /// </summary>
        private DictionaryOfScreenTags GetScreenTags()
        {
            if (ParentDocument != null)
                return ParentDocument.ScreenTags;

            return new DictionaryOfScreenTags();
        }

        /// <summary>
        /// Re-translates the tooltip after a language switch; does nothing when language support is
        /// off, the shape is not built or the tooltip is empty.
        /// </summary>
        public override void UpdateLanguageChanged()
        {
            if (!LanguageHelper.IsLanguageEnabled) return;

            if (_Polygon != null && Tooltip != null && !string.IsNullOrEmpty(Tooltip.Expression))
                _Polygon.ToolTip = LanguageHelper.GetLanguageValue(Tooltip.Expression);
        }

        /// <summary>
        /// Builds the points and style attributes of the SVG polygon element. Gradient and image
        /// brushes are referenced by url ids that GenerateDefs must produce with matching names
        /// (fillGrad_, img_, strokeGrad_, img_stroke_ followed by Name.Text).
        /// </summary>
        public override string GetStyle
        {
            get
            {
                #region LineStyle
                // Solid gets no dash properties. Dashed and Dotted use fixed SVG dash arrays in
                // pixels, which are not derived from the WPF dash values used on screen.
                string lineStyle = "";
                if (LineStyle.SelectedIndex == (int)GPolygonStyle.Dashed)
                    lineStyle = "stroke-linecap: square; stroke-dasharray: 20,20;";
                else if (LineStyle.SelectedIndex == (int)GPolygonStyle.Dotted)
                    lineStyle = "stroke-linecap: round; stroke-dasharray: 1,20;";
                #endregion
                #region Fill
                string fill;
                if (Fill.SelectedBrush is GradientBrush)
                    fill = string.Concat("url(#fillGrad_", Name.Text, ");");
                else if (Fill.SelectedBrush is ImageBrush)
                    fill = string.Concat("url(#img_", Name.Text, ");");
                else
                {
                    // A transparent solid fill is written as "none" rather than as a color with
                    // zero opacity.
                    fill = Fill.GetSelectedColorHexaWithOpacity(null, null);
                    if (Fill.IsTransparentBrush)
                        fill = "none";
                }

                // Opacity is fixed at 1 for dynamic fills and non-solid brushes; for a solid brush
                // it comes from the alpha byte of the brush text.
                string fillOpacity;
                if (Fill.IsDynamic)
                    fillOpacity = "1";
                else if (Fill.SelectedBrush is SolidColorBrush)
                {
                    // Reads the two hex digits after "#" in "#AARRGGBB". For "#80FF0000", 0x80 =
                    // 128 gives 128 / 255 ≈ 0.502, formatted with the invariant culture as "0.5".
                    float alpha = int.Parse(Fill.SelectedBrush.ToString().Substring(1, 2), NumberStyles.HexNumber) / 255f;
                    fillOpacity = alpha.ToString("0.#", CultureInfo.InvariantCulture);
                }
                else
                    fillOpacity = "1";
                #endregion
                #region Stroke
                string stroke;
                if (Stroke.SelectedBrush is GradientBrush)
                    stroke = string.Concat("url(#strokeGrad_", Name.Text, ");");
                else if (Stroke.SelectedBrush is ImageBrush)
                    stroke = string.Concat("url(#img_stroke_", Name.Text, ");");
                else
                {
                    stroke = Stroke.GetSelectedColorHexaWithOpacity(null, null);
                    if (Stroke.IsTransparentBrush)
                        stroke = "none";
                }
                #endregion
                // The points come from GetHTMLPoints and the width from Thickness; lineStyle is
                // appended last and is empty for Solid.
                return string.Format("points=\"{0}\" style=\"stroke: {1}; stroke-width: {2}px; fill: {3}; fill-opacity: {4}; {5} \"", GetHTMLPoints(), stroke, Thickness.Thickness, fill, fillOpacity, lineStyle);
            }
        }

        /// <summary>
        /// Emits an absolutely positioned svg element with the object's id, then a defs block for
        /// dynamic and static brushes, then the polygon element built by GetStyle.
        /// </summary>
        public override string HTMLBodyCode
        {
            get
            {
                string containerClass;
                // The action class, when present, is added to the polygon element as a class
                // attribute.
                if (string.IsNullOrEmpty(this.HTMLActionClass()))
                {
                    containerClass = "";
                }
                else
                {
                    containerClass = " class=\"" + this.HTMLActionClass() + "\" ";
                }

                StringBuilder htmlString = new StringBuilder();

                string tooltipNolg;
                // A static title element is written only when the tooltip has no logical
                // expression; otherwise the tooltip is set by script from HTMLExpressions or
                // HTMLLanguageCode.
                if (this.Tooltip.LogicalExpr == null)
                {
                    tooltipNolg = "<title>" + GetTooltipValue() + "</title>";
                }
                else
                {
                    tooltipNolg = string.Empty;
                }

                // Numbers are formatted in the current culture and then have commas replaced with
                // dots, so cultures that use a decimal comma still produce valid CSS.
                htmlString.AppendLine($"\t\t\t<svg id=\"{Name.Text}\" style=\"position:absolute; top:{(Location._Top).ToString().Replace(',', '.')}px; left:{Location._Left.ToString().Replace(',', '.')}px; width:{Math.Round(Size._Width).ToString().Replace(',', '.')}px; height:{Math.Round(Size._Height).ToString().Replace(',', '.')}px; z-index: {ZIndex}; {GetShapeTransformHTML()}\">");

                int dynIndex = 0;
                bool hasDefs = false;

                // Each dynamic fill color gets a definition indexed by its position. Colors with a
                // picture are not exported and a warning is logged instead, but the index still
                // advances so ids stay aligned with DynamicColors.
                if (Fill.IsDynamic && Fill.DynamicColors != null && Fill.DynamicColors.Count > 0)
                {
                    hasDefs = true;
                    htmlString.Append("\t\t\t\t<defs>\n");
                    foreach (var column in Fill.DynamicColors)
                    {
                        if (column.PathPicture.Equals(""))
                            htmlString.Append(GenerateDefs(column.Color, column.PathPicture, false, true, dynIndex));
                        else
                            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.MappingStudio,
                                Name.Text + StringTable.No_Support_For_Img_And_Gif);
                        dynIndex++;
                    }
                }

                // The stroke index restarts at 0; ids stay distinct because GenerateDefs puts
                // "Stroke" rather than "Fill" into them. A shared defs element is opened here only
                // when the fill did not already open one.
                if (Stroke.IsDynamic && Stroke.DynamicColors != null && Stroke.DynamicColors.Count > 0)
                {
                    dynIndex = 0;
                    if (!hasDefs)
                        htmlString.Append("\t\t\t\t<defs>\n");
                    hasDefs = true;
                    foreach (var column in Stroke.DynamicColors)
                    {
                        htmlString.Append(GenerateDefs(column.Color, column.PathPicture, false, false, dynIndex));
                        dynIndex++;
                    }
                }

                // The static brushes are written last. needDefs is true only when no shared defs
                // block was opened, so each definition then wraps itself in its own defs element.
                htmlString.Append(GenerateDefs(Fill.SelectedBrush, Fill.UriToPicture, !hasDefs, true, -1));
                htmlString.Append(GenerateDefs(Stroke.SelectedBrush, Stroke.UriToPicture, !hasDefs, false, -1));

                // Closes the shared defs block opened for dynamic colors.
                if (hasDefs)
                    htmlString.Append("\t\t\t\t</defs>\t\n");

                // The polygon id is "polygon" followed by Name.Text, while the svg element carries
                // Name.Text itself.
                htmlString.AppendLine(string.Format("\t\t\t\t<g>\n\t\t\t\t\t<polygon {0} id=\"polygon{1}\" {2}>{3}\n\t\t\t\t\t</polygon>\n\t\t\t\t</g>", containerClass, Name.Text, GetStyle, tooltipNolg));
                htmlString.AppendLine("\t\t\t</svg>");

                return htmlString.ToString();
            }
        }

        /// <summary>
        /// Returns a script line that sets the text of the title element inside the element with
        /// the object's name to the translated tooltip. It is empty when language support is off,
        /// when the tooltip is empty, or when the tooltip has a tag expression.
        /// </summary>
        public override string HTMLLanguageCode
        {
            get
            {
                string result;
                result = this.Name.Text;
                string tempResult = "";

                if (LanguageHelper.IsLanguageEnabled)
                {
                    if (!string.IsNullOrEmpty(this.Tooltip.Expression))
                    {
                        // When no logical expression exists yet, UpdateLanguageExpression is
                        // called with the tooltip text before HasTagExpression is read.
                        if (this.Tooltip.LogicalExpr == null)
                        {
                            this.Tooltip.UpdateLanguageExpression(this.Tooltip.Expression);
                        }
                        if (!this.Tooltip.LogicalExpr.HasTagExpression)
                        {
                            tempResult += "\t\t\t\t" + "document.getElementById('" + result + "').querySelector('title').textContent = " + LanguageHelper.GetHtmlLanguegeValue(this.Tooltip.Expression, true) + "";
                        }
                    }
                }
                return tempResult;
            }
        }

        /// <summary>
        /// Generates the SVG definitions (gradient or image pattern) for a brush of the polygon
        /// </summary>
        /// <param name="brush">The Brush to generate</param>
        /// <param name="imgPath">The Path for the image if the brush is an ImageBrush</param>
        /// <param name="needDefs">If the result must be wrapped in a defs element</param>
        /// <param name="isFill">If it's the Fill (true) or the Stroke (false)</param>
        /// <param name="dynI">Index of the dynamic color, negative when not dynamic</param>
        /// <returns>Returns the generated definitions</returns>
        public string GenerateDefs(System.Windows.Media.Brush brush, string imgPath, bool needDefs, bool isFill, int dynI = -1)
        {
            string htmlString = "";

            // If an image path is given but the file is not found under the images folder, the
            // brush is replaced with a transparent one, so the solid-color branch handles it
            // instead of the image branch.
            if (!string.IsNullOrEmpty(imgPath) && !File.Exists(Kernel.Helpers.Paths.ImagesPath + "//" + imgPath))
                brush = Brushes.Transparent;

            #region Brush is Gradient
            if (brush is GradientBrush)
            {
                if (needDefs)
                    htmlString += "\t\t\t\t<defs>\n";

                string id;
                // Dynamic entries get ids such as "Poly1_dynFillOption2" for a polygon named Poly1
                // at index 2. Static ones get "fillGrad_" or "strokeGrad_" plus the name, matching
                // the urls in GetStyle.
                if (dynI >= 0)
                    id = Name.Text + "_dyn" + (isFill ? "Fill" : "Stroke") + "Option" + dynI.ToString();
                else
                    id = (isFill ? "fillGrad_" : "strokeGrad_") + Name.Text;

                string type;
                if (brush is LinearGradientBrush)
                    type = "linearGradient";
                else
                    type = "radialGradient";

                if (brush is LinearGradientBrush)
                {
                    LinearGradientBrush linearBrush = (LinearGradientBrush)brush;
                    // Only EndPoint is exported, as a rounded percentage; the start is fixed at
                    // 0%, 0%. An EndPoint of (1, 0.5) gives x2 = 100% and y2 = 50%.
                    string x2 = Math.Round(100d * linearBrush.EndPoint.X).ToString();
                    string y2 = Math.Round(100d * linearBrush.EndPoint.Y).ToString();
                    htmlString += string.Format("\t\t\t\t\t<{0} id=\"{1}\" x1=\"{2}%\" y1=\"{3}%\" x2=\"{4}%\" y2=\"{5}%\">\n", type, id, "0", "0", x2, y2);
                }
                else
                {
                    // Radial gradients are always exported centered at 50% with a 50% radius and a
                    // 50% focus, whatever the WPF brush's center and radius are.
                    htmlString += string.Format("\t\t\t\t\t<{0} id=\"{1}\" cx=\"{2}%\" cy=\"{3}%\" r=\"{4}%\" fx=\"{5}%\" fy=\"{5}%\">\n", type, id, "50", "50", "50", "50", "50");
                }

                GradientBrush gradientBrush = (GradientBrush)brush;
                for (int i = 0; i < gradientBrush.GradientStops.Count; i++)
                {
                    // Color.ToString gives "#AARRGGBB", and Substring(3) keeps the RRGGBB part, so
                    // the stop color is written without alpha. Alpha goes into stop-opacity as
                    // ScA, a 0 to 1 value with commas turned into dots. An offset of 0.25 becomes
                    // "25%".
                    htmlString += string.Format("\t\t\t\t\t\t<stop offset=\"{0}%\" style=\"stop-color:{1};stop-opacity:{2}\" />\n",
                        gradientBrush.GradientStops[i].Offset * 100d,
                        "#" + gradientBrush.GradientStops[i].Color.ToString().Substring(3),
                        gradientBrush.GradientStops[i].Color.ScA.ToString().Replace(",", "."));
                }
                htmlString += string.Format("\t\t\t\t\t</{0}>\n", type);

                if (needDefs)
                    htmlString += "\t\t\t\t</defs>\t\n";

                return htmlString;
            }
            #endregion

            #region Brush is Image
            // Image brushes become an SVG pattern the size of the object, in user-space units,
            // holding one image element.
            if (brush is ImageBrush)
            {
                ImageBrush imageBrush = (ImageBrush)brush;

                string patternId;
                if (dynI >= 0)
                    patternId = Name.Text + "_dyn" + (isFill ? "Fill" : "Stroke") + "Option" + dynI.ToString();
                else
                    patternId = (isFill ? "img_" : "img_stroke_") + Name.Text;

                string htmlImgPath;
                // Dynamic image paths are reduced to their file name under ./Images/. Static ones
                // keep their relative path. An empty path falls back to the transparent
                // placeholder image.
                if (!string.IsNullOrEmpty(imgPath))
                    htmlImgPath = "./Images/" + (dynI >= 0 ? Path.GetFileName(imgPath) : imgPath);
                else
                    htmlImgPath = "./htmlImages/TransparentImage.png";

                if (needDefs)
                    htmlString += "\t\t\t\t<defs>\n";

                // Default image size is the full object size; the stretch handling below may drop
                // or replace these attributes.
                string height = " height=\"" + Size._Height.ToString().Replace(',', '.') + "px\"";
                string width = " width=\"" + Size._Width.ToString().Replace(',', '.') + "px\"";

                // A path that does not exist as given but does exist when prefixed with the images
                // folder is rewritten to that full path before the file checks below.
                if (!File.Exists(imgPath) && File.Exists(Kernel.Helpers.Paths.ImagesPath + imgPath))
                    imgPath = Kernel.Helpers.Paths.ImagesPath + imgPath;

                string imageParameters = "";

                if (!string.IsNullOrEmpty(imgPath) && File.Exists(imgPath))
                {
                    // For None and Fill, one dimension is dropped. With a 200 x 100 object and a
                    // 400 x 100 image, ratio = 100 / 100 = 1; since 200 > 400 is false, width is
                    // removed and height kept. If the bitmap cannot be loaded, both attributes
                    // stay.
                    if (imageBrush.Stretch == Stretch.None || imageBrush.Stretch == Stretch.Fill)
                    {
                        try
                        {
                            BitmapImage myBitmapImage = new BitmapImage(new Uri(imgPath));
                            double ratio = Size._Height / myBitmapImage.Height;
                            if (Size._Width > ratio * myBitmapImage.Width)
                                height = "";
                            else
                                width = "";
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // Uniform and UniformToFill scale the image to keep its aspect ratio, then
                        // align it inside the object using the brush's AlignmentX and AlignmentY.
                        double newHeight = Size._Height;
                        double newWidth = Size._Width;
                        BitmapImage myBitmapImage = new BitmapImage(new Uri(imgPath));
                        double imageWidth = myBitmapImage.Width;
                        double imageHeight = myBitmapImage.Height;

                        // Uniform fits inside the object. For a 200 x 100 object and a 400 x 100
                        // image: 400 × (100 / 100) = 400 is not below 200, so newHeight = 100 ×
                        // (200 / 400) = 50, giving 200 x 50.
                        if (imageBrush.Stretch == Stretch.Uniform)
                        {
                            if (imageWidth * (newHeight / imageHeight) < newWidth)
                                newWidth = imageWidth * (newHeight / imageHeight);
                            else
                                newHeight = imageHeight * (newWidth / imageWidth);
                        }
                        else if (imageBrush.Stretch == Stretch.UniformToFill)
                        {
                            // UniformToFill covers the object. For the same 200 x 100 object and
                            // 400 x 100 image: 400 > 200, so newWidth becomes 400 and the height
                            // stays 100, overflowing horizontally.
                            if (imageWidth * (newHeight / imageHeight) > newWidth)
                                newWidth = imageWidth * (newHeight / imageHeight);
                            else
                                newHeight = imageHeight * (newWidth / imageWidth);
                        }

                        height = " height=\"" + newHeight.ToString().Replace(',', '.') + "\"";
                        width = " width=\"" + newWidth.ToString().Replace(',', '.') + "\"";

                        // Left and Top alignments add no offset. Center offsets by half the spare
                        // space: with the Uniform example, y = (100 − 50) / 2 = 25. With the
                        // UniformToFill example, x = (200 − 400) / 2 = −100.
                        if (imageBrush.AlignmentX == AlignmentX.Right)
                            imageParameters += " x=\"" + (Size._Width - newWidth).ToString().Replace(',', '.') + "\"";
                        else if (imageBrush.AlignmentX == AlignmentX.Center)
                            imageParameters += " x=\"" + ((Size._Width - newWidth) / 2d).ToString().Replace(',', '.') + "\"";

                        if (imageBrush.AlignmentY == AlignmentY.Bottom)
                            imageParameters += " y=\"" + (Size._Height - newHeight).ToString().Replace(',', '.') + "\"";
                        else if (imageBrush.AlignmentY == AlignmentY.Center)
                            imageParameters += " y=\"" + ((Size._Height - newHeight) / 2d).ToString().Replace(',', '.') + "\"";
                    }
                }

                htmlString += "\t\t\t\t\t<pattern id=\"" + patternId + "\" patternUnits=\"userSpaceOnUse\" width=\"" + Size._Width.ToString().Replace(',', '.') + "px\" height=\"" + Size._Height.ToString().Replace(',', '.') + "px\"" + imageParameters + ">\n";
                // Only the fill image gets explicit width and height attributes; the stroke
                // pattern's image is written without them.
                htmlString += "\t\t\t\t\t\t<image xlink:href=\"" + htmlImgPath + "\"" + (isFill ? width + height : "") + ">\n";
                htmlString += "\t\t\t\t\t</pattern>\n";

                if (needDefs)
                    htmlString += "\t\t\t\t</defs>\t\n";

                return htmlString;
            }
            #endregion

            #region Brush is Solid Color
            // A static solid color needs no definition, because GetStyle writes its color
            // directly. A dynamic one becomes a two-stop linear gradient of the same color, so
            // every dynamic option can be referenced by id the same way.
            if (brush is SolidColorBrush)
            {
                if (dynI < 0)
                    return htmlString;

                string id = Name.Text + "_dyn" + (isFill ? "Fill" : "Stroke") + "Option" + dynI.ToString();

                if (needDefs)
                    htmlString += "\t\t\t\t<defs>\n";

                // ScA is truncated to at most four characters: alpha 128 gives about 0.50196,
                // which becomes "0.50".
                string colorOpacity = ((SolidColorBrush)brush).Color.ScA.ToString().Replace(",", ".");
                if (colorOpacity.Length > 4)
                    colorOpacity = colorOpacity.Remove(4);

                htmlString += "\t\t\t\t\t<linearGradient id=\"" + id + "\" x1=\"0%\" y1=\"0%\" x2=\"100%\" y2=\"0%\">\n";
                htmlString += "\t\t\t\t\t\t<stop offset=\"0%\" style=\"stop-color:#" + brush.ToString().Substring(3) + "; stop-opacity:" + colorOpacity + "\"/>\n";
                htmlString += "\t\t\t\t\t\t<stop offset=\"100%\" style=\"stop-color:#" + brush.ToString().Substring(3) + "; stop-opacity:" + colorOpacity + "\"/>\n";
                htmlString += "\t\t\t\t\t</linearGradient>\n";

                if (needDefs)
                    htmlString += "\t\t\t\t</defs>\t\n";
            }
            #endregion

            return htmlString;
        }

        public override string HTMLExpressions
        {
            get
            {
                string baseExpressions = base.HTMLExpressions;
                string result = "";
                List<string> functions = new List<string>();

                // Each call appends the script for one dynamic brush and adds the names of
                // generated functions to the functions list through ref. Those names are called
                // from a document-ready block below.
                result += Stroke.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "stroke", ref functions, null, true, "_dynStroke", "polygon", "", "");
                result += Fill.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "fill", ref functions, null, true, "_dynFill", "polygon", "", "");

                if (Fill.IsFillDynamic)
                    result += Fill.HTMLDynamicFill(Name.Text, ParentDocument);

                // Ensures that only one document-ready block calls the collected functions,
                // whichever branch writes it.
                bool readyWritten = false;

                if (Tooltip.LogicalExpr != null)
                {
                    if (Tooltip.LogicalExpr.HasTagExpression)
                    {
                        result += HTMLToolTipCode;
                    }
                    else if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                    {
                        // For a translated tooltip without tag expressions, the ready block
                        // creates an SVG title element. It appends the title when the element has
                        // no children, otherwise replaces the last child with it, and then calls
                        // the collected functions.
                        result += "\n\t\t\t$(document).ready(function() {\n";
                        result += "\t\t\t\tvar tooltip = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                        result += "\t\t\t\tvar childcount = document.getElementById('" + Name.Text + "').childElementCount;\n";
                        result += "\t\t\t\tvar title = document.createElementNS(\"http://www.w3.org/2000/svg\",\"title\");\n";
                        result += "\t\t\t\ttitle.textContent = tooltip;\n";
                        result += "\t\t\t\tif(childcount == 0)\n";
                        result += "\t\t\t\tdocument.getElementById('" + Name.Text + "').appendChild(title);\n";
                        result += "\t\t\t\telse\n\t\t\t\t{\n";
                        result += "\t\t\t\tdocument.getElementById('" + Name.Text + "').removeChild(document.getElementById('" + Name.Text + "').lastChild);\n";
                        result += "\t\t\t\tdocument.getElementById('" + Name.Text + "').appendChild(title);\n";
                        result += "\t\t\t\t}\n";
                        foreach (string function in functions)
                            result += "\t\t\t" + function + "();\n";
                        result += "\t\t\t});\n";
                        readyWritten = true;
                    }
                }

                // When no tooltip block was written but functions were collected, a ready block is
                // emitted only to call them.
                if (!readyWritten && functions.Count > 0)
                {
                    result += "\n\t\t\t$(document).ready(function() {\n";
                    foreach (string function in functions)
                        result += "\t\t\t" + function + "();\n";
                    result += "\t\t\t});\n";
                }

                // The base class's expressions are appended after this polygon's script.
                return result + baseExpressions;
            }
        }

        /// <summary>
        /// After the base caches are prepared, a dynamic fill is regenerated. When either location
        /// tag has a tag expression and both location expressions parse as numbers, the location is
        /// applied through UpdateLocationAndSize.
        /// </summary>
        public override void InitializeCacheFunctions()
        {
            double x;
            double y;

            base.InitializeCacheFunctions();

            if (this.Fill.IsFillDynamic)
                _Polygon.Fill = this.Fill.GenerateDynamicFill(ParentDocument, CompiledObject);

            // double.TryParse uses the current culture here, so the expressions must be written in
            // that culture's number format to be applied.
            if (((Location._LeftTag.LogicalExpr != null && Location._LeftTag.LogicalExpr.HasTagExpression)
                || (Location._TopTag.LogicalExpr != null && Location._TopTag.LogicalExpr.HasTagExpression))
                && double.TryParse(Location._LeftTag.Expression, out x) && double.TryParse(Location._TopTag.Expression, out y))
            {
                UpdateLocationAndSize(x, y, true);
            }
        }

        /// <summary>
        /// The engine is kept for later dynamic-fill resubscription. Screen tags used by the fill
        /// are checked only when activating, and the dynamic fill is subscribed or unsubscribed
        /// according to activate.
        /// </summary>
        public override void Subscribe(Kernel.Engine.IEngine e, bool activate)
        {
            base.Subscribe(e, activate);

            _engine = e;

            if (activate)
                CheckScreenTagFill(this.Fill);

            this.Fill.SubscribeDynamicFill(e, activate, this, ParentDocument, CompiledObject);
        }

        /// <summary>
        /// Does nothing before Subscribe has stored an engine. Otherwise it unsubscribes and then
        /// resubscribes the dynamic fill, so it follows the renamed or changed screen tag, and
        /// redraws the fill if the shape exists.
        /// </summary>
        public override void DynamicFill_ScreenTagChanged(string screenTagName)
        {
            if (_engine == null) return;

            this.Fill.SubscribeDynamicFill(_engine, false, this, ParentDocument, CompiledObject);
            this.Fill.SubscribeDynamicFill(_engine, true, this, ParentDocument, CompiledObject);
            if (this._Polygon != null)
                this._Polygon.Fill = this.Fill.GenerateDynamicFill(ParentDocument, CompiledObject);
        }

        /// <summary>
        /// Fixed type key "polygon" returned for this object type.
        /// </summary>
        public override string getIndex() { return "polygon"; }

        #region Events
        /// <summary>
        /// DataContract deserialization does not run the constructor. This hook recreates LineStyle
        /// with its three options when the stored data has none, and reapplies the expression
        /// labels and the visible dynamic-fill option.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // The recreated options must keep the order Solid, Dashed, Dotted so their indices
            // match GPolygonStyle.
            if (LineStyle == null)
            {
                LineStyle = new GPropCombo();
                LineStyle.Options = new List<string>();
                LineStyle.Options.Add("Solid");
                LineStyle.Options.Add("Dashed");
                LineStyle.Options.Add("Dotted");
            }

            if (Fill != null && Fill.Expression != null)
                Fill.Expression.PropertyName = "Fill Color";

            if (Stroke != null && Stroke.Expression != null)
                Stroke.Expression.PropertyName = "Border Color";

            // Dereferences Fill without the null check used just above, so this relies on Fill
            // being present in loaded data.
            if (Fill.ShowDynamicFill == Visibility.Collapsed)
                Fill.ShowDynamicFill = Visibility.Visible;
        }

        /// <summary>
        /// Component is read only for the effect of its getter, then the cached WPF shape is
        /// returned; the result is null when no shape has been built.
        /// </summary>
        public Polygon GetPreviewObject()
        {
            _ = Component;
            return _Polygon;
        }
        #endregion

        /// <summary>
        /// True when the fill, the stroke, the line style or the base object reports an error;
        /// Thickness is not included.
        /// </summary>
        public override bool HasError
        {
            get
            {
                return Fill.HasError || base.HasError || Stroke.HasError || LineStyle.HasError;
            }
        }

        /// <summary>
        /// Uses the non-short-circuit &amp; so every validator runs and adds its messages to
        /// errors, even after an earlier one has failed.
        /// </summary>
        public override bool Validate(ref List<Kernel.Messages.MessageData> errors, string fileName = "", string filePath = "")
        {
            return base.Validate(ref errors, fileName, filePath) & Fill.Validate("", ref errors, "Fill Color", Name.Text, fileName)
                & Stroke.Validate("", ref errors, "Border Color", Name.Text, fileName)
                & LineStyle.Validate("", ref errors, "Line Style", Name.Text, fileName);
        }

        /// <summary>
        /// Runs once: releases the screen-tag callback, detaches and disposes each property object
        /// and its expression, and clears the dash array. The base dispose runs before disposed is
        /// set, so it can still use the getters that check that flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A second call returns immediately, so nothing is unregistered or disposed twice.
            if (disposed) return;

            if (disposing)
            {
                if (_GBrushes != null)
                {
                    _GBrushes.UnregisterScreenTag(new GBrushes.ScreenTags(GetScreenTags));
                    _GBrushes.Dispose();
                }

                if (this.Fill != null)
                {
                    this.Fill.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                    this.Fill.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));

                    if (this.Fill.Expression != null)
                    {
                        this.Fill.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.Fill.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        this.Fill.Expression.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                        this.Fill.Expression.Dispose();
                        this.Fill.Expression = null;
                    }

                    this.Fill.Dispose();
                    Fill = null;
                }

                if (this.Stroke != null)
                {
                    this.Stroke.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                    this.Stroke.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));

                    if (this.Stroke.Expression != null)
                    {
                        this.Stroke.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.Stroke.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        this.Stroke.Expression.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                        this.Stroke.Expression.Dispose();
                        this.Stroke.Expression = null;
                    }

                    this.Stroke.Dispose();
                    Stroke = null;
                }

                if (this.Thickness != null)
                {
                    this.Thickness.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                    this.Thickness.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                    this.Thickness.Dispose();
                    Thickness = null;
                }

                if (this.LineStyle != null)
                {
                    this.LineStyle.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                    this.LineStyle.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                    this.LineStyle.Dispose();
                    LineStyle = null;
                }

                // The WPF shape itself is not disposed; its dash collection is cleared and the
                // reference dropped.
                if (_Polygon != null)
                {
                    if (_Polygon.StrokeDashArray != null)
                    {
                        _Polygon.StrokeDashArray.Clear();
                        _Polygon.StrokeDashArray = null;
                    }
                    _Polygon = null;
                }
            }
            base.Dispose(disposing);
            disposed = true;
        }

        #region ITag

        /// <summary>
        /// Any event from the tag engine regenerates the dynamic fill, whatever the event contains.
        /// Events that arrive after Dispose, or before the shape exists, are ignored.
        /// </summary>
        public void ProcessEvent(IEvent ev)
        {
            if (disposed) { return; }

            if (_Polygon != null && Fill != null)
                _Polygon.Fill = this.Fill.GenerateDynamicFill(this.ParentDocument, this.CompiledObject);
        }
        #endregion
    }
}
