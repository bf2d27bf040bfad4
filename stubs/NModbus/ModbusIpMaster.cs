// Stand-in for NModbus's Modbus TCP master (see ModbusFactory.cs): builds the request PDUs of
// function codes 1, 2, 3, 4, 15 and 16 and decodes their answers.
using System;
using System.IO;

namespace NModbus
{
    internal class ModbusIpMaster : IModbusMaster
    {
        private readonly ModbusIpTransport transport;

        public ModbusIpMaster(ModbusIpTransport transport)
        {
            this.transport = transport;
        }

        public IModbusTransport Transport
        {
            get { return transport; }
        }

        public bool[] ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadBits(1, slaveAddress, startAddress, numberOfPoints);
        }

        public bool[] ReadInputs(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadBits(2, slaveAddress, startAddress, numberOfPoints);
        }

        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegisters(3, slaveAddress, startAddress, numberOfPoints);
        }

        public ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegisters(4, slaveAddress, startAddress, numberOfPoints);
        }

        public void WriteMultipleCoils(byte slaveAddress, ushort startAddress, bool[] data)
        {
            int byteCount = (data.Length + 7) / 8;
            byte[] pdu = new byte[6 + byteCount];
            SetHeader(pdu, 15, startAddress, (ushort)data.Length);
            pdu[5] = (byte)byteCount;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i])
                    pdu[6 + i / 8] |= (byte)(1 << (i % 8));
            }
            transport.Request(slaveAddress, pdu);
        }

        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            byte[] pdu = new byte[6 + data.Length * 2];
            SetHeader(pdu, 16, startAddress, (ushort)data.Length);
            pdu[5] = (byte)(data.Length * 2);
            for (int i = 0; i < data.Length; i++)
            {
                pdu[6 + i * 2] = (byte)(data[i] >> 8);
                pdu[7 + i * 2] = (byte)data[i];
            }
            transport.Request(slaveAddress, pdu);
        }

        private bool[] ReadBits(byte function, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            byte[] pdu = new byte[5];
            SetHeader(pdu, function, startAddress, numberOfPoints);
            byte[] answer = transport.Request(slaveAddress, pdu);
            if (answer.Length < 2 + (numberOfPoints + 7) / 8)
                throw new IOException("Modbus TCP: short answer");
            bool[] result = new bool[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
                result[i] = (answer[2 + i / 8] & (1 << (i % 8))) != 0;
            return result;
        }

        private ushort[] ReadRegisters(byte function, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            byte[] pdu = new byte[5];
            SetHeader(pdu, function, startAddress, numberOfPoints);
            byte[] answer = transport.Request(slaveAddress, pdu);
            if (answer.Length < 2 + numberOfPoints * 2)
                throw new IOException("Modbus TCP: short answer");
            ushort[] result = new ushort[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
                result[i] = (ushort)((answer[2 + i * 2] << 8) | answer[3 + i * 2]);
            return result;
        }

        private static void SetHeader(byte[] pdu, byte function, ushort startAddress, ushort count)
        {
            pdu[0] = function;
            pdu[1] = (byte)(startAddress >> 8);
            pdu[2] = (byte)startAddress;
            pdu[3] = (byte)(count >> 8);
            pdu[4] = (byte)count;
        }

        public void Dispose()
        {
            transport.Dispose();
        }
    }
}
