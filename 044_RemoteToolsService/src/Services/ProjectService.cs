using ConfigSuite.ProjectSettings;
using Google.Protobuf;
using Grpc.Core;
using RemoteToolsService.Protos;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace RemoteToolsService.Services
{
    /// <summary>
    /// The projects of the target machine: upload (zip in chunks), single files, download (zip in
    /// chunks), the runtime that plays them and the web target folder of a project.
    /// </summary>
    public partial class ProjectService : Project.ProjectBase
    {
        /// <summary>
        /// Size of one download chunk, the 4-byte length prefix included.
        /// </summary>
        private const int DownloadChunkSize = 1500000;

        // Uploads in progress, one a target folder and folder name; the zip grows chunk by chunk.
        private static readonly ConcurrentDictionary<string, MemoryStream> uploads = new ConcurrentDictionary<string, MemoryStream>();

        // Big files written chunk by chunk (OpenFileStream, SendFileChunk).
        private static readonly ConcurrentDictionary<long, OpenFile> openFiles = new ConcurrentDictionary<long, OpenFile>();

        // Zipped projects being downloaded.
        private static readonly ConcurrentDictionary<long, MemoryStream> downloads = new ConcurrentDictionary<long, MemoryStream>();

        private static readonly object projectSettingsLock = new object();

        private static long lastStreamId;

        private sealed class OpenFile
        {
            public FileStream Stream;
            public long Size;
        }

        #region Upload

        public override Task<CanUploadReply> CanUpload(CanUploadRequest request, ServerCallContext context)
        {
            // 0 ready, 1 the project folder exists, 2 a runtime runs, -1 unexpected error.
            int status;

            try
            {
                if (IsRuntimeRunning())
                    status = 2;
                else if (Directory.Exists(Path.Combine(request.TargetPath, request.ProjectName)))
                    status = 1;
                else
                    status = 0;
            }
            catch
            {
                status = -1;
            }

            return Task.FromResult(new CanUploadReply { Status = status });
        }

        public override Task<UploadProjectReply> UploadProject(UploadProjectRequest request, ServerCallContext context)
        {
            // Each chunk starts with a two-byte big-endian payload length; the chunk of length 0
            // ends the upload, and the zip is then extracted into the target folder (its entries
            // start with the project folder's name when a project is sent).
            string key = request.TargetPath + "|" + request.FolderName;
            int status = 0;

            try
            {
                byte[] bytes = request.ProjectBytes.ToByteArray();
                int count = (bytes[0] << 8) | bytes[1];

                MemoryStream ms = uploads.GetOrAdd(key, _ => new MemoryStream());

                if (count > 0)
                {
                    lock (ms)
                    {
                        ms.Write(bytes, 2, count);
                    }
                }
                else if (uploads.TryRemove(key, out ms))
                {
                    using (ms)
                    {
                        ms.Position = 0;

                        Directory.CreateDirectory(request.TargetPath);
                        ZipFile.ExtractToDirectory(ms, request.TargetPath, true);
                    }
                }
            }
            catch
            {
                if (uploads.TryRemove(key, out MemoryStream ms))
                    ms.Dispose();

                status = -1;
            }

            return Task.FromResult(new UploadProjectReply { Status = status });
        }

        public override Task<SendFilesReply> SendFiles(SendFilesRequest request, ServerCallContext context)
        {
            Directory.CreateDirectory(request.TagetPath);

            foreach (var file in request.Files)
            {
                File.WriteAllBytes(Path.Combine(request.TagetPath, file.Key), file.Value.ToByteArray());
            }

            return Task.FromResult(new SendFilesReply());
        }

        public override Task<OpenFileStreamReply> OpenFileStream(OpenFileStreamRequest request, ServerCallContext context)
        {
            long id;

            try
            {
                Directory.CreateDirectory(request.TargetPath);

                OpenFile file = new OpenFile
                {
                    Stream = new FileStream(Path.Combine(request.TargetPath, request.FileName), FileMode.Create, FileAccess.Write),
                    Size = request.FileSize
                };

                id = Interlocked.Increment(ref lastStreamId);
                openFiles[id] = file;
            }
            catch
            {
                id = -1;
            }

            return Task.FromResult(new OpenFileStreamReply { Id = id });
        }

        public override Task<SendFileChunkReply> SendFileChunk(SendFileChunkRequest request, ServerCallContext context)
        {
            bool success = false;

            if (openFiles.TryGetValue(request.FileStreamId, out OpenFile file))
            {
                try
                {
                    request.Data.WriteTo(file.Stream);
                    success = true;
                }
                catch
                {
                }

                // The file is closed once it holds the size announced by OpenFileStream, or when
                // a write fails.
                if (!success || file.Stream.Length >= file.Size)
                {
                    openFiles.TryRemove(request.FileStreamId, out _);
                    file.Stream.Dispose();
                }
            }

            return Task.FromResult(new SendFileChunkReply { Success = success });
        }

        #endregion Upload

        #region Download

        public override Task<GetRemoteFilesReply> GetRemoteFiles(GetRemoteFilesRequest request, ServerCallContext context)
        {
            // The reply names each file by its name alone; the client writes it under its own
            // folder. Paths that are no file are left out.
            GetRemoteFilesReply reply = new GetRemoteFilesReply();

            foreach (string path in request.Files)
            {
                if (File.Exists(path))
                    reply.Files[Path.GetFileName(path)] = ByteString.CopyFrom(File.ReadAllBytes(path));
            }

            return Task.FromResult(reply);
        }

        public override Task<InitializeDownloadRemoteProjectReply> InitializeDownloadRemoteProject(InitializeDownloadRemoteProjectRequest request, ServerCallContext context)
        {
            // The project folder is zipped with its own name as the first level, so the client
            // extracts it into a folder of that name.
            long id = -1;

            try
            {
                string folder = request.TargetPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

                if (Directory.Exists(folder))
                {
                    MemoryStream ms = new MemoryStream();
                    ZipFile.CreateFromDirectory(folder, ms, CompressionLevel.Fastest, true);
                    ms.Position = 0;

                    id = Interlocked.Increment(ref lastStreamId);
                    downloads[id] = ms;
                }
            }
            catch
            {
                id = -1;
            }

            return Task.FromResult(new InitializeDownloadRemoteProjectReply { Id = id });
        }

        public override Task<DownloadRemoteProjectReply> DownloadRemoteProject(DownloadRemoteProjectRequest request, ServerCallContext context)
        {
            // Each chunk starts with the payload length in 4 bytes, most significant first; an
            // empty reply ends the download.
            DownloadRemoteProjectReply reply = new DownloadRemoteProjectReply();

            if (downloads.TryGetValue(request.Id, out MemoryStream ms))
            {
                byte[] bytes = new byte[Math.Min(DownloadChunkSize, ms.Length - ms.Position + 4)];
                int read = ms.Read(bytes, 4, bytes.Length - 4);

                if (read > 0)
                {
                    bytes[0] = (byte)((read & 0xff000000u) >> 24);
                    bytes[1] = (byte)((read & 0x00ff0000u) >> 16);
                    bytes[2] = (byte)((read & 0x0000ff00u) >> 8);
                    bytes[3] = (byte)(read & 0x000000ffu);
                    reply.FileBytes = ByteString.CopyFrom(bytes, 0, read + 4);
                }
            }

            return Task.FromResult(reply);
        }

        public override Task<FinalizeDownloadRemoteProjectReply> FinalizeDownloadRemoteProject(FinalizeDownloadRemoteProjectRequest request, ServerCallContext context)
        {
            if (downloads.TryRemove(request.Id, out MemoryStream ms))
                ms.Dispose();

            return Task.FromResult(new FinalizeDownloadRemoteProjectReply());
        }

        #endregion Download

        #region Runtime

        public override Task<IsRunningRemoteReply> IsRunningRemote(IsRunningRemoteRequest request, ServerCallContext context)
        {
            return Task.FromResult(new IsRunningRemoteReply { IsRunning = IsRuntimeRunning() });
        }

        public override Task<GetGrpcPortReply> GetGrpcPort(GetGrpcPortRequest request, ServerCallContext context)
        {
            return Task.FromResult(new GetGrpcPortReply { Port = ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort });
        }

        /// <summary>
        /// The runtime's process: RunTimeLnx on Linux, RunTime elsewhere.
        /// </summary>
        private static string RuntimeProcessName
        {
            get { return RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "RunTimeLnx" : "RunTime"; }
        }

        private static bool IsRuntimeRunning()
        {
            return Process.GetProcessesByName(RuntimeProcessName).Length > 0;
        }

        #endregion Runtime

        #region Web target path

        public override Task<GetWebTargetPathReply> GetWebTargetPath(GetWebTargetPathRequest request, ServerCallContext context)
        {
            string path = "";

            lock (projectSettingsLock)
            {
                if (OpenProjectSettings(request.TargetPath, request.ProjectName))
                {
                    path = ProjectSettingsHandler.DefaultWebFolder;
                    ProjectSettingsHandler.CloseProjectSettings(false);
                }
            }

            return Task.FromResult(new GetWebTargetPathReply { Path = path });
        }

        public override Task<SetWebTargetPathReply> SetWebTargetPath(SetWebTargetPathRequest request, ServerCallContext context)
        {
            lock (projectSettingsLock)
            {
                if (OpenProjectSettings(request.TargetPath, request.ProjectName))
                {
                    // The setter saves the project file.
                    ProjectSettingsHandler.DefaultWebFolder = request.NewValue;
                    ProjectSettingsHandler.CloseProjectSettings(false);
                }
            }

            return Task.FromResult(new SetWebTargetPathReply());
        }

        /// <summary>
        /// The project file (.prj) of a project folder, or null.
        /// </summary>
        private static string GetProjectFile(string folder)
        {
            if (!Directory.Exists(folder))
                return null;

            string[] files = Directory.GetFiles(folder, "*.prj");
            return files.Length > 0 ? files[0] : null;
        }

        private static bool OpenProjectSettings(string targetPath, string projectName)
        {
            string projectFile = GetProjectFile(Path.Combine(targetPath, projectName));
            return projectFile != null && ProjectSettingsHandler.initProjectSettings(projectFile);
        }

        #endregion Web target path
    }
}
