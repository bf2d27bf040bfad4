/*
 * Returns Visible only when the bound value parses as the integer 3, and Hidden otherwise. The
 * parameter is ignored. For code 3 the result matches the "HISTORY" mode of
 * DataGridColumnTypeConverter.
 */
using System;
using System.Windows;

namespace WPFHelpers.Converters
{
    public class DatagridColumnTypeVisibilityConverter : ValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility returnValue = Visibility.Hidden;

            if (value != null && int.TryParse(value.ToString(), out int t))
            {
                if (t == 3)
                {
                    returnValue = Visibility.Visible;
                }
            }

            return returnValue;
        }
                
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing leaves the source untouched.
            return System.Windows.Data.Binding.DoNothing;
        }
    }
}
