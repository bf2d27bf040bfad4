/*
 * WPF binding converters that turn rule status codes, text and sizes into visibility, brushes,
 * labels and adjusted dimensions for the editor's controls. Each one derives from ValueConverter
 * and works one way only: ConvertBack returns Binding.DoNothing, so edits in the UI never write
 * back to the source. The two status converters read the bound value's text as an integer and
 * handle only codes 2 through 6. Any other input falls through to a default.
 */
using ConfigSuite.Internationalization;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using WPFHelpers.Converters;

namespace RuleBasedSystemEditor.Controls
{
    /// <summary>
    /// Shows the element only when the bound value's text matches the parameter's text. For
    /// example, value 3 with parameter "3" gives Visible. A null on either side, or any mismatch,
    /// collapses the element.
    /// </summary>
    public class VisibilityConverter : ValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
                return Visibility.Collapsed;

            else if (value.ToString() == parameter.ToString())
                return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    public class RuleStatusColorConverter : ValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int ruleStatus;
            bool isGrid;

            if (value != null && int.TryParse(value.ToString(), out ruleStatus) && parameter != null)
            {
                // A parameter of "0" picks the grid background brush, and any other parameter
                // picks the contrasting text brush. For example, status 4 gives Yellow with "0"
                // and Black with "1". A value that won't parse, a null parameter or a status
                // outside 2–6 all reach the White default below.
                isGrid = parameter.ToString() == "0";
                if (ruleStatus == 2)
                    return isGrid ? System.Windows.Media.Brushes.Gray : System.Windows.Media.Brushes.White;

                else if (ruleStatus == 3)
                    return isGrid ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.White;

                else if (ruleStatus == 4)
                    return isGrid ? System.Windows.Media.Brushes.Yellow : System.Windows.Media.Brushes.Black;

                else if (ruleStatus == 5)
                    return isGrid ? System.Windows.Media.Brushes.Green : System.Windows.Media.Brushes.White;

                else if (ruleStatus == 6)
                    return isGrid ? System.Windows.SystemColors.ControlLightBrush : System.Windows.Media.Brushes.DimGray;
            }

            return System.Windows.Media.Brushes.White;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    public class RuleStatusContentConverter : ValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int ruleStatus;

            // Maps the same 2–6 codes to localized labels from StringTable. Other codes, or values
            // that aren't numbers, produce an empty string, so the label shows blank.
            if (value != null && int.TryParse(value.ToString(), out ruleStatus))
            {
                if (ruleStatus == 2)
                    return StringTable.RBS_Rule_Status_Label_RuleNotConfigured;

                else if (ruleStatus == 3)
                    return StringTable.RBS_Rule_Status_Label_RuleError;

                else if (ruleStatus == 4)
                    return StringTable.RBS_Rule_Status_Label_RuleIncomplete;

                else if (ruleStatus == 5)
                    return StringTable.RBS_Rule_Status_Label_RuleComplete;

                else if (ruleStatus == 6)
                    return StringTable.RBS_Rule_Status_Label_RuleDisabled;
            }

            return "";
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    public class RuleExpressionConverter : ValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-empty value is returned as the original object, not its text. When the value
            // is null or its text is empty, the parameter's text serves as placeholder. For
            // example, value "" with parameter "(none)" shows "(none)".
            if (value != null && !String.IsNullOrEmpty(value.ToString()))
                return value;

            else if (parameter != null)
                return parameter.ToString();

            return "";
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    public class HeightWidthFixerConverter: ValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double gridSubstaction;

            // Subtracts the parameter from a double value only when the result stays positive. For
            // example, 300 with "20" gives 280, while 15 with "20" stays 15. The parameter is
            // parsed with the current culture. Values that aren't doubles, or a parameter that
            // won't parse, pass through unchanged.
            if (value is double && parameter != null && double.TryParse(parameter.ToString(), out gridSubstaction))
            {
                var gridValue = (double)value;
                return gridValue - gridSubstaction > 0 ? gridValue - gridSubstaction : gridValue;
            }

            return value;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
