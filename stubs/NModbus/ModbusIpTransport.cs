// Stand-in for NModbus's Modbus TCP transport (see ModbusFactory.cs): MBAP framing on a TcpClient.
using System;
using System.IO;
using System.Net.Sockets;

namespace NModbus
{
    internal class ModbusIpTransport : IModbusTransport
    {
        private readonly TcpClient client;
        private ushort transactionId;

        public ModbusIpTransport(TcpClient client)
        {
            this.client = client ?? throw new ArgumentNullException(nameof(client));
        }

        public int ReadTimeout
        {
            get { return client.ReceiveTimeout; }
            set { client.ReceiveTimeout = value; }
        }

        public int WriteTimeout
        {
            get { return client.SendTimeout; }
            set { client.SendTimeout = value; }
        }

        public int Retries { get; set; }

        /// <summary>
        /// Sends one PDU to the unit and returns the PDU of its answer; an exception response
        /// throws SlaveException, a receive timeout TimeoutException.
        /// </summary>
        public byte[] Request(byte unitId, byte[] pdu)
        {
            int attempt = 0;
            while (true)
            {
                try
                {
                    return RequestOnce(unitId, pdu);
                }
                catch (TimeoutException)
                {
                    if (attempt++ >= Retries)
                        throw;
                }
            }
        }

        private byte[] RequestOnce(byte unitId, byte[] pdu)
        {
            NetworkStream stream = client.GetStream();
            ushort tid = ++transactionId;
            byte[] frame = new byte[7 + pdu.Length];
            frame[0] = (byte)(tid >> 8);
            frame[1] = (byte)tid;
            // protocol id 0 = Modbus
            frame[4] = (byte)((pdu.Length + 1) >> 8);
            frame[5] = (byte)(pdu.Length + 1);
            frame[6] = unitId;
            Array.Copy(pdu, 0, frame, 7, pdu.Length);
            stream.Write(frame, 0, frame.Length);

            while (true)
            {
                byte[] header = ReadExactly(stream, 7);
                int length = (header[4] << 8) | header[5];
                if (length < 2)
                    throw new IOException("Modbus TCP: invalid length in response header");
                byte[] answer = ReadExactly(stream, length - 1);
                ushort rtid = (ushort)((header[0] << 8) | header[1]);
                // An answer to an older request (after a timeout) is skipped.
                if (rtid != tid)
                    continue;
                if ((answer[0] & 0x80) != 0)
                    throw new SlaveException((byte)(answer[0] & 0x7F), answer.Length > 1 ? answer[1] : (byte)0);
                if (answer[0] != pdu[0])
                    throw new IOException("Modbus TCP: response to another function code");
                return answer;
            }
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            try
            {
                while (read < count)
                {
                    int n = stream.Read(buffer, read, count - read);
                    if (n == 0)
                        throw new IOException("Modbus TCP: connection closed by the slave");
                    read += n;
                }
            }
            catch (IOException e) when (e.InnerException is SocketException se && se.SocketErrorCode == SocketError.TimedOut)
            {
                throw new TimeoutException("Modbus TCP: no response in time", e);
            }
            return buffer;
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
