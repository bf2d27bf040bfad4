// Stand-in for the value types of the SnmpSharpNet library (AsnType and its SNMP types: Integer32,
// OctetString, Null, Oid, IpAddress, Counter32, Gauge32, TimeTicks, Opaque, Counter64, UInteger32
// and the SNMPv2 exception values), each built from text as the SNMP driver builds them, BER-encoded
// and decoded, and printed as text.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;

namespace SnmpSharpNet
{
    public abstract class AsnType
    {
        public byte Type { get; protected set; }

        internal abstract byte[] Encode();

        internal static AsnType Decode(byte[] buf, ref int offset)
        {
            int start = offset;
            int len = Ber.ReadHeader(buf, ref offset, out byte tag);
            var content = new byte[len];
            Array.Copy(buf, offset, content, 0, len);
            offset += len;
            switch (tag)
            {
                case SnmpConstants.SMI_INTEGER: return new Integer32((int)Signed(content));
                case SnmpConstants.SMI_STRING: return new OctetString(content);
                case SnmpConstants.SMI_NULL: return new Null();
                case SnmpConstants.SMI_OBJECTID: return Oid.FromContent(content);
                case SnmpConstants.SMI_IPADDRESS: return new IpAddress(content);
                case SnmpConstants.SMI_COUNTER32: return new Counter32((uint)UnsignedValue(content));
                case SnmpConstants.SMI_GAUGE32: return new Gauge32((uint)UnsignedValue(content));
                case SnmpConstants.SMI_TIMETICKS: return new TimeTicks((uint)UnsignedValue(content));
                case SnmpConstants.SMI_OPAQUE: return new Opaque(content);
                case SnmpConstants.SMI_COUNTER64: return new Counter64(UnsignedValue(content));
                case SnmpConstants.SMI_UNSIGNED32: return new UInteger32((uint)UnsignedValue(content));
                case SnmpConstants.SMI_NOSUCHOBJECT:
                case SnmpConstants.SMI_NOSUCHINSTANCE:
                case SnmpConstants.SMI_ENDOFMIBVIEW:
                    return new V2Error(tag);
                default:
                    throw new FormatException(string.Format("Unknown SNMP value type 0x{0:x2}", tag));
            }
        }

        private static long Signed(byte[] content)
        {
            long v = content.Length > 0 && (content[0] & 0x80) != 0 ? -1 : 0;
            foreach (byte b in content)
                v = (v << 8) | b;
            return v;
        }

        private static ulong UnsignedValue(byte[] content)
        {
            ulong v = 0;
            foreach (byte b in content)
                v = (v << 8) | b;
            return v;
        }
    }

    public class Integer32 : AsnType
    {
        public Integer32(int value) { Type = SnmpConstants.SMI_INTEGER; Value = value; }

        public Integer32(string value) : this(int.Parse(value, CultureInfo.InvariantCulture)) { }

        public int Value { get; }

        internal override byte[] Encode() => Ber.Integer(Value, Type);

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The 32-bit unsigned types, which differ only in their tag.
    /// </summary>
    public abstract class UnsignedType : AsnType
    {
        protected UnsignedType(byte type, uint value) { Type = type; Value = value; }

        public uint Value { get; }

        internal override byte[] Encode() => Ber.Unsigned(Value, Type);

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public class UInteger32 : UnsignedType
    {
        public UInteger32(uint value) : base(SnmpConstants.SMI_UNSIGNED32, value) { }
        public UInteger32(string value) : this(uint.Parse(value, CultureInfo.InvariantCulture)) { }
    }

    public class Counter32 : UnsignedType
    {
        public Counter32(uint value) : base(SnmpConstants.SMI_COUNTER32, value) { }
        public Counter32(string value) : this(uint.Parse(value, CultureInfo.InvariantCulture)) { }
    }

    public class Gauge32 : UnsignedType
    {
        public Gauge32(uint value) : base(SnmpConstants.SMI_GAUGE32, value) { }
        public Gauge32(string value) : this(uint.Parse(value, CultureInfo.InvariantCulture)) { }
    }

    /// <summary>
    /// Hundredths of a second.
    /// </summary>
    public class TimeTicks : UnsignedType
    {
        public TimeTicks(uint value) : base(SnmpConstants.SMI_TIMETICKS, value) { }
        public TimeTicks(string value) : this(uint.Parse(value, CultureInfo.InvariantCulture)) { }
    }

    public class Counter64 : AsnType
    {
        public Counter64(ulong value) { Type = SnmpConstants.SMI_COUNTER64; Value = value; }

        public Counter64(string value) : this(ulong.Parse(value, CultureInfo.InvariantCulture)) { }

        public ulong Value { get; }

        internal override byte[] Encode() => Ber.Unsigned(Value, Type);

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public class OctetString : AsnType
    {
        public OctetString(byte[] value) { Type = SnmpConstants.SMI_STRING; Value = value ?? new byte[0]; }

        public OctetString(string value) : this(Encoding.UTF8.GetBytes(value ?? "")) { }

        public byte[] Value { get; }

        internal override byte[] Encode() => Ber.Tlv(Type, Value);

        /// <summary>
        /// The text when every byte is printable, else the bytes in hexadecimal ("0a 1b ff").
        /// </summary>
        public override string ToString()
        {
            if (Value.All(b => b >= 0x20 && b < 0x7F || b == '\r' || b == '\n' || b == '\t'))
                return Encoding.ASCII.GetString(Value);
            return string.Join(" ", Value.Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Equal to an OctetString with the same bytes, or to a string with the same text.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is string s)
                return Value.SequenceEqual(Encoding.UTF8.GetBytes(s));
            return obj is OctetString o && Value.SequenceEqual(o.Value);
        }

        public override int GetHashCode() => ToString().GetHashCode();
    }

    public class Opaque : OctetString
    {
        public Opaque(byte[] value) : base(value) { Type = SnmpConstants.SMI_OPAQUE; }

        public Opaque(string value) : base(value) { Type = SnmpConstants.SMI_OPAQUE; }
    }

    public class Null : AsnType
    {
        public Null() { Type = SnmpConstants.SMI_NULL; }

        internal override byte[] Encode() => Ber.Tlv(Type, new byte[0]);

        public override string ToString() => "Null";
    }

    /// <summary>
    /// noSuchObject, noSuchInstance or endOfMibView in an SNMPv2 response.
    /// </summary>
    public class V2Error : AsnType
    {
        public V2Error(byte type) { Type = type; }

        internal override byte[] Encode() => Ber.Tlv(Type, new byte[0]);

        public override string ToString() => SnmpConstants.GetTypeName(Type);
    }

    public class IpAddress : AsnType
    {
        private readonly byte[] address;

        public IpAddress(byte[] address)
        {
            Type = SnmpConstants.SMI_IPADDRESS;
            if (address == null || address.Length != 4)
                throw new ArgumentException("An IpAddress has four bytes");
            this.address = address;
        }

        /// <summary>
        /// A dotted IPv4 address, or a host name resolved to its first IPv4 address.
        /// </summary>
        public IpAddress(string value)
            : this(Resolve(value))
        {
        }

        private static byte[] Resolve(string value)
        {
            if (IPAddress.TryParse(value, out IPAddress ip))
                return ip.MapToIPv4().GetAddressBytes();
            var v4 = Dns.GetHostAddresses(value).First(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
            return v4.GetAddressBytes();
        }

        public static explicit operator IPAddress(IpAddress ip) => new IPAddress(ip.address);

        internal override byte[] Encode() => Ber.Tlv(Type, address);

        public override string ToString() => new IPAddress(address).ToString();

        public override bool Equals(object obj) => obj is IpAddress o && address.SequenceEqual(o.address);

        public override int GetHashCode() => BitConverter.ToInt32(address, 0);
    }

    public class Oid : AsnType
    {
        private readonly uint[] arcs;

        /// <summary>
        /// Dotted arcs, with or without a leading dot: "1.3.6.1.2.1.1.5.0".
        /// </summary>
        public Oid(string value)
        {
            Type = SnmpConstants.SMI_OBJECTID;
            arcs = value.Trim().TrimStart('.').Split('.').Select(a => uint.Parse(a, CultureInfo.InvariantCulture)).ToArray();
            if (arcs.Length < 2)
                throw new ArgumentException("An OID has at least two arcs: " + value);
        }

        private Oid(uint[] arcs)
        {
            Type = SnmpConstants.SMI_OBJECTID;
            this.arcs = arcs;
        }

        internal static Oid FromContent(byte[] content)
        {
            var list = new System.Collections.Generic.List<uint>();
            uint v = 0;
            foreach (byte b in content)
            {
                v = (v << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) == 0)
                {
                    if (list.Count == 0)
                    {
                        uint first = Math.Min(v / 40, 2);
                        list.Add(first);
                        list.Add(v - first * 40);
                    }
                    else
                    {
                        list.Add(v);
                    }
                    v = 0;
                }
            }
            return new Oid(list.ToArray());
        }

        internal override byte[] Encode()
        {
            var bytes = new System.Collections.Generic.List<byte>();
            for (int i = 1; i < arcs.Length; i++)
            {
                uint v = i == 1 ? arcs[0] * 40 + arcs[1] : arcs[i];
                var chunk = new System.Collections.Generic.List<byte> { (byte)(v & 0x7F) };
                for (v >>= 7; v > 0; v >>= 7)
                    chunk.Insert(0, (byte)(0x80 | (v & 0x7F)));
                bytes.AddRange(chunk);
            }
            return Ber.Tlv(Type, bytes.ToArray());
        }

        public override string ToString() => string.Join(".", arcs);

        /// <summary>The number of arcs (037's MIB walk reads the last one).</summary>
        public int Length => arcs.Length;

        public uint this[int index] => arcs[index];

        public object Clone() => new Oid((uint[])arcs.Clone());

        public override bool Equals(object obj) => obj is Oid o && arcs.SequenceEqual(o.arcs);

        public override int GetHashCode() => ToString().GetHashCode();
    }
}
