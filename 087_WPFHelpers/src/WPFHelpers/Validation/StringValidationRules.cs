/*
 * WPF validation rule that requires a non-empty string matching the SintaxRule regular expression,
 * returning a localized message built from CustomMessage on failure. It remembers the last
 * validated text, so a failing input is logged as a warning only when it differs from the previous
 * value.
 */
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Windows;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;


namespace WPFHelpers.Validation
{
    public class StringValidationRules : ValidationRule
    {
        private Regex _sintaxRule ;
        private string _customMessage ;
        private string _lastValue ;
        public string LastValue { get => _lastValue; set => _lastValue = value; }
        public StringValidationRules()
        {
            // By default the message is built from a localized generic field label.
            _customMessage = StringTable.Validations_FieldName;
        }
        public Regex SintaxRule
        {
            set { _sintaxRule = value; }
            get
            {
                return _sintaxRule;
            }
        }

        public string CustomMessage
        {
            set { _customMessage = value; }
            get
            {
                return _customMessage;
            }
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string valor = value as string;
            if (string.IsNullOrEmpty(valor) == true)
                return new ValidationResult(false, StringTable.StringValidationRules_EmptyorNullString);
            // SintaxRule has no default, so it must be set before any non-empty value is
            // validated.
            if (!_sintaxRule.IsMatch(valor))
            {
                // Comparing with LastValue means repeated validation of the same invalid text logs
                // one warning rather than one per call.
                if (value.ToString() != LastValue)
                {
                    LastValue = value.ToString();
                    Logger.Log(LogLevel.MessageSeverity.WARN, StringTable.StudioTreeNode_NodeName_InvalidName);
                }
                return new ValidationResult(false, string.Format(StringTable.StringValidationRules_InvalidString, _customMessage));
            }
            else
            { 
                // Valid values are recorded too. For example, invalid "a!", then valid "ab", then
                // "a!" again produces two warnings.
                LastValue = value.ToString();
                return new ValidationResult(true, null);
            }
        }
    }
}
