using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ConfigSuite.Configuration.Environment
{
    /// <summary>
    /// Définit les formats de date et d'heure supportés
    /// </summary>
    public class DateTimeSetting
    {
        /// <summary>
        /// Liste des formats de format possibles avec séparateur 1
        /// </summary>
        public static Dictionary<string, string> m_SupportedDateFormatSep1 = new Dictionary<string, string>
        {
            { "YY MM DD", "yy/MM/dd" },
            { "YYYY MM DD", "yyyy/MM/dd" },
            { "DD MM YY", "dd/MM/yy" },
            { "MM DD YY", "MM/dd/yy" },
            { "DD MM YYYY", "dd/MM/yyyy" },
            { "MM DD YYYY", "MM/dd/yyyy" },
        };

        /// <summary>
        /// Liste des formats de dates possibles avec le deuxième séparateur
        /// </summary>
        public static Dictionary<string, string> m_SupportedDateFormatSep2 = new Dictionary<string, string>
        {
            { "YY MM DD", "yy-MM-dd" },
            { "YYYY MM DD", "yyyy-MM-dd" },
            { "DD MM YY", "dd-MM-yy" },
            { "MM DD YY", "MM-dd-yy" },
            { "DD MM YYYY", "dd-MM-yyyy" },
            { "MM DD YYYY", "MM-dd-yyyy" },
        };

        /// <summary>
        /// Liste des formats possibles de l'heure
        /// </summary>
        public static Dictionary<string, string> m_SupportedTimeFormat = new Dictionary<string, string>
        {
            { "12H", "hh:mm:ss tt" },
            { "24H", "HH:mm:ss" },
        };

        /// <summary>
        /// Liste des formats possibles du séparateur de date
        /// </summary>
        public static List<string> m_SupportedDateSeparatorFormat = new List<string>()
        {
            "/",
            "-"
        };

        /// <summary>
        /// Retourner la liste des formats des dates supportées
        /// </summary>
        public static List<string> SupportedDateFormatValues
        {
            get
            {
                // Slash formats are added first and dash formats second, so the result holds
                // twelve patterns, and each key maps to one pattern in both dictionaries.
                List<string> Result = new List<string>();
                List<string>? x = m_SupportedDateFormatSep1?.Values?.ToList();

                if (x != null)
                {
                    Result.AddRange(x);
                }

                List<string>? y = m_SupportedDateFormatSep2?.Values?.ToList();

                if (y != null)
                {
                    Result.AddRange(y);
                }

                return Result;
            }
        }

        /// <summary>
        /// Retourner la liste des formats des dates supportées
        /// </summary>
        public static string[] SupportedDateFormat
        {
            get
            {
                // The same slash-separator keys are added twice, so each display key appears twice
                // in the returned array and no dash key is added.
                List<string>? list = m_SupportedDateFormatSep1?.Keys.ToList();
                list?.AddRange(m_SupportedDateFormatSep1!.Keys);

                return list!.ToArray();
            }
        }

        /// <summary>
        /// Retourner la liste des formats d'heures supportées
        /// </summary>
        public static string[] SupportedTimeFormat
        {
            // Returns only the keys "12H" and "24H", never the patterns they map to.
            get
            {
                return m_SupportedTimeFormat.Keys.ToArray();
            }
        }

        /// <summary>
        /// Retournner la listes des séparateurs supportés
        /// </summary>
        public static string[] SupportedDateSeparatorFormat
        {
            get
            {
                return m_SupportedDateSeparatorFormat.ToArray();
            }
        }

        /// <summary>
        /// Rewrites the date and time patterns of the given culture from the "DateFormat",
        /// "TimeFormat" and "Separator" settings. The culture must be writable, or setting a
        /// pattern throws.
        /// </summary>
        public static void CultureDateTimeChanges(CultureInfo ci)
        {
            // Lire la configuration du format de date
            string? sDateFormat = Config.GetConfigurationValue("DateFormat");

            string? sTimeFormat = Config.GetConfigurationValue("TimeFormat");

            string? sSeparator = Config.GetConfigurationValue("Separator");

            // Vider les valeurs du format de la date
            ci.DateTimeFormat.ShortDatePattern = "";
            // Both date patterns start empty, and only the short date pattern may be set again
            // below, so the long date pattern stays empty.
            ci.DateTimeFormat.LongDatePattern = "";

            // Vider les valeurs du format de l'heure courte
            ci.DateTimeFormat.ShortTimePattern = "";
            // An empty time setting keeps the culture's own long time pattern; an unknown key
            // throws KeyNotFoundException here.
            if (!string.IsNullOrEmpty(sTimeFormat))
            {
                ci.DateTimeFormat.LongTimePattern = Convert.ToString(m_SupportedTimeFormat[sTimeFormat]);
            }


            // An empty separator keeps the culture's own separator.
            if (!string.IsNullOrEmpty(sSeparator))
            {
                // Valeur du séparateur
                ci.DateTimeFormat.DateSeparator = sSeparator;
            }

            // Forcer le paramètre régionnal à maintenant les format de date
            if (!string.IsNullOrEmpty(sDateFormat))
            {
                // Le séparateur de date n'est pas spécifier et son séparateur par défaut est le '/'
                if (string.IsNullOrEmpty(sSeparator))
                {
                    // With no separator configured, the slash patterns are used. An unknown date
                    // key throws KeyNotFoundException.
                    ci.DateTimeFormat.ShortDatePattern = m_SupportedDateFormatSep1[sDateFormat];
                }
                else
                {
                    // Le séparateur de date est un '/'
                    if (sSeparator == "/")
                    {
                        // Any separator other than "/" selects the dash patterns, so "." would
                        // give, for example, "dd-MM-yyyy".
                        ci.DateTimeFormat.ShortDatePattern = m_SupportedDateFormatSep1[sDateFormat];
                    }
                    else
                    {
                        // Le séparateur de date est un '-'
                        ci.DateTimeFormat.ShortDatePattern = m_SupportedDateFormatSep2[sDateFormat];
                    }
                }

            }

            // Forcer le paramètre régionnal à maintenant le format de l'heure
            if (!string.IsNullOrEmpty(sTimeFormat))
            {
                // Définir le format de l'heure sur 12 heures
                if (sTimeFormat == "12H")
                {
                    // For example, "12H" gives "hh:mm:ss tt", and "24H" gives "HH:mm:ss".
                    ci.DateTimeFormat.ShortTimePattern = m_SupportedTimeFormat[sTimeFormat];
                }
                else
                {
                    ci.DateTimeFormat.ShortTimePattern = Convert.ToString(m_SupportedTimeFormat[sTimeFormat]);
                }
            }
        }
    }
}
