/*
 * Implements a color picker control that holds one ARGB color in four byte fields and mirrors it
 * across three views: a vertical hue strip (HueMonitor), a two-axis sample area (ColorSample) and
 * a palette list (BasicColorPicker). Mouse drags move position fields (_Y for hue, desiredWidth
 * and _X for saturation and value), and GetHueColor turns these into a color through HsvConverter.
 * Releasing the mouse pushes that color into the bound SelectedColor brush and re-selects the
 * matching palette entry. UpdateVisuals runs the other way, converting a color to HSV and
 * recomputing the positions. Writes to A, R, G or B go through UpdateColor, while AColor refreshes
 * the fields and raises PropertyChanged without re-entering that path.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;


namespace Graphics.Objects.Properties.BrushControl
{
    /// <summary>
    /// Interaction logic for ColorPicker.xaml
    /// </summary>
    public partial class ColorPicker : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set while the hue strip holds mouse capture; it selects the hue branch in
        /// SetSampleSelector.
        /// </summary>
        private bool shouldDrag;

        /// <summary>
        /// Set while the sample area holds mouse capture; it selects the saturation/value branch in
        /// SetSampleSelector.
        /// </summary>
        private bool shouldDragLensHorizontal;

        /// <summary>
        /// Horizontal marker position in the sample area, from 0 to ColorSample.Width; GetHueColor
        /// reads it as saturation desiredWidth / Width.
        /// </summary>
        private double desiredWidth;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Vertical hue position on the strip, from 0 to HueMonitor.Height; it maps linearly to a
        /// hue of 0..360 degrees.
        /// </summary>
        private double _Y;

        /// <summary>
        /// Despite its name, this is the vertical marker position in the sample area, from 0 to
        /// ColorSample.Height; 0 means value 1 and the full height means value 0.
        /// </summary>
        private double _X;

        /// <summary>
        /// While true, A/R/G/B changes update only the visuals; the color is committed to
        /// SelectedColor on slider release.
        /// </summary>
        private bool isSliderDragging;

        public static readonly DependencyProperty OpacityVisibilityProperty =
            DependencyProperty.Register("OpacityVisibility", typeof(System.Windows.Visibility), typeof(ColorPicker), new PropertyMetadata());

        public static readonly DependencyProperty AddTransparentProperty =
            DependencyProperty.Register("AddTransparent", typeof(bool), typeof(ColorPicker), new PropertyMetadata());


        /// <summary>
        /// Backing bytes for the current color; AColor and CleanControl write these directly,
        /// skipping the property setters.
        /// </summary>
        private byte _AVal;

        private byte _RVal;

        private byte _GVal;

        private byte _BVal;

        public double A_Percent
        {
            get
            {
                // Rounds half away from zero, e.g. A = 128 gives 50.196 → 50.
                return Math.Round(A * 100d / 255d, 0, MidpointRounding.AwayFromZero);
            }
            set
            {
                // A value above 100 leaves A unchanged. Percent maps to 0..255 by truncation,
                // e.g. 50 gives (byte)127.5 = 127 and 100 gives 255.
                if (value <= 100)
                {
                    A = (byte)((value * 255) / 100);
                }

                SetChanged("A_Percent");
            }
        }

        public int A
        {
            set
            {
                // Only values above 255 are rejected; an unchanged value raises nothing and skips
                // UpdateColor.
                if (value != _AVal)
                {
                    if (value <= 255)
                    {
                        _AVal = (byte)value;
                    }
                    else
                    {
                        return;
                    }

                    SetChanged("A");
                    SetChanged("A_Percent");
                    // Passing true makes UpdateHue keep the sample area's hue and change only its
                    // alpha.
                    UpdateColor(true);
                }
            }
            get
            {
                return _AVal;
            }
        }

        public int R
        {
            set
            {
                if (value != _RVal)
                {
                    if (value <= 255)
                    {
                        _RVal = (byte)value;
                    }
                    else
                    {
                        return;
                    }
                    SetChanged("R");
                    // Color channel changes pass false, so the hue strip and the sample fill are
                    // recalculated.
                    UpdateColor(false);
                }
            }
            get
            {
                return _RVal;
            }
        }

        public int G
        {
            set
            {
                if (value != _GVal)
                {
                    if (value <= 255)
                    {
                        _GVal = (byte)value;
                    }
                    else
                    {
                        return;
                    }
                    SetChanged("G");
                    UpdateColor(false);
                }
            }
            get
            {
                return _GVal;
            }
        }

        public int B
        {
            set
            {
                if (value != _BVal)
                {
                    if (value <= 255)
                    {
                        _BVal = (byte)value;
                    }
                    else
                    {
                        return;
                    }
                    SetChanged("B");
                    UpdateColor(false);
                }
            }
            get
            {
                return _BVal;
            }
        }


        public ColorPicker()
        {
            InitializeComponent();
            // Starts the saturation marker at the right edge (full saturation); _X = 0 and _Y = 0
            // give value 1 and hue 0.
            desiredWidth = ColorSample.Width;
            _X = 0;
            _Y = 0;
            this.BasicColorPicker.SelectedItemChanged += new SelectedItemChanged(BasicColorPicker_SelectedItemChanged);
            // _AVal starts at 0, so this assignment differs and runs UpdateColor(true); with no
            // SelectedColor yet, only the palette index lookup does anything.
            A = 255;
        }

        /// <summary>
        /// Handles a palette pick; the cast assumes the palette supplies SolidColorBrush instances.
        /// </summary>
        private void BasicColorPicker_SelectedItemChanged(System.Windows.Media.Brush brush)
        {
            // No target brush means nothing is written and the fields and visuals are left as they
            // are.
            if (SelectedColor == null)
            {
                return;
            }

            GPropBrush prop = new GPropBrush()
            {
                SelectedBrush = new SolidColorBrush(((SolidColorBrush)brush).Color),
            };

            // Writes back only when the picked brush compares as different, which avoids a
            // redundant SetValue on the target.
            if (prop.CompareTo(SelectedColor) != 0)
            {
                SelectedColor.SetValue(prop, "");
            }

            // Loads the fields first without triggering UpdateColor, then UpdateVisuals moves the
            // markers to the picked color.
            AColor(((SolidColorBrush)brush).Color);

            UpdateVisuals(((SolidColorBrush)brush).Color, false);
        }

        public System.Windows.Visibility OpacityVisibility
        {
            get { return (System.Windows.Visibility)GetValue(OpacityVisibilityProperty); }
            set { SetValue(OpacityVisibilityProperty, value); }
        }

        public bool AddTransparent
        {
            get { return (bool)GetValue(AddTransparentProperty); }
            set { SetValue(AddTransparentProperty, value); }
        }

        /// <summary>
        /// Copies a color into the backing fields and raises change notifications for all five
        /// bound properties, without calling UpdateColor.
        /// </summary>
        private void AColor(Color tempColor)
        {
            _AVal = tempColor.A;
            _RVal = tempColor.R;
            _GVal = tempColor.G;
            _BVal = tempColor.B;

            SetChanged("A");
            SetChanged("A_Percent");
            SetChanged("R");
            SetChanged("G");
            SetChanged("B");
        }

        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // shouldDrag is true only if capture succeeded; if it failed, SetSampleSelector finds
            // neither flag set and does nothing.
            shouldDrag = HueMonitor.CaptureMouse();

            var mousePos = e.GetPosition(sender as Rectangle);
            // x is passed as 0 because the hue branch of SetSampleSelector reads only y.
            SetSampleSelector(0, mousePos.Y);
        }

        private void Rectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HueMonitor.ReleaseMouseCapture();
            shouldDrag = false;
            GPropBrush prop = new GPropBrush();

            // The color is rebuilt from the marker positions with the current alpha, not from the
            // R/G/B fields.
            prop.SelectedBrush = new SolidColorBrush(GetHueColor());

            if (SelectedColor != null)
            { 
                SelectedColor.SetValue(prop, "");
            }

            // Palette entries are matched by string form; SolidColorBrush and Color both print as
            // #AARRGGBB, so only an exact ARGB match is found, otherwise the index becomes -1.
            this.BasicColorPicker.SelectedColorIndex = this.BasicColorPicker.Colors.ToList().FindIndex(oColor => oColor.GetValue(this, null).ToString().Equals(prop.SelectedBrush.ToString()));
        }

        private void Rectangle_MouseMove(object sender, MouseEventArgs e)
        {
            if (shouldDrag)
            {
                var mousePos = e.GetPosition(sender as Rectangle);
                SetSampleSelector(0, mousePos.Y);
            }
        }

        private void Rectangle_MouseLeftButtonDown2(object sender, MouseButtonEventArgs e)
        {

            // Capture success gates dragging in the same way as on the hue strip.
            shouldDragLensHorizontal = ColorSample.CaptureMouse();

            var mousePos = e.GetPosition(sender as Rectangle);
            // Both coordinates count here: x sets saturation and y sets value.
            SetSampleSelector(mousePos.X, mousePos.Y);
        }

        /// <summary>
        /// Mirrors the hue strip release: it commits the marker color to SelectedColor and re-syncs
        /// the palette selection.
        /// </summary>
        private void Rectangle_MouseLeftButtonUp2(object sender, MouseButtonEventArgs e)
        {
            ColorSample.ReleaseMouseCapture();
            shouldDragLensHorizontal = false;

            GPropBrush prop = new GPropBrush();

            prop.SelectedBrush = new SolidColorBrush(GetHueColor());

            if (SelectedColor != null)
            {
                SelectedColor.SetValue(prop, "");
            }

            this.BasicColorPicker.SelectedColorIndex = this.BasicColorPicker.Colors.ToList().FindIndex(oColor => oColor.GetValue(this, null).ToString().Equals(prop.SelectedBrush.ToString()));
        }


        private void Rectangle_MouseMove2(object sender, MouseEventArgs e)
        {
            if (shouldDragLensHorizontal)
            {
                var mousePos = e.GetPosition(sender as Rectangle);
                SetSampleSelector(mousePos.X, mousePos.Y);
            }
        }

        #region Updating Visual

        /// <summary>
        /// This logic runs only when the property is assigned through this wrapper; calls to
        /// SetValue on SelectedColorProperty, as in CleanControl, skip it.
        /// </summary>
        public GPropBrush SelectedColor
        {
            get { return (GPropBrush)GetValue(SelectedColorProperty); }
            set
            {
                bool isChanged = false;

                if (SelectedColor != null)
                {
                    isChanged = true;

                    if (SelectedColor.SelectedBrush is SolidColorBrush)
                    {
                        Color oldColor = ((SolidColorBrush)SelectedColor.SelectedBrush).Color;

                        isChanged = !oldColor.Equals(GetHueColor().ToString());
                    }
                }

                // The new brush is stored first, so each read of SelectedColor below sees the new
                // value.
                SetValue(SelectedColorProperty, value);

                // A non-solid incoming brush is replaced in place by a solid copy built from the
                // current A/R/G/B fields, with both dynamic flags cleared.
                if (isChanged || !(SelectedColor.SelectedBrush is SolidColorBrush))
                {
                    GPropBrush prop = value.Clone() as GPropBrush;

                    prop.IsDynamic = false;
                    prop.IsFillDynamic = false;
                    prop.SelectedBrush = new SolidColorBrush(Color.FromArgb((byte)A, (byte)R, (byte)G, (byte)B));

                    SelectedColor.SetValue(prop, "");
                }

                // If the palette already has a selection, it is only told to re-evaluate its
                // index; otherwise the index is searched by string match.
                if (this.BasicColorPicker.BasicSelectedColor != null)
                {
                    this.BasicColorPicker.SetChanged("SelectedColorIndex");
                }
                else
                {
                    this.BasicColorPicker.SelectedColorIndex = this.BasicColorPicker.Colors.ToList().FindIndex(oColor => oColor.GetValue(this, null).ToString().Equals(SelectedColor.SelectedBrush.ToString()));
                }

                // This cast relies on the brush being solid at this point, which the replacement
                // above ensures for incoming non-solid brushes.
                UpdateVisuals(((SolidColorBrush)SelectedColor.SelectedBrush).Color, false);

                SetChanged("SelectedColor");
            }
        }

        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(GPropBrush), typeof(ColorPicker));

        /// <summary>
        /// Converts the marker positions to HSV, e.g. strip height 200 with _Y = 50 gives h = 90; a
        /// 100×100 sample with _X = 25 and desiredWidth = 50 gives v = 0.75 and s = 0.5.
        /// </summary>
        private Color GetHueColor()
        {
            // A NaN hue position is reset to the top of the strip (hue 0).
            if (double.IsNaN(_Y))
            {
                _Y = 0;
            }

            double v = 1 - (_X / ColorSample.Height);
            double s = desiredWidth / ColorSample.Width;
            double h = _Y / HueMonitor.Height * 360;

            return ColorConverter2.HsvConverter.FromHsv((byte)A, h, s, v);
        }

        private void MoveHueSelector()
        {
            // Offsets by half the selector's height so that the selector is centered on _Y.
            HueSelector.SetValue(Canvas.TopProperty, _Y - (HueSelector.Height / 2));
        }

        private void UpdateSample()
        {
            if (ColorSample == null)
            {
                return;
            }

            // Both offsets use SampleSelector.Height, so the marker is centered on (desiredWidth,
            // _X) only if it is square.
            SampleSelector.SetValue(Canvas.LeftProperty, desiredWidth - (SampleSelector.Height / 2));
            SampleSelector.SetValue(Canvas.TopProperty, _X - (SampleSelector.Height / 2));

            var sColor = GetHueColor();

            SelectedColorView.Fill = new SolidColorBrush(sColor);

            // Updates only the fields and preview; SelectedColor is written later by the mouse-up
            // handler.
            AColor(sColor);
        }

        /// <summary>
        /// Overload used by UpdateVisuals: it positions the sample marker and shows the given color
        /// instead of recomputing it from the markers.
        /// </summary>
        private void UpdateColor(System.Windows.Media.Color tempColor)
        {
            if (ColorSample == null)
            {
                return;
            }

            SampleSelector.SetValue(Canvas.LeftProperty, desiredWidth - (SampleSelector.Height / 2));
            SampleSelector.SetValue(Canvas.TopProperty, _X - (SampleSelector.Height / 2));

            SelectedColorView.Fill = new SolidColorBrush(tempColor);

            AColor(tempColor);

        }

        /// <summary>
        /// Silently ignores a null or empty property name.
        /// </summary>
        public void SetChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                if (!string.IsNullOrEmpty(prop))
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(prop));
                }
            }
        }

        /// <summary>
        /// Central path for slider and property edits: commit to SelectedColor unless a slider drag
        /// is in progress, redraw, then re-sync the palette selection.
        /// </summary>
        private void UpdateColor(bool isTransparencyChange = false)
        {
            Color color = Color.FromArgb((byte)A, (byte)R, (byte)G, (byte)B);

            if (!isSliderDragging && SelectedColor != null)
            {
                SelectedColor.SetValue(new GPropBrush() { SelectedBrush = new SolidColorBrush(color) }, "");
            }

            if (SelectedColor != null)
            {
                UpdateVisuals(color, isTransparencyChange);
            }

            if (this.BasicColorPicker != null && this.BasicColorPicker.Colors != null)
            {
                // A color with no exact palette match sets the index to -1.
                this.BasicColorPicker.SelectedColorIndex = this.BasicColorPicker.Colors.ToList().FindIndex(oColor => oColor.GetValue(this, null).ToString().Equals(color.ToString()));
            }
        }

        /// <summary>
        /// Returns early when the template parts are not built yet (HueMonitor null).
        /// </summary>
        public void UpdateVisuals(Color color, bool isTransparencyChange = false)
        {
            if (HueMonitor == null)
            {
                return;
            }

            HsvValue zs = ColorConverter2.HsvConverter.ToHsv(color);

            // Inverts GetHueColor, e.g. hue 90 on a 200-high strip gives _Y = 50.
            _Y = zs.GetHue() / 360d * HueMonitor.Height;

            // Equivalent to (1 - value) × height, e.g. value 0.75 on a height of 100 gives _X =
            // 25.
            _X = -1d * (zs.Value - 1d) * ColorSample.Height;

            desiredWidth = zs.GetSaturation() * ColorSample.Width;

            SelectedColorView.Fill = new SolidColorBrush(color);

            if (double.IsNaN(_Y))
            {
                _Y = 0;
            }

            // Order matters: UpdateHue stores the pure hue color in the fields, and
            // UpdateColor(color) then overwrites them with the real color.
            UpdateHue(color, isTransparencyChange);

            UpdateColor(color);
        }

        /// <summary>
        /// The coordinates are clamped to the control's bounds, e.g. y = 250 on a 200-high strip
        /// gives 200 and y = -5 gives 0; with neither drag flag set, nothing happens.
        /// </summary>
        private void SetSampleSelector(double x, double y)
        {
            if (shouldDrag)
            {
                if (y < 0)
                {
                    _Y = 0;
                }
                else if (y > HueMonitor.Height)
                {
                    _Y = HueMonitor.Height;
                }
                else
                {
                    _Y = y;
                }

                // Repaints the sample area for the new hue and recomputes the selected color.
                UpdateLuminosity();
            }
            else if (shouldDragLensHorizontal)
            {
                if (x < 0)
                {
                    desiredWidth = 0;
                }
                else if (x > ColorSample.Width)
                {
                    desiredWidth = ColorSample.Width;
                }
                else
                {
                    desiredWidth = x;
                }

                // Vertical movement in the sample area sets _X, which GetHueColor reads as value.
                if (y < 0)
                {
                    _X = 0;
                }
                else if (y > ColorSample.Height)
                {
                    _X = ColorSample.Height;
                }
                else
                {
                    _X = y;
                }

                UpdateSample();
            }
        }

        /// <summary>
        /// Called while dragging the hue strip: it repaints the sample area in the pure hue with
        /// the current alpha and rebuilds the selected color from all three markers.
        /// </summary>
        private void UpdateLuminosity()
        {
            if (HueMonitor == null)
            {
                return;
            }

            Color hit = Colors.Black;

            var hm = HueMonitor as Rectangle;

            // Scales the strip position to the 0..255 range passed to HueToColor, e.g. _Y = 100 of
            // 200 gives 127.5.
            double zoom = _Y / hm.Height * 255;

            hit = ColorConverter2.HsvConverter.HueToColor((byte)A, zoom);

            ColorSample.Fill = new SolidColorBrush(hit);

            MoveHueSelector();

            var sColor = GetHueColor();

            SelectedColorView.Fill = new SolidColorBrush(sColor);

            AColor(sColor);
        }

        /// <summary>
        /// Repaints the sample area for the hue in _Y; for an alpha-only change it keeps the
        /// sample's RGB and swaps in the alpha already shown in SelectedColorView.
        /// </summary>
        private void UpdateHue(Color color, bool isTransparencyChange = false)
        {
            if (HueMonitor == null)
            {
                return;
            }

            double zoom = _Y / HueMonitor.Height * 255;

            Color hit = ColorConverter2.HsvConverter.HueToColor(color.A, zoom);

            if (isTransparencyChange)
            {
                // Assumes the sample area is filled with a SolidColorBrush, which the other branch
                // and UpdateLuminosity always assign.
                Color sampleColor = ((SolidColorBrush)ColorSample.Fill).Color;

                ColorSample.Fill = new SolidColorBrush(Color.FromArgb(((SolidColorBrush)SelectedColorView.Fill).Color.A, sampleColor.R, sampleColor.G, sampleColor.B));
            }
            else
            {
                ColorSample.Fill = new SolidColorBrush(hit);

                MoveHueSelector();
            }

            // Preview and fields receive the pure hue color here; UpdateVisuals overwrites both
            // right after with the actual color.
            SelectedColorView.Fill = new SolidColorBrush(hit);

            AColor(hit);
        }

        #endregion

        /// <summary>
        /// Resets to opaque black without raising PropertyChanged or calling UpdateColor; marker
        /// positions are left unchanged.
        /// </summary>
        public void CleanControl() 
        {
            // Setting the dependency property directly bypasses the SelectedColor setter, so no
            // write-back or redraw occurs.
            SetValue(SelectedColorProperty, null);
            _AVal = 255;
            _RVal = 0;
            _GVal = 0;
            _BVal = 0;
            this.BasicColorPicker.CleanControl();
        }

        /// <summary>
        /// Preview events fire before the slider moves, so the flag is set before any bound A/R/G/B
        /// change reaches UpdateColor.
        /// </summary>
        private void Slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isSliderDragging = true;
        }


        private void Slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isSliderDragging = false;

            var slider = sender as Slider;

            // Commits the final slider value; the slider named ASlider counts as a transparency
            // change, so the hue strip stays where it is.
            this.UpdateColor(slider.Name != null && slider.Name.Equals("ASlider"));

            if (SelectedColor != null)
            {
                // Re-syncs the palette selection against the brush that was just committed.
                this.BasicColorPicker.SelectedColorIndex = this.BasicColorPicker.Colors.ToList().FindIndex(oColor => oColor.GetValue(this, null).ToString().Equals(SelectedColor.SelectedBrush.ToString()));
            }
        }
    }
}
