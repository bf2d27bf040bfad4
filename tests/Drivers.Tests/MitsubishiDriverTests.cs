/*
 * Tests the Mitsubishi driver, loaded through LoadedDriver, against an in-process MC 3E server on
 * loopback. The tests cover connecting, writing and reading D registers, the error reported for a
 * closed port, and writing a short string. The server holds a D word array that tests set and
 * inspect directly, and it answers one request frame at a time on a single accepted connection.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Drivers.Tests
{
    public class MitsubishiDriverTests
    {
        /// <summary>
        /// A PLC on 127.0.0.1 answering MC protocol 3E binary batch reads and writes in word units
        /// (commands 0401 and 1401) on the D area.
        /// </summary>
        private sealed class McTestServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which the constructor reads back into Port
            /// after Start.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// An address plus count past 1000 words throws inside Answer, which ends the server
            /// loop.
            /// </summary>
            public ushort[] D { get; } = new ushort[1000];
            public int Port { get; }

            public McTestServer()
            {
                listener.Start();
                Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                // Only one client is accepted, and requests are answered in order until the stream
                // or listener fails; the catch swallows that failure so the task ends quietly.
                Task.Run(async () =>
                {
                    try
                    {
                        using TcpClient client = await listener.AcceptTcpClientAsync();
                        NetworkStream stream = client.GetStream();
                        while (true)
                        {
                            // Bytes 7 and 8 of the 9-byte header give the body length, low byte
                            // first; for example 0x0C, 0x00 means a 12-byte body follows.
                            byte[] header = new byte[9];
                            stream.ReadExactly(header, 0, 9);
                            byte[] body = new byte[header[7] | (header[8] << 8)];
                            stream.ReadExactly(body, 0, body.Length);
                            stream.Write(Answer(body));
                        }
                    }
                    catch (Exception) { } // stopped
                });
            }

            private byte[] Answer(byte[] body)
            {
                // Only these body offsets are read: the command at 2 and 3, the three-byte address
                // at 6 to 8, the device code at 9, the word count at 10 and 11, and written words
                // from 12 on.
                int command = body[2] | (body[3] << 8);
                int address = body[6] | (body[7] << 8) | (body[8] << 16);
                int count = body[10] | (body[11] << 8);
                var data = new List<byte>();
                // Any device code other than 0xA8 gets this nonzero end code and no data, and
                // nothing is read or written.
                int endCode = body[9] == 0xA8 ? 0 : 0xC056; // only the D area exists
                if (endCode == 0 && command == 0x0401)
                    for (int i = 0; i < count; i++)
                        data.AddRange(BitConverter.GetBytes(D[address + i]));
                else if (endCode == 0 && command == 0x1401)
                    for (int i = 0; i < count; i++)
                        D[address + i] = BitConverter.ToUInt16(body, 12 + i * 2);
                // The length field counts the data plus the two end-code bytes; a two-word read
                // gives 4 data bytes and a length of 6.
                var answer = new List<byte> { 0xD0, 0x00, 0x00, 0xFF, 0xFF, 0x03, 0x00, (byte)(data.Count + 2), (byte)((data.Count + 2) >> 8), (byte)endCode, (byte)(endCode >> 8) };
                answer.AddRange(data);
                return answer.ToArray();
            }

            public void Dispose() => listener.Stop();
        }

        [Fact]
        public void WritesAndReadsDataRegistersOverMc3E()
        {
            using var plc = new McTestServer();
            var driver = LoadedDriver.Load("TordaLinMitsubishi", "Mitsubishi");
            var config = driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", plc.Port.ToString()), ("Type", "TCP/IP"), ("Frame", "MC3E"));
            Assert.Equal(0, driver.Call("Connect", config));
            Assert.Equal(true, driver.Call("IsConnected"));

            // Signed -3 is stored as 0xFFFD, and the bit item at 102.4 sets bit 4 of D102, giving
            // 0x0010.
            var words = driver.Create("DorvaRex.DriverItem", ("Io", "D"), ("Address", "100"), ("Type", "Signed Word"), ("Length", "2"));
            LoadedDriver.Set(words, "Values", new List<object> { "-3", "1200" });
            var bit = driver.Create("DorvaRex.DriverItem", ("Io", "D"), ("Address", "102.4"), ("Type", "Bit"), ("Length", "1"));
            LoadedDriver.Set(bit, "Values", new List<object> { true });
            Assert.Equal(0, driver.Call("Write", config, driver.Items("Write", words, bit)));
            // The range 100..103 covers D100, D101 and D102.
            Assert.Equal(new ushort[] { 0xFFFD, 1200, 0x0010 }, plc.D[100..103]);
            Assert.Equal(0, LoadedDriver.Get(words, "Status"));
            Assert.Equal(0, LoadedDriver.Get(bit, "Status"));

            plc.D[200] = 0x0000;
            // 1.5f is 0x3FC00000, so D200 holds the low word and D201 the high word.
            plc.D[201] = 0x3FC0; // 1.5f, low word first
            var real = driver.Create("DorvaRex.DriverItem", ("Io", "D"), ("Address", "200"), ("Type", "Float"), ("Length", "1"));
            var readBit = driver.Create("DorvaRex.DriverItem", ("Io", "D"), ("Address", "102.4"), ("Type", "Unsigned Word"), ("Length", "1"));
            // The server rejects this item's request, so only this item gets status 3, while Read
            // as a whole still returns 0.
            var noArea = driver.Create("DorvaRex.DriverItem", ("Io", "DX"), ("Address", "0"), ("Type", "Float"), ("Length", "1"));
            Assert.Equal(0, driver.Call("Read", config, driver.Items("Read", real, readBit, noArea)));

            Assert.Equal(new List<object> { 1.5f }, LoadedDriver.Get(real, "Values"));
            Assert.Equal(0, LoadedDriver.Get(real, "Status"));
            Assert.Equal(new List<object> { true }, LoadedDriver.Get(readBit, "Values"));
            Assert.Equal(3, LoadedDriver.Get(noArea, "Status"));
            // Each of the three items raises its own read-finished event, including the one that
            // failed.
            Assert.Equal(3, driver.ReadFinished.Count);
        }

        [Fact]
        public void ConnectToAClosedPortReportsTheDriversError()
        {
            // The listener is started and stopped only to obtain a port that nothing listens on.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var driver = LoadedDriver.Load("TordaLinMitsubishi", "Mitsubishi");
            var config = driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", port.ToString()), ("Type", "TCP/IP"), ("Frame", "MC3E"));
            object result = driver.Call("Connect", config);

            // The driver reports code 10, and GetErrorInfo turns that code into its text.
            Assert.Equal(10, result);
            Assert.Equal("Could not connect", driver.Call("GetErrorInfo", result));
            Assert.Equal(false, driver.Call("IsConnected"));
        }

        [Fact]
        public void TextShorterThanTheItemLengthIsWrittenWhole()
        {
            using var plc = new McTestServer();
            var driver = LoadedDriver.Load("TordaLinMitsubishi", "Mitsubishi");
            var config = driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", plc.Port.ToString()), ("Type", "TCP/IP"), ("Frame", "MC3E"));
            Assert.Equal(0, driver.Call("Connect", config));

            // The string is shorter than the item's length of 4, and the test expects its words to
            // be written anyway.
            var text = driver.Create("DorvaRex.DriverItem", ("Io", "D"), ("Address", "300"), ("Type", "String"), ("Length", "4"));
            LoadedDriver.Set(text, "Values", new List<object> { "AB" });
            Assert.Equal(0, driver.Call("Write", config, driver.Items("Write", text)));

            Assert.Single(driver.WriteFinished);
            Assert.Equal(0, LoadedDriver.Get(text, "Status"));
            // 'A' is 0x41 and 'B' is 0x42, which packs into D300 as 0x4241.
            Assert.Equal((ushort)0x4241, plc.D[300]); // "AB", first character in the low byte
        }
    }
}
