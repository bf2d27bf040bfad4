/*
 * Returns true only when the parameter upper-cases to "HEADER" and the bound value parses as the
 * integer 4. Every other input returns false, including a null value, null parameter or
 * non-integer text.
 */
using System;
using System.Windows.Data;

namespace WPFHelpers.Converters
{
    public class DataGridColumnTypeReadOnlyConverter : ValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {            
            bool retVal = false;

            if (value != null && int.TryParse(value.ToString(), out int colType) && parameter != null)
            {
                // The keyword match ignores case, but the code must be exactly 4.
                if ( parameter.ToString().ToUpper() == "HEADER"  && colType == 4)
                {                    
                    retVal = true;
                }
            }

            return retVal;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The source is never updated from the target.
            return Binding.DoNothing;
        }
    }
}
