/*
 * Formats a bound number as text, putting the float maximum or minimum in place of an empty limit
 * field, and parses edited text back into a tag, a number and a brush. Convert saves values[0] as
 * the tag in UnderlyingType and ConvertBack reads it, so ConvertBack judges input by the tag of
 * the latest Convert call on this instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
 
namespace WPFHelpers.Converters
{
    public class MaxMinValueDoubleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var returnString = "";
            if (values == null) return returnString;
            if (values.Length > 1)
            {
                try
                {
                    // A null values[0] throws here; the empty catch swallows it and the method
                    // returns the empty string.
                    UnderlyingType = values[0].ToString();

                    if (values[1] != null && values[1] != DependencyProperty.UnsetValue)
                    {
                        switch (UnderlyingType)
                        {
                            // For a limit tag, non-empty text passes through; only empty text
                            // becomes the float limit, formatted with the current culture.
                            case "MaxValue" when !string.IsNullOrEmpty(values[1].ToString()):
                                returnString = values[1].ToString();
                                break;
                            case "MaxValue":
                            {
                                var value = float.MaxValue;
                                returnString = value.ToString();
                                break;
                            }
                            case "MinValue" when !string.IsNullOrEmpty(values[1].ToString()):
                                returnString = values[1].ToString();
                                break;
                            case "MinValue":
                            {
                                var value = float.MinValue;
                                returnString = value.ToString();
                                break;
                            }
                            default:
                                returnString = values[1].ToString();
                                break;
                        }
                    }
                    else
                    {
                        // A null or unset bound value is shown as zero.
                        returnString = "0";
                    }
                }
                catch
                {
                    // ignored
                }
            }

            return returnString;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Slot 0 carries the tag back, slot 1 the number, slot 2 the brush.
            var returnValues = new object[3];
            var dataType = UnderlyingType;


            double result;
            if (value != null && !string.IsNullOrEmpty(value.ToString()))
            {
                // NumberStyles.Any accepts group separators, so in a culture with a dot decimal
                // separator "1,5" would parse as 15; swapping commas for dots makes it 1.5
                // instead.
                if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                    if (value.ToString().Contains(","))
                        value = value.ToString().Replace(",", ".");
            }


            if (double.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.CurrentCulture, out var dValue))
            {
                returnValues[0] = UnderlyingType;
                returnValues[1] = dValue;
                returnValues[2] = Brushes.Gray;

                // Any double that rounds to float.MaxValue counts as the limit; slot 1 then holds
                // the double parsed from the float's text form and the brush stays gray, while
                // ordinary values get black.
                if (dataType == "MaxValue" && (float)dValue == float.MaxValue)
                {
                    returnValues[2] = Brushes.Gray;
                    var maxValue = float.MaxValue;
                    if (double.TryParse(maxValue.ToString(), out result))
                        returnValues[1] = result;
                }
                else if (dataType == "MinValue" && (float)dValue == float.MinValue)
                {
                    returnValues[2] = Brushes.Gray;
                    var minValue = float.MinValue;
                    if (double.TryParse(minValue.ToString(), out result))
                        returnValues[1] = result;
                }
                else
                {
                    returnValues[2] = Brushes.Black;
                }
            }
            else
            {
                // Text that does not parse yields zero with a gray brush.
                returnValues[0] = UnderlyingType;
                returnValues[1] = 0;
                returnValues[2] = Brushes.Gray;
            }

            return returnValues;
        }

        #region Member variables

        /// <summary>
        /// Shared between Convert, which writes it, and ConvertBack, which reads it.
        /// </summary>
        private string UnderlyingType = "";

        #endregion Member variables
    }
}
