/*
 * Starts the gRPC host whose services Startup registers, with Kestrel listening on a single
 * configured endpoint. The content root is the executable's folder, so appsettings.json is found
 * there whatever the working directory is. The Kestrel callback reads the "RemoteToolsService"
 * section and also sets IsDebugContext, so that flag holds the configured value only once Kestrel
 * has been configured. With a certificate, the endpoint demands TLS 1.2 and a client certificate
 * checked by GrpcCertificateHelper; without one, it serves cleartext HTTP/2 only.
 */
using ConfigSuite.Configuration;
using Kernel.Helpers;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using System;
using System.IO;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace RemoteToolsService
{
    /// <summary>
    /// Host of the remote tools services. The address, the port and the server certificate come
    /// from the "RemoteToolsService" section of appsettings.json (or the command line,
    /// --RemoteToolsService:Port=9004); the port defaults to SmartViewPorts.RemoteToolsPort.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Handed on to the runtimes this service starts (IsDebugContext=true on the command line).
        /// </summary>
        public static bool IsDebugContext { get; set; }

        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            return Host.CreateDefaultBuilder(args)
                .UseContentRoot(AppContext.BaseDirectory)
                .ConfigureWebHostDefaults(delegate (IWebHostBuilder webBuilder)
                {
                    webBuilder.UseStartup<Startup>();
                    webBuilder.ConfigureKestrel(delegate (WebHostBuilderContext context, KestrelServerOptions opts)
                    {
                        // A missing key reads as false.
                        IsDebugContext = context.Configuration.GetValue<bool>("IsDebugContext");

                        IConfigurationSection settings = context.Configuration.GetSection("RemoteToolsService");
                        IPAddress address = IPAddress.Parse(settings["Address"] ?? IPAddress.Loopback.ToString());
                        // GetValue falls back to the default port when Port is absent.
                        int port = settings.GetValue("Port", SmartViewPorts.RemoteToolsPort);
                        string certificate = settings["Certificate"];

                        opts.Listen(address, port, delegate (ListenOptions listenOptions)
                        {
                            // Without a certificate the service speaks HTTP/2 in clear text.
                            if (string.IsNullOrEmpty(certificate))
                            {
                                // gRPC needs HTTP/2, and without TLS there is no protocol
                                // negotiation, so the endpoint is fixed to HTTP/2 and clients must
                                // speak it from the start.
                                listenOptions.Protocols = HttpProtocols.Http2;
                                return;
                            }

                            // A relative path is resolved against the executable's folder. For
                            // example, "certs\server.pfx" becomes BaseDirectory\certs\server.pfx.
                            string path = Path.IsPathRooted(certificate) ? certificate : Path.Combine(AppContext.BaseDirectory, certificate);
                            listenOptions.Protocols = HttpProtocols.Http1AndHttp2;
                            HttpsConnectionAdapterOptions httpsOptions = new HttpsConnectionAdapterOptions();
                            // Loads the PKCS#12 file with the optional CertificatePassword. A
                            // missing file or a wrong password makes this throw while the endpoint
                            // is being set up.
                            httpsOptions.ServerCertificate = X509CertificateLoader.LoadPkcs12FromFile(path, settings["CertificatePassword"]);
                            // A client that presents no certificate is refused during the TLS
                            // handshake.
                            httpsOptions.ClientCertificateMode = ClientCertificateMode.RequireCertificate;
                            httpsOptions.SslProtocols = SslProtocols.Tls12;
                            // The helper's answer decides whether the client's certificate is
                            // accepted, given the chain and the policy errors found.
                            httpsOptions.ClientCertificateValidation = new Func<X509Certificate2, X509Chain, System.Net.Security.SslPolicyErrors, bool>(GrpcCertificateHelper.ValidationRemoteToolsClientCertificate);
                            listenOptions.UseHttps(httpsOptions);
                        });
                    });
                });
        }
    }
}
