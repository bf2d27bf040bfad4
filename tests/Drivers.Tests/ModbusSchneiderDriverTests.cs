/*
 * Runs the Modbus-Schneider driver against the same in-process Modbus test server. The tests check
 * that Schneider-style addresses such as %MW10 and type names such as INT and DINT end up in the
 * server's holding registers. Items carry no Io field, so the memory area and register come from
 * the address text alone. Each test connects with the configuration the Modbus tests use, writes,
 * checks the raw registers, then reads back and checks values and per-item status codes.
 */
using System.Collections.Generic;
using Xunit;

namespace Drivers.Tests
{
    public class ModbusSchneiderDriverTests
    {
        [Fact]
        public void WritesAndReadsMemoryWordsThroughTheModbusDriver()
        {
            using var server = new ModbusTestServer();
            // Loaded under the Schneider assembly and driver names rather than the plain Modbus
            // ones.
            var driver = LoadedDriver.Load("TordaLinModbus-Schneider", "Modbus-Schneider");
            var config = driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", server.Port.ToString()), ("SlaveId", "1"), ("Timeout", "3000"));
            Assert.Equal(0, driver.Call("Connect", config));
            Assert.Equal(true, driver.Call("IsConnected"));

            // -2 is 65536 - 2 = 65534, or 0xFFFE; 300 fits in a register as is.
            var words = driver.Create("DorvaRex.DriverItem", ("Address", "%MW10"), ("Type", "INT"), ("Length", "2"));
            LoadedDriver.Set(words, "Values", new List<object> { "-2", "300" });
            Assert.Equal(0, driver.Call("Write", config, driver.Items("Write", words)));
            // %MW10 is holding register 10, 9 on the wire.
            Assert.Equal(new ushort[] { 0xFFFE, 300 }, server.HoldingRegisters[9..11]);
            // Take removes the first finished item, which must be this very object.
            Assert.Same(words, driver.WriteFinished.Take());
            Assert.Equal(0, LoadedDriver.Get(words, "Status"));

            // Only register 9 changes, so one INT read at %MW10 must see 42 rather than the -2
            // written earlier.
            server.HoldingRegisters[9] = 42;
            var read = driver.Create("DorvaRex.DriverItem", ("Address", "%MW10"), ("Type", "INT"), ("Length", "1"));
            // %IW3 is not a memory word address; it is refused for this item alone with status
            // 102.
            var notMemory = driver.Create("DorvaRex.DriverItem", ("Address", "%IW3"), ("Type", "INT"), ("Length", "1"));
            // TIME is refused as a type, with status 103.
            var badType = driver.Create("DorvaRex.DriverItem", ("Address", "%MW12"), ("Type", "TIME"), ("Length", "1"));
            // One good item and two bad ones in a single call: the call returns 0 and each item
            // gets its own status.
            Assert.Equal(0, driver.Call("Read", config, driver.Items("Read", read, notMemory, badType)));

            Assert.Equal(new List<object> { (short)42 }, LoadedDriver.Get(read, "Values"));
            Assert.Equal(0, LoadedDriver.Get(read, "Status"));
            Assert.Equal(102, LoadedDriver.Get(notMemory, "Status"));
            Assert.Equal(103, LoadedDriver.Get(badType, "Status"));
            Assert.Equal("Type not supported", driver.Call("GetErrorInfo", 103));
            // Codes of its own come first; the others are the Modbus driver's.
            Assert.Equal("Could not connect", driver.Call("GetErrorInfo", 1));
        }

        [Fact]
        public void ADoubleIntegerTakesTwoMemoryWords()
        {
            using var server = new ModbusTestServer();
            // Same connection setup as the test above, against a fresh server.
            var driver = LoadedDriver.Load("TordaLinModbus-Schneider", "Modbus-Schneider");
            var config = driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", server.Port.ToString()), ("SlaveId", "1"), ("Timeout", "3000"));
            Assert.Equal(0, driver.Call("Connect", config));

            // A DINT is 32 bits: 100000 goes to %MW20 and %MW21, high word first.
            var written = driver.Create("DorvaRex.DriverItem", ("Address", "%MW20"), ("Type", "DINT"), ("Length", "1"));
            LoadedDriver.Set(written, "Values", new List<object> { "100000" });
            Assert.Equal(0, driver.Call("Write", config, driver.Items("Write", written)));
            // 100000 is 0x186A0: the high word is 0x0001 and the low word 0x86A0 (34464), and 1 *
            // 65536 + 34464 = 100000.
            Assert.Equal(new ushort[] { 1, 0x86A0 }, server.HoldingRegisters[19..21]);

            var read = driver.Create("DorvaRex.DriverItem", ("Address", "%MW20"), ("Type", "DINT"), ("Length", "1"));
            Assert.Equal(0, driver.Call("Read", config, driver.Items("Read", read)));
            // A DINT comes back as a boxed int, not a short.
            Assert.Equal(new List<object> { 100000 }, LoadedDriver.Get(read, "Values"));
        }
    }
}
