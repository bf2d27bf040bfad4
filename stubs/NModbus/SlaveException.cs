// Stand-in for NModbus's SlaveException (see ModbusFactory.cs).
using System;

namespace NModbus
{
    /// <summary>
    /// The slave answered with a Modbus exception response.
    /// </summary>
    public class SlaveException : Exception
    {
        public SlaveException(byte functionCode, byte slaveExceptionCode)
            : base(string.Format("Modbus exception response: function {0}, exception code {1}", functionCode, slaveExceptionCode))
        {
            FunctionCode = functionCode;
            SlaveExceptionCode = slaveExceptionCode;
        }

        public byte FunctionCode { get; }

        public byte SlaveExceptionCode { get; }
    }
}
