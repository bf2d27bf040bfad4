// Stand-in for the McProtocol library's PLC connection (MelsecProtocol.Plc): the MC protocol
// requests "batch read in word units" and "batch write in word units" in 1E, 3E and 4E binary
// frames.
using System;
using System.Collections.Generic;
using System.IO;
using MelsecProtocol.Mitsubishi;

namespace MelsecProtocol
{
    /// <summary>
    /// A connection to one PLC. Data is exchanged in 16-bit words, low byte first.
    /// </summary>
    public abstract class Plc
    {
        private readonly McFrame frame;
        private ushort serial;

        protected Plc(McFrame frame)
        {
            this.frame = frame;
        }

        public abstract void Open();

        public abstract void Close();

        /// <summary>
        /// Sends one request and returns the whole answer frame; a missing answer throws
        /// TimeoutException.
        /// </summary>
        protected abstract byte[] Exchange(byte[] request);

        /// <summary>
        /// Reads wordCount words of a device area from address on.
        /// </summary>
        public byte[] ReadWords(PlcDeviceType device, int address, int wordCount)
        {
            var result = new List<byte>();
            int max = frame == McFrame.MC1E ? 64 : 960;
            for (int done = 0; done < wordCount; done += max)
            {
                int count = Math.Min(max, wordCount - done);
                result.AddRange(Request(false, device, address + done, count, null));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Writes data (padded to whole words) to a device area from address on.
        /// </summary>
        public void WriteWords(PlcDeviceType device, int address, byte[] data)
        {
            int words = (data.Length + 1) / 2;
            byte[] padded = new byte[words * 2];
            Array.Copy(data, padded, data.Length);
            int max = frame == McFrame.MC1E ? 64 : 960;
            for (int done = 0; done < words; done += max)
            {
                int count = Math.Min(max, words - done);
                byte[] part = new byte[count * 2];
                Array.Copy(padded, done * 2, part, 0, part.Length);
                Request(true, device, address + done, count, part);
            }
        }

        private byte[] Request(bool write, PlcDeviceType device, int address, int count, byte[] data)
        {
            return frame == McFrame.MC1E ? Request1E(write, device, address, count, data) : Request3E4E(write, device, address, count, data);
        }

        private byte[] Request3E4E(bool write, PlcDeviceType device, int address, int count, byte[] data)
        {
            var body = new List<byte>
            {
                0x10, 0x00,                                         // monitoring timer (x 250 ms)
                0x01, (byte)(write ? 0x14 : 0x04),                  // command 1401 / 0401
                0x00, 0x00,                                         // subcommand: word units
                (byte)address, (byte)(address >> 8), (byte)(address >> 16),
                (byte)device,
                (byte)count, (byte)(count >> 8)
            };
            if (write)
                body.AddRange(data);

            var request = new List<byte>();
            ushort id = ++serial;
            if (frame == McFrame.MC4E)
                request.AddRange(new byte[] { 0x54, 0x00, (byte)id, (byte)(id >> 8), 0x00, 0x00 });
            else
                request.AddRange(new byte[] { 0x50, 0x00 });
            // network 0, PC 0xFF, module I/O 0x03FF, station 0, then the length of what follows
            request.AddRange(new byte[] { 0x00, 0xFF, 0xFF, 0x03, 0x00, (byte)body.Count, (byte)(body.Count >> 8) });
            request.AddRange(body);

            byte[] answer = Exchange(request.ToArray());
            int head = frame == McFrame.MC4E ? 6 : 2;
            if (answer.Length < head + 9 || answer[0] != (frame == McFrame.MC4E ? 0xD4 : 0xD0))
                throw new IOException("MC protocol: invalid answer");
            int endCode = answer[head + 7] | (answer[head + 8] << 8);
            if (endCode != 0)
                throw new IOException(string.Format("MC protocol: end code 0x{0:X4}", endCode));
            byte[] result = new byte[answer.Length - head - 9];
            Array.Copy(answer, head + 9, result, 0, result.Length);
            if (!write && result.Length != count * 2)
                throw new IOException("MC protocol: short answer");
            return result;
        }

        private byte[] Request1E(bool write, PlcDeviceType device, int address, int count, byte[] data)
        {
            ushort code = DeviceCode1E(device);
            var request = new List<byte>
            {
                (byte)(write ? 0x03 : 0x01),                        // batch write / read, word units
                0xFF,                                               // PC number
                0x10, 0x00,                                         // monitoring timer
                (byte)address, (byte)(address >> 8), (byte)(address >> 16), (byte)(address >> 24),
                (byte)code, (byte)(code >> 8),
                (byte)count, 0x00
            };
            if (write)
                request.AddRange(data);

            byte[] answer = Exchange(request.ToArray());
            if (answer.Length < 2 || answer[0] != (request[0] | 0x80))
                throw new IOException("MC protocol: invalid answer");
            if (answer[1] != 0)
                throw new IOException(string.Format("MC protocol: end code 0x{0:X2}", answer[1]));
            byte[] result = new byte[answer.Length - 2];
            Array.Copy(answer, 2, result, 0, result.Length);
            if (!write && result.Length != count * 2)
                throw new IOException("MC protocol: short answer");
            return result;
        }

        /// <summary>
        /// 1E frames name the areas by two letters ("D ", "TN" ...).
        /// </summary>
        private static ushort DeviceCode1E(PlcDeviceType device)
        {
            switch (device)
            {
                case PlcDeviceType.D: return 0x4420;
                case PlcDeviceType.R: return 0x5220;
                case PlcDeviceType.W: return 0x5720;
                case PlcDeviceType.X: return 0x5820;
                case PlcDeviceType.Y: return 0x5920;
                case PlcDeviceType.M: return 0x4D20;
                case PlcDeviceType.S: return 0x5320;
                case PlcDeviceType.B: return 0x4220;
                case PlcDeviceType.F: return 0x4620;
                case PlcDeviceType.T: return 0x544E;
                case PlcDeviceType.TS: return 0x5453;
                case PlcDeviceType.C: return 0x434E;
                case PlcDeviceType.CS: return 0x4353;
                default: throw new NotSupportedException("MC protocol: device " + device + " has no 1E code");
            }
        }
    }
}
