using Xunit;

namespace Drivers.Tests
{
    public class SiemensTiaDriverTests
    {
        [Fact]
        public void ConnectWithoutPlcReportsDriverError()
        {
            // Nothing listens on 127.0.0.1's ISO-on-TCP port, so the AGLink connection fails and
            // the driver steps back down to a closed device.
            var driver = LoadedDriver.Load("TordaLinSiemens-TIA", "Siemens-TIA");
            var config = driver.Create("DorvaRex.Configuration", ("IP", "127.0.0.1"), ("Timeout", "2"), ("GetSymbols", "PLC"));

            object result = driver.Call("Connect", config);

            Assert.Equal(6, result);
            Assert.Equal("Could not connect to the PLC or load its symbols", driver.Call("GetErrorInfo", result));
            Assert.Equal(false, driver.Call("IsConnected"));
            Assert.Contains(driver.Logs, l => l.message == "Error Driver Siemens-TIA: The PLC does not answer");
        }
    }
}
