/*
 * Provides helpers that send e-mail through a named alias, send WhatsApp messages through Twilio,
 * start the license registration tool and read e-mail alias settings. The alias-based senders
 * first check their arguments, then turn the alias into a settings dictionary through
 * GetEmailSettingsWithPassword. That lookup reads local data or a service client, depending on
 * whether the viewer tag manager is running. The resolved host, port, credentials and display name
 * are then handed to overloads that take SMTP values directly. Most failures are logged and
 * reported as a false result or a status tag value, though settings lookups and port parsing in
 * the e-mail paths can still throw.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using ZentaDex;
using System;
using System.Collections.Generic;
using System.IO;
using Kernel.Clients;
using RegularExpressions = Kernel.Helpers.RegularExpressions;
using System.Linq;
using Twilio;
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;

namespace ZentaDex.Libs
{
    public abstract partial class SVApplications
    {
        /// <summary>
        /// An empty alias or recipient list, or settings that are missing, empty or lack a
        /// non-empty "alias" entry, log an error and return false. Otherwise the result is whatever
        /// the SMTP overload returns.
        /// </summary>
        [DrasaLin("bool SendEmail(string alias, string recipientEmails, string emailSubject, string emailBody, string attachments = null)",
            "PHIFunctionLibrary_PHIApplication_SendEmail3")]
        public static bool SendEmail(string alias, string recipientEmails, string emailSubject, string emailBody, string attachments = null)
        {
            // Both checks run before any settings lookup, so bad input never reaches the local
            // helper or the service client.
            if (string.IsNullOrEmpty(alias) || string.IsNullOrEmpty(recipientEmails))
            {
                string ErrorInvalidParam = "SVApplications.SendEmail: " + StringTable.SVApplications_SendEmail_InvalidParam;
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.SVFunctionLibrary, ErrorInvalidParam);
                return false;
            }

            // The password variant is needed here because GetEmailSettings blanks the stored
            // password before returning.
            var emailSettings = GetEmailSettingsWithPassword(alias);
            string aliasValue;

            //If this email alias is not in the table, show message.
            if (emailSettings == null || emailSettings.Count == 0 ||
                !emailSettings.TryGetValue("alias", out aliasValue) || string.IsNullOrEmpty(aliasValue))
            {
                string errMessage = "SVApplications.SendEmail: " + string.Format(StringTable.SVApplications_SendEmail_NoEmail, alias);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.SVFunctionLibrary, errMessage);
                return false;
            }
            else
            {
                string username;
                // The From value falls back to the "email" entry. For example, an empty or absent
                // Username sends as that entry, and the indexer throws if it is absent too.
                if (!emailSettings.TryGetValue("Username", out username) || string.IsNullOrEmpty(username))
                    username = emailSettings["email"];

                string from = username;
                // The "Email", "Password", "DisplayName", "SmtpHost" and "SmtpPort" keys are read
                // with the indexer, so each must exist. SmtpPort must be integer text, because
                // int.Parse throws FormatException otherwise, and nothing in this method catches
                // it.
                return SendEmail(emailSettings["Email"], from,
                                 emailSettings["Password"],
                                 emailSettings["DisplayName"],
                                 recipientEmails,
                                 emailSubject,
                                 emailBody,
                                 emailSettings["SmtpHost"],
                                 int.Parse(emailSettings["SmtpPort"]), null, attachments);
            }
        }

        /// <summary>
        /// Reports the outcome through an optional status tag instead of a return value. This
        /// method itself writes only the early failures InvalidAlias, InvalidRecipient and
        /// AliasNotFound. Any later status is left to the overload that receives statusTagName.
        /// </summary>
        [DrasaLin("void SendEmailAsync(string alias, string recipientEmails, string emailSubject, string emailBody, string attachments = null, string statusTagName = null)",
            "PHIFunctionLibrary_PHIApplication_SendEmailAsync3")]
        public static void SendEmailAsync(string alias, string recipientEmails, string emailSubject, string emailBody, string attachments = null, string statusTagName = null)
        {
            ITagProperty statusTag = null;
            if (!string.IsNullOrEmpty(statusTagName))
            {
                try
                {
                    // The tag comes from the viewer's tag manager while the viewer runs, and from
                    // the runtime tag lookup otherwise. Any exception is swallowed and leaves
                    // statusTag null, so sending still goes ahead but no early failure status is
                    // written.
                    if (ViewerTagManager.IsRunning)
                        statusTag = ViewerTagManager.GetTagProperty(statusTagName, false);
                    else
                        statusTag = TagManager.GetRuntimeTagPropertyFromTagName(statusTagName, true);
                }
                catch
                {
                }
            }

            if (string.IsNullOrEmpty(alias) || string.IsNullOrEmpty(recipientEmails))
            {
                string ErrorInvalidParam = "SVApplications.SendEmailAsync: " + StringTable.SVApplications_SendEmail_InvalidParam;
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.SVFunctionLibrary, ErrorInvalidParam);
                // Alias is tested first, so when both values are empty the tag gets InvalidAlias.
                if (statusTag != null)
                    statusTag.Value = string.IsNullOrEmpty(alias) ? SendStatus.InvalidAlias : SendStatus.InvalidRecipient;
                return;
            }
            else
            {
                var emailSettings = GetEmailSettingsWithPassword(alias);
                string aliasValue;
                //If this email alias is not in the table, show message.
                if (emailSettings == null || emailSettings.Count == 0 ||
                    !emailSettings.TryGetValue("alias", out aliasValue) || string.IsNullOrEmpty(aliasValue))
                {
                    string errMessage = "SVApplications.SendEmailAsync: " + string.Format(StringTable.SVApplications_SendEmail_NoEmail, alias);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.SVFunctionLibrary, errMessage);
                    if (statusTag != null)
                        statusTag.Value = SendStatus.AliasNotFound;
                    return;
                }
                else
                {
                    string username;
                    if (!emailSettings.TryGetValue("Username", out username) || string.IsNullOrEmpty(username))
                        username = emailSettings["email"];

                    string from = username;

                    // The tag name, not the resolved tag, is passed on, so the overload must
                    // resolve it again itself.
                    SendEmailAsync(emailSettings["Email"],
                                 from,
                                 emailSettings["Password"],
                                 emailSettings["DisplayName"],
                                 recipientEmails,
                                 emailSubject,
                                 emailBody,
                                 emailSettings["SmtpHost"],
                                 int.Parse(emailSettings["SmtpPort"]), null, attachments, statusTagName);
                }
            }
        }

        /// <summary>
        /// Returns false for null or empty input. Otherwise the whole string, anchored at both
        /// ends, must have a quoted or dotted local part, an @, and then either a bracketed
        /// dotted-quad literal or dot-separated domain labels.
        /// </summary>
        public static bool IsValidEmail(string strIn)
        {
            if (string.IsNullOrEmpty(strIn))
                return false;
            return System.Text.RegularExpressions.Regex.IsMatch(strIn, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$");
        }

        /// <summary>
        /// The alias is matched without regard to case, and both the sender's number and the
        /// recipient's number must match TwilioPhoneNumber. Any exception is caught, logged and
        /// turned into false, including one from an alias entry with a null Alias or from the
        /// Twilio API. True only means that Create returned, not that the message was delivered.
        /// </summary>
        [DrasaLin("bool SendWhatsApp(string alias, string recipientPhoneNumber, string body)",
            "PHIFunctionLibrary_PHIApplication_SendWhatsApp")]
        public static bool SendWhatsApp(string alias, string recipientPhoneNumber, string body)
        {
            try
            {
                if (string.IsNullOrEmpty(alias) || string.IsNullOrEmpty(recipientPhoneNumber))
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.SVFunctionLibrary, StringTable.SVApplications_SendWhatsApp_InvalidParam);
                    return false;
                }
                var whatsapp = ProjectSettingsHandler.WhatsApps.FirstOrDefault(x => x.Alias.ToLower() == alias.ToLower());
                if (whatsapp == null)
                {
                    var error = string.Format(StringTable.SVApplications_SendWhatsApp_Alias, alias);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.SVFunctionLibrary, error);
                    return false;
                }
                if (!RegularExpressions.TwilioPhoneNumber.IsMatch(whatsapp.Phone))
                {
                    var error = string.Format(StringTable.SVApplications_SendWhatsApp_InvalidPhoneNumber, whatsapp.Phone);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.SVFunctionLibrary, error);
                    return false;
                }
                if (!RegularExpressions.TwilioPhoneNumber.IsMatch(recipientPhoneNumber))
                {
                    var error = string.Format(StringTable.SVApplications_SendWhatsApp_InvalidPhoneNumber, recipientPhoneNumber);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.SVFunctionLibrary, error);
                    return false;
                }
                string accountSid = whatsapp.TwilioAccountSID;
                string authToken = whatsapp.TwilioAuthToken;

                // TwilioClient.Init sets the SDK's static default client, which
                // MessageResource.Create then uses, so it must run first for each call.
                TwilioClient.Init(accountSid, authToken);

                // The "whatsapp:" prefix on both numbers tells Twilio to use the WhatsApp channel
                // instead of SMS.
                PhoneNumber fromPhoneNumber = new PhoneNumber("whatsapp:" + whatsapp.Phone);

                // Only the recipient, sender and body are given; every other optional argument is
                // null, so Twilio's defaults apply.
                MessageResource.Create(
                    new PhoneNumber("whatsapp:" + recipientPhoneNumber),
                    from: fromPhoneNumber,
                    mediaUrl: null,
                    body: body,
                    messagingServiceSid:null,
                    applicationSid: null,
                    maxPrice:null,
                    validityPeriod: null,
                    forceDelivery: null,
                    smartEncoded: null,
                    persistentAction: null,
                    provideFeedback: null,
                    scheduleType: null,
                    sendAt: null,
                    sendAsMms: null,
                    attempt:null);

                return true;
            }
            catch (Exception exc)
            {
                var error = string.Format(StringTable.SVApplications_SendWhatsApp_Exception, exc.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.SVFunctionLibrary, error);
                return false;
            }
        }

        [DrasaLin("void OpenRegisteLicense()",
            "PHIFunctionLibrary_PHIApplication_OpenRegisteLicense")]
        public static void OpenRegisteLicense()
        {
            // Checking that the file exists first means a missing tool produces a logged warning
            // rather than an exception from Process.Start.
            if (File.Exists(Paths.AppendInstallPath("LicenseRegister.exe")))
                System.Diagnostics.Process.Start(Paths.AppendInstallPath("LicenseRegister.exe"));
            else
                RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, new MessageData(string.Format(StringTable.FileNotFound, "LicenseRegister.exe"), ""));
        }

        /// <summary>
        /// The alias list comes from the local helper when the viewer is not running, and from the
        /// service client when it is.
        /// </summary>
        [DrasaLin("List<string> GetEmailList()",
            "SVFunctionLibrary_SVApplications_GetEmailList")]
        public static List<string> GetEmailList()
        {
            //Load alias list from viewer.
            if (!ViewerTagManager.IsRunning)
                return LocalHelper.GetEmailList();
            else
                return HelpersServiceClients.GetEmailList();
        }

        /// <summary>
        /// Picks its source the same way as GetEmailList and returns the stored password unchanged;
        /// the senders above use it to log in.
        /// </summary>
        public static Dictionary<string, string> GetEmailSettingsWithPassword(string alias)
        {
            if (!ViewerTagManager.IsRunning)
                return LocalHelper.GetEmailSettingsAsDictionary(alias);
            else
                return HelpersServiceClients.GetEmailSettings(alias);
        }

        /// <summary>
        /// Does the same lookup as GetEmailSettingsWithPassword but clears the password in the
        /// returned dictionary. A null result is returned as is.
        /// </summary>
        [DrasaLin("List<string> GetEmailSettings(string alias)",
            "SVFunctionLibrary_SVApplications_GetEmailSettings")]
        public static Dictionary<string, string> GetEmailSettings(string alias)
        {
            Dictionary<string, string> dicSetting;
            if (!ViewerTagManager.IsRunning)
                dicSetting = LocalHelper.GetEmailSettingsAsDictionary(alias);
            else
                dicSetting = HelpersServiceClients.GetEmailSettings(alias);

            if (dicSetting != null)
            {
                string password;
                // The entry is cleared only when the key exists and holds a non-empty value; an
                // absent Password key is not added.
                if (dicSetting.TryGetValue("Password", out password))
                {
                    if (!string.IsNullOrEmpty(password))
                        dicSetting["Password"] = "";
                }
            }
            return dicSetting;
        }
    }
}
