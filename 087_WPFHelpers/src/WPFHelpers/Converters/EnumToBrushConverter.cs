/*
 * Maps a redundancy status to a brush by comparing the value's text with member names: Idle gives
 * red, MonitoringActive orange, Synchronized yellow, and anything else, including unmatched text,
 * green. ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace WPFHelpers.Converters
{
    [ValueConversion(typeof(Kernel.Helpers.RedundancyHelper.StatusOfRedundancy), typeof(Brush))]
    public class EnumToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Kernel.Helpers.RedundancyHelper.StatusOfRedundancy color = Kernel.Helpers.RedundancyHelper.StatusOfRedundancy.Idle;
            // Matching is by ToString, so a string holding the member name matches just like the
            // enum value; a null value throws NullReferenceException.
            if (color.ToString() == value.ToString()) return System.Windows.Media.Brushes.Red;
            color = Kernel.Helpers.RedundancyHelper.StatusOfRedundancy.MonitoringActive;
            if (color.ToString() == value.ToString()) return System.Windows.Media.Brushes.Orange;
            color = Kernel.Helpers.RedundancyHelper.StatusOfRedundancy.Synchronized;
            if (color.ToString() == value.ToString()) return System.Windows.Media.Brushes.Yellow;
            return System.Windows.Media.Brushes.Green;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
