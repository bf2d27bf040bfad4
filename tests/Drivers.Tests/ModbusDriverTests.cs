/*
 * Runs the Modbus driver, loaded through LoadedDriver, against an in-process ModbusTestServer.
 * Each test checks what lands in the server's register and coil arrays after Write, and what comes
 * back into items after Read. A test makes its own server in a using block and connects through
 * Connect. It then builds items with Create and Set, passes them to Write or Read as the list
 * Items builds, and reads results back with Get and the WriteFinished and ReadFinished
 * collections. Item addresses are one-based while the server arrays are zero-based, so item
 * address N is array index N-1.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Drivers.Tests
{
    public class ModbusDriverTests
    {
        /// <summary>
        /// Loads the driver and points a configuration at the test server's port, with slave 1 and
        /// a 3000 timeout, then requires Connect to return 0 and IsConnected to be true. The
        /// configuration is returned too because every Read and Write call takes it again.
        /// </summary>
        private static (LoadedDriver driver, object config) Connect(ModbusTestServer server)
        {
            var driver = LoadedDriver.Load("TordaLinModbus", "Modbus");
            var config = driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", server.Port.ToString()), ("SlaveId", "1"), ("Timeout", "3000"));
            Assert.Equal(0, driver.Call("Connect", config));
            Assert.Equal(true, driver.Call("IsConnected"));
            return (driver, config);
        }

        [Fact]
        public void WritesAndReadsBackHoldingRegisters()
        {
            using var server = new ModbusTestServer();
            var (driver, config) = Connect(server);

            // Two signed words from address 11: -5 is written as 65536 - 5 = 65531, which is
            // 0xFFFB, and 7 stays 7.
            var word = driver.Create("DorvaRex.DriverItem", ("Io", "HoldingRegister"), ("Address", "11"), ("Type", "Word Signed"), ("Length", "2"));
            LoadedDriver.Set(word, "Values", new List<object> { "-5", "7" });
            // One Float value, yet it fills two registers, 20 and 21 on the wire, as the assertion
            // below shows.
            var real = driver.Create("DorvaRex.DriverItem", ("Io", "HoldingRegister"), ("Address", "21"), ("Type", "Float"), ("Length", "1"));
            LoadedDriver.Set(real, "Values", new List<object> { "1.5" });
            Assert.Equal(0, driver.Call("Write", config, driver.Items("Write", word, real)));
            // One finished entry per item, not per register.
            Assert.Equal(2, driver.WriteFinished.Count);

            // Address 11 is register 10 on the wire; the float is 0x3FC0 0x0000, high word first.
            Assert.Equal(new ushort[] { 0xFFFB, 7 }, server.HoldingRegisters[10..12]);
            Assert.Equal(new ushort[] { 0x3FC0, 0 }, server.HoldingRegisters[20..22]);

            // 0x0105 has bits 0, 2 and 8 set, so the bit item at 31.2 (register 30, bit 2) must
            // read as set.
            server.HoldingRegisters[30] = 0x0105;
            var readWord = driver.Create("DorvaRex.DriverItem", ("Io", "HoldingRegister"), ("Address", "11"), ("Type", "Word Signed"), ("Length", "2"));
            var readReal = driver.Create("DorvaRex.DriverItem", ("Io", "HoldingRegister"), ("Address", "21"), ("Type", "Float"), ("Length", "1"));
            var readBit = driver.Create("DorvaRex.DriverItem", ("Io", "HoldingRegister"), ("Address", "31.2"), ("Type", "bit"), ("Length", "1"));
            // Address 0 has no register under the one-based scheme; it is mixed among good items
            // so that only it fails.
            var badAddress = driver.Create("DorvaRex.DriverItem", ("Io", "HoldingRegister"), ("Address", "0"), ("Type", "Word Signed"), ("Length", "1"));
            // The items go in a different order than they were made, and each still gets its own
            // values.
            Assert.Equal(0, driver.Call("Read", config, driver.Items("Read", readBit, readReal, badAddress, readWord)));

            Assert.Equal(new List<object> { (short)-5, (short)7 }, LoadedDriver.Get(readWord, "Values"));
            Assert.Equal(new List<object> { 1.5f }, LoadedDriver.Get(readReal, "Values"));
            // A bit read from a register comes back as the string "1", while the coil read below
            // returns booleans.
            Assert.Equal(new List<object> { "1" }, LoadedDriver.Get(readBit, "Values"));
            Assert.Equal(0, LoadedDriver.Get(readWord, "Status"));
            // The bad item gets status 3 while the Read call itself returned 0, and the driver has
            // error text for that code.
            Assert.Equal(3, LoadedDriver.Get(badAddress, "Status"));
            Assert.NotNull(driver.Call("GetErrorInfo", 3));
            // Every item, the failed one included, is reported in ReadFinished.
            Assert.Equal(4, driver.ReadFinished.Count);
        }

        [Fact]
        public void WritesAndReadsBackCoils()
        {
            using var server = new ModbusTestServer();
            var (driver, config) = Connect(server);

            var coils = driver.Create("DorvaRex.DriverItem", ("Io", "CoilStatus"), ("Address", "5"), ("Type", "bit"), ("Length", "3"));
            // "1", "0" and "true" are all accepted as coil values given as text.
            LoadedDriver.Set(coils, "Values", new List<object> { "1", "0", "true" });
            Assert.Equal(0, driver.Call("Write", config, driver.Items("Write", coils)));
            // Coil address 5 is index 4, so three coils cover indexes 4 to 6.
            Assert.Equal(new[] { true, false, true }, server.Coils[4..7]);

            // Index 5 is changed on the server only, so the read must return the server's state
            // rather than what was written.
            server.Coils[5] = true;
            var read = driver.Create("DorvaRex.DriverItem", ("Io", "CoilStatus"), ("Address", "5"), ("Type", "bit"), ("Length", "3"));
            Assert.Equal(0, driver.Call("Read", config, driver.Items("Read", read)));
            Assert.Equal(new List<object> { true, true, true }, LoadedDriver.Get(read, "Values"));
        }

        [Fact]
        public void ConnectToAClosedPortReportsTheDriversError()
        {
            // Port 0 makes the system pick a free port; stopping the listener at once leaves
            // nothing listening there, so Connect must fail.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var driver = LoadedDriver.Load("TordaLinModbus", "Modbus");
            var config = driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", port.ToString()));
            object result = driver.Call("Connect", config);

            // Connect returns code 1, and GetErrorInfo maps that same code to its text.
            Assert.Equal(1, result);
            Assert.Equal("Could not connect", driver.Call("GetErrorInfo", result));

            // Items read while not connected are finished with the not-connected status.
            var item = driver.Create("DorvaRex.DriverItem", ("Io", "HoldingRegister"), ("Address", "1"), ("Type", "Word Signed"), ("Length", "1"));
            // Read returns 2 as its own result, and the item carries the same code.
            Assert.Equal(2, driver.Call("Read", config, driver.Items("Read", item)));
            Assert.Equal(2, LoadedDriver.Get(item, "Status"));
            // The item is still reported finished, exactly once, though nothing was sent.
            Assert.Single(driver.ReadFinished);
        }

        [Fact]
        public void WritesAnOddLengthStringHighByteFirst()
        {
            using var server = new ModbusTestServer();
            var (driver, config) = Connect(server);

            // The two registers written below match Length 2, and "ABC" fills three of their four
            // bytes.
            var text = driver.Create("DorvaRex.DriverItem", ("Io", "HoldingRegister"), ("Address", "41"), ("Type", "String"), ("Length", "2"));
            LoadedDriver.Set(text, "Values", new List<object> { "ABC" });
            Assert.Equal(0, driver.Call("Write", config, driver.Items("Write", text)));

            // "ABC" is 0x4142 then 0x4300: the last character takes the high byte as the others do.
            Assert.Equal(new ushort[] { 0x4142, 0x4300 }, server.HoldingRegisters[40..42]);
        }
    }
}
