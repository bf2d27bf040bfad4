/*
 * Generates two JavaScript files for a document's web output. One is Language.js: each language
 * dictionary from LanguageHelper becomes a JS object literal named dicLang plus a sanitised
 * language key, followed by translation helper functions whose full set depends on whether
 * language support is enabled. The other joins a dictionary of control script snippets into one
 * per-document NetControl file. Both methods delete any existing target file before writing, and
 * both catch and log exceptions through Logger instead of rethrowing them.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        private void WriteLanguageScript(string webDebugPath)
        {
            // Backslashes become forward slashes before the file name is appended, so "C:\out\web"
            // yields "C:/out/web/Language.js".
            string filename = webDebugPath.Replace("\\", "/") + "/Language.js";
            StreamWriter stw = null;
            string exceptionMessage = "";
            try
            {
                // Every character that is not an ASCII letter or digit becomes an underscore, so a
                // key "en-US" produces the variable dicLangen_US. The emitted JS functions apply
                // the same kind of replacement before looking up window['dicLang' + ...], which
                // lets them find that variable.
                Regex rgx = new Regex("[^A-Za-z0-9]");
                string data = "";

                // Create all languages dictionaries
                foreach (var languageDict in LanguageHelper.GetLanguagesDictionaries())
                {
                    string language = rgx.Replace(languageDict.Key, "_");
                    
                    List<string> dictJsonList = new List<string>();

                    // Generate js compatible JSON dictionary
                    foreach (KeyValuePair<string, string> keyval in languageDict.Value)
                    {
                        // JsonConvert.ToString returns a quoted and escaped JSON string literal,
                        // so quotes, backslashes or newlines in keys and values cannot break the
                        // generated object literal.
                        string key = JsonConvert.ToString(keyval.Key);
                        string value = JsonConvert.ToString(keyval.Value);
                        
                        // A pair ("Hello", "Hallo") becomes the line \t"Hello": "Hallo", and the
                        // entries are later joined with commas.
                        dictJsonList.Add($"\t{key}: {value}");
                    }
                    
                    // Each block declares a top-level var, which a classic non-module script
                    // exposes as a window property; the runtime lookups by window['dicLang' +
                    // name] depend on this.
                    data += $@"
var dicLang{language} = {{
{String.Join(", \n", dictJsonList)}
}};
";

                }
                
                // Define translation functions
                {
                    // GetLanguageTranslation is emitted whether or not language support is
                    // enabled. When a source language is given, it searches that dictionary for
                    // the key whose value equals the text, then looks that key up in the target
                    // dictionary, defaulting to AppLanguage. Every failure logs an error code
                    // through RuntimePredefineLog and returns the text it has so far. A successful
                    // result has each *SV_SQ* marker replaced by a single quote.
                    data += @"


function GetLanguageTranslation(text, targetLanguage = null, sourceLanguage = null) {
    const ERR_EMPTY_DICTIONARY = 0;
    const ERR_LANGUAGE_DOCUMENT_NOT_FOUND = 1;
    const ERR_TARGET_LANGUAGE_EMPTY = 2;
    const ERR_LANGUAGE_NOT_FOUND = 3;
    const ERR_TEXT_INPUT_EMPTY = 4;
    const ERR_TRANSLATION_NOT_FOUND = 5;
    const ERR_SOURCE_LANGUAGE_EMPTY = 6;

    if (!text) {
        RuntimePredefineLog(ERR_TEXT_INPUT_EMPTY);
        return text;
    }

    if (sourceLanguage === """") {
        RuntimePredefineLog(ERR_SOURCE_LANGUAGE_EMPTY);
        return text;
    }

    if (sourceLanguage) {
        let sourceDictionary = window['dicLang' + sourceLanguage.replace(/[^\w]/g, ""_"")];
        if (!sourceDictionary) {
            RuntimePredefineLog(ERR_LANGUAGE_NOT_FOUND, sourceLanguage);
            return text;
        }

        if (!Object.entries(sourceDictionary).length) {
            RuntimePredefineLog(ERR_EMPTY_DICTIONARY, sourceLanguage);
            return text;
        }

        let keyText = Object.keys(sourceDictionary).find(item => sourceDictionary[item] === text);
        if (!keyText) {
            RuntimePredefineLog(ERR_TRANSLATION_NOT_FOUND, text, targetLanguage, sourceLanguage);
            return text;
        }

        text = keyText;
    }

    if (!targetLanguage) {
        if (!AppLanguage) {
            RuntimePredefineLog(ERR_TARGET_LANGUAGE_EMPTY);
            return text;
        }
        
        targetLanguage = AppLanguage;
    }
    
    let dictionary = window['dicLang' + targetLanguage.replace(/[^\w]/g, ""_"")];
    if (!dictionary) {
        RuntimePredefineLog(ERR_LANGUAGE_NOT_FOUND, targetLanguage);
        return text;
    }

    if (!Object.entries(dictionary).length) {
        RuntimePredefineLog(ERR_EMPTY_DICTIONARY, targetLanguage);
        return text;
    }

    let translation = dictionary[text];
    if (!translation) {
        RuntimePredefineLog(ERR_TRANSLATION_NOT_FOUND, text, targetLanguage);
        return text;
    }

    return translation.split(""*SV_SQ*"").join(""'"");
}";
                    // With language support enabled, GetLanguageValue, GetLanguage and SetLanguage
                    // are emitted; otherwise only a pass-through GetLanguageValue is written.
                    if (LanguageHelper.IsLanguageEnabled)
                    {
                        data += "\nfunction GetLanguageValue(key) {\n";
                        data += "\tvar dic = window['dicLang' + AppLanguage.replace(/[^\\w]/g, \"_\")];\n";
                        data += "\tif (dic !== null && dic !== undefined) {\n";
                        // A key that is missing or maps to an empty value falls back to the key
                        // itself.
                        data += "\t\tvar value = dic[key];\n";
                        data += "\t\tif (value !== undefined && value !== '' && value !== null) {\n";
                        data += "\t\t\tif(value.includes(\"*SV_SQ*\"))\n";
                        data += "\t\t\t\tvalue = value.split(\"*SV_SQ*\").join(\"'\");\n";
                        data += "\t\t\treturn value;\n";
                        data += "\t\t}\n";
                        data += "\t}\n";
                        data += "\treturn key;\n";
                        data += "}\n\n";

                        data += "function GetLanguage() {\n";
                        data += "\treturn AppLanguage;\n";
                        data += "}\n\n";

                        // SetLanguage saves the language in a selectedLanguage cookie and then
                        // calls an optional page callback named after the last path segment of
                        // docName. For docName "folder/Main" it calls window.Main_LanguageChanged
                        // if that exists. For an unknown language it still stores AppLanguage and
                        // returns false.
                        data += "function SetLanguage(language) {\n";
                        data += "\tvar dic = window['dicLang' + language.replace(/[^\\w]/g, \"_\")];\n";
                        data += "\tif (dic !== null && dic !== undefined) {\n";
                        data += "\t\tAppLanguage = language;\n";
                        data += "\t\twindow.document.cookie = \"selectedLanguage=\" + AppLanguage + \"; path=/\";\n";
                        data += "\t\tlet languageFuncName = docName;\n";
                        data += "\t\tif (docName.includes('/')) {\n;";
                        data += "\t\t\tlet splitDocName = docName.split('/');\n";
                        data += "\t\t\tlanguageFuncName = splitDocName[splitDocName.length - 1];\n";
                        data += "\t\t}";
                        data += "\t\tlanguageFuncName += '_LanguageChanged';\n";
                        data += "\t\tif(window[languageFuncName] !== undefined) {\n";
                        data += "\t\t\twindow[languageFuncName]();\n";
                        data += "\t\t}\n";
                        data += "\t\treturn true;\n";
                        data += "\t} else {\n";
                        data += "\tAppLanguage = language; // To not continuously enter this function with an invalid language\n";
                        data += "\treturn false;\n";
                        data += "\t}";
                        data += "}";
                    }
                    else
                    {
                        // With language support disabled, lookups return the key unchanged.
                        data += "\nfunction GetLanguageValue(key) {\n";
                        data += "return key;\n";
                        data += "}\n";
                    }
				}

                // The old file is deleted before the new content is written.
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }

                stw = new StreamWriter(filename);
                stw.WriteLine(data);
            }
            catch (Exception ex)
            {
                // The message is built from StringTable.HTMLFileError with the document name and
                // exception text, then logged at ERROR. Nothing is rethrown, so the caller carries
                // on.
                exceptionMessage = string.Format(StringTable.HTMLFileError, FullNameDocument, ex.Message);
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, new MessageData(exceptionMessage, FullNameDocument, null, Path, ex, GetEditorReference()));
            }
            finally
            {
                // This cleanup runs on both success and failure. The null check covers exceptions
                // thrown before the writer was created.
                if (stw != null)
                {
                    stw.Dispose();
                    stw.Close();
                    stw = null;
                }
            }
        }

        /// <summary>
        /// Writes the collected control scripts for this document into dprPath.
        /// </summary>
        private void WriteNetControlScript(string dprPath, Dictionary<string, string> netControlCode)
        {
            // An empty dictionary writes nothing, and any file left by an earlier run stays in
            // place.
            if (netControlCode.Count > 0)
            {
                // Backslashes in FullNameDocument become underscores, so "Screens\Main" gives
                // "NetControlScreens_Main.js".
                string filename = dprPath.Replace("\\", "/") + "/NetControl" + FullNameDocument.Replace("\\", "_") + ".js";
                StreamWriter stw = null;
                string exceptionMessage = "";
                try
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();

                    // Only the values are written, one per line, in the dictionary's enumeration
                    // order; the keys are not used.
                    foreach (var item in netControlCode)
                    {
                        sb.AppendLine(item.Value);
                    }

                    string data = sb.ToString();

                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }

                    stw = new StreamWriter(filename);
                    stw.WriteLine(data);
                }
                catch (Exception ex)
                {
                    // Failures are logged the same way as in WriteLanguageScript.
                    exceptionMessage = string.Format(StringTable.HTMLFileError, FullNameDocument, ex.Message);
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, new MessageData(exceptionMessage, FullNameDocument, null, Path, ex, GetEditorReference()));
                }
                finally
                {
                    if (stw != null)
                    {
                        stw.Dispose();
                        stw.Close();
                        stw = null;
                    }
                }
            }
        }
    }
}
