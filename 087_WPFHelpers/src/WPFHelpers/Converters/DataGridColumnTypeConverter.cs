/*
 * Turns an integer column-type code and a mode keyword into a Visibility for a WPF binding. The
 * code comes from the bound value and is parsed from its string form. The keyword comes from the
 * converter parameter and is upper-cased, then matched against a fixed list. Each keyword shows
 * the column for its own set of codes. Every other case returns Hidden: a null value, text that is
 * not an integer, a null parameter or an unknown keyword.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace WPFHelpers.Converters
{
    public class DataGridColumnTypeConverter : ValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Hidden is the default rather than Collapsed, so a column that is not shown still
            // keeps its layout space.
            var retVal = System.Windows.Visibility.Hidden;
            
            // Parsing value.ToString() accepts both a boxed int and numeric text such as "4". Text
            // such as "4.0" fails TryParse and leaves the result Hidden.
            if (value != null && int.TryParse(value.ToString(), out var colType) && parameter != null)
            {
                // Upper-casing makes the keyword match regardless of case, so "csv" and "Csv" both
                // select the "CSV" branch.
                var paramType = parameter.ToString().ToUpper();

                if (paramType != null && paramType == "CSV")
                {
                    if (colType == 4)
                    {
                        retVal = System.Windows.Visibility.Visible;
                    }
                }
                else if (paramType != null && paramType == "AUDIT+CSV")
                {
                    // Example: with "AUDIT+CSV", code 4 gives Visible and code 2 stays Hidden.
                    if (colType is 0 or 4)
                    {
                        retVal = System.Windows.Visibility.Visible;
                    }
                }
                else if (paramType != null && paramType == "AUDIT+TABLE+CSV")
                {
                    if (colType is 0 or 2 or 4)
                    {
                        retVal = System.Windows.Visibility.Visible;
                    }
                }
                else if (paramType != null && paramType == "-CSV")
                {
                    // "-CSV" is the opposite of "CSV": every parsed code except 4 is shown,
                    // including negative codes.
                    if (colType != 4)
                    {
                        retVal = System.Windows.Visibility.Visible;
                    }
                }
                else if (paramType != null && paramType == "TABLE_FREEQUERY")
                {
                    if (colType == 2)
                    {
                        retVal = System.Windows.Visibility.Visible;
                    }
                }
                else if (paramType != null && paramType == "TABLE_TABLEQUERY")
                {
                    if (colType == 1)
                    {
                        retVal = System.Windows.Visibility.Visible;
                    }
                }
                else if (paramType != null && paramType == "HISTORY")
                {
                    if (colType == 3)
                    {
                        retVal = System.Windows.Visibility.Visible;
                    }
                }
                else if (paramType != null && paramType == "AUDIT")
                {
                    if (colType == 0)
                    {
                        retVal = System.Windows.Visibility.Visible;
                    }
                }
            }
                       
            return retVal;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing leaves the source untouched, so a two-way binding never writes a
            // value back.
            return Binding.DoNothing;
        }
    }
}
