/*
 * Wraps a lazily created gRPC client to a helper service and exposes static calls that fetch
 * runtime paths, platform facts, license and redundancy data, manage email and WhatsApp contact
 * settings, save retentive data and follow a stream of project-settings file updates. Every call
 * goes through the Client property, which builds the client on first use and builds it again after
 * Close, a failed GetRedundancyInfo or a failed settings stream has set the field back to null.
 * Most calls set a deadline, and on failure they log and return a fallback (null, false, true, -1
 * or the cached time zone) instead of throwing. The settings stream writes each received file over
 * the local settings path and reloads it, and CloseCheckProjectSettingsChanged stops it through
 * the shared token source.
 */
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Google.Protobuf;
using Kernel.Security;
using Kernel.Tag;
using static ConfigSuite.ProjectSettings.ProjectSettingsHandler;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using StringTable = ConfigSuite.Internationalization.StringTable;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.Clients
{
    /// <summary>
    /// All members are static, so the cached client, the cached time zone and the stream token
    /// source are shared by every caller in the process.
    /// </summary>
    public class HelpersServiceClients
    {
        /// <summary>
        /// Cached client. When it is null, the next Client access creates a new one over a channel
        /// from GrpcCertificateHelper.CreateGrpcChannel(false).
        /// </summary>
        private static GrpcProto.Protos.Helpers.HelpersClient client;
        /// <summary>
        /// Token source for the settings stream. CheckProjectSettingsChanged replaces it at each
        /// start and clears it when the stream ends with an exception, and
        /// CloseCheckProjectSettingsChanged cancels it.
        /// </summary>
        private static CancellationTokenSource settingsChangedTokenSource;


        public static GrpcProto.Protos.Helpers.HelpersClient Client
        {
            get
            {
                // Lazy creation, so nothing connects until the first call is made.
                if (client == null)
                    client = new GrpcProto.Protos.Helpers.HelpersClient(GrpcCertificateHelper.CreateGrpcChannel(false));

                return client;
            }
        }


        /// <summary>
        /// Only drops the cached reference, so the next Client access builds a fresh client and
        /// channel.
        /// </summary>
        public static void Close()
        {
            if (client != null)
            {
                client = null;
            }
        }

        /// <summary>
        /// Uses a short 2.5-second deadline, so a probe does not block for long. Any failure
        /// reports false.
        /// </summary>
        public static bool HasRuntimeConnection()
        {
            bool b = false;

            try
            {
                b = Client.HasRuntimeConnection(new HasRuntimeConnectionRequest(), null,
                    DateTime.UtcNow.AddMilliseconds(2500)).HasConnection;
            }
            catch (Exception ex)
            {
                // Unavailable and DeadlineExceeded are the expected outcomes when the runtime is
                // down or slow, so they are not logged. Every other failure is logged, and in all
                // failure cases the result stays false.
                if (ex is RpcException rpcE && rpcE.StatusCode != StatusCode.Unavailable
                    && rpcE.StatusCode != StatusCode.DeadlineExceeded)
                {
                    Logger.Log(MessageSeverity.Error, ex, "HelpersServiceClients.HasRuntimeConnetcion");
                }
            }

            return b;
        }

        /// <summary>
        /// The path getters below share one pattern: a 60-second deadline, a single field read from
        /// the reply, and null after logging if the call fails.
        /// </summary>
        public static string GetInstallPath()
        {
            string retValue = null;

            try
            {
                retValue = Client.GetInstallPath(new GetInstallPathRequest(), null,
                    DateTime.UtcNow.AddMilliseconds(60000)).InstallPath;
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "HelpersServiceClients.GetInstallPath");
            }

            return retValue;
        }

        public static string GetAppPath()
        {
            string retValue = null;

            try
            {
                retValue = Client.GetAppPath(new GetAppPathRequest(), null,
                    DateTime.UtcNow.AddMilliseconds(60000)).AppPath;
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "HelpersServiceClients.GetAppPath");
            }

            return retValue;
        }

        public static string GetProjectPath()
        {
            string retValue = null;

            try
            {
                retValue = Client.GetProjectPath(new GetProjectPathRequest(),
                    null, DateTime.UtcNow.AddMilliseconds(60000)).ProjectPath;
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "HelpersServiceClients.GetProjectPath");
            }

            return retValue;
        }

        public static string GetProjectFile()
        {
            string retValue = null;

            try
            {
                retValue = Client.GetProjectFile(new GetProjectFileRequest(),
                    null, DateTime.UtcNow.AddMilliseconds(60000)).ProjectFile;
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "HelpersServiceClients.GetProjectFile");
            }

            return retValue;
        }

        /// <summary>
        /// Unlike the path getters, this one also drops the cached client on failure, so the next
        /// call of any method reconnects.
        /// </summary>
        public static string GetRedundancyInfo()
        {
            string retValue = null;

            try
            {
                retValue = Client.GetRedundancyInfo(new GetRedundancyInfoRequest(),
                    null, DateTime.UtcNow.AddMilliseconds(60000)).RedundancyInfo;
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "HelpersServiceClients.GetRedundancyInfo");
                Close();
            }

            return retValue;
        }

        /// <summary>
        /// Filled only after a successful lookup. After that, GetRTTimeZoneInfo returns it without
        /// calling the service.
        /// </summary>
        private static TimeZoneInfo rtTimeZoneInfo;
        public static TimeZoneInfo GetRTTimeZoneInfo()
        {
            try
            {
                if (rtTimeZoneInfo == null)
                {
                    // The service returns a time zone id, which is resolved against the local
                    // system zones. If the call fails or the id is unknown locally, the exception
                    // leaves the cache null, and the next call tries again.
                    rtTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(Client.GetRTTimeZoneInfo(new GetRTTimeZoneInfoRequest(),
                        null, DateTime.UtcNow.AddMilliseconds(60000)).RTTimeZoneInfo);
                }
                return rtTimeZoneInfo;
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "HelpersServiceClientHelper.GetRTTimeZoneInfo");
            }

            // Reached only after a failure. An exception can occur only while the cache is still
            // null, so this returns null.
            return rtTimeZoneInfo;
        }

        public static string GetLicenseSerialNumber()
        {
            string retValue = null;

            try
            {
                retValue = Client.GetLicenseSerialNumber(new GetLicenseSerialNumberRequest(),
                    null, DateTime.UtcNow.AddMilliseconds(60000)).SerialNumber;
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "HelpersServiceClients.GetLicenseSerialNumber");
            }

            return retValue;
        }

        /// <summary>
        /// async void, so it returns to the caller at the first await and keeps reading in the
        /// background until the stream ends. The request Id from ViewerTagManager identifies this
        /// viewer. The call has no deadline and is stopped only by cancellation or a stream error.
        /// </summary>
        public static async void CheckProjectSettingsChanged()
        {
            // Each call overwrites this field, so CloseCheckProjectSettingsChanged reaches only
            // the stream started most recently.
            settingsChangedTokenSource = new CancellationTokenSource();

            using Grpc.Core.AsyncServerStreamingCall<CheckProjectSettingsChangedStreamReply> resultStream =
                Client.CheckProjectSettingsChangedStream(new CheckProjectSettingsChangedStreamRequest { Id = ViewerTagManager.Id.ToString() },
                null, null, settingsChangedTokenSource.Token);

            try
            {
                // Each reply is one complete settings file pushed by the service. A normal end of
                // the stream leaves the loop and skips the cleanup below.
                await foreach (CheckProjectSettingsChangedStreamReply reply in resultStream.ResponseStream.ReadAllAsync())
                {
                    // A cancel seen between replies is turned into an exception here, so the outer
                    // catch runs its cleanup.
                    if (settingsChangedTokenSource != null && settingsChangedTokenSource.IsCancellationRequested)
                        settingsChangedTokenSource.Token.ThrowIfCancellationRequested();

                    // A failure while handling one reply only skips that reply, and the loop goes
                    // on reading the stream.
                    try
                    {
                        // FileMode.Create truncates any existing file, so the received bytes fully
                        // replace the previous settings file before it is reloaded.
                        byte[] b = reply.File.ToByteArray();

                        using (System.IO.FileStream fs = new System.IO.FileStream(ProjectSettingsPath,
                            System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        {
                            fs.Write(b, 0, b.Length);
                        }

                        // The flag is raised only around the reload so the security handler can
                        // tell a server-driven settings change from a local one. If
                        // initProjectSettings throws, the inner catch logs it and lowers the flag.
                        Security.SecurityHandler.ChangingProjectSettingsFile = true;
                        initProjectSettings(ProjectSettingsPath);
                        SecurityHandler.ChangingProjectSettingsFile = false;
                    }
                    catch (Exception ex)
                    {
                        SecurityHandler.ChangingProjectSettingsFile = false;
                        Logger.Log(MessageSeverity.Error, ex, "HelpersServiceClients.CheckProjectSettingsChanged");
                    }
                }
            }
            catch
            {
                // Any failure of the stream, including cancellation, ends here. The stream is
                // disposed, the token source is forgotten and the client is dropped, so the next
                // call reconnects.
                resultStream?.Dispose();
                settingsChangedTokenSource = null;
                client = null;
            }
        }

        /// <summary>
        /// Does nothing if no stream was started or a failed stream already cleared the token
        /// source. Otherwise the cancel ends the stream through the cleanup in
        /// CheckProjectSettingsChanged.
        /// </summary>
        public static void CloseCheckProjectSettingsChanged()
        {
            if (settingsChangedTokenSource != null)
            {
                settingsChangedTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Returns the operating system name reported by the service, or null after logging if the
        /// call fails.
        /// </summary>
        public static string GetRuntimeOperationalSystem()
        {
            string retValue = null;

            try
            {
                retValue = Client.GetRuntimeOperationalSystem(new GetRuntimeOperationalSystemRequest(), null,
                   DateTime.UtcNow.AddMilliseconds(60000)).SoName;
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "HelpersServiceClients.GetRuntimeOperationalSystem");
            }

            return retValue;
        }

        /// <summary>
        /// On a failed call the result stays true, so when the service cannot be reached, both this
        /// method and IsRuntimeLinux report true.
        /// </summary>
        public static bool IsRuntimeWindows()
        {
            bool retValue = true;

            try
            {
                retValue = Client.IsRuntimeWindows(new IsRuntimeWindowsRequest(), null,
                    DateTime.UtcNow.AddMilliseconds(60000)).Ret;
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "HelpersServiceClients.IsRuntimeWindows");
            }

            return retValue;
        }

        /// <summary>
        /// Same fallback as IsRuntimeWindows: true when the call fails.
        /// </summary>
        public static bool IsRuntimeLinux()
        {
            bool retValue = true;

            try
            {
                retValue = Client.IsRuntimeLinux(new IsRuntimeLinuxRequest(), null,
                    DateTime.UtcNow.AddMilliseconds(60000)).Ret;
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "HelpersServiceClients.IsRuntimeLinux");
            }

            return retValue;
        }

        /// <summary>
        /// Takes object and casts it to EmailSettingProto for each field, so any other type throws
        /// InvalidCastException, and the caller's catch turns that into a logged null. Keys are
        /// case-insensitive, so a lookup of "smtphost" finds SmtpHost.
        /// </summary>
        private static Dictionary<string, string> ToEmailSettings(object c) =>
                new(StringComparer.OrdinalIgnoreCase)
                {
                    {"Alias", ((EmailSettingProto)c).Alias},
                    {"Email", ((EmailSettingProto)c).Email},
                    {"Username", ((EmailSettingProto)c).Username},
                    {"Password", ((EmailSettingProto)c).Password},
                    {"DisplayName", ((EmailSettingProto)c).DisplayName},
                    {"SmtpHost", ((EmailSettingProto)c).SmtpHost},
                    {"SmtpPort", ((EmailSettingProto)c).SmtpPort}
                };

        /// <summary>
        /// The email and WhatsApp calls set no deadline. On failure they log a localized message
        /// that names only the operation, without the exception, and return null or -1.
        /// </summary>
        public static List<string> GetEmailList()
        {
            try
            {
                return Client.GetEmailList(new GetEmailListRequest()).Emails.ToList();
            }
            catch
            {
                string text = string.Format(StringTable.SVApplications_UnexpectedError, "GetEmailList");
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags, text);
            }

            return null;
        }

        public static Dictionary<string, string> GetEmailSettings(string alias)
        {
            try
            {
                // The reply's Email message goes through ToEmailSettings. If the cast or the call
                // fails, the catch below returns null.
                return ToEmailSettings(Client.GetEmailSettings(new GetEmailSettingsRequest
                {
                    Alias = alias
                }).Email);
            }
            catch
            {
                string text = string.Format(StringTable.SVApplications_UnexpectedError, "GetEmailSettings");
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags, text);
            }

            return null;
        }

        /// <summary>
        /// Returns the service's Error code, or -1 when the call itself fails, so callers can tell
        /// a transport failure from a code the service reports.
        /// </summary>
        public static int CreateEmail(string alias, Dictionary<string, string> properties)
        {
            try
            {
                // The collection initializer adds every entry of properties to the request's map
                // field.
                return Client.CreateEmail(new CreateEmailRequest
                {
                    Alias = alias,
                    Properties = { properties }
                }).Error;
            }
            catch
            {
                string text = string.Format(StringTable.SVApplications_UnexpectedError, "CreateEmail");
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags, text);
            }

            return -1;
        }

        public static int DeleteEmail(string alias)
        {
            try
            {
                return Client.DeleteEmail(new DeleteEmailRequest
                {
                    Alias = alias
                }).Error;
            }
            catch
            {
                string text = string.Format(StringTable.SVApplications_UnexpectedError, "DeleteEmail");
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags, text);
            }

            return -1;
        }

        /// <summary>
        /// Same conversion as ToEmailSettings, with three case-insensitive keys read from
        /// WhatsAppSettingProto.
        /// </summary>
        private static Dictionary<string, string> ToWhatsAppSettings(object c) =>
            new(StringComparer.OrdinalIgnoreCase)
            {
                {"Alias", ((WhatsAppSettingProto)c).Alias},
                {"PhoneNumber", ((WhatsAppSettingProto)c).PhoneNumber},
                {"TwilioAccountSID", ((WhatsAppSettingProto)c).TwilioAccountSID}
            };

        /// <summary>
        /// Returns the aliases as a new list, or null after logging if the call fails.
        /// </summary>
        public static List<string> GetWhatsAppList()
        {
            try
            {
                return Client.GetWhatsAppList(new GetWhatsAppListRequest()).WhatsApps.ToList();
            }
            catch
            {
                string text = string.Format(StringTable.SVApplications_UnexpectedError, "GetWhatsAppList");
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags, text);
            }

            return null;
        }

        public static Dictionary<string, string> GetWhatsAppSettings(string alias)
        {
            try
            {
                return ToWhatsAppSettings(Client.GetWhatsAppSettings(new GetWhatsAppSettingsRequest
                {
                    Alias = alias
                }).WhatsApp);
            }
            catch
            {
                string text = string.Format(StringTable.SVApplications_UnexpectedError, "GetWhatsAppSettings");
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags, text);
            }

            return null;
        }

        /// <summary>
        /// Same contract as CreateEmail: the service's Error code, or -1 on a failed call.
        /// </summary>
        public static int CreateWhatsApp(string alias, Dictionary<string, string> properties)
        {
            try
            {
                return Client.CreateWhatsApp(new CreateWhatsAppRequest
                {
                    Alias = alias,
                    Properties = { properties }
                }).Error;
            }
            catch
            {
                string text = string.Format(StringTable.SVApplications_UnexpectedError, "CreateWhatsApp");
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags, text);
            }

            return -1;
        }

        /// <summary>
        /// Returns the service's Error code for the removal, or -1 if the call fails.
        /// </summary>
        public static int DeleteWhatsApp(string alias)
        {
            try
            {
                return Client.DeleteWhatsApp(new DeleteWhatsAppRequest
                {
                    Alias = alias
                }).Error;
            }
            catch
            {
                string text = string.Format(StringTable.SVApplications_UnexpectedError, "DeleteWhatsApp");
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags, text);
            }

            return -1;
        }

        /// <summary>
        /// Passes both flags to the service and returns its Saved flag. The result is false if the
        /// call fails or times out after 60 seconds.
        /// </summary>
        public static bool SaveRetentiveFile(bool bCheckRetentive, bool bCheckTimedAlarm)
        {
            bool retValue = false;

            try
            {
                retValue = Client.SaveRetentiveFile(new SaveRetentiveFileRequest
                {
                    CheckRetentive = bCheckRetentive,
                    CheckTimedAlarm = bCheckTimedAlarm
                },
                    null, DateTime.UtcNow.AddMilliseconds(60000)).Saved;
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "HelpersServiceClients.SaveRetentiveFile");
            }

            return retValue;
        }
    }
}
