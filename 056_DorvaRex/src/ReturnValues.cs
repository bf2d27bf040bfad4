namespace DorvaRex
{
    /// <summary>
    /// Result codes of the SNMP driver, returned by its methods and put in an item's Status.
    /// </summary>
    public enum ReturnValues
    {
        Ok = 0,
        InvalidDriverItem = 1,
        InvalidIpAddress = 2,
        InvalidPort = 3,
        InternalError = 4,
        DisconnectFailed = 5,
        UnitNotConnected = 6,
        InvalidTrapType = 7,
        InvalidSnmpOID = 8,
        OperationFailed = 9,
        WriteFailed = 10,
        SendFailed = 11
    }
}
