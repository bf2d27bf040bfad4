/*
 * Integer version of the same round trip: Convert shows bound text, falling back to int.MinValue
 * or int.MaxValue text when a limit field is empty, and ConvertBack returns tag, parsed integer
 * and brush. The tag stored by Convert in UnderlyingType is what ConvertBack checks, so the two
 * depend on call order on one instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace WPFHelpers.Converters
{
    public class MaxMinValueIntegerConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string returnString = "";
            if (values == null)
                return returnString;

            if (values.Length > 1)
            {
                // A null values[0] leaves the tag null, which matches neither limit case and falls
                // to the default branch.
                UnderlyingType = values[0]?.ToString();

                // Null or unset bound values are displayed as "0".
                if (values[1] != null && values[1] != DependencyProperty.UnsetValue)
                    switch (UnderlyingType)
                    {
                        case "MaxValue" when !string.IsNullOrEmpty(values[1].ToString()):
                            returnString = values[1].ToString();
                            break;
                        case "MaxValue":
                        {
                            var value = int.MaxValue;
                            returnString = value.ToString();
                            break;
                        }
                        case "MinValue" when !string.IsNullOrEmpty(values[1].ToString()):
                            returnString = values[1].ToString();
                            break;
                        case "MinValue":
                        {
                            var value = int.MinValue;
                            returnString = value.ToString();
                            break;
                        }
                        default:
                            returnString = values[1].ToString();
                            break;
                    }
                else
                    returnString = "0";
            }

            return returnString;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var dataType = UnderlyingType;
            var returnValues = new object[3];
            // int.TryParse uses the current culture with integer style, so text such as "1.5" or
            // "1,000" fails and takes the else branch.
            if (value != null && !string.IsNullOrEmpty(value.ToString()) && int.TryParse(value.ToString(), out var intValue))
            {
                returnValues[0] = UnderlyingType;
                returnValues[1] = intValue;
                returnValues[2] = Brushes.Gray;

                // Only an exact limit value for the matching tag keeps the gray brush; every other
                // parsed integer turns black.
                if (dataType == "MaxValue" && intValue == int.MaxValue)
                {
                    returnValues[2] = Brushes.Gray;
                    returnValues[1] = int.MaxValue;
                }
                else if (dataType == "MinValue" && intValue == int.MinValue)
                {
                    returnValues[2] = Brushes.Gray;
                    returnValues[1] = int.MinValue;
                }
                else
                {
                    returnValues[2] = Brushes.Black;
                }
            }
            else
            {
                // Unparsable or empty input leaves slot 1 null and the brush gray.
                returnValues[0] = UnderlyingType;
                returnValues[2] = Brushes.Gray;
            }

            return returnValues;
        }

        /// <summary>
        /// Written by each Convert call and read by ConvertBack.
        /// </summary>
        private string UnderlyingType = "";
    }
}
