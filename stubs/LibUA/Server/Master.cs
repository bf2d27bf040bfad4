// Stand-in for LibUA's Server.Master: the OPC UA server over TCP (SecurityPolicy None). It accepts clients on
// its port, opens their secure channels and sessions, and answers GetEndpoints, Read, Write, Browse,
// BrowseNext and the subscription services through its Application; monitored items are sampled at their
// subscription's publishing interval and their changes sent in publish responses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LibUA.Core;

namespace LibUA.Server
{
    public class Master
    {
        private readonly Application app;
        private readonly int port;
        private readonly int timeoutSeconds;
        private readonly int backlog;
        private readonly int maxClients;
        private readonly ILogger logger;
        private readonly int maxMessageSize;
        private readonly List<ServerConnection> connections = new List<ServerConnection>();
        private TcpListener listener;
        private Thread acceptThread;
        private int nextChannelId;
        private volatile bool running;

        /// <param name="app">The address space and handlers.</param>
        /// <param name="port">The TCP port to listen on.</param>
        /// <param name="timeout">Seconds a client may stay silent before its connection is closed.</param>
        /// <param name="backlog">Pending connections the listener keeps.</param>
        /// <param name="maxClients">Clients served at once.</param>
        /// <param name="logger">Where the server logs.</param>
        /// <param name="maxMessageSize">Largest message accepted, in bytes.</param>
        public Master(Application app, int port, int timeout, int backlog, int maxClients, ILogger logger, int maxMessageSize)
        {
            this.app = app;
            this.port = port;
            timeoutSeconds = timeout;
            this.backlog = backlog;
            this.maxClients = maxClients;
            this.logger = logger;
            this.maxMessageSize = maxMessageSize;
        }

        internal Application App => app;

        internal ILogger Logger => logger;

        internal int TimeoutSeconds => timeoutSeconds;

        internal int MaxMessageSize => maxMessageSize;

        internal string EndpointUrl => "opc.tcp://" + Dns.GetHostName() + ":" + port;

        internal uint NewChannelId() => (uint)Interlocked.Increment(ref nextChannelId);

        /// <summary>Starts listening; false when the port can't be opened.</summary>
        public bool Start()
        {
            try
            {
                listener = new TcpListener(IPAddress.Any, port);
                listener.Start(backlog);
            }
            catch (SocketException e)
            {
                Log(LogLevel.Error, "Cannot listen on port " + port + ": " + e.Message);
                listener = null;
                return false;
            }
            running = true;
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "LibUA server " + port };
            acceptThread.Start();
            Log(LogLevel.Info, "Listening on port " + port);
            return true;
        }

        public void Stop()
        {
            running = false;
            listener?.Stop();
            lock (connections)
            {
                foreach (ServerConnection connection in connections.ToList())
                    connection.Close();
                connections.Clear();
            }
            acceptThread?.Join(2000);
            Log(LogLevel.Info, "Stopped");
        }

        internal void Log(LogLevel level, string message)
        {
            if (logger != null && logger.HasLevel(level))
                logger.Log(level, message);
        }

        internal void Remove(ServerConnection connection)
        {
            lock (connections)
                connections.Remove(connection);
        }

        private void AcceptLoop()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    break;
                }
                lock (connections)
                {
                    if (connections.Count >= maxClients)
                    {
                        Log(LogLevel.Warn, "Refused " + client.Client.RemoteEndPoint + ": too many clients");
                        client.Close();
                        continue;
                    }
                    ServerConnection connection = new ServerConnection(this, client);
                    connections.Add(connection);
                    connection.Start();
                }
            }
        }
    }
}
