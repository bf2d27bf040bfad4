/*
 * Accepts grid-size text only if it parses as an integer from 0 to 1000; otherwise it returns a
 * failing result with a message.
 */
using System.Windows.Controls;

namespace Graphics
    {
    public class GridValidationRule : ValidationRule
        {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
            {
            int iValue;
            if (!int.TryParse((string)value, out iValue))
                {
                return new ValidationResult(false, "Value must be a number");
                }
            // Both bounds pass, so "0" and "1000" are valid, while "-5" parses but fails here.
            if (iValue > 1000 || iValue < 0)
                {
                return new ValidationResult(false, "Grid size must be between 0 and 1000");
                }
            return new ValidationResult(true, null);
            }
        }

    }
