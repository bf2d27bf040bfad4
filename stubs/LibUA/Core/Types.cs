// Stand-in for LibUA's core types (LibUA.Core): node ids, names, texts, status codes, data values and the
// structures of the Read, Write and Browse services, as the program and the Client and Server here use them.
using System;
using System.Globalization;

namespace LibUA.Core
{
    /// <summary>
    /// A NodeId holds one of four identifier kinds, set by the constructor used. TryParse reads the
    /// text form and gives null on anything it cannot read instead of throwing. For example,
    /// "ns=2;s=Tank.Level" takes 2 from between "ns=" and the semicolon, then sees 's' and keeps
    /// "Tank.Level" as a string id. ToString writes the same form, leaving out the prefix for
    /// namespace 0. Two ids are equal when their namespace, kind and identifier all match, with a
    /// null byte string counted as empty. They hash on their text, so equal ids hash alike.
    /// StatusCodeIsGood needs both top bits clear, so a code with only bit 30 set is neither good
    /// nor bad. The service classes only store what they are given, turning a null data encoding,
    /// reference type or reference array into an empty name, NodeId.Zero or an empty array.
    /// </summary>
    public enum NodeIdNetType
    {
        Numeric = 0,
        String = 1,
        Guid = 2,
        ByteString = 3
    }

    /// <summary>An OPC UA node id: a namespace index and a numeric, string, Guid or opaque identifier.
    /// Its text form is the standard one ("i=84", "ns=2;s=Tank.Level", "ns=1;g=...", "ns=1;b=...").</summary>
    public class NodeId : IEquatable<NodeId>
    {
        public NodeId(uint numericIdentifier) : this(0, numericIdentifier)
        {
        }

        public NodeId(ushort namespaceIndex, uint numericIdentifier)
        {
            NamespaceIndex = namespaceIndex;
            IdType = NodeIdNetType.Numeric;
            NumericIdentifier = numericIdentifier;
        }

        public NodeId(ushort namespaceIndex, string stringIdentifier)
        {
            NamespaceIndex = namespaceIndex;
            IdType = NodeIdNetType.String;
            StringIdentifier = stringIdentifier;
        }

        public NodeId(ushort namespaceIndex, Guid guidIdentifier)
        {
            NamespaceIndex = namespaceIndex;
            IdType = NodeIdNetType.Guid;
            GuidIdentifier = guidIdentifier;
        }

        public NodeId(ushort namespaceIndex, byte[] byteStringIdentifier)
        {
            NamespaceIndex = namespaceIndex;
            IdType = NodeIdNetType.ByteString;
            ByteStringIdentifier = byteStringIdentifier;
        }

        public ushort NamespaceIndex { get; }

        public NodeIdNetType IdType { get; }

        public uint NumericIdentifier { get; }

        public string StringIdentifier { get; }

        public Guid GuidIdentifier { get; }

        public byte[] ByteStringIdentifier { get; }

        public static NodeId Zero => new NodeId(0u);

        public bool IsNull => IdType == NodeIdNetType.Numeric && NamespaceIndex == 0 && NumericIdentifier == 0;

        /// <summary>Reads a node id from its text form; null when the text is no node id.</summary>
        public static NodeId TryParse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            text = text.Trim();
            ushort ns = 0;
            if (text.StartsWith("ns=", StringComparison.Ordinal))
            {
                int semicolon = text.IndexOf(';');
                if (semicolon < 0 || !ushort.TryParse(text.Substring(3, semicolon - 3), NumberStyles.None, CultureInfo.InvariantCulture, out ns))
                    return null;
                text = text.Substring(semicolon + 1);
            }
            if (text.Length < 2 || text[1] != '=')
                return null;
            string id = text.Substring(2);
            switch (text[0])
            {
                case 'i':
                    return uint.TryParse(id, NumberStyles.None, CultureInfo.InvariantCulture, out uint numeric) ? new NodeId(ns, numeric) : null;
                case 's':
                    return new NodeId(ns, id);
                case 'g':
                    return Guid.TryParse(id, out Guid guid) ? new NodeId(ns, guid) : null;
                case 'b':
                    try
                    {
                        return new NodeId(ns, Convert.FromBase64String(id));
                    }
                    catch (FormatException)
                    {
                        return null;
                    }
                default:
                    return null;
            }
        }

        public override string ToString()
        {
            string prefix = NamespaceIndex == 0 ? "" : "ns=" + NamespaceIndex.ToString(CultureInfo.InvariantCulture) + ";";
            switch (IdType)
            {
                case NodeIdNetType.String:
                    return prefix + "s=" + StringIdentifier;
                case NodeIdNetType.Guid:
                    return prefix + "g=" + GuidIdentifier.ToString();
                case NodeIdNetType.ByteString:
                    return prefix + "b=" + Convert.ToBase64String(ByteStringIdentifier ?? new byte[0]);
                default:
                    return prefix + "i=" + NumericIdentifier.ToString(CultureInfo.InvariantCulture);
            }
        }

        public bool Equals(NodeId other)
        {
            if (other is null || other.NamespaceIndex != NamespaceIndex || other.IdType != IdType)
                return false;
            switch (IdType)
            {
                case NodeIdNetType.String:
                    return other.StringIdentifier == StringIdentifier;
                case NodeIdNetType.Guid:
                    return other.GuidIdentifier == GuidIdentifier;
                case NodeIdNetType.ByteString:
                    return ((ReadOnlySpan<byte>)(other.ByteStringIdentifier ?? new byte[0])).SequenceEqual(ByteStringIdentifier ?? new byte[0]);
                default:
                    return other.NumericIdentifier == NumericIdentifier;
            }
        }

        public override bool Equals(object obj) => Equals(obj as NodeId);

        public override int GetHashCode() => ToString().GetHashCode();

        public static bool operator ==(NodeId a, NodeId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(NodeId a, NodeId b) => !(a == b);
    }

    public class QualifiedName
    {
        public QualifiedName(ushort namespaceIndex, string name)
        {
            NamespaceIndex = namespaceIndex;
            Name = name;
        }

        public QualifiedName(string name) : this(0, name)
        {
        }

        public ushort NamespaceIndex { get; }

        public string Name { get; }

        public override string ToString() => NamespaceIndex == 0 ? Name : NamespaceIndex + ":" + Name;
    }

    public class LocalizedText
    {
        public LocalizedText(string locale, string text)
        {
            Locale = locale;
            Text = text;
        }

        public LocalizedText(string text) : this(null, text)
        {
        }

        public string Locale { get; }

        public string Text { get; }

        public override string ToString() => Text;
    }

    /// <summary>OPC UA status codes (the ones this library gives or reads by name; any other code keeps its number).</summary>
    public enum StatusCode : uint
    {
        Good = 0,
        GoodNoData = 0x00A50000,
        Bad = 0x80000000,
        BadUnexpectedError = 0x80010000,
        BadInternalError = 0x80020000,
        BadCommunicationError = 0x80050000,
        BadEncodingError = 0x80060000,
        BadDecodingError = 0x80070000,
        BadTimeout = 0x800A0000,
        BadServiceUnsupported = 0x800B0000,
        BadNothingToDo = 0x800F0000,
        BadTooManyOperations = 0x80100000,
        BadSecureChannelIdInvalid = 0x80220000,
        BadSessionIdInvalid = 0x80250000,
        BadSessionClosed = 0x80260000,
        BadSessionNotActivated = 0x80270000,
        BadSubscriptionIdInvalid = 0x80280000,
        BadRequestHeaderInvalid = 0x802A0000,
        BadNoSubscription = 0x80790000,
        BadMethodInvalid = 0x80750000,
        BadNodeIdInvalid = 0x80330000,
        BadNodeIdUnknown = 0x80340000,
        BadAttributeIdInvalid = 0x80350000,
        BadNotReadable = 0x803A0000,
        BadNotWritable = 0x803B0000,
        BadTypeMismatch = 0x80740000,
        BadMonitoredItemIdInvalid = 0x80420000,
        BadContinuationPointInvalid = 0x804A0000,
        BadIdentityTokenInvalid = 0x80200000,
        BadIdentityTokenRejected = 0x80210000,
        BadUserAccessDenied = 0x801F0000,
        BadSecurityPolicyRejected = 0x80550000,
        BadTcpMessageTypeInvalid = 0x807E0000,
        BadNotConnected = 0x808A0000,
        BadConnectionClosed = 0x80AE0000,
        BadTooManySessions = 0x80560000
    }

    public enum NodeClass
    {
        Unspecified = 0,
        Object = 1,
        Variable = 2,
        Method = 4,
        ObjectType = 8,
        VariableType = 16,
        ReferenceType = 32,
        DataType = 64,
        View = 128
    }

    public enum BrowseDirection
    {
        Forward = 0,
        Inverse = 1,
        Both = 2
    }

    public enum NodeAttribute : uint
    {
        NodeId = 1,
        NodeClass = 2,
        BrowseName = 3,
        DisplayName = 4,
        Description = 5,
        WriteMask = 6,
        UserWriteMask = 7,
        Value = 13,
        DataType = 14,
        ValueRank = 15,
        ArrayDimensions = 16,
        AccessLevel = 17,
        UserAccessLevel = 18,
        Executable = 21,
        UserExecutable = 22
    }

    public enum MessageSecurityMode
    {
        Invalid = 0,
        None = 1,
        Sign = 2,
        SignAndEncrypt = 3
    }

    public enum UserTokenType
    {
        Anonymous = 0,
        UserName = 1
    }

    public enum TimestampsToReturn
    {
        Source = 0,
        Server = 1,
        Both = 2,
        Neither = 3
    }

    public enum MonitoringMode
    {
        Disabled = 0,
        Sampling = 1,
        Reporting = 2
    }

    public static class Types
    {
        public const string SLSecurityPolicyUriNone = "http://opcfoundation.org/UA/SecurityPolicy#None";
        public const string TransportProfileBinary = "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary";

        public static bool StatusCodeIsGood(uint code) => (code & 0xC0000000) == 0;

        public static bool StatusCodeIsBad(uint code) => (code & 0x80000000) != 0;
    }

    /// <summary>A value with its status and timestamps.</summary>
    public class DataValue
    {
        public DataValue(object value = null, StatusCode? statusCode = null, DateTime? sourceTimestamp = null, DateTime? serverTimestamp = null)
        {
            Value = value;
            StatusCode = statusCode;
            SourceTimestamp = sourceTimestamp;
            ServerTimestamp = serverTimestamp;
        }

        public object Value { get; set; }

        public StatusCode? StatusCode { get; set; }

        public DateTime? SourceTimestamp { get; set; }

        public DateTime? ServerTimestamp { get; set; }

        public override string ToString() => Convert.ToString(Value, CultureInfo.InvariantCulture) + " (" + (StatusCode ?? Core.StatusCode.Good) + ")";
    }

    public class ReadValueId
    {
        public ReadValueId(NodeId nodeId, NodeAttribute attributeId, string indexRange = null, QualifiedName dataEncoding = null)
        {
            NodeId = nodeId;
            AttributeId = attributeId;
            IndexRange = indexRange;
            DataEncoding = dataEncoding ?? new QualifiedName(0, null);
        }

        public NodeId NodeId { get; }

        public NodeAttribute AttributeId { get; }

        public string IndexRange { get; }

        public QualifiedName DataEncoding { get; }
    }

    public class WriteValue
    {
        public WriteValue(NodeId nodeId, NodeAttribute attributeId, string indexRange, DataValue value)
        {
            NodeId = nodeId;
            AttributeId = attributeId;
            IndexRange = indexRange;
            Value = value;
        }

        public NodeId NodeId { get; }

        public NodeAttribute AttributeId { get; }

        public string IndexRange { get; }

        public DataValue Value { get; }
    }

    public class BrowseDescription
    {
        public BrowseDescription(NodeId id, BrowseDirection direction, NodeId referenceType, bool includeSubtypes, uint nodeClassMask, uint resultMask)
        {
            Id = id;
            Direction = direction;
            ReferenceType = referenceType ?? NodeId.Zero;
            IncludeSubtypes = includeSubtypes;
            NodeClassMask = nodeClassMask;
            ResultMask = resultMask;
        }

        public NodeId Id { get; }

        public BrowseDirection Direction { get; }

        public NodeId ReferenceType { get; }

        public bool IncludeSubtypes { get; }

        /// <summary>NodeClass bits of the targets wanted; 0 for all.</summary>
        public uint NodeClassMask { get; }

        public uint ResultMask { get; }
    }

    public class ReferenceDescription
    {
        public ReferenceDescription(NodeId referenceTypeId, bool isForward, NodeId targetId, QualifiedName browseName,
            LocalizedText displayName, NodeClass nodeClass, NodeId typeDefinition)
        {
            ReferenceTypeId = referenceTypeId;
            IsForward = isForward;
            TargetId = targetId;
            BrowseName = browseName;
            DisplayName = displayName;
            NodeClass = nodeClass;
            TypeDefinition = typeDefinition;
        }

        public NodeId ReferenceTypeId { get; }

        public bool IsForward { get; }

        public NodeId TargetId { get; }

        public QualifiedName BrowseName { get; }

        public LocalizedText DisplayName { get; }

        public NodeClass NodeClass { get; }

        public NodeId TypeDefinition { get; }
    }

    public class BrowseResult
    {
        public BrowseResult(StatusCode statusCode, byte[] continuationPoint, ReferenceDescription[] refs)
        {
            StatusCode = statusCode;
            ContinuationPoint = continuationPoint;
            Refs = refs ?? new ReferenceDescription[0];
        }

        public StatusCode StatusCode { get; }

        /// <summary>Set when the server returned only part of the references: BrowseNext gets the rest.</summary>
        public byte[] ContinuationPoint { get; }

        public ReferenceDescription[] Refs { get; }
    }

    public class MonitoredItemCreateRequest
    {
        public MonitoredItemCreateRequest(ReadValueId itemToMonitor, MonitoringMode mode, uint clientHandle, double samplingInterval, uint queueSize, bool discardOldest)
        {
            ItemToMonitor = itemToMonitor;
            Mode = mode;
            ClientHandle = clientHandle;
            SamplingInterval = samplingInterval;
            QueueSize = queueSize;
            DiscardOldest = discardOldest;
        }

        public ReadValueId ItemToMonitor { get; }

        public MonitoringMode Mode { get; }

        public uint ClientHandle { get; }

        public double SamplingInterval { get; }

        public uint QueueSize { get; }

        public bool DiscardOldest { get; }
    }

    public class MonitoredItemCreateResult
    {
        public MonitoredItemCreateResult(StatusCode statusCode, uint monitoredItemId, double revisedSamplingInterval, uint revisedQueueSize)
        {
            StatusCode = statusCode;
            MonitoredItemId = monitoredItemId;
            RevisedSamplingInterval = revisedSamplingInterval;
            RevisedQueueSize = revisedQueueSize;
        }

        public StatusCode StatusCode { get; }

        public uint MonitoredItemId { get; }

        public double RevisedSamplingInterval { get; }

        public uint RevisedQueueSize { get; }
    }

    /// <summary>A client's or server's description of itself.</summary>
    public class ApplicationDescription
    {
        public ApplicationDescription(string applicationUri, string productUri, LocalizedText applicationName, int applicationType,
            string gatewayServerUri, string discoveryProfileUri, string[] discoveryUrls)
        {
            ApplicationUri = applicationUri;
            ProductUri = productUri;
            ApplicationName = applicationName;
            ApplicationType = applicationType;
            GatewayServerUri = gatewayServerUri;
            DiscoveryProfileUri = discoveryProfileUri;
            DiscoveryUrls = discoveryUrls;
        }

        public string ApplicationUri { get; }

        public string ProductUri { get; }

        public LocalizedText ApplicationName { get; }

        /// <summary>0 server, 1 client, 2 client and server, 3 discovery server.</summary>
        public int ApplicationType { get; }

        public string GatewayServerUri { get; }

        public string DiscoveryProfileUri { get; }

        public string[] DiscoveryUrls { get; }
    }

    public class AnonymousIdentityToken
    {
        public AnonymousIdentityToken(string policyId)
        {
            PolicyId = policyId;
        }

        public string PolicyId { get; }
    }

    public class UserIdentityToken
    {
        public UserIdentityToken(string policyId, string username, byte[] passwordHash, string algorithm)
        {
            PolicyId = policyId;
            Username = username;
            PasswordHash = passwordHash;
            Algorithm = algorithm;
        }

        public string PolicyId { get; }

        public string Username { get; }

        /// <summary>The password bytes (UTF-8 when no algorithm is named, as with SecurityPolicy None).</summary>
        public byte[] PasswordHash { get; }

        public string Algorithm { get; }
    }

    public static class ArrayHelper
    {
        /// <summary>The length elements of data from index on.</summary>
        public static T[] SubArray<T>(T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }
    }

    [Flags]
    public enum LogLevel
    {
        None = 0,
        Info = 1,
        Warn = 2,
        Error = 4
    }

    /// <summary>Where the server writes what it does.</summary>
    public interface ILogger
    {
        bool HasLevel(LogLevel level);

        void Log(LogLevel level, string message);
    }
}
