using System.Configuration;
using System.Globalization;
using ConfigSuite.Configuration;

namespace ConfigSuite.Internationalization
{
    /// <summary>
    /// Load Language Specific settings.
    /// Current - English(US), French(FR) ,German and Portuguese(BR)
    /// </summary>
    public partial class InternationalizationHelper
    {
        /// <summary>
        /// Get Culture value from Configuration file.
        /// </summary>
        /// <returns>Updated Culture Information</returns>
        public static CultureInfo GetCulture()
        {
            string culture;
            // Any value not matched exactly, including a missing one, falls back to en-US; the
            // match is case-sensitive.
            string language = Config.GetConfigurationValue("Language");
            if (language == "Deutsch")
                culture = "de-DE";
            else if (language == "Français")
                culture = "fr-FR";
            else if (language == "Português")
                culture = "pt-BR";
            else
                culture = "en-US";

            // Keeps the language's formats except the list and decimal separators, which are
            // copied from the current culture; for example fr-FR on a machine using "." keeps "."
            // instead of ",".
            CultureInfo ci = new (culture) { TextInfo = { ListSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator }, NumberFormat = { NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator } };
            return ci;
        }
    }
}
