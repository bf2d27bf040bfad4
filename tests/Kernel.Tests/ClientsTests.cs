using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using ConfigSuite.Configuration;
using ConfigSuite.RuntimeConfiguration;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Clients;
using Kernel.Helpers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ServiceCommonTypes.Tags;
using Xunit;

namespace Kernel.Tests
{
    public class ClientsTests
    {
        // The tags server of the test: each asked tag property has the value 42.5.
        private class TagsServer : Tags.TagsBase
        {
            public override Task<GetPropertyFromTagReply> GetPropertyFromTag(GetPropertyFromTagRequest request, ServerCallContext context)
            {
                return Task.FromResult(new GetPropertyFromTagReply
                {
                    Item = new ChangedItemWithTypeServerProto { Key = request.TagName, PropertyIndex = request.Property, Type = 3, Value = "42.5" }
                });
            }
        }

        // A self-signed certificate, as the program's gRPC certificates are.
        private static X509Certificate2 SelfSigned(string subject)
        {
            using RSA key = RSA.Create(2048);
            var request = new CertificateRequest(subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
        }

        [Fact]
        public async Task TagValueIsReadThroughTheTagsClientFromTheServer()
        {
            // The client presents certs/SmartViewGrpcClient.pfx of the install folder and accepts
            // the server's self-signed certificate by its names.
            string installPath = Path.Combine(Path.GetTempPath(), "ClientsTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(installPath, "certs"));
            using (X509Certificate2 clientCertificate = SelfSigned("CN=GrpcClient"))
                File.WriteAllBytes(Path.Combine(installPath, "certs", "SmartViewGrpcClient.pfx"), clientCertificate.Export(X509ContentType.Pfx, "<certificate-password>"));
            Paths.InstallPath = installPath + Path.DirectorySeparatorChar;

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            X509Certificate2 serverCertificate = SelfSigned("CN=Quamelin, E=info@quamelin.example");
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.Services.AddGrpc();
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port, endpoint =>
            {
                endpoint.Protocols = HttpProtocols.Http2;
                endpoint.UseHttps(serverCertificate);
            }));
            WebApplication server = builder.Build();
            server.MapGrpcService<TagsServer>();
            await server.StartAsync();

            // The settings point the client at the test server on this machine.
            Program.RemoteIP = "127.0.0.1";
            SmartViewPorts.GrpcServerPort = port;
            var engine = new TagsClientEngine();
            try
            {
                engine.RunServers();

                ChangedItemWithTypeServer item = engine.GetPropertyFromTag("Tank1", 2);

                Assert.Equal("Tank1", item.Key);
                Assert.Equal(2, item.PropertyIndex);
                Assert.Equal(42.5, item.Value);
            }
            finally
            {
                engine.StopServers();
                await server.StopAsync();
                Directory.Delete(installPath, true);
            }
        }
    }
}
