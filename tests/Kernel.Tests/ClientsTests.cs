/*
 * Each test starts a real Kestrel gRPC server over HTTP/2 and TLS on a loopback port, hosting a
 * small service written in the test. It then points the Kernel's static client settings (install
 * folder, remote address, port) at that server and drops the cached channel. The calls go through
 * the Kernel's own client classes, and the test compares what they return with what the test
 * service answered. Every test stops its server and deletes its install folder in finally. One
 * test checks only the value equality of ChangedItemWithType in a HashSet.
 */
using System;
using System.Collections.Generic;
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
    // The clients reach the runtime's gRPC server through GrpcCertificateHelper's channel; the tests
    // start that server on 127.0.0.1, so they share the static settings and run one at a time.
    [Collection("gRPC server")]
    public class ClientsTests
    {
        // The tags server of the test: each asked tag property has the value 42.5.
        private class TagsServer : Tags.TagsBase
        {
            /// <summary>
            /// The reply echoes the tag name and property index and sends the value as text with
            /// Type 3. The test expects the client to hand back the number 42.5 from this text.
            /// </summary>
            public override Task<GetPropertyFromTagReply> GetPropertyFromTag(GetPropertyFromTagRequest request, ServerCallContext context)
            {
                return Task.FromResult(new GetPropertyFromTagReply
                {
                    Item = new ChangedItemWithTypeServerProto { Key = request.TagName, PropertyIndex = request.Property, Type = 3, Value = "42.5" }
                });
            }
        }

        // The helpers server of the test: its redundancy info is what the test sets.
        private class HelpersServer : GrpcProto.Protos.Helpers.HelpersBase
        {
            /// <summary>
            /// The field is static because the server builds the service object itself, so the test
            /// sets the answer here before each call.
            /// </summary>
            public static string RedundancyInfo;

            public override Task<GetRedundancyInfoReply> GetRedundancyInfo(GetRedundancyInfoRequest request, ServerCallContext context)
            {
                return Task.FromResult(new GetRedundancyInfoReply { RedundancyInfo = RedundancyInfo });
            }
        }

        // A self-signed certificate, as the program's gRPC certificates are.
        private static X509Certificate2 SelfSigned(string subject)
        {
            using RSA key = RSA.Create(2048);
            // The certificate is valid from a day before now to a day after, so it is valid when
            // the test runs.
            var request = new CertificateRequest(subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            // The using disposes the created certificate, so the method returns a separate copy
            // loaded from its PFX export.
            return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
        }

        // Starts the runtime's gRPC server with one service on a free port of 127.0.0.1 and points
        // the client settings at it (mapMore maps more services). The client presents
        // certs/SmartViewGrpcClient.pfx of the install folder and accepts the server's self-signed
        // certificate by its names.
        internal static async Task<WebApplication> StartServer<TService>(string installPath, Action<WebApplication> mapMore = null) where TService : class
        {
            // The client presents this file from under Paths.InstallPath, so the file and the path
            // must be in place before any client builds its channel.
            Directory.CreateDirectory(Path.Combine(installPath, "certs"));
            using (X509Certificate2 clientCertificate = SelfSigned("CN=GrpcClient"))
                File.WriteAllBytes(Path.Combine(installPath, "certs", "SmartViewGrpcClient.pfx"), clientCertificate.Export(X509ContentType.Pfx, "<certificate-password>"));
            Paths.InstallPath = installPath + Path.DirectorySeparatorChar;

            // Port 0 lets the system pick a free port. The listener is stopped right away so
            // Kestrel can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // The subject carries the names by which the client accepts the server's self-signed
            // certificate.
            X509Certificate2 serverCertificate = SelfSigned("CN=Quamelin, E=info@quamelin.example");
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.Services.AddGrpc();
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port, endpoint =>
            {
                // gRPC needs HTTP/2, and TLS here uses the certificate made above.
                endpoint.Protocols = HttpProtocols.Http2;
                endpoint.UseHttps(serverCertificate);
            }));
            WebApplication server = builder.Build();
            server.MapGrpcService<TService>();
            mapMore?.Invoke(server);
            // StartAsync returns once Kestrel listens, so the clients can call as soon as the
            // settings below are set.
            await server.StartAsync();

            Program.RemoteIP = "127.0.0.1";
            SmartViewPorts.GrpcServerPort = port;
            // The cached channel still targets the previous port, so it is closed and the next
            // client builds a new one from RemoteIP and GrpcServerPort.
            GrpcCertificateHelper.CloseGrpcChannel();
            return server;
        }

        [Fact]
        public async Task TagValueIsReadThroughTheTagsClientFromTheServer()
        {
            string installPath = Path.Combine(Path.GetTempPath(), "ClientsTests-" + Guid.NewGuid().ToString("N"));
            WebApplication server = await StartServer<TagsServer>(installPath);
            var engine = new TagsClientEngine();
            try
            {
                // RunServers runs before any call, and StopServers runs in finally before the
                // server itself stops.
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

        [Fact]
        public async Task TheServerThatRunsTakesTheFirstAddressItsPartnerTheOther()
        {
            string installPath = Path.Combine(Path.GetTempPath(), "ClientsTests-" + Guid.NewGuid().ToString("N"));
            WebApplication server = await StartServer<HelpersServer>(installPath);
            try
            {
                // Fields: failover configured, server 1, server 2, this server's status, its id.
                HelpersServer.RedundancyInfo = "true,127.0.0.1,127.0.0.2,Running,1";
                // With failover on and this server Running as id 1, the pair keeps the listed
                // order and RemoteIP becomes the first address.
                Assert.Equal(("127.0.0.1", "127.0.0.2"), RedundancyHelper.SetRemoteIPBasedOnRedundancy());
                Assert.Equal("127.0.0.1", Program.RemoteIP);

                HelpersServer.RedundancyInfo = "true,127.0.0.1,127.0.0.2,StandBy,2";
                // As StandBy with id 2, the pair is swapped and RemoteIP becomes 127.0.0.2.
                Assert.Equal(("127.0.0.2", "127.0.0.1"), RedundancyHelper.SetRemoteIPBasedOnRedundancy());
                Assert.Equal("127.0.0.2", Program.RemoteIP);

                // Without failover the address stays as set.
                HelpersServer.RedundancyInfo = "false,127.0.0.1,127.0.0.2,Running,1";
                // With failover off, both items of the pair are the RemoteIP left by the call
                // before, 127.0.0.2.
                Assert.Equal(("127.0.0.2", "127.0.0.2"), RedundancyHelper.SetRemoteIPBasedOnRedundancy());
            }
            finally
            {
                // RemoteIP is static and shared with the other tests, so it is put back.
                Program.RemoteIP = "127.0.0.1";
                await server.StopAsync();
                Directory.Delete(installPath, true);
            }
        }

        // The alarms server of the test: it refuses the first call, then answers; it keeps the host
        // each call was addressed to.
        private class AlarmsServer : Alarms.AlarmsBase
        {
            /// <summary>
            /// Interlocked keeps the count right if calls arrive on different threads. The field is
            /// static, so the test resets it first.
            /// </summary>
            public static int Calls;
            public static string LastHost;

            public override Task<GetAlarmConfigurationReply> GetAlarmConfiguration(GetAlarmConfigurationRequest request, ServerCallContext context)
            {
                // context.Host is the host and port the client addressed, kept to show which host
                // the retrying client used.
                LastHost = context.Host;
                if (System.Threading.Interlocked.Increment(ref Calls) == 1)
                    throw new RpcException(new Status(StatusCode.Unavailable, "restarting"));
                return Task.FromResult(new GetAlarmConfigurationReply { Fields = 3 });
            }
        }

        [Fact]
        public async Task AnAlarmsClientBuiltForAHostStaysOnItAfterAFailedCall()
        {
            string installPath = Path.Combine(Path.GetTempPath(), "ClientsTests-" + Guid.NewGuid().ToString("N"));
            WebApplication server = await StartServer<AlarmsServer>(installPath);
            try
            {
                AlarmsServer.Calls = 0;
                var alarms = new AlarmServiceClients("127.0.0.1");

                // The refused first call yields 0 instead of an exception. The second call on the
                // same client object gets the 3 the server sends.
                Assert.Equal(0, alarms.GetAlarmConfiguration("Tank1"));
                Assert.Equal(3, alarms.GetAlarmConfiguration("Tank1"));
                Assert.Equal("127.0.0.1:" + SmartViewPorts.GrpcServerPort, AlarmsServer.LastHost);
            }
            finally
            {
                await server.StopAsync();
                Directory.Delete(installPath, true);
            }
        }

        [Fact]
        public void EqualChangedItemsWithTypeAreOneKeyInAHashSet()
        {
            // The two items are separate objects with equal Key, Value and Type, so the set keeps
            // one only if equality and hashing go by those values.
            var items = new HashSet<ChangedItemWithType>
            {
                new ChangedItemWithType { Key = "Tank1", Value = "42.5", Type = 3 },
                new ChangedItemWithType { Key = "Tank1", Value = "42.5", Type = 3 },
            };

            Assert.Single(items);
            // A third new object is found, so its hash code and Equals agree with the stored item.
            Assert.Contains(new ChangedItemWithType { Key = "Tank1", Value = "42.5", Type = 3 }, items);
        }
    }
}
