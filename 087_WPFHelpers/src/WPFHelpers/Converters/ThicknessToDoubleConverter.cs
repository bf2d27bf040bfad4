/*
 * Reduces a Thickness to one double taken from its Left side, optionally scaled by the parameter.
 * A value that is not a Thickness is passed through unchanged.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows;

namespace WPFHelpers.Converters
{
    public class ThicknessToDoubleConverter : ValueConverter
    {
        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Thickness)
            {
                if(parameter != null)
                {
                    // With a ';' in the parameter, the first number multiplies Left and the last
                    // is added, so "2;5" with Left 3 gives 11. Any middle parts are ignored.
                    if (parameter.ToString().Contains(';'))
                    {
                        if (double.TryParse(parameter.ToString().Split(';').First(), out double add))
                        {
                            if (double.TryParse(parameter.ToString().Split(';').Last(), out double multiple))
                            {
                                Thickness thickness1 = (Thickness)value;
                                return thickness1.Left * add + multiple;
                            }
                        }
                    }
                    else
                    {
                        // A single number only scales, so "1.5" with Left 4 gives 6.
                        if (double.TryParse(parameter.ToString(), out double multiple))
                        {
                            Thickness thickness1 = (Thickness)value;
                            return thickness1.Left * multiple;
                        }
                    }
                }
                // Reached when the parameter is absent or any part fails to parse, so Left is
                // returned as is.
                Thickness thickness2 = (Thickness)value;
                return thickness2.Left;
            }
            return value;
        }
    }
}
