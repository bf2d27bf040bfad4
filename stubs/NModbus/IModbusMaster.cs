// Stand-in for NModbus's IModbusMaster and IModbusTransport (see ModbusFactory.cs).
using System;

namespace NModbus
{
    /// <summary>
    /// Reads and writes coils, discrete inputs and registers of one slave; addresses are 0-based.
    /// </summary>
    public interface IModbusMaster : IDisposable
    {
        IModbusTransport Transport { get; }

        bool[] ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints);

        bool[] ReadInputs(byte slaveAddress, ushort startAddress, ushort numberOfPoints);

        ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints);

        ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints);

        void WriteMultipleCoils(byte slaveAddress, ushort startAddress, bool[] data);

        void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data);
    }

    /// <summary>
    /// The link under a master: timeouts in milliseconds and the number of retries of a request.
    /// </summary>
    public interface IModbusTransport : IDisposable
    {
        int ReadTimeout { get; set; }

        int WriteTimeout { get; set; }

        int Retries { get; set; }
    }
}
