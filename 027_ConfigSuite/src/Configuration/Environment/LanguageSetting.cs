using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ConfigSuite.Configuration.Environment
{
    /// <summary>
    /// Définit les languages modifiable (français, anglais, allemand, portugais).
    /// </summary>
    public class LanguageSetting
    {
        /// <summary>
        /// Dictionnaire des langues supportées.
        /// </summary>
        static Dictionary<string, string> m_supportedCultures = new Dictionary<string, string>
        {
            { "English", "en-US" },
            { "Français", "fr-FR" },
            { "Deutsch", "de-DE" },
            { "Português", "pt-BR" },
        };

        /// <summary>
        /// Liste des langues supportées.
        /// </summary>
        public static string[] SupportedCultures
        {
            // Returns the language display names, such as "Français", not the culture codes.
            get
            {
                return m_supportedCultures.Keys.ToArray();
            }
        }

        /// <summary>
        /// Retoune la culture courante de l'interface.
        /// </summary>
        /// <value>L'instance courante de l'objet représentant la culture UI courante.</value>
        public static CultureInfo Culture
        {
            // Returns a new culture object on each call, built from the "Language" setting.
            get
            {
                // Déclarer une instance pour contenir la langue de présentation de l'interface
                CultureInfo culture = null;

                // Lire la langue de présentation de l'interface à partir du fichier de configuration courant
                string? language = Config.GetConfigurationValue("Language");

                // Si la langue de présentation n'est pas spécifié alors retourner la langue anglaise
                if (string.IsNullOrEmpty(language))
                {
                    // An empty or null language falls back to "en-US", just as an unknown name
                    // does below.
                    return new CultureInfo("en-US");
                }

                // Si la langue de présentation est supportée alors ...
                if (m_supportedCultures.ContainsKey(language))
                {
                    // ... Retourner la langue de présentation de l'interface
                    culture = new CultureInfo(m_supportedCultures[language]);
                }
                else
                {
                    // ... Sinon retourner la langue par défaut qui est l'anglaise
                    culture = new CultureInfo("en-US");
                }

                // Retourner la langue des boîtes de dialogues
                return culture;
            }
        }
    }
}
