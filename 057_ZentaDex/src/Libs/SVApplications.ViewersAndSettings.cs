using ConfigSuite.Internationalization;
using ConfigSuite.Notifications;
using ConfigSuite.RuntimeConfiguration;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.ProjectInfo;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using EmailSettings = ConfigSuite.ProjectSettings;
using ProjectSettings = ConfigSuite.ProjectSettings;

namespace ZentaDex.Libs
{
    public abstract partial class SVApplications
    {
        /// <summary>
        /// Plays a tone after validating its range; invalid input is logged as an error instead of
        /// thrown, so scripts keep running.
        /// </summary>
        [DrasaLin("void Beep(int frequency, int duration)", "SVFunctionLibrary_SVApplications_Beep2")]
        public static void Beep(int frequency, int duration)
        {
            #region Local functions
            void showInvalidDurationMessage()
            {
                string message = StringTable.SVApplications_Beep_InvalidDuration;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.PHI, message);
            }
            void showInvalidFrequencyMessage()
            {
                string message = StringTable.SVApplications_Beep_InvalidFrequency;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.PHI, message);
            }

            string exceptionMensage = "";
            try
            {
                // Frequencies from 37 to 24000 Hz inclusive are accepted; anything outside logs an
                // error and plays nothing. The duration is checked only once the frequency is
                // valid, so a call with both values bad logs only the frequency error.
                if (frequency >= 37 && frequency <= 24000) // The audio frequency specified in hertz (Hz).
                {
                    if (duration <= 0)
                    {
                        showInvalidDurationMessage();
                        return;
                    }
                    else
                    {
                        // The tone is started without being awaited, so this method returns before
                        // it finishes, and faults raised later are not caught by the handler
                        // below.
                        PlayToneAsync(frequency, duration);
                    }
                }
                else
                {
                    showInvalidFrequencyMessage();
                }
            }
            catch (Exception ex)
            {
                exceptionMensage = string.Format(StringTable.SVApplications_Beep_Exception, ex.Message);
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.PHI, exceptionMensage);
            }
            #endregion
        }

        [DrasaLin("List<string> GetConnectedViewers()", "SVFunctionLibrary_SVApplications_GetConnectedViewers")]
        public static List<string> GetConnectedViewers()
        {
            // While the viewer tag manager runs, the list comes from the clients service;
            // otherwise the license info supplies it. Both are called with true.
            if (ViewerTagManager.IsRunning)
                return ClientsServiceClient.GetConnectedViewers(true);
            else //Is Designer
                return LicenseInfo.GetConnectedViewers(true);
        }

        [DrasaLin("void DisconnectViewer(string ip)", "SVFunctionLibrary_SVApplications_DisconnectViewerByIp")]
        public static void DisconnectViewerByIp(string ip)
        {
            // Same split as GetConnectedViewers: the service client is used at runtime and the
            // local helper otherwise.
            if (ViewerTagManager.IsRunning)
                ClientsServiceClient.DisconnectViewerByIp(ip);
            else //Is Designer
                ClientsHelper.DisconnectViewerByIp(ip);
        }

        [DrasaLin("void DisconnectViewer(string id)", "SVFunctionLibrary_SVApplications_DisconnectViewerById")]
        public static void DisconnectViewerById(string id)
        {
            if (ViewerTagManager.IsRunning)
                ClientsServiceClient.DisconnectViewerById(id);
            else //Is Designer
                ClientsHelper.DisconnectViewerById(id);
        }

        [DrasaLin("string GetCurrentId()", "SVFunctionLibrary_SVApplications_GetCurrentId")]
        public static string GetCurrentId()
        {
            // The id is this process's GUID, so it is the same for every call within one process
            // and differs between processes.
            return Program.ProcessGuid.ToString();
        }

        /// <summary>
        /// Encapsulate operational helpers to use email settings and properties.
        /// </summary>
        public partial class LocalHelper
        {
            /// <summary>
            /// The dictionary is case-insensitive so callers can read keys in any casing. SMTP
            /// fields use the short keys "SmtpHost" and "SmtpPort", which CreateEmail maps back to
            /// the real property names. The password is included in plain form.
            /// </summary>
            private static Dictionary<string, string> BuildEmailDictionary(EmailSetting a)
            {
                Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                result.Add(nameof(EmailSetting.Alias), a.Alias);
                result.Add(nameof(EmailSetting.Email), a.Email);
                result.Add(nameof(EmailSetting.Password), a.Password);
                result.Add(nameof(EmailSetting.DisplayName), a.DisplayName);
                result.Add("SmtpHost", a.SmtpClientHost);
                result.Add("SmtpPort", a.SmtpClientPort.ToString());
                return result;
            }

            /// <summary>
            /// Gets a string list with all email aliases existing on project settings.
            /// </summary>
            /// <returns>A list of strings with all email aliases.</returns>
            public static List<String> GetEmailList()
            {
                return EmailSettings.ProjectSettingsHandler.Emails.Select(e => e.Alias).ToList();
            }

            /// <summary>
            /// Gets the email settings for a specific alias.
            /// </summary>
            /// <param name="alias">The email setting alias string identification.</param>
            /// <returns>A <see cref="EmailSetting"/> with the email settings
            /// if <paramref name="alias"/> is found,
            /// or <see langword="null"/> if not.</returns>
            public static EmailSetting GetEmailSettings(String alias)
            {
                // Throws if alias is null, because Equals is called on it; an unknown alias
                // returns null.
                return EmailSettings.ProjectSettingsHandler.Emails
                    .FirstOrDefault(e => alias.Equals(e.Alias, StringComparison.OrdinalIgnoreCase));
            }

            /// <summary>
            /// Gets the email settings for a specific alias as a dictionary with the email propeties.
            /// </summary>
            /// <param name="alias">The email setting alias string identification.</param>
            /// <returns>A dictionary with the email settings
            /// if <paramref name="alias"/> is found,
            /// or <see langword="null"/> if not.</returns>
            public static Dictionary<string, string> GetEmailSettingsAsDictionary(String alias)
            {
                EmailSetting emailSetting = GetEmailSettings(alias);
                // Null is both logged and returned, so a caller gets a null result with an error
                // entry in the runtime log rather than an exception.
                if (emailSetting is null)
                {
                    string reportFormat = StringTable.Notification_Email_NotFound;
                    string message = string.Format(reportFormat, alias);
                    const ProjectSettings.LogLevel.MessageSeverity Severity = ProjectSettings.LogLevel.MessageSeverity.Error;
                    const Kernel.Messages.RuntimeSource source = Kernel.Messages.RuntimeSource.Email;

                    RuntimeLogger.Log(Severity, source, message);
                    return null;
                }
                return BuildEmailDictionary(emailSetting);
            }

            /// <summary>
            /// Creates a new email setting or set values when the <paramref name="alias"/> exists.
            /// </summary>
            /// <param name="alias">The email setting alias.</param>
            /// <param name="properties">Optional properties with values to set on <see cref="EmailSetting"/>.
            /// When not exists, the properties with their values are added on new <see cref="EmailSetting"/>.</param>
            /// <returns>Returns <c>0</c> if successful.
            /// Otherwise, one of the follow error code is returned:
            /// <list type="bulleted">
            /// <item>
            /// <description>Returns <c>1</c> if <paramref name="alias"/> is <see langword="null"/> or empty.</description>
            /// </item>
            /// <item>
            /// <description>Returns <c>2</c> if the <see cref="EmailSetting.Email"/> property value is <see langword="null"/> or empty.
            /// Note: this condition only occurs when new email settings is created.</description>
            /// </item>
            /// <item>
            /// <description>Returns <c>3</c> if the <see cref="EmailSetting.Email"/> property value is not defined.
            /// In this case no new email settings is created and the current settings is not modified.</description>
            /// </item>
            /// <item>
            /// <description>Returns <c>4</c> if the size of the <see cref="EmailSetting.Email"/> property when specified is greater than 254 characters.</description>
            /// </item>
            /// <item>
            /// <description>Returns <c>5</c> if the <see cref="EmailSetting.Email"/> value has an invalid format.</description>
            /// </item>
            /// <item>
            /// <description>Returns <c>6</c> if the <paramref name="properties"/> contains an invalid property name.</description>
            /// </item>
            /// <item>
            /// <description>Returns <c>7</c> if the <paramref name="properties"/> property value cannot be converted to the property type.</description>
            /// </item>
            /// <item>
            /// <description>Returns <c>8</c> if the <paramref name="properties"/> contains an alias already defined on project settings.</description>
            /// </item>
            /// </list>
            /// </returns>
            public static int CreateEmail(string alias, Dictionary<string, string> properties)
            {
                #region Local variables and functions
                const ProjectSettings.LogLevel.MessageSeverity Severity = ProjectSettings.LogLevel.MessageSeverity.Error;
                const Kernel.Messages.RuntimeSource source = Kernel.Messages.RuntimeSource.Email;
                #endregion //Local variables and functions

                // Whitespace-only aliases pass this check and are stored as given, while Email is
                // trimmed.
                if (string.IsNullOrEmpty(alias))
                {
                    string message = StringTable.Notification_Email_EmptyAlias;
                    RuntimeLogger.Log(Severity, source, message);
                    return 1;
                }

                // The alias lookup ignores case, so "Alerts" and "alerts" refer to the same
                // setting and only one of them can exist.
                EmailSetting emailSetting = EmailSettings.ProjectSettingsHandler.Emails.FirstOrDefault(e => alias.Equals(e.Alias, StringComparison.OrdinalIgnoreCase));
                int index;
                if (emailSetting is null)
                {
                    index = -1;
                    emailSetting = new EmailSetting { Alias = alias }; // new email setting
                }
                else
                {
                    // The index is taken before cloning because the clone is a different object
                    // and could not be found in the list afterwards; -1 marks the create path for
                    // the rest of the method.
                    index = EmailSettings.ProjectSettingsHandler.Emails.IndexOf(emailSetting);
                    // Edits go to a clone so that a failure partway through leaves the stored
                    // setting untouched; the clone only replaces the original at the end, after
                    // every check has passed.
                    emailSetting = (EmailSetting)emailSetting.Clone();
                }

                if (!(properties is null) && properties.Count > 0)
                {
                    #region Set and validate properties 
                    // Callers may pass a dictionary with any comparer; copying it into a
                    // case-insensitive one lets "email", "EMAIL" and "Email" all hit the lookups
                    // below, matching the IgnoreCase reflection lookup used later.
                    if (properties.Comparer != StringComparer.OrdinalIgnoreCase)
                    {
                        properties = new Dictionary<string, string>(properties, StringComparer.OrdinalIgnoreCase);
                    }
                    if (properties.TryGetValue(nameof(EmailSetting.Email), out string email))
                    {
                        email = email?.Trim();
                        if (string.IsNullOrEmpty(email))
                        {
                            string message = StringTable.Notification_Email_EmptyEmail;
                            RuntimeLogger.Log(Severity, source, message);
                            return 2;
                        }
                        // 254 is the length limit enforced before format validation, e.g. a
                        // 255-character address returns 4 without ever reaching the validator.
                        if (email.Length > 254)
                        {
                            string reportFormat = StringTable.Notification_Email_MaxEmailLength;
                            string message = string.Format(reportFormat, 254);
                            RuntimeLogger.Log(Severity, source, message);
                            return 4;
                        }
                        var emailValidator = new EmailAddressAttribute();
                        if (!emailValidator.IsValid(email))
                        {
                            string message = StringTable.Notification_Email_InvalidFormat;
                            RuntimeLogger.Log(Severity, source, message);
                            return 5;
                        }
                        emailSetting.Email = email;
                        // Email is removed once applied so the reflection loop does not set it
                        // again without the trim and format checks.
                        properties.Remove(nameof(EmailSetting.Email));
                    }
                    else if (index == -1)
                    {
                        string message = StringTable.Notification_Email_UndefinedEmail;
                        RuntimeLogger.Log(Severity, source, message);
                        return 3;
                    }
                    // The alias key stays in the dictionary and is applied by the reflection loop;
                    // only its emptiness and uniqueness are checked here. A null value here would
                    // throw on Equals.
                    if (properties.TryGetValue(nameof(EmailSetting.Alias), out string newAlias))
                    {
                        // Renaming to the same alias with different casing is allowed and skips
                        // the duplicate check, which would otherwise find this very entry and
                        // report code 8.
                        if (!newAlias.Equals(alias, StringComparison.OrdinalIgnoreCase))
                        {
                            if (string.IsNullOrEmpty(newAlias))
                            {
                                string message = StringTable.Notification_Email_EmptyAlias;
                                RuntimeLogger.Log(Severity, source, message);
                                return 1;
                            }
                            EmailSetting p = EmailSettings.ProjectSettingsHandler.Emails.FirstOrDefault(e => newAlias.Equals(e.Alias, StringComparison.OrdinalIgnoreCase));
                            if (p != null)
                            {
                                string reportFormat = StringTable.Notification_Email_DuplicatedAlias;
                                string message = string.Format(reportFormat, newAlias);
                                RuntimeLogger.Log(Severity, source, message);
                                return 8;
                            }
                        }
                    }
                    // "SmtpHost" and "SmtpPort" are the short names produced by
                    // BuildEmailDictionary, so a dictionary read with GetEmailSettingsAsDictionary
                    // can be passed straight back. When both the short and the full property name
                    // are present, the full name wins and the short value is dropped.
                    if (properties.TryGetValue("SmtpHost", out string smtpClientHost)) // forced host value
                    {
                        properties.Remove("SmtpHost");
                        if (!properties.Keys.Contains(nameof(EmailSetting.SmtpClientHost)))
                            properties.Add(nameof(EmailSetting.SmtpClientHost), smtpClientHost);
                    }
                    if (properties.TryGetValue("SmtpPort", out string smtpClientPort)) // forced port value
                    {
                        properties.Remove("SmtpPort");
                        if (!properties.Keys.Contains(nameof(EmailSetting.SmtpClientPort)))
                            properties.Add(nameof(EmailSetting.SmtpClientPort), smtpClientPort);
                    }
                    // An empty port means "use the default": 587 is set directly and the key is
                    // removed, because int.TryParse would fail on it and return 7.
                    if (properties.TryGetValue(nameof(EmailSetting.SmtpClientPort), out string smtpPort))
                    {
                        if (string.IsNullOrEmpty(smtpPort))
                        {
                            emailSetting.SmtpClientPort = 587; // Adjust for default value
                            properties.Remove(nameof(EmailSetting.SmtpClientPort));
                        }
                    }
                    // IgnoreCase lets keys match property names in any casing. Only public string
                    // and Int32 properties can be set; any other type is rejected with code 6 even
                    // if the name exists.
                    const BindingFlags membersFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase;
                    // Properties are applied in dictionary order and the first bad one returns at
                    // once. Earlier ones were set only on the clone, so nothing is saved.
                    foreach (KeyValuePair<string, string> pair in properties)
                    {
                        PropertyInfo p = emailSetting.GetType().GetProperty(pair.Key, membersFlags);
                        if (p is null)
                        {
                            string reportFormat = StringTable.Notification_Email_InvalidProperty;
                            string message = string.Format(reportFormat, pair.Key);
                            RuntimeLogger.Log(Severity, source, message);
                            return 6;
                        }
                        if (p.PropertyType == typeof(String))
                        {
                            p.SetValue(emailSetting, pair.Value);
                        }
                        else if (p.PropertyType == typeof(Int32))
                        {
                            if (!int.TryParse(pair.Value, out int value))
                            {
                                string reportFormat = StringTable.Notification_Email_InvalidPropertyValue;
                                string message = string.Format(reportFormat, pair.Key);
                                RuntimeLogger.Log(Severity, source, message);
                                return 7;
                            }
                            p.SetValue(emailSetting, value);
                        }
                        else
                        {
                            string reportFormat = StringTable.Notification_Email_InvalidProperty;
                            string message = string.Format(reportFormat, pair.Key);
                            RuntimeLogger.Log(Severity, source, message);
                            return 6;
                        }
                    }
                    #endregion //Set and validate properties 
                }
                else if (index == -1)
                {
                    string message = StringTable.Notification_Email_UndefinedEmail;
                    RuntimeLogger.Log(Severity, source, message);
                    return 3;
                }

                //If no erro occurs at this point, apply the email settings
                if (index == -1)
                {
                    EmailSettings.ProjectSettingsHandler.Emails.Add(emailSetting);
                }
                else
                {
                    EmailSettings.ProjectSettingsHandler.Emails[index] = emailSetting;
                }
                EmailSettings.ProjectSettingsHandler.saveProjectSettings();
                return 0;
            }

            /// <summary>
            /// Deletes the email setting of a specific alias.
            /// </summary>
            /// <param name="alias">Alias of the email setting.</param>
            /// <returns>Returns <c>0</c> if successful.
            /// Otherwise, one of the follow error code is returned:
            /// <list type="bulleted">
            /// <item>
            /// <description>Returns <c>1</c> if <paramref name="alias"/> is <see langword="null"/> or empty.</description>
            /// </item>
            /// <item>
            /// <description>Returns <c>2</c> if the <paramref name="alias"/> is not found on the project email settings.</description>
            /// </item>
            /// </list>
            /// </returns>
            public static int DeleteEmail(string alias)
            {
                #region Local variables and functions
                const ProjectSettings.LogLevel.MessageSeverity Severity = ProjectSettings.LogLevel.MessageSeverity.Error;
                const Kernel.Messages.RuntimeSource source = Kernel.Messages.RuntimeSource.Email;
                #endregion //Local variables and functions

                if (string.IsNullOrEmpty(alias))
                {
                    string message = StringTable.Notification_Email_EmptyAlias;
                    RuntimeLogger.Log(Severity, source, message);
                    return 1;
                }

                EmailSetting emailSetting = EmailSettings.ProjectSettingsHandler.Emails.FirstOrDefault(e => alias.Equals(e.Alias, StringComparison.OrdinalIgnoreCase));
                if (emailSetting is null)
                {
                    string reportFormat = StringTable.Notification_Email_NotFound;
                    string message = string.Format(reportFormat, alias);
                    RuntimeLogger.Log(Severity, source, message);
                    return 2;
                }
                else
                {
                    // Removal uses the object found by a case-insensitive search, so "Main"
                    // deletes an entry stored as "MAIN".
                    EmailSettings.ProjectSettingsHandler.Emails.Remove(emailSetting);
                    EmailSettings.ProjectSettingsHandler.saveProjectSettings();
                    return 0;
                }
            }

            /// <summary>
            /// Phone is exposed under the key "PhoneNumber", not its property name; the Twilio
            /// credentials are included as stored.
            /// </summary>
            private static Dictionary<string, string> BuildWhatsAppDictionary(WhatsAppSetting a)
            {
                Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                result.Add(nameof(WhatsAppSetting.Alias), a.Alias);
                result.Add("PhoneNumber", a.Phone);
                result.Add(nameof(WhatsAppSetting.TwilioAccountSID), a.TwilioAccountSID);
                result.Add(nameof(WhatsAppSetting.TwilioAuthToken), a.TwilioAuthToken);
                return result;
            }

            /// <summary>
            /// Gets a string list with all WhatsApp aliases existing on project settings.
            /// </summary>
            /// <returns>A list of strings with all WhasApp aliases.</returns>
            public static List<String> GetWhatsAppList()
            {
                return ProjectSettings.ProjectSettingsHandler.WhatsApps.Select(e => e.Alias).ToList();
            }

            /// <summary>
            /// Gets the WhatsApp settings for a specific alias.
            /// </summary>
            /// <param name="alias">The WhasApp setting alias string identification.</param>
            /// <returns>A <see cref="WhatsAppSetting"/> with the WhatsApp settings
            /// if <paramref name="alias"/> is found,
            /// or <see langword="null"/> if not.</returns>
            public static WhatsAppSetting GetWhatsAppSettings(String alias)
            {
                return EmailSettings.ProjectSettingsHandler.WhatsApps
                    .FirstOrDefault(e => alias.Equals(e.Alias, StringComparison.OrdinalIgnoreCase));
            }

            /// <summary>
            /// Gets the WhatsApp settings for a specific alias as a dictionary with the WhatsApp propeties.
            /// </summary>
            /// <param name="alias">The WhatsApp setting alias string identification.</param>
            /// <returns>A dictionary with the WhatsApp settings
            /// if <paramref name="alias"/> is found,
            /// or <see langword="null"/> if not.</returns>
            public static Dictionary<string, string> GetWhatsAppSettingsAsDictionary(String alias)
            {
                WhatsAppSetting emailSetting = GetWhatsAppSettings(alias);
                if (emailSetting is null)
                {
                    // The not-found message and the log source are the email ones, so a missing
                    // WhatsApp alias is reported in the log as an email entry.
                    string reportFormat = StringTable.Notification_Email_NotFound;
                    string message = string.Format(reportFormat, alias);
                    const ProjectSettings.LogLevel.MessageSeverity Severity = ProjectSettings.LogLevel.MessageSeverity.Error;
                    const Kernel.Messages.RuntimeSource source = Kernel.Messages.RuntimeSource.Email;

                    RuntimeLogger.Log(Severity, source, message);
                    return null;
                }
                return BuildWhatsAppDictionary(emailSetting);
            }
        }
    }
}
