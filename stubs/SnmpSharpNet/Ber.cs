// Stand-in for the BER coding inside the SnmpSharpNet library: tag-length-value writing and reading
// as SNMP messages use it (X.690 definite lengths, INTEGER, OCTET STRING, OID).
using System;
using System.Collections.Generic;
using System.IO;

namespace SnmpSharpNet
{
    internal static class Ber
    {
        public const byte Sequence = 0x30;

        public static byte[] Tlv(byte tag, byte[] content)
        {
            var ms = new MemoryStream();
            ms.WriteByte(tag);
            int len = content.Length;
            if (len < 0x80)
            {
                ms.WriteByte((byte)len);
            }
            else
            {
                var lenBytes = new List<byte>();
                for (int v = len; v > 0; v >>= 8)
                    lenBytes.Insert(0, (byte)(v & 0xFF));
                ms.WriteByte((byte)(0x80 | lenBytes.Count));
                ms.Write(lenBytes.ToArray(), 0, lenBytes.Count);
            }
            ms.Write(content, 0, content.Length);
            return ms.ToArray();
        }

        public static byte[] Concat(params byte[][] parts)
        {
            var ms = new MemoryStream();
            foreach (var p in parts)
                ms.Write(p, 0, p.Length);
            return ms.ToArray();
        }

        public static byte[] Integer(long value, byte tag = 0x02)
        {
            var bytes = new List<byte>();
            long v = value;
            do
            {
                bytes.Insert(0, (byte)(v & 0xFF));
                v >>= 8;
            }
            while (!((v == 0 && (bytes[0] & 0x80) == 0) || (v == -1 && (bytes[0] & 0x80) != 0)));
            return Tlv(tag, bytes.ToArray());
        }

        public static byte[] Unsigned(ulong value, byte tag)
        {
            var bytes = new List<byte>();
            ulong v = value;
            do
            {
                bytes.Insert(0, (byte)(v & 0xFF));
                v >>= 8;
            }
            while (v != 0);
            if ((bytes[0] & 0x80) != 0)
                bytes.Insert(0, 0);
            return Tlv(tag, bytes.ToArray());
        }

        public static byte[] OctetString(byte[] value) => Tlv(0x04, value ?? new byte[0]);

        /// <summary>
        /// Reads a tag and a length at offset; offset then points at the content.
        /// </summary>
        public static int ReadHeader(byte[] buf, ref int offset, out byte tag)
        {
            if (offset + 2 > buf.Length)
                throw new FormatException("BER data ends inside a header");
            tag = buf[offset++];
            int len = buf[offset++];
            if ((len & 0x80) != 0)
            {
                int n = len & 0x7F;
                if (n == 0 || n > 4 || offset + n > buf.Length)
                    throw new FormatException("Unsupported BER length");
                len = 0;
                for (int i = 0; i < n; i++)
                    len = (len << 8) | buf[offset++];
            }
            if (len < 0 || offset + len > buf.Length)
                throw new FormatException("BER length beyond the data");
            return len;
        }

        public static int Expect(byte[] buf, ref int offset, byte tag)
        {
            int len = ReadHeader(buf, ref offset, out byte found);
            if (found != tag)
                throw new FormatException(string.Format("BER tag 0x{0:x2} where 0x{1:x2} was expected", found, tag));
            return len;
        }

        public static long ReadInteger(byte[] buf, ref int offset)
        {
            int len = Expect(buf, ref offset, 0x02);
            long v = len > 0 && (buf[offset] & 0x80) != 0 ? -1 : 0;
            for (int i = 0; i < len; i++)
                v = (v << 8) | buf[offset++];
            return v;
        }

        public static byte[] ReadOctets(byte[] buf, ref int offset)
        {
            int len = Expect(buf, ref offset, 0x04);
            var value = new byte[len];
            Array.Copy(buf, offset, value, 0, len);
            offset += len;
            return value;
        }
    }
}
