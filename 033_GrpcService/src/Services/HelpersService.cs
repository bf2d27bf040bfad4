/*
 * Serves runtime helper queries over gRPC: install and project paths, startup screen, time zone,
 * redundancy status, license serial, platform checks, retentive saves, and create/read/delete of
 * email and WhatsApp notification entries through LocalHelper. Most calls run a synchronous lookup
 * and return it as an already completed task. The one server-streaming call records a per-client
 * flag in a static dictionary shared by all instances. A static callback, registered with
 * ProjectSettingsHandler by the first constructed instance, sets every flag when project settings
 * start. Each open stream polls its flag and, when it is set, sends the settings file's bytes.
 */
using ConfigSuite.Notifications;
using ConfigSuite.ProjectSettings;
using Google.Protobuf;
using GrpcProto.Protos;
using Grpc.Core;
using GrpcService.HelpersGrpc;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using static ZentaDex.Libs.SVApplications;
using System.Threading;

namespace GrpcService.Services
{
    /// <summary>
    /// Overrides the generated base methods; instance state is only the logger, while stream
    /// bookkeeping lives in static fields so it outlives each instance.
    /// </summary>
    public class HelpersService : Helpers.HelpersBase
    {
        readonly private ILogger<HelpersService> _logger;
        /// <summary>
        /// Static so that the settings-started callback is registered once per process, not once
        /// for each instance created.
        /// </summary>
        static private bool projectSettingsHandlerRegisterd = false;
        /// <summary>
        /// Maps a client-supplied stream Id to a "settings restarted, send pending" flag; read and
        /// written only under lock(streams).
        /// </summary>
        static private Dictionary<string, bool> streams = new Dictionary<string, bool>();
        /// <summary>
        /// Maps each stream Id to the token of the call that currently owns that entry; also
        /// guarded by lock(streams), so both dictionaries change together.
        /// </summary>
        static private Dictionary<string, object> streamOwners = new Dictionary<string, object>();

        public HelpersService(ILogger<HelpersService> logger)
        {
            _logger = logger;

            // Only the first instance registers the callback; later instances see the flag already
            // set and skip it.
            if(projectSettingsHandlerRegisterd == false)
            {
                ProjectSettingsHandler.RegisterProjectSettingsStarted(ProjectSettingsStarted);
                projectSettingsHandlerRegisterd = true;
            }
        }
        public override Task<HasRuntimeConnectionReply> HasRuntimeConnection(HasRuntimeConnectionRequest request, ServerCallContext context)
        {
            return Task.FromResult(new HasRuntimeConnectionReply
            {
                HasConnection = true
            });
        }
        public override Task<GetInstallPathReply> GetInstallPath(GetInstallPathRequest request, ServerCallContext context)
        {
            // If the path lookup throws, the error is logged as a warning and the reply carries an
            // empty string instead of failing the call; the three path methods below follow the
            // same pattern.
            string ip = string.Empty;
            try
            {
                ip = Paths.InstallPath;
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Messages.RuntimeSource.Grpc,  ex.Message);
            }
            
            return Task.FromResult(new GetInstallPathReply
            {
                InstallPath = ip
            });
        }

        public override Task<GetAppPathReply> GetAppPath(GetAppPathRequest request, ServerCallContext context)
        {
            string pp = string.Empty;
            try
            {
                pp = Paths.ProjectPath;
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Messages.RuntimeSource.Grpc, ex.Message);
            }
            
            return Task.FromResult(new GetAppPathReply
            { 
                AppPath = pp

            });
        }

        public override Task<GetProjectFileReply> GetProjectFile(GetProjectFileRequest request, ServerCallContext context)
        {
            string pf = string.Empty;
            try
            {
                pf = Paths.ProjectFile;
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Messages.RuntimeSource.Grpc, ex.Message);
            }
            
            return Task.FromResult(new GetProjectFileReply
            {
                ProjectFile = pf

            });
        }

        public override Task<GetProjectPathReply> GetProjectPath(GetProjectPathRequest request, ServerCallContext context)
        {
            string pp = string.Empty;
            try
            {
                // Reads Paths.Project, a different property from the Paths.ProjectPath returned by
                // GetAppPath.
                pp = Paths.Project;
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Messages.RuntimeSource.Grpc, ex.Message);
            }

            return Task.FromResult(new GetProjectPathReply
            {
                ProjectPath = pp

            });

        }

        public override Task<GetStartupScreenNameReply> GetStartupScreenName(GetStartupScreenNameRequest request, ServerCallContext context)
        {
            return Task.FromResult(new GetStartupScreenNameReply
            {
                StartupScreenName = ProjectSettingsHandler.CurrentProjectSetting.StartupScreen
            });
        }
        public override Task<GetRTTimeZoneInfoReply> GetRTTimeZoneInfo(GetRTTimeZoneInfoRequest request, ServerCallContext context)
        {
            return Task.FromResult(new GetRTTimeZoneInfoReply
            {
                RTTimeZoneInfo = ProjectSettingsHandler.CurrentProjectSetting.LocalTimeZone.Id
            });
        }
        public override Task<GetRedundancyInfoReply> GetRedundancyInfo(GetRedundancyInfoRequest request, ServerCallContext context)
        {
            // Reply is a comma-joined string: "false", or "true,A,B,S1,S2" where A and B are the
            // configured server names and S1 and S2 are their status enum names.
            string reply = "";

            // Reports "true" only when settings exist, the app is marked redundant and master
            // information is available; any missing piece gives "false".
            if ((ProjectSettingsHandler.CurrentProjectSetting != null) && (ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant == true) && (RedundancyHelper.MasterInfo != null))
            {
                reply = "true";
                string serverName1 = ProjectSettingsHandler.CurrentProjectSetting.Server1;
                string serverName2 = ProjectSettingsHandler.CurrentProjectSetting.Server2;
                string status1 = GetServerRedundancyStatus(serverName1);
                string status2 = GetServerRedundancyStatus(serverName2);
                reply += "," + serverName1 +"," + serverName2 +"," + status1 +"," + status2;
            }
            else
            {
                reply = "false";
            }

            return Task.FromResult(new GetRedundancyInfoReply
            {
                RedundancyInfo = reply
            });

        }
        /// <summary>
        /// Chooses whose status to report: if serverName exactly matches one of this machine's
        /// local IP strings it is this server, otherwise it is treated as the other server. Any
        /// exception, for example from the address lookup, yields NOT_CONNECTED.
        /// </summary>
        private string GetServerRedundancyStatus(string serverName)
        {
            string myserverStatusString = "";
            List<string> IpsList;
            RedundancyHelper.StatusOfServer status = RedundancyHelper.StatusOfServer.NOT_CONNECTED;

            try
            {
                IpsList = NetworkHelper.GetLocalIpAddresses();

                if (IpsList.Contains(serverName))
                {
                    status = RedundancyHelper.ServerStatus;
                    myserverStatusString = status.ToString();
                }
                else
                {
                    status = RedundancyHelper.OtherServerStatus;
                    myserverStatusString = status.ToString();
                }
            }
            catch
            {
                status = RedundancyHelper.StatusOfServer.NOT_CONNECTED;
                myserverStatusString = status.ToString();
            }
            return myserverStatusString;
        }
        public override Task<GetLicenseSerialNumberReply> GetLicenseSerialNumber(GetLicenseSerialNumberRequest request, ServerCallContext context)
        {
            // A null serial is replaced by an empty string, because protobuf string fields do not
            // accept null.
            string serialnumber = ProjectInfo.LicenseInfo.LicenseSerialNumber != null ? ProjectInfo.LicenseInfo.LicenseSerialNumber : ""; 
            return Task.FromResult(new GetLicenseSerialNumberReply
            {
                SerialNumber = serialnumber!
            });
        }
        public override Task<GetRuntimeOperationalSystemReply> GetRuntimeOperationalSystem(GetRuntimeOperationalSystemRequest request, ServerCallContext context)
        {
            string runtimeOperationalSystem = CrossPlataformHelper.GetRuntimeOperationalSystem(false);

            return Task.FromResult(new GetRuntimeOperationalSystemReply
            {
                SoName = runtimeOperationalSystem
            });
        }
        public override Task<IsRuntimeWindowsReply> IsRuntimeWindows(IsRuntimeWindowsRequest request, ServerCallContext context)
        {
            bool ret = CrossPlataformHelper.IsRuntimeWindows(false);
            return Task.FromResult(new IsRuntimeWindowsReply
            {
                Ret = ret
            });
        }
        public override Task<IsRuntimeLinuxReply> IsRuntimeLinux(IsRuntimeLinuxRequest request, ServerCallContext context)
        {
            bool ret = CrossPlataformHelper.IsRuntimeLinux(false);
            return Task.FromResult(new IsRuntimeLinuxReply
            {
                Ret = ret
            });
        }
        public override Task<SaveRetentiveFileReply> SaveRetentiveFile(SaveRetentiveFileRequest request, ServerCallContext context)
        {
            // Saved is a constant true; if SaveRetentive throws, the exception surfaces as a
            // failed gRPC call rather than Saved = false.
            TagManager.SaveRetentive(request.CheckRetentive, request.CheckTimedAlarm);
            return Task.FromResult(new SaveRetentiveFileReply
            {
                Saved = true
            });
        }

        /// <summary>
        /// Sets every registered stream's flag under the lock, so each open stream sends the
        /// settings file on its next poll.
        /// </summary>
        static private void ProjectSettingsStarted()
        {
            lock (streams)
            {
                foreach (string key in streams.Keys)
                {
                    streams[key] = true;
                }
            }
        }

        /// <summary>
        /// Long-lived server stream: after each project-settings start, pushes the current settings
        /// file to this client until the client cancels.
        /// </summary>
        public override async Task CheckProjectSettingsChangedStream(CheckProjectSettingsChangedStreamRequest request, IServerStreamWriter<CheckProjectSettingsChangedStreamReply> responseStream, ServerCallContext context)
        {
            // The Id comes from the client; a second stream opened with the same Id takes over the
            // existing entry.
            string key = request.Id;
            // Per-call token used by the cleanup to tell whether this call still owns the Id.
            // Example: call A registers "x", then call B re-registers "x" and becomes owner; when
            // A ends the owners differ and nothing is removed; when B ends the entry is removed.
            object owner = new object();

            try
            {
                // Any exception in the loop, such as a failed write after the client disconnects
                // or a file read error, is swallowed so the call ends normally; the finally block
                // still runs the cleanup.
                try
                {
                    bool running;

                    if (streams == null)
                    {
                        streams = new Dictionary<string, bool>();
                    }

                    lock (streams)
                    {
                        if (!streams.ContainsKey(key))
                        {
                            // Registration always starts with the flag false, so a settings start
                            // that happened before this stream opened is not sent; the first reply
                            // waits for the next one.
                            streams.Add(key, false);
                        }
                        else
                        {
                            streams[key] = false;
                        }

                        streamOwners[key] = owner;
                    }

                    // Loops until the call's token is cancelled by client cancellation, disconnect
                    // or deadline.
                    while (!context.CancellationToken.IsCancellationRequested)
                    {
                        lock (streams)
                        {
                            // A missing entry is treated as "no change" instead of throwing.
                            if (!streams.TryGetValue(key, out running))
                            {
                                running = false;
                            }
                        }
                        if (running)
                        {
                            lock (streams)
                            {
                                // The flag is cleared before the file is read, so a settings start
                                // arriving during the read or send sets it again and triggers
                                // another send instead of being lost.
                                streams[key] = false;
                            }

                            // If the settings file does not exist, an empty payload is sent.
                            byte[] file = new byte[0];
                            if (File.Exists(ProjectSettingsHandler.ProjectSettingsPath))
                            {
                                file = File.ReadAllBytes(ProjectSettingsHandler.ProjectSettingsPath);
                            }
                            CheckProjectSettingsChangedStreamReply reply = new CheckProjectSettingsChangedStreamReply()
                            {
                                File = ByteString.CopyFrom(file)
                            };

                            await responseStream.WriteAsync(reply);
                        }

                        // Polls every 500 ms with a blocking sleep, so a change is noticed within
                        // about half a second plus the time to read and send the file.
                        Thread.Sleep(500);
                    }
                }
                catch
                {

                }
            }
            finally
            {
                lock (streams)
                {
                    // Removes both entries only if this call is still the owner, leaving a newer
                    // stream with the same Id untouched.
                    if (streamOwners.TryGetValue(key, out object current) && current == owner)
                    {
                        streams.Remove(key);
                        streamOwners.Remove(key);
                    }
                }
            }
        }

        public override Task<GetEmailListReply> GetEmailList(GetEmailListRequest request, ServerCallContext context)
        {
            // The collection initializer adds every returned alias to the repeated Emails field.
            List<string> emails = LocalHelper.GetEmailList();

            return Task.FromResult(new GetEmailListReply
            {
                Emails = { emails }
            });
        }
        public override Task<GetEmailSettingsReply> GetEmailSettings(GetEmailSettingsRequest request, ServerCallContext context)
        {
            EmailSetting es = LocalHelper.GetEmailSettings(request.Alias);
            // An unknown alias (null settings) yields an empty proto with default fields instead
            // of an error.
            EmailSettingProto ret = es != null ? es.ConvertToEmailSettingProto() : new EmailSettingProto();
            return Task.FromResult(new GetEmailSettingsReply
            {
                Email = ret
            });
        }
        public override Task<CreateEmailReply> CreateEmail(CreateEmailRequest request, ServerCallContext context)
        {
            // The request's property map is converted to a dictionary, and LocalHelper's integer
            // result is passed back unchanged as the error code.
            int er = LocalHelper.CreateEmail(request.Alias, request.Properties.ConvertToDictionary());
            return Task.FromResult(new CreateEmailReply
            {
                Error = er
            });
        }
        public override Task<DeleteEmailReply> DeleteEmail(DeleteEmailRequest request, ServerCallContext context)
        {
            // Returns LocalHelper's integer code for the delete unchanged.
            int er = LocalHelper.DeleteEmail(request.Alias);
            return Task.FromResult(new DeleteEmailReply
            {
                Error = er
            });
        }
        public override Task<GetWhatsAppListReply> GetWhatsAppList(GetWhatsAppListRequest request, ServerCallContext context)
        {
            // Mirrors GetEmailList; every returned WhatsApp alias is added to the repeated field.
            List<string> whatsApps = LocalHelper.GetWhatsAppList();

            return Task.FromResult(new GetWhatsAppListReply
            {
                WhatsApps = { whatsApps }
            });
        }
        public override Task<GetWhatsAppSettingsReply> GetWhatsAppSettings(GetWhatsAppSettingsRequest request, ServerCallContext context)
        {
            WhatsAppSetting ws = LocalHelper.GetWhatsAppSettings(request.Alias);
            // As with email settings, a null lookup result becomes an empty proto.
            WhatsAppSettingProto ret = ws != null ? ws.ConvertToWhatsAppSettingProto() : new WhatsAppSettingProto();
            return Task.FromResult(new GetWhatsAppSettingsReply
            {
                WhatsApp = ret
            });
        }
        public override Task<CreateWhatsAppReply> CreateWhatsApp(CreateWhatsAppRequest request, ServerCallContext context)
        {
            // Same conversion and error-code pass-through as CreateEmail.
            int er = LocalHelper.CreateWhatsApp(request.Alias, request.Properties.ConvertToDictionary());
            return Task.FromResult(new CreateWhatsAppReply
            {
                Error = er
            });
        }
        public override Task<DeleteWhatsAppReply> DeleteWhatsApp(DeleteWhatsAppRequest request, ServerCallContext context)
        {
            // Returns LocalHelper's integer code for the delete unchanged.
            int er = LocalHelper.DeleteWhatsApp(request.Alias);
            return Task.FromResult(new DeleteWhatsAppReply
            {
                Error = er
            });
        }
    }
}
