/*
 * Backs a slider screen object with a UniformGrid that holds one WPF Slider. Its range, step and
 * value come from text expressions, and the operator's moves are written back to the value's tag.
 * CreateComponent builds the element once. LoadComponentData paints the background, then applies
 * UpdateProperties, the foreground and UpdateSlider. The updatingFromExpression flag is raised
 * while UpdateProperties sets the slider, so OnSliderValueChanged writes only a value the operator
 * chose. Subscribe and ProcessEvent re-read the expressions once the engine is attached, and
 * Slider_OnChange builds the matching web page script.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects
{
    /// <summary>
    /// The slider: the members its pieces use and none declares, written from its pieces and callers:
    /// its saved settings (the value's expression in GObjects.Core.cs, minimum, maximum, step,
    /// thickness, vertical alignment, brushes), its element (a UniformGrid holding the Slider, as
    /// ScriptSlider finds it), the slider following its expressions and the value the operator sets
    /// written to the value's tag. GSlider.6.cs's and GSlider.2.2.cs's names are the fields; the other
    /// pieces' names are ref properties over them.
    /// </summary>
    [DataContract(Name = "GSlider", Namespace = "Graphics.Objects")]
    public partial class GSlider
    {
        /// <summary>
        /// Step expression. UpdateProperties uses it for both change sizes and the tick spacing.
        /// </summary>
        [DataMember(Name = "StepFrequency")]
        private GExpr stepFrequency;

        [DataMember(Name = "Minimum")]
        private GExpr minimum;

        [DataMember(Name = "Maximum")]
        private GExpr maximum;

        /// <summary>
        /// Thickness of the track. UpdateProperties derives the slider's height from it.
        /// </summary>
        [DataMember(Name = "Thickness")]
        private GThickness thickness;

        /// <summary>
        /// UpdateSlider matches its selected text, not its index.
        /// </summary>
        [DataMember(Name = "VerticalAlignment")]
        private GPropCombo verticalAlignmentCombo;

        [DataMember(Name = "Foreground", IsRequired = false)]
        private GPropBrush foregroundBrush;

        [DataMember(Name = "Background", IsRequired = false)]
        private GPropBrush backgroundBrush;

        /// <summary>
        /// Element fields. CreateComponent creates the grid and slider together, and Clone clears
        /// them along with brushes.
        /// </summary>
        private UniformGrid layoutGrid;
        private Slider sliderElement;
        private bool isInitialized;
        /// <summary>
        /// Raised while UpdateProperties writes to the slider, so the ValueChanged events this
        /// causes are not written to the tag.
        /// </summary>
        private bool updatingFromExpression;
        private GBrushes brushes;

        // The pieces' other names of the fields (the value's field is GObjects.Core.cs's).
        private ref GExpr valueExpr => ref sliderValue;
        /// <summary>
        /// All three names alias one field, so assigning through any of them replaces sliderValue.
        /// </summary>
        private ref GExpr value => ref sliderValue;
        private ref GPropCombo verticalAlignment => ref verticalAlignmentCombo;

        /// <summary>
        /// Defaults: range 0 to 100, step 1, value 50, thickness 1, black foreground, white
        /// background.
        /// </summary>
        public GSlider()
        {
            stepFrequency = new GExpr();
            minimum = new GExpr();
            maximum = new GExpr();
            Value.Expression = "50";
            ConfigureExpression(stepFrequency, "StepFrequency");
            ConfigureExpression(minimum, "Minimum");
            ConfigureExpression(maximum, "Maximum");
            ConfigureExpression(sliderValue, "Value");
            stepFrequency.Expression = "1";
            minimum.Expression = "0";
            maximum.Expression = "100";
            thickness = new GThickness { Thickness = 1 };
            foregroundBrush = new GPropBrush { SelectedBrush = Brushes.Black, ShowImage = Visibility.Collapsed };
            backgroundBrush = new GPropBrush { SelectedBrush = Brushes.White };
        }

        /// <summary>
        /// The vertical alignment's choices (the web export reads them by value); the slider stands in the
        /// middle of its box unless placed otherwise.
        /// </summary>
        private void ResetTag()
        {
            // Fills the choices only when none exist, so a saved list and selection are kept. New
            // choices select Center, at index 1.
            if (verticalAlignmentCombo.Options == null || verticalAlignmentCombo.Options.Count == 0)
            {
                verticalAlignmentCombo.Options = new List<string> { "Top", "Center", "Bottom" };
                verticalAlignmentCombo.SelectedIndex = 1;
            }
        }

        #region Properties

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        [AttributeDisplayName("DisplayName_MinValue")]
        [AttributeDescription("Description_MinValue")]
        public GExpr Minimum
        {
            get { return minimum; }
            set { minimum = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        [AttributeDisplayName("DisplayName_MaxValue")]
        [AttributeDescription("Description_MaxValue")]
        public GExpr Maximum
        {
            get { return maximum; }
            set { maximum = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        [AttributeDisplayName("DisplayName_Frequency")]
        public GExpr StepFrequency
        {
            get { return stepFrequency; }
            set { stepFrequency = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)4)]
        [AttributeDisplayName("DisplayName_Thickness")]
        [AttributeTooltip("PropertyGrid_Config_Thickness")]
        public GThickness Thickness
        {
            get { return thickness; }
            set { thickness = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)5)]
        [AttributeDisplayName("DisplayName_VerticalAlignment")]
        [AttributeDescription("Description_VerticalAlignment")]
        public GPropCombo VerticalAlignment
        {
            get { return verticalAlignmentCombo; }
            set { verticalAlignmentCombo = value; }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Foreground")]
        [AttributeDisplayName("DisplayName_Foreground")]
        [AttributeDescription("Description_ForegroundColor")]
        [Browsable(false)]
        public GPropBrush Foreground
        {
            get { return foregroundBrush; }
            set { SetChanging("SForeground"); foregroundBrush = value; SetChanged("Foreground"); }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [Browsable(false)]
        public GPropBrush Background
        {
            get { return backgroundBrush; }
            set { SetChanging("SBackground"); backgroundBrush = value; SetChanged("Background"); }
        }

        [AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeCategory("Category_Brushes")]
        [OrderCategory(CategoryIndex.Brushes)]
        public GBrushes _Brushes
        {
            get
            {
                if (disposed)
                    return null;
                return brushes ??= new GBrushes(this);
            }
        }

        #endregion

        #region Component

        /// <summary>
        /// Move-to-point is off, so a click on the track moves the thumb by LargeChange instead of
        /// jumping to the pointer.
        /// </summary>
        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;
            if (layoutGrid == null)
            {
                layoutGrid = new UniformGrid();
                sliderElement = new Slider { Background = Brushes.Transparent, IsMoveToPointEnabled = false };
                layoutGrid.Children.Add(sliderElement);
                // ValueChanged is hooked only once, when the element is created.
                sliderElement.ValueChanged += OnSliderValueChanged;
            }
            return layoutGrid;
        }

        protected override void LoadComponentData()
        {
            if (!CheckViability())
                return;
            base.LoadComponentData();
            // The background goes to the hosting panel and is skipped while a dynamic colour has
            // replaced it.
            if (!backgroundBrush.DynamicChanged && ContentControlComponent is Panel host)
                host.Background = backgroundBrush.SelectedBrush;
            UpdateProperties();
            SetForeground(foregroundBrush.SelectedBrush);
            UpdateSlider();
        }

        /// <summary>
        /// The slider shown: in the designer the one inside its wrapper.
        /// </summary>
        private Slider ShownSlider()
        {
            // Prefers the first child of ContentControlComponent when it is a Slider. Otherwise
            // returns the field, which stays null until CreateComponent runs.
            if (ContentControlComponent is Panel panel && panel.Children.Count > 0 && panel.Children[0] is Slider shown)
                return shown;
            return sliderElement;
        }

        public Slider GetPreviewObject()
        {
            // Component is read and discarded before the shown slider is looked up.
            _ = Component;
            return ShownSlider();
        }

        /// <summary>
        /// Parses with the current culture first, then with the invariant culture. In a culture
        /// using a decimal comma, "2.5" fails the first parse and gives 2.5 from the second. A null
        /// expression or text that neither parse accepts gives the fallback.
        /// </summary>
        private static double ToDouble(GExpr expression, double fallback)
        {
            string text = expression?.Expression;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double number)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : fallback;
        }

        /// <summary>
        /// Range, step and value from the expressions; the track's height from the thickness, as the web
        /// export draws it.
        /// </summary>
        private void UpdateProperties()
        {
            Slider slider = ShownSlider();
            if (slider == null)
                return;
            // The flag is set before any property changes, because each assignment below can raise
            // ValueChanged.
            updatingFromExpression = true;
            try
            {
                // Minimum is set before Maximum, and Value last, so WPF coerces the value into the
                // final range. For example, value "150" with maximum 100 shows 100.
                slider.Minimum = ToDouble(minimum, 0);
                slider.Maximum = ToDouble(maximum, 100);
                double step = ToDouble(stepFrequency, 1);
                slider.SmallChange = step;
                slider.LargeChange = step;
                slider.TickFrequency = step;
                // Snapping is on only for a positive step. A step of 0 lets the thumb stop
                // anywhere.
                slider.IsSnapToTickEnabled = step > 0;
                // An empty or unreadable value puts the thumb at the minimum.
                slider.Value = ToDouble(sliderValue, slider.Minimum);
                // Height grows 4 per unit of thickness: thickness 1 gives 22, thickness 3 gives
                // 30.
                slider.Height = thickness.Thickness * 4d + 18d;
            }
            finally
            {
                // Reset in finally, so a failed assignment cannot leave the operator's moves
                // ignored.
                updatingFromExpression = false;
            }
        }

        /// <summary>
        /// The slider's place in its box (Top, Center, Bottom).
        /// </summary>
        private void UpdateSlider()
        {
            Slider slider = ShownSlider();
            if (slider == null)
                return;
            // Only "Top" and "Bottom" are matched; any other value, including null, centres the
            // slider.
            switch (verticalAlignmentCombo.SelectedValue)
            {
                case "Top": slider.VerticalAlignment = System.Windows.VerticalAlignment.Top; break;
                case "Bottom": slider.VerticalAlignment = System.Windows.VerticalAlignment.Bottom; break;
                default: slider.VerticalAlignment = System.Windows.VerticalAlignment.Center; break;
            }
        }

        private void SetForeground(Brush brush)
        {
            Slider slider = ShownSlider();
            // A null brush leaves the slider's current foreground.
            if (slider != null && brush != null)
                slider.Foreground = brush;
        }

        // The background's animated image is put on the grid once the new background is in place.
        private void RefreshContentControlBackground() { backgroundBrush.CreateGifBackground(ContentControlComponent as Panel); }
        private void RefreshComponentBackground() { backgroundBrush.CreateGifBackground(Component as Panel); }
        private void RefreshContentControlDynamicBackground() { backgroundBrush.CreateGifBackground(ContentControlComponent as Panel); }
        private void RefreshComponentDynamicBackground() { backgroundBrush.CreateGifBackground(Component as Panel); }

        /// <summary>
        /// The operator moved the slider: the new value is written to the value's tag.
        /// </summary>
        private void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Ignored while the slider is set from the expressions, when not subscribed, or when
            // no value expression is configured.
            if (updatingFromExpression || !IsSubscribed || string.IsNullOrEmpty(sliderValue.Expr))
                return;
            if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
            {
                // Without permission the move is undone by reloading the slider from the
                // expressions. The guard flag keeps that reload from coming back here.
                UpdateProperties();
                return;
            }
            sliderValue.Expression = e.NewValue.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The web page's change of the slider writes the value's tag (its write function, set by the
        /// value's script), except while the page itself sets the slider from the tag.
        /// </summary>
        private string Slider_OnChange()
        {
            // Builds a script whose object name is both the element id and the script variable.
            // For a slider named S1 it produces a change handler on '#S1' that returns when
            // S1.isChanging is set and otherwise calls S1.writeScriptTagExpr when it exists.
            // Doubled braces produce literal braces in the interpolated text.
            return $"\t\t\t$('#{Name.Text}').change(function() {{\n" +
                   $"\t\t\t\tif ({Name.Text}.isChanging) return;\n" +
                   $"\t\t\t\tif ({Name.Text}.writeScriptTagExpr) {Name.Text}.writeScriptTagExpr();\n" +
                   "\t\t\t});\n";
        }

        #endregion

        #region Run time

        /// <summary>
        /// Sets the container of each expression the slider evaluates. CleanContainer clears the
        /// same set, so the two lists must match.
        /// </summary>
        public override void LoadContainer()
        {
            base.LoadContainer();
            stepFrequency.Container = this;
            minimum.Container = this;
            maximum.Container = this;
            sliderValue.Container = this;
            foregroundBrush.Expression.Container = this;
            backgroundBrush.Expression.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
            stepFrequency.Container = null;
            minimum.Container = null;
            maximum.Container = null;
            sliderValue.Container = null;
            foregroundBrush.Expression.Container = null;
            backgroundBrush.Expression.Container = null;
        }

        public override void Subscribe(IEngine eng, bool activate)
        {
            // Set only while the base subscribes, and reset in finally even if the base throws.
            isInitialized = true;
            try
            {
                base.Subscribe(eng, activate);
            }
            finally
            {
                isInitialized = false;
            }
            // The value's qualities follow the base. The slider is reloaded only when activating
            // and already created.
            sliderValue.SubscribeQualities(eng, activate);
            if (activate && _component != null)
                UpdateProperties();
        }

        /// <summary>
        /// A tag of the expressions changed size (a dynamic vector): they are subscribed again and the
        /// slider shown.
        /// </summary>
        public void ProcessEvent(IEvent ev)
        {
            // Calls the base directly, so the value's quality subscription made by Subscribe is
            // not repeated. The unsubscribe comes first, so the expressions are subscribed afresh
            // before the slider is reloaded.
            base.Subscribe(_engine, false);
            base.Subscribe(_engine, true);
            UpdateProperties();
        }

        #endregion

        #region Object

        public override Type getScriptWrapper()
        {
            return typeof(ISlider);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new global::ScriptBindings.ScriptSlider(this);
        }

        public override Size getDefaultSize()
        {
            // Size given to a new slider: 150 wide and 30 high.
            return new Size(150, 30);
        }

        public override string getIndex()
        {
            return "slider";
        }

        /// <summary>
        /// Copies every setting through its own Clone, the value through its property. It clears
        /// the element and GBrushes fields, so the copy builds its own grid and slider.
        /// </summary>
        public override object Clone()
        {
            GSlider clone = (GSlider)base.Clone();
            clone.stepFrequency = stepFrequency.Clone() as GExpr;
            clone.minimum = minimum.Clone() as GExpr;
            clone.maximum = maximum.Clone() as GExpr;
            clone.Value = Value.Clone() as GExpr;
            clone.thickness = thickness.Clone() as GThickness;
            clone.verticalAlignmentCombo = verticalAlignmentCombo.Clone() as GPropCombo;
            clone.foregroundBrush = foregroundBrush.Clone() as GPropBrush;
            clone.backgroundBrush = backgroundBrush.Clone() as GPropBrush;
            clone.layoutGrid = null;
            clone.sliderElement = null;
            clone.brushes = null;
            return clone;
        }

        #endregion
    }
}
