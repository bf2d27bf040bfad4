/*
 * Runs the TxRx driver over TCP against local listeners. One test pairs it with an echo peer and
 * checks that a single Read call runs Tx and Rx items in Order. Two more check connecting to a
 * closed port and connecting again while already connected. Tx items send their values and Rx
 * items read the given number of bytes. String(x Bytes) values are hyphen-separated hex bytes and
 * String(ASCII) values are plain text; results come back in each item's Values and Status and in
 * ReadFinished.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Drivers.Tests
{
    public class TxRxDriverTests
    {
        [Fact]
        public async Task SendsThenReceivesTheSequenceOverTcp()
        {
            // Port 0 gives a free port; the listener stays open so the echo task can accept the
            // driver.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Echoes every byte back, so each Rx line reads what the Tx line before it sent.
            Task echo = Task.Run(() =>
            {
                using TcpClient peer = listener.AcceptTcpClient();
                NetworkStream stream = peer.GetStream();
                byte[] buffer = new byte[64];
                int n;
                // Read returns 0 once the driver closes its end, which ends the loop and the task.
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    stream.Write(buffer, 0, n);
            });

            var driver = LoadedDriver.Load("TordaLinTxRx", "TxRx");
            var config = driver.Create("DorvaRex.Configuration", ("Type", "TCP/IP"), ("Ip", "127.0.0.1"), ("Port", port.ToString()), ("Timeout", "3000"));
            Assert.Equal(0, driver.Call("Connect", config));
            Assert.Equal(true, driver.Call("IsConnected"));

            // Given out of order: the driver runs them by Order.
            var rxAscii = driver.Create("DorvaRex.DriverItem", ("Order", "4"), ("Tx_Rx", "Rx(Receive)"), ("Type", "String(ASCII)"), ("Length", "2"));
            // Three bytes, 0x0A, 0x1B and 0x2C, given as hex text.
            var txHex = driver.Create("DorvaRex.DriverItem", ("Order", "1"), ("Tx_Rx", "Tx(Send)"), ("Type", "String(x Bytes)"), ("Length", "3"));
            LoadedDriver.Set(txHex, "Values", new List<object> { "0A-1B-2C" });
            // Reads three bytes back and shows them in the same hex form.
            var rxHex = driver.Create("DorvaRex.DriverItem", ("Order", "2"), ("Tx_Rx", "Rx(Receive)"), ("Type", "String(x Bytes)"), ("Length", "3"));
            var txAscii = driver.Create("DorvaRex.DriverItem", ("Order", "3"), ("Tx_Rx", "Tx(Send)"), ("Type", "String(ASCII)"), ("Length", "2"));
            LoadedDriver.Set(txAscii, "Values", new List<object> { "OK" });

            // One Read call carries both Tx and Rx items, and the driver runs all four in Order 1
            // to 4.
            Assert.Equal(0, driver.Call("Read", config, driver.Items("Read", rxAscii, txHex, rxHex, txAscii)));

            Assert.Equal(new List<object> { "0A-1B-2C" }, LoadedDriver.Get(rxHex, "Values"));
            Assert.Equal(new List<object> { "OK" }, LoadedDriver.Get(rxAscii, "Values"));
            // All four items are finished, the Tx items included.
            Assert.Equal(4, driver.ReadFinished.Count);
            foreach (object item in new[] { txHex, rxHex, txAscii, rxAscii })
                Assert.Equal(0, LoadedDriver.Get(item, "Status"));

            // Disconnect closes the socket, which ends the echo loop; WaitAsync makes the test
            // fail after 5 seconds rather than hang if it does not end.
            Assert.Equal(0, driver.Call("Disconnect"));
            Assert.Equal(false, driver.Call("IsConnected"));
            listener.Stop();
            await echo.WaitAsync(TimeSpan.FromSeconds(5));
        }

        [Fact]
        public void ConnectToAClosedPortReportsTheDriversError()
        {
            // The port is released before Connect, so nothing answers on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var driver = LoadedDriver.Load("TordaLinTxRx", "TxRx");
            var config = driver.Create("DorvaRex.Configuration", ("Type", "TCP/IP"), ("Ip", "127.0.0.1"), ("Port", port.ToString()));
            object result = driver.Call("Connect", config);

            Assert.Equal(1, result);
            Assert.Equal("Could not connect", driver.Call("GetErrorInfo", result));
            Assert.Equal(false, driver.Call("IsConnected"));
        }

        [Fact]
        public void ConnectToAnotherPortWhileConnectedOpensTheNewPort()
        {
            var first = new TcpListener(IPAddress.Loopback, 0);
            var second = new TcpListener(IPAddress.Loopback, 0);
            first.Start();
            second.Start();
            try
            {
                var driver = LoadedDriver.Load("TordaLinTxRx", "TxRx");
                var config = driver.Create("DorvaRex.Configuration", ("Type", "TCP/IP"), ("Ip", "127.0.0.1"), ("Port", ((IPEndPoint)first.LocalEndpoint).Port.ToString()));
                Assert.Equal(0, driver.Call("Connect", config));
                // A second Connect with the same configuration still returns 0.
                Assert.Equal(0, driver.Call("Connect", config));
                using TcpClient peer = first.AcceptTcpClient();
                Assert.False(first.Pending()); // the same address keeps its one connection

                var moved = driver.Create("DorvaRex.Configuration", ("Type", "TCP/IP"), ("Ip", "127.0.0.1"), ("Port", ((IPEndPoint)second.LocalEndpoint).Port.ToString()));
                Assert.Equal(0, driver.Call("Connect", moved));
                // A connection is now waiting on the second listener, so the new port was opened.
                Assert.True(second.Pending());
                Assert.Equal(0, driver.Call("Disconnect"));
            }
            finally
            {
                // Stopped in finally so both ports are released even when an assertion fails.
                first.Stop();
                second.Stop();
            }
        }
    }
}
