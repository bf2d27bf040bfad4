/*
 * Keeps the WhatsApp entries of the project settings. CreateWhatsApp finds an entry by alias,
 * ignoring case, and edits a clone of it or a new one. It checks the phone number and alias,
 * copies the remaining properties onto the setting by reflection, and only then stores it in
 * ProjectSettingsHandler.WhatsApps and saves. DeleteWhatsApp looks the entry up through
 * GetWhatsAppSettings, removes it and saves. Both methods report failures as logged errors with
 * numeric codes rather than exceptions, and PlayToneAsync runs Console.Beep on a pool thread so
 * the caller is not held for the tone's duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ConfigSuite.Internationalization;
using ConfigSuite.Notifications;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace ZentaDex.Libs
{
    // Written from their callers (SVApplications.AliasesAndPrint and .ViewersAndSettings, 033 HelpersService): the tone Beep plays,
    // and the WhatsApp settings created and deleted as LocalHelper does the e-mail ones.
    public abstract partial class SVApplications
    {
        /// <summary>Plays the tone on a worker thread, so the script goes on at once.</summary>
        private static Task PlayToneAsync(int frequency, int duration)
        {
            // Beep does not await the returned task, so an exception thrown by Console.Beep ends
            // up on that task and not in the caller.
            return Task.Run(() => Console.Beep(frequency, duration));
        }

        public partial class LocalHelper
        {
            /// <summary>
            /// Creates the WhatsApp setting of the alias, or changes it when it exists, from the
            /// properties ("PhoneNumber" or "Phone", "TwilioAccountSID", "TwilioAuthToken", "Alias",
            /// "IsSender"). 0 when saved; 1 empty or duplicated alias, 2 empty phone number, 3 no
            /// phone number for a new setting, 5 a phone number Twilio does not take, 6 a property
            /// the setting has not, 7 a value of the wrong type.
            /// </summary>
            public static int CreateWhatsApp(string alias, Dictionary<string, string> properties)
            {
                // WhatsApp errors are logged under the email source, mostly with the email message
                // texts.
                const RuntimeSource source = RuntimeSource.Email;
                if (string.IsNullOrEmpty(alias))
                {
                    RuntimeLogger.Log(MessageSeverity.Error, source, StringTable.Notification_Email_EmptyAlias);
                    return 1;
                }

                List<WhatsAppSetting> settings = ProjectSettingsHandler.WhatsApps;
                WhatsAppSetting setting = settings.FirstOrDefault(w => alias.Equals(w.Alias, StringComparison.OrdinalIgnoreCase));
                // The index is taken from the original object before cloning, because the clone is
                // not in the list; -1 marks the create path for the rest of the method.
                int index = setting == null ? -1 : settings.IndexOf(setting);
                // Edits go to a clone, so any early return leaves the stored entry unchanged.
                setting = setting == null ? new WhatsAppSetting { Alias = alias } : (WhatsAppSetting)setting.Clone();

                // The copy ignores case, so keys such as "phonenumber" or "ALIAS" match the
                // lookups below. It also turns a null dictionary into an empty one and lets the
                // Remove calls below take keys without changing the caller's dictionary.
                properties = new Dictionary<string, string>(properties ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
                // "PhoneNumber" is tried first, then "Phone". Removing the key keeps the
                // reflection loop from setting the phone again without the trim and pattern
                // checks.
                if (properties.Remove("PhoneNumber", out string phone) || properties.Remove(nameof(WhatsAppSetting.Phone), out phone))
                {
                    phone = phone?.Trim();
                    if (string.IsNullOrEmpty(phone))
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, source, string.Format(StringTable.SVApplications_SendWhatsApp_InvalidPhoneNumber, phone));
                        return 2;
                    }
                    // An empty number has already returned 2, so code 5 always means a non-empty
                    // number that the pattern rejects.
                    if (!RegularExpressions.TwilioPhoneNumber.IsMatch(phone))
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, source, string.Format(StringTable.SVApplications_SendWhatsApp_InvalidPhoneNumber, phone));
                        return 5;
                    }
                    setting.Phone = phone;
                }
                else if (index == -1)
                {
                    // An existing entry keeps its phone when none is given; only a new entry needs
                    // one.
                    RuntimeLogger.Log(MessageSeverity.Error, source, string.Format(StringTable.SVApplications_SendWhatsApp_InvalidPhoneNumber, ""));
                    return 3;
                }

                // The Alias key stays in the dictionary and is set by the loop below. A rename
                // that differs only in case skips the check, which would otherwise find this very
                // entry.
                if (properties.TryGetValue(nameof(WhatsAppSetting.Alias), out string newAlias) && !alias.Equals(newAlias, StringComparison.OrdinalIgnoreCase))
                {
                    // A null or empty new alias, or one held by another entry in any casing,
                    // returns 1; e.g. renaming "Ops" to "SUPPORT" fails when "support" exists.
                    if (string.IsNullOrEmpty(newAlias) || settings.Any(w => newAlias.Equals(w.Alias, StringComparison.OrdinalIgnoreCase)))
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, source, string.Format(StringTable.Notification_Email_DuplicatedAlias, newAlias));
                        return 1;
                    }
                }

                foreach (KeyValuePair<string, string> pair in properties)
                {
                    // IgnoreCase lets a key such as "issender" reach IsSender. Only public string
                    // and bool properties can be set, so an unknown name or any other type returns
                    // 6.
                    PropertyInfo p = typeof(WhatsAppSetting).GetProperty(pair.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                    if (p == null || (p.PropertyType != typeof(string) && p.PropertyType != typeof(bool)))
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, source, string.Format(StringTable.Notification_Email_InvalidProperty, pair.Key));
                        return 6;
                    }
                    if (p.PropertyType == typeof(bool))
                    {
                        // bool.TryParse takes "true" or "false" in any casing, so "True" sets the
                        // flag while "yes" or "1" returns 7.
                        if (!bool.TryParse(pair.Value, out bool flag))
                        {
                            RuntimeLogger.Log(MessageSeverity.Error, source, string.Format(StringTable.Notification_Email_InvalidPropertyValue, pair.Key));
                            return 7;
                        }
                        p.SetValue(setting, flag);
                    }
                    else
                    {
                        p.SetValue(setting, pair.Value);
                    }
                }

                // An index of -1 appends the new entry; otherwise the clone replaces the original
                // at the position found before cloning.
                if (index == -1)
                    settings.Add(setting);
                else
                    settings[index] = setting;
                // Saving happens only here, after every check has passed.
                ProjectSettingsHandler.saveProjectSettings();
                return 0;
            }

            /// <summary>Deletes the WhatsApp setting of the alias: 0 when deleted, 1 empty alias, 2 no such alias.</summary>
            public static int DeleteWhatsApp(string alias)
            {
                if (string.IsNullOrEmpty(alias))
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Email, StringTable.Notification_Email_EmptyAlias);
                    return 1;
                }
                // The lookup ignores case, so "Ops" deletes an entry stored as "OPS"; a null alias
                // has already returned 1.
                WhatsAppSetting setting = GetWhatsAppSettings(alias);
                if (setting == null)
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Email, string.Format(StringTable.Notification_Email_NotFound, alias));
                    return 2;
                }
                ProjectSettingsHandler.WhatsApps.Remove(setting);
                ProjectSettingsHandler.saveProjectSettings();
                return 0;
            }
        }
    }
}
