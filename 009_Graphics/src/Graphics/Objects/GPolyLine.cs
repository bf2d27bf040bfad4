/*
 * Keeps an open line through any number of points as saved settings plus a point list, and draws
 * it as a WPF Polyline. CreateComponent builds or reuses the shape with a placeholder stroke.
 * RecalculatePoints rebuilds the shape's points from Points in order, and LoadComponentData
 * applies the configured brush, thickness and dash pattern. Adding points is left to the base
 * class, while removing one is refused once only two remain. Clone gives the copy its own property
 * objects and its own shape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Polyline = System.Windows.Shapes.Polyline;

namespace Graphics.Objects
{
    /// <summary>
    /// An open line through several points: declared nowhere in the first commit, written from its
    /// callers (GOCreateTool adds a point a click, the point thumbs move, add and remove its points,
    /// PolyLineScript wraps it, saved screens name it as a KnownType); GPolygon's open twin.
    /// </summary>
    [DataContract(Name = "GPolyLine", Namespace = "Graphics.Objects")]
    public partial class GPolyLine : AbstractGObjectWithPoints, ICloneable
    {
        /// <summary>
        /// Indexes into LineStyle.Options, in the order GPolygon gives them.
        /// </summary>
        public enum GPolyLineStyle
        {
            Solid,
            Dashed,
            Dotted
        }

        [DataMember(Name = "Thickness")]
        private GThickness _Thickness;

        /// <summary>
        /// Saved under the name "LineColor", not the field name, so renaming either Name string
        /// would stop saved screens from restoring it.
        /// </summary>
        [DataMember(Name = "LineColor")]
        private GPropBrush _Stroke;

        [DataMember(Name = "LineStyle")]
        private GPropCombo _LineStyle;

        /// <summary>
        /// Created on demand by CreateComponent and never saved or passed to a clone.
        /// </summary>
        private Polyline _Line;

        /// <summary>
        /// Starts as a two-point segment from (0,0) to (100,0), which is the fewest points
        /// RemovePoint allows.
        /// </summary>
        public GPolyLine()
        {
            _Thickness = new GThickness();
            _Stroke = new GPropBrush();
            _LineStyle = new GPropCombo();

            _Thickness.Thickness = 1;
            _Stroke.SelectedBrush = Brushes.Black;
            _Stroke.Expression = new GExpr();
            _Stroke.Expression.PropertyName = "Line Color";
            // Kept in GPolyLineStyle order, because LoadComponentData compares SelectedIndex with
            // those enum values.
            _LineStyle.Options = new List<string>() { "Solid", "Dashed", "Dotted" };
            _LineStyle.SelectedIndex = (int)GPolyLineStyle.Solid;

            Points.Add(new GPosition(0, 0));
            Points.Add(new GPosition(100, 0));
            Size._Width = getWidthPoint();
            Size._Height = getHeightPoint();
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
        /// The shape drawn while the line is created: a polyline through its points.
        /// </summary>
        public Polyline GetPreviewObject()
        {
            // Always a black stroke of width 1, whatever the configured style; it takes every
            // point, not only the ends.
            Polyline line = new Polyline { Stroke = Brushes.Black, StrokeThickness = 1 };
            foreach (GPosition p in Points)
                line.Points.Add(new Point(p._X, p._Y));
            return line;
        }

        protected override FrameworkElement CreateComponent()
        {
            // A disposed object yields no shape; an existing shape is reused, so repeated calls
            // return the same element.
            if (disposed) return null;
            if (_Line == null)
                _Line = new Polyline();
            RecalculatePoints();
            // Placeholder stroke, replaced when LoadComponentData applies the configured brush and
            // thickness.
            _Line.Stroke = Brushes.Black;
            _Line.StrokeThickness = 1;
            return _Line;
        }

        public override void RecalculatePoints()
        {
            // Clears and re-adds every point on each call, so the count and order always follow
            // Points; an empty list gives an empty polyline.
            if (_Line == null) return;
            _Line.Points.Clear();
            foreach (GPosition p in Points)
                _Line.Points.Add(new Point(p._X, p._Y));
        }

        // A polyline keeps at least two points.
        public override object RemovePoint(int _clickedMarker, FrameworkElement _lastReferencedObject)
        {
            // With three points, a removal goes to the base class and leaves two; any later
            // removal stops here and returns null.
            if (Points.Count <= 2)
                return null;
            return base.RemovePoint(_clickedMarker, _lastReferencedObject);
        }

        protected override void LoadComponentData()
        {
            // Returns before _Line is touched when the base check fails.
            if (!base.CheckViability()) return;
            base.LoadComponentData();

            RecalculatePoints();
            // While DynamicChanged is set, the brush already on the shape is kept instead of
            // SelectedBrush.
            if (!Stroke.DynamicChanged)
                _Line.Stroke = Stroke.SelectedBrush;
            _Line.StrokeThickness = Thickness.Thickness;

            // Dash lengths in multiples of the thickness, as GPolygon draws its border.
            DoubleCollection dash = new DoubleCollection();
            // Solid leaves the array empty. Dashed {5} draws square-capped dashes five thicknesses
            // long, and Dotted {0,3} draws round dots one thickness wide, spaced three thicknesses
            // apart. Any other index draws solid but keeps the previous cap.
            if (LineStyle.SelectedIndex == (int)GPolyLineStyle.Solid)
                _Line.StrokeDashCap = PenLineCap.Flat;
            else if (LineStyle.SelectedIndex == (int)GPolyLineStyle.Dashed)
            {
                _Line.StrokeDashCap = PenLineCap.Square;
                dash.Add(5);
            }
            else if (LineStyle.SelectedIndex == (int)GPolyLineStyle.Dotted)
            {
                _Line.StrokeDashCap = PenLineCap.Round;
                dash.Add(0);
                dash.Add(3);
            }
            _Line.StrokeDashArray = dash;
        }

        public override Type getScriptWrapper()
        {
            return typeof(IPolyLine);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new global::PolyLineScripts.PolyLineScript(this);
        }

        public override string getIndex() { return "polyline"; }

        public override object Clone()
        {
            GPolyLine clone = (GPolyLine)base.Clone();
            // Cloning the property objects lets the copy be restyled without changing the
            // original; clearing _Line makes CreateComponent build a new shape for it.
            clone.Stroke = Stroke.Clone() as GPropBrush;
            clone.LineStyle = LineStyle.Clone() as GPropCombo;
            clone.Thickness = Thickness.Clone() as GThickness;
            clone._Line = null;
            return clone;
        }
    }
}
