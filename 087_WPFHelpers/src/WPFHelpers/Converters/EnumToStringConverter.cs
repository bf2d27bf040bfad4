/*
 * Passes a redundancy status's name to RedundancyHelper.Localize to get display text; ConvertBack
 * turns an integral or enum value back into StatusOfRedundancy through Enum.ToObject.
 */
using Kernel.Helpers;
using System;
using System.Windows.Data;

namespace WPFHelpers.Converters
{
    [ValueConversion(typeof(RedundancyHelper.StatusOfRedundancy), typeof(string))]
    public class EnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value throws before Localize is reached.
            return RedundancyHelper.Localize(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Enum.ToObject(typeof(RedundancyHelper.StatusOfRedundancy), value);
        }
    }
}
