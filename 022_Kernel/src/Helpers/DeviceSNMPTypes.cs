namespace Kernel.Helpers
{
    /// <summary>
    /// Value types of an SNMP driver address. DriverSnmpURI stores the name and reads back its
    /// position; the order is the one the driver editor's conversion of old position-coded addresses
    /// gives (002 DriverDocument.BuildSnmpItem: 0 INT, 1 OCTETSTRING ... 10 UINT).
    /// </summary>
    public enum DeviceSNMPTypes
    {
        INT,
        OCTETSTRING,
        OCTETSTRINGHEX,
        OID,
        IPADDRESS,
        COUNTER32,
        GAUGE,
        TIMETICKS,
        OPAQUE,
        COUNTER64,
        UINT
    }
}
