/*
 * Lenient parsing of strings into numbers and dates that returns null instead of throwing, plus a
 * double formatter that writes a dot as decimal separator; ConvertToInt falls back on
 * ConvertToDouble.
 */
using System;
using System.Globalization;

namespace WebAppServerApi.Helpers
{
    /// <summary>
    /// Class Converters.
    /// </summary>
    public static class Converters
    {
        /// <summary>
        /// Converts to double.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Nullable&lt;System.Double&gt;.</returns>
        public static double? ConvertToDouble(string value)
        {
            try
            {
                // Rewrites the other separator to the current culture's decimal separator, so
                // "1,5" parses as 1.5 under a dot culture. A null value throws on Contains and
                // ends in the catch with null.
                if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                {
                    if(value.Contains(","))
                        value = value.Replace(",", ".");
                }
                else if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                {
                    if(value.Contains("."))
                        value = value.Replace(".", ",");
                }

                if (double.TryParse(value, out double dataDouble))
                    return dataDouble;
            }
            catch (Exception)
            {

            }
            return null;
        }
        /// <summary>
        /// Converts to int.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Nullable&lt;System.Int32&gt;.</returns>
        public static int? ConvertToInt(string value)
        {
            try
            {
                // Plain integer text parses directly; text such as "2.5" goes through the double
                // path.
                if (int.TryParse(value, out int dataInt))
                    return dataInt;
                var resultDouble = ConvertToDouble(value);
                // Convert.ToInt32 rounds halves to even ("2.5" gives 2, "3.5" gives 4) and throws
                // outside the int range, which the catch turns into null.
                if (resultDouble != null)
                    return Convert.ToInt32(resultDouble.Value);
            }
            catch (Exception)
            {

            }
            return null;
        }
        /// <summary>
        /// Converts to date time.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Nullable&lt;DateTime&gt;.</returns>
        public static DateTime? ConvertToDateTime(this string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value))
                    return null;
                // The text must match the configured format exactly, or it throws and yields null.
                return DateTime.ParseExact(value, ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator, CultureInfo.InvariantCulture);
            }
            catch
            {
                DateTime? result = null;
                return result;
            }
        }

        public static String ToString(double d)
        {
            // Formats with the current culture, then turns commas into dots, so 1.5 prints as
            // "1.5" in a comma culture.
            return d.ToString().Replace(",", ".");
        }
    }
}
