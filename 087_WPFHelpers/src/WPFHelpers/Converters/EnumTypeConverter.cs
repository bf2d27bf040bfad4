/*
 * Returns every member of the bound value's enum type, e.g. to fill a selection list; ConvertBack
 * throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WPFHelpers.Converters
{
    public class EnumTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws; a non-enum value makes GetValues throw ArgumentException.
            return Enum.GetValues(value.GetType());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
