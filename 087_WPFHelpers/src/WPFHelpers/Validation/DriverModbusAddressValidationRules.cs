/*
 * Checks typed text as a Modbus address: a reference from 1 to 65535, plus, when AcceptBit is set,
 * one dot and a ushort sub-address. Validate returns the localized message of the first failed
 * check, or success.
 */
using ConfigSuite.Internationalization;
using System;
using System.Windows.Controls;
using System.Globalization;

namespace WPFHelpers.Validation
{
    public class DriverModbusAddressValidationRules : ValidationRule
    {
        private bool acceptSubAddress;
        /// <summary>
        /// When true, one dot and a sub-address are allowed; when false, any dot is rejected.
        /// </summary>
        public bool AcceptBit { get => acceptSubAddress; set { acceptSubAddress = value; } }
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string valueBase = value?.ToString();
            ushort refAddress = 0, subAddress = 0;

            if (string.IsNullOrEmpty(valueBase))
            {
                return new ValidationResult(false, StringTable.DriverModbusAddressValidationRules_CannotBeEmpty);
            }

            valueBase = value.ToString();
            if(acceptSubAddress)
            {
                // More than one dot, as in "1.2.3", gives three or more parts and is rejected.
                if (valueBase.Split('.').Length > 2)
                {
                    return new ValidationResult(false, StringTable.DriverModbusAddressValidationRules_Wrong);
                }
            }
            else
            {
                if (valueBase.Contains('.'))
                {
                    return new ValidationResult(false, StringTable.DriverModbusAddressValidationRules_Wrong);
                }
            }

            if(acceptSubAddress && valueBase.Contains('.'))
            {
                string valueSubAddress = valueBase.Split('.')[1];
                // A trailing dot, as in "12.", leaves an empty part that fails here.
                if(!ushort.TryParse(valueSubAddress, out subAddress))
                {
                    return new ValidationResult(false, StringTable.DriverModbusAddressValidationRules_UShort);
                }
            }

            // Only the text before any dot is the reference, so "40001.3" yields "40001".
            valueBase = valueBase.Split('.')[0];

            //try to parse to ushort
            if (!ushort.TryParse(valueBase, out refAddress))
            {
                return new ValidationResult(false, StringTable.DriverModbusAddressValidationRules_UShort);
            }

            // Parsing as ushort already rejects values above 65535, such as "70000", so zero is
            // the only value left to reject.
            if(refAddress < 1)
            {
                return new ValidationResult(false, StringTable.DriverModbusAddressValidationRules_Zero);
            }

            return new ValidationResult(true, null);
        }
    }
}
