/*
 * Converts a TunDirection for WPF bindings: to an arrow string when the target type is string,
 * otherwise to its integer value, and back from an integer. As a XAML markup extension it supplies
 * one shared instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace TunnelingEditor
{
    public sealed class TunItemDirectionConverter : MarkupExtension, IValueConverter
    {
        private static TunItemDirectionConverter sharedInstance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed TunDirection; null throws here.
            TunDirection tunDirection = (TunDirection)value;
            if (targetType == typeof(string))
            {
                switch (tunDirection)
                {
                    case TunDirection.FromTo:
                        return "->";
                    case TunDirection.ToFrom:
                        return "<-";
                    case TunDirection.Both:
                        return "<->";
                }
                // Values with no case above, such as undefined numbers, become an empty string.
                return "";
            }
            return ((IConvertible)tunDirection).ToInt32(NumberFormatInfo.CurrentInfo);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects a boxed int; numbers with no named member still yield an enum value.
            return Enum.ToObject(typeof(TunDirection), (int)value);
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Created on first request, then reused by every XAML use.
            return sharedInstance ?? (sharedInstance = new TunItemDirectionConverter());
        }
    }
}
