/*
 * Turns the bound value into a string, with null becoming "0". Both directions are then forwarded
 * to one shared ExponentialToDoubleConverter, with the target type and parameter unchanged.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;

namespace WPFHelpers.Converters
{
    public class DoubleTypeConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// One instance serves every call made through this converter.
        /// </summary>
        private ExponentialToDoubleConverter _exponentialConverter = new ExponentialToDoubleConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null becomes "0", so the inner converter always receives a string. A boxed double is
            // formatted with the current culture by ToString.
            string valueString = (value == null) ? "0" : value.ToString();
            // The binding's culture argument is replaced by the current thread culture.
            return _exponentialConverter.Convert(valueString, targetType, parameter, System.Threading.Thread.CurrentThread.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string valueString = (value == null) ? "0" : value.ToString();
            // ConvertBack uses the same null-to-"0" rule before delegating.
            return _exponentialConverter.ConvertBack(valueString, targetType, parameter, System.Threading.Thread.CurrentThread.CurrentCulture);
        }
    }
}
