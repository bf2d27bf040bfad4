/*
 * Makes a half-transparent copy of a Brush in Convert and a fully opaque copy in ConvertBack. Any
 * value that is not a Brush becomes null through the as cast.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;


namespace WPFHelpers.Converters
{
    public class DisabledBrushConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var brush = value as Brush;
            if (brush != null)
            {
                // Clone gives a modifiable copy, even of a frozen brush, so the shared source
                // brush keeps its own opacity.
                brush = brush.Clone();
                brush.Opacity = 0.5;
            }
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var brush = value as Brush;
            if (brush != null)
            {
                brush = brush.Clone();
                // ConvertBack sets opacity to 1 rather than restoring the brush's earlier value.
                brush.Opacity = 1;
            }
            return brush;
        }
    }
}
