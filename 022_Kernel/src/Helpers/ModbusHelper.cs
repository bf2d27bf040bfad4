namespace Kernel.Helpers
{
    /// <summary>
    /// Modbus names of the driver addresses. DriverModbusURI stores an area's name and reads back its
    /// position; the order is the one the driver editor's conversion of old position-coded addresses
    /// gives (002 DriverDocument.BuildModbusItems: 0 CoilStatus, 1 InputStatus, 2 InputRegister,
    /// 3 HoldingRegister), the names the Modbus drivers read (050, 051).
    /// </summary>
    public static class ModbusHelper
    {
        public enum IOTypes
        {
            CoilStatus,
            InputStatus,
            InputRegister,
            HoldingRegister
        }
    }
}
