using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings.LogLevel;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;

namespace LanguageEditor
{
    /// <summary>
    /// The project's languages. Each maps the project's texts (the keys: the texts written in the
    /// graphics) to their text in that language; an empty text is not translated yet, and the key
    /// stands for it.
    /// </summary>
    [DataContract(Name = "LanguageDocument", Namespace = "LanguageEditor")]
    public class LanguageDocument : AbstractDocument
    {
        [DataMember(Name = "Languages")]
        private List<Language> languages = new List<Language>();

        [DataMember(Name = "IsLanguageEnabled")]
        private bool isLanguageEnabled = true;

        [DataMember(Name = "ApplicationLanguage")]
        private string applicationLanguage = "";

        public List<Language> Languages
        {
            get { return languages; }
        }

        public List<string> LanguagesNames
        {
            get { return languages.Select(language => language.Name).ToList(); }
        }

        /// <summary>Whether the application translates its texts at all.</summary>
        public bool IsLanguageEnabled
        {
            get { return isLanguageEnabled; }
            set { isLanguageEnabled = value; }
        }

        /// <summary>The language the application shows when none is asked for.</summary>
        public string ApplicationLanguage
        {
            get { return applicationLanguage; }
            set { applicationLanguage = value; }
        }

        /// <summary>
        /// Adds a language holding every key of the others, untranslated; false when the name is
        /// empty or taken. The first language becomes the application language.
        /// </summary>
        public bool AddLanguage(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || languages.Exists(language => language.Name == name))
            {
                return false;
            }

            Language added = new Language(name);
            foreach (string key in languages.SelectMany(language => language.Dictionary.Keys).Distinct().ToList())
            {
                added.Dictionary.Add(key, "");
            }
            languages.Add(added);

            if (string.IsNullOrEmpty(applicationLanguage))
            {
                applicationLanguage = name;
            }
            return true;
        }

        public void RemoveLanguage(Language language)
        {
            languages.Remove(language);
            if (applicationLanguage == language.Name)
            {
                applicationLanguage = languages.Count > 0 ? languages[0].Name : "";
            }
        }

        /// <summary>Adds the key, untranslated, to each language that lacks it; true when one did.</summary>
        public bool AddKey(string key)
        {
            bool added = false;
            foreach (Language language in languages)
            {
                if (!language.Dictionary.ContainsKey(key))
                {
                    language.Dictionary.Add(key, "");
                    added = true;
                }
            }
            return added;
        }

        /// <summary>
        /// A text of the project became translatable (LanguageHelper.UpdateLanguageDictionary): a
        /// new key is written to the document's file at once, so the language view finds it.
        /// </summary>
        public void UpdateDictionaries(string key)
        {
            if (!string.IsNullOrEmpty(key) && AddKey(key) && HasFile)
            {
                Save();
            }
        }

        /// <summary>Each language's name with its texts by key.</summary>
        public Dictionary<string, Dictionary<string, string>> GetLanguagesDictionaries()
        {
            return languages.ToDictionary(language => language.Name, language => language.Dictionary);
        }

        /// <summary>
        /// The text of a key in targetLanguage. With a sourceLanguage, text is that language's text
        /// and its key is looked up first. Whatever has no translation comes back as given.
        /// </summary>
        public string GetTranslation(string text, string targetLanguage, string sourceLanguage, bool writeLogger)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            if (sourceLanguage != null)
            {
                string key = FindLanguage(sourceLanguage, writeLogger)?.Dictionary.FirstOrDefault(pair => pair.Value == text).Key;
                if (key == null)
                {
                    return text;
                }
                text = key;
            }

            Language target = FindLanguage(targetLanguage, writeLogger);
            string translation;
            if (target == null || !target.Dictionary.TryGetValue(text, out translation) || string.IsNullOrEmpty(translation))
            {
                return text;
            }
            return translation;
        }

        private Language FindLanguage(string name, bool writeLogger)
        {
            Language found = languages.Find(language => language.Name == name);
            if (found == null && writeLogger)
            {
                RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.SVLanguageEditor, string.Format(StringTable.Language_LanguageNotFound, name));
            }
            return found;
        }

        /// <summary>
        /// The project has one language document, at a fixed path: it is written there, never
        /// through Save As.
        /// </summary>
        public override void Save()
        {
            HasFile = true;
            base.Save();
            LanguageEditor.OnDocumentSaved(this);
        }
    }
}
