/*
 * Converts a bound value to true only when its trimmed text equals GrpcSmartView, ignoring case;
 * any other value gives false. Converting back is ignored through Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Suite.Dialogs
{
    public sealed class IsGrpcProtocolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null input and a null ToString result both become an empty string, which matches
            // neither name.
            var protocol = (value == null ? "" : value.ToString()?.Trim()) ?? "";
            return string.Equals(protocol, "GrpcSmartView", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(protocol, "gRPCSmartView", StringComparison.OrdinalIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
