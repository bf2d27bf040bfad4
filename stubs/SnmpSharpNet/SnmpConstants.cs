// Stand-in for SnmpConstants and SnmpError of the SnmpSharpNet library: the SMI type tags with
// their names, and the texts of the SNMP error-status values (RFC 3416).
namespace SnmpSharpNet
{
    public static class SnmpConstants
    {
        public const byte SMI_INTEGER = 0x02;
        public const byte SMI_STRING = 0x04;
        public const byte SMI_NULL = 0x05;
        public const byte SMI_OBJECTID = 0x06;
        public const byte SMI_IPADDRESS = 0x40;
        public const byte SMI_COUNTER32 = 0x41;
        public const byte SMI_GAUGE32 = 0x42;
        public const byte SMI_TIMETICKS = 0x43;
        public const byte SMI_OPAQUE = 0x44;
        public const byte SMI_COUNTER64 = 0x46;
        public const byte SMI_UNSIGNED32 = 0x47;
        public const byte SMI_NOSUCHOBJECT = 0x80;
        public const byte SMI_NOSUCHINSTANCE = 0x81;
        public const byte SMI_ENDOFMIBVIEW = 0x82;

        public static string GetTypeName(byte type)
        {
            switch (type)
            {
                case SMI_INTEGER: return "Integer32";
                case SMI_STRING: return "OctetString";
                case SMI_NULL: return "Null";
                case SMI_OBJECTID: return "ObjectId";
                case SMI_IPADDRESS: return "IPAddress";
                case SMI_COUNTER32: return "Counter32";
                case SMI_GAUGE32: return "Gauge32";
                case SMI_TIMETICKS: return "TimeTicks";
                case SMI_OPAQUE: return "Opaque";
                case SMI_COUNTER64: return "Counter64";
                case SMI_UNSIGNED32: return "UInteger32";
                case SMI_NOSUCHOBJECT: return "noSuchObject";
                case SMI_NOSUCHINSTANCE: return "noSuchInstance";
                case SMI_ENDOFMIBVIEW: return "endOfMibView";
                default: return "Unknown";
            }
        }
    }

    /// <summary>
    /// The name of a value's SMI type as 037's SNMP tag integration dialog shows it in a walked node's
    /// text and maps it onto the driver's value types (INTEGER, OCTET STRING, OBJECT IDENTIFIER,
    /// IP ADDRESS, GAUGE32, ... UINT).
    /// </summary>
    public static class AsnTypeHelper
    {
        public static string GetAsnTypeName(byte type)
        {
            switch (type)
            {
                case SnmpConstants.SMI_INTEGER: return "INTEGER";
                case SnmpConstants.SMI_STRING: return "OCTET STRING";
                case SnmpConstants.SMI_OBJECTID: return "OBJECT IDENTIFIER";
                case SnmpConstants.SMI_IPADDRESS: return "IP ADDRESS";
                case SnmpConstants.SMI_UNSIGNED32: return "UINT";
                default: return SnmpConstants.GetTypeName(type).ToUpperInvariant();
            }
        }
    }

    public static class SnmpError
    {
        private static readonly string[] names =
        {
            "noError", "tooBig", "noSuchName", "badValue", "readOnly", "genErr", "noAccess", "wrongType",
            "wrongLength", "wrongEncoding", "wrongValue", "noCreation", "inconsistentValue",
            "resourceUnavailable", "commitFailed", "undoFailed", "authorizationError", "notWritable",
            "inconsistentName"
        };

        public static string ErrorMessage(int errorStatus)
        {
            if (errorStatus >= 0 && errorStatus < names.Length)
                return names[errorStatus];
            return "Unknown error status " + errorStatus;
        }
    }
}
