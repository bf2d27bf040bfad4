/*
 * Talks to the Project gRPC service started by ServiceFixture, which all tests of the class share,
 * using a fresh target folder per test that Dispose removes. Upload wraps a zip from ProjectZip in
 * the studio's chunk framing. The tests then read files back, check the folder, download and
 * unpack the project, stream a file in pieces, and query the play and running calls. An upload
 * must end with its empty chunk before the folder is checked or read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Google.Protobuf;
using RemoteToolsService.Protos;
using Xunit;

namespace RemoteToolsService.Tests
{
    public class ProjectTests : IClassFixture<ServiceFixture>, IDisposable
    {
        private readonly Project.ProjectClient client;
        private readonly string target;

        public ProjectTests(ServiceFixture fixture)
        {
            client = new Project.ProjectClient(fixture.Channel);
            // Not created here; the first upload or file stream writes it, so Dispose deletes it
            // only if it exists.
            target = Path.Combine(Path.GetTempPath(), "rts-" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            if (Directory.Exists(target))
                Directory.Delete(target, true);
        }

        /// <summary>
        /// A project zip with its folder name as first level, as the studio builds it; the
        /// graphic is stored uncompressed so the zip needs several chunks.
        /// </summary>
        private static byte[] ProjectZip(byte[] graphic)
        {
            using MemoryStream ms = new MemoryStream();
            // leaveOpen true keeps ms usable after the archive is disposed, and disposing the
            // archive first writes the central directory that ToArray must include.
            using (ZipArchive archive = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                using (StreamWriter writer = new StreamWriter(archive.CreateEntry("Demo/Demo.prj").Open()))
                    writer.Write("<ProjectSettings />");
                // With no compression the 20000 random bytes stay at full size, about five chunks
                // of at most 4093 payload bytes.
                using (Stream stream = archive.CreateEntry("Demo/Graphics/Main.gra", CompressionLevel.NoCompression).Open())
                    stream.Write(graphic, 0, graphic.Length);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Sends the zip as the studio does: 4095-byte chunks that start with the payload length
        /// in two bytes, then one chunk of length 0.
        /// </summary>
        private void Upload(byte[] zip)
        {
            using MemoryStream ms = new MemoryStream(zip);
            // Taking the two-byte header off 4095 bytes leaves at most 4093 payload bytes per
            // chunk.
            byte[] buffer = new byte[4095];
            int count;
            do
            {
                // Reads in after the two length bytes. The whole buffer is sent every time, so the
                // length tells the service how much of it is payload; for example, 4093 gives the
                // bytes 0x0F and 0xFD.
                count = ms.Read(buffer, 2, buffer.Length - 2);
                buffer[0] = (byte)(count >> 8);
                buffer[1] = (byte)(count & 0xFF);
                // Every chunk, including the final one with count 0, must return status 0.
                Assert.Equal(0, client.UploadProject(new UploadProjectRequest { ProjectBytes = ByteString.CopyFrom(buffer), TargetPath = target, FolderName = "Demo" }).Status);
            }
            while (count != 0);
        }

        private static byte[] Graphic()
        {
            byte[] graphic = new byte[20000];
            // A seeded Random gives the same bytes on each run.
            new Random(1).NextBytes(graphic);
            return graphic;
        }

        [Fact]
        public void UploadProject_ThenGetRemoteFiles_ReturnsTheUploadedFiles()
        {
            byte[] graphic = Graphic();
            Upload(ProjectZip(graphic));

            var reply = client.GetRemoteFiles(new GetRemoteFilesRequest
            {
                Files = { Path.Combine(target, "Demo", "Demo.prj"), Path.Combine(target, "Demo", "Graphics", "Main.gra") }
            });

            // The reply is keyed by file name only, not by the full paths sent.
            Assert.Equal(2, reply.Files.Count);
            Assert.Equal("<ProjectSettings />", reply.Files["Demo.prj"].ToStringUtf8());
            Assert.Equal(graphic, reply.Files["Main.gra"].ToByteArray());
        }

        [Fact]
        public void CanUpload_TellsWhetherTheProjectFolderExists()
        {
            // 0 before any upload, and 1 once the Demo folder exists.
            Assert.Equal(0, client.CanUpload(new CanUploadRequest { TargetPath = target, ProjectName = "Demo" }).Status);

            Upload(ProjectZip(new byte[10]));

            Assert.Equal(1, client.CanUpload(new CanUploadRequest { TargetPath = target, ProjectName = "Demo" }).Status);
        }

        [Fact]
        public void DownloadRemoteProject_ReturnsTheProjectZipWithItsFolderName()
        {
            byte[] graphic = Graphic();
            Upload(ProjectZip(graphic));

            // The id names the download session on the service side, and -1 is returned for a
            // folder that does not exist, as the last assert shows.
            long id = client.InitializeDownloadRemoteProject(new InitializeDownloadRemoteProjectRequest { TargetPath = Path.Combine(target, "Demo") }).Id;
            Assert.True(id >= 0);

            // Chunks carry a 4-byte big-endian length before their payload; an empty one ends.
            using MemoryStream ms = new MemoryStream();
            byte[] bytes = client.DownloadRemoteProject(new DownloadRemoteProjectRequest { Id = id }).FileBytes.ToByteArray();
            while (bytes.Length != 0)
            {
                // For example, the header bytes 00 00 10 00 give 4096, and only that many bytes
                // after the header are payload.
                int length = (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3];
                ms.Write(bytes, 4, length);
                bytes = client.DownloadRemoteProject(new DownloadRemoteProjectRequest { Id = id }).FileBytes.ToByteArray();
            }
            // Ends the session once the empty chunk has arrived.
            client.FinalizeDownloadRemoteProject(new FinalizeDownloadRemoteProjectRequest { Id = id });

            ms.Position = 0;
            using ZipArchive archive = new ZipArchive(ms);
            using MemoryStream entry = new MemoryStream();
            // The entry keeps Demo as its first level, matching the uploaded layout.
            archive.GetEntry("Demo/Graphics/Main.gra").Open().CopyTo(entry);
            Assert.Equal(graphic, entry.ToArray());
            Assert.Equal(-1, client.InitializeDownloadRemoteProject(new InitializeDownloadRemoteProjectRequest { TargetPath = Path.Combine(target, "Missing") }).Id);
        }

        [Fact]
        public void OpenFileStream_WritesTheChunksAndClosesAtTheAnnouncedSize()
        {
            byte[] data = Graphic();
            // The announced size tells the service when the file is complete: after 12000 and then
            // 8000 bytes the file is written, and a further chunk is refused.
            long id = client.OpenFileStream(new OpenFileStreamRequest { TargetPath = target, FileName = "big.bin", FileSize = data.Length }).Id;

            Assert.True(client.SendFileChunk(new SendFileChunkRequest { FileStreamId = id, Data = ByteString.CopyFrom(data, 0, 12000) }).Success);
            Assert.True(client.SendFileChunk(new SendFileChunkRequest { FileStreamId = id, Data = ByteString.CopyFrom(data, 12000, data.Length - 12000) }).Success);

            Assert.Equal(data, File.ReadAllBytes(Path.Combine(target, "big.bin")));
            Assert.False(client.SendFileChunk(new SendFileChunkRequest { FileStreamId = id, Data = ByteString.CopyFrom(data, 0, 1) }).Success);
        }

        [Fact]
        public void PlayRemote_AnswersNoProjectThenNoRuntime()
        {
            // 1: no project file in the folder; 3: the project is there but no runtime is
            // installed beside the service.
            Assert.Equal(1, client.PlayRemote(new PlayRemoteRequest { TargetPath = target, ProjectName = "Demo" }).Status);

            Upload(ProjectZip(new byte[10]));

            Assert.Equal(3, client.PlayRemote(new PlayRemoteRequest { TargetPath = target, ProjectName = "Demo" }).Status);
        }

        [Fact]
        public void IsRunningRemote_IsFalseWithNoRuntimeStarted()
        {
            Assert.False(client.IsRunningRemote(new IsRunningRemoteRequest()).IsRunning);
        }
    }
}
