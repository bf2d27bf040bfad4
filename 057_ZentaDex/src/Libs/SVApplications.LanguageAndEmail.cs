/*
 * Script-callable runtime helpers. They restart or shut down Windows through the shutdown command,
 * wait while keeping the UI responsive, read and change the viewer language, and send e-mail. The
 * two short e-mail overloads reuse the sender address as the login name and forward to the full
 * synchronous SendEmail or to the SendEmailAsync that takes a username. The full SendEmail builds
 * the message, adds attachments and recipients, and tries SMTP with SSL first and then without it.
 * It returns true only after a Send call completes. Exceptions inside the send are logged and
 * returned as false.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Threading;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using LanguageEditor;
using WPFHelpers;
using LanguageHelper = Kernel.Helpers.LanguageHelper;
using StringTable = ConfigSuite.Internationalization.StringTable;

namespace ZentaDex.Libs
{
    public abstract partial class SVApplications
    {
        #region ShutdownWindows

        [DrasaLin("void ShutdownWindows(bool shutdown, int timeToWait, bool force)", "PHIFunctionLibrary_ShutdownWindows")]
        public static void ShutdownWindows(bool shutdown, int timeToWait, bool force)
        {
            // Restart is the default, and shutdown switches /r to /s. With shutdown true,
            // timeToWait 30 and force true, the arguments are "/s /t 30 /f".
            var argument = "/r";

            if (shutdown) argument = "/s";

            argument += " /t " + timeToWait;

            if (force) argument += " /f";

            // The command runs without a window and without the shell. The call returns once the
            // process has started, not when Windows goes down.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("shutdown", argument)
            {
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                UseShellExecute = false
            });
        }
        #endregion

        #region Sleep

        [DrasaLin("void Sleep(int millisecondsTimeout)", "PHIFunctionLibrary_Sleep")]
        public static void Sleep(int millisecondsTimeout)
        {
            double timeDif = 0;

            // More than a tenth of a second
            if (millisecondsTimeout > 100)
            {
                // Longer waits are split into 100 ms sleeps with WPFHelper.DoEvents between them,
                // so the UI keeps handling messages while the script waits.
                var startTime = DateTime.Now;
                // Elapsed time is read from the clock after each slice, so the loop ends on the
                // first check at or past the timeout. A 250 ms request takes three slices and
                // returns after about 300 ms.
                while (!(timeDif >= millisecondsTimeout))
                {
                    Thread.Sleep(100);
                    WPFHelper.DoEvents();
                    var endTime = DateTime.Now;
                    var timeDifTimeSpan = endTime - startTime;
                    timeDif = timeDifTimeSpan.TotalMilliseconds;
                }
                return;
            }

            // Waits of 100 ms or less, zero included, block the thread in one call without pumping
            // messages. Thread.Sleep treats -1 as an infinite wait and throws for other negative
            // values.
            Thread.Sleep(millisecondsTimeout);
        }

        #endregion

        #region Language

        /// <summary>
        ///     Function to return the translated text, between a source language and a target language.
        /// </summary>
        [DrasaLin("string GetTranslation(string text, string sourceLanguage, string targetLanguage)", "PHIFunctionLibrary_PHIApplication_GetTranslation")]
        public static string GetTranslation(string text, string sourceLanguage, string targetLanguage)
        {
            // The arguments reach the helper in the order text, target language, source language.
            return LanguageHelper.GetLanguageTranslation(text, targetLanguage, sourceLanguage);
        }

        /// <summary>
        ///     Function to return the translated text, with the default or specified target language.
        /// </summary>
        [DrasaLin("string GetTranslation(string text, string targetLanguage = null)", "PHIFunctionLibrary_PHIApplication_GetTranslation")]
        public static string GetTranslation(string text, string targetLanguage = null)
        {
            // A null targetLanguage is passed on as null, and the helper decides the language in
            // that case.
            return LanguageHelper.GetLanguageTranslation(text, targetLanguage);
        }

        /// <summary>
        ///     Function to get the current Viewer language.
        /// </summary>
        [DrasaLin("string GetLanguage()", "PHIFunctionLibrary_PHIApplication_GetLanguage")]
        public static string GetLanguage()
        {
            return LanguageHelper.GetSelectedLanguage();
        }

        /// <summary>
        ///     Function to set the current Viewer language.
        /// </summary>
        [DrasaLin("bool SetLanguage(string language)", "PHIFunctionLibrary_PHIApplication_SetLanguage")]
        public static bool SetLanguage(string language)
        {
            // If not a consistent language, return
            if (string.IsNullOrWhiteSpace(language) || LanguageHelper.GetSelectedLanguage() == language)
                return false;

            // Set language to viewer
            if (ViewerTagManager.IsRunning)
            {
                // If language disabled, return
                if (!LanguageHelper.IsLanguageEnabled)
                {
                    // A disabled language feature is logged as a warning, not an error, and leaves
                    // the language unchanged.
                    RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Language, StringTable.Language_LanguageDisabled);
                    return false;
                }

                // If language not found, return
                var lang = LanguageEditor.LanguageEditor.GetLanguageDocument().Languages.Find(item => item.Name == language);
                // Find compares names with ==, which is exact and case-sensitive, so "english"
                // does not match "English".
                if (lang == null)
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Language, string.Format(StringTable.Language_LanguageNotFound, language));
                    return false;
                }

                LanguageHelper.SetSelectedLanguage(lang.Name);
                RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.Language, string.Format(StringTable.Language_LanguageChanged, lang.Name));

                return true;
            }

            // Outside the viewer, no language is changed. This is logged at Info level and returns
            // false. A request for the language already selected returns false earlier, without
            // any log.
            RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.Code, StringTable.SVApplications_SetLanguage_RuntimeError);
            return false;
        }
        #endregion

        #region SendEmail

        [DrasaLin("bool SendEmail(string senderEmail, string senderPassword, string senderName, string recipientEmails, string emailSubject, string emailBody, string smtpClientHost, int smtpClientPort, string smtpDomain = null, string attachments = null)", "PHIFunctionLibrary_PHIApplication_SendEmail1")]
        public static bool SendEmail(string senderEmail, string senderPassword, string senderName, string recipientEmails, string emailSubject, string emailBody, string smtpClientHost, int smtpClientPort, string smtpDomain = null, string attachments = null)
        {
            // The sender address is also used as the SMTP login name.
            return SendEmail(senderEmail, senderEmail, senderPassword, senderName, recipientEmails, emailSubject, emailBody, smtpClientHost, smtpClientPort, smtpDomain, attachments);
        }

        [DrasaLin("void SendEmailAsync(string senderEmail, string senderPassword, string senderName, string recipientEmails, string emailSubject, string emailBody, string smtpClientHost, int smtpClientPort, string smtpDomain = null, string attachments = null, string statusTagName)", "PHIFunctionLibrary_PHIApplication_SendEmailAsync1")]
        public static void SendEmailAsync(string senderEmail, string senderPassword, string senderName, string recipientEmails, string emailSubject, string emailBody, string smtpClientHost, int smtpClientPort, string smtpDomain = null, string attachments = null, string statusTagName = null)
        {
            // The same forwarding for the asynchronous path, passing the status tag name through
            // unchanged.
            SendEmailAsync(senderEmail, senderEmail, senderPassword, senderName, recipientEmails, emailSubject, emailBody, smtpClientHost, smtpClientPort, smtpDomain, attachments, statusTagName);
        }

        [DrasaLin("bool SendEmail(string senderEmail, string senderUsername, string senderPassword, string senderName, string recipientEmails, string emailSubject, string emailBody, string smtpClientHost, int smtpClientPort, string smtpDomain = null, string attachments = null)", "PHIFunctionLibrary_PHIApplication_SendEmail2")]
        public static bool SendEmail(string senderEmail, string senderUsername, string senderPassword, string senderName, string recipientEmails, string emailSubject, string emailBody, string smtpClientHost, int smtpClientPort, string smtpDomain = null, string attachments = null)
        {
            bool success;
            // Prepared in advance for an empty or whitespace sender. That case skips the whole
            // send and logs this message at the end.
            var errorString = "SVApplications.SendEmail: " + string.Format(StringTable.PHIFunctionLibrary_PHIApplication_SendEmail_SenderError, senderEmail);

            // validate important fields
            if (!string.IsNullOrWhiteSpace(senderEmail))
            {
                // Starts false, so any exception caught below returns false.
                success = false;
                var errorString2 = "SVApplications.SendEmail: " + string.Format(StringTable.PHIFunctionLibrary_PHIApplication_SendEmail_RecipientError, "");

                try
                {
                    var message = new MailMessage();

                    message.From = new MailAddress(senderEmail, senderName);

                    message.Subject = emailSubject;
                    message.Body = emailBody;

                    // Add attachments to the message
                    if (!string.IsNullOrEmpty(attachments))
                    {
                        double attachmentsLength = 0;
                        var attachmentsList = attachments.Split(';');
                        for (var i = 0; i < attachmentsList.Length; i++)
                        {
                            var attachmentPath = attachmentsList[i].Replace("/", "\\").Trim();
                            // The same path cleanup as the asynchronous overload:
                            // //srv/share/a.txt becomes \\srv\share\a.txt.
                            attachmentPath = (attachmentPath.StartsWith("\\\\") ? "\\" : "") + attachmentPath.Replace("\\\\", "\\");
                            if (string.IsNullOrEmpty(attachmentPath)) continue;
                            errorString2 = "SVApplications.SendEmail: " + string.Format(StringTable.SVApplications_SendEmail_AttachmentNotFound, attachmentPath);
                            // A missing file returns false at once, before anything is sent.
                            if (!System.IO.File.Exists(attachmentPath))
                            {
                                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Code, errorString2);
                                // Fail the whole transaction
                                return false;
                            }
                            //get the file size and sum it to the total
                            attachmentsLength += new System.IO.FileInfo(attachmentPath).Length;
                            message.Attachments.Add(new Attachment(attachmentPath));

                        }

                        // If size is bigger than 10 mb, fail the transaction
                        errorString2 = "SVApplications.SendEmail: " + StringTable.SVApplications_SendEmail_AttachmentsSizeLimit;
                        // Here the total is checked only after every file is attached, and the
                        // limit is strict. Exactly 10 MiB (10,485,760 bytes) passes, while one
                        // byte more gives about 10.000001 and fails.
                        if ((attachmentsLength / 1024) / 1024 > 10)
                        {
                            RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Code, errorString2);
                            return false;
                        }

                    }

                    recipientEmails = recipientEmails.Replace(" ", "");
                    var emailsList = recipientEmails.Split(',');
                    foreach (var recipient in emailsList)
                    {
                        if (!string.IsNullOrWhiteSpace(recipient))
                        {
                            // A malformed address throws here and is caught by the outer handler,
                            // so one bad recipient makes the method return false. Empty entries
                            // are only logged.
                            message.To.Add(new MailAddress(recipient));
                        }
                        else
                        {
                            errorString2 = "SVApplications.SendEmail: " + string.Format(StringTable.PHIFunctionLibrary_PHIApplication_SendEmail_RecipientError, recipient);
                            RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Code, errorString2);
                        }
                    }

                    var client = new SmtpClient(smtpClientHost, smtpClientPort);

                    if (string.IsNullOrEmpty(smtpDomain))
                    {
                        client.Credentials = new NetworkCredential(senderUsername, senderPassword);
                    }
                    else
                    {
                        client.Credentials = new NetworkCredential(senderUsername, senderPassword, smtpDomain);
                    }

                    // enableSSL is true only when the SSL attempt threw. In that case it triggers
                    // the retry with EnableSsl set to false.
                    bool enableSSL;

                    try
                    {
                        client.EnableSsl = true;
                        client.Send(message);
                        success = true;
                        enableSSL = false;
                    }
                    catch
                    {
                        // Retry without SSL
                        enableSSL = true;
                    }

                    if (enableSSL)
                    {
                        client.EnableSsl = false;
                        // If the plain retry also throws, the outer catch logs it and success
                        // stays false.
                        client.Send(message);
                        success = true;
                    }
                    client.Dispose();


                    // success is true here, because both paths that reach this line completed a
                    // Send.
                    return success;
                }
                catch (Exception ex)
                {
                    errorString = "SVApplications.SendEmail: " + string.Format(StringTable.SVApplications_SendEmail_UnexpectedException, ex.Message);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Code, errorString);
                }

                // Reached only after an exception was logged. success is still false.
                return success;
            }
            // Empty or whitespace sender: nothing is sent, and the sender error prepared earlier
            // is logged.
            RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Code, errorString);
            return false;
        }
        #endregion
    }
}
