/*
 * Routes language operations to handlers that other code registers on static events: reading and
 * setting the selected language, looking up a text by key, translating text, fetching
 * dictionaries, and broadcasting refresh notices. Each operation has a delegate type, an event, a
 * Register/Unregister pair and a static method that raises the event. Register first removes any
 * subscriber with the same method before adding, so registering one method repeatedly leaves a
 * single subscription. When nothing is registered, the raising methods fall back to returning the
 * key, null, an empty string or a new empty dictionary, or they do nothing.
 */
using System;
using System.Collections.Generic;

namespace Kernel.Helpers
{
    public class LanguageHelper
    {
        /// <summary>
        /// Global switch. When false, GetSelectedLanguage returns "" and SetSelectedLanguage does
        /// nothing. Key lookup, translation, dictionaries and notifications do not check it.
        /// </summary>
        public static bool IsLanguageEnabled = true;

        #region UpdateLanguageDictionary
        public delegate void UpdateLanguageDictionaryHandler(string newKey);
        public static event UpdateLanguageDictionaryHandler UpdateLanguageDictionaryEvent;
        /// <summary>
        /// Adds the handler once. If a subscriber with the same method is already on the event, it
        /// is removed first, so repeated calls do not make the handler run more than once per
        /// raise.
        /// </summary>
        public static void RegisterUpdateLanguageDictionary(UpdateLanguageDictionaryHandler handler)
        {
            if (UpdateLanguageDictionaryEvent == null)
            {
                UpdateLanguageDictionaryEvent += handler;
            }
            else
            {
                // Matching is by method only, so this also removes a subscription of the same
                // method made on a different object instance before the new one is added.
                UnregisterUpdateLanguageDictionary(handler);
                UpdateLanguageDictionaryEvent += handler;
            }
        }
        public static void UnregisterUpdateLanguageDictionary(UpdateLanguageDictionaryHandler handler)
        {
            if (UpdateLanguageDictionaryEvent != null)
            {
                // GetInvocationList returns a separate array, so removing from the event inside
                // the loop does not disturb the iteration.
                foreach (var item in UpdateLanguageDictionaryEvent.GetInvocationList())
                {
                    // Compares only the MethodInfo and not the Target, so every subscription that
                    // points at this method is removed, whatever instance it was bound to.
                    if (item.Method == handler.Method)
                    {
                        UpdateLanguageDictionaryEvent -= (UpdateLanguageDictionaryHandler)item;
                    }
                }
            }
        }
        public static void UpdateLanguageDictionary(string newKey)
        {
            // Copies the event into a local first, so an unsubscribe made between the null check
            // and the call cannot leave a null delegate to invoke.
            var tmp = UpdateLanguageDictionaryEvent;
            if (tmp != null)
            {
                tmp.Invoke(newKey);
            }
        }
        #endregion
        #region HTML
        /// <summary>
        /// Builds the text of a GetLanguageValue('...') call for embedding in page script. For
        /// example, "It's" with endLine true gives GetLanguageValue('It*SV_SQ*s'); followed by a
        /// newline. Null or empty input returns '' with no terminator, whatever endLine is.
        /// </summary>
        public static string GetHtmlLanguegeValue(string text, bool endLine = true)
        {
            if (String.IsNullOrEmpty(text))
                return "''";

            // Backslashes are doubled first so that the \n sequences added later are not doubled
            // again. "\r\n" is replaced before "\n"; in the other order a Windows line ending
            // would leave a stray carriage return in front of \n.
            return "GetLanguageValue('" + text.Replace("\\", "\\\\")
                              .Replace("'", "*SV_SQ*")
                              .Replace("\r\n", "\\n")
                              .Replace("\n", "\\n") + "')" + (endLine ? ";\n" : "");
        }

        #endregion
        #region GetSelectedLanguage
        public delegate string GetSelectedLanguageHandler();
        public static event GetSelectedLanguageHandler GetSelectedLanguageEvent;
        public static void RegisterGetSelectedLanguage(GetSelectedLanguageHandler handler)
        {
            if (GetSelectedLanguageEvent == null)
            {
                GetSelectedLanguageEvent += handler;
            }
            else
            {
                UnregisterGetSelectedLanguage(handler);
                GetSelectedLanguageEvent += handler;
            }
        }
        public static void UnregisterGetSelectedLanguage(GetSelectedLanguageHandler handler)
        {
            if (GetSelectedLanguageEvent != null)
            {
                foreach (var item in GetSelectedLanguageEvent.GetInvocationList())
                {
                    if (item.Method == handler.Method)
                    {
                        GetSelectedLanguageEvent -= (GetSelectedLanguageHandler)item;
                    }
                }
            }
        }
        /// <summary>
        /// Returns "" when languages are disabled, and null when no handler is registered. Callers
        /// can use these two results to tell the cases apart.
        /// </summary>
        public static string GetSelectedLanguage()
        {
            if (!IsLanguageEnabled)
            {
                return "";
            }
            var tmp = GetSelectedLanguageEvent;
            if (tmp != null)
            {
                // If several different methods are subscribed, all of them run and the value
                // returned is the one from the last handler in the invocation list.
                return tmp.Invoke();
            }
            return null;
        }
        #endregion
        #region SetSelectedLanguage
        public delegate void SetSelectedLanguageHandler(string language);
        public static event SetSelectedLanguageHandler SetSelectedLanguageEvent;
        public static void RegisterSetSelectedLanguage(SetSelectedLanguageHandler handler)
        {
            if (SetSelectedLanguageEvent == null)
            {
                SetSelectedLanguageEvent += handler;
            }
            else
            {
                UnregisterSetSelectedLanguage(handler);
                SetSelectedLanguageEvent += handler;
            }
        }
        public static void UnregisterSetSelectedLanguage(SetSelectedLanguageHandler handler)
        {
            if (SetSelectedLanguageEvent != null)
            {
                foreach (var item in SetSelectedLanguageEvent.GetInvocationList())
                {
                    if (item.Method == handler.Method)
                    {
                        SetSelectedLanguageEvent -= (SetSelectedLanguageHandler)item;
                    }
                }
            }
        }
        /// <summary>
        /// Forwards the new language to every subscriber, but only while IsLanguageEnabled is true.
        /// Otherwise the call is silently ignored.
        /// </summary>
        public static void SetSelectedLanguage(string language)
        {
            if (!IsLanguageEnabled)
            {
                return;
            }
            var tmp = SetSelectedLanguageEvent;
            if (tmp != null)
            {
                tmp.Invoke(language);
            }
        }
        #endregion
        #region GetLanguageValue
        public delegate string GetLanguageValueHandler(string key);
        public static event GetLanguageValueHandler GetLanguageValueEvent;
        public static void RegisterGetLanguageValue(GetLanguageValueHandler handler)
        {
            if (GetLanguageValueEvent == null)
            {
                GetLanguageValueEvent += handler;
            }
            else
            {
                UnregisterGetLanguageValue(handler);
                GetLanguageValueEvent += handler;
            }
        }
        public static void UnregisterGetLanguageValue(GetLanguageValueHandler handler)
        {
            if (GetLanguageValueEvent != null)
            {
                foreach (var item in GetLanguageValueEvent.GetInvocationList())
                {
                    if (item.Method == handler.Method)
                    {
                        GetLanguageValueEvent -= (GetLanguageValueHandler)item;
                    }
                }
            }
        }
        /// <summary>
        /// Falls back to the key itself both when no handler is registered and when the handler
        /// returns null or empty. For example, key "Save" with a handler returning "" gives "Save".
        /// The result is null or empty only if the key is.
        /// </summary>
        public static string GetLanguageValue(string key)
        {
            GetLanguageValueHandler localGetLanguageValueEvent = GetLanguageValueEvent;
            string text = localGetLanguageValueEvent != null ? localGetLanguageValueEvent(key) : key;
            if (!String.IsNullOrEmpty(text))
                return text;

            return key;
        }
        #endregion
        #region GetLanguageTranslation
        public delegate string GetLanguageTranslationHandler(string text, string targetLanguage, string sourceLanguage);
        public static event GetLanguageTranslationHandler GetLanguageTranslationEvent;
        public static void RegisterGetLanguageTranslation(GetLanguageTranslationHandler handler)
        {
            if (GetLanguageTranslationEvent == null)
            {
                GetLanguageTranslationEvent += handler;
            }
            else
            {
                UnregisterGetLanguageTranslation(handler);
                GetLanguageTranslationEvent += handler;
            }
        }
        public static void UnregisterGetLanguageTranslation(GetLanguageTranslationHandler handler)
        {
            if (GetLanguageTranslationEvent != null)
            {
                foreach (var item in GetLanguageTranslationEvent.GetInvocationList())
                {
                    if (item.Method == handler.Method)
                    {
                        GetLanguageTranslationEvent -= (GetLanguageTranslationHandler)item;
                    }
                }
            }
        }
        /// <summary>
        /// Passes null as the source language, so the handler must infer or ignore it. Returns null
        /// when no translator is registered, not the original text.
        /// </summary>
        public static string GetLanguageTranslation(string text, string targetLanguage)
        {
            var tmp = GetLanguageTranslationEvent;
            if (tmp != null)
            {
                return tmp.Invoke(text, targetLanguage, null);
            }
            return null;
        }
        /// <summary>
        /// Same as the two-argument overload but with an explicit source language, forwarded
        /// unchanged.
        /// </summary>
        public static string GetLanguageTranslation(string text, string targetLanguage, string sourceLanguage)
        {
            var tmp = GetLanguageTranslationEvent;
            if (tmp != null)
            {
                return tmp.Invoke(text, targetLanguage, sourceLanguage);
            }
            return null;
        }
        #endregion
        #region GetLanguagesDictionaries
        public delegate Dictionary<string, Dictionary<string, string>> GetLanguagesDictionariesHandler();
        public static event GetLanguagesDictionariesHandler GetLanguagesDictionariesEvent;
        public static void RegisterGetLanguagesDictionaries(GetLanguagesDictionariesHandler handler)
        {
            if (GetLanguagesDictionariesEvent == null)
            {
                GetLanguagesDictionariesEvent += handler;
            }
            else
            {
                UnregisterGetLanguagesDictionaries(handler);
                GetLanguagesDictionariesEvent += handler;
            }
        }
        public static void UnregisterGetLanguagesDictionaries(GetLanguagesDictionariesHandler handler)
        {
            if (GetLanguagesDictionariesEvent != null)
            {
                foreach (var item in GetLanguagesDictionariesEvent.GetInvocationList())
                {
                    if (item.Method == handler.Method)
                    {
                        GetLanguagesDictionariesEvent -= (GetLanguagesDictionariesHandler)item;
                    }
                }
            }
        }
        public static Dictionary<string, Dictionary<string, string>> GetLanguagesDictionaries()
        {
            // When no handler is registered or the handler returns null, a new empty dictionary is
            // created on every call, so callers never receive null.
            return GetLanguagesDictionariesEvent?.Invoke() ?? new Dictionary<string, Dictionary<string, string>>();
        }
        #endregion
        #region UpdateGraphicsOpened
        public delegate void UpdateGraphicsOpenedHandler();
        public static event UpdateGraphicsOpenedHandler UpdateGraphicsOpenedEvent;
        /// <summary>
        /// Follows the same replace-then-add rule as the other Register methods, though its partner
        /// is spelled UnRegister here.
        /// </summary>
        public static void RegisterUpdateGraphicsOpened(UpdateGraphicsOpenedHandler handler)
        {
            if (UpdateGraphicsOpenedEvent == null)
            {
                UpdateGraphicsOpenedEvent += handler;
            }
            else
            {
                UnRegisterUpdateGraphicsOpened(handler);
                UpdateGraphicsOpenedEvent += handler;
            }
        }
        public static void UnRegisterUpdateGraphicsOpened(UpdateGraphicsOpenedHandler handler)
        {
            if (UpdateGraphicsOpenedEvent != null)
            {
                foreach (var item in UpdateGraphicsOpenedEvent.GetInvocationList())
                {
                    if (item.Method == handler.Method)
                    {
                        UpdateGraphicsOpenedEvent -= (UpdateGraphicsOpenedHandler)item;
                    }
                }
            }
        }
        /// <summary>
        /// Notifies every subscriber with no arguments. Nothing happens when there are none, and
        /// IsLanguageEnabled is not consulted.
        /// </summary>
        public static void UpdateGraphicsOpened()
        {
            var tmp = UpdateGraphicsOpenedEvent;
            if (tmp != null)
            {
                tmp.Invoke();
            }
        }
        #endregion
    }
}
