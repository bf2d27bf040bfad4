// Stand-in for LibUA's transport: the OPC UA TCP messages (HEL, ACK, ERR, OPN, MSG, CLO) of a secure
// channel with SecurityPolicy None, as the Client and the Server's Master send and receive them.
using System;
using System.IO;
using System.Text;

namespace LibUA.Core
{
    internal sealed class UaMessage
    {
        public string Type;
        public uint RequestId;
        public uint ChannelId;
        public byte[] Payload;
    }

    internal sealed class SecureChannel
    {
        private readonly Stream stream;
        private readonly object sendLock = new object();
        private uint sequenceNumber;

        public SecureChannel(Stream stream)
        {
            this.stream = stream;
        }

        public uint ChannelId { get; set; }

        public uint TokenId { get; set; } = 1;

        public int MaxMessageSize { get; set; } = 16 * 1024 * 1024;

        public void SendRaw(string type, byte[] body)
        {
            byte[] frame = new byte[8 + body.Length];
            Encoding.ASCII.GetBytes(type + "F", 0, 4, frame, 0);
            BitConverter.GetBytes((uint)frame.Length).CopyTo(frame, 4);
            body.CopyTo(frame, 8);
            lock (sendLock)
            {
                stream.Write(frame, 0, frame.Length);
                stream.Flush();
            }
        }

        public void SendHello(string endpointUrl, int bufferSize)
        {
            Encoder e = new Encoder();
            e.UInt32(0);
            e.UInt32((uint)bufferSize);
            e.UInt32((uint)bufferSize);
            e.UInt32((uint)MaxMessageSize);
            e.UInt32(0);
            e.String(endpointUrl);
            SendRaw("HEL", e.ToArray());
        }

        public void SendAcknowledge(int bufferSize)
        {
            Encoder e = new Encoder();
            e.UInt32(0);
            e.UInt32((uint)bufferSize);
            e.UInt32((uint)bufferSize);
            e.UInt32((uint)MaxMessageSize);
            e.UInt32(0);
            SendRaw("ACK", e.ToArray());
        }

        public void SendError(StatusCode code, string reason)
        {
            Encoder e = new Encoder();
            e.UInt32((uint)code);
            e.String(reason);
            SendRaw("ERR", e.ToArray());
        }

        /// <summary>Sends a service message: OPN (asymmetric header), MSG or CLO (symmetric header).</summary>
        public void Send(string type, uint requestId, byte[] payload)
        {
            Encoder e = new Encoder();
            e.UInt32(ChannelId);
            if (type == "OPN")
            {
                // The OPN header always names SecurityPolicy None and sends no certificate or
                // thumbprint, so nothing is signed or encrypted. LibUA's channel also supports
                // signing and encryption policies such as Basic256Sha256.
                e.String(Types.SLSecurityPolicyUriNone);
                e.ByteString(null);
                e.ByteString(null);
            }
            else
            {
                e.UInt32(TokenId);
            }
            lock (sendLock)
            {
                e.UInt32(++sequenceNumber);
                e.UInt32(requestId);
                e.Raw(payload);
                SendRaw(type, e.ToArray());
            }
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    throw new EndOfStreamException("Connection closed");
                read += n;
            }
            return buffer;
        }

        /// <summary>Reads the next whole message, joining the chunks of a MSG.</summary>
        public UaMessage Receive()
        {
            MemoryStream joined = null;
            while (true)
            {
                byte[] header = ReadExactly(8);
                string type = Encoding.ASCII.GetString(header, 0, 3);
                char chunk = (char)header[3];
                uint size = BitConverter.ToUInt32(header, 4);
                if (size < 8 || size > MaxMessageSize)
                    throw new InvalidDataException("Message size " + size);
                byte[] body = ReadExactly((int)size - 8);
                if (type == "HEL" || type == "ACK" || type == "ERR")
                    return new UaMessage { Type = type, Payload = body };

                Decoder d = new Decoder(body);
                uint channelId = d.UInt32();
                int headerLength = 4;
                if (type == "OPN")
                {
                    string policy = d.String();
                    byte[] cert = d.ByteString();
                    byte[] thumb = d.ByteString();
                    headerLength += 4 + (policy == null ? 0 : Encoding.UTF8.GetByteCount(policy)) + 4 + (cert?.Length ?? 0) + 4 + (thumb?.Length ?? 0);
                    // Any policy other than None ends the receive with an exception here, so a
                    // peer that asks for a secured channel can't connect to this stub. LibUA
                    // negotiates such policies instead.
                    if (policy != Types.SLSecurityPolicyUriNone)
                        throw new NotSupportedException("Security policy " + policy);
                }
                else
                {
                    d.UInt32();
                    headerLength += 4;
                }
                d.UInt32();
                uint requestId = d.UInt32();
                headerLength += 8;
                if (chunk == 'A')
                    throw new InvalidDataException("Message aborted by the sender");
                joined = joined ?? new MemoryStream();
                joined.Write(body, headerLength, body.Length - headerLength);
                if (chunk == 'F')
                    return new UaMessage { Type = type, RequestId = requestId, ChannelId = channelId, Payload = joined.ToArray() };
            }
        }
    }
}
