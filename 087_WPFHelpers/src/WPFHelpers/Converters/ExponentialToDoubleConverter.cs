/*
 * Converts between numbers and fixed-point text. Convert parses the value and formats it with a
 * decimal count taken from the parameter or from ProjectSettingsHandler.Decimals. ConvertBack
 * rewrites the decimal separator to the current culture's one before parsing to double.
 * getDecimalCount estimates how many fractional digits a double shows, capped at 14.
 */
using ConfigSuite.ProjectSettings;
using System;
using System.Globalization;
using System.Windows.Data;

namespace WPFHelpers.Converters
{
    public class ExponentialToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double valueDouble;
            int decimals;

            if (value == null)
                return 0;

            // Text that does not parse as a number under the current culture is returned
            // unchanged.
            if (!double.TryParse(value.ToString(), out valueDouble))
                return value;

            decimals = (parameter != null ? int.Parse(parameter.ToString()) : ProjectSettingsHandler.Decimals);

            // Fixed-point format drops exponent notation, e.g. 1.5E-05 with 6 decimals gives
            // 0.000015 in the current culture's separator.
            return string.Format("{0:f" + decimals.ToString() + "}", valueDouble).ToLower();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double doubleValue;
            string stringValue;

            if (value == null)
                return 0;

            stringValue = value.ToString();

            // Either separator the user types is turned into the culture's one, so 1.5 and 1,5
            // both parse as one and a half.
            if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
            {
                if (stringValue.Contains("."))
                    stringValue = stringValue.Replace(".", ",");
            }
            else
            {
                if (stringValue.Contains(","))
                    stringValue = stringValue.Replace(",", ".");
            }

            if (!double.TryParse(stringValue, out doubleValue))
                return value;
            else
                return System.Convert.ToDouble(doubleValue);
        }

        public static int getDecimalCount(double? doubleValue, CultureInfo culture)
        {
            if (!doubleValue.HasValue)
                return 0;

            int decimalCount = 0;
            string decimals = "";

            //extracts decimal part
            if (doubleValue.ToString().Contains(culture.NumberFormat.NumberDecimalSeparator))
            {
                decimals = (doubleValue.ToString().Split(culture.NumberFormat.NumberDecimalSeparator[0]))[1];
                if (decimals.ToUpper().Contains("E"))
                {
                    // In exponent form, the integer digits and mantissa digits are joined: 1.5E-05
                    // splits into 1 and 5E-05, giving 15, so the count is 2.
                    decimals = Math.Abs(long.Parse((doubleValue.ToString().Split(culture.NumberFormat.NumberDecimalSeparator[0]))[0] + ((decimals.ToUpper()).Split('E'))[0])).ToString();
                }
                else
                {
                    // Parsing as long drops leading zeros: 0.05 leaves 05, which becomes 5, so the
                    // count is 1.
                    decimals = long.Parse(decimals).ToString();
                }
            }
            // decimalCount stays 0; a value with no separator, like 3, leaves decimals empty and
            // returns 0.
            return Math.Min(decimals.Length + decimalCount, 14);
        }
    }
}
