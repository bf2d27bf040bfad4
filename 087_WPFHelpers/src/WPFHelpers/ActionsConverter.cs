/*
 * Maps an Actions enum value to its integer for binding and maps an integer back to the matching
 * Actions value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Kernel.Helpers;

namespace WPFHelpers
{
    public class ActionsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
          object parameter, CultureInfo culture)
        {
            return (int)value;
        }

        public object ConvertBack(object value, Type targetType,
          object parameter, CultureInfo culture)
        {
            // Enum.ToObject turns an integral value such as 2 into the Actions value 2.
            return Enum.ToObject(typeof(Actions), value);
        }

    }
}
