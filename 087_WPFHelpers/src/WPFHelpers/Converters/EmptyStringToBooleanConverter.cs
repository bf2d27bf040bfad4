/*
 * WPF converter that yields false for a null or empty string and true for any other string;
 * converting back always gives null.
 */
using System;
using System.Windows.Data;

namespace WPFHelpers.Converters
{
    public class EmptyStringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws InvalidCastException when a non-string value is bound.
            if (string.IsNullOrEmpty((string)value))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
