/*
 * Wraps gRPC services on a remote machine in plain blocking calls that report failure through
 * return values instead of exceptions. Five stubs are created on first use and share two channels.
 * The target, project, license and redundancy stubs use one channel built from the host and port
 * given to the constructor. The logger stub uses a second channel to the configured gRPC server
 * port on the same host. Each public method builds a request, makes one call (or a loop of calls
 * for downloads) and maps exceptions to -1, false, null or an empty value, while received files
 * are written only after a path check keeps them inside the local folder.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Helpers;
using RemoteToolsService.Protos;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using WPFHelpers.Dialogs;

namespace Suite.RemoteTools
{
    public class RemoteToolsClient
    {
        private Target.TargetClient _targetClient;
        private Project.ProjectClient _projectClient;
        private Redundancy.RedundancyClient _redundancyClient;
        private License.LicenseClient _licenseClient;
        private GrpcProto.Protos.Logger.LoggerClient _loggerClient;

        /// <summary>
        /// Four stubs share this channel: whichever getter runs first creates it, and stubs created
        /// later reuse it.
        /// </summary>
        private Grpc.Net.Client.GrpcChannel _greetingChannel;
        /// <summary>
        /// Serves only the logger stub and points at the configured gRPC server port rather than
        /// _port.
        /// </summary>
        private Grpc.Net.Client.GrpcChannel _msgsChannel;

        private string _ip;
        private int _port;

        /// <summary>
        /// Only stores the address; no channel is opened until a stub property is first read, so a
        /// wrong host or port shows up as a failed call, not here.
        /// </summary>
        public RemoteToolsClient(string ip, int port)
        {
            _ip = "127.0.0.1";
            _port = 5001;

            _ip = ip;
            _port = port;
        }

        /// <summary>
        /// Creates the shared channel if needed, then the stub on it; later reads return the same
        /// stub until Dispose clears it.
        /// </summary>
        private Target.TargetClient client
        {
            get
            {
                if (_targetClient == null)
                {
                    if (_greetingChannel == null)
                    {
                        _greetingChannel = Kernel.Helpers.GrpcCertificateHelper.CreateRemoteToolsChannel(_ip, _port);
                    }

                    _targetClient = new Target.TargetClient(_greetingChannel);
                }
                return _targetClient;
            }
        }
        private Project.ProjectClient client2
        {
            get
            {
                if (_projectClient == null)
                {
                    if (_greetingChannel == null)
                    {
                        _greetingChannel = Kernel.Helpers.GrpcCertificateHelper.CreateRemoteToolsChannel(_ip, _port);
                    }

                    _projectClient = new Project.ProjectClient(_greetingChannel);
                }
                return _projectClient;
            }
        }
        private License.LicenseClient client3
        {
            get
            {
                if (_licenseClient == null)
                {
                    if (_greetingChannel == null)
                    {
                        _greetingChannel = Kernel.Helpers.GrpcCertificateHelper.CreateRemoteToolsChannel(_ip, _port);
                    }

                    _licenseClient = new License.LicenseClient(_greetingChannel);
                }
                return _licenseClient;
            }
        }

        /// <summary>
        /// The logger stub does not use _port: it connects over HTTPS to the same host on the gRPC
        /// server port from Configuration, on its own channel.
        /// </summary>
        private GrpcProto.Protos.Logger.LoggerClient client4
        {
            get
            {
                    if (_loggerClient == null)
                    {
                        if (_msgsChannel == null)
                        {
                            string address = $"https://{_ip}:{Configuration.SmartViewPorts.GrpcServerPort.ToString()}/";
                            _msgsChannel = Kernel.Helpers.GrpcCertificateHelper.CreateGrpcChannel(address,false);
                        }
                        _loggerClient = new GrpcProto.Protos.Logger.LoggerClient(_msgsChannel);
                    }
                    return _loggerClient;
            }
        }
        private Redundancy.RedundancyClient client5
        {
            get
            {
                if (_redundancyClient == null)
                {
                    if (_greetingChannel == null)
                    {
                        _greetingChannel = Kernel.Helpers.GrpcCertificateHelper.CreateRemoteToolsChannel(_ip, _port);
                    }

                    _redundancyClient = new Redundancy.RedundancyClient(_greetingChannel);
                }
                return _redundancyClient;
            }
        }

        /// <summary>
        /// Logs in with the given credentials and fills the ref outputs from the reply. The result
        /// is the server's Status flag, so a reachable server can still return false with its own
        /// Error text. On any exception the error becomes the gRPC status code name (for example
        /// Unavailable) or the exception message, platformInfo is emptied and remoteVersion keeps
        /// its incoming value.
        /// </summary>
        public bool Connect(string user, string password, ref string platformInfo, ref string error,ref string remoteVersion)
        {
            try
            {
                var response = client.Connect(new ConnectRequest { User = user, Passsword = password });
                platformInfo = response.PlatformInfo;
                error = response.Error;
                remoteVersion = response.RemoteVertsion;
                return response.Status;
            }
            catch (Exception e)
            {
                if (e is RpcException re)
                    error = re.Status.StatusCode.ToString();
                else
                    error = e.Message;
                platformInfo = "";
                return false;
            }
        }

        public bool IsRunning()
        {
            try
            {
                // The deadline is ten seconds after the call starts. A server that doesn't answer
                // by then makes the call throw, and the method reports false, the same as when the
                // server says it isn't running.
                DateTime deadline = DateTime.UtcNow;
                var responses = client.IsRunning(new IsRunningRequest(),
                     new Grpc.Core.CallOptions(deadline: deadline.AddSeconds(10))
                    );
                return responses.Status;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Returns the server's status code, or -1 when the call throws.
        /// </summary>
        public int Install(bool includePrerequisites)
        {
            try
            {
                var responses = client.Install(new InstallRequest() { IncludePrerequisites = includePrerequisites});
                return responses.Status;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Fetches a map of log file names to contents and writes each one under localPath. Files
        /// are written only when Status is 0, and that status is returned either way. The target
        /// folder must already exist; otherwise FileStream throws and the method returns -1,
        /// keeping any files written before that point.
        /// </summary>
        public int GetLogs(string localPath)
        {
            try
            {
                var response = client.GetLogs(new GetLogsRequest());
                if (response.Status == 0)
                {
                    foreach(KeyValuePair<string,ByteString> kvp in response.Logs)
                    {
                        // Names that resolve outside localPath come back as null and are skipped.
                        string fullPath = ResolveLocalFile(localPath, kvp.Key);
                        if (fullPath == null)
                        {
                            continue;
                        }
                        byte[] content = kvp.Value.ToByteArray();
                        // An existing file is deleted first, then recreated with the received
                        // bytes.
                        if (File.Exists(fullPath))
                        {
                            File.Delete(fullPath);
                        }
                        using (FileStream fs = new FileStream(fullPath, FileMode.Create, FileAccess.Write))
                        {
                            fs.Write(content, 0, content.Length);
                        }
                    }
                }
                return response.Status;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns the remote listing as the name-to-flag pairs of the reply's Nodes map and sets
        /// firstNode from the reply. On failure it returns whatever was collected so far, usually
        /// an empty dictionary, and leaves firstNode unchanged.
        /// </summary>
        public Dictionary<string, bool> BrowseRemotePc(string dirPath,bool showFiles,ref string firstNode)
        {
            Dictionary<string, bool> nodes = new Dictionary<string, bool>();
            try
            {
                BrowseRemotePcRequest request = new BrowseRemotePcRequest() { ShowFiles = showFiles };
                // DirPath is set only for a non-empty path because protobuf string fields reject
                // null; an empty path sends the field's default.
                if (!string.IsNullOrEmpty(dirPath))
                {
                    request.DirPath= dirPath; 
                }
                BrowseRemotePcReply response = client2.BrowseRemotePc(request);
                foreach (var kvp in response.Nodes)
                {
                    nodes.Add(kvp.Key,kvp.Value);
                }
                firstNode = response.FirstNode;
            }
            catch
            {

            }
            return nodes;
        }

        /// <summary>
        /// -1 stands for a failed call; any other value is the server's status.
        /// </summary>
        public int CanUpload(string targetPath, string projectName)
        {
            int response = -1;
            try
            {
                response = client2.CanUpload(new CanUploadRequest() { TargetPath = targetPath, ProjectName = projectName }).Status;
            }
            catch
            {

            }
            return response;
        }


        /// <summary>
        /// Opens a server-side upload for one file and returns its id, which SendFileChunk then
        /// takes for each piece of data; -1 means the stream could not be opened.
        /// </summary>
        public long OpenFileStream(string targetPath, string fileName, long fileSize)
        {
            try
            {
                var reply = client2.OpenFileStream(new OpenFileStreamRequest() { TargetPath= targetPath, FileName= fileName, FileSize= fileSize });  
                return reply.Id;
            }
            catch
            {

            }
            return -1;
        }
        /// <summary>
        /// Copies the chunk into a ByteString and sends it under the given stream id; the result is
        /// the server's Success flag, or false if the call throws.
        /// </summary>
        public bool SendFileChunk(long fileStreamId, byte[] data)
        {
            try
            {
                var reply = client2.SendFileChunk(new SendFileChunkRequest() { FileStreamId = fileStreamId,Data= ByteString.CopyFrom(data)});
                return reply.Success;
            }
            catch
            {

            }
            return false;
        }
        public bool SendFiles(string targetPath, MapField<string, ByteString> mapField)
        {
            try
            {
                // The collection initializer copies every entry of mapField into the request's
                // Files map; the method returns true once the call completes, without reading the
                // reply.
                var request = new SendFilesRequest {
                    TagetPath = targetPath,
                    Files = { mapField }
                };

                client2.SendFiles(request);
                return true;
            }
            catch
            {

            }
            return false;
        }


        public int Shortcut(string targetPath, string projectName)
        {
            try
            {
                var response = client2.Shortcut(new ShortcutRequest() { TargetPath = targetPath, ProjectName = projectName });
                return response.Status;
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// Sends the whole project as one byte array; true means only that the call did not throw.
        /// </summary>
        public bool UploadProject(byte[] projectBytes, string targetPath, string folderName)
        {
            try
            {
                client2.UploadProject(new UploadProjectRequest() { ProjectBytes = ByteString.CopyFrom(projectBytes), TargetPath=targetPath,FolderName=folderName });
                return true;
            }
            catch
            {

            }
            return false;
        }
        /// <summary>
        /// Asks the server to start the named project under targetPath; returns its status, or -1
        /// if the call throws.
        /// </summary>
        public int PlayRemote(string targetPath, string projectName)
        {
            try
            {
                var response = client2.PlayRemote(new PlayRemoteRequest() { TargetPath = targetPath, ProjectName = projectName });
                return response.Status;
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// A failed call reads as not running.
        /// </summary>
        public bool IsRunningRemote()
        {
            try
            {
                var response = client2.IsRunningRemote(new IsRunningRemoteRequest());
                return response.IsRunning;
            }
            catch
            {
                return false;
            }
        }
        public int StopRemote()
        {
            try
            {
                var response = client2.StopRemote(new StopRemoteRequest());
                return response.Status;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// If the server can't be asked, falls back to the locally configured gRPC server port, the
        /// same port the logger channel uses.
        /// </summary>
        public int GetGrpcPort()
        {
            try
            {
                var response = client2.GetGrpcPort(new GetGrpcPortRequest());
                return response.Port;
            }
            catch
            {
                return Configuration.SmartViewPorts.GrpcServerPort;
            }
        }

        /// <summary>
        /// Downloads a zipped project in three phases: initialize to get a transfer id, pull framed
        /// chunks until an empty one arrives, then finalize. The chunks are gathered in memory,
        /// written to tmp.zip inside localPath and extracted there with overwrite, after which the
        /// zip is deleted. Errors are logged, not thrown, so the method gives the caller no sign of
        /// success or failure.
        /// </summary>
        public void DownloadRemoteProject(string localPath,string targetPath)
        {
            string tempFile = null;
            try
            {
                var rsp = client2.InitializeDownloadRemoteProject(new InitializeDownloadRemoteProjectRequest { TargetPath= targetPath });
                long id = rsp.Id;

                // A negative id means the server did not start a transfer, so no chunks are
                // requested and no finalize is sent.
                if (id >= 0)
                {
                    MemoryStream ms = null;
                    try
                    {                     
                        ms = new MemoryStream();

                        var response = client2.DownloadRemoteProject(new DownloadRemoteProjectRequest { Id = id });
                        byte[] bytes = null;
                        // An empty first reply means there is nothing to download; clearing ms
                        // makes the loop, the file write and the extraction below all skip.
                        if (response.FileBytes != null && response.FileBytes.Length > 0)
                        {
                            bytes = response.FileBytes.ToByteArray();
                        }
                        else
                        {
                            ms = null;
                        }

                        while (bytes!=null && bytes.Length!=0)
                        {
                            // Each chunk starts with a 4-byte big-endian length, followed by that
                            // many data bytes. For example, a header of 00 00 01 00 gives 256, so
                            // bytes 4 through 259 are appended.
                            int bytesToRead = (int)bytes[0] << 24 | (int)bytes[1] << 16 | (int)bytes[2] << 8 | (int)bytes[3];
                            ms.Write(bytes, 4, bytesToRead); 

                            bytes = null;
                            // The loop stops at the first reply whose FileBytes is null or empty.
                            response = client2.DownloadRemoteProject(new DownloadRemoteProjectRequest { Id = id });
                            if (response.FileBytes != null)
                            {
                                bytes = response.FileBytes.ToByteArray();
                            }                      
                        }
                        
                        if (ms!=null)
                        {
                            ms.Seek(0, SeekOrigin.Begin);
                            if (!Directory.Exists(localPath))
                            {
                                Directory.CreateDirectory(localPath);
                            }
                            // The temporary zip sits inside the extraction folder, and
                            // FileMode.Create replaces any earlier tmp.zip there;
                            // ExtractToDirectory with true overwrites existing files of the same
                            // name.
                            tempFile = Path.Combine(localPath, "tmp.zip");
                            FileStream fs = new System.IO.FileStream(tempFile, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                            ms.WriteTo(fs);
                            fs.Close();
                            // Updates the progress popup text before extraction starts.
                            ProgressBarPopup.UpdateDescription(StringTable.Viewer_Splash_Unzip);
                            ZipFile.ExtractToDirectory(tempFile, localPath,true);
                        }
                    }
                    catch (Exception ex)
                    {
                        Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.error, ex);
                    }
                    finally
                    {
                        try
                        {
                            // The temporary zip is removed whether or not extraction succeeded; a
                            // failed delete is ignored.
                            if (!string.IsNullOrEmpty(tempFile) && File.Exists(tempFile))
                            {
                                File.Delete(tempFile);
                            }
                        }
                        catch { }
                        
                        // Finalize is sent for every transfer that got an id, even after an error.
                        // An exception from it escapes this finally block and is logged by the
                        // outer catch.
                        client2.FinalizeDownloadRemoteProject(new FinalizeDownloadRemoteProjectRequest { Id=id});
                        if (ms != null)
                        {
                            ms.Close();
                            ms.Dispose();
                            ms = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.error, ex);
            }
        }
        /// <summary>
        /// An empty request list succeeds at once without a call. Otherwise the reply must hold at
        /// least one file, or the result is false. Each returned file is written under localPath,
        /// replacing any existing file. Names that resolve outside localPath are skipped silently,
        /// so true does not mean every requested file arrived.
        /// </summary>
        public bool GetRemoteFiles(string localPath, List<string> files)
        {
            if (files.Count == 0)
            {
                return true;
            }
            try
            {
                var response = client2.GetRemoteFiles(new GetRemoteFilesRequest() { Files={ files} });
                if (response.Files.Count == 0)
                {
                    return false;
                }
                foreach (KeyValuePair<string, ByteString> kvp in response.Files)
                {
                    string fullPath = ResolveLocalFile(localPath, kvp.Key);
                    if (fullPath == null)
                    {
                        continue;
                    }
                    byte[] content = kvp.Value.ToByteArray();

                    using (FileStream fs = new FileStream(fullPath, FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(content, 0, content.Length);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Turns a name supplied by the remote side into an absolute path under localPath, or null
        /// if it lands elsewhere. Both paths are normalized first, so .. segments are resolved
        /// before the check, and an empty or null localPath means the current directory. For
        /// example, with base C:\out the name ..\x.txt resolves to C:\x.txt, which doesn't start
        /// with C:\out\, so null is returned.
        /// </summary>
        private static string ResolveLocalFile(string localPath, string name)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(localPath) ? "." : localPath);
            string fullPath = Path.GetFullPath(Path.Combine(basePath, name));
            // The trailing separator keeps a sibling such as C:\out2\a.txt from passing as inside
            // C:\out; the comparison below ignores case.
            string prefix = Path.EndsInDirectorySeparator(basePath) ? basePath : basePath + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return fullPath;
        }

        /// <summary>
        /// An empty string stands for a failed call.
        /// </summary>
        public string GetWebTargetPath(string targetPath, string projectName)
        {
            try
            {
                var response = client2.GetWebTargetPath(new GetWebTargetPathRequest() { TargetPath= targetPath, ProjectName= projectName});
                return response.Path;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// The change is logged only after the call returns without throwing; failures are dropped
        /// silently.
        /// </summary>
        public void SetWebTargetPath(string targetPath, string projectName, string newValue)
        {
            try
            {
                client2.SetWebTargetPath(new SetWebTargetPathRequest() { TargetPath = targetPath, ProjectName = projectName,NewValue=newValue });
                Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.information, string.Format(StringTable.RMT_WebPath_Changed,newValue));
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sends the file list with the project's location; any failure is ignored.
        /// </summary>
        public void SaveHtml(string targetPath, string projectName, List<string> files)
        {
            try
            {
                var request = new SaveHtmlRequest() { TargetPath = targetPath, ProjectName = projectName};
                request.Files.Add(files);
                client2.SaveHtml(request);              
            }
            catch
            {
            }
        }


        /// <summary>
        /// A failed call reads as no hard key.
        /// </summary>
        public bool GetIsHardKey()
        {
            try
            {
                var response = client3.GetIsHardKey(new GetIsHardKeyRequest());
                return response.IsHardKey;
            }
            catch
            {
                return false;
            }
        }
        public void SetIsHardKey(bool newValue)
        {
            try
            {
                client3.SetIsHardKey(new SetIsHardKeyRequest() { NewValue= newValue});
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns nothing; non-empty info from the server goes to the dump file as a message
        /// tagged License.
        /// </summary>
        public void GetPenDriveInfo()
        {
            try
            {
                var response = client3.GetPenDriveInfo(new GetPenDriveInfoRequest());
                if (!string.IsNullOrEmpty(response.Info))
                {
                    Kernel.Helpers.Logger.AddExceptionToDumpFile(new Kernel.Messages.MessageData(response.Info,"License"));
                }
                
            }
            catch
            {
            }
        }
        /// <summary>
        /// null rather than an empty map marks a failed call.
        /// </summary>
        public MapField<string, string> GetLicenseInfo()
        {
            try
            {
                var response = client3.GetLicenseInfo(new GetLicenseInfoRequest() {});
                return response.Info;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Always asks for the encrypted form; null on failure.
        /// </summary>
        public string GetRequestNumber()
        {
            try
            {
                var response = client3.GetRequestNumber(new GetRequestNumberRequest() { Encrypted=true });
                return response.RequestNumber;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Unlike the other status calls, a failed call returns 0 here, not -1.
        /// </summary>
        public int GetLicenseStatus()
        {
            try
            {
                var response = client3.GetLicenseStatus(new GetLicenseStatusRequest());
                return response.Status;
            }
            catch
            {
                return 0;
            }
        }
        public bool HasLicense()
        {
            try
            {
                var response = client3.HasLicense(new HasLicenseRequest());
                return response.HasLicense;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the license file bytes for checking; returns the server's status, or -1 if the
        /// call throws.
        /// </summary>
        public int ValidateLicense(byte[] bytes)
        {
            try
            {
                var response = client3.ValidateLicense(new ValidateLicenseRequest() { FileBytes = ByteString.CopyFrom(bytes) });
                return response.Status;
            }
            catch 
            {
                return -1;
            }
        }
        /// <summary>
        /// Passes the encrypted flag through and returns the server's code, or null on failure.
        /// </summary>
        public string BlockLicense(bool encrypted)
        {
            try
            {
                var response = client3.BlockLicense(new BlockLicenseRequest() { Encrypted= encrypted});
                return response.Code;
            }
            catch 
            {
                return null;
            }
        }



        /// <summary>
        /// Waits up to 60 seconds for the logger service's messages and converts them to
        /// MessageData; null rather than an empty array marks a failed or timed-out call.
        /// </summary>
        public Kernel.Messages.MessageData[] getMessages()
        {
            try
            {
                DateTime deadline = DateTime.UtcNow;
                var response = client4.getMessages(new getMessagesRequest(),
                    new Grpc.Core.CallOptions(deadline: deadline.AddMilliseconds(60000))
                    );
                return response.Messages.ToArray().ConvertToMessageDatasProto();
            }
            catch
            { }
            return null;
        }

        /// <summary>
        /// The logger helper builds the request, which is sent with the same 60-second deadline;
        /// the reply and any failure are ignored.
        /// </summary>
        public void UpdateRuntimeLogger()
        {
            try
            {
                var request = Kernel.Helpers.Logger.CreateUpdateRuntimeLoggerRequest();
                DateTime deadline = DateTime.UtcNow;
                client4.UpdateRuntimeLogger(request,
                    new Grpc.Core.CallOptions(deadline: deadline.AddMilliseconds(60000))
                    );
            }
            catch
            { }
        }


        /// <summary>
        /// The redundancy getters return an empty string when the call fails, so an empty value can
        /// also mean the server was not reached.
        /// </summary>
        public string GetRedundancyPort()
        {
            try
            {
                var response = client5.GetRedundancyPort(new GetRedundancyPortRequest());
                return response.Port;
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// The redundancy setters discard failures, so the caller gets no sign of whether the value
        /// was stored.
        /// </summary>
        public void SetRedundancyPort(string newValue)
        {
            try
            {
                client5.SetRedundancyPort(new SetRedundancyPortRequest() { Newvalue = newValue });
            }
            catch
            { }
        }

        public string GetRedundancyProjectsPath()
        {
            try
            {
                var response = client5.GetRedundancyProjectsPath(new GetRedundancyProjectsPathRequest());
                return response.Path;
            }
            catch
            {
                return string.Empty;
            }
        }
        public void SetRedundancyProjectPath(string newValue)
        {
            try
            {
                client5.SetRedundancyProjectsPath(new SetRedundancyProjectsPathRequest() { Newvalue = newValue });
            }
            catch
            { }
        }


        public string GetRedundancyLoggerPath()
        {
            try
            {
                var response = client5.GetRedundancyLoggerPath(new GetRedundancyLoggerPathRequest());
                return response.Path;
            }
            catch
            {
                return string.Empty;
            }
        }
        public void SetRedundancyLoggerPath(string newValue)
        {
            try
            {
                client5.SetRedundancyLoggerPath(new SetRedundancyLoggerPathRequest() { Newvalue = newValue });
            }
            catch
            { }
        }


        /// <summary>
        /// -1 marks a failed call; otherwise the server's status is returned.
        /// </summary>
        public int RunRedundancyRemote()
        {
            try
            {
                var response = client5.RunRedundancyRemote(new RunRedundancyRemoteRequest());
                return response.Status;
            }
            catch
            {
                return -1;
            }
        }


        /// <summary>
        /// Sends the message and drops any error.
        /// </summary>
        public void SendRedundancyLogToBeSaved(string message)
        {
            try
            {
                client5.SendRedundancyLogToBeSaved(new SendRedundancyLogToBeSavedRequest() { Message = message });
            }
            catch
            { }
        }



        /// <summary>
        /// Disposes both channels and clears every stub. Because the properties create whatever is
        /// missing, a call after Dispose opens a new channel and new stubs instead of failing, so
        /// this works as a reset as well as a teardown.
        /// </summary>
        public void Dispose()
        {
            if (_greetingChannel != null)
            {
                _greetingChannel.Dispose();
                _greetingChannel = null;
            }
            if (_msgsChannel != null)
            {
                _msgsChannel.Dispose();
                _msgsChannel = null;
            }
            if (_targetClient != null)
            {
                _targetClient = null;
            }
            if (_projectClient != null)
            {
                _projectClient = null;
            }
            if (_licenseClient != null)
            {
                _licenseClient = null;
            }
            if (_loggerClient != null)
            {
                _loggerClient = null;
            }
            if (_redundancyClient != null)
            {
                _redundancyClient = null;
            }

        }

    } 
}
