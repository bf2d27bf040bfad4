/*
 * Exposes file-system access over gRPC: existence checks, directory listings, whole-file reads and
 * writes, CSV, XML and JSON helpers, and chunked downloads. A file to be read is opened once with
 * OpenFile, which loads it gzip-compressed into a static memory stream keyed by file name.
 * Repeated Read calls then pull numbered chunks until an empty reply, and CloseFile releases the
 * stream. Project archives, single-file video archives and serialized CSV data follow the same
 * Initialize, repeated Download or Read, Finalize sequence, each keyed by a numeric id. All this
 * state is static, so it is shared by every instance of the service and guarded by two lock
 * objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Helpers;
using Microsoft.Extensions.Logging;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Messages;
using System.Runtime.InteropServices;
using ProtoBuf;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;

namespace GrpcService.Services
{
    /// <summary>
    /// gRPC service implementation whose static dictionaries keep opened files and prepared
    /// downloads alive between separate calls, so a sequence of requests can consume one prepared
    /// stream piece by piece.
    /// </summary>
    public class FileService : Files.FilesBase
    {
        private readonly ILogger<FileService> _logger;

        public FileService(ILogger<FileService> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Reports only whether the file could be loaded; no content is returned until Read is
        /// called with the same file name.
        /// </summary>
        public override Task<OpenFileReply> OpenFile(OpenFileRequest request, ServerCallContext context)
        {
            return Task.FromResult(new OpenFileReply
            {
                HasOpened = ProcessOpenFile(request.FileName)
            });
        }

        /// <summary>
        /// A null chunk, meaning the file was never opened or its data is used up, becomes a reply
        /// whose FileBytes is left at its empty default.
        /// </summary>
        public override Task<ReadReply> Read(ReadRequest request, ServerCallContext context)
        {
            byte[] file = ProcessRead(request.FileName);

            ReadReply readReply = (file == null) ?
                            new ReadReply() :
                            new ReadReply
                            {
                                FileBytes = Google.Protobuf.ByteString.CopyFrom(file),
                            };

            return Task.FromResult(readReply);
        }

        /// <summary>
        /// Any exception from ProcessWrite, which logs and rethrows, is turned into HasWritten =
        /// false, so the caller gets a status rather than a gRPC error.
        /// </summary>
        public override Task<WriteReply> Write(WriteRequest request, ServerCallContext context)
        {
            bool hasWritten = true;
            try
            {
                ProcessWrite(request.FileName, request.Contents.ToByteArray());
            }
            catch (Exception)
            {
                hasWritten = false;
            }

            WriteReply writeReply = new WriteReply { HasWritten = hasWritten };
            return Task.FromResult(writeReply);
        }

        public override Task<CloseFileReply> CloseFile(CloseFileRequest request, ServerCallContext context)
        {
            ProcessCloseFile(request.FileName);

            return Task.FromResult(new CloseFileReply());
        }

        /// <summary>
        /// Releases the compressed stream and the per-name buffer that ProcessOpenFile stored; an
        /// unknown name is ignored. It is also called from inside ProcessOpenFile while _filesLock
        /// is already held, which works because a C# lock can be re-entered by the thread that
        /// holds it.
        /// </summary>
        void ProcessCloseFile(string fileName)
        {
            object padlock = _filesLock;
            lock (padlock)
            {
                if (_openedFiles != null)
                {
                    if (_openedFiles.ContainsKey(fileName))
                    {
                        // The stream is disposed before removal so its memory is released along
                        // with the dictionary entry.
                        if (_openedFiles.TryGetValue(fileName, out MemoryStream tempFile))
                        {
                            tempFile.Flush();
                            tempFile.Close();
                            tempFile.Dispose();
                            _openedFiles.Remove(fileName);
                        }

                        // The buffer entry is removed only in this branch, i.e. only when the name
                        // was present in _openedFiles.
                        if (_openedFilesGZip.TryGetValue(fileName, out _))
                        {
                            _openedFilesGZip.Remove(fileName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts failures in ProcessOpenFile on this instance; while it is at most 2, a failed
        /// open is retried.
        /// </summary>
        int count;
        /// <summary>
        /// File name to in-memory gzip-compressed contents, positioned for sequential reading by
        /// ProcessRead.
        /// </summary>
        static Dictionary<string, MemoryStream> _openedFiles = new Dictionary<string, MemoryStream>();
        /// <summary>
        /// File name to the 16384-byte buffer used while opening; ProcessRead reuses it as its
        /// chunk array for that file.
        /// </summary>
        static Dictionary<string, byte[]> _openedFilesGZip;
        /// <summary>
        /// Staging stream for ProcessWrite; it is recreated on each write and reset to null
        /// afterwards.
        /// </summary>
        static MemoryStream _fileToWrite;
        /// <summary>
        /// Guards _openedFiles, _openedFilesGZip and _fileToWrite across concurrent calls.
        /// </summary>
        static readonly object _filesLock = new object();

        /// <summary>
        /// Returns false for an empty name. Otherwise it reads the whole file, gzip-compresses it
        /// into a new memory stream and registers it under the name. A name that is already open is
        /// closed and replaced, so a second OpenFile restarts reading from the beginning.
        /// </summary>
        bool ProcessOpenFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            object padlock = _filesLock;
            lock (padlock)
            {
                FileStream fileStream = null;
                GZipStream gzip = null;

                try
                {
                    fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);

                    if (_openedFiles == null)
                    {
                        _openedFiles = new Dictionary<string, MemoryStream>();
                    }

                    // Add below throws on a duplicate key, so an existing entry must be removed
                    // first.
                    if (_openedFiles.ContainsKey(fileName))
                    {
                        ProcessCloseFile(fileName);
                    }

                    MemoryStream mem = new MemoryStream();

                    // leaveOpen is true so that closing the gzip stream, which writes its final
                    // block and trailer, leaves mem usable.
                    gzip = new GZipStream(mem, CompressionMode.Compress, true);

                    if (_openedFilesGZip == null)
                    {
                        _openedFilesGZip = new Dictionary<string, byte[]>();
                    }

                    // Copies in 16384-byte blocks; e.g. a 40000-byte file is read as 16384, 16384
                    // and 7232 bytes, and the next Read returns 0, ending the loop.
                    byte[] buff = new byte[16384];
                    int bytesRead;

                    while ((bytesRead = fileStream.Read(buff, 0, 16384)) > 0)
                    {
                        gzip.Write(buff, 0, bytesRead);
                    }

                    // The gzip stream must be closed before rewinding mem, otherwise the
                    // compressed data is incomplete; setting it to null keeps the finally block
                    // from closing it again.
                    if (gzip != null)
                    {
                        gzip.Close();
                        gzip.Dispose();
                        gzip = null;
                    }

                    if (fileStream != null)
                    {
                        fileStream.Close();
                        fileStream.Dispose();
                        fileStream = null;
                    }

                    // Rewinds so the first ProcessRead starts at the beginning of the compressed
                    // data.
                    mem.Position = 0;

                    _openedFiles.Add(fileName, mem);

                    // Indexer assignment covers the case where a buffer entry remains under this
                    // name.
                    if (!_openedFilesGZip.ContainsKey(fileName))
                    {
                        _openedFilesGZip.Add(fileName, buff);
                    }
                    else
                    {
                        _openedFilesGZip[fileName] = buff;
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    // On failure, such as the file being in use, it waits about one second and
                    // tries again by recursion, which re-enters the held lock. When count is
                    // already above 2, the error is logged and false is returned.
                    count++;
                    if (count <= 2)
                    {
                        DateTime startTime = DateTime.Now;

                        DateTime endTime = DateTime.Now;
                        TimeSpan duration = endTime.Subtract(startTime);

                        // Busy-waits, re-reading the clock until at least one whole second has
                        // passed since startTime.
                        while (duration.Seconds < 1)
                        {
                            endTime = DateTime.Now;
                            duration = endTime.Subtract(startTime);
                        }

                        bool openResult = ProcessOpenFile(fileName);

                        return openResult;
                    }

                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.GrpcService, "FileService.OpenFile", ex);

                    return false;
                }
                finally
                {
                    // Reached with non-null streams only when an exception skipped the cleanup in
                    // the try block.
                    if (gzip != null)
                    {
                        gzip.Close();
                        gzip.Dispose();
                        gzip = null;
                    }

                    if (fileStream != null)
                    {
                        fileStream.Close();
                        fileStream.Dispose();
                        fileStream = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the next chunk of the opened file's compressed data, or null when the name is
        /// not open or the stream is exhausted. Each call advances the stream position, so
        /// successive calls return consecutive chunks.
        /// </summary>
        byte[] ProcessRead(string fileName)
        {
            object padlock = _filesLock;
            lock (padlock)
            {
                byte[] retVal = null;

                if (_openedFiles != null)
                {
                    if (_openedFiles.ContainsKey(fileName))
                    {
                        MemoryStream mem = _openedFiles[fileName];

                        if (_openedFilesGZip == null)
                        {
                            _openedFilesGZip = new Dictionary<string, byte[]>();
                        }

                        int num;

                        // Uses the buffer stored at open time; if none is stored, a fresh
                        // 16384-byte array is allocated.
                        if (!_openedFilesGZip.TryGetValue(fileName, out retVal))
                        {
                            retVal = new byte[16384];
                        }

                        // The first two bytes are reserved for a length header, so at most Length
                        // - 2 bytes, 16382 for the usual buffer, are read per call.
                        num = mem.Read(retVal, 2, retVal.Length - 2);

                        if (num > 0)
                        {
                            // Writes the byte count big-endian into the header, because the array
                            // may hold more bytes than were read; e.g. num = 300 gives retVal[0] =
                            // 1 and retVal[1] = 44.
                            retVal[0] = (byte)((num & 0xFF00) >> 8);
                            retVal[1] = (byte)(num & 0xFF);
                        }
                        else
                        {
                            retVal = null;
                        }
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// Replaces the file at fileName with value. The bytes are staged in _fileToWrite, the
        /// existing file is deleted, and a new file is created and filled. The lock covers the
        /// whole try statement, so concurrent writes are serialized.
        /// </summary>
        void ProcessWrite(string fileName, byte[] value)
        {
            FileStream outputFile = null;

            lock (_filesLock)
            try
            {
                if (_fileToWrite == null)
                {
                    _fileToWrite = new MemoryStream();
                }

                _fileToWrite.Write(value, 0, value.Length);
                // Rewinding is needed so the stream's contents sit at a known start; WriteTo then
                // writes the entire buffer regardless of position.
                _fileToWrite.Position = 0;

                try
                {
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }

                    outputFile = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
                    _fileToWrite.WriteTo(outputFile);
                    outputFile.Close();
                }
                finally
                {
                    // Runs whether or not the file write succeeds, so the next call always starts
                    // with an empty staging stream.
                    _fileToWrite.Close();
                    _fileToWrite.Dispose();
                    _fileToWrite = null;
                }
            }
            catch (Exception ex)
            {
                // Logs a message formatted with the project path and the exception message, then
                // rethrows so Write can report failure.
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error,
                                  new MessageData(string.Format(StringTable.FileService_ErrorWrite,
                                                   Paths.ProjectPath, ex.Message), ex.Source));
                throw;
            }
        }

        /// <summary>
        /// File.Exists returns false rather than throwing for null, empty or invalid paths.
        /// </summary>
        public override Task<ExistsReply> Exists(ExistsRequest request, ServerCallContext context)
        {
            return Task.FromResult(new ExistsReply { Exists = File.Exists(request.FileName) });
        }

        public override Task<DirectoryExistsReply> DirectoryExists(DirectoryExistsRequest request, ServerCallContext context)
        {
            return Task.FromResult(new DirectoryExistsReply { Exists = Directory.Exists(request.DirectoryPath) });
        }

        public override Task<GetFilesReply> GetFiles(GetFilesRequest request, ServerCallContext context)
        {
            // Extension is passed as the search pattern, so the caller supplies wildcards, e.g.
            // "*.csv"; exceptions such as a missing directory are not caught here.
            string[] result = Directory.GetFiles(request.Path, request.Extension);
            return Task.FromResult(new GetFilesReply { Files = { result } });
        }

        public override Task<GetFilesWithOptionsReply> GetFilesWithOptions(GetFilesWithOptionsRequest request, ServerCallContext context)
        {
            var returnValue = new string[0];

            try
            {
                // Maps the protobuf enum to System.IO.SearchOption by name, so the two sets of
                // names must match; a mismatch or a directory error yields the empty array.
                var processedEnum = (SearchOption)Enum.Parse(typeof(SearchOption), request.SearchOption.ToString());

                returnValue = Directory.GetFiles(request.Path, request.Extension, processedEnum);
            }
            catch (Exception)
            {
                //return silently
            }

            return Task.FromResult(new GetFilesWithOptionsReply { Files = { returnValue } });
        }

        public override Task<GetDirectoriesReply> GetDirectories(GetDirectoriesRequest request, ServerCallContext context)
        {
            string[] result = Directory.GetDirectories(request.Path);

            return Task.FromResult(new GetDirectoriesReply { Directories = { result } });
        }

        /// <summary>
        /// Prepared project zip archives keyed by the id returned from InitializeDownloadProject.
        /// </summary>
        static Dictionary<long, MemoryStream> _openedFiles2 = new Dictionary<long, MemoryStream>();
        /// <summary>
        /// Guards the project, video and CSV dictionaries together.
        /// </summary>
        static readonly object _downloadLock = new object();
        /// <summary>
        /// Shared counter for project ids; Interlocked.Increment makes ids unique across threads,
        /// starting at 1, so the failure value -1 never collides with a valid id.
        /// </summary>
        static long _downloadProjectId;

        long CreateNewDownloadProjectId()
        {
            return Interlocked.Increment(ref _downloadProjectId);
        }

        public override Task<InitializeDownloadProjectReply> InitializeDownloadProject(InitializeDownloadProjectRequest request, ServerCallContext context)
        {
            // The timestamp arrives as UTC and is converted to local time because
            // FileInfo.LastWriteTime, which it is compared with, is local.
            long id = ProcessInitializeDownloadProject(request.Filters.ToList(), request.LastDownload.ToDateTime().ToLocalTime());

            return Task.FromResult(new InitializeDownloadProjectReply { Id = id });
        }

        /// <summary>
        /// Builds an in-memory zip of the project files changed after lastDownload, limited by
        /// filters, and registers it under a new id. Any exception returns -1; an id has already
        /// been consumed by then, so ids can have gaps.
        /// </summary>
        long ProcessInitializeDownloadProject(List<string> filters, DateTime lastDownload)
        {
            long id = CreateNewDownloadProjectId();

            try
            {
                string padlock = "\\";
                var directory = new DirectoryInfo(Paths.ProjectPath);
                // Scans every subdirectory of the project path and keeps only files whose last
                // write is strictly newer than lastDownload.
                var list = directory.GetFiles("*", SearchOption.AllDirectories).Where(f => f.LastWriteTime > lastDownload).ToList();
                var allfiles = new string[list.Count];

                for (int i = 0; i < list.Count; i++)
                {
                    var item = list[i];
                    allfiles[i] = item.FullName;
                }

                // entryNames is indexed in step with allfiles, so entry i is the archive name for
                // file i.
                var entryNames = BackupHelper.GetEntryNames(allfiles,
                                              Paths.ProjectPath, true);

                var fileToWrite = new MemoryStream();
                // leaveOpen keeps fileToWrite usable after the archive is disposed; disposing the
                // archive at the end of this block writes the zip's central directory, so the
                // stream is complete only afterwards.
                using (var archive = new ZipArchive(fileToWrite, ZipArchiveMode.Create, true))
                {
                    for (int i = 0; i < allfiles.Length; i++)
                    {
                        // With no filters every file is included.
                        bool process = (filters.Count == 0);

                        foreach (var filter in filters)
                        {
                            // A filter matches an entry name that starts with the filter plus a
                            // backslash, which padlock holds here; e.g. filter "Scripts" matches
                            // "Scripts\a.txt" but not "ScriptsOld\b.txt".
                            if (entryNames[i].StartsWith(filter + padlock))
                            {
                                process = true;
                                break;
                            }    
                        }

                        if (process)
                        {
                            archive.CreateEntryFromFile(allfiles[i], entryNames[i], CompressionLevel.Fastest);
                        }
                    }
                }

                // Rewinds so the first DownloadProject call reads from the start of the archive.
                fileToWrite.Seek(0, SeekOrigin.Begin);
                lock (_downloadLock)
                    _openedFiles2.Add(id, fileToWrite);
            }
            catch
            {
                id = -1;
            }

            return id;
        }

        /// <summary>
        /// Returns the next chunk of the archive for the id, advancing its stream, or an empty
        /// reply once the archive is consumed or the id is unknown.
        /// </summary>
        public override Task<DownloadProjectReply> DownloadProject(DownloadProjectRequest request, ServerCallContext context)
        {
            byte[] data = null;

            lock (_downloadLock)
            if (_openedFiles2.ContainsKey(request.Id))
            {
                MemoryStream mem = _openedFiles2[request.Id];

                // Caps each chunk at 1500000 bytes including a 4-byte header; smaller archives get
                // a single array sized to fit. E.g. a 3000000-byte archive yields payloads of
                // 1499996, 1499996 and 8 bytes, then an empty reply.
                long length = Math.Min(1500000, mem.Length + 4);

                byte[] retVal = new byte[length];

                // Payload begins after the four header bytes.
                int num = mem.Read(retVal, 4, retVal.Length - 4);

                if (num > 0)
                {
                    // The header records the number of payload bytes, since the last chunk's array
                    // can be longer than the bytes it holds.
                    retVal[0] = (byte)((num & 0xFF000000) >> 32);
                    retVal[1] = (byte)((num & 0xFF0000) >> 16);
                    retVal[2] = (byte)((num & 0xFF00) >> 8);
                    retVal[3] = (byte)(num & 0xFF);

                    data = retVal;
                }
            }

            DownloadProjectReply downloadProjectReply = (data == null) ?
                                                        new DownloadProjectReply() :
                                                        new DownloadProjectReply
                                                        {
                                                            FileBytes = Google.Protobuf.ByteString.CopyFrom(data)
                                                        };

            return Task.FromResult(downloadProjectReply);
        }

        /// <summary>
        /// Disposes and removes the archive for the id; an unknown id is ignored, so repeated calls
        /// are harmless.
        /// </summary>
        public override Task<FinalizeDownloadProjectReply> FinalizeDownloadProject(FinalizeDownloadProjectRequest request, ServerCallContext context)
        {
            lock (_downloadLock)
            if (_openedFiles2.ContainsKey(request.Id))
            {
                MemoryStream tempFile = _openedFiles2[request.Id];
                tempFile.Flush();
                tempFile.Close();
                tempFile.Dispose();

                tempFile = null;

                _openedFiles2.Remove(request.Id);
            }

            return Task.FromResult(new FinalizeDownloadProjectReply());
        }

        /// <summary>
        /// Prepared single-file video archives keyed by their download id; ids come from
        /// _downloadVideoId, separate from project ids.
        /// </summary>
        static Dictionary<long, MemoryStream> _openedFiles3 = new Dictionary<long, MemoryStream>();
        static long _downloadVideoId;

        long CreateNewDownloadVideoId()
        {
            return Interlocked.Increment(ref _downloadVideoId);
        }

        public override Task<InitializeDownloadVideoReply> InitializeDownloadVideo(InitializeDownloadVideoRequest request, ServerCallContext context)
        {
            long id = ProcessInitializeDownloadVideo(request.Path);

            return Task.FromResult(new InitializeDownloadVideoReply { Id = id });
        }

        /// <summary>
        /// Wraps one file in an in-memory zip under a new id. An empty path returns -1 without
        /// consuming an id, and any failure while archiving also returns -1.
        /// </summary>
        long ProcessInitializeDownloadVideo(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                long id = CreateNewDownloadVideoId();

                try
                {
                    // The entry keeps only the file name, so no directory structure goes into the
                    // archive.
                    string entryName = Path.GetFileName(path);

                    var fileToWrite = new MemoryStream();

                    // Disposing the archive when this statement ends completes the zip in
                    // fileToWrite, which stays open because of leaveOpen.
                    using (var archive = new ZipArchive(fileToWrite, ZipArchiveMode.Create, true))
                        archive.CreateEntryFromFile(path, entryName, CompressionLevel.Fastest);

                    fileToWrite.Seek(0, SeekOrigin.Begin);
                    lock (_downloadLock)
                        _openedFiles3.Add(id, fileToWrite);

                    return id;
                }
                catch
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Same chunking and 4-byte header scheme as DownloadProject, applied to the video archive
        /// for the id.
        /// </summary>
        public override Task<DownloadVideoReply> DownloadVideo(DownloadVideoRequest request, ServerCallContext context)
        {
            byte[] data = null;
            lock (_downloadLock)
            if (_openedFiles3.ContainsKey(request.Id))
            {
                MemoryStream mem = _openedFiles3[request.Id];

                long length = Math.Min(1500000, mem.Length + 4);

                byte[] retVal = new byte[length];

                int num = mem.Read(retVal, 4, retVal.Length - 4);

                if (num > 0)
                {
                    retVal[0] = (byte)((num & 0xFF000000) >> 32);
                    retVal[1] = (byte)((num & 0xFF0000) >> 16);
                    retVal[2] = (byte)((num & 0xFF00) >> 8);
                    retVal[3] = (byte)(num & 0xFF);

                    data = retVal;
                }
            }

            DownloadVideoReply downloadVideoReply = (data == null) ?
                                                    new DownloadVideoReply() :
                                                    new DownloadVideoReply
                                                    {
                                                        FileBytes = Google.Protobuf.ByteString.CopyFrom(data)
                                                    };

            return Task.FromResult(downloadVideoReply);
        }

        /// <summary>
        /// Releases the video archive; unknown ids are ignored.
        /// </summary>
        public override Task<FinalizeDownloadVideoReply> FinalizeDownloadVideo(FinalizeDownloadVideoRequest request, ServerCallContext context)
        {
            lock (_downloadLock)
            if (_openedFiles3.ContainsKey(request.Id))
            {
                MemoryStream tempFile = _openedFiles3[request.Id];
                tempFile.Flush();
                tempFile.Close();
                tempFile.Dispose();

                tempFile = null;

                _openedFiles3.Remove(request.Id);
            }

            return Task.FromResult(new FinalizeDownloadVideoReply());
        }

        /// <summary>
        /// Protobuf-serialized CSV contents keyed by the id from InitializeReadCsv.
        /// </summary>
        static Dictionary<long, MemoryStream> _openedFiles4 = new Dictionary<long, MemoryStream>();
        static long _readCsvId;

        long CreateNewCsvId()
        {
            return Interlocked.Increment(ref _readCsvId);
        }

        /// <summary>
        /// error starts empty and is filled only when reading or converting fails, so the reply
        /// carries both the id and any message.
        /// </summary>
        public override Task<InitializeReadCsvReply> InitializeReadCsv(InitializeReadCsvRequest request, ServerCallContext context)
        {
            string error = "";

            long id = ProcessInitializeReadCsv(request.Path, request.Separator, ref error);

            return Task.FromResult(new InitializeReadCsvReply { Id = id, Error = error });
        }

        /// <summary>
        /// Parses the CSV file, serializes the resulting rows with protobuf-net into a memory
        /// stream, and registers it under a new id for chunked reading through ReadCsv. An empty
        /// path returns -1 with no error text.
        /// </summary>
        long ProcessInitializeReadCsv(string path, string separator, ref string error)
        {
            if (string.IsNullOrEmpty(path))
            {
                return -1;
            }

            // Backslash separators are turned into forward slashes on Linux so paths written in
            // Windows form still resolve.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                path = path.Replace("\\", "/");
            }

            long id = CreateNewCsvId();

            try
            {
                var res = FileHelper.GetCsvValues(path, separator, false, ref error, "", new List<string[]>(), new string[0], false);

                List<CsvItem> list = FileHelper.ConvertToCsvItem(res);

                var tempFile = new MemoryStream();
                // protobuf-net serializes the list as repeated items into the stream; the stream
                // is rewound below so ReadCsv starts at the first byte.
                ProtoBuf.Serializer.Serialize(tempFile, list);
                tempFile.Seek(0, SeekOrigin.Begin);

                lock (_downloadLock)
                    _openedFiles4.Add(id, tempFile);

                return id;
            }
            catch (Exception ex)
            {
                // The exception message is passed back through error, and -1 marks the failure.
                error = ex.Message;

                return -1;
            }
        }

        /// <summary>
        /// Same chunking and 4-byte header scheme as DownloadProject, over the serialized CSV
        /// stream.
        /// </summary>
        public override Task<ReadCsvReply> ReadCsv(ReadCsvRequest request, ServerCallContext context)
        {
            byte[] data = null;
            lock (_downloadLock)
            if (_openedFiles4.ContainsKey(request.Id))
            {
                MemoryStream mem = _openedFiles4[request.Id];

                long length = Math.Min(1500000, mem.Length + 4);

                byte[] retVal = new byte[length];

                int num = mem.Read(retVal, 4, retVal.Length - 4);

                if (num > 0)
                {
                    retVal[0] = (byte)((num & 0xFF000000) >> 32);
                    retVal[1] = (byte)((num & 0xFF0000) >> 16);
                    retVal[2] = (byte)((num & 0xFF00) >> 8);
                    retVal[3] = (byte)(num & 0xFF);

                    data = retVal;
                }
            }

            ReadCsvReply readCsvReply = (data == null) ?
                                        new ReadCsvReply() :
                                        new ReadCsvReply
                                        {
                                            FileBytes = Google.Protobuf.ByteString.CopyFrom(data)
                                        };

            return Task.FromResult(readCsvReply);
        }

        /// <summary>
        /// Releases the serialized CSV data; unknown ids are ignored.
        /// </summary>
        public override Task<FinalizeReadCsvReply> FinalizeReadCsv(FinalizeReadCsvRequest request, ServerCallContext context)
        {
            lock (_downloadLock)
            if (_openedFiles4.ContainsKey(request.Id))
            {
                MemoryStream tempFile = _openedFiles4[request.Id];
                tempFile.Flush();
                tempFile.Close();
                tempFile.Dispose();

                tempFile = null;

                _openedFiles4.Remove(request.Id);
            }

            return Task.FromResult(new FinalizeReadCsvReply());
        }

        /// <summary>
        /// The helper's outcome is reported only through error, which stays empty on success.
        /// </summary>
        public override Task<WriteCsvReply> WriteCsv(WriteCsvRequest request, ServerCallContext context)
        {
            string error = "";

            FileHelper.WriteCsv(request.Path, request.Separator, request.Value, request.Column, request.Row, ref error);

            return Task.FromResult(new WriteCsvReply { Error = error });
        }

        /// <summary>
        /// Returns the file's last-write time in ticks (100-nanosecond units, local time) when it
        /// exists and is not locked; otherwise -1, so a caller can tell "not ready" from a real
        /// timestamp.
        /// </summary>
        public override Task<CheckCsvLastModifiedReply> CheckCsvLastModified(CheckCsvLastModifiedRequest request, ServerCallContext context)
        {
            long retVal = -1;

            if (File.Exists(request.Path))
            {
                var fileInfo = new System.IO.FileInfo(request.Path);
                if (!FileHelper.IsFileLocked(fileInfo))
                {
                    retVal = fileInfo.LastWriteTime.Ticks;
                }
            }

            return Task.FromResult(new CheckCsvLastModifiedReply { Ticks = retVal });
        }

        /// <summary>
        /// The XML and JSON handlers below pass the request fields to the integration library and
        /// return its result unchanged.
        /// </summary>
        public override Task<XmlReadStringReply> XmlReadString(XmlReadStringRequest request, ServerCallContext context)
        {
            string processedValue = ZentaDex.Libs.SVIntegration.XmlReadString(request.Path);

            return Task.FromResult(new XmlReadStringReply { SXml = processedValue });
        }

        public override Task<XmlReadDictionaryReply> XmlReadDictionary(XmlReadDictionaryRequest request, ServerCallContext context)
        {
            var processedValue = ZentaDex.Libs.SVIntegration.XmlReadDictionary(request.Path);

            return Task.FromResult(new XmlReadDictionaryReply { MXml = { processedValue } });
        }

        public override Task<XmlReadNodesReply> XmlReadNodes(XmlReadNodesRequest request, ServerCallContext context)
        {
            var processedValue = ZentaDex.Libs.SVIntegration.XmlReadNodes(request.Path, request.Node);

            return Task.FromResult(new XmlReadNodesReply { Nodes = { processedValue } });
        }

        public override Task<XmlWriteStringReply> XmlWriteString(XmlWriteStringRequest request, ServerCallContext context)
        {
            var processedValue = ZentaDex.Libs.SVIntegration.XmlWriteString(request.Path, request.Xml);

            return Task.FromResult(new XmlWriteStringReply { Status = processedValue });
        }

        public override Task<XmlWriteDictionaryReply> XmlWriteDictionary(XmlWriteDictionaryRequest request, ServerCallContext context)
        {
            var tempDictionary = new Dictionary<string, string>();
            foreach (var item in request.Xml)
            {
                // Add cannot meet a duplicate key here because a protobuf map field holds each key
                // once.
                tempDictionary.Add(item.Key, item.Value);
            }

            var processedValue = ZentaDex.Libs.SVIntegration.XmlWriteDictionary(request.Path, tempDictionary);

            return Task.FromResult(new XmlWriteDictionaryReply { Status = processedValue });
        }

        public override Task<JsonReadStringReply> JsonReadString(JsonReadStringRequest request, ServerCallContext context)
        {
            string processedValue = ZentaDex.Libs.SVIntegration.JsonReadString(request.Path);

            return Task.FromResult(new JsonReadStringReply { SJson = processedValue });
        }

        public override Task<JsonReadDictionaryReply> JsonReadDictionary(JsonReadDictionaryRequest request, ServerCallContext context)
        {
            var processedValue = ZentaDex.Libs.SVIntegration.JsonReadDictionary(request.Path);

            return Task.FromResult(new JsonReadDictionaryReply { MJson = { processedValue } });
        }

        public override Task<JsonReadNodesReply> JsonReadNodes(JsonReadNodesRequest request, ServerCallContext context)
        {
            var processedValue = ZentaDex.Libs.SVIntegration.JsonReadNodes(request.Path, request.Node);

            return Task.FromResult(new JsonReadNodesReply { Nodes = { processedValue } });
        }

        public override Task<JsonWriteStringReply> JsonWriteString(JsonWriteStringRequest request, ServerCallContext context)
        {
            var processedValue = ZentaDex.Libs.SVIntegration.JsonWriteString(request.Path, request.Json);

            return Task.FromResult(new JsonWriteStringReply { Status = processedValue });
        }

        /// <summary>
        /// Copies the protobuf map into a plain Dictionary for the integration call, as in
        /// XmlWriteDictionary.
        /// </summary>
        public override Task<JsonWriteDictionaryReply> JsonWriteDictionary(JsonWriteDictionaryRequest request, ServerCallContext context)
        {
            var tempDictionary = new Dictionary<string, string>();
            foreach (var item in request.Json)
            {
                tempDictionary.Add(item.Key, item.Value);
            }

            var processedValue = ZentaDex.Libs.SVIntegration.JsonWriteDictionary(request.Path, tempDictionary);

            return Task.FromResult(new JsonWriteDictionaryReply { Status = processedValue });
        }
    }
}
