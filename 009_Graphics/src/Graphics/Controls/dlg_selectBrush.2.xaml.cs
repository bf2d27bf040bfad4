/*
 * Builds a color from red, green, blue and alpha sliders and previews it as the background of
 * recColor. Callers set Brush to seed the sliders and read Brush back; clicking a swatch button
 * copies its color into the sliders and closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Controls
{
    public partial class dlg_selectBrush : Window
    {
        /// <summary>
        /// Holds the last solid brush taken from Brush or a swatch button, used only to copy its
        /// channels into the sliders.
        /// </summary>
        private SolidColorBrush get_brush;
        public dlg_selectBrush()
        {
            InitializeComponent();
            WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ChangeObjectColor();
        }


        public void ChangeObjectColor()
        {
            System.Windows.Media.Color clr = new();
            // Casting to byte drops any fraction, so a slider value of 127.9 gives channel 127.
            clr.R = (byte)RedSlider.Value;
            clr.G = (byte)GreenSlider.Value;
            clr.B = (byte)BlueSlider.Value;
            clr.A = (byte)AlphaSlider.Value;
            recColor.Background = new SolidColorBrush(clr);
        }
        public Brush Brush
        {
            get => recColor.Background;
            set
            {
                if (value != null)
                {
                    // Any other brush type leaves the sliders unchanged, and the preview is
                    // rebuilt from their current values.
                    if (value is SolidColorBrush)
                    {
                        get_brush = value as SolidColorBrush;
                        RedSlider.Value = get_brush.Color.R;
                        GreenSlider.Value = get_brush.Color.G;
                        BlueSlider.Value = get_brush.Color.B;
                        AlphaSlider.Value = get_brush.Color.A;

                    }

                }
                ChangeObjectColor();
            }
        }

        private void selectColor(object sender, RoutedEventArgs e)
        {
            get_brush = (sender as Button).Background as SolidColorBrush;

            RedSlider.Value = get_brush.Color.R;
            GreenSlider.Value = get_brush.Color.G;
            BlueSlider.Value = get_brush.Color.B;
            AlphaSlider.Value = get_brush.Color.A;
            ChangeObjectColor();
            Close();
        }
    }
}
