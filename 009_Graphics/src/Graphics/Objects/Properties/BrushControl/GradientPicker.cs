using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Graphics.Objects.Properties.BrushControl
{
    /// <summary>
    /// The Gradient tab of the brush dialog: a two-colour gradient. Color1 and Color2 are the
    /// colours of its first two stops; the radio buttons (rbColor1, rbColor2) choose which of them
    /// the colour picker CP edits. Every change of either colour is written at once into
    /// SelectedColor's brush (a copy of its gradient, so a linear or radial gradient keeps its
    /// geometry). A SelectedColor whose brush is no gradient of at least two stops is given one
    /// made of Color1 and Color2.
    /// </summary>
    public class GradientPicker : UserControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(GPropBrush), typeof(GradientPicker), new PropertyMetadata(null, OnSelectedColorChanged));

        private readonly Rectangle preview;
        private readonly Rectangle swatch1;
        private readonly Rectangle swatch2;
        private bool loading;

        public GradientPicker()
        {
            Color1 = new GPropBrush { SelectedBrush = new SolidColorBrush(System.Windows.Media.Colors.White) };
            Color2 = new GPropBrush { SelectedBrush = new SolidColorBrush(System.Windows.Media.Colors.Black) };
            Color1.PropertyChanged += Color_PropertyChanged;
            Color2.PropertyChanged += Color_PropertyChanged;

            swatch1 = Swatch();
            swatch2 = Swatch();
            rbColor1 = new RadioButton { Content = swatch1, GroupName = "GradientColor", IsChecked = true, Margin = new Thickness(0, 0, 8, 0), VerticalContentAlignment = VerticalAlignment.Center };
            rbColor2 = new RadioButton { Content = swatch2, GroupName = "GradientColor", VerticalContentAlignment = VerticalAlignment.Center };
            rbColor1.Checked += (sender, e) => EditColor(Color1);
            rbColor2.Checked += (sender, e) => EditColor(Color2);
            preview = new Rectangle { Height = 24, Stroke = Brushes.Gray, StrokeThickness = 1, Margin = new Thickness(8, 0, 0, 0) };

            var top = new DockPanel { Margin = new Thickness(4) };
            DockPanel.SetDock(rbColor1, Dock.Left);
            DockPanel.SetDock(rbColor2, Dock.Left);
            top.Children.Add(rbColor1);
            top.Children.Add(rbColor2);
            top.Children.Add(preview);

            CP = new ColorPicker();
            var panel = new DockPanel();
            DockPanel.SetDock(top, Dock.Top);
            panel.Children.Add(top);
            panel.Children.Add(CP);
            Content = panel;
            UpdateVisuals();
        }

        /// <summary>The colour picker that edits the checked colour.</summary>
        public ColorPicker CP { get; }

        public RadioButton rbColor1 { get; }

        public RadioButton rbColor2 { get; }

        /// <summary>The colour of the gradient's first stop.</summary>
        public GPropBrush Color1 { get; }

        /// <summary>The colour of the gradient's second stop.</summary>
        public GPropBrush Color2 { get; }

        public GPropBrush SelectedColor
        {
            get => (GPropBrush)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (GradientPicker)d;
            if (e.NewValue is not GPropBrush brush)
                return;
            if (brush.SelectedBrush is GradientBrush gradient && gradient.GradientStops.Count >= 2)
            {
                picker.loading = true;
                try
                {
                    picker.Color1.SelectedBrush = new SolidColorBrush(gradient.GradientStops[0].Color);
                    picker.Color2.SelectedBrush = new SolidColorBrush(gradient.GradientStops[1].Color);
                }
                finally
                {
                    picker.loading = false;
                }
                picker.UpdateVisuals();
            }
            else
                picker.WriteGradient();
        }

        private void Color_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (loading || e.PropertyName != nameof(GPropBrush.SelectedBrush))
                return;
            WriteGradient();
        }

        private void EditColor(GPropBrush color)
        {
            if (CP == null)
                return;
            CP.SetValue(ColorPicker.SelectedColorProperty, color);
            Color c = ColorOf(color);
            CP.A = c.A;
            CP.R = c.R;
            CP.G = c.G;
            CP.B = c.B;
        }

        /// <summary>Puts Color1 and Color2 into the first two stops of SelectedColor's brush.</summary>
        private void WriteGradient()
        {
            GPropBrush target = SelectedColor;
            if (target != null)
            {
                GradientBrush gradient = (target.SelectedBrush as GradientBrush)?.CloneCurrentValue()
                    ?? new LinearGradientBrush { StartPoint = new Point(0, 0), EndPoint = new Point(1, 1) };
                while (gradient.GradientStops.Count < 2)
                    gradient.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.White, gradient.GradientStops.Count));
                gradient.GradientStops[0].Color = ColorOf(Color1);
                gradient.GradientStops[1].Color = ColorOf(Color2);
                target.SelectedBrush = gradient;
            }
            UpdateVisuals();
        }

        private void UpdateVisuals()
        {
            swatch1.Fill = Color1.SelectedBrush;
            swatch2.Fill = Color2.SelectedBrush;
            preview.Fill = SelectedColor?.SelectedBrush as GradientBrush
                ?? new LinearGradientBrush(ColorOf(Color1), ColorOf(Color2), 0);
        }

        private static Color ColorOf(GPropBrush brush) =>
            (brush?.SelectedBrush as SolidColorBrush)?.Color ?? System.Windows.Media.Colors.White;

        private static Rectangle Swatch() =>
            new Rectangle { Width = 24, Height = 24, Stroke = Brushes.Gray, StrokeThickness = 1 };
    }
}
