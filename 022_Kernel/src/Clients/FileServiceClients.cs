/*
 * Wraps a gRPC Files service so the program can check, list, read and write files and directories
 * on the server side, download zipped projects and videos, and read or write CSV, XML and JSON
 * content there. Each remote call goes through the lazily built Client property, and many methods
 * clear _client after a failure so that the next access opens a fresh channel. The file,
 * directory, XML and JSON helpers catch their exceptions and return false, null, an empty string
 * or an empty collection, logging most of them. The download and CSV-read methods share one
 * session protocol: they initialize to get an id, pull length-prefixed blocks with that id until
 * an empty block arrives, and finalize the id in a finally block. WriteCsv, CheckCsvLastModified
 * and the streaming methods let exceptions reach the caller.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using GrpcProto.Protos;
using Kernel.Helpers;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.Clients
{
    public class FileServiceClients
    {
        /// <summary>
        /// Cached gRPC stub; it is null until Client is first read, and it is null again after
        /// Close or after a failed call resets it.
        /// </summary>
        private Files.FilesClient _client;
        internal static FileServiceClients _me = null;

        /// <summary>
        /// Builds the channel and stub on first access, and again on any access after _client has
        /// been set back to null, so callers never hold the stub themselves.
        /// </summary>
        public Files.FilesClient Client
        {
            get
            {
                if (_client == null)
                {
                    var channel = GrpcCertificateHelper.CreateGrpcChannel(false);
                    _client = new Files.FilesClient(channel);
                }
                return _client;
            }
        }

        /// <summary>
        /// Only drops the cached stub; the next use of Client creates a new channel.
        /// </summary>
        public void Close()
        {
            _client = null;
        }

        #region FileHelper

        public bool FileExists(string fileName)
        {
            // A null or empty name returns false without contacting the server.
            if (string.IsNullOrEmpty(fileName)) return false;
            try
            {
                // The deadline is 60000 ms, that is 60 seconds after the current UTC time; most of
                // the simple calls below use the same limit.
                return Client.Exists(new ExistsRequest() { FileName = fileName }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).Exists;
            }
            catch (ObjectDisposedException)
            {
                // A disposed channel cannot be reused, so the stub is cleared for rebuilding; this
                // case is not logged and the method returns false.
                _client = null;
            }
            catch (Exception x)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.FileExists"); 
            }
            return false;
        }

        /// <summary>
        /// Returns the server's HasOpened flag, or false after any failure; unlike FileExists there
        /// is no guard on the name here.
        /// </summary>
        public bool OpenFile(string fileName)
        {
            bool value = false;
            try
            {
                value = Client.OpenFile(new OpenFileRequest() { FileName = fileName }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).HasOpened;
            }
            catch (ObjectDisposedException)
            {
                _client = null;
            }
            catch (Exception x)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.OpenFile");
            }
            return value;
        }

        public bool Write(string file, string contents)
        {
            // Empty or null contents return false before any call, so this method never sends a
            // zero-length write.
            if (string.IsNullOrEmpty(contents))
            {
                return false;
            }

            var fileBytes = Encoding.UTF8.GetBytes(contents);

            try
            {
                if (!String.IsNullOrEmpty(file))
                {
                    if (fileBytes != null && fileBytes.Length > 0)
                    {
                        // The reply is not inspected and no deadline is passed, so true means only
                        // that the call returned without throwing.
                        Client.Write(new WriteRequest() { FileName = file, Contents = ByteString.CopyFrom(fileBytes) });
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                // Any failure here, not only disposal, drops the cached stub; it is not logged.
                _client = null;
                return false;
            }
        }

        public byte[] Read(string file)
        {
            byte[] value;
            try
            {
                var result = Client.Read(new ReadRequest() { FileName = file }, deadline: DateTime.UtcNow.AddMilliseconds(60000));
                // A missing payload and an empty file both produce null, the same value returned
                // after an error, so callers cannot tell these cases apart.
                if (result.FileBytes != null && result.FileBytes.Length > 0)
                {
                    value = result.FileBytes.ToByteArray();
                }
                else
                {
                    value = null;
                }
            }
            catch (ObjectDisposedException)
            {
                _client = null;
                value = null;
            }
            catch (Exception x)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.Read");
                value = null;
            }
            return value;
        }

        public void CloseFile(string file)
        {
            if (string.IsNullOrEmpty(file)) return;
            try
            {
                // The reply is ignored; failures are only logged or cause a stub reset.
                Client.CloseFile(new CloseFileRequest() { FileName = file }, deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (ObjectDisposedException)
            {
                _client = null;
            }
            catch (Exception x)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.CloseFile");
            }
        }

        /// <summary>
        /// Same request as FileExists, but without the empty-name guard, so an empty name is sent
        /// to the server.
        /// </summary>
        public bool Exists(string fileName)
        {
            bool c;
            try
            {
                c = Client.Exists(new ExistsRequest() { FileName = fileName }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).Exists;
            }
            catch (ObjectDisposedException)
            {
                _client = null;
                return false;
            }
            catch (Exception x)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.Exists");
                return false;
            }
            return c;
        }

        public bool DirectoryExists(string directoryPath)
        {
            // Only null is rejected locally; an empty string is passed to the server.
            if (directoryPath == null) return false;
            try
            {
                return Client.DirectoryExists(new DirectoryExistsRequest() { DirectoryPath = directoryPath }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).Exists;
            }
            catch (ObjectDisposedException)
            {
                _client = null;
            }
            catch (Exception x)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.Exists");
            }
            return false;
        }

        public string[] GetFiles(string path, string extension)
        {
            string[] p;
            try
            {
                // On failure an empty array is returned, which looks the same as a directory with
                // no matching files.
                p = Client.GetFiles(new GetFilesRequest() { Path = path, Extension = extension }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).Files.ToArray();
            }
            catch (ObjectDisposedException)
            {
                _client = null;
                p = new string[0];
            }
            catch (Exception x)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.GetFiles");
                p = new string[0];
            }
            return p;
        }

        public string[] GetFiles(string path, string extension, SearchOption options)
        {
            string[] d;
            try
            {
                // The SearchOption enum travels as its integer value: TopDirectoryOnly is 0 and
                // AllDirectories is 1.
                d = Client.GetFilesWithOptions(new GetFilesWithOptionsRequest() { Path = path, Extension = extension, SearchOption = (int)options }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).Files.ToArray();
            }
            catch (ObjectDisposedException)
            {
                _client = null;
                d = new string[0];
            }
            catch (Exception x)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.GetFiles");
                d = new string[0];
            }
            return d;
        }

        public string[] GetDirectories(string path)
        {
            // The empty array is assigned first so that a null path returns it without a server
            // call.
            string[] p = new string[0];
            if (path == null) return p;
            try
            {
                p = Client.GetDirectories(new GetDirectoriesRequest() { Path = path }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).Directories.ToArray();
            }
            catch (ObjectDisposedException)
            {
                _client = null;
                p = new string[0];
            }
            catch (Exception x)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.GetDirectories");
                p = new string[0];
            }
            return p;
        }

        /// <summary>
        /// Asks the server to package projects that match filters and changed since lastDownload,
        /// streams the archive into memory, writes it to tmp.zip under path and extracts it there.
        /// lastDownload is converted to UTC first because Timestamp.FromDateTime accepts only UTC
        /// values. Exceptions from the remote calls and from extraction reach the caller, after the
        /// finally block has removed the temporary file and finalized the session.
        /// </summary>
        public void DownloadProjects(string path, List<string> filters, DateTime lastDownload, ISplash splash)
        {
            // Stays null until the temporary archive is named, so the finally block tries to
            // delete a file only once one has been planned.
            string zipPath = null;
            // Inicializar a exportação do projeto
            var projId = Client.InitializeDownloadProject(new InitializeDownloadProjectRequest() { Filters = { filters }, LastDownload = Timestamp.FromDateTime(lastDownload.ToUniversalTime()) }).Id;
            // A negative id means no session was started; the method then returns without
            // downloading and without a finalize call.
            if (projId >= 0)
            {
                MemoryStream fileBuffer = null;
                try
                {
                    fileBuffer = new MemoryStream();

                    // Ler o primeiro bloco do arquivo
                    byte[] fileBlock = null;
                    // If the first reply is empty, the buffer is dropped, the loop below never
                    // runs and nothing is written, although the session is still finalized.
                    var p = Client.DownloadProject(new DownloadProjectRequest() { Id = projId });
                    if (p.FileBytes != null && p.FileBytes.Length > 0)
                    {
                        fileBlock = p.FileBytes.ToByteArray();
                    }
                    else
                    {
                        // Erro ao comunicar com o stream
                        fileBuffer = null;
                    }

                    // A null or zero-length block marks the end of the data and ends the loop
                    // normally with the buffer kept.
                    while (fileBlock != null && fileBlock.Length > 0)
                    {
                        // Bloco inicial
                        if (fileBlock.Length < 4)
                        {
                            // Erro ao comunicar com o stream
                            fileBuffer = null;
                            break;
                        }
                        // The first four bytes of each block form a header that says how many
                        // payload bytes follow it.
                        int lenght = 0;
                        lenght = fileBlock[0];
                        lenght |= fileBlock[1] << 16;
                        lenght |= fileBlock[2] << 8;
                        lenght |= fileBlock[3];
                        // The declared payload must fit inside the block: a 100-byte block allows
                        // at most 96. A bad header discards the whole buffer, so nothing is
                        // extracted.
                        if (lenght < 0 || lenght > fileBlock.Length - 4)
                        {
                            // Erro ao comunicar com o stream
                            fileBuffer = null;
                            break;
                        }
                        // Only the declared bytes after the header are appended; any bytes after
                        // them in the block are ignored.
                        fileBuffer.Write(fileBlock, 4, lenght);
                        // Cleared so that a reply without bytes ends the loop instead of
                        // reprocessing the previous block.
                        fileBlock = null;

                        // Ler o próximo bloco do arquivo
                        p = Client.DownloadProject(new DownloadProjectRequest() { Id = projId });
                        if (p.FileBytes != null)
                        {
                            fileBlock = p.FileBytes.ToByteArray();
                        }
                    }

                    if (fileBuffer != null)
                    {
                        try
                        {
                            fileBuffer.Seek(0, SeekOrigin.Begin);
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }

                            // The whole archive has been held in memory; it is written to a fixed
                            // name inside the target directory, so two downloads into the same
                            // path share the same temporary file.
                            zipPath = Path.Combine(path, "tmp.zip");
                            var zipFile = new FileStream(zipPath, FileMode.Create, FileAccess.ReadWrite);
                            fileBuffer.WriteTo(zipFile);
                            zipFile.Close();

                            splash?.UpdateDescription(StringTable.Viewer_Splash_Unzip);

                            // The true argument overwrites files that already exist in path with
                            // the same names.
                            ZipFile.ExtractToDirectory(zipPath, path, true);
                        }
                        catch (Exception x)
                        {
                            // Logs the failure, releases the buffer and rethrows; the outer
                            // finally still runs and releases it again, which is harmless for a
                            // MemoryStream.
                            Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.DownloadProjects");
                            if (fileBuffer != null)
                            {
                                fileBuffer.Close();
                                fileBuffer.Dispose();
                            }
                            throw;
                        }
                    }

                }
                finally
                {
                    try
                    {
                        // Deletion errors are swallowed so that they neither hide a pending
                        // exception nor prevent the finalize call below.
                        if (!string.IsNullOrEmpty(zipPath))
                        {
                            if (File.Exists(zipPath)) File.Delete(zipPath);
                        }
                    }
                    catch
                    {
                    }
                    // Runs after every successful initialize, whether or not the transfer worked,
                    // so the server can release the session; its reply is not used.
                    var t = Client.FinalizeDownloadProject(new FinalizeDownloadProjectRequest() { Id = projId });
                    if (fileBuffer != null)
                    {
                        fileBuffer.Close();
                        fileBuffer.Dispose();
                        fileBuffer = null;
                    }
                }
            }
        }

        /// <summary>
        /// Sends path to the server to select the video, then unpacks the returned archive into
        /// Paths.RemoteVideosPath rather than into path; the streaming loop follows the same
        /// protocol as DownloadProjects.
        /// </summary>
        public void DownloadVideo(string path)
        {
            // Inicializar a exportação do vídeo
            var projId = Client.InitializeDownloadVideo(new InitializeDownloadVideoRequest() { Path = path }).Id;
            if (projId >= 0)
            {
                MemoryStream fileBuffer = null;
                try
                {
                    fileBuffer = new MemoryStream();

                    // Ler o primeiro bloco do arquivo
                    byte[] fileBlock = null;
                    var p = Client.DownloadVideo(new DownloadVideoRequest() { Id = projId });
                    // An empty first payload drops the buffer, and a null payload leaves fileBlock
                    // null; either way the loop does not run.
                    if (p.FileBytes != null)
                    {
                        if (p.FileBytes.Length > 0)
                        {
                            fileBlock = p.FileBytes.ToByteArray();
                        }
                        else
                        {
                            // Erro ao comunicar com o stream
                            fileBuffer = null;
                        }
                    }

                    while (fileBlock != null && fileBlock.Length > 0)
                    {
                        // Bloco inicial
                        if (fileBlock.Length < 4)
                        {
                            // Erro ao comunicar com o stream
                            fileBuffer = null;
                            break;
                        }
                        // Big-endian 32-bit length: bytes 00 00 01 00 give 256, so the block must
                        // hold at least 260 bytes.
                        var lenght = fileBlock[0] << 24 | fileBlock[1] << 16 | fileBlock[2] << 8 | fileBlock[3];
                        if (lenght < 0 || lenght > fileBlock.Length - 4)
                        {
                            // Erro ao comunicar com o stream
                            fileBuffer = null;
                            break;
                        }
                        fileBuffer.Write(fileBlock, 4, lenght);
                        fileBlock = null;

                        // Ler o próximo bloco do arquivo
                        p = Client.DownloadVideo(new DownloadVideoRequest() { Id = projId });
                        if (p.FileBytes != null)
                        {
                            fileBlock = p.FileBytes.ToByteArray();
                        }
                    }

                    if (fileBuffer != null)
                    {
                        var path2 = Paths.RemoteVideosPath;
                        if (!Directory.Exists(path2))
                        {
                            Directory.CreateDirectory(path2);
                        }

                        // The temporary archive is deleted only after extraction succeeds; if
                        // extraction throws, the exception propagates after the session is
                        // finalized and tmp.zip is left in place.
                        var zipPath = Path.Combine(path2, "tmp.zip");
                        var zipFile = new FileStream(zipPath, FileMode.Create, FileAccess.ReadWrite);
                        fileBuffer.WriteTo(zipFile);
                        zipFile.Close();
                        ZipFile.ExtractToDirectory(zipPath, path2, true);
                        File.Delete(zipPath);
                    }

                }
                finally
                {
                    var t = Client.FinalizeDownloadVideo(new FinalizeDownloadVideoRequest() { Id = projId });
                    if (fileBuffer != null)
                    {
                        fileBuffer.Close();
                        fileBuffer.Dispose();
                        fileBuffer = null;
                    }
                }
            }
        }

        #endregion

        #region CsvHelper

        /// <summary>
        /// Streams a server-side CSV file as protobuf-encoded rows, then turns them into a list of
        /// rows of dynamic cells shaped by filter, headers and typeAndDate. The error reported by
        /// the initialize step is copied into error at the end. An empty list comes back when no
        /// session starts or when the stream is malformed.
        /// </summary>
        public List<List<dynamic>> ReadCsv(string path, string separator, ref string error, string filter, string[] headers = null, List<string[]> typeAndDate = null)
        {
            var reply = new List<List<dynamic>>();
            // Opens a read session for the file and separator; the same reply later supplies the
            // error text.
            var p = Client.InitializeReadCsv(new InitializeReadCsvRequest() { Path = path, Separator = separator });
            var id = p.Id;
            if (id >= 0)
            {
                MemoryStream fileBuffer = null;
                try
                {
                    fileBuffer = new MemoryStream();

                    // Ler o primeiro bloco do arquivo
                    byte[] fileBlock = null;
                    var s = Client.ReadCsv(new ReadCsvRequest() { Id = id });
                    // An empty first payload drops the buffer, so no rows are parsed and the reply
                    // stays empty.
                    if (s.FileBytes != null && s.FileBytes.Length > 0)
                    {
                        fileBlock = s.FileBytes.ToByteArray();
                    }
                    else
                    {
                        // Erro ao comunicar com o stream
                        fileBuffer = null;
                    }

                    while (fileBlock != null && fileBlock.Length > 0)
                    {
                        // Bloco inicial
                        if (fileBlock.Length < 4)
                        {
                            // Erro ao comunicar com o stream
                            fileBuffer = null;
                            break;
                        }
                        // Same big-endian header as the video download: bytes 00 00 00 0A declare
                        // 10 payload bytes, so the block must hold at least 14 bytes.
                        int length = fileBlock[0] << 24 | fileBlock[1] << 16 | fileBlock[2] << 8 | fileBlock[3];
                        if (length < 0 || length > fileBlock.Length - 4)
                        {
                            // Erro ao comunicar com o stream
                            fileBuffer = null;
                            break;
                        }
                        fileBuffer.Write(fileBlock, 4, length);
                        fileBlock = null;

                        // Ler o próximo bloco do arquivo
                        s = Client.ReadCsv(new ReadCsvRequest() { Id = id });
                        if (s.FileBytes != null)
                        {
                            fileBlock = s.FileBytes.ToByteArray();
                        }
                    }

                    if (fileBuffer != null)
                    {
                        fileBuffer.Seek(0, SeekOrigin.Begin);
                        // protobuf-net decodes the joined buffer as one List<CsvItem>, so the
                        // reassembled bytes must form a single complete message;
                        // FileHelper.ConvertToListOfList then applies filter, headers and the type
                        // and date hints.
                        reply = FileHelper.ConvertToListOfList(Serializer.Deserialize<List<CsvItem>>(fileBuffer), filter, headers, typeAndDate);
                    }

                }
                finally
                {
                    // Closes the server session even when reading or parsing throws.
                    var t = Client.FinalizeReadCsv(new FinalizeReadCsvRequest() { Id = id });
                    if (fileBuffer != null)
                    {
                        fileBuffer.Close();
                        fileBuffer.Dispose();
                        fileBuffer = null;
                    }
                }
            }
            // Assigned even when the id is negative, which lets the server explain a refused read;
            // if an exception escaped earlier, this line is skipped and error keeps the caller's
            // value.
            error = p.Error;
            return reply;
        }

        public void WriteCsv(string path, string separator, string value, int column, int row, ref string error)
        {
            // One request sets a single cell at the given column and row; there is no catch, so
            // transport errors reach the caller, while server-side problems come back in error.
            var p = Client.WriteCsv(new WriteCsvRequest() { Path = path, Separator = separator, Column = column, Row = row, Value = value });
            error = p.Error;
        }

        public long CheckCsvLastModified(string path)
        {
            // Returns the server's Ticks value with no local conversion and no error handling.
            return Client.CheckCsvLastModified(new CheckCsvLastModifiedRequest() { Path = path }).Ticks;
        }

        #endregion

        #region Xml

        public string XmlReadString(string path)
        {
            try
            {
                // Any exception, not only disposal, resets the stub here; the failure is logged
                // and an empty string is returned.
                return Client.XmlReadString(new XmlReadStringRequest() { Path = path }).SXml;
            }
            catch (Exception x)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.XmlReadString");
            }
            return "";
        }

        public Dictionary<string, string> XmlReadDictionary(string path)
        {
            var reply = new Dictionary<string, string>();
            try
            {
                var p = Client.XmlReadDictionary(new XmlReadDictionaryRequest() { Path = path });
                // Keys in a protobuf map are unique, so Add copies every entry without hitting
                // duplicates; after an error the empty dictionary is returned.
                foreach (var item in p.MXml)
                {
                    reply.Add(item.Key, item.Value);
                }
            }
            catch (Exception k)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.Error, k, "FileServiceClientHelper.XmlReadDictionary");
            }
            return reply;
        }
        public List<string> XmlReadNodes(string path, string node)
        {
            var reply = new List<string>();
            try
            {
                // Copies the server's node list; after a failure the empty list made above is
                // returned.
                reply = Client.XmlReadNodes(new XmlReadNodesRequest() { Path = path, Node = node }).Nodes.ToList();
            }
            catch (Exception k)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.Error, k, "FileServiceClientHelper.XmlReadNodes");
            }
            return reply;
        }

        public bool XmlWriteString(string path, string xml)
        {
            bool result = false;
            try
            {
                // The server's Status decides the result; false also covers any exception.
                result = Client.XmlWriteString(new XmlWriteStringRequest() { Path = path, Xml = xml }).Status;
            }
            catch (Exception x)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.XmlWriteString");
            }
            return result;
        }
        public bool XmlWriteDictionary(string path, Dictionary<string, string> xml)
        {
            bool result = false;
            try
            {
                // The collection initializer copies every entry of xml into the request map.
                result = Client.XmlWriteDictionary(new XmlWriteDictionaryRequest() { Path = path, Xml = { xml } }).Status;
            }
            catch (Exception x)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.XmlWriteDictionary");
            }
            return result;
        }

        #endregion

        #region Json

        public string JsonReadString(string path)
        {
            try
            {
                // Same handling as XmlReadString: any failure resets the stub, is logged and
                // yields an empty string.
                return Client.JsonReadString(new JsonReadStringRequest() { Path = path }).SJson;
            }
            catch (Exception x)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.JsonReadString");
            }
            return "";
        }

        public Dictionary<string, string> JsonReadDictionary(string path)
        {
            var reply = new Dictionary<string, string>();
            try
            {
                var p = Client.JsonReadDictionary(new JsonReadDictionaryRequest() { Path = path });
                // Copies the JSON map entry by entry; the dictionary stays empty if the call
                // fails.
                foreach (var item in p.MJson)
                {
                    reply.Add(item.Key, item.Value);
                }
            }
            catch (Exception k)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.Error, k, "FileServiceClientHelper.JsonReadDictionary");
            }
            return reply;
        }
        public List<string> JsonReadNodes(string path, string node)
        {
            var reply = new List<string>();
            try
            {
                // Returns the server's node list, or an empty list after a logged failure.
                reply = Client.JsonReadNodes(new JsonReadNodesRequest() { Path = path, Node = node }).Nodes.ToList();
            }
            catch (Exception k)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.Error, k, "FileServiceClientHelper.JsonReadNodes");
            }
            return reply;
        }

        public bool JsonWriteString(string path, string json)
        {
            var result = false;
            try
            {
                // True only when the server reports success; exceptions reset the stub and yield
                // false.
                result = Client.JsonWriteString(new JsonWriteStringRequest() { Path = path, Json = json }).Status;
            }
            catch (Exception x)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.JsonWriteString");
            }
            return result;
        }

        public bool JsonWriteDictionary(string path, Dictionary<string, string> json)
        {
            var result = false;
            try
            {
                // All entries of json are copied into the request map, and the server's Status is
                // returned.
                result = Client.JsonWriteDictionary(new JsonWriteDictionaryRequest() { Path = path, Json = { json } }).Status;
            }
            catch (Exception x)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.Error, x, "FileServiceClientHelper.JsonWriteDictionary");
            }
            return result;
        }

        #endregion
    }
}
