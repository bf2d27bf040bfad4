/*
 * Maps a numeric view mode to a Visibility, so an element shows only for the modes that its
 * converter parameter names. Mode 0 is audit, 1 is table, 2 is history and 3 is CSV; the parameter
 * names one of them or a set joined with plus signs.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace WPFHelpers.Converters
{
    public class DataGridTypeConverter : ValueConverter
    {
        #region IValueConverter
        // **************************************************************************
        // Convert from model to view
        // MasterView=AUDIT
        // MasterView=TABLE
        // MasterView=HISTORY
        // MasterView=CSV
        // MasterView=AUDIT+TABLE+CSV
        // MasterView=AUDIT+TABLE+HISTORY
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility= Visibility.Collapsed;
            int mode;
            // The value goes through ToString, so both a boxed int and a string such as "2" work;
            // null or non-integer input leaves the result Collapsed.
            if (value!=null && int.TryParse(value.ToString(),out mode))
            {
                if (parameter != null)
                {
                    // Upper-casing makes the parameter case-insensitive, so "table+history"
                    // matches the same as "TABLE+HISTORY".
                    var p= parameter.ToString().ToUpper();
                    switch (p)
                    {
                        case "TABLE":
                            if (mode == 1) visibility = Visibility.Visible;
                            break;
                        case "CSV":
                            if (mode == 3) visibility = Visibility.Visible;
                            break;
                        case "HISTORY":
                            if (mode == 2) visibility = Visibility.Visible;
                            break;
                        case "AUDIT":
                            if (mode == 0) visibility = Visibility.Visible;
                            break;
                        case "TABLE+HISTORY":
                            if (mode == 1 || mode == 2) visibility = Visibility.Visible;
                            break;
                        case "AUDIT+TABLE+HISTORY":
                            // Example: mode 2 with "AUDIT+TABLE+HISTORY" gives Visible, while mode
                            // 3 with the same parameter stays Collapsed.
                            if (mode == 0 || mode == 1 || mode == 2) visibility = Visibility.Visible;
                            break;
                        case "AUDIT+TABLE+CSV":
                            if (mode == 0 || mode == 1 || mode == 3) visibility = Visibility.Visible;
                            break;
                        // Unknown parameter names, including combinations not listed here, leave
                        // the element Collapsed.
                        default:
                            break;
                    }
                }
            }
            return visibility;
        }

        // **************************************************************************
        // Convert view to model : Return DoNothing
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This converter is one-way, so changes coming back from the view are ignored.
            return Binding.DoNothing;
        }
        #endregion
    }
}
