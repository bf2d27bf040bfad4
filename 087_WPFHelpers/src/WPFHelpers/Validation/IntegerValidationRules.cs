/*
 * WPF validation rule that parses the value as an int and checks it against an inclusive range.
 * Both failure kinds return a localized message that names the field set through fieldName.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
using ConfigSuite.Internationalization;

namespace WPFHelpers.Validation
{
    public class IntegerValidationRules : ValidationRule
    {
        private int _min ;
        private int _max ;
        private string _fieldName ;
        private bool _isMinMaxValue ;
        public int Min
        {
            set { _min = value; }
            get
            {
                return _min;
            }
        }

        public int Max
        {
            set { _max = value; }
            get
            {
                return _max;
            }
        }

        public string fieldName
        {
            set { _fieldName = value; }
            get
            {
                return _fieldName;
            }
        }

        public bool IsMinMaxValue { get => _isMinMaxValue; set => _isMinMaxValue = value; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int num = 0;
            // A null value is reported as an invalid integer whether or not IsMinMaxValue is set.
            if ((this.IsMinMaxValue && value == null) || !int.TryParse(value?.ToString(), out num))
            {
                return new ValidationResult(false, (string.Format(StringTable.IntegerValidationRules_InvalidInteger, _fieldName)));
            }
            // Both bounds are inclusive. With the constructor defaults of Int32.MinValue and
            // Int32.MaxValue, every parsed int passes, so Min and Max must be set to narrow the
            // range.
            if (num >= _min && num <= _max)
            {
                return new ValidationResult(true, null);
            }
            // The template receives the field name, Min and Max in that order. For example, with
            // Min 1, Max 65535 and input 70000, the message is built from the field name, 1 and
            // 65535.
            return new ValidationResult(false, string.Format(StringTable.ValidationRules_ValidInterval, _fieldName, _min, _max));
        }
        public IntegerValidationRules()
        {
            _min = Int32.MinValue;
            _max = Int32.MaxValue;
            // Until fieldName is set, messages use a localized generic field label.
            _fieldName = StringTable.Validations_FieldName;
        }
    }
}
