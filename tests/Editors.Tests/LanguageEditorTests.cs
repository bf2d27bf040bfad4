/*
 * Exercises LanguageDocument directly: adding languages and keys, filling each language's
 * dictionary and translating between them. GetTranslation goes from a text to its key, through the
 * source language's dictionary when one is named, then to the target's entry. AddLanguage and
 * UpdateDictionaries give every language an entry for every key.
 */
using LanguageEditor;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// LanguageEditor: the language document's own rules. Its save and reload can't run here:
    /// LanguageEditor (an AbstractEditor whose DocumentIcon names BitmapImage) does not load without
    /// PresentationCore, so GetLanguageDocument can't be called, and DataContractSerializer over
    /// LanguageDocument needs PresentationFramework.
    /// </summary>
    public class LanguageEditorTests
    {
        [Fact]
        public void TranslationGoesFromASourceTextThroughItsKey()
        {
            LanguageDocument document = new LanguageDocument();
            document.AddLanguage("English");
            document.AddLanguage("Français");
            document.AddKey("Start");
            document.AddKey("Stop");
            document.Languages[0].Dictionary["Start"] = "Start up";
            document.Languages[1].Dictionary["Start"] = "Démarrer";

            Assert.Equal("Démarrer", document.GetTranslation("Start", "Français", null, false));
            // An empty entry and an unknown target language both give the text back unchanged.
            Assert.Equal("Stop", document.GetTranslation("Stop", "Français", null, false));
            Assert.Equal("Start", document.GetTranslation("Start", "Deutsch", null, false));
            // Démarrer is found as Français's text for the key Start, so English's Start up is
            // returned; Arrêter matches no entry and comes back as given.
            Assert.Equal("Start up", document.GetTranslation("Démarrer", "English", "Français", false));
            Assert.Equal("Arrêter", document.GetTranslation("Arrêter", "English", "Français", false));
        }

        [Fact]
        public void NewLanguagesAndKeysReachEveryLanguageUntranslated()
        {
            LanguageDocument document = new LanguageDocument();
            Assert.True(document.AddLanguage("English"));
            document.AddKey("Start");
            document.Languages[0].Dictionary["Start"] = "Start up";

            Assert.True(document.AddLanguage("Français"));
            // A duplicate name is refused with false, and the first language added stays the
            // application language.
            Assert.False(document.AddLanguage("English"));
            Assert.Equal("English", document.ApplicationLanguage);
            // A language added later gets an empty entry for each existing key.
            Assert.Equal("", document.Languages[1].Dictionary["Start"]);

            // A new key (Stop) gets an empty entry in every language, and repeating an existing
            // key (Start) keeps its translations.
            document.UpdateDictionaries("Stop");
            document.UpdateDictionaries("Start");
            Assert.Equal("Start up", document.GetLanguagesDictionaries()["English"]["Start"]);
            Assert.Equal("", document.GetLanguagesDictionaries()["Français"]["Stop"]);

            // Removing the application language makes the remaining language the application
            // language.
            document.RemoveLanguage(document.Languages[0]);
            Assert.Equal(new[] { "Français" }, document.LanguagesNames);
            Assert.Equal("Français", document.ApplicationLanguage);
        }
    }
}
