// Stand-in for the packet classes of the SnmpSharpNet library (SnmpPacket, SnmpV1Packet,
// SnmpV2Packet, SnmpV1TrapPacket, SnmpV3Packet): whole SNMP messages, BER-encoded and decoded.
// SNMPv3 messages carry the user-based security header without authentication or privacy.
using System;

namespace SnmpSharpNet
{
    public enum SnmpVersion
    {
        Ver1 = 0,
        Ver2 = 1,
        Ver3 = 3
    }

    public abstract class SnmpPacket
    {
        protected SnmpPacket(SnmpVersion version)
        {
            Version = version;
        }

        public SnmpVersion Version { get; }

        public abstract Pdu Pdu { get; }

        public abstract byte[] encode();

        public abstract int decode(byte[] buffer, int length);

        /// <summary>
        /// The version field of an encoded message: 0 for SNMPv1, 1 for SNMPv2c, 3 for SNMPv3.
        /// </summary>
        public static int GetProtocolVersion(byte[] buffer, int length)
        {
            var buf = new byte[length];
            Array.Copy(buffer, buf, length);
            int offset = 0;
            Ber.Expect(buf, ref offset, Ber.Sequence);
            return (int)Ber.ReadInteger(buf, ref offset);
        }

        internal static byte[] Slice(byte[] buffer, int length)
        {
            var buf = new byte[length];
            Array.Copy(buffer, buf, length);
            return buf;
        }
    }

    /// <summary>
    /// A community-based message: SNMPv1 or SNMPv2c.
    /// </summary>
    public abstract class SnmpCommunityPacket : SnmpPacket
    {
        private Pdu pdu = new Pdu(PduType.Get);

        protected SnmpCommunityPacket(SnmpVersion version) : base(version) { }

        public OctetString Community { get; set; } = new OctetString("public");

        public override Pdu Pdu => pdu;

        internal void SetPdu(Pdu value) => pdu = value;

        public override byte[] encode()
        {
            return Ber.Tlv(Ber.Sequence, Ber.Concat(Ber.Integer((int)Version), Community.Encode(), pdu.Encode()));
        }

        public override int decode(byte[] buffer, int length)
        {
            byte[] buf = Slice(buffer, length);
            int offset = 0;
            Ber.Expect(buf, ref offset, Ber.Sequence);
            // Malformed data throws FormatException in this stub, and so does a message of another
            // version. The library's decode methods throw their own SnmpException types instead.
            if (Ber.ReadInteger(buf, ref offset) != (int)Version)
                throw new FormatException("The message is not of SNMP version " + Version);
            Community = new OctetString(Ber.ReadOctets(buf, ref offset));
            pdu = Pdu.Decode(buf, ref offset, new Pdu(PduType.Get));
            return offset;
        }
    }

    public class SnmpV1Packet : SnmpCommunityPacket
    {
        public SnmpV1Packet() : base(SnmpVersion.Ver1) { }
    }

    public class SnmpV2Packet : SnmpCommunityPacket
    {
        public SnmpV2Packet() : base(SnmpVersion.Ver2) { }
    }

    public class SnmpV1TrapPacket
    {
        public OctetString Community { get; set; } = new OctetString("public");

        public TrapPdu Pdu { get; private set; } = new TrapPdu();

        public byte[] encode()
        {
            return Ber.Tlv(Ber.Sequence, Ber.Concat(Ber.Integer((int)SnmpVersion.Ver1), Community.Encode(), Pdu.Encode()));
        }

        public int decode(byte[] buffer, int length)
        {
            byte[] buf = SnmpPacket.Slice(buffer, length);
            int offset = 0;
            Ber.Expect(buf, ref offset, Ber.Sequence);
            if (Ber.ReadInteger(buf, ref offset) != (int)SnmpVersion.Ver1)
                throw new FormatException("The message is not an SNMPv1 trap");
            Community = new OctetString(Ber.ReadOctets(buf, ref offset));
            Pdu = TrapPdu.Decode(buf, ref offset);
            return offset;
        }
    }

    /// <summary>
    /// An SNMPv3 message with the user-based security model, without authentication or privacy.
    /// </summary>
    public class SnmpV3Packet : SnmpPacket
    {
        private const byte FlagReportable = 0x04;
        private const int UserSecurityModel = 3;

        public SnmpV3Packet() : base(SnmpVersion.Ver3)
        {
            ScopedPdu = new ScopedPdu(PduType.Get);
        }

        public int MessageId { get; internal set; }

        public int MaxMessageSize { get; internal set; } = 65507;

        public bool Reportable { get; internal set; }

        public byte[] EngineId { get; internal set; } = new byte[0];

        public int EngineBoots { get; internal set; }

        public int EngineTime { get; internal set; }

        public byte[] SecurityName { get; internal set; } = new byte[0];

        public ScopedPdu ScopedPdu { get; internal set; }

        public override Pdu Pdu => ScopedPdu;

        public override byte[] encode()
        {
            byte[] header = Ber.Tlv(Ber.Sequence, Ber.Concat(
                Ber.Integer(MessageId), Ber.Integer(MaxMessageSize),
                Ber.OctetString(new[] { Reportable ? FlagReportable : (byte)0 }), Ber.Integer(UserSecurityModel)));
            // The authentication and privacy parameters are always empty octet strings here. The
            // library's SnmpV3Packet fills them in when authentication or privacy is set up.
            byte[] security = Ber.Tlv(Ber.Sequence, Ber.Concat(
                Ber.OctetString(EngineId), Ber.Integer(EngineBoots), Ber.Integer(EngineTime),
                Ber.OctetString(SecurityName), Ber.OctetString(new byte[0]), Ber.OctetString(new byte[0])));
            return Ber.Tlv(Ber.Sequence, Ber.Concat(Ber.Integer((int)Version), header, Ber.OctetString(security), ScopedPdu.EncodeScoped()));
        }

        public override int decode(byte[] buffer, int length)
        {
            byte[] buf = Slice(buffer, length);
            int offset = 0;
            Ber.Expect(buf, ref offset, Ber.Sequence);
            if (Ber.ReadInteger(buf, ref offset) != (int)SnmpVersion.Ver3)
                throw new FormatException("The message is not an SNMPv3 message");
            Ber.Expect(buf, ref offset, Ber.Sequence);
            MessageId = (int)Ber.ReadInteger(buf, ref offset);
            MaxMessageSize = (int)Ber.ReadInteger(buf, ref offset);
            byte[] flags = Ber.ReadOctets(buf, ref offset);
            // In this stub, a message whose flags ask for authentication or privacy throws
            // NotSupportedException. The library's SnmpV3Packet instead authenticates and decrypts
            // such messages.
            if (flags.Length == 1 && (flags[0] & 0x03) != 0)
                throw new NotSupportedException("SNMPv3 messages with authentication or privacy are not supported");
            Reportable = flags.Length == 1 && (flags[0] & FlagReportable) != 0;
            Ber.ReadInteger(buf, ref offset);

            byte[] security = Ber.ReadOctets(buf, ref offset);
            int so = 0;
            Ber.Expect(security, ref so, Ber.Sequence);
            EngineId = Ber.ReadOctets(security, ref so);
            EngineBoots = (int)Ber.ReadInteger(security, ref so);
            EngineTime = (int)Ber.ReadInteger(security, ref so);
            SecurityName = Ber.ReadOctets(security, ref so);

            ScopedPdu = ScopedPdu.DecodeScoped(buf, ref offset);
            return offset;
        }
    }
}
