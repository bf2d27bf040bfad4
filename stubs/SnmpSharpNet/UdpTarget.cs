// Stand-in for UdpTarget, AgentParameters, SecureAgentParameters, TrapAgent and their enumerations
// of the SnmpSharpNet library: an SNMP agent reached over UDP, asked with a PDU and answered within
// a timeout with a number of retries; the community or SNMPv3 user it is asked as; and the sending of
// SNMPv1, v2c and v3 traps. SNMPv3 runs without authentication or privacy (AuthenticationDigests.None,
// PrivacyProtocols.None): the agent's engine id, boots and time are learnt by discovery first.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SnmpSharpNet
{
    public enum AuthenticationDigests
    {
        /// <summary>
        /// This stub has only None, while the library's AuthenticationDigests also offers MD5 and
        /// SHA1.
        /// </summary>
        None
    }

    public enum PrivacyProtocols
    {
        /// <summary>
        /// This stub has only None, while the library's PrivacyProtocols also offers DES and AES.
        /// </summary>
        None
    }

    public interface IAgentParameters
    {
        SnmpVersion Version { get; }
    }

    public class AgentParameters : IAgentParameters
    {
        public AgentParameters(OctetString community)
        {
            Version = SnmpVersion.Ver1;
            Community = community;
        }

        public AgentParameters(SnmpVersion version, OctetString community)
        {
            Version = version;
            Community = community;
        }

        public SnmpVersion Version { get; set; }

        public OctetString Community { get; set; }
    }

    public class SecureAgentParameters : IAgentParameters
    {
        public SnmpVersion Version => SnmpVersion.Ver3;

        public OctetString SecurityName { get; private set; } = new OctetString("");

        public AuthenticationDigests Authentication { get; private set; }

        public PrivacyProtocols Privacy { get; private set; }

        public byte[] EngineId { get; internal set; } = new byte[0];

        public int EngineBoots { get; internal set; }

        public int EngineTime { get; internal set; }

        public OctetString ContextName { get; set; } = new OctetString("");

        /// <summary>
        /// Asks as user securityName with the given digest and privacy protocol; with None for both
        /// the secrets are not used.
        /// </summary>
        public void authPriv(string securityName, AuthenticationDigests authDigest, string authSecret, PrivacyProtocols privProtocol, string privSecret)
        {
            SecurityName = new OctetString(securityName);
            Authentication = authDigest;
            Privacy = privProtocol;
        }
    }

    public class UdpTarget : IDisposable
    {
        private readonly IPEndPoint target;
        private Socket socket;
        private int messageId = new Random().Next(1, int.MaxValue / 2);

        public UdpTarget(IPAddress peer, int port, int timeout, int retry)
        {
            target = new IPEndPoint(peer, port);
            Timeout = timeout;
            Retry = retry;
            socket = new Socket(peer.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
        }

        public int Timeout { get; set; }

        public int Retry { get; set; }

        /// <summary>
        /// Sends the PDU and returns the agent's answer: a community packet for SNMPv1/v2c, an
        /// SnmpV3Packet for SNMPv3. Throws TimeoutException when no answer came after the retries.
        /// </summary>
        public SnmpPacket Request(Pdu pdu, IAgentParameters parameters)
        {
            if (socket == null)
                throw new ObjectDisposedException(nameof(UdpTarget));

            if (parameters is SecureAgentParameters secure)
                return RequestV3(pdu, secure);

            var agent = (AgentParameters)parameters;
            SnmpCommunityPacket packet = agent.Version == SnmpVersion.Ver1 ? new SnmpV1Packet() : new SnmpV2Packet();
            packet.Community = agent.Community;
            packet.SetPdu(pdu);
            byte[] request = packet.encode();

            return Exchange(request, (buf, len) =>
            {
                SnmpCommunityPacket response = agent.Version == SnmpVersion.Ver1 ? new SnmpV1Packet() : new SnmpV2Packet();
                response.decode(buf, len);
                return response.Pdu.RequestId == pdu.RequestId ? response : null;
            });
        }

        private SnmpPacket RequestV3(Pdu pdu, SecureAgentParameters parameters)
        {
            // This stub discovers the engine on its own inside Request whenever no engine id is
            // known yet. It has no separate Discovery method, unlike the library's UdpTarget.
            if (parameters.EngineId.Length == 0)
            {
                // Discovery: an empty request is answered with a Report that carries the agent's
                // engine id, boots and time.
                var probe = new SnmpV3Packet { MessageId = ++messageId, Reportable = true };
                var report = (SnmpV3Packet)Exchange(probe.encode(), (buf, len) => DecodeV3(buf, len, probe.MessageId));
                parameters.EngineId = report.EngineId;
                parameters.EngineBoots = report.EngineBoots;
                parameters.EngineTime = report.EngineTime;
            }

            var scoped = new ScopedPdu(pdu) { ContextEngineId = parameters.EngineId, ContextName = parameters.ContextName.Value };
            var packet = new SnmpV3Packet
            {
                MessageId = ++messageId,
                Reportable = true,
                EngineId = parameters.EngineId,
                EngineBoots = parameters.EngineBoots,
                EngineTime = parameters.EngineTime,
                SecurityName = parameters.SecurityName.Value,
                ScopedPdu = scoped
            };
            return Exchange(packet.encode(), (buf, len) => DecodeV3(buf, len, packet.MessageId));
        }

        private static SnmpPacket DecodeV3(byte[] buf, int len, int expectedMessageId)
        {
            var response = new SnmpV3Packet();
            response.decode(buf, len);
            return response.MessageId == expectedMessageId ? response : null;
        }

        private SnmpPacket Exchange(byte[] request, Func<byte[], int, SnmpPacket> match)
        {
            var buffer = new byte[65535];
            for (int attempt = 0; attempt <= Retry; attempt++)
            {
                socket.SendTo(request, target);
                DateTime deadline = DateTime.UtcNow.AddMilliseconds(Timeout);
                while (true)
                {
                    int remaining = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (remaining <= 0 || !socket.Poll(remaining * 1000, SelectMode.SelectRead))
                        break;
                    EndPoint from = new IPEndPoint(target.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                    int len;
                    try
                    {
                        len = socket.ReceiveFrom(buffer, ref from);
                    }
                    catch (SocketException)
                    {
                        // An ICMP "port unreachable" of an earlier send: nothing listens there.
                        continue;
                    }
                    if (!from.Equals(target))
                        continue;
                    SnmpPacket packet;
                    try
                    {
                        packet = match(buffer, len);
                    }
                    catch (FormatException)
                    {
                        continue;
                    }
                    if (packet != null)
                        return packet;
                }
            }
            // When the retries run out, the library throws an SnmpException rather than the
            // TimeoutException thrown here.
            throw new TimeoutException("Request has reached maximum retries.");
        }

        public void Close()
        {
            socket?.Close();
            socket = null;
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class TrapAgent
    {
        public void SendV1Trap(IpAddress receiver, int receiverPort, string community, Oid senderSysObjectID, IpAddress senderIpAddress, int genericTrap, int specificTrap, uint senderUpTime, VbCollection varList)
        {
            var packet = new SnmpV1TrapPacket { Community = new OctetString(community) };
            packet.Pdu.Enterprise = senderSysObjectID;
            packet.Pdu.AgentAddress = senderIpAddress;
            packet.Pdu.Generic = genericTrap;
            packet.Pdu.Specific = specificTrap;
            packet.Pdu.TimeStamp = senderUpTime;
            packet.Pdu.VbList = varList;
            Send(packet.encode(), receiver, receiverPort);
        }

        public void SendV2Trap(IpAddress receiver, int receiverPort, string community, uint senderUpTime, Oid trapObjectID, VbCollection varList)
        {
            var packet = new SnmpV2Packet { Community = new OctetString(community) };
            packet.SetPdu(new Pdu(PduType.V2Trap) { TrapSysUpTime = senderUpTime, TrapObjectID = trapObjectID, VbList = varList });
            Send(packet.encode(), receiver, receiverPort);
        }

        public void SendV3Trap(IpAddress receiver, int receiverPort, byte[] authoritativeEngineId, int engineBoots, long engineTime, string securityName, uint senderUpTime, Oid trapObjectID, VbCollection varList)
        {
            var pdu = new ScopedPdu(PduType.V2Trap) { TrapSysUpTime = senderUpTime, TrapObjectID = trapObjectID, VbList = varList, ContextEngineId = authoritativeEngineId };
            var packet = new SnmpV3Packet
            {
                MessageId = pdu.RequestId,
                EngineId = authoritativeEngineId,
                EngineBoots = engineBoots,
                EngineTime = (int)engineTime,
                SecurityName = Encoding.UTF8.GetBytes(securityName ?? ""),
                ScopedPdu = pdu
            };
            Send(packet.encode(), receiver, receiverPort);
        }

        private static void Send(byte[] message, IpAddress receiver, int port)
        {
            using (var client = new UdpClient())
                client.Send(message, message.Length, new IPEndPoint((IPAddress)receiver, port));
        }
    }
}
