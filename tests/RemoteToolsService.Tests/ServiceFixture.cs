using System;
using System.Net;
using System.Net.Sockets;
using Grpc.Net.Client;
using Microsoft.Extensions.Hosting;

namespace RemoteToolsService.Tests
{
    /// <summary>
    /// Starts the service through its Program and Startup on 127.0.0.1, on a free port, and opens
    /// one channel to it for the tests of a class.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        private readonly IHost host;

        public GrpcChannel Channel { get; }

        public ServiceFixture()
        {
            int port = FreePort();
            host = Program.CreateHostBuilder(new[] { "--RemoteToolsService:Address=127.0.0.1", "--RemoteToolsService:Port=" + port }).Build();
            host.Start();
            Channel = GrpcChannel.ForAddress("http://127.0.0.1:" + port);
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            Channel.Dispose();
            host.StopAsync().Wait();
            host.Dispose();
        }
    }
}
