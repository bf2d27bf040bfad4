/*
 * Converts between a nullable date and its text for WPF bindings: dates format to text, a missing
 * date gives an empty string, and text that fails to parse converts back to null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Editors.PropertyObjects
{
    public class DateTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a string or nullable date target is handled; any other target type yields null.
            if (targetType == typeof(string) || targetType == typeof(Nullable<DateTime>))
            {
                // A boxed DateTime unboxes here; null or any non-date value gives a nullable
                // without a value, hence the empty string.
                Nullable<DateTime> d = value as Nullable<DateTime>;
                if (!d.HasValue)
                    return "";
                return d.Value.ToString();
            }
           

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string sTemp = value as string;
            object ret = null;
            if (targetType == typeof(Nullable<DateTime>))
            {
                try
                {
                    // DateTime.Parse throws on null or unparsable text, and the catch below turns
                    // both into a null result.
                    ret = new Nullable<DateTime>(DateTime.Parse(sTemp));
                }
                catch (Exception e)
                {
                    ret = null;
                }

                return ret;

            }


            return null;
        }


    }
}
