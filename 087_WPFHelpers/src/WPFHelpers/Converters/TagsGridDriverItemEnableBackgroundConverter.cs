/*
 * Picks a grid item's background by comparing one '¨'-separated column with a list of allowed
 * values. The parameter must be a string array holding a column index and then a ';'-separated
 * list. A match gives White and no match gives LightGray. ConvertBack joins the value and
 * parameter with '¨'.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Kernel.Helpers;
namespace WPFHelpers.Converters
{
    public class TagsGridDriverItemEnableBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == null)
            {
                value = "";
            }
            // Without a usable array parameter, the result is the boolean true rather than a
            // brush.
            if (parameter == null) return true;
            string[] enable = parameter as string[];
            if (enable == null)
            {
                return true;
            }
            if (enable.Length >= 2)
            {
                if (int.TryParse(enable[0], out int ColIndex))
                {
                    string value_string = StringLine.GetElement(value.ToString(), ColIndex, '¨');
                    // Example: with the parameter {"2", "On;Auto"}, column text "Auto" gives White
                    // and "Off" gives LightGray.
                    string[] values = enable[1].Split(';');
                    for (int i = 0; i < values.Length; i++)
                    {
                        string val = values[i];
                        if (value_string == val)
                        {
                            return Brushes.White;
                        }
                    }
                    return Brushes.LightGray;
                }
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) value = "";
            if (parameter == null) return "";
            return $"{value.ToString()}¨{parameter?.ToString()}";
        }
    }
}
