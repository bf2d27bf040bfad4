/*
 * Decides whether a grid item is enabled by comparing one '¨'-separated column with a list of
 * allowed values. It uses the same parameter layout as the background converter: a string array of
 * a column index, then ';'-separated values. ConvertBack joins the value and parameter with '¨'.
 */
using Kernel.Helpers;
using System;
using System.Globalization;
using System.Windows.Data;

namespace WPFHelpers.Converters
{
    public class TagsGridDriverItemEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == null)
            {
                value = "";
            }
            if (parameter == null) return true;
            string[] enable = parameter as string[];
            if(enable == null)
            {
                return true;
            }
            // An array shorter than two entries, or an index that does not parse, leaves the item
            // enabled.
            if(enable.Length >= 2)
            {
                if(int.TryParse(enable[0], out int ColIndex))
                {
                    string value_string = StringLine.GetElement(value.ToString(),ColIndex,'¨');
                    string[] values = enable[1].Split(';');
                    for(int i = 0; i < values.Length; i++)
                    {
                        string val = values[i];
                        // The comparison is ordinal and case-sensitive, so "on" does not match
                        // "On".
                        if(value_string == val)
                        {
                            return true;
                        }
                    }
                    return false;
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
