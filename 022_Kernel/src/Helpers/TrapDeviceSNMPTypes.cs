namespace Kernel.Helpers
{
    /// <summary>
    /// Trap types of an SNMP driver address. DriverSnmpURI stores the name and reads back its
    /// position; the order is the one the driver editor's conversion of old position-coded addresses
    /// gives (002 DriverDocument.BuildSnmpItem: 0 COLDSTART, 1 WARMSTART, 2 LINKDOWN, 3 LINKUP,
    /// 4 AUTHFAIL).
    /// </summary>
    public enum TrapDeviceSNMPTypes
    {
        COLDSTART,
        WARMSTART,
        LINKDOWN,
        LINKUP,
        AUTHFAIL
    }
}
