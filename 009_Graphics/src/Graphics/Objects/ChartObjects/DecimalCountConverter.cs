using System;
using System.Windows.Data;
using Kernel.Helpers;

namespace Graphics.Objects.ChartObjects
{
    /// <summary>
    /// Value converter to change precision of decimal number.
    /// </summary>
    public class DecimalCountConverter : IValueConverter
    {
        /// <summary>
        /// Desired precision.
        /// </summary>
        public int DecimalCount;

        /// <summary>
        /// The conversion to value of specified precision.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Math.Round accepts only 0 to 15 digits, so the value is clamped first. The clamped
            // value is written back to the field.
            DecimalCount = DecimalCount < 0 ? 0 : DecimalCount;
            DecimalCount = DecimalCount > 15 ? 15 : DecimalCount;

            if (value == null)
                return value;

            // Parsing and formatting use the current thread culture, not the culture argument.
            // Text that fails to parse is returned with its dots already replaced by the culture's decimal separator.
            var converted = value.ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            try
            {
                double d = 0;
                if (double.TryParse(converted, out d))
                {
                    // Midpoints round to even, so 2.5 with 0 decimals gives 2; 3.14159 with 2
                    // gives 3.14.
                    var rez = Math.Round(d, DecimalCount);
                    converted = rez.ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, ex);
            }
            return converted;
        }

        /// <summary>
        /// ConvertBack not needed for this project.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Bindings using this converter must stay one-way.
            throw new NotImplementedException();
        }
    }
}
