using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using VXLEngine;

namespace Kernel.Tools
{
    /// <summary>The log of the TCP/IP client suite (VXLEngine.PhiLog).</summary>
    public delegate void PhiTCPIPLogCallback(string sLog);

    /// <summary>
    /// The TCP/IP client of the VXL links: one connection a VXL server (VXLServer), over which an
    /// item is read and written one line a request, its answer one line:
    /// "READ\t&lt;item&gt;" answered by the value, "WRITE\t&lt;item&gt;\t&lt;value&gt;" answered by
    /// "OK"; a request the server refuses is answered by "ERR\t&lt;reason&gt;". The suite is started
    /// once by the engine (InitializeSuite, with its log) and ended with it (Uninitialize, which
    /// closes the connections still open).
    /// </summary>
    public class PhiTCPIPClientHandler
    {
        public const int Ok = 0;
        public const int ErrorNotConnected = -1;
        public const int ErrorRefused = -2;

        private static PhiTCPIPLogCallback log;
        private static readonly List<PhiTCPIPClientHandler> open = new List<PhiTCPIPClientHandler>();

        private readonly string host;
        private readonly int port;
        private readonly object sync = new object();
        private TcpClient tcp;
        private StreamReader reader;
        private StreamWriter writer;

        public PhiTCPIPClientHandler(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public static int InitializeSuite(PhiTCPIPLogCallback callback)
        {
            log = callback;
            return Ok;
        }

        public static void Uninitialize()
        {
            List<PhiTCPIPClientHandler> clients;
            lock (open)
                clients = new List<PhiTCPIPClientHandler>(open);
            foreach (PhiTCPIPClientHandler client in clients)
                client.Disconnect();
            log = null;
        }

        public bool Connected
        {
            get
            {
                lock (sync)
                    return tcp != null && tcp.Connected;
            }
        }

        /// <summary>Opens the connection; false, logged, when the server can't be reached.</summary>
        public bool Connect()
        {
            lock (sync)
            {
                Close();
                try
                {
                    tcp = new TcpClient();
                    tcp.Connect(host, port);
                    NetworkStream stream = tcp.GetStream();
                    reader = new StreamReader(stream, Encoding.UTF8);
                    writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                }
                catch (Exception e) when (e is SocketException || e is IOException)
                {
                    Close();
                    Log(host + ":" + port + ": " + e.Message);
                    return false;
                }
            }
            lock (open)
                open.Add(this);
            return true;
        }

        public void Disconnect()
        {
            lock (sync)
                Close();
            lock (open)
                open.Remove(this);
        }

        /// <summary>Reads the item's value from the server.</summary>
        public int Read(ref CBodyTCPIP body, out string value)
        {
            return Request("READ\t" + body.m_pszItem, out value);
        }

        /// <summary>Writes the value to the server's item.</summary>
        public int Write(ref CBodyTCPIP body, string value)
        {
            return Request("WRITE\t" + body.m_pszItem + "\t" + value, out _);
        }

        private int Request(string request, out string answer)
        {
            answer = null;
            lock (sync)
            {
                if (tcp == null || !tcp.Connected)
                    return ErrorNotConnected;
                try
                {
                    writer.WriteLine(request);
                    answer = reader.ReadLine();
                }
                catch (IOException e)
                {
                    Close();
                    Log(host + ":" + port + ": " + e.Message);
                    return ErrorNotConnected;
                }
            }
            if (answer == null)
            {
                Disconnect();
                return ErrorNotConnected;
            }
            if (answer.StartsWith("ERR"))
            {
                Log(host + ":" + port + ": " + request + ": " + answer);
                return ErrorRefused;
            }
            return Ok;
        }

        private void Close()
        {
            tcp?.Close();
            tcp = null;
            reader = null;
            writer = null;
        }

        private static void Log(string message)
        {
            log?.Invoke(message);
        }
    }
}
