// Stand-in for LibUA's binary coding: writes and reads the OPC UA binary encoding (built-in types, node ids,
// variants, data values, request and response headers, and the structures of the services used here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LibUA.Core
{
    /// <summary>Binary encoding ids (namespace 0) of the messages and structures this library sends.</summary>
    public static class RequestCode
    {
        public const uint ServiceFault = 397;
        public const uint AnonymousIdentityToken = 321;
        public const uint UserNameIdentityToken = 324;
        public const uint GetEndpointsRequest = 428;
        public const uint GetEndpointsResponse = 431;
        public const uint OpenSecureChannelRequest = 446;
        public const uint OpenSecureChannelResponse = 449;
        public const uint CloseSecureChannelRequest = 452;
        public const uint CreateSessionRequest = 461;
        public const uint CreateSessionResponse = 464;
        public const uint ActivateSessionRequest = 467;
        public const uint ActivateSessionResponse = 470;
        public const uint CloseSessionRequest = 473;
        public const uint CloseSessionResponse = 476;
        public const uint BrowseRequest = 527;
        public const uint BrowseResponse = 530;
        public const uint BrowseNextRequest = 533;
        public const uint BrowseNextResponse = 536;
        public const uint ReadRequest = 631;
        public const uint ReadResponse = 634;
        public const uint WriteRequest = 673;
        public const uint WriteResponse = 676;
        public const uint CreateMonitoredItemsRequest = 751;
        public const uint CreateMonitoredItemsResponse = 754;
        public const uint DeleteMonitoredItemsRequest = 781;
        public const uint DeleteMonitoredItemsResponse = 784;
        public const uint CreateSubscriptionRequest = 787;
        public const uint CreateSubscriptionResponse = 790;
        public const uint DataChangeNotification = 811;
        public const uint PublishRequest = 826;
        public const uint PublishResponse = 829;
        public const uint DeleteSubscriptionsRequest = 847;
        public const uint DeleteSubscriptionsResponse = 850;
        public const uint CallRequest = 712;
        public const uint CallResponse = 715;
    }

    public class RequestHeader
    {
        public NodeId AuthenticationToken = NodeId.Zero;
        public DateTime Timestamp = DateTime.UtcNow;
        public uint RequestHandle;
        public uint TimeoutHint;
    }

    public class ResponseHeader
    {
        public DateTime Timestamp = DateTime.UtcNow;
        public uint RequestHandle;
        public uint ServiceResult;
    }

    public class EndpointDescription
    {
        public string EndpointUrl;
        public ApplicationDescription Server;
        public byte[] ServerCertificate;
        public MessageSecurityMode SecurityMode = MessageSecurityMode.None;
        public string SecurityPolicyUri = Types.SLSecurityPolicyUriNone;
        public (string PolicyId, UserTokenType TokenType)[] UserIdentityTokens = new (string, UserTokenType)[0];
        public string TransportProfileUri = Types.TransportProfileBinary;
        public byte SecurityLevel;
    }

    public sealed class Encoder
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly BinaryWriter writer;

        public Encoder()
        {
            writer = new BinaryWriter(stream);
        }

        public byte[] ToArray() => stream.ToArray();

        public void Boolean(bool v) => writer.Write((byte)(v ? 1 : 0));
        public void Byte(byte v) => writer.Write(v);
        public void UInt16(ushort v) => writer.Write(v);
        public void Int32(int v) => writer.Write(v);
        public void UInt32(uint v) => writer.Write(v);
        public void Int64(long v) => writer.Write(v);
        public void Double(double v) => writer.Write(v);
        public void Raw(byte[] bytes) => writer.Write(bytes);

        public void String(string v)
        {
            if (v == null)
            {
                writer.Write(-1);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(v);
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }

        public void ByteString(byte[] v)
        {
            if (v == null)
            {
                writer.Write(-1);
                return;
            }
            writer.Write(v.Length);
            writer.Write(v);
        }

        public void DateTime(DateTime? v)
        {
            // Null, and times at or before the 1601 file-time epoch, go out as 0. OPC UA also
            // sends the latest times as Int64.MaxValue, which this stub does not do.
            writer.Write(v.HasValue && v.Value > System.DateTime.FromFileTimeUtc(0) ? v.Value.ToUniversalTime().ToFileTimeUtc() : 0L);
        }

        public void Guid(Guid v) => writer.Write(v.ToByteArray());

        public void Array<T>(IList<T> items, Action<T> write)
        {
            if (items == null)
            {
                writer.Write(-1);
                return;
            }
            writer.Write(items.Count);
            foreach (T item in items)
                write(item);
        }

        public void NodeId(NodeId id)
        {
            id = id ?? Core.NodeId.Zero;
            switch (id.IdType)
            {
                case NodeIdNetType.Numeric:
                    if (id.NamespaceIndex == 0 && id.NumericIdentifier <= 0xFF)
                    {
                        Byte(0);
                        Byte((byte)id.NumericIdentifier);
                    }
                    else if (id.NamespaceIndex <= 0xFF && id.NumericIdentifier <= 0xFFFF)
                    {
                        Byte(1);
                        Byte((byte)id.NamespaceIndex);
                        UInt16((ushort)id.NumericIdentifier);
                    }
                    else
                    {
                        Byte(2);
                        UInt16(id.NamespaceIndex);
                        UInt32(id.NumericIdentifier);
                    }
                    break;
                case NodeIdNetType.String:
                    Byte(3);
                    UInt16(id.NamespaceIndex);
                    String(id.StringIdentifier);
                    break;
                case NodeIdNetType.Guid:
                    Byte(4);
                    UInt16(id.NamespaceIndex);
                    Guid(id.GuidIdentifier);
                    break;
                default:
                    Byte(5);
                    UInt16(id.NamespaceIndex);
                    ByteString(id.ByteStringIdentifier);
                    break;
            }
        }

        /// <summary>An ExpandedNodeId without namespace URI and server index.</summary>
        public void ExpandedNodeId(NodeId id) => NodeId(id);

        public void QualifiedName(QualifiedName name)
        {
            UInt16(name?.NamespaceIndex ?? 0);
            String(name?.Name);
        }

        public void LocalizedText(LocalizedText text)
        {
            byte mask = (byte)((text?.Locale != null ? 1 : 0) | (text?.Text != null ? 2 : 0));
            Byte(mask);
            if ((mask & 1) != 0)
                String(text.Locale);
            if ((mask & 2) != 0)
                String(text.Text);
        }

        /// <summary>An ExtensionObject holding the given binary body (or none).</summary>
        public void ExtensionObject(uint typeId, byte[] body)
        {
            if (body == null)
            {
                NodeId(Core.NodeId.Zero);
                Byte(0);
                return;
            }
            NodeId(new NodeId(typeId));
            Byte(1);
            ByteString(body);
        }

        public void DiagnosticInfos() => Int32(0);

        public void Variant(object value)
        {
            if (value == null)
            {
                Byte(0);
                return;
            }
            if (value is byte[] bytes)
            {
                Byte(15);
                ByteString(bytes);
                return;
            }
            // Arrays go out without the ArrayDimensions field, so a multi-dimensional array is
            // written flat, with its elements in order.
            if (value is System.Array array)
            {
                byte elementType = VariantType(array.GetType().GetElementType());
                Byte((byte)(elementType | 0x80));
                Int32(array.Length);
                foreach (object element in array)
                    VariantScalar(elementType, element);
                return;
            }
            byte type = VariantType(value.GetType());
            Byte(type);
            VariantScalar(type, value);
        }

        /// <summary>
        /// Only these types can be written. The other OPC UA built-in types (XmlElement,
        /// ExpandedNodeId, ExtensionObject, DataValue, Variant, DiagnosticInfo) and any other CLR
        /// type throw NotSupportedException. Enums go as Int32, as OPC UA encodes enumerations.
        /// </summary>
        internal static byte VariantType(Type type)
        {
            if (type.IsEnum) return 6;
            if (type == typeof(bool)) return 1;
            if (type == typeof(sbyte)) return 2;
            if (type == typeof(byte)) return 3;
            if (type == typeof(short)) return 4;
            if (type == typeof(ushort)) return 5;
            if (type == typeof(int)) return 6;
            if (type == typeof(uint)) return 7;
            if (type == typeof(long)) return 8;
            if (type == typeof(ulong)) return 9;
            if (type == typeof(float)) return 10;
            if (type == typeof(double)) return 11;
            if (type == typeof(string)) return 12;
            if (type == typeof(DateTime)) return 13;
            if (type == typeof(Guid)) return 14;
            if (type == typeof(byte[])) return 15;
            if (type == typeof(NodeId)) return 17;
            if (type == typeof(StatusCode)) return 19;
            if (type == typeof(QualifiedName)) return 20;
            if (type == typeof(LocalizedText)) return 21;
            throw new NotSupportedException("No OPC UA variant type for " + type);
        }

        private void VariantScalar(byte type, object v)
        {
            switch (type)
            {
                case 1: Boolean((bool)v); break;
                case 2: writer.Write((sbyte)v); break;
                case 3: writer.Write((byte)v); break;
                case 4: writer.Write((short)v); break;
                case 5: writer.Write((ushort)v); break;
                case 6: writer.Write(Convert.ToInt32(v)); break;
                case 7: writer.Write((uint)v); break;
                case 8: writer.Write((long)v); break;
                case 9: writer.Write((ulong)v); break;
                case 10: writer.Write((float)v); break;
                case 11: writer.Write((double)v); break;
                case 12: String((string)v); break;
                case 13: DateTime((DateTime)v); break;
                case 14: Guid((Guid)v); break;
                case 15: ByteString((byte[])v); break;
                case 17: NodeId((NodeId)v); break;
                case 19: UInt32((uint)(StatusCode)v); break;
                case 20: QualifiedName((QualifiedName)v); break;
                case 21: LocalizedText((LocalizedText)v); break;
            }
        }

        public void DataValue(DataValue dv)
        {
            byte mask = 0;
            if (dv?.Value != null) mask |= 1;
            if (dv?.StatusCode != null) mask |= 2;
            if (dv?.SourceTimestamp != null) mask |= 4;
            if (dv?.ServerTimestamp != null) mask |= 8;
            Byte(mask);
            if ((mask & 1) != 0) Variant(dv.Value);
            if ((mask & 2) != 0) UInt32((uint)dv.StatusCode.Value);
            if ((mask & 4) != 0) DateTime(dv.SourceTimestamp);
            if ((mask & 8) != 0) DateTime(dv.ServerTimestamp);
        }

        public void RequestHeader(RequestHeader h)
        {
            NodeId(h.AuthenticationToken);
            DateTime(h.Timestamp);
            UInt32(h.RequestHandle);
            // ReturnDiagnostics is always sent as 0, AuditEntryId as null, and no additional
            // header is sent, since the class has no fields for them.
            UInt32(0);
            String(null);
            UInt32(h.TimeoutHint);
            ExtensionObject(0, null);
        }

        public void ResponseHeader(ResponseHeader h)
        {
            DateTime(h.Timestamp);
            UInt32(h.RequestHandle);
            UInt32(h.ServiceResult);
            // The service diagnostics go out empty and the string table as a null array.
            Byte(0);
            Int32(-1);
            ExtensionObject(0, null);
        }

        public void ApplicationDescription(ApplicationDescription d)
        {
            String(d?.ApplicationUri);
            String(d?.ProductUri);
            LocalizedText(d?.ApplicationName);
            Int32(d?.ApplicationType ?? 0);
            String(d?.GatewayServerUri);
            String(d?.DiscoveryProfileUri);
            Array(d?.DiscoveryUrls, String);
        }

        public void EndpointDescription(EndpointDescription e)
        {
            String(e.EndpointUrl);
            ApplicationDescription(e.Server);
            ByteString(e.ServerCertificate);
            Int32((int)e.SecurityMode);
            String(e.SecurityPolicyUri);
            Array(e.UserIdentityTokens, t =>
            {
                String(t.PolicyId);
                Int32((int)t.TokenType);
                // Each user token policy's IssuedTokenType, IssuerEndpointUrl and
                // SecurityPolicyUri are written as null; the tuple keeps only the policy id and
                // the token type.
                String(null);
                String(null);
                String(null);
            });
            String(e.TransportProfileUri);
            Byte(e.SecurityLevel);
        }

        public void ReadValueId(ReadValueId r)
        {
            NodeId(r.NodeId);
            UInt32((uint)r.AttributeId);
            String(r.IndexRange);
            QualifiedName(r.DataEncoding);
        }

        public void BrowseResult(BrowseResult r)
        {
            UInt32((uint)r.StatusCode);
            ByteString(r.ContinuationPoint);
            Array(r.Refs, d =>
            {
                NodeId(d.ReferenceTypeId);
                Boolean(d.IsForward);
                ExpandedNodeId(d.TargetId);
                QualifiedName(d.BrowseName);
                LocalizedText(d.DisplayName);
                Int32((int)d.NodeClass);
                ExpandedNodeId(d.TypeDefinition);
            });
        }
    }

    public sealed class Decoder
    {
        private readonly BinaryReader reader;

        public Decoder(byte[] data, int offset = 0)
        {
            reader = new BinaryReader(new MemoryStream(data, offset, data.Length - offset));
        }

        public bool Boolean() => reader.ReadByte() != 0;
        public byte Byte() => reader.ReadByte();
        public ushort UInt16() => reader.ReadUInt16();
        public int Int32() => reader.ReadInt32();
        public uint UInt32() => reader.ReadUInt32();
        public long Int64() => reader.ReadInt64();
        public double Double() => reader.ReadDouble();

        public string String()
        {
            int length = reader.ReadInt32();
            return length < 0 ? null : Encoding.UTF8.GetString(reader.ReadBytes(length));
        }

        public byte[] ByteString()
        {
            int length = reader.ReadInt32();
            return length < 0 ? null : reader.ReadBytes(length);
        }

        public DateTime DateTime()
        {
            // 0 and negative values give DateTime.MinValue. OPC UA's Int64.MaxValue for the latest
            // time is not turned into DateTime.MaxValue here.
            long ticks = reader.ReadInt64();
            return ticks <= 0 ? System.DateTime.MinValue : System.DateTime.FromFileTimeUtc(ticks);
        }

        public Guid Guid() => new Guid(reader.ReadBytes(16));

        public T[] Array<T>(Func<T> read)
        {
            int count = reader.ReadInt32();
            if (count < 0)
                return null;
            T[] items = new T[count];
            for (int i = 0; i < count; i++)
                items[i] = read();
            return items;
        }

        public NodeId NodeId()
        {
            byte encoding = Byte();
            switch (encoding & 0x3F)
            {
                case 0: return new NodeId(0, Byte());
                case 1: { byte ns = Byte(); return new NodeId(ns, UInt16()); }
                case 2: { ushort ns = UInt16(); return new NodeId(ns, UInt32()); }
                case 3: { ushort ns = UInt16(); return new NodeId(ns, String()); }
                case 4: { ushort ns = UInt16(); return new NodeId(ns, Guid()); }
                case 5: { ushort ns = UInt16(); return new NodeId(ns, ByteString()); }
                default: throw new InvalidDataException("Node id encoding " + encoding);
            }
        }

        public NodeId ExpandedNodeId()
        {
            byte encoding = reader.ReadByte();
            // Steps back so that NodeId() reads the same byte with its two flag bits masked off.
            // The namespace URI and server index that those flags announce are then read and
            // dropped.
            reader.BaseStream.Position--;
            NodeId id = NodeId();
            if ((encoding & 0x80) != 0)
                String();
            if ((encoding & 0x40) != 0)
                UInt32();
            return id;
        }

        public QualifiedName QualifiedName()
        {
            ushort ns = UInt16();
            return new QualifiedName(ns, String());
        }

        public LocalizedText LocalizedText()
        {
            byte mask = Byte();
            string locale = (mask & 1) != 0 ? String() : null;
            string text = (mask & 2) != 0 ? String() : null;
            return new LocalizedText(locale, text);
        }

        /// <summary>Reads an ExtensionObject: its type id and binary body (null when it has none).</summary>
        public (uint TypeId, byte[] Body) ExtensionObject()
        {
            NodeId type = NodeId();
            byte encoding = Byte();
            byte[] body = encoding == 0 ? null : ByteString();
            return (type.NumericIdentifier, body);
        }

        public void DiagnosticInfo()
        {
            // Every field is read only to skip it, and the inner diagnostic info (0x40) is skipped
            // by recursion, so none of a server's diagnostics reach the caller.
            byte mask = Byte();
            if ((mask & 0x01) != 0) Int32();
            if ((mask & 0x02) != 0) Int32();
            if ((mask & 0x04) != 0) Int32();
            if ((mask & 0x08) != 0) Int32();
            if ((mask & 0x10) != 0) String();
            if ((mask & 0x20) != 0) UInt32();
            if ((mask & 0x40) != 0) DiagnosticInfo();
        }

        public void DiagnosticInfos() => Array(() => { DiagnosticInfo(); return 0; });

        public object Variant()
        {
            byte mask = Byte();
            byte type = (byte)(mask & 0x3F);
            if (type == 0)
                return null;
            if ((mask & 0x80) == 0)
                return VariantScalar(type);
            int count = Int32();
            // Types 16, 18 and 22 to 25 have no CLR type here, so an array of them comes back as
            // object[].
            Type elementType = ClrType(type);
            System.Array array = System.Array.CreateInstance(elementType, Math.Max(count, 0));
            for (int i = 0; i < count; i++)
                array.SetValue(VariantScalar(type), i);
            // Array dimensions are read and dropped, so a multi-dimensional value comes back as a
            // flat one-dimensional array.
            if ((mask & 0x40) != 0)
                Array(Int32);
            return array;
        }

        private static Type ClrType(byte type)
        {
            switch (type)
            {
                case 1: return typeof(bool);
                case 2: return typeof(sbyte);
                case 3: return typeof(byte);
                case 4: return typeof(short);
                case 5: return typeof(ushort);
                case 6: return typeof(int);
                case 7: return typeof(uint);
                case 8: return typeof(long);
                case 9: return typeof(ulong);
                case 10: return typeof(float);
                case 11: return typeof(double);
                case 12: return typeof(string);
                case 13: return typeof(DateTime);
                case 14: return typeof(Guid);
                case 15: return typeof(byte[]);
                case 17: return typeof(NodeId);
                case 19: return typeof(StatusCode);
                case 20: return typeof(QualifiedName);
                case 21: return typeof(LocalizedText);
                default: return typeof(object);
            }
        }

        private object VariantScalar(byte type)
        {
            switch (type)
            {
                case 1: return Boolean();
                case 2: return reader.ReadSByte();
                case 3: return reader.ReadByte();
                case 4: return reader.ReadInt16();
                case 5: return reader.ReadUInt16();
                case 6: return reader.ReadInt32();
                case 7: return reader.ReadUInt32();
                case 8: return reader.ReadInt64();
                case 9: return reader.ReadUInt64();
                case 10: return reader.ReadSingle();
                case 11: return reader.ReadDouble();
                case 12: return String();
                case 13: return DateTime();
                case 14: return Guid();
                case 15: return ByteString();
                // XmlElement comes back as a plain string.
                case 16: return String();
                case 17: return NodeId();
                // An ExpandedNodeId comes back as a NodeId, without its namespace URI and server
                // index.
                case 18: return ExpandedNodeId();
                case 19: return (StatusCode)UInt32();
                case 20: return QualifiedName();
                case 21: return LocalizedText();
                // An ExtensionObject gives only its body, without its type id; a DiagnosticInfo
                // gives null.
                case 22: return ExtensionObject().Body;
                case 23: return DataValue();
                case 24: return Variant();
                case 25: DiagnosticInfo(); return null;
                default: throw new InvalidDataException("Variant type " + type);
            }
        }

        public DataValue DataValue()
        {
            byte mask = Byte();
            DataValue dv = new DataValue();
            if ((mask & 1) != 0) dv.Value = Variant();
            if ((mask & 2) != 0) dv.StatusCode = (StatusCode)UInt32();
            if ((mask & 4) != 0) dv.SourceTimestamp = DateTime();
            // The picosecond fields are read and dropped; the encoder never writes them.
            if ((mask & 0x10) != 0) UInt16();
            if ((mask & 8) != 0) dv.ServerTimestamp = DateTime();
            if ((mask & 0x20) != 0) UInt16();
            return dv;
        }

        public RequestHeader RequestHeader()
        {
            RequestHeader h = new RequestHeader { AuthenticationToken = NodeId(), Timestamp = DateTime(), RequestHandle = UInt32() };
            // ReturnDiagnostics, AuditEntryId and the additional header are read and dropped.
            UInt32();
            String();
            h.TimeoutHint = UInt32();
            ExtensionObject();
            return h;
        }

        public ResponseHeader ResponseHeader()
        {
            ResponseHeader h = new ResponseHeader { Timestamp = DateTime(), RequestHandle = UInt32(), ServiceResult = UInt32() };
            // The service diagnostics, the string table and the additional header are read and
            // dropped, so the header keeps only the timestamp, the handle and the result.
            DiagnosticInfo();
            Array(String);
            ExtensionObject();
            return h;
        }

        public ApplicationDescription ApplicationDescription()
        {
            string uri = String();
            string product = String();
            LocalizedText name = LocalizedText();
            int type = Int32();
            string gateway = String();
            string discoveryProfile = String();
            return new ApplicationDescription(uri, product, name, type, gateway, discoveryProfile, Array(String));
        }

        public EndpointDescription EndpointDescription()
        {
            EndpointDescription e = new EndpointDescription
            {
                EndpointUrl = String(),
                Server = ApplicationDescription(),
                ServerCertificate = ByteString(),
                SecurityMode = (MessageSecurityMode)Int32(),
                SecurityPolicyUri = String()
            };
            e.UserIdentityTokens = Array(() =>
            {
                string policyId = String();
                UserTokenType tokenType = (UserTokenType)Int32();
                String();
                String();
                String();
                return (policyId, tokenType);
            });
            e.TransportProfileUri = String();
            e.SecurityLevel = Byte();
            return e;
        }

        public ReadValueId ReadValueId()
        {
            NodeId id = NodeId();
            NodeAttribute attribute = (NodeAttribute)UInt32();
            string range = String();
            return new ReadValueId(id, attribute, range, QualifiedName());
        }

        public BrowseResult BrowseResult()
        {
            StatusCode status = (StatusCode)UInt32();
            byte[] continuation = ByteString();
            ReferenceDescription[] refs = Array(() =>
            {
                NodeId referenceType = NodeId();
                bool forward = Boolean();
                NodeId target = ExpandedNodeId();
                QualifiedName browseName = QualifiedName();
                LocalizedText displayName = LocalizedText();
                NodeClass nodeClass = (NodeClass)Int32();
                return new ReferenceDescription(referenceType, forward, target, browseName, displayName, nodeClass, ExpandedNodeId());
            });
            return new BrowseResult(status, continuation, refs);
        }
    }
}
