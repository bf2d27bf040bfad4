// Stand-in for the PDU classes of the SnmpSharpNet library (Pdu, ScopedPdu, TrapPdu, Vb,
// VbCollection, PduType): the protocol data units of SNMP requests, responses and traps, with their
// variable bindings, BER-encoded and decoded.
using System;
using System.Collections;
using System.Collections.Generic;

namespace SnmpSharpNet
{
    /// <summary>
    /// The PDU types by their BER tags.
    /// </summary>
    public enum PduType : byte
    {
        Get = 0xA0,
        GetNext = 0xA1,
        Response = 0xA2,
        Set = 0xA3,
        Trap = 0xA4,
        V2Trap = 0xA7,
        /// <summary>
        /// This stub's enumeration lacks GetBulk (0xA5) and Inform (0xA6), which the library's
        /// PduType has.
        /// </summary>
        Report = 0xA8
    }

    public class Vb
    {
        public Vb(Oid oid, AsnType value)
        {
            Oid = oid;
            Value = value;
        }

        public Oid Oid { get; }

        public AsnType Value { get; }

        internal byte[] Encode() => Ber.Tlv(Ber.Sequence, Ber.Concat(Oid.Encode(), Value.Encode()));
    }

    public class VbCollection : IEnumerable<Vb>
    {
        private readonly List<Vb> items = new List<Vb>();

        public int Count => items.Count;

        /// <summary>
        /// A binding of the OID with no value, as a Get asks for it.
        /// </summary>
        public void Add(string oid) => items.Add(new Vb(new Oid(oid), new Null()));

        public void Add(Oid oid, AsnType value) => items.Add(new Vb(oid, value));

        /// <summary>
        /// A binding of the OID with no value (037's MIB walk asks for the next one this way).
        /// </summary>
        public void Add(Oid oid) => items.Add(new Vb(oid, new Null()));

        internal void Add(Vb vb) => items.Add(vb);

        internal void Insert(int index, Vb vb) => items.Insert(index, vb);

        internal void RemoveAt(int index) => items.RemoveAt(index);

        public Vb this[int index] => items[index];

        public IEnumerator<Vb> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        internal byte[] Encode()
        {
            var parts = new List<byte[]>();
            foreach (var vb in items)
                parts.Add(vb.Encode());
            return Ber.Tlv(Ber.Sequence, Ber.Concat(parts.ToArray()));
        }

        internal static VbCollection Decode(byte[] buf, ref int offset)
        {
            var list = new VbCollection();
            int len = Ber.Expect(buf, ref offset, Ber.Sequence);
            int end = offset + len;
            while (offset < end)
            {
                Ber.Expect(buf, ref offset, Ber.Sequence);
                var oid = (Oid)AsnType.Decode(buf, ref offset);
                var value = AsnType.Decode(buf, ref offset);
                list.Add(new Vb(oid, value));
            }
            return list;
        }
    }

    /// <summary>
    /// A Get, Set, Response, SNMPv2 trap or Report PDU. In a trap, the uptime and trap OID are kept
    /// apart from the bindings (TrapSysUpTime, TrapObjectID).
    /// </summary>
    public class Pdu
    {
        internal static readonly Oid SysUpTimeOid = new Oid("1.3.6.1.2.1.1.3.0");
        internal static readonly Oid TrapOidOid = new Oid("1.3.6.1.6.3.1.1.4.1.0");

        private static readonly Random random = new Random();

        public Pdu(PduType type)
        {
            Type = type;
            VbList = new VbCollection();
            lock (random)
                RequestId = random.Next(1, int.MaxValue);
        }

        public PduType Type { get; internal set; }

        public int RequestId { get; internal set; }

        public int ErrorStatus { get; internal set; }

        /// <summary>
        /// The library's Pdu also has NonRepeaters and MaxRepetitions for GetBulk requests, and
        /// this stub has neither.
        /// </summary>
        public int ErrorIndex { get; internal set; }

        public VbCollection VbList { get; internal set; }

        public uint TrapSysUpTime { get; internal set; }

        public Oid TrapObjectID { get; internal set; }

        internal byte[] Encode()
        {
            var vbs = VbList;
            if (Type == PduType.V2Trap)
            {
                vbs = new VbCollection();
                vbs.Add(SysUpTimeOid, new TimeTicks(TrapSysUpTime));
                vbs.Add(TrapOidOid, TrapObjectID);
                foreach (var vb in VbList)
                    vbs.Add(vb);
            }
            return Ber.Tlv((byte)Type, Ber.Concat(Ber.Integer(RequestId), Ber.Integer(ErrorStatus), Ber.Integer(ErrorIndex), vbs.Encode()));
        }

        internal static T Decode<T>(byte[] buf, ref int offset, T pdu) where T : Pdu
        {
            Ber.ReadHeader(buf, ref offset, out byte tag);
            pdu.Type = (PduType)tag;
            pdu.RequestId = (int)Ber.ReadInteger(buf, ref offset);
            pdu.ErrorStatus = (int)Ber.ReadInteger(buf, ref offset);
            pdu.ErrorIndex = (int)Ber.ReadInteger(buf, ref offset);
            pdu.VbList = VbCollection.Decode(buf, ref offset);
            if (pdu.Type == PduType.V2Trap)
            {
                for (int i = pdu.VbList.Count - 1; i >= 0; i--)
                {
                    var vb = pdu.VbList[i];
                    if (vb.Oid.Equals(SysUpTimeOid) && vb.Value is TimeTicks ticks)
                    {
                        pdu.TrapSysUpTime = ticks.Value;
                        pdu.VbList.RemoveAt(i);
                    }
                    else if (vb.Oid.Equals(TrapOidOid) && vb.Value is Oid trapOid)
                    {
                        pdu.TrapObjectID = trapOid;
                        pdu.VbList.RemoveAt(i);
                    }
                }
            }
            return pdu;
        }
    }

    /// <summary>
    /// The PDU of an SNMPv3 message, with the context it is meant for.
    /// </summary>
    public class ScopedPdu : Pdu
    {
        public ScopedPdu(PduType type) : base(type) { }

        internal ScopedPdu(Pdu pdu) : base(pdu.Type)
        {
            RequestId = pdu.RequestId;
            VbList = pdu.VbList;
            TrapSysUpTime = pdu.TrapSysUpTime;
            TrapObjectID = pdu.TrapObjectID;
        }

        public byte[] ContextEngineId { get; internal set; } = new byte[0];

        public byte[] ContextName { get; internal set; } = new byte[0];

        internal byte[] EncodeScoped() => Ber.Tlv(Ber.Sequence, Ber.Concat(Ber.OctetString(ContextEngineId), Ber.OctetString(ContextName), Encode()));

        internal static ScopedPdu DecodeScoped(byte[] buf, ref int offset)
        {
            Ber.Expect(buf, ref offset, Ber.Sequence);
            byte[] engineId = Ber.ReadOctets(buf, ref offset);
            byte[] name = Ber.ReadOctets(buf, ref offset);
            var pdu = Decode(buf, ref offset, new ScopedPdu(PduType.Get));
            pdu.ContextEngineId = engineId;
            pdu.ContextName = name;
            return pdu;
        }
    }

    /// <summary>
    /// The trap PDU of SNMPv1.
    /// </summary>
    public class TrapPdu
    {
        public TrapPdu()
        {
            VbList = new VbCollection();
        }

        public Oid Enterprise { get; set; }

        public IpAddress AgentAddress { get; set; }

        public int Generic { get; set; }

        public int Specific { get; set; }

        public uint TimeStamp { get; set; }

        public VbCollection VbList { get; internal set; }

        internal byte[] Encode()
        {
            return Ber.Tlv((byte)PduType.Trap, Ber.Concat(Enterprise.Encode(), AgentAddress.Encode(), Ber.Integer(Generic), Ber.Integer(Specific),
                new TimeTicks(TimeStamp).Encode(), VbList.Encode()));
        }

        internal static TrapPdu Decode(byte[] buf, ref int offset)
        {
            var pdu = new TrapPdu();
            Ber.Expect(buf, ref offset, (byte)PduType.Trap);
            pdu.Enterprise = (Oid)AsnType.Decode(buf, ref offset);
            pdu.AgentAddress = (IpAddress)AsnType.Decode(buf, ref offset);
            pdu.Generic = (int)Ber.ReadInteger(buf, ref offset);
            pdu.Specific = (int)Ber.ReadInteger(buf, ref offset);
            pdu.TimeStamp = ((TimeTicks)AsnType.Decode(buf, ref offset)).Value;
            pdu.VbList = VbCollection.Decode(buf, ref offset);
            return pdu;
        }
    }
}
