/*
 * Defines the ellipse object: four saved settings with their defaults, a WPF Ellipse created on
 * demand and painted from those settings, script wrapper hooks and deep cloning. The constructor
 * sets a 100 by 100 size, a black border one unit wide, a light gray fill and a solid line.
 * LoadComponentData copies the brushes, the thickness and a dash pattern chosen from the line
 * style onto the element. A brush whose expression has already painted it is left alone. Change
 * handlers registered for these settings call back into LoadComponentData whenever one of them is
 * edited.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Ellipse = System.Windows.Shapes.Ellipse;

namespace Graphics.Objects
{
    /// <summary>
    /// An ellipse: declared nowhere in the first commit, written from its callers (GOCreateTool draws it,
    /// the view picks its tool for it, EllipseScript/ScriptEllipse wrap it, saved screens and the
    /// containers name it as a KnownType) as GEllipse is: filled and bordered as GPolygon is.
    /// </summary>
    [DataContract(Name = "GEllipse", Namespace = "Graphics.Objects")]
    public partial class GEllipse : AbstractGObjectWithActionRotatable, ICloneable
    {
        /// <summary>
        /// Indexes into LineStyle.Options, in the order GPolygon gives them.
        /// </summary>
        public enum GEllipseStyle
        {
            /// <summary>
            /// The values 0, 1 and 2 must stay in the same order as the option texts the
            /// constructor gives LineStyle.
            /// </summary>
            Solid,
            Dashed,
            Dotted
        }

        [DataMember(Name = "Thickness")]
        private GThickness _Thickness;

        /// <summary>
        /// Saved as BorderColor, not Stroke; the change reports name this saved key.
        /// </summary>
        [DataMember(Name = "BorderColor")]
        private GPropBrush _Stroke;

        [DataMember(Name = "FillColor")]
        private GPropBrush _Fill;

        [DataMember(Name = "LineStyle")]
        private GPropCombo _LineStyle;

        /// <summary>
        /// The drawn element, created by CreateComponent and set to null in clones so that each
        /// copy builds its own.
        /// </summary>
        private Ellipse _Ellipse;

        /// <summary>
        /// The data contract serializer runs no constructor, so these defaults apply only to
        /// ellipses created in code, not to ones loaded from a saved screen.
        /// </summary>
        public GEllipse()
        {
            _Thickness = new GThickness();
            _Stroke = new GPropBrush();
            _Fill = new GPropBrush();
            _LineStyle = new GPropCombo();

            Size._Height = 100d;
            Size._Width = 100d;
            _Thickness.Thickness = 1;

            _Stroke.SelectedBrush = Brushes.Black;
            _Stroke.Expression = new GExpr();
            _Stroke.Expression.PropertyName = "Border Color";
            _Fill.SelectedBrush = Brushes.LightGray;
            _Fill.Expression = new GExpr();
            _Fill.Expression.PropertyName = "Fill Color";

            // The option texts must follow GEllipseStyle's order, because LoadComponentData
            // compares SelectedIndex with the enum values.
            _LineStyle.Options = new List<string>() { "Solid", "Dashed", "Dotted" };
            _LineStyle.SelectedIndex = (int)GEllipseStyle.Solid;
        }

        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [ConfigSuite.AttributeHelper.OrderCategory((short)2)]
        [AttributeHelper.AttributeDisplayName("DisplayName_Thickness")]
        [AttributeHelper.AttributeDescription("Description_ThicknessBorder")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_Thickness")]
        public GThickness Thickness { get { return _Thickness; } set { _Thickness = value; } }
        [System.ComponentModel.Browsable(false)]
        [AttributeHelper.AttributeDisplayName("DisplayName_BorderColor")]
        [AttributeHelper.AttributeDescription("Description_BorderColor")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Brushes_Border")]
        public GPropBrush Stroke { get { return _Stroke; } set { _Stroke = value; } }
        [System.ComponentModel.Browsable(false)]
        [AttributeHelper.AttributeDisplayName("DisplayName_FillColor")]
        [AttributeHelper.AttributeDescription("Description_FillColor")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Brushes_Fill")]
        public GPropBrush Fill { get { return _Fill; } set { _Fill = value; } }
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [ConfigSuite.AttributeHelper.OrderCategory((short)1)]
        [AttributeHelper.AttributeDisplayName("DisplayName_LineStyle")]
        [AttributeHelper.AttributeDescription("Description_LineStyle")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_LineStyle")]
        public GPropCombo LineStyle { get { return _LineStyle; } set { _LineStyle = value; } }

        /// <summary>
        /// The shape drawn while the ellipse is created.
        /// </summary>
        public Ellipse GetPreviewObject()
        {
            return new Ellipse { Stroke = Brushes.Black, StrokeThickness = 1, Fill = Brushes.LightGray };
        }

        protected override FrameworkElement CreateComponent()
        {
            if (disposed) return null;
            // An existing element is reused, but its border is reset to black and one unit wide on
            // every call; LoadComponentData then applies the saved values.
            if (_Ellipse == null)
                _Ellipse = new Ellipse();
            _Ellipse.Stroke = Brushes.Black;
            _Ellipse.StrokeThickness = 1;
            return _Ellipse;
        }

        protected override void LoadComponentData()
        {
            // Nothing is drawn while CheckViability fails, not even the base data.
            if (!base.CheckViability()) return;
            base.LoadComponentData();

            // A brush whose expression has painted it (DynamicChanged) keeps that colour;
            // otherwise the chosen SelectedBrush is applied.
            if (!Stroke.DynamicChanged)
                _Ellipse.Stroke = Stroke.SelectedBrush;
            if (!Fill.DynamicChanged)
                _Ellipse.Fill = Fill.SelectedBrush;
            _Ellipse.StrokeThickness = Thickness.Thickness;

            // Dash lengths in multiples of the thickness, as GPolygon draws its border.
            DoubleCollection dash = new DoubleCollection();
            // WPF scales dash entries by StrokeThickness. With thickness 2, Dashed's single entry
            // 5 gives 10-unit dashes and 10-unit gaps. Dotted's zero-length dashes become round
            // dots 2 units wide with centres 6 units apart. An index outside 0 to 2 leaves the
            // list empty, which draws a solid line with the previous cap.
            if (LineStyle.SelectedIndex == (int)GEllipseStyle.Solid)
                _Ellipse.StrokeDashCap = PenLineCap.Flat;
            else if (LineStyle.SelectedIndex == (int)GEllipseStyle.Dashed)
            {
                _Ellipse.StrokeDashCap = PenLineCap.Square;
                dash.Add(5);
            }
            else if (LineStyle.SelectedIndex == (int)GEllipseStyle.Dotted)
            {
                _Ellipse.StrokeDashCap = PenLineCap.Round;
                dash.Add(0);
                dash.Add(3);
            }
            // A new collection is assigned on every load, so the pattern always matches the
            // current style.
            _Ellipse.StrokeDashArray = dash;
        }

        public override Type getScriptWrapper()
        {
            return typeof(IEllipse);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new global::Graphics.Objects.EllipseScripts.ScriptEllipse(this);
        }

        public override string getIndex() { return "ellipse"; }

        /// <summary>
        /// Each setting is replaced by its own clone, so the copy and the original share no setting
        /// objects. _Ellipse is cleared so the copy creates its own element when it is first drawn.
        /// </summary>
        public override object Clone()
        {
            GEllipse clone = (GEllipse)base.Clone();
            clone.Stroke = Stroke.Clone() as GPropBrush;
            clone.Fill = Fill.Clone() as GPropBrush;
            clone.LineStyle = LineStyle.Clone() as GPropCombo;
            clone.Thickness = Thickness.Clone() as GThickness;
            clone._Ellipse = null;
            return clone;
        }
    }
}
