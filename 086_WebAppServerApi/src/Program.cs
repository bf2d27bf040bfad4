using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Hosting;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace WebAppServerApi
{
    /// <summary>
    /// The runtime's web API host, written from its callers: the runtime starts it on its own thread
    /// (004 App.ServersAndSplash.cs WebApiServerThread: Main) and stops it when it closes (App.ShutdownSystemTags.cs: StopServer), in the
    /// shape of the gRPC server's Program (033). Kestrel listens on the project's web port, over HTTPS when the
    /// project asks for it, with the runtime's server certificate from the install folder.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            Program.host = Program.CreateHostBuilder(args).Build();
            // Not awaited, as 033's: Main returns once the host has started.
            Program.host.RunAsync(default(CancellationToken));
        }

        /// <summary>
        /// Does nothing if Main has not built the host yet; the stop is begun but not awaited.
        /// </summary>
        public static void StopServer()
        {
            IHost currentHost = Program.host;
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
                webBuilder.UseKestrel(delegate (KestrelServerOptions opts)
                {
                    opts.Listen(IPAddress.Any, ProjectSettingsHandler.WebPort, delegate (ListenOptions listenOptions)
                    {
                        if (ProjectSettingsHandler.IsHttps)
                        {
                            string path = Paths.AppendInstallPath("certs" + Path.DirectorySeparatorChar.ToString() + "SmartViewGrpcServer.pfx");
                            listenOptions.UseHttps(new X509Certificate2(path, "CERTIFICATE_PASSWORD_PLACEHOLDER"));
                        }
                    });
                });
            });
        }

        private static IHost host;
    }
}
