namespace ZentaDex.Libs
{
    /// <summary>
    /// The outcome of an e-mail send that SVApplications.SendEmailAsync writes to the caller's status tag:
    /// Successful once the server took the message, else the first check that failed.
    /// </summary>
    public enum SendStatus
    {
        Successful,
        Failed,
        InvalidAlias,
        AliasNotFound,
        InvalidRecipient,
        InvalidRecipients,
        InvalidSender,
        InvalidSenderEmail,
        InvalidHost,
        InvalidUsername,
        AttachmentNotFound,
        AttachmentsTooLarge,
        DownloadAborted,
        DownloadFailed
    }
}
