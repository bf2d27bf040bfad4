/*
 * Returns the bound value unchanged unless the parameter parses as an integer. In that case the
 * value goes to ExponentialToDoubleConverter with that integer as the parameter, and the result's
 * string form is returned.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;

namespace WPFHelpers.Converters
{
    public class DataPointFloatConverter : System.Windows.Data.IValueConverter
    {        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int roundDigit = 0;

            if (parameter != null && int.TryParse(parameter.ToString(), out roundDigit))
            {
                // The binding's culture argument is ignored here; the current thread culture is
                // passed on instead.
                value = new ExponentialToDoubleConverter().Convert(value, typeof(double), roundDigit, System.Threading.Thread.CurrentThread.CurrentCulture).ToString();
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns null, so nothing meaningful flows back to the source.
            return null;
        }
    }
}
