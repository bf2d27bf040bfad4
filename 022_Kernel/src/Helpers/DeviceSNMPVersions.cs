namespace Kernel.Helpers
{
    /// <summary>
    /// SNMP versions of a driver address. DriverSnmpURI stores the name and reads back its position;
    /// the order is the one the driver editor's conversion of old position-coded addresses gives
    /// (002 DriverDocument.BuildSnmpItem: 0 v1, 1 v2, 2 v3), the names the SNMP driver reads (056).
    /// </summary>
    public enum DeviceSNMPVersions
    {
        v1,
        v2,
        v3
    }
}
