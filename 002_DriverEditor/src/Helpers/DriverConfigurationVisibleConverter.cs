/*
 * Maps a bound value to a WPF Visibility for use in bindings. The result is Visible only when the
 * value's string form is in the List<string> passed as the converter parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
namespace DriverEditor.Helpers {
    public class DriverConfigurationVisibleConverter : System.Windows.Data.IValueConverter {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            List<string> allowed = parameter as List<string>;
            // A null value, or a parameter that is not a List<string>, gives Collapsed.
            if (value == null || allowed == null) {
                return Visibility.Collapsed;
            }
            return allowed.Contains(value.ToString()) ? Visibility.Visible : Visibility.Collapsed;
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Always returns Visible.
            return Visibility.Visible;
        }
    }
}
