/*
 * WPF validation rule that accepts a non-empty string matching either of two regular expressions,
 * one for numeric addresses and one for machine names, and returns a localized message otherwise.
 * Both patterns start null and must be assigned through the properties before a non-empty value is
 * validated.
 */
using System.Windows.Controls;
using System.Text.RegularExpressions;
using ConfigSuite.Internationalization;

namespace WPFHelpers.Validation
{
    public class IPValidationRules : ValidationRule
    {
        private Regex _machineSintaxName;
        private Regex _ipNumberSintax;
        public Regex MachineSintaxName
        {
            set { _machineSintaxName = value; }
            get
            {
                return _machineSintaxName;
            }
        }

        public Regex IPNumberSintax
        {
            set { _ipNumberSintax = value; }
            get
            {
                return _ipNumberSintax;
            }
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // A value that is not a string becomes null here and gets the null-or-empty message.
            string valor = value as string;
            if (string.IsNullOrEmpty(valor) == true)
                return new ValidationResult(false, StringTable.IPValidationRules_IPNullOrEmpty);
            // Passing either pattern is enough, so text that fails the numeric pattern still
            // passes if the machine-name pattern matches.
            if (!IPNumberSintax.IsMatch(valor) && !MachineSintaxName.IsMatch(valor))
            {
                return new ValidationResult(false, StringTable.IPValidationRules_InvalidIP);
            }
            return new ValidationResult(true, null);
        }

        public IPValidationRules()
        {
            _machineSintaxName = null;
            _ipNumberSintax = null;
        }
    }
}
