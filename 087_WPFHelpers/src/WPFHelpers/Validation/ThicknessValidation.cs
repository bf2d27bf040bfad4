/*
 * Accepts values that convert to a double in the inclusive range 1 to 10. Values out of range or
 * not convertible get fixed, non-localized messages.
 */
using System;
using System.Windows.Controls;

namespace WPFHelpers.Validation
{
    public class ThicknessValidation:ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult validationResult;
            try
            {
                // A string is parsed with the current culture, and a null value converts to 0 and
                // so fails the lower bound.
                double valor = Convert.ToDouble(value);
                                     
                if (valor > 10)                
                    validationResult = new ValidationResult(false, "Valor maior do que 10.");
                else if (valor < 1)
                    validationResult = new ValidationResult(false, "Só valores maiores que 1.");
                else
                    validationResult = new ValidationResult(true, null);
            }
            catch (Exception)
            {    
                // Any conversion failure, such as non-numeric text, ends up here.
                validationResult = new ValidationResult(false, "Formato inválido para números.");
            }
            
            return validationResult;
        }
    }
}
