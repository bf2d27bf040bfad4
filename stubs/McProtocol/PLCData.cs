// Stand-in for the McProtocol library's PLCData and PLCData<T> (MelsecProtocol): a block of
// device words read from or written to the PLC set in PLCData.PLC.
using System;
using MelsecProtocol.Mitsubishi;

namespace MelsecProtocol
{
    public abstract class PLCData
    {
        /// <summary>
        /// The PLC every block talks to.
        /// </summary>
        public static Plc PLC { get; set; }
    }

    /// <summary>
    /// length elements of T from address on; bool stands for whole words of bits (16 a word),
    /// char for two characters a word. bytes holds the data, low byte first.
    /// </summary>
    public class PLCData<T> : PLCData
    {
        private readonly PlcDeviceType deviceType;
        private readonly int address;
        private readonly int length;

        public byte[] bytes;

        public PLCData(PlcDeviceType deviceType, int address, int length)
        {
            this.deviceType = deviceType;
            this.address = address;
            this.length = length;
            bytes = new byte[length * ElementSize];
        }

        private static int ElementSize
        {
            get
            {
                Type t = typeof(T);
                if (t == typeof(int) || t == typeof(uint) || t == typeof(float))
                    return 4;
                // bool and char blocks count words; short and ushort are words.
                return 2;
            }
        }

        public T this[int index]
        {
            get
            {
                object value;
                int offset = index * ElementSize;
                if (typeof(T) == typeof(int)) value = BitConverter.ToInt32(bytes, offset);
                else if (typeof(T) == typeof(uint)) value = BitConverter.ToUInt32(bytes, offset);
                else if (typeof(T) == typeof(float)) value = BitConverter.ToSingle(bytes, offset);
                else if (typeof(T) == typeof(short)) value = BitConverter.ToInt16(bytes, offset);
                else if (typeof(T) == typeof(ushort)) value = BitConverter.ToUInt16(bytes, offset);
                else throw new NotSupportedException("PLCData: no element access for " + typeof(T).Name);
                return (T)value;
            }
            set
            {
                byte[] data;
                object v = value;
                if (v is int i) data = BitConverter.GetBytes(i);
                else if (v is uint u) data = BitConverter.GetBytes(u);
                else if (v is float f) data = BitConverter.GetBytes(f);
                else if (v is short s) data = BitConverter.GetBytes(s);
                else if (v is ushort us) data = BitConverter.GetBytes(us);
                else throw new NotSupportedException("PLCData: no element access for " + typeof(T).Name);
                Array.Copy(data, 0, bytes, index * ElementSize, data.Length);
            }
        }

        public void ReadData()
        {
            bytes = PLC.ReadWords(deviceType, address, length * ElementSize / 2);
        }

        public void WriteData()
        {
            PLC.WriteWords(deviceType, address, bytes);
        }
    }
}
