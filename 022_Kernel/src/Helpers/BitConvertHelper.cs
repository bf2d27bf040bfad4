namespace Kernel.Helpers
{
    /// <summary>
    /// Data types of a Modbus address. DriverModbusURI stores a type's name and reads back its
    /// position; the order is the one the driver editor's conversion of old position-coded addresses
    /// gives (002 DriverDocument.BuildModbusItems: 0 bit, 1 Word, 2 DWord, 3 String, 4 Float).
    /// </summary>
    public static class BitConvertHelper
    {
        public enum DataType
        {
            bit,
            Word,
            DWord,
            String,
            Float
        }
    }
}
