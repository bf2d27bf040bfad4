using Kernel.Helpers;
using Xunit;

namespace Kernel.Tests
{
    // The driver addresses store names and the editors read back positions; the old position-coded
    // addresses are turned into names by the driver editor (002 DriverDocument), so a name it writes
    // must read back as the position it came from.
    public class DriverAddressTests
    {
        [Fact]
        public void ConvertedAddressesReadBackTheirPositions()
        {
            // BuildModbusItems: parts "5","3","1","x" give "¨HoldingRegister¨5¨Word¨x".
            var modbus = new DriverModbusURI("Driver\tCh1\t¨HoldingRegister¨5¨Word¨x");
            Assert.Equal((3, 1, "5"), (modbus.IOIndex, modbus.TypeIndex, modbus.Address));

            // BuildSnmpItem: version "2", type "9", trap "4".
            var snmp = new DriverSnmpURI("Driver\tCh1\t¨v3¨1.3.6.1¨COUNTER64¨AUTHFAIL¨x");
            Assert.Equal(("2", "9", "4"), (snmp.Version, snmp.Type, snmp.TypeTrap));

            // BuildObjectReferenceKey: object type "22" is Pulse_Converter; its property is parsed
            // by name into that type's property list.
            var bacnet = new DriverBacnetURI("Driver\tCh1\t¨Pulse_Converter¨PC1¨Count¨1");
            Assert.Equal(22, bacnet.ObjectIndex);
            Assert.Equal((int)eDriverBacnetPulseConverterProperties.Count, bacnet.PropertyIndex);
        }

        [Fact]
        public void OnlyStableServerStatusesGiveARedundancyState()
        {
            var state = RedundancyHelper.StatusOfRedundancy.Waiting;
            Assert.True(RedundancyHelper.TryGetStableRedundancyStatus(RedundancyHelper.StatusOfServer.Running, ref state));
            Assert.Equal(RedundancyHelper.StatusOfRedundancy.Active, state);
            Assert.True(RedundancyHelper.TryGetStableRedundancyStatus(RedundancyHelper.StatusOfServer.NotAvailable, ref state));
            Assert.Equal(RedundancyHelper.StatusOfRedundancy.Stopped, state);
            Assert.False(RedundancyHelper.TryGetStableRedundancyStatus(RedundancyHelper.StatusOfServer.Switching, ref state));
            Assert.Equal(RedundancyHelper.StatusOfRedundancy.Stopped, state);
        }

        [Fact]
        public void AddressFieldsSetByPositionReadBackTheSame()
        {
            // The driver editor sets the positions it shows.
            var modbus = new DriverModbusURI("Driver\tCh1\t¨CoilStatus¨5¨bit¨1");
            modbus.IOIndex = 3;
            modbus.TypeIndex = 4;
            Assert.Equal((3, 4), (modbus.IOIndex, modbus.TypeIndex));

            // A saved SNMP address comes back through the index texts its getters give.
            var saved = new DriverSnmpURI("Driver\tCh1\t¨v3¨1.3.6.1¨COUNTER64¨AUTHFAIL¨x");
            var loaded = new DriverSnmpURI("Driver\tCh1\t¨v1¨1.3.6.1¨¨¨x");
            loaded.Version = saved.Version;
            loaded.Type = saved.Type;
            loaded.TypeTrap = saved.TypeTrap;
            Assert.Equal(("2", "9", "4"), (loaded.Version, loaded.Type, loaded.TypeTrap));
        }

        [Fact]
        public void ACloneOfADriverAddressIsTheSameAddress()
        {
            // A dynamic vector's clone copies its address (DynamicVector.Clone).
            var modbus = new DriverModbusURI("Driver\tCh1\t¨HoldingRegister¨5¨Word¨x");

            var copy = Assert.IsType<DriverModbusURI>(modbus.Clone());
            Assert.Equal(modbus.Uri, copy.Uri);
            Assert.Equal((3, 1, "5"), (copy.IOIndex, copy.TypeIndex, copy.Address));
        }

        [Fact]
        public void DisablingAnHdaAddressIsAnnouncedUnderItsPropertyName()
        {
            var hda = new HdaURI("OPC_HDA\tServer1\tTank1-0");
            var changed = new System.Collections.Generic.List<string>();
            hda.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            hda.IsEnabled = false;

            Assert.False(hda.IsEnabled);
            Assert.Contains(nameof(HdaURI.IsEnabled), changed);
        }
    }
}
