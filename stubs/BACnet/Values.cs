// Stand-in for the value types of the BACnet library (System.IO.BACnet) that the BACnet helpers
// (048) build and read: BacnetValue (a value with its application tag), BacnetObjectId,
// BacnetBitString, BacnetDeviceObjectPropertyReference, BacnetDate, BacnetGenericTime,
// BACnetCalendarEntry and BacnetAddress, with the text forms their Parse methods read back.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace System.IO.BACnet
{
    public struct BacnetValue
    {
        public BacnetApplicationTags Tag;
        public object Value;

        public BacnetValue(BacnetApplicationTags tag, object value)
        {
            Tag = tag;
            Value = value;
        }

        /// <summary>
        /// A value whose tag follows from its .NET type.
        /// </summary>
        public BacnetValue(object value)
        {
            Value = value;
            Tag = TagOf(value);
        }

        internal static BacnetApplicationTags TagOf(object value)
        {
            switch (value)
            {
                case null: return BacnetApplicationTags.BACNET_APPLICATION_TAG_NULL;
                case bool _: return BacnetApplicationTags.BACNET_APPLICATION_TAG_BOOLEAN;
                case byte _:
                case ushort _:
                case uint _:
                case ulong _: return BacnetApplicationTags.BACNET_APPLICATION_TAG_UNSIGNED_INT;
                case sbyte _:
                case short _:
                case int _:
                case long _: return BacnetApplicationTags.BACNET_APPLICATION_TAG_SIGNED_INT;
                case float _: return BacnetApplicationTags.BACNET_APPLICATION_TAG_REAL;
                case double _: return BacnetApplicationTags.BACNET_APPLICATION_TAG_DOUBLE;
                case byte[] _: return BacnetApplicationTags.BACNET_APPLICATION_TAG_OCTET_STRING;
                case string _: return BacnetApplicationTags.BACNET_APPLICATION_TAG_CHARACTER_STRING;
                case BacnetBitString _: return BacnetApplicationTags.BACNET_APPLICATION_TAG_BIT_STRING;
                case Enum _: return BacnetApplicationTags.BACNET_APPLICATION_TAG_ENUMERATED;
                case BacnetObjectId _: return BacnetApplicationTags.BACNET_APPLICATION_TAG_OBJECT_ID;
                case BacnetValue[] _: return BacnetApplicationTags.BACNET_APPLICATION_TAG_CONTEXT_SPECIFIC_DECODED;
                default: return BacnetApplicationTags.BACNET_APPLICATION_TAG_CONTEXT_SPECIFIC_DECODED;
            }
        }

        public override string ToString() => Value == null ? "Null" : Convert.ToString(Value, CultureInfo.InvariantCulture);
    }

    public struct BacnetObjectId
    {
        public BacnetObjectTypes type;
        public uint instance;

        public BacnetObjectId(BacnetObjectTypes type, uint instance)
        {
            this.type = type;
            this.instance = instance;
        }

        public BacnetObjectTypes Type
        {
            get { return type; }
            set { type = value; }
        }

        public uint Instance
        {
            get { return instance; }
            set { instance = value; }
        }

        /// <summary>
        /// "OBJECT_ANALOG_INPUT:3".
        /// </summary>
        public override string ToString() => type + ":" + instance;

        public static BacnetObjectId Parse(string text)
        {
            string[] parts = text.Split(':');
            if (parts.Length != 2)
                throw new FormatException("An object id reads TYPE:instance: " + text);
            return new BacnetObjectId((BacnetObjectTypes)Enum.Parse(typeof(BacnetObjectTypes), parts[0].Trim()), uint.Parse(parts[1].Trim(), CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// A string of bits, written and parsed as '0' and '1' characters from bit 0 on: "0100".
    /// </summary>
    public struct BacnetBitString
    {
        private bool[] bits;

        public byte Length => (byte)(bits?.Length ?? 0);

        public bool GetBit(byte index) => bits != null && index < bits.Length && bits[index];

        public void SetBit(byte index, bool value)
        {
            if (bits == null || index >= bits.Length)
                Array.Resize(ref bits, index + 1);
            bits[index] = value;
        }

        public static BacnetBitString Parse(string text)
        {
            var result = new BacnetBitString { bits = new bool[0] };
            text = (text ?? "").Trim();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != '0' && text[i] != '1')
                    throw new FormatException("A bit string holds only '0' and '1': " + text);
                result.SetBit((byte)i, text[i] == '1');
            }
            return result;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            for (byte i = 0; i < Length; i++)
                sb.Append(GetBit(i) ? '1' : '0');
            return sb.ToString();
        }
    }

    /// <summary>
    /// A property of an object, optionally of another device and optionally one element of an
    /// array; written and parsed as "objectId;property;arrayIndex;deviceId" with the object ids as
    /// TYPE:instance, the array index and the device left empty when absent.
    /// </summary>
    public struct BacnetDeviceObjectPropertyReference
    {
        public const uint AllElements = uint.MaxValue;

        public BacnetObjectId ObjectId;
        public BacnetPropertyIds PropertyId;
        public uint ArrayIndex;
        public BacnetObjectId? DeviceId;

        public override string ToString()
        {
            return ObjectId + ";" + PropertyId + ";" + (ArrayIndex == AllElements ? "" : ArrayIndex.ToString(CultureInfo.InvariantCulture)) + ";" + (DeviceId?.ToString() ?? "");
        }

        public static BacnetDeviceObjectPropertyReference Parse(string text)
        {
            string[] parts = text.Split(';');
            if (parts.Length < 2 || parts.Length > 4)
                throw new FormatException("A property reference reads objectId;property;arrayIndex;deviceId: " + text);
            var reference = new BacnetDeviceObjectPropertyReference
            {
                ObjectId = BacnetObjectId.Parse(parts[0]),
                PropertyId = (BacnetPropertyIds)Enum.Parse(typeof(BacnetPropertyIds), parts[1].Trim()),
                ArrayIndex = AllElements
            };
            if (parts.Length > 2 && parts[2].Trim().Length > 0)
                reference.ArrayIndex = uint.Parse(parts[2].Trim(), CultureInfo.InvariantCulture);
            if (parts.Length > 3 && parts[3].Trim().Length > 0)
                reference.DeviceId = BacnetObjectId.Parse(parts[3]);
            return reference;
        }
    }

    /// <summary>
    /// A date as BACnet codes it: year since 1900, month, day and weekday, 255 meaning any.
    /// </summary>
    public struct BacnetDate
    {
        public byte year;
        public byte month;
        public byte day;
        public byte wday;

        public BacnetDate(byte year, byte month, byte day, byte wday)
        {
            this.year = year;
            this.month = month;
            this.day = day;
            this.wday = wday;
        }
    }

    /// <summary>
    /// A time stamp: a time of day, a sequence number or a date and time, as the tag says.
    /// </summary>
    public struct BacnetGenericTime
    {
        public BacnetTimestampTags Tag;
        public DateTime Time;
        public ushort Sequence;

        public BacnetGenericTime(DateTime time, BacnetTimestampTags tag, ushort sequence = 0)
        {
            Time = time;
            Tag = tag;
            Sequence = sequence;
        }

        public override string ToString()
        {
            switch (Tag)
            {
                case BacnetTimestampTags.TIME_STAMP_TIME: return Time.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                case BacnetTimestampTags.TIME_STAMP_SEQUENCE: return Sequence.ToString(CultureInfo.InvariantCulture);
                default: return Time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// A list of calendar entries (dates, date ranges, week-and-day patterns).
    /// </summary>
    public class BACnetCalendarEntry
    {
        public List<object> Entries { get; set; } = new List<object>();
    }

    /// <summary>
    /// The address of a device: the network number and the MAC address on that network (for
    /// BACnet/IP the IP address and port).
    /// </summary>
    public class BacnetAddress
    {
        public ushort net;
        public byte[] adr;

        public BacnetAddress(ushort network, byte[] address)
        {
            net = network;
            adr = address ?? new byte[0];
        }

        /// <summary>
        /// "192.168.1.20:47808" for a BACnet/IP address, else the bytes in hexadecimal.
        /// </summary>
        public override string ToString()
        {
            if (adr.Length == 6)
                return string.Join(".", adr.Take(4)) + ":" + ((adr[4] << 8) | adr[5]);
            return string.Concat(adr.Select(b => b.ToString("X2")));
        }
    }
}
