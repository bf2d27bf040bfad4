/*
 * Accepts a string that parses as a TimeSpan with a strictly positive duration, and rejects
 * everything else without an error message.
 */
using ConfigSuite.Internationalization;
using System;
using System.Windows.Controls;

namespace WPFHelpers.Validation
{
    public class IntervalValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            TimeSpan resultVerify = new TimeSpan();
            if (TimeSpan.TryParse(value as string, out resultVerify))
            {
                // Zero and negative spans such as "-00:05:00" parse but fail here.
                if (resultVerify.Ticks > 0)
                    return new ValidationResult(true, null);
            }
            
            return new ValidationResult(false, null);
        }
    }
}
