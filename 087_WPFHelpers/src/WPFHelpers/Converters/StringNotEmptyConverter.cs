/*
 * Returns true when a bound value's text is non-empty and false for null or empty text. It
 * converts in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WPFHelpers.Converters
{
    public class StringNotEmptyConverter : IValueConverter
    {
        #region Overrides
        // ************************************************************************
        /// <summary>
        /// Convert a value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return false;

            // Any object goes through ToString, so whitespace such as " " or the number 0 counts
            // as non-empty.
            return !string.IsNullOrEmpty(value.ToString());
        }

        // ************************************************************************
        /// <summary>
        /// ConvertBack a value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding a value back to the source throws.
            throw new NotSupportedException();
        }
        #endregion
    }
}
