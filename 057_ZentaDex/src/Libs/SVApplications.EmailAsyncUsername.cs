/*
 * Checks an e-mail request, builds a MailMessage and starts an asynchronous SMTP send. Problems
 * are reported through the runtime log and an optional status tag. The tag is resolved first. Then
 * the sender address, host, username and recipient string are checked in that order, and the first
 * failure writes its SendStatus to the tag, logs and returns. Recipients come from a
 * comma-separated string and attachments from a semicolon-separated one. Bad recipients are
 * skipped, but a missing or oversized attachment stops the send. The resolved tag is passed as the
 * SendAsync user token, so the completion handler receives it.
 */
using System;
using System.Net;
using System.Net.Mail;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace ZentaDex.Libs
{
    public abstract partial class SVApplications
    {
        /// <param name="senderEmail">The email address sending the message</param>
        /// <param name="senderUsername">The account name of the email sending the message</param>
        /// <param name="senderPassword">The password for the email sending party</param>
        /// <param name="senderName">The name you want to show the recipient</param>
        /// <param name="recipientEmails">The email address of the recipient. Support multiple recipients, separated by commas</param>
        /// <param name="emailSubject">Email Subject</param>
        /// <param name="emailBody">Email Content</param>
        /// <param name="smtpClientHost">IP address or domain name of SMTP server</param>
        /// <param name="smtpClientPort">Port number for SMTP server</param>
        /// <param name="statusTagName">Feedback status tag name in runtime environment</param>
        /// <param name="smtpDomain">SMTP domain name (can be null in most cases)</param>
        /// <param name="attachments">Supports multiple attachments (file paths), separated by semicolons</param>
        [DrasaLin(
            @"void SendEmailAsync(string senderEmail, string senderUsername, string senderPassword, string senderName, string recipientEmails, string emailSubject, string emailBody, string smtpClientHost, int smtpClientPort, string smtpDomain = null, string attachments = null, string statusTagName = null)",
            "ZentaDex_DraraVio_SendEmailAsync2")]
        public static void SendEmailAsync(string senderEmail, string senderUsername,
            string senderPassword, string senderName,
            string recipientEmails, string emailSubject,
            string emailBody, string smtpClientHost,
            int smtpClientPort, string smtpDomain = null,
            string attachments = null, string statusTagName = null)
        {
            // Stays null when no tag name is given, or when the lookup throws or finds nothing.
            // Every status write below checks for null, so checking and sending go on without a
            // tag.
            ITagProperty statusTagProperty = null;
            string message;
            if(!string.IsNullOrEmpty(statusTagName))
            {
                try
                {
                    // The viewer's tags are used while the viewer runs, otherwise the runtime tag
                    // table. Any exception from either lookup is swallowed by the empty catch, and
                    // finally then treats it as a missing tag.
                    statusTagProperty = ViewerTagManager.IsRunning
                        ? ViewerTagManager.GetTagProperty(statusTagName, false)
                        : TagManager.GetRuntimeTagPropertyFromTagName(statusTagName, true);
                }
                catch
                {
                }
                finally
                {
                    // A tag that cannot be resolved is only logged. The send is not stopped.
                    if(null == statusTagProperty)
                    {
                        message = string.Format(StringTable.SVApplications_SendEmailAsync_InvalidTag,
                            statusTagName);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Function, string.Concat("SVApplications.SendEmailAsync: ", message));
                    }
                }
            }

            // Each check sets the status inside try and logs inside finally, so the log entry is
            // written even if setting the tag value throws. That exception then reaches the caller
            // instead of the return.
            if(string.IsNullOrWhiteSpace(senderEmail))
            {
                try
                {
                    if(null != statusTagProperty)
                    {
                        statusTagProperty.Value = SendStatus.InvalidSenderEmail;
                    }
                }
                finally
                {
                    message = string.Concat("SVApplications.SendEmailAsync: ", string.Format(StringTable.ZentaDex_DraraVio_SendEmail_SenderError,
                        senderEmail));
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Scrip, message);
                }
                return;
            }

            if(string.IsNullOrWhiteSpace(smtpClientHost))
            {
                try
                {
                    if(null != statusTagProperty)
                    {
                        statusTagProperty.Value = SendStatus.InvalidHost;
                    }
                }
                finally
                {
                    message = string.Concat("SVApplications.SendEmailAsync: ", string.Format(StringTable.ZentaDex_DraraVio_SendEmail_EmptyHostError,
                        senderEmail));
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Scrip, message);
                }
                return;
            }
            if(string.IsNullOrWhiteSpace(senderUsername))
            {
                try
                {
                    if(null != statusTagProperty)
                    {
                        statusTagProperty.Value = SendStatus.InvalidUsername;
                    }
                }
                finally
                {
                    message = string.Concat("SVApplications.SendEmailAsync: ", string.Format(StringTable.ZentaDex_DraraVio_SendEmail_EmptyUsernameError,
                        senderEmail));
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Scrip, message);
                }
                return;
            }
            // Only null or empty is rejected here. A value of only spaces passes, becomes empty
            // once spaces are removed, gives one empty entry that is logged and skipped, and ends
            // in the InvalidRecipients warning at the To.Count check.
            if(string.IsNullOrEmpty(recipientEmails))
            {
                try
                {
                    if(null != statusTagProperty)
                    {
                        statusTagProperty.Value = SendStatus.InvalidRecipients;
                    }
                }
                finally
                {
                    message = string.Concat("SVApplications.SendEmailAsync: ", StringTable.SVApplications_SendEmail_InvalidParam);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Function, message);
                }
                return;
            }

            var msg = new MailMessage();
            recipientEmails = recipientEmails.Replace(" ", "");
            var recipientsList = recipientEmails.Split(',');
            for(int i = 0; i < recipientsList.Length; i++)
            {
                var recipient = recipientsList[i];
                // Empty entries, such as the one after a trailing comma, are logged and skipped
                // and do not fail the send.
                if(string.IsNullOrWhiteSpace(recipient))
                {
                    message = string.Concat("SVApplications.SendEmailAsync: ", string.Format(StringTable.ZentaDex_DraraVio_SendEmail_RecipientError,
                        recipient));
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Function, message);
                    continue;
                }
                try
                {
                    // MailAddress throws on a malformed address. The catch logs that recipient and
                    // moves on, so one bad address does not drop the others.
                    msg.To.Add(new MailAddress(recipient));
                }
                catch
                {
                    message = string.Concat("SVApplications.SendEmailAsync: ", string.Format(StringTable.ZentaDex_DraraVio_SendEmail_RecipientError,
                        recipient));
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Function, message);
                }
            }

            // Reached when every entry was empty or invalid. Unlike the other checks, this one is
            // logged as a warning.
            if(msg.To.Count == 0)
            {
                try
                {
                    if(null != statusTagProperty)
                    {
                        statusTagProperty.Value = SendStatus.InvalidRecipients;
                    }
                }
                finally
                {
                    message = string.Concat("SVApplications.SendEmailAsync: ", StringTable.ZentaDex_DraraVio_SendEmail_EmptyRecipientsWarning); 
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Function, message);
                }
                return;
            }

            try
            {
                // The sender is parsed only after the recipient list is known to be usable. If the
                // MailAddress constructor throws, the result is reported as InvalidSender.
                msg.From = new MailAddress(senderEmail, senderName);
            }
            catch
            {
                try
                {
                    if(null != statusTagProperty)
                    {
                        statusTagProperty.Value = SendStatus.InvalidSender;
                    }
                }
                finally
                {
                    message = string.Concat("SVApplications.SendEmailAsync: ", string.Format(StringTable.ZentaDex_DraraVio_SendEmail_SenderError,
                        senderEmail));
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Scrip, message);
                }
                return;
            }

            // Subject and body are set only when non-empty, so null or empty values leave the
            // MailMessage defaults.
            if(!string.IsNullOrEmpty(emailSubject))
            {
                msg.Subject = emailSubject;
            }

            if(!string.IsNullOrEmpty(emailBody))
            {
                msg.Body = emailBody;
            }

            // Running total in bytes of the attachments accepted so far. It is compared with the
            // limit each time a file's size is added.
            double fileSize = 0;
            if(!string.IsNullOrEmpty(attachments))
            {
                var attachmentsList = attachments.Split(';');
                for(int i = 0; i < attachmentsList.Length; i++)
                {
                    var attachment = attachmentsList[i].Replace("/", "\\").Trim();
                    // Forward slashes become backslashes, doubled backslashes collapse to one, and
                    // a leading pair is kept. //srv/share/a.txt becomes \\srv\share\a.txt, and
                    // C:\\dir\\a.txt becomes C:\dir\a.txt.
                    attachment = (attachment.StartsWith("\\\\") ? "\\" : "") + attachment.Replace("\\\\", "\\");
                    // Blank entries, such as the one after a trailing semicolon, are skipped.
                    if(string.IsNullOrEmpty(attachment))
                    {
                        continue;
                    }
                    // One missing file stops the whole send with AttachmentNotFound. Attachments
                    // added before it are not sent.
                    if(!System.IO.File.Exists(attachment))
                    {
                        try
                        {
                            if(null != statusTagProperty)
                            {
                                statusTagProperty.Value = SendStatus.AttachmentNotFound; 
                            }
                        }
                        finally
                        {
                            message = string.Concat("SVApplications.SendEmailAsync: ", string.Format(StringTable.SVApplications_SendEmail_AttachmentNotFound,
                                attachment));
                            RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Function, message);
                        }
                        return;
                    }
                    fileSize += new System.IO.FileInfo(attachment).Length;

                    // 10485760 is 10 × 1024 × 1024 bytes, and a total of exactly that passes. The
                    // check runs on the running total: with files of 6 MiB and 5 MiB, the first
                    // passes and the second fails before it is attached.
                    if(fileSize > 10485760) //attachment size limited to 10M (the normal email server limits the size of attachments to 10M)
                    {
                        try
                        {
                            if(null != statusTagProperty)
                            {
                                statusTagProperty.Value = SendStatus.AttachmentsTooLarge; 
                            }
                        }
                        finally
                        {
                            message = string.Concat("SVApplications.SendEmailAsync: ", StringTable.SVApplications_SendEmail_AttachmentsSizeLimit);
                            RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Function, message);
                        }
                        return;
                    }
                    msg.Attachments.Add(new Attachment(attachment));
                }
            }

            var smtpClient = new SmtpClient(smtpClientHost, smtpClientPort);
            // A domain is passed to NetworkCredential only when smtpDomain is non-empty. Both
            // branches are typed as ICredentialsByHost, so the conditional expression has a single
            // type.
            smtpClient.Credentials = string.IsNullOrEmpty(smtpDomain) ?
                new NetworkCredential(senderUsername, senderPassword)
                : new NetworkCredential(senderUsername, senderPassword, smtpDomain) as ICredentialsByHost;
            // SSL is requested for every send attempt in this method.
            smtpClient.EnableSsl = true;

            // The handler is attached before sending so that it sees the completion. The status
            // tag passed as the SendAsync user token reaches it as the event's UserState.
            smtpClient.SendCompleted += OnSendEmailCompleted;
            try
            {
                // SendAsync returns once the send has started. Failures that happen later arrive
                // through SendCompleted, not through this catch. Only SmtpException is caught, so
                // other exceptions from this call reach the caller.
                smtpClient.SendAsync(msg,
                    statusTagProperty);
            }
            catch(SmtpException se)
            {
                // The pending operation is cancelled before failure is reported or the second
                // SendAsync below starts.
                smtpClient.SendAsyncCancel();
                // GeneralFailure is reported as Failed with no further attempt. Any other SMTP
                // status code leads to one more SendAsync with the same message and tag.
                if(se.StatusCode == SmtpStatusCode.GeneralFailure)
                {
                    try
                    {
                        message = string.Concat("SVApplications.SendEmailAsync: ", string.Format(StringTable.SVApplications_SendEmail_UnexpectedException, se.Message));
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Scrip, message);
                    }
                    finally
                    {
                        if(null != statusTagProperty)
                        {
                            statusTagProperty.Value = SendStatus.Failed;
                        }
                    }
                }
                else
                {
                    try
                    {
                        smtpClient.EnableSsl = true;
                        smtpClient.SendAsync(msg,
                            statusTagProperty);
                    }
                    catch(Exception ex)
                    {
                        // If the second attempt also throws, it is logged and Failed is written.
                        // The tag is set in finally, so it is written even if logging throws.
                        try
                        {
                            message = string.Concat("SVApplications.SendEmailAsync: ", string.Format(StringTable.SVApplications_SendEmail_UnexpectedException, ex.Message));
                            RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Scrip, message);
                        }
                        finally
                        {
                            if(null != statusTagProperty)
                            {
                                statusTagProperty.Value = SendStatus.Failed;
                            }
                        }
                    }
                }
            }
        }
    }
}
