using ConfigSuite.Internationalization;
using System;
using System.Windows.Controls;
using System.Globalization;
using System.Windows;

namespace WPFHelpers.Validation
{
    /// <summary>
    /// Class Validation Rules for TextBox with input Double.
    /// </summary>
    public class DoubleValidationRules : ValidationRule
    {
        /// <summary>
        /// Maximum Value of Double to validate.
        /// </summary>
        private double maxValue;
        /// <summary>
        /// Minimum Value of Double to validate.
        /// </summary>
        private double minValue;
        /// <summary>
        /// Maximum Value of Double to validate.
        /// </summary>
        public double max { set { maxValue = value; } get { return maxValue; } }
        /// <summary>
        /// Minimum Value of Double to validate.
        /// </summary>
        public double min { set { minValue = value; } get { return minValue; } }
        /// <summary>
        /// Name of the field to validate.
        /// </summary>
        private string fieldNameValue;
        /// <summary>
        /// Name of the field to validate.
        /// </summary>
        public string fieldName { set { fieldNameValue = value; } get { return fieldNameValue; } }
        /// <summary>
        /// Flag to say if the Min and Max Values are used to valide.
        /// </summary>
        private bool isMinMaxValue;
        public bool IsMinMaxValue { get { return isMinMaxValue; } set { isMinMaxValue = value; } }

        /// <summary>
        /// Constructor of the DoubleValidationRules.
        /// </summary>
        public DoubleValidationRules()
        {
            // The open default range means only explicitly set bounds narrow the accepted values.
            max = Double.MaxValue;
            min = Double.MinValue;
            fieldName = StringTable.Validations_FieldName;
        }

        //override method to Validate
        /// <summary>
        /// Method to Validate Double.
        /// </summary>
        /// <param name="value">Double to Validate.</param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            //convert param string to double number
            double aNumber;
            //If value is NULL return error
            if (value != null)
            {
                //Try parse to double

                if (Double.TryParse(value.ToString(), out aNumber))
                {
                    //validate max and min
                    if (fieldName.Equals("GValidatedPropSizeDouble"))
                    {
                        // For the size field, a number outside the limits is rejected with the
                        // size message.
                        if ((aNumber > max) || (aNumber < min))
                        {
                            return new ValidationResult(false, string.Format(StringTable.ValidationRules_ValidSize));
                        }
                    }
                    else if (((fieldName.Equals("GValidatedPropEditDouble")) && ((aNumber > max) || (aNumber < min))) ||
                                ((value.ToString() != "") && (fieldName.Equals("GValidatedPropLocationDouble")) && (((aNumber > max) || (aNumber < min)))))
                    {
                        // Limits apply only when fieldName equals one of these exact keys, so
                        // fieldName must be set to the key rather than a display name for the
                        // range check to run.
                        return new ValidationResult(false, string.Format(StringTable.ValidationRules_ValidInterval, fieldName, min, max));
                    }

                }
                else if (fieldName.Equals("GValidatedPropSizeDouble"))
                {
                    return new ValidationResult(false, string.Format(StringTable.ValidationRules_ValidSize));
                }
                else
                {
                    return new ValidationResult(false, string.Format(StringTable.DoubleValidationRules_InvalidDouble, fieldName));

                }
            }
            else
            {
                // A null value counts as not a number.
                return new ValidationResult(false, string.Format(StringTable.DoubleValidationRules_InvalidDouble, fieldName));
            }

            // A parsed number is accepted without a range check when fieldName is none of the
            // listed keys, for example with the default name.
            return new ValidationResult(true, null);
        }
    }
}
