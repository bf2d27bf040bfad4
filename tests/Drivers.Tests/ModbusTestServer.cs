/*
 * Runs a minimal Modbus TCP slave inside the test process. The constructor binds a free loopback
 * port and starts an accept loop. Each client gets its own task that handles one request frame at
 * a time, and Answer applies each request to the shared Coils and HoldingRegisters arrays under a
 * lock. Tests read and set those arrays directly, to check what the driver wrote or to stage what
 * it should read. Dispose stops the listener, which makes the pending accept throw and ends the
 * loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Drivers.Tests
{
    /// <summary>
    /// A Modbus TCP slave on 127.0.0.1 for the Modbus driver tests: function codes 1, 3, 15 and 16
    /// on 1000 coils and 1000 holding registers (0-based, as on the wire).
    /// </summary>
    public sealed class ModbusTestServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port, which is read back into Port once the
        /// listener has started.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public ushort[] HoldingRegisters { get; } = new ushort[1000];
        public bool[] Coils { get; } = new bool[1000];
        public int Port { get; }

        public ModbusTestServer()
        {
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The loop is started and not awaited; it runs until Dispose stops the listener.
            Task.Run(AcceptLoop);
        }

        private async Task AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client));
                }
            }
            catch (Exception) { } // stopped
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    while (true)
                    {
                        byte[] header = ReadExactly(stream, 7);
                        // Bytes 4-5 of the MBAP header count the unit id plus the PDU, so the PDU
                        // is one byte shorter. A read of 2 registers has a length field of 6 and a
                        // 5-byte PDU.
                        byte[] pdu = ReadExactly(stream, ((header[4] << 8) | header[5]) - 1);
                        byte[] answer = Answer(pdu);
                        byte[] frame = new byte[7 + answer.Length];
                        // The reply keeps the transaction id, protocol id and unit id, and its
                        // length is the answer plus one. An FC3 answer for 2 registers is 6 bytes,
                        // so the length field is 7.
                        Array.Copy(header, frame, 4);
                        frame[4] = (byte)((answer.Length + 1) >> 8);
                        frame[5] = (byte)(answer.Length + 1);
                        frame[6] = header[6];
                        Array.Copy(answer, 0, frame, 7, answer.Length);
                        stream.Write(frame, 0, frame.Length);
                    }
                }
                catch (Exception) { } // client gone
            }
        }

        private byte[] Answer(byte[] pdu)
        {
            // Every request is read as a big-endian start and count in bytes 1-4. A shorter PDU,
            // or a range past 1000, throws, and the catch in Serve then closes that connection.
            int start = (pdu[1] << 8) | pdu[2];
            int count = (pdu[3] << 8) | pdu[4];
            lock (this)
            {
                switch (pdu[0])
                {
                    case 1:
                        {
                            // Coils are packed eight per byte, with the lowest address in bit 0,
                            // so 3 coils need (3 + 7) / 8 = 1 data byte.
                            byte[] answer = new byte[2 + (count + 7) / 8];
                            answer[0] = 1;
                            answer[1] = (byte)((count + 7) / 8);
                            for (int i = 0; i < count; i++)
                                if (Coils[start + i])
                                    answer[2 + i / 8] |= (byte)(1 << (i % 8));
                            return answer;
                        }
                    case 3:
                        {
                            byte[] answer = new byte[2 + count * 2];
                            answer[0] = 3;
                            answer[1] = (byte)(count * 2);
                            for (int i = 0; i < count; i++)
                            {
                                answer[2 + i * 2] = (byte)(HoldingRegisters[start + i] >> 8);
                                answer[3 + i * 2] = (byte)HoldingRegisters[start + i];
                            }
                            return answer;
                        }
                    case 15:
                        // Write requests carry a byte count at index 5, so their data starts at
                        // index 6. The reply echoes the function, start and count.
                        for (int i = 0; i < count; i++)
                            Coils[start + i] = (pdu[6 + i / 8] & (1 << (i % 8))) != 0;
                        return pdu[..5];
                    case 16:
                        for (int i = 0; i < count; i++)
                            HoldingRegisters[start + i] = (ushort)((pdu[6 + i * 2] << 8) | pdu[7 + i * 2]);
                        return pdu[..5];
                    default:
                        return new byte[] { (byte)(pdu[0] | 0x80), 1 }; // illegal function
                }
            }
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            stream.ReadExactly(buffer, 0, count);
            return buffer;
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
