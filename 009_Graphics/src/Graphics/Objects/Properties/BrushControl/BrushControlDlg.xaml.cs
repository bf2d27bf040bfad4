/*
 * A WPF dialog lets the user choose a brush as a solid color, a gradient, an image or a dynamic
 * scheme, each on its own tab of BrushTypeSelector. The constructor stores the incoming brush,
 * picks the starting tab from its type (or the dynamic tab when dynamic colors or an expression
 * are given), and shows the optional tabs. Each tab change passes SelectedBrush to that tab's
 * picker, seeds the picker's colors only on the first change, and records the current brush by
 * type through UpdateBrushes. The OK handler builds the result from the active tab and the
 * recorded brushes, replaces SelectedBrush and closes with DialogResult true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using Visibility = System.Windows.Visibility;


namespace Graphics.Objects.Properties.BrushControl
{
    /// <summary>
    /// Interaction logic for BrushControlDlg.xaml
    /// </summary>
    public partial class BrushControlDlg : Window, IDisposable
    {
        private bool disposed;        
        public GPropBrush SelectedBrush = new GPropBrush();
        public string _dynamicExpression;
        public PHIObservableCollectionWpf<DynamicColorColumns> _dynamicColors;
        SolidColorBrush solidColorBrush;
        GradientBrush gradientBrush;
        ImageBrush imageBrush;
        bool acceptsGif = true;
        GPropBrush _dynBrush=new GPropBrush();
        /// <summary>
        /// Stays false until the first SelectionChanged finishes. After that the seeding steps are
        /// skipped so later tab switches keep what the pickers already hold.
        /// </summary>
        bool brushesLoaded = false;
        public BrushControlDlg(GPropBrush selectedBrush = null, bool hasGradient = false, bool hasImage = false, bool hasDynamic = false, PHIObservableCollectionWpf<DynamicColorColumns> _dynColors = null, string _dynExpr = "",bool isMTVItem=false,bool acceptsGif=true)
        {
            InitializeComponent();
            this.acceptsGif= acceptsGif;
            if (selectedBrush != null)
            {
                SelectedBrush = selectedBrush;
                DynConfig.SelectedColor = new GPropBrush() { SelectedBrush = Brushes.LightGray };

                // The dynamic tab wins when either the color list is non-empty or the expression
                // is non-empty. The incoming brush then becomes the dynamic default color instead
                // of choosing a tab by its type. With a null selectedBrush no tab index is set
                // here.
                if ((_dynColors != null && _dynColors.Count > 0) || !string.IsNullOrEmpty(_dynExpr))
                {
                    DynConfig.DefaultColor = selectedBrush.SelectedBrush;
                    DynConfig.DynamicColors = _dynColors;
                    DynConfig.Expression = _dynExpr;
                    BrushTypeSelector.SelectedIndex = 3;
                }
                else if (SelectedBrush.SelectedBrush is SolidColorBrush)
                {
                    BrushTypeSelector.SelectedIndex = 0;
                }
                else if (SelectedBrush.SelectedBrush is GradientBrush)
                {
                    BrushTypeSelector.SelectedIndex = 1;
                }
                else if (SelectedBrush.SelectedBrush is ImageBrush)
                {
                    BrushTypeSelector.SelectedIndex = 2;
                }
            }
            if (hasGradient)
            {
                GradientColor.Visibility = Visibility.Visible;
            }
            if (hasImage)
            {
                Image.Visibility = Visibility.Visible;
            }
            if (hasDynamic)
            {
                DynamicColor.Visibility = Visibility.Visible;
                if(isMTVItem)
                    DynConfig.ExpressionType = DynConfig.EnumExpressionType.ItemControl;

            }

        }
        /// <summary>
        /// Stores the brush in the field matching its type, replacing only that type's earlier
        /// value. A null brush, or one of another type, leaves all three fields unchanged.
        /// </summary>
        public void UpdateBrushes(Brush brush)
        {
            if (brush is SolidColorBrush)
            {
                solidColorBrush = brush as SolidColorBrush;
                return;
            }
            if (brush is GradientBrush)
            {
                gradientBrush = brush as GradientBrush;
                return;
            }
            if (brush is ImageBrush)
            {
                imageBrush = brush as ImageBrush;
            }
        }
        public GPropBrush DynBrush
        {
            get { return _dynBrush; }
            set { _dynBrush = value; }
        }

        private void BrushTypeSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Only indexes 0 to 2 have cases. On the dynamic tab (3) nothing is pushed to a
            // picker, but UpdateBrushes and the loaded flag still run below.
            switch (((TabControl)sender).SelectedIndex)
            {
                case 0://solid
                    CPicker.SetValue(ColorPicker.SelectedColorProperty, SelectedBrush);
                    if (brushesLoaded)
                        break;
                    // A null brush falls back to white, so the picker starts at opaque white.
                    Color color = ((SolidColorBrush)SelectedBrush.SelectedBrush ?? Brushes.White).Color;
                    CPicker.A = color.A;
                    CPicker.R = color.R;
                    CPicker.G = color.G;
                    CPicker.B = color.B;
                    // If the basic palette already shows the same color (compared by ToString),
                    // the index search is skipped.
                    if (CPicker.BasicColorPicker.BasicSelectedColor != null && CPicker.BasicColorPicker.BasicSelectedColor.ToString().Equals(CPicker.SelectedColor.SelectedBrush.ToString()))
                        break;
                    // FindIndex returns -1 when no palette entry's string matches the selected
                    // brush.
                    CPicker.BasicColorPicker.SelectedColorIndex = CPicker.BasicColorPicker.Colors.ToList().FindIndex(oColor => oColor.GetValue(this, null).ToString().Equals(CPicker.SelectedColor.SelectedBrush.ToString()));
                    break;
                case 1://gradient
                    GPicker.SetValue(GradientPicker.SelectedColorProperty, SelectedBrush);
                    GPicker.CP.SetValue(ColorPicker.SelectedColorProperty, (GPicker.rbColor1.IsChecked == true) ? GPicker.Color1 : GPicker.Color2);
                    if (brushesLoaded)
                        break;
                    // Only the first two gradient stops are read. The first stop's color seeds the
                    // shared color picker CP.
                    var color1 = (SelectedBrush.SelectedBrush as GradientBrush).GradientStops[0].Color;
                    var color2 = (SelectedBrush.SelectedBrush as GradientBrush).GradientStops[1].Color;
                    GPicker.Color1.SelectedBrush = new SolidColorBrush(color1);
                    GPicker.Color2.SelectedBrush = new SolidColorBrush(color2);
                    GPicker.CP.A = color1.A;
                    GPicker.CP.R = color1.R;
                    GPicker.CP.G = color1.G;
                    GPicker.CP.B = color1.B;
                    // Copies the color of whichever stop the radio buttons select, so it can be
                    // compared with palette entries by its string form.
                    var prev_solBrush = new SolidColorBrush() { Color = ((SolidColorBrush)((GPicker.rbColor1.IsChecked == true) ? GPicker.Color1 : GPicker.Color2).SelectedBrush).Color };
                    if (GPicker.CP.BasicColorPicker.BasicSelectedColor != null && GPicker.CP.BasicColorPicker.BasicSelectedColor.ToString().Equals(prev_solBrush.ToString()))
                        break;
                    var index = GPicker.CP.BasicColorPicker.Colors.ToList().FindIndex(oColor => oColor.GetValue(this, null).ToString().Equals(prev_solBrush.ToString()));
                    // The index is assigned only when it differs from the current one.
                    if (GPicker.CP.BasicColorPicker.SelectedColorIndex != index)
                        GPicker.CP.BasicColorPicker.SelectedColorIndex = index;
                    break;
                case 2://image
                    ImgPicker.SetValue(ImagePicker.SelectedColorProperty, SelectedBrush);
                    ImgPicker.AcceptsGif = acceptsGif;
                    break;
            }
            // Runs on every tab change, so okBtn_Click can fall back to the last brush seen of the
            // active tab's type.
            UpdateBrushes(SelectedBrush.SelectedBrush);
            brushesLoaded = true;

        }
        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cleared first, so any result that is not dynamic leaves both of these null.
            _dynamicExpression = null;
            _dynamicColors = null;
            Brush brush = SelectedBrush.SelectedBrush;
            // Example: the dialog opened with a solid brush and the gradient tab is active. If
            // SelectedBrush still holds that SolidColorBrush and a GradientBrush was recorded, the
            // gradient is returned. In every other case the brush in SelectedBrush is kept.
            if (BrushTypeSelector.SelectedIndex == 0 && !(SelectedBrush.SelectedBrush is SolidColorBrush) && solidColorBrush != null)
            {
                brush = solidColorBrush;
            }
            else if (BrushTypeSelector.SelectedIndex == 1 && !(SelectedBrush.SelectedBrush is GradientBrush) && gradientBrush != null)
            {
                brush = gradientBrush;
            }
            else if (BrushTypeSelector.SelectedIndex == 2 && !(SelectedBrush.SelectedBrush is ImageBrush) && imageBrush != null)
            {
                brush = imageBrush;
            }
            else if (BrushTypeSelector.SelectedIndex == 3)
            {
                // Dynammic Scheme
                brush = ((DynConfig)DynamicColor.Content).DefaultColor;
                // Only the dynamic tab fills these two fields. The returned brush is the
                // configured default color.
                _dynamicExpression = ((DynConfig)DynamicColor.Content).Expression;
                _dynamicColors = ((DynConfig)DynamicColor.Content).DynamicColors;
            }


            // Replaces the field with a new wrapper instead of changing the object passed to the
            // constructor. Callers must read SelectedBrush again after the dialog closes.
            SelectedBrush = new GPropBrush { SelectedBrush = brush };
            DialogResult = true;
            Close();
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // A false result tells the caller to ignore SelectedBrush and the dynamic fields.
            DialogResult = false;
            Close();
        }

        #region IDisposable Membersroutrd

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only sets the flag. Repeated calls return at once, and nothing else is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            disposed = true;
        }

        #endregion

#pragma warning restore IDE1006 // Naming Styles
    }
}
