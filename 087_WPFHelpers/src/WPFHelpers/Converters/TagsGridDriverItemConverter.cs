/*
 * Fetches one grid cell's text. The parameter must parse as an int column index, which is passed
 * with the value's text and the '¨' separator to StringLine.GetElement. ConvertBack joins the
 * value and parameter with '¨'.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WPFHelpers.Converters
{
    public class TagsGridDriverItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                value = "";
            }
            if (parameter == null) return "";
            // A non-numeric parameter such as "x" gives an empty string.
            if (int.TryParse(parameter.ToString(), out int colIndex))
            {
                return Kernel.Helpers.StringLine.GetElement(value.ToString(), colIndex, '¨');
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) value = "";
            if (parameter == null) return "";
            return $"{value.ToString()}¨{parameter?.ToString()}";
        }
    }
}
