/*
 * Keeps a two-ended line as saved settings (thickness, brush and dash style) plus a list of
 * points, and mirrors them onto a WPF Line. CreateComponent builds or reuses the shape with a
 * placeholder black stroke of width 1. RecalculatePoints copies the first and last point into the
 * shape's ends, and LoadComponentData then applies the configured brush, thickness and dash
 * pattern. Only the first and last entries of Points are ever drawn or reported, so the line
 * always shows as one straight segment. Clone and loading both rebuild the parts that are not
 * saved: the WPF shape and the LinePosition holder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Line = System.Windows.Shapes.Line;

namespace Graphics.Objects
{
    /// <summary>
    /// A straight line between two points: declared nowhere in the first commit, written from its callers
    /// (GOCreateTool draws it from two clicks and pastes it, the point thumbs drag its ends, GView watches
    /// its LinePosition, ScriptLine reads the ends of its WPF Line, saved screens name it as a KnownType).
    /// Its two points are AbstractGObjectWithPoints.Points; LinePosition shows them in the property grid.
    /// </summary>
    [DataContract(Name = "GLine", Namespace = "Graphics.Objects")]
    public partial class GLine : AbstractGObjectWithPoints, ICloneable
    {
        /// <summary>
        /// Indexes into LineStyle.Options, in the order GPolygon gives them.
        /// </summary>
        public enum GLineStyle
        {
            Solid,
            Dashed,
            Dotted
        }

        [DataMember(Name = "Thickness")]
        private GThickness _Thickness;

        /// <summary>
        /// Saved under the name "LineColor", not the field name; changing these Name strings would
        /// stop saved screens from restoring these values.
        /// </summary>
        [DataMember(Name = "LineColor")]
        private GPropBrush _Stroke;

        [DataMember(Name = "LineStyle")]
        private GPropCombo _LineStyle;

        /// <summary>
        /// Not a DataMember, so it is missing after loading until OnLineDeserialized recreates it.
        /// </summary>
        private GLinePosition _LinePosition;
        /// <summary>
        /// The WPF shape, created on demand by CreateComponent; it is never saved and never handed
        /// to a clone.
        /// </summary>
        private Line _Line;

        public GLine()
        {
            _Thickness = new GThickness();
            _Stroke = new GPropBrush();
            _LineStyle = new GPropCombo();
            _LinePosition = new GLinePosition();

            _Thickness.Thickness = 1;
            _Stroke.SelectedBrush = Brushes.Black;
            _Stroke.Expression = new GExpr();
            _Stroke.Expression.PropertyName = "Line Color";
            // The option order must match GLineStyle, because LoadComponentData compares
            // SelectedIndex with the enum values.
            _LineStyle.Options = new List<string>() { "Solid", "Dashed", "Dotted" };
            _LineStyle.SelectedIndex = (int)GLineStyle.Solid;

            // The default line runs 100 units along the x axis from the origin.
            Points.Add(new GPosition(0, 0));
            Points.Add(new GPosition(100, 0));
            Size._Width = getWidthPoint();
            Size._Height = getHeightPoint();
        }

        [OnDeserialized]
        private void OnLineDeserialized(StreamingContext context)
        {
            // Data contract loading does not run the constructor and this field is not saved, so
            // without this LinePosition would return null.
            if (_LinePosition == null)
                _LinePosition = new GLinePosition();
        }

        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [ConfigSuite.AttributeHelper.OrderCategory((short)2)]
        [AttributeHelper.AttributeDisplayName("DisplayName_Thickness")]
        [AttributeHelper.AttributeDescription("Description_ThicknessBorder")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_Thickness")]
        public GThickness Thickness
        {
            get { return _Thickness; }
            set { _Thickness = value; }
        }

        [System.ComponentModel.Browsable(false)]
        [AttributeHelper.AttributeDisplayName("DisplayName_LineColor")]
        [AttributeHelper.AttributeDescription("Description_LineColor")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Brushes_LineColor")]
        public GPropBrush Stroke
        {
            get { return _Stroke; }
            set { _Stroke = value; }
        }

        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [ConfigSuite.AttributeHelper.OrderCategory((short)1)]
        [AttributeHelper.AttributeDisplayName("DisplayName_LineStyle")]
        [AttributeHelper.AttributeDescription("Description_LineStyle")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_LineStyle")]
        public GPropCombo LineStyle
        {
            get { return _LineStyle; }
            set { _LineStyle = value; }
        }

        /// <summary>
        /// The two ends, in the object's coordinates, as the property grid edits them.
        /// </summary>
        [Browsable(false)]
        public GLinePosition LinePosition
        {
            get
            {
                // Refreshed from Points on every read, so moves made with the thumbs show without
                // any notification; with fewer than two points the previous values come back
                // unchanged. For Points (10,20),(50,80) it gives X1=10, Y1=20, X2=50, Y2=80.
                if (_LinePosition != null && Points.Count > 1)
                {
                    _LinePosition._LineX1 = Points[0]._X;
                    _LinePosition._LineY1 = Points[0]._Y;
                    _LinePosition._LineX2 = Points[Points.Count - 1]._X;
                    _LinePosition._LineY2 = Points[Points.Count - 1]._Y;
                }
                return _LinePosition;
            }
        }

        /// <summary>
        /// The shape drawn while the line is created: a line from its first to its last point.
        /// </summary>
        public Line GetPreviewObject()
        {
            // Always a black stroke of width 1, whatever the configured style; with fewer than two
            // points the line stays from 0,0 to 0,0.
            Line line = new Line { Stroke = Brushes.Black, StrokeThickness = 1 };
            if (Points.Count > 1)
            {
                line.X1 = Points[0]._X;
                line.Y1 = Points[0]._Y;
                line.X2 = Points[Points.Count - 1]._X;
                line.Y2 = Points[Points.Count - 1]._Y;
            }
            return line;
        }

        protected override FrameworkElement CreateComponent()
        {
            // A disposed object yields no shape; an existing shape is reused, so repeated calls
            // return the same element.
            if (disposed) return null;
            if (_Line == null)
                _Line = new Line();
            RecalculatePoints();
            // Placeholder stroke, replaced by the configured brush and thickness when
            // LoadComponentData runs.
            _Line.Stroke = Brushes.Black;
            _Line.StrokeThickness = 1;
            return _Line;
        }

        public override void RecalculatePoints()
        {
            // Nothing to update before CreateComponent has made the shape; any middle points are
            // ignored.
            if (_Line == null || Points.Count < 2) return;
            _Line.X1 = Points[0]._X;
            _Line.Y1 = Points[0]._Y;
            _Line.X2 = Points[Points.Count - 1]._X;
            _Line.Y2 = Points[Points.Count - 1]._Y;
        }

        // A line keeps its two points: none is added or removed.
        public override object AddPoint(int _clickedMarker, FrameworkElement _lastReferencedObject, Point clickedPoint)
        {
            return null;
        }

        public override object RemovePoint(int _clickedMarker, FrameworkElement _lastReferencedObject)
        {
            return null;
        }

        protected override void LoadComponentData()
        {
            // Returns before _Line is touched when the base check fails.
            if (!base.CheckViability()) return;
            base.LoadComponentData();

            RecalculatePoints();
            // While DynamicChanged is set, the shape's current brush is left in place so
            // SelectedBrush does not overwrite it.
            if (!Stroke.DynamicChanged)
                _Line.Stroke = Stroke.SelectedBrush;
            _Line.StrokeThickness = Thickness.Thickness;

            // Dash lengths in multiples of the thickness, as GPolygon draws its border.
            DoubleCollection dash = new DoubleCollection();
            // Solid leaves the array empty. Dashed {5} draws dashes five thicknesses long, and
            // square caps add half a thickness at each dash end. Dotted {0,3} draws zero-length
            // dashes that round caps turn into dots one thickness wide, set three thicknesses
            // apart: at thickness 2, one dot every 6 units. An index outside the three options
            // draws solid but keeps the previous cap.
            if (LineStyle.SelectedIndex == (int)GLineStyle.Solid)
                _Line.StrokeDashCap = PenLineCap.Flat;
            else if (LineStyle.SelectedIndex == (int)GLineStyle.Dashed)
            {
                _Line.StrokeDashCap = PenLineCap.Square;
                dash.Add(5);
            }
            else if (LineStyle.SelectedIndex == (int)GLineStyle.Dotted)
            {
                _Line.StrokeDashCap = PenLineCap.Round;
                dash.Add(0);
                dash.Add(3);
            }
            // A new collection is assigned each time, so a changed style fully replaces the old
            // pattern.
            _Line.StrokeDashArray = dash;
        }

        public override Type getScriptWrapper()
        {
            return typeof(ILine);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new global::ScriptLines.ScriptLine(this);
        }

        public override string getIndex() { return "line"; }

        public override object Clone()
        {
            GLine clone = (GLine)base.Clone();
            // The property objects are cloned so that the copy and the original are edited
            // separately; the position holder and the shape are rebuilt so that neither is shared.
            clone.Stroke = Stroke.Clone() as GPropBrush;
            clone.LineStyle = LineStyle.Clone() as GPropCombo;
            clone.Thickness = Thickness.Clone() as GThickness;
            clone._LinePosition = new GLinePosition();
            clone._Line = null;
            return clone;
        }
    }
}
