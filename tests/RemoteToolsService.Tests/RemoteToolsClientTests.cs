/*
 * Runs the remote tools client against the service hosted in this process over TLS.
 * TlsServiceFixture makes one self-signed certificate, writes it as the client's file under the
 * install path and as the service's file, picks a free loopback port and starts the host from
 * command-line settings; xUnit builds the fixture once for the test class and disposes it
 * afterwards. One test connects, uploads a zipped project as length-prefixed packets and browses
 * it back; the other aims at a port where nothing listens and checks the failure values the client
 * returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Kernel.Helpers;
using Microsoft.Extensions.Hosting;
using Suite.RemoteTools;
using Xunit;

namespace RemoteToolsService.Tests
{
    /// <summary>
    /// Starts the service as ServiceFixture does, but over TLS as the studio's RemoteToolsClient speaks it: one
    /// self-signed certificate (the name and e-mail GrpcCertificateHelper's check asks for) serves as the service's
    /// certificate and as the client's, which the client reads from the install path.
    /// </summary>
    public sealed class TlsServiceFixture : IDisposable
    {
        /// <summary>
        /// The same password seals the exported PFX and is handed to the service so it can open its
        /// copy.
        /// </summary>
        private const string Password = "<certificate-password>";
        private readonly IHost host;

        public int Port { get; }
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "RemoteToolsClientTests-" + Guid.NewGuid().ToString("N"));

        public TlsServiceFixture()
        {
            Directory.CreateDirectory(Folder);
            using RSA key = RSA.Create(2048);
            CertificateRequest request = new CertificateRequest("CN=Quamelin, E=info@quamelin.example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Marks the certificate as a certificate authority, non-critical, with no path length
            // limit, so the self-signed certificate can also stand as its own issuer.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, false));
            using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            byte[] pfx = certificate.Export(X509ContentType.Pfx, Password);

            // Paths.InstallPath is static, so this moves the client's certificate into the temp
            // folder for the whole process; it has to be set before AppendInstallPath builds the
            // path.
            Paths.InstallPath = Folder;
            File.WriteAllBytes(Paths.AppendInstallPath("certs\\RemoteToolsClient.pfx"), pfx);
            string serverCertificate = Path.Combine(Folder, "service.pfx");
            File.WriteAllBytes(serverCertificate, pfx);

            Port = FreePort();
            // Each setting is a "--Section:Key=value" argument: listen address, port, and the
            // certificate file with its password.
            host = Program.CreateHostBuilder(new[] { "--RemoteToolsService:Address=127.0.0.1", "--RemoteToolsService:Port=" + Port,
                "--RemoteToolsService:Certificate=" + serverCertificate, "--RemoteToolsService:CertificatePassword=" + Password }).Build();
            host.Start();
        }

        /// <summary>
        /// Binding to port 0 lets the system pick an unused port, freed again by Stop; it is public
        /// so a test can get a port no service listens on.
        /// </summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // The host is stopped before the folder holding both certificates and the uploads is
            // deleted.
            host.StopAsync().Wait();
            host.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    public class RemoteToolsClientTests : IClassFixture<TlsServiceFixture>
    {
        private readonly TlsServiceFixture fixture;

        public RemoteToolsClientTests(TlsServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The remote tools dialog's connect and upload (RemoteToolsDialog.CodeBehind.cs ButtonConnect_Click, sendSmartViewProject):
        /// the project zipped in packets of a two-byte length and the data, an empty packet last; then the uploaded
        /// file is listed back as the remote file dialog browses it.
        /// </summary>
        [Fact]
        public void ConnectsUploadsAProjectAndListsItBack()
        {
            RemoteToolsClient client = new RemoteToolsClient("127.0.0.1", fixture.Port);
            string platform = "", error = "", version = "";
            string target = Path.Combine(fixture.Folder, "Target");

            // Connect fills platform, error and version through ref; error doubles as the
            // assertion message.
            Assert.True(client.Connect("user", "password", ref platform, ref error, ref version), error);
            Assert.Equal(ConfigSuite.Configuration.Version.JalleTixVersion, version);
            // CanUpload gives 0 before the upload, 1 once the project exists, and -1 when the
            // service cannot be reached.
            Assert.Equal(0, client.CanUpload(target, "Demo"));

            MemoryStream zip = new MemoryStream();
            // leaveOpen keeps the MemoryStream readable after disposing the archive writes the
            // zip's directory.
            using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (StreamWriter writer = new StreamWriter(archive.CreateEntry("Demo/Demo.prj").Open()))
                writer.Write(new string('x', 10000));
            zip.Position = 0;
            // Each packet is two big-endian length bytes, then up to 4093 data bytes; a full read
            // of 4093 gives buf[0]=15 and buf[1]=253, and 15*256+253=4093. The loop sends the
            // zero-length packet too and only then stops.
            byte[] buf = new byte[4095];
            int read;
            do
            {
                read = zip.Read(buf, 2, buf.Length - 2);
                buf[0] = (byte)(read >> 8);
                buf[1] = (byte)(read & 0xFF);
                Assert.True(client.UploadProject(buf, target, "Demo"));
            }
            while (read > 0);

            string first = "";
            Dictionary<string, bool> nodes = client.BrowseRemotePc(Path.Combine(target, "Demo"), true, ref first);
            string project = Path.Combine(target, "Demo", "Demo.prj");
            Assert.False(nodes[project]);
            // Getting all 10000 characters back shows every packet was joined and the zip
            // unpacked.
            Assert.Equal(10000, File.ReadAllText(project).Length);
            Assert.Equal(1, client.CanUpload(target, "Demo"));
            client.Dispose();
        }

        /// <summary>A target where no service answers: the client reports it, as the dialog shows it, and throws nothing.</summary>
        [Fact]
        public void AWrongTargetAnswersAsTheClientReportsIt()
        {
            RemoteToolsClient client = new RemoteToolsClient("127.0.0.1", TlsServiceFixture.FreePort());
            // platform starts non-empty to show that a failed Connect clears it.
            string platform = "x", error = "", version = "";

            Assert.False(client.Connect("user", "password", ref platform, ref error, ref version));
            Assert.Equal("Unavailable", error);
            Assert.Equal("", platform);
            Assert.False(client.IsRunning());
            Assert.Equal(-1, client.CanUpload(fixture.Folder, "Demo"));
            string first = "";
            Assert.Empty(client.BrowseRemotePc(fixture.Folder, true, ref first));
        }
    }
}
