/*
 * Lets the user pick an ARGB color in three ways: by dragging on a hue strip (HueMonitor), by
 * dragging on a saturation/value square (ColorSample), or by choosing from BasicColorPicker's
 * palette; the A, R, G, B and A_Percent properties expose the same color for binding. The pointer
 * positions byteColorFactor, xPointAux and yPointAux hold the HSV state. getBrush turns them into
 * a color, and UpdateVisuals does the reverse for a given color. The _A.._B fields hold the same
 * color as components; SetColorComponents refreshes them without re-entering the setters, while
 * the public setters route through UpdateFromComponents. Finished edits are written into the bound
 * GPropBrush with SetValue, and the palette's SelectedColorIndex is then matched to the result.
 */
using Editors;
using Graphics.Colors.Conversion;
using Graphics.Colors.Hsv;
using Graphics.Objects.Properties;
using Graphics.Objects.Properties.BrushControl;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Graphics.Objects.Properties.BrushControl
{
    public partial class ColorPicker : UserControl, INotifyPropertyChanged
    {
        #region CTOR
        /// <summary>
        /// Registered with empty metadata, so these properties start at their type defaults:
        /// Visible and false.
        /// </summary>
        public static readonly DependencyProperty OpacityVisibilityProperty = DependencyProperty.Register("OpacityVisibility", typeof(Visibility), typeof(ColorPicker), new PropertyMetadata());
        public static readonly DependencyProperty AddTransparentProperty = DependencyProperty.Register("AddTransparent", typeof(bool), typeof(ColorPicker), new PropertyMetadata());
        /// <summary>
        /// The CLR setter of SelectedColor runs only when code assigns through the wrapper; WPF
        /// bindings and XAML call SetValue directly and skip its logic.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(GPropBrush), typeof(ColorPicker));

        public Visibility OpacityVisibility { get => (Visibility)GetValue(OpacityVisibilityProperty); set => SetValue(OpacityVisibilityProperty, value); }
        public bool AddTransparent { get => (bool)GetValue(AddTransparentProperty); set => SetValue(AddTransparentProperty, value); }
        /// <summary>
        /// Set only when CaptureMouse succeeds on mouse-down, and cleared on mouse-up; SetPoint
        /// ignores pointer input unless one of these flags is set.
        /// </summary>
        private bool hueMouseDown = false;
        private bool sampleMouseDown = false;
        /// <summary>
        /// While true, UpdateFromComponents redraws the visuals but does not write into
        /// SelectedColor; the slider's mouse-up clears the flag and writes the final color once.
        /// </summary>
        private bool isSliderDragging = false;

        /// <summary>
        /// Hue selector position in pixels from the top of HueMonitor, clamped by SetPoint to
        /// 0..HueMonitor.Height.
        /// </summary>
        private double byteColorFactor = 0;
        /// <summary>
        /// Saturation pointer in pixels, 0..ColorSample.Width; the right edge is full saturation.
        /// </summary>
        private double xPointAux = 0;
        /// <summary>
        /// Value pointer in pixels, 0..ColorSample.Height; the top edge is full value, because
        /// getBrush uses 1 - y/Height.
        /// </summary>
        private double yPointAux = 0;

        private byte _A = 0;
        private byte _R = 0;
        private byte _G = 0;
        private byte _B = 0;

        public event PropertyChangedEventHandler PropertyChanged;
        public ColorPicker()
        {
            InitializeComponent();

            // Starts the picker at full saturation, full value and hue 0.
            xPointAux = ColorSample.Width;
            yPointAux = 0;
            byteColorFactor = 0;
            this.BasicColorPicker.SelectedItemChanged += new SelectedItemChanged(Handle_ItemChanged);
            // _A is still 0 here, so this goes through the A setter; SelectedColor is null at this
            // point, so only the palette lookup can run.
            A = 255;
        }
        /// <summary>
        /// Palette callback. The brush must be a SolidColorBrush or the casts fail. The copy is
        /// written into SelectedColor only when CompareTo reports a difference, which avoids a
        /// redundant update.
        /// </summary>
        private void Handle_ItemChanged(Brush aux)
        {
            GPropBrush bAux;

            if (SelectedColor == null)
                return;
            bAux = new GPropBrush { SelectedBrush = new SolidColorBrush(((SolidColorBrush)aux).Color) };
            if (bAux.CompareTo(SelectedColor) != 0)
                SelectedColor.SetValue(bAux, "");
            SetColorComponents(((SolidColorBrush)aux).Color);
            UpdateVisuals(((SolidColorBrush)aux).Color);
        }
        #endregion
        #region PROPERTIES
        public GPropBrush SelectedColor
        {
            get => (GPropBrush)GetValue(SelectedColorProperty);
            set
            {
                bool changed;
                Color aux;
                GPropBrush bAux;

                // changed is computed before the new value is stored: true when the old solid
                // color differs from what the pointers produce, always true for a non-solid old
                // brush, and false when there was no old value.
                if (SelectedColor != null)
                    if (SelectedColor.SelectedBrush is SolidColorBrush)
                    {
                        aux = ((SolidColorBrush)SelectedColor.SelectedBrush).Color;
                        changed = !aux.Equals(getBrush());
                    }
                    else
                        changed = true;
                else
                    changed = false;

                SetValue(SelectedColorProperty, value);

                // value must be non-null, because SelectedColor now returns it and it is
                // dereferenced here. A non-solid or differing brush is replaced with a clone
                // holding the current ARGB components and with both dynamic flags cleared.
                if (changed || !(SelectedColor.SelectedBrush is SolidColorBrush))
                {
                    bAux = value.Clone() as GPropBrush;
                    bAux.IsDynamic = false;
                    bAux.IsFillDynamic = false;
                    bAux.SelectedBrush = new SolidColorBrush(Color.FromArgb((byte)A, (byte)R, (byte)G, (byte)B));
                    SelectedColor.SetValue(bAux, "");
                }

                // When the palette already has a selection, only a change notification is raised.
                // Otherwise the palette entry whose GetValue string equals the brush's string is
                // searched for, and FindIndex yields -1 when none matches.
                if (BasicColorPicker.BasicSelectedColor != null)
                    BasicColorPicker.SetChanged("SelectedColorIndex");
                else
                    this.BasicColorPicker.SelectedColorIndex = this.BasicColorPicker.Colors.ToList().FindIndex(oColor => oColor.GetValue(this, null).ToString().Equals(SelectedColor.SelectedBrush.ToString()));
                UpdateVisuals(((SolidColorBrush)SelectedColor.SelectedBrush).Color);
                SetChanged("SelectedColor");
            }
        }
        /// <summary>
        /// Color from the hue position and the point on the sample
        /// </summary>
        /// <returns>Color</returns>
        private Color getBrush()
        {
            double X; double Y; double val;

            // NaN positions are treated as hue 0.
            if (double.IsNaN(byteColorFactor))
                byteColorFactor = 0;
            // Example: with a 200 px square, the point (150, 50) on a 200-wide square gives
            // saturation 0.75 and value 0.75, and hue = byteColorFactor / height * 360 degrees.
            val = 1 - yPointAux / ColorSample.Height;
            Y = xPointAux / ColorSample.Width;
            X = byteColorFactor / (HueMonitor.Height) * 360;

            return ColorConverter2.ColorFromHsv((byte)A, X, Y, val);
        }
        /// <summary>
        /// Handles pointer moves on the square: moves the selector, then previews and copies the
        /// resulting color into the components without touching SelectedColor.
        /// </summary>
        private void ColorChanged()
        {
            Color aux;
            if (ColorSample == null)
                return; //too early 
            placeSelectors();
            aux = getBrush();

            SelectedColorView.Fill = new SolidColorBrush(aux);

            SetColorComponents(aux);
        }
        private void ColorChangedAux(Color color)
        {
            if (ColorSample == null)
                return; //too early 
            placeSelectors();
            SelectedColorView.Fill = new SolidColorBrush(color);
            SetColorComponents(color);
        }

        /// <summary>
        /// Both offsets use SampleSelector.Height, which centres the selector on the point.
        /// </summary>
        private void placeSelectors()
        {
            SampleSelector.SetValue(Canvas.LeftProperty, xPointAux - SampleSelector.Height / 2);
            SampleSelector.SetValue(Canvas.TopProperty, yPointAux - SampleSelector.Height / 2);
        }

        /// <summary>
        /// Handles hue-strip drags. Unlike getBrush, this passes the hue position scaled to 0..255
        /// to ColorFromHue; for example, 128 px on a 256 px strip gives 127.5. The result tints the
        /// square, and then the preview and components are refreshed from getBrush.
        /// </summary>
        private void renderByPercent()
        {
            Color coloraux; double aux;
            if (HueMonitor == null)
                return;
            aux = byteColorFactor / (HueMonitor.Height) * 255;
            coloraux = ColorConverter2.ColorFromHue((byte)A, aux);
            ColorSample.Fill = new SolidColorBrush(coloraux);
            HueSelector.SetValue(Canvas.TopProperty, byteColorFactor - HueSelector.Height / 2);

            coloraux = getBrush();
            SelectedColorView.Fill = new SolidColorBrush(coloraux);
            SetColorComponents(coloraux);
        }
        #endregion
        #region COLOR GEN  
        public double A_Percent
        {
            set
            {
                // Values above 100 leave A unchanged. For example, 50 gives 127.5, stored as 127,
                // which reads back as 50, and 100 gives 255.
                A = (byte)((value <= 100d) ? value * 255d / 100d : A);
                SetChanged("A_Percent");
            }
            // Example: A = 127 gives 49.8, which rounds to 50.
            get => Math.Round(A * 100d / 255d, 0, MidpointRounding.AwayFromZero);
        }
        public int A
        {
            set
            {
                // Values above 255 and unchanged values are ignored.
                if (value == _A || value > 255)
                    return;
                _A = (byte)value;
                SetChanged("A");
                SetChanged("A_Percent");
                // The true flag makes PropertyUpdate keep the square's hue fill and change only
                // its alpha.
                UpdateFromComponents(true);
            }
            get => _A;
        }
        public int R
        {
            set
            {
                if (value == _R || value > 255)
                    return;
                _R = (byte)value;
                SetChanged("R");
                UpdateFromComponents();
            }
            get => _R;
        }
        public int G
        {
            set
            {
                if (value == _G || value > 255)
                    return;
                _G = (byte)value;
                SetChanged("G");
                UpdateFromComponents();
            }
            get => _G;
        }
        public int B
        {
            set
            {
                if (value == _B || value > 255)
                    return;
                _B = (byte)value;
                SetChanged("B");
                UpdateFromComponents();
            }
            get => _B;
        }
        /// <summary>
        /// Rebuilds the color from the four components. SelectedColor is written only when no
        /// slider drag is in progress, and then the palette index is matched by comparing string
        /// forms.
        /// </summary>
        private void UpdateFromComponents(bool isTransparencyChange = false)
        {
            Color col = Color.FromArgb((byte)this.A, (byte)this.R, (byte)this.G, (byte)this.B);

            if (!isSliderDragging && SelectedColor != null)
                SelectedColor.SetValue(new GPropBrush { SelectedBrush = new SolidColorBrush(col) }, "");
            if (SelectedColor != null)
                UpdateVisuals(col, isTransparencyChange);
            if (this.BasicColorPicker != null)
            {
                if (this.BasicColorPicker.Colors != null)
                    this.BasicColorPicker.SelectedColorIndex = this.BasicColorPicker.Colors.ToList().FindIndex(oColor => oColor.GetValue(this, null).ToString().Equals(col.ToString()));
            }
        }
        /// <summary>
        /// Writes the backing fields directly so the setters and UpdateFromComponents are not
        /// re-entered, then raises all five notifications so bound sliders follow.
        /// </summary>
        private void SetColorComponents(Color a)
        {
            _A = a.A;
            _R = a.R;
            _G = a.G;
            _B = a.B;
            SetChanged("A");
            SetChanged("A_Percent");
            SetChanged("R");
            SetChanged("G");
            SetChanged("B");
        }
        /// <summary>
        /// When b is false, the square gets the pure hue color and the hue selector is moved. When
        /// b is true, the square keeps its RGB and takes its alpha from SelectedColorView, which
        /// UpdateVisuals has just set. The preview and components are left at the hue color;
        /// UpdateVisuals then overwrites them through ColorChangedAux.
        /// </summary>
        private void PropertyUpdate(Color a, bool b = false)
        {
            Color coloraux; double aux;
            if (HueMonitor == null)
                return;
            aux = byteColorFactor / (HueMonitor.Height) * 255;
            coloraux = ColorConverter2.ColorFromHue(a.A, aux);
            if (!b)
            {
                ColorSample.Fill = new SolidColorBrush(coloraux);
                HueSelector.SetValue(Canvas.TopProperty, byteColorFactor - HueSelector.Height / 2);
            }
            else
                ColorSample.Fill = new SolidColorBrush(Color.FromArgb(((SolidColorBrush)SelectedColorView.Fill).Color.A, ((SolidColorBrush)ColorSample.Fill).Color.R, ((SolidColorBrush)ColorSample.Fill).Color.G, ((SolidColorBrush)ColorSample.Fill).Color.B));
            SelectedColorView.Fill = new SolidColorBrush(coloraux);
            SetColorComponents(coloraux);
        }
        /// <summary>
        /// Raises nothing when there are no subscribers or the name is null or empty.
        /// </summary>
        public void SetChanged(string prop)
        {
            if (PropertyChanged == null || string.IsNullOrEmpty(prop))
                return;
            PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        #endregion

        #region EVENTS
        private void HueMonitor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The result of CaptureMouse becomes the drag flag, so a failed capture means moves
            // are ignored.
            hueMouseDown = HueMonitor.CaptureMouse();
            SetPoint(0, e.GetPosition((UIElement)sender).Y);
        }
        private void HueMonitor_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GPropBrush bAux;

            // Ending a drag commits the pointer color into SelectedColor, if one is set, and
            // selects the matching palette entry or -1.
            HueMonitor.ReleaseMouseCapture();
            hueMouseDown = false;
            bAux = new GPropBrush();
            bAux.SelectedBrush = new SolidColorBrush(getBrush());

            SelectedColor?.SetValue(bAux, "");
            this.BasicColorPicker.SelectedColorIndex = this.BasicColorPicker.Colors.ToList().FindIndex(oColor => oColor.GetValue(this, null).ToString().Equals(bAux.SelectedBrush.ToString()));
        }
        private void HueMonitor_MouseMove(object sender, MouseEventArgs e)
        {
            // No flag check is needed here, because SetPoint checks hueMouseDown itself.
            SetPoint(0, e.GetPosition((UIElement)sender).Y);
        }
        private void ColorSample_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            sampleMouseDown = ColorSample.CaptureMouse();
            Point point = e.GetPosition((UIElement)sender);
            SetPoint(point.X, point.Y);
        }
        private void ColorSample_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GPropBrush bAux;

            ColorSample.ReleaseMouseCapture();
            sampleMouseDown = false;
            bAux = new GPropBrush();
            bAux.SelectedBrush = new SolidColorBrush(getBrush());
            SelectedColor?.SetValue(bAux, "");
            this.BasicColorPicker.SelectedColorIndex = this.BasicColorPicker.Colors.ToList().FindIndex(oColor => oColor.GetValue(this, null).ToString().Equals(bAux.SelectedBrush.ToString()));
        }
        private void ColorSample_MouseMove(object sender, MouseEventArgs e)
        {
            if (sampleMouseDown == true)
            {
                Point point = e.GetPosition((UIElement)sender);
                SetPoint(point.X, point.Y);
            }
            else
                return;
        }
        private void Slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) => isSliderDragging = true;
        private void Slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isSliderDragging = false;
            // A release on the slider named ASlider counts as a transparency change. After the
            // flag is cleared, this call writes the final color into SelectedColor.
            UpdateFromComponents(((Slider)sender).Name?.Equals("ASlider") ?? false);
            // SelectedColor must be non-null here.
            this.BasicColorPicker.SelectedColorIndex = this.BasicColorPicker.Colors.ToList().FindIndex(oColor => oColor.GetValue(this, null).ToString().Equals(SelectedColor.SelectedBrush.ToString()));
        }
        #endregion
        #region PUBLIC METHODS
        /// <summary>
        /// Maps a color back to pointer positions. Example: value 0.75 on a 200 px square gives
        /// yPointAux = 50. The preview is filled before PropertyUpdate because that method reads
        /// its alpha. ColorChangedAux must run last so the preview and components end up holding
        /// color and not the pure hue.
        /// </summary>
        public void UpdateVisuals(Color color, bool isTransparencyChange = false)
        {
            if (HueMonitor == null)
                return;
            HsvColor aux = ColorConverter2.ToHsv(color);
            byteColorFactor = aux.GetHue() / 360d * HueMonitor.Height;
            yPointAux = -1 * (aux.Value - 1d) * ColorSample.Height;
            xPointAux = aux.GetSaturation() * ColorSample.Width;
            SelectedColorView.Fill = new SolidColorBrush(color);
            if (double.IsNaN(byteColorFactor))
                byteColorFactor = 0;
            PropertyUpdate(color, isTransparencyChange);
            ColorChangedAux(color);
        }
        private void SetPoint(double a, double b)
        {
            // The hue drag takes precedence, and it uses only the vertical coordinate b. Both
            // branches clamp the pointer to the control's bounds.
            if (hueMouseDown == true)
            {
                if (b < 0)
                    byteColorFactor = 0;
                else if (b > HueMonitor.Height)
                    byteColorFactor = HueMonitor.Height;
                else
                    byteColorFactor = b;
                renderByPercent();
            }
            else if (sampleMouseDown == true)
            {
                if (a < 0)
                    xPointAux = 0;
                else if (a > ColorSample.Width)
                    xPointAux = ColorSample.Width;
                else
                    xPointAux = a;
                if (b < 0)
                    yPointAux = 0;
                else if (b > ColorSample.Height)
                    yPointAux = ColorSample.Height;
                else
                    yPointAux = b;
                ColorChanged();
            }
        }
        /// <summary>
        /// Clears SelectedColor through SetValue, so the setter's logic does not run. It resets the
        /// fields to opaque black without raising PropertyChanged or redrawing.
        /// </summary>
        public void CleanControl()
        {
            SetValue(SelectedColorProperty, null);
            _A = 255;
            _R = 0;
            _G = 0;
            _B = 0;
            BasicColorPicker.CleanControl();
        }
        #endregion
    }
}
