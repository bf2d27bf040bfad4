// Stand-in for the McProtocol library's TCP and UDP links (MelsecProtocol.Mitsubishi.McProtocolTcp,
// McProtocolUdp).
using System;
using System.IO;
using System.Net.Sockets;

namespace MelsecProtocol.Mitsubishi
{
    /// <summary>
    /// MC protocol over TCP; an answer is read until its length field is complete.
    /// </summary>
    public class McProtocolTcp : Plc
    {
        private readonly string host;
        private readonly int port;
        private readonly McFrame frame;
        private TcpClient client;

        public McProtocolTcp(string iHostName, int iPortNumber, McFrame frame) : base(frame)
        {
            host = iHostName;
            port = iPortNumber;
            this.frame = frame;
        }

        public override void Open()
        {
            client = new TcpClient(host, port);
            client.ReceiveTimeout = 5000;
            client.SendTimeout = 5000;
        }

        public override void Close()
        {
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
        }

        protected override byte[] Exchange(byte[] request)
        {
            if (client == null)
                throw new InvalidOperationException("MC protocol: not open");
            NetworkStream stream = client.GetStream();
            try
            {
                stream.Write(request, 0, request.Length);
                if (frame == McFrame.MC1E)
                {
                    // 1E answers carry no length: sub header, end code, then the words of a read.
                    byte[] head = ReadExactly(stream, 2);
                    int words = request[0] == 0x01 && head[1] == 0 ? (request[10] == 0 ? 256 : request[10]) : 0;
                    return Concat(head, ReadExactly(stream, words * 2));
                }
                int headLength = frame == McFrame.MC4E ? 13 : 9;
                byte[] header = ReadExactly(stream, headLength);
                int length = header[headLength - 2] | (header[headLength - 1] << 8);
                return Concat(header, ReadExactly(stream, length));
            }
            catch (IOException e) when (e.InnerException is SocketException se && se.SocketErrorCode == SocketError.TimedOut)
            {
                throw new TimeoutException("MC protocol: no answer in time", e);
            }
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            stream.ReadExactly(buffer, 0, count);
            return buffer;
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            byte[] result = new byte[a.Length + b.Length];
            Array.Copy(a, result, a.Length);
            Array.Copy(b, 0, result, a.Length, b.Length);
            return result;
        }
    }

    /// <summary>
    /// MC protocol over UDP: one datagram each way.
    /// </summary>
    public class McProtocolUdp : Plc
    {
        private readonly string host;
        private readonly int port;
        private UdpClient client;

        public McProtocolUdp(string iHostName, int iPortNumber, McFrame frame) : base(frame)
        {
            host = iHostName;
            port = iPortNumber;
        }

        public override void Open()
        {
            client = new UdpClient();
            client.Client.ReceiveTimeout = 5000;
            client.Connect(host, port);
        }

        public override void Close()
        {
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
        }

        protected override byte[] Exchange(byte[] request)
        {
            if (client == null)
                throw new InvalidOperationException("MC protocol: not open");
            client.Send(request, request.Length);
            try
            {
                System.Net.IPEndPoint from = null;
                return client.Receive(ref from);
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
            {
                throw new TimeoutException("MC protocol: no answer in time", e);
            }
        }
    }
}
