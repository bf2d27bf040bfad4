/*
 * Wraps a remote tools service, reached over gRPC, in synchronous methods that turn failures into
 * sentinel results (-1, 0, false, null or an empty string) instead of exceptions. Each service
 * client is created lazily on first use. The target, project, license and redundancy clients share
 * one channel built from the constructor's ip and port. The logger client uses a second channel to
 * the configured gRPC server port on the same host. Files sent back by the remote side are written
 * locally only after ResolveLocalFilePath confirms they stay under the chosen folder, and Dispose
 * drops both channels so later calls rebuild them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Google.Protobuf;
using Google.Protobuf.Collections;
using GrpcProto.Protos;
using Kernel.Helpers;
using RemoteToolsService.Protos;
using WPFHelpers.Dialogs;

namespace Suite.RemoteTools
{
    /// <summary>
    /// Dispose is an ordinary public method here and the class declares no interface, so callers
    /// must invoke it directly rather than through a using statement.
    /// </summary>
    public class RemoteToolsClient
    {
        #region Private Interfaces
        /// <summary>
        /// Cached service clients, each built on first use by its matching Get...Channel or
        /// GetLoggerClient method and reset to null by Dispose.
        /// </summary>
        private Target.TargetClient target;
        private Project.ProjectClient project;
        private Redundancy.RedundancyClient redundancy;
        private License.LicenseClient license;
        private GrpcProto.Protos.Logger.LoggerClient loggerClient;
        /// <summary>
        /// Shared by the target, project, license and redundancy clients; whichever getter runs
        /// first creates it from _ip and _port, and the others reuse it.
        /// </summary>
        private Grpc.Net.Client.GrpcChannel channel;
        /// <summary>
        /// Used only by the logger client; its address takes _ip but the configured GrpcServerPort,
        /// not _port.
        /// </summary>
        private Grpc.Net.Client.GrpcChannel grpcChannel;

        /// <summary>
        /// The constructor replaces both defaults with its arguments.
        /// </summary>
        private string _ip = "127.0.0.1";
        private int _port = 5001;
        #endregion Private Interfaces

        /// <summary>
        /// Only stores the address; no channel is opened until the first wrapper method calls one
        /// of the getters.
        /// </summary>
        public RemoteToolsClient(string ip, int port)
        {
            _ip = ip;
            _port = port;
        }

        #region Channels
        /// <summary>
        /// Each getter checks the shared channel on its own, so the first one called creates it;
        /// the client object is then cached, and later calls return the same instance.
        /// </summary>
        Target.TargetClient GetTargetChannel()
        {
            if (null == target)
            {
                if (null == channel)
                {
                    channel = GrpcCertificateHelper.CreateRemoteToolsChannel(_ip, _port);
                }

                target = new Target.TargetClient(channel);
            }

            return target;
        }
        Project.ProjectClient GetProjectChannel()
        {
            if (null == project)
            {
                if (null == channel)
                {
                    channel = GrpcCertificateHelper.CreateRemoteToolsChannel(_ip, _port);
                }

                project = new Project.ProjectClient(channel);
            }

            return project;
        }
        License.LicenseClient GetLicenseChannel()
        {
            if (null == license)
            {
                if (null == channel)
                {
                    channel = GrpcCertificateHelper.CreateRemoteToolsChannel(_ip, _port);
                }

                license = new License.LicenseClient(channel);
            }

            return license;
        }
        GrpcProto.Protos.Logger.LoggerClient GetLoggerClient()
        {
            if (null == loggerClient)
            {
                if (null == grpcChannel)
                {
                    string serverAddress = $"https://{_ip}:{ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort}/";
                    grpcChannel = GrpcCertificateHelper.CreateGrpcChannel(serverAddress);
                }

                loggerClient = new GrpcProto.Protos.Logger.LoggerClient(grpcChannel);
            }

            return loggerClient;
        }
        Redundancy.RedundancyClient GetRedundancyChannel()
        {
            if (null == redundancy)
            {
                if (null == channel)
                {
                    channel = GrpcCertificateHelper.CreateRemoteToolsChannel(_ip, _port);
                }

                redundancy = new Redundancy.RedundancyClient(channel);
            }

            return redundancy;
        }
        #endregion Channels

        #region General
        /// <summary>
        /// On success the three ref strings come from the reply, and the result is the reply's
        /// Status flag. On any exception the result is false, platformInfo is cleared, error is
        /// filled in, and remoteVersion keeps whatever value the caller passed in.
        /// </summary>
        public bool Connect(string user, string password, ref string platformInfo, ref string error, ref string remoteVersion)
        {
            bool result = false;

            try
            {
                var reply = GetTargetChannel().Connect(new ConnectRequest { User = user, Passsword = password });
                platformInfo = reply.PlatformInfo;
                error = reply.Error;
                remoteVersion = reply.RemoteVertsion;
                result = reply.Status;
            }
            catch (Exception ex)
            {
                // For gRPC failures only the status code name is reported, such as Unavailable
                // when nothing answers on the host and port, not the exception's longer message.
                if (ex is Grpc.Core.RpcException rpcEx)
                {
                    error = rpcEx.Status.StatusCode.ToString();
                }
                else
                {
                    error = ex.Message;
                }

                platformInfo = "";
                result = false;
            }

            return result;
        }

        /// <summary>
        /// The ten-second deadline means an unreachable host yields false after about ten seconds
        /// rather than blocking without limit. A deadline overrun, like every other exception, is
        /// reported as false.
        /// </summary>
        public bool IsRunning()
        {
            var value = false;

            try
            {
                var deadline = DateTime.UtcNow.AddSeconds(10);
                var options = new Grpc.Core.CallOptions(deadline: deadline);

                value = GetTargetChannel().IsRunning(new IsRunningRequest(), options).Status;
            }
            catch
            {
                value = false;
            }

            return value;
        }

        /// <summary>
        /// Returns the server's status, or -1 when the call throws. No deadline is set, so the call
        /// waits as long as the server takes.
        /// </summary>
        public int Install(bool includePrerequisites)
        {
            int status = -1;

            try
            {
                status = GetTargetChannel().Install(new InstallRequest { IncludePrerequisites = includePrerequisites }).Status;
            }
            catch
            {
            }

            return status;
        }

        /// <summary>
        /// The reply maps file names to contents, and files are written only when its Status is 0.
        /// Each name is resolved under localPath, and any name that escapes it is skipped. The
        /// server status is returned as given. Any exception, including a local IO error part-way
        /// through, gives -1 and leaves the files already written in place.
        /// </summary>
        public int GetLogs(string localPath)
        {
            int status;

            try
            {
                var reply = GetTargetChannel().GetLogs(new GetLogsRequest());

                if (reply.Status == 0)
                {
                    foreach (var log in reply.Logs)
                    {
                        string path = ResolveLocalFilePath(localPath, log.Key);

                        if (null == path)
                            continue;

                        if (File.Exists(path))
                            File.Delete(path);

                        using FileStream file = new(path, FileMode.Create, FileAccess.Write);

                        byte[] bytes = log.Value.ToByteArray();

                        file.Write(bytes, 0, bytes.Length);
                        file.Close();
                    }
                }

                status = reply.Status;
            }
            catch
            {
                status = -1;
            }

            return status;
        }

        /// <summary>
        /// Returns a map of remote node names to the server's flag for each. firstNode is updated
        /// only when the call succeeds. On failure the map is empty, or holds the entries added
        /// before the error, and firstNode keeps its old value.
        /// </summary>
        public Dictionary<string, bool> BrowseRemotePc(string dirPath, bool showFiles, ref string firstNode)
        {
            Dictionary<string, bool> items = [];

            try
            {
                BrowseRemotePcRequest request = new() { ShowFiles = showFiles };

                // A protobuf string field rejects null, so an empty or null path is left unset
                // rather than assigned.
                if (false == string.IsNullOrEmpty(dirPath))
                    request.DirPath = dirPath;

                var reply = GetProjectChannel().BrowseRemotePc(request);

                foreach (var item in reply.Nodes)
                    items.Add(item.Key, item.Value);

                firstNode = reply.FirstNode;
            }
            catch
            {
            }

            return items;
        }

        /// <summary>
        /// -1 means the call failed, so it cannot be told apart from a server status of -1.
        /// </summary>
        public int CanUpload(string targetPath, string projectName)
        {
            int result = -1;

            try
            {
                result = GetProjectChannel().CanUpload(new CanUploadRequest { TargetPath = targetPath, ProjectName = projectName }).Status;
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Returns the server's id for a chunked upload, or -1 on failure; that id is then passed
        /// to SendFileChunk for each block of data.
        /// </summary>
        public long OpenFileStream(string targetPath, string fileName, long fileSize)
        {
            try
            {
                return GetProjectChannel().OpenFileStream(new OpenFileStreamRequest { TargetPath = targetPath, FileName = fileName, FileSize = fileSize }).Id;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// ByteString.CopyFrom copies the array, so the caller may reuse the buffer once this
        /// returns. A null array throws inside the try and gives false.
        /// </summary>
        public bool SendFileChunk(long fileStreamId, byte[] data)
        {
            try
            {
                return GetProjectChannel().SendFileChunk(new SendFileChunkRequest { FileStreamId = fileStreamId, Data = ByteString.CopyFrom(data) }).Success;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The reply is not inspected, so true only means the call completed without an exception.
        /// The collection initializer adds every entry of mapField to the request.
        /// </summary>
        public bool SendFiles(string targetPath, MapField<string, ByteString> mapField)
        {
            try
            {
                GetProjectChannel().SendFiles(new SendFilesRequest { TagetPath = targetPath, Files = { mapField } });

                return true;
            }
            catch
            {
            }

            return false;
        }

        public int Shortcut(string targetPath, string projectName)
        {
            int result;

            try
            {
                result = GetProjectChannel().Shortcut(new ShortcutRequest { TargetPath = targetPath, ProjectName = projectName }).Status;
            }
            catch
            {
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// The whole project is sent in one message. As with SendFiles, success means only that no
        /// exception was raised.
        /// </summary>
        public bool UploadProject(byte[] projectBytes, string targetPath, string folderName)
        {
            bool success;

            try
            {
                GetProjectChannel().UploadProject(new UploadProjectRequest() { ProjectBytes = ByteString.CopyFrom(projectBytes), TargetPath = targetPath, FolderName = folderName });

                success = true;
            }
            catch
            {
                return false;
            }

            return success;
        }

        public int AddStartup(string projectPath, bool overwrite)
        {
            int result;

            try
            {
                result = GetProjectChannel().AddStartup(new AddStartupRequest() { ProjectPath = projectPath, Overwrite = overwrite }).Status;
            }
            catch
            {
                result = -1;
            }

            return result;
        }

        public int PlayRemote(string targetPath, string projectName)
        {
            int result;

            try
            {
                result = GetProjectChannel().PlayRemote(new PlayRemoteRequest { TargetPath = targetPath, ProjectName = projectName }).Status;
            }
            catch
            {
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Asks the project service whether the uploaded project is running. IsRunning, by
        /// contrast, asks the target service and uses a deadline, while this call has none.
        /// </summary>
        public bool IsRunningRemote()
        {
            bool result;

            try
            {
                result = GetProjectChannel().IsRunningRemote(new IsRunningRemoteRequest()).IsRunning;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        public int StopRemote()
        {
            int result;

            try
            {
                result = GetProjectChannel().StopRemote(new StopRemoteRequest()).Status;
            }
            catch
            {
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// When the call fails, it falls back to the locally configured port, so the caller always
        /// gets a port number to try.
        /// </summary>
        public int GetGrpcPort()
        {
            int result;

            try
            {
                result = GetProjectChannel().GetGrpcPort(new GetGrpcPortRequest()).Port;
            }
            catch
            {
                result = ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort;
            }

            return result;
        }

        /// <summary>
        /// The download follows a fixed protocol. An initialize call returns an id, repeated
        /// download calls return chunks, and the loop ends on an empty chunk. The assembled zip is
        /// written as tmp.zip in localPath, extracted over existing files, deleted, and the id is
        /// then finalized. Errors are logged, not thrown.
        /// </summary>
        public void DownloadRemoteProject(string localPath, string targetPath)
        {
            MemoryStream ms = default;
            try
            {
                string tmpPath = null;

                long id = GetProjectChannel().InitializeDownloadRemoteProject(new InitializeDownloadRemoteProjectRequest() { TargetPath = targetPath }).Id;

                // Only a negative id aborts, and it does so before the inner try, so no finalize
                // request is sent for it; an id of 0 proceeds normally.
                if (0 > id) return;

                try
                {
                    ms = new MemoryStream();

                    byte[] bytes = null;

                    var reply = GetProjectChannel().DownloadRemoteProject(new DownloadRemoteProjectRequest { Id = id });

                    // The first reply needs a non-empty payload to enter the loop. Later replies
                    // are checked only for null, but the while condition still stops on a
                    // zero-length array.
                    if (reply.FileBytes != null && 0 < reply.FileBytes.Length)
                        bytes = reply.FileBytes.ToByteArray();

                    while (null != bytes && 0 != bytes.Length)
                    {
                        // Each chunk starts with a four-byte big-endian length, followed by the
                        // payload. Header bytes 00 00 01 00 give 256, so 256 bytes from offset 4
                        // are appended. A length larger than the bytes that follow makes Write
                        // throw, and the inner catch logs it.
                        int ack = (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3];
                        ms.Write(bytes, 4, ack);

                        bytes = null;

                        reply = GetProjectChannel().DownloadRemoteProject(new DownloadRemoteProjectRequest { Id = id });

                        if (reply.FileBytes != null)
                            bytes = reply.FileBytes.ToByteArray();
                    }

                    if (null != ms)
                    {
                        ms.Seek(0, SeekOrigin.Begin);

                        if (false == Directory.Exists(localPath))
                            Directory.CreateDirectory(localPath);

                        // Any existing tmp.zip in localPath is truncated by FileMode.Create and is
                        // deleted again in the finally block.
                        tmpPath = Path.Combine(localPath, "tmp.zip");

                        using (FileStream output = new(tmpPath, FileMode.Create, FileAccess.ReadWrite))
                        {
                            ms.WriteTo(output);

                            output.Close();
                            output.Dispose();
                        }

                        ProgressBarPopup.UpdateDescription(StringTable.Viewer_Splash_Unzip);

                        // The true argument overwrites files that already exist in localPath
                        // instead of failing on them.
                        System.IO.Compression.ZipFile.ExtractToDirectory(tmpPath, localPath, true);
                    }
                }
                catch (Exception ex)
                {
                    Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.ERROR, ex);
                }
                finally
                {
                    // Errors while deleting the temporary zip are swallowed, so the finalize
                    // request below still runs.
                    try
                    {
                        if (false == string.IsNullOrEmpty(tmpPath))
                        {
                            if (true == File.Exists(tmpPath))
                            {
                                File.Delete(tmpPath);
                            }
                        }
                    }
                    catch
                    {
                    }

                    // Runs after both success and failure once a valid id exists. If this call
                    // throws, the outer catch logs the exception.
                    GetProjectChannel().FinalizeDownloadRemoteProject(new FinalizeDownloadRemoteProjectRequest() { Id = id });

                    if (null != ms)
                    {
                        ms.Close();
                        ms.Dispose();
                        ms = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.ERROR, ex);
            }
        }

        /// <summary>
        /// An empty request list returns true without contacting the server. An empty reply returns
        /// false. Names that resolve outside localPath are skipped, and existing files are
        /// truncated. An exception returns false, and files written before it remain.
        /// </summary>
        public bool GetRemoteFiles(string localPath, List<string> files)
        {
            if (files.Count == 0) return true;

            try
            {
                var reply = GetProjectChannel().GetRemoteFiles(new GetRemoteFilesRequest { Files = { files } });

                if (0 == reply.Files.Count) return false;

                foreach (var file in reply.Files)
                {
                    string path = ResolveLocalFilePath(localPath, file.Key);

                    if (null == path)
                        continue;

                    using FileStream filestream = new(path, FileMode.Create, FileAccess.Write);

                    byte[] bytes = file.Value.ToByteArray();

                    filestream.Write(bytes, 0, bytes.Length);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the absolute path only if it lies strictly inside the base folder; otherwise it
        /// returns null. With base C:\out, the name logs\a.txt gives C:\out\logs\a.txt, while
        /// ..\x.txt gives C:\x.txt and is rejected. The appended separator stops C:\outside from
        /// matching C:\out, and an empty name, which resolves to the base itself, is rejected too.
        /// An empty localPath means the current directory.
        /// </summary>
        private static string ResolveLocalFilePath(string localPath, string fileName)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(localPath) ? "." : localPath);
            string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            string baseWithSeparator = Path.EndsInDirectorySeparator(basePath) ? basePath : basePath + Path.DirectorySeparatorChar;

            return fullPath.StartsWith(baseWithSeparator, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

        /// <summary>
        /// An empty string means the call failed.
        /// </summary>
        public string GetWebTargetPath(string targetPath, string projectName)
        {
            string result;

            try
            {
                result = GetProjectChannel().GetWebTargetPath(new GetWebTargetPathRequest { TargetPath = targetPath, ProjectName = projectName }).Path;
            }
            catch
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// The info message is logged only after the call returns without an exception; failures
        /// are silent.
        /// </summary>
        public void SetWebTargetPath(string targetPath, string projectName, string newValue)
        {
            try
            {
                GetProjectChannel().SetWebTargetPath(new SetWebTargetPathRequest() { TargetPath = targetPath, ProjectName = projectName, NewValue = newValue });

                Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.INFO, string.Format(StringTable.RMT_WebPath_Changed, newValue));
            }
            catch
            {
            }
        }

        /// <summary>
        /// The call's result is ignored, and failures are swallowed.
        /// </summary>
        public void SaveHtml(string targetPath, string projectName, List<string> files)
        {
            try
            {
                GetProjectChannel().SaveHtml(new SaveHtmlRequest() { TargetPath = targetPath, ProjectName = projectName, Files = { files } });
            }
            catch
            {
            }
        }
        #endregion General

        #region License
        /// <summary>
        /// False is returned both for a soft key and for a failed call.
        /// </summary>
        public bool GetIsHardKey()
        {
            bool value;

            try
            {
                value = GetLicenseChannel().GetIsHardKey(new GetIsHardKeyRequest()).IsHardKey;
            }
            catch
            {
                value = false;
            }

            return value;
        }

        public void SetIsHardKey(bool newValue)
        {
            try
            {
                GetLicenseChannel().SetIsHardKey(new SetIsHardKeyRequest() { NewValue = newValue });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns nothing to the caller. A non-empty info string is written to the dump file,
        /// tagged "License".
        /// </summary>
        public void GetPenDriveInfo()
        {
            try
            {
                var reply = GetLicenseChannel().GetPenDriveInfo(new GetPenDriveInfoRequest());

                if (false == string.IsNullOrEmpty(reply.Info))
                {
                    Kernel.Helpers.Logger.AddExceptionToDumpFile(new Kernel.Messages.MessageData(reply.Info, "License"));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the reply's map itself, or null on failure, so callers must check for null
        /// before reading entries.
        /// </summary>
        public MapField<string, string> GetLicenseInfo()
        {
            try
            {
                return GetLicenseChannel().GetLicenseInfo(new GetLicenseInfoRequest()).Info;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Always asks for the encrypted form; null means the call failed.
        /// </summary>
        public string GetRequestNumber()
        {
            string result;

            try
            {
                result = GetLicenseChannel().GetRequestNumber(new GetRequestNumberRequest() { Encrypted = true }).RequestNumber;
            }
            catch
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Falls back to 0 on failure, not the -1 used by most other status methods here.
        /// </summary>
        public int GetLicenseStatus()
        {
            int result;

            try
            {
                result = GetLicenseChannel().GetLicenseStatus(new GetLicenseStatusRequest()).Status;
            }
            catch
            {
                result = 0;
            }

            return result;
        }

        public bool HasLicense()
        {
            bool result;

            try
            {
                result = GetLicenseChannel().HasLicense(new HasLicenseRequest()).HasLicense;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// The file bytes are copied into the request. -1 is returned on failure, including when
        /// bytes is null.
        /// </summary>
        public int ValidateLicense(byte[] bytes)
        {
            int result;

            try
            {
                result = GetLicenseChannel().ValidateLicense(new ValidateLicenseRequest() { FileBytes = ByteString.CopyFrom(bytes) }).Status;
            }
            catch
            {
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Null means the call failed.
        /// </summary>
        public string BlockLicense(bool encrypted)
        {
            string result;

            try
            {
                result = GetLicenseChannel().BlockLicense(new BlockLicenseRequest() { Encrypted = encrypted }).Code;
            }
            catch
            {
                result = null;
            }

            return result;
        }
        #endregion License

        /// <summary>
        /// Uses the logger channel with a sixty-second deadline and converts the returned protobuf
        /// messages into kernel message objects. Null is returned on any failure, including a
        /// deadline overrun.
        /// </summary>
        public Kernel.Messages.MessageData[] getMessages()
        {
            try
            {
                return ProtobufConverter.ConvertToMessageDatasProto(System.Linq.Enumerable.ToArray(GetLoggerClient().getMessages(new getMessagesRequest(), deadline: DateTime.UtcNow.AddMilliseconds(60000)).Messages));
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// The request is built by the kernel logger helper and sent with a sixty-second deadline;
        /// failures are swallowed.
        /// </summary>
        public void UpdateRuntimeLogger()
        {
            try
            {
                var request = Kernel.Helpers.Logger.CreateUpdateRuntimeLoggerRequest();

                GetLoggerClient().UpdateRuntimeLogger(request, deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch
            {
            }
        }

        #region Redundancy
        /// <summary>
        /// The port is carried as a string. An empty string means the call failed, and the setters
        /// below report no failure at all.
        /// </summary>
        public string GetRedundancyPort()
        {
            string result;
            try
            {
                result = GetRedundancyChannel().GetRedundancyPort(new GetRedundancyPortRequest()).Port;
            }
            catch
            {
                result = string.Empty;
            }

            return result;
        }

        public void SetRedundancyPort(string newValue)
        {
            try
            {
                GetRedundancyChannel().SetRedundancyPort(new SetRedundancyPortRequest() { Newvalue = newValue });
            }
            catch
            {
            }
        }

        public string GetRedundancyProjectsPath()
        {
            string result;

            try
            {
                result = GetRedundancyChannel().GetRedundancyProjectsPath(new GetRedundancyProjectsPathRequest()).Path;
            }
            catch
            {
                result = string.Empty;
            }

            return result;
        }

        public void SetRedundancyProjectPath(string newValue)
        {
            try
            {
                GetRedundancyChannel().SetRedundancyProjectsPath(new SetRedundancyProjectsPathRequest() { Newvalue = newValue });
            }
            catch
            {
            }
        }

        public string GetRedundancyLoggerPath()
        {
            string result;

            try
            {
                result = GetRedundancyChannel().GetRedundancyLoggerPath(new GetRedundancyLoggerPathRequest()).Path;
            }
            catch
            {
                result = string.Empty;
            }

            return result;
        }

        public void SetRedundancyLoggerPath(string newValue)
        {
            try
            {
                GetRedundancyChannel().SetRedundancyLoggerPath(new SetRedundancyLoggerPathRequest() { Newvalue = newValue });
            }
            catch
            {
            }
        }

        /// <summary>
        /// -1 means the call failed.
        /// </summary>
        public int RunRedundancyRemote()
        {
            int status;
            try
            {
                status = GetRedundancyChannel().RunRedundancyRemote(new RunRedundancyRemoteRequest()).Status;
            }
            catch
            {
                status = -1;
            }

            return status;
        }

        /// <summary>
        /// Fire-and-forget: the reply is ignored, and failures are swallowed.
        /// </summary>
        public void SendRedundancyLogToBeSaved(string message)
        {
            try
            {
                GetRedundancyChannel().SendRedundancyLogToBeSaved(new SendRedundancyLogToBeSavedRequest() { Message = message });
            }
            catch
            {
            }
        }

        #endregion Redundancy
        /// <summary>
        /// Disposes both channels and clears every cached client, so the next wrapper call builds
        /// fresh ones from _ip and _port. A second call finds only nulls and does nothing.
        /// </summary>
        public void Dispose()
        {
            channel?.Dispose();
            grpcChannel?.Dispose();

            target = null;
            project = null;
            redundancy = null;
            license = null;
            loggerClient = null;
            channel = null;
            grpcChannel = null;
        }
    }
}
