/*
 * Converts a color's alpha byte to a percent string for display and parses such a string back to a
 * byte for the binding source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;



using System.Globalization;

namespace WPFHelpers.Controls.ColorPicker
{
    public sealed class AlphaConverter : IValueConverter
    {
        /// <summary>
        /// Convert from byte to percent
        /// </summary>
        public Object Convert (Object value, Type targetType, 
            Object parameter, CultureInfo culture)
        {
            // The value must be a boxed byte for this unbox to succeed; for example, 128 gives
            // 128/255 ≈ 0.502.
            Single result = System.Convert.ToSingle ((byte)value) / Byte.MaxValue;

            result *= 100;

            return result.ToString ( );
        }

        /// <summary>
        /// Convert percent to byte
        /// </summary>
        public Object ConvertBack (Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            String strValue = value as String;

            // Non-string input yields 0; "50" gives 127.5, which Convert.ToByte rounds to 128.
            return strValue != null ? System.Convert.ToByte ( System.Convert.ToSingle ( strValue ) / 100 * Byte.MaxValue ) : (Byte)0;
        }
    }
}
