/*
 * Accepts a bound value only when it parses as a whole number from 0 to 1000 inclusive, and
 * otherwise returns a failed result with a message.
 */
using System.Windows.Controls;

namespace Graphics
{
#nullable disable
    public class GridValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            int intvalue;
            // Text such as "12.5" or "abc" fails parsing here, before the range checks run.
            if (!int.TryParse((string)value, out intvalue))
                return new ValidationResult(false, "Value must be a number");
            // Both bounds are inclusive, so 0 and 1000 pass.
            if (intvalue > 1000)
                return new ValidationResult(false, "Grid size must be between 0 and 1000");
            if (intvalue < 0)
                return new ValidationResult(false, "Grid size must be between 0 and 1000");


            return new ValidationResult(true, null);
        }
    }
}
