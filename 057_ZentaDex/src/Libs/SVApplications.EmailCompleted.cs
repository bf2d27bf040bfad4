using ConfigSuite.ProjectSettings.LogLevel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System.ComponentModel;

namespace ZentaDex.Libs
{
    /// <summary>
    /// <para xml:lang="en">
    ///     A collection of methods that are helpful when performing standard tasks or working within pWrite.
    /// </para>
    /// <para xml:lang="it">
    ///     Libreria di metodi di utile impiego nelle attività standard all'interno di pWrite.
    /// </para>
    /// </summary>
    public abstract partial class SVApplications
    {
        /// <summary>
        /// Completion handler for a background e-mail send. It maps the outcome to a SendStatus on
        /// the optional status tag and logs only failures. The order of checks matters: a cancelled
        /// send is reported as aborted even if Error is also set.
        /// </summary>
        private static void OnSendEmailCompleted(object sender, object eventArgs)
        {
            string message;

            AsyncCompletedEventArgs e = (AsyncCompletedEventArgs)eventArgs;
            // UserState carries the status tag passed when the send started; it may be null, so
            // every write below is guarded.
            ITagProperty asyncToken = (ITagProperty)e.UserState;

            // We need to do three things here:
            // 1. Handle faults received via the async method.
            // 2. Set the asyncToken value as required.
            // 3. Conditionally log details.

            if (e.Cancelled)
            {
                if (asyncToken != null)
                    asyncToken.Value = SendStatus.DownloadAborted;
                // An empty message suppresses logging, so cancellation leaves no log entry.
                message = string.Empty;
            }
            else if (e.Error != null)
            {
                if (asyncToken != null)
                    asyncToken.Value = SendStatus.DownloadFailed;
                message = "SVApplications.SendEmailAsync: " + string.Format(ConfigSuite.Internationalization.StringTable.SVApplications_SendEmail_UnexpectedException, e.Error.Message);
            }
            else
            {
                if (asyncToken != null)
                    asyncToken.Value = SendStatus.Successful;
                message = string.Empty;
            }

            // Only the failure branch builds a non-empty message, so only failures reach the log,
            // and only as warnings.
            if (!string.IsNullOrEmpty(message))
            {
                RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Library, message);
            }
        }
    }
}
