/*
 * Builds and starts an ASP.NET Core host whose Kestrel server accepts gRPC calls over TLS on a
 * fixed port, with clients required to present a certificate. Main registers the logger service,
 * builds the host from CreateHostBuilder, and keeps it in the static host field. StopServer reads
 * that field to stop the same host later.
 */
using ConfigSuite.ProjectSettings;
using Grpc.Core;
using Kernel.Helpers;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Extensions.Hosting;
using ProtoBuf;
using System;
using System.IO;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
namespace GrpcService
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // Lets Kestrel offer HTTP/2 over TLS on Windows 8.1, which gRPC needs.
            AppContext.SetSwitch("Microsoft.AspNetCore.Server.Kestrel.EnableWindows81Http2", true);
            // The queue of runtime messages the studio's output pane reads (getMessages).
            Services.LoggerService.Register();
            // The host is stored before it starts, so StopServer can find it.
            Program.host = Program.CreateHostBuilder(args).Build();
            Program.host.RunAsync(default(CancellationToken));
        }

        public static void StopServer()
        {
            IHost currentHost = Program.host;
            // Until Main has built the host, the field is null and stopping does nothing.
            if (currentHost == null)
            {
                return;
            }
            currentHost.StopAsync(default(CancellationToken));
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            return Host.CreateDefaultBuilder(args).ConfigureWebHostDefaults(delegate (IWebHostBuilder webBuilder)
            {
                webBuilder.UseStartup<Startup>();
                webBuilder.UseUrls(new string[]
                {
                    (ProjectSettingsHandler.IsHttps ? "https://localhost:" : "http://localhost:") + ProjectSettingsHandler.WebPort.ToString()
                });
                webBuilder.UseKestrel(delegate (KestrelServerOptions opts)
                {
                    // The certificate file sits in the install path's certs folder.
                    string path = Paths.AppendInstallPath("certs" + Path.DirectorySeparatorChar.ToString() + "SmartViewGrpcServer.pfx");
                    // Listens on every local interface at the configured gRPC port.
                    opts.Listen(IPAddress.Any, ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort, delegate (ListenOptions listenOptions)
                    {
                        listenOptions.Protocols = HttpProtocols.Http1AndHttp2;
                        HttpsConnectionAdapterOptions httpsConnectionAdapterOptions = new HttpsConnectionAdapterOptions();
                        httpsConnectionAdapterOptions.ServerCertificate = new X509Certificate2(path, "CERTIFICATE_PASSWORD_PLACEHOLDER");
                        // A client without a certificate fails the TLS handshake, and
                        // GrpcCertificateHelper.ValidationClientCertificate decides which
                        // presented certificates are accepted.
                        httpsConnectionAdapterOptions.ClientCertificateMode = ClientCertificateMode.RequireCertificate;
                        // Only TLS 1.2 is negotiated.
                        httpsConnectionAdapterOptions.SslProtocols = SslProtocols.Tls12;
                        httpsConnectionAdapterOptions.ClientCertificateValidation = new Func<X509Certificate2, X509Chain, System.Net.Security.SslPolicyErrors, bool>(GrpcCertificateHelper.ValidationClientCertificate);
                        HttpsConnectionAdapterOptions options = httpsConnectionAdapterOptions;
                        listenOptions.UseHttps(options);
                    });
                });
            });
        }

        /// <summary>
        /// Written only by Main and read by StopServer.
        /// </summary>
        private static IHost host;
    }
}
