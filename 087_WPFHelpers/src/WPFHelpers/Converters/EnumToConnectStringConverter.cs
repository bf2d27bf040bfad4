/*
 * Turns a redundancy status into a localized button caption, matching the value's string form
 * against member names: Idle yields the run text and every other value yields the stop text.
 */
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using System;
using System.Windows.Data;

namespace WPFHelpers.Converters
{
    [ValueConversion(typeof(RedundancyHelper.StatusOfRedundancy), typeof(string))]
    public class EnumToConnectStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (value.ToString())
            {
                case nameof(RedundancyHelper.StatusOfRedundancy.Idle):
                    return StringTable.RedundancyServer_btnRun;
                default:
                    return StringTable.RedundancyServer_btnStop;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Enum.ToObject needs an integral or enum value, e.g. 2 gives the member whose
            // underlying value is 2; a string argument raises ArgumentException.
            return Enum.ToObject(typeof(RedundancyHelper.StatusOfRedundancy), value);
        }
    }
}
