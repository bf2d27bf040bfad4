using Xunit;

namespace Drivers.Tests
{
    public class S7CommPlusDriverTests
    {
        [Fact]
        public void ConnectWithoutPlcReportsDriverError()
        {
            // Nothing listens on 127.0.0.1's ISO-on-TCP port, so the session cannot be set up.
            var driver = LoadedDriver.Load("TordaLinSiemens-TIA-TLS", "Siemens-TIA-TLS");
            var config = driver.Create("DorvaRex.Configuration", ("IP", "127.0.0.1"), ("Timeout", "2000"));

            object result = driver.Call("Connect", config);

            Assert.Equal(6, result);
            Assert.Equal("The PLC refused the connection or its lists could not be read", driver.Call("GetErrorInfo", result));
            Assert.Equal(false, driver.Call("IsConnected"));

            // Without a session a write is refused and no item is reported.
            var item = driver.Create("DorvaRex.DriverItem", ("Address", "Blocks.DB1.Speed"));
            Assert.Equal(3, driver.Call("Write", config, driver.Items("Write", item)));
            Assert.Empty(driver.WriteFinished);
        }
    }
}
