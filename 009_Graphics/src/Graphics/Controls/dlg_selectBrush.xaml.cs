/*
 * A WPF dialog that builds a color from red, green, blue and alpha sliders and shows it as the
 * background of recColor. Setting Brush loads a solid brush's channels into the sliders, and
 * reading Brush returns the preview background. Clicking a color button copies that button's color
 * and closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers;

namespace Graphics.Controls
{
    public partial class dlg_selectBrush : Window
    {
        private SolidColorBrush selectedBrush;
        public dlg_selectBrush()
        {
            InitializeComponent();
            ConfigurationHelper.SetWindowImage(this, "Suite");
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ChangeObjectColor();
        }
        public void ChangeObjectColor()
        {
            Color color = new();
            // Each slider value is cast to byte, dropping any fraction, so 127.9 becomes 127.
            color.R = (byte)RedSlider.Value;
            color.G = (byte)GreenSlider.Value;
            color.B = (byte)BlueSlider.Value;
            color.A = (byte)AlphaSlider.Value;
            recColor.Background = new SolidColorBrush(color);
        }

        public Brush Brush
        {
            get { return recColor.Background; }
            set
            {
                // A null or non-solid brush leaves the sliders as they are, but the preview is
                // still rebuilt from their current values.
                if (value != null)
                {
                    if (value is SolidColorBrush)
                    {
                        selectedBrush = value as SolidColorBrush;
                        RedSlider.Value = selectedBrush.Color.R;
                        GreenSlider.Value = selectedBrush.Color.G;
                        BlueSlider.Value = selectedBrush.Color.B;
                        AlphaSlider.Value = selectedBrush.Color.A;
                    }
                }
                ChangeObjectColor();
            }
        }
        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            // Expects sender to be a Button whose background is a SolidColorBrush.
            SolidColorBrush brush = (sender as Button).Background as SolidColorBrush;
            RedSlider.Value = brush.Color.R;
            GreenSlider.Value = brush.Color.G;
            BlueSlider.Value = brush.Color.B;
            AlphaSlider.Value = brush.Color.A;
            ChangeObjectColor();
            Close();
        }
    }
}
