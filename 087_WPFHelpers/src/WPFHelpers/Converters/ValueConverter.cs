using System;
using System.Globalization;
using System.Windows.Data;

namespace WPFHelpers.Converters
{
    /// <summary>
    /// Base of the one-way converters: each derived converter gives Convert; one that converts
    /// back overrides ConvertBack.
    /// </summary>
    public abstract class ValueConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(GetType().Name + " converts one way only.");
        }
    }
}
