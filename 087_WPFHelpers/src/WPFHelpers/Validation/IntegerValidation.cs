using ConfigSuite.Internationalization;
using System.Windows.Controls;
using System.Globalization;

namespace WPFHelpers.Validation
{
    /// <summary>
    /// Class Validation Rules for TextBox with input Integer.
    /// </summary>
    public class IntegerValidation : ValidationRule
    {
        /// <summary>
        /// Name of the field to validate.
        /// </summary>
        private string fieldNameValue;
        /// <summary>
        /// Name of the field to validate.
        /// </summary>
        public string fieldName { set { fieldNameValue = value; } get { return fieldNameValue; } }

        /// <summary>
        /// Method to Validate Integer.
        /// </summary>
        /// <param name="value">Integer to Validate.</param>
        /// <param name="cultureInfo"></param>
        /// <returns>A new ValidationResult container it's value is equals to true if the value is valid, otherwise it will be false.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {   int parsedValue;

            // A null value, text outside the int range, or text with decimals fails to parse and
            // is rejected.
            if (!int.TryParse(value?.ToString(), out parsedValue))
            {
                return new ValidationResult(false, string.Format(StringTable.IntegerValidationRules_InvalidInteger, fieldName));
            }
            return new ValidationResult(true, null);
        }

        /// <summary>
        /// Consturtor of IntegerValidation.
        /// </summary>
        public IntegerValidation()
        {
            // Default name used in the message when the binding sets no field name.
            fieldName = StringTable.Validations_FieldName;
        }
    }
}
