// Stand-in for LibUA's Client (namespace LibUA): an OPC UA client over TCP with SecurityPolicy None. It
// connects, opens a secure channel, creates and activates a session (anonymous or user name), reads,
// writes, browses, and keeps subscriptions whose data changes it hands to NotifyDataChangeNotifications.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using LibUA.Core;

namespace LibUA
{
    public partial class Client : IDisposable
    {
        private const int BufferSize = 1 << 16;

        private readonly string target;
        private readonly int port;
        private readonly int timeoutSeconds;
        private readonly ConcurrentDictionary<uint, TaskCompletionSource<UaMessage>> pending = new ConcurrentDictionary<uint, TaskCompletionSource<UaMessage>>();
        private readonly ConcurrentDictionary<uint, bool> publishRequests = new ConcurrentDictionary<uint, bool>();
        private readonly object publishLock = new object();
        private readonly List<(uint SubscriptionId, uint Sequence)> acknowledgements = new List<(uint, uint)>();
        private TcpClient tcp;
        private SecureChannel channel;
        private Thread receiver;
        private NodeId authenticationToken = NodeId.Zero;
        private int requestId;
        private int requestHandle;
        private int subscriptionCount;
        private int publishesOutstanding;

        public Client(string target, int port, int timeoutSeconds)
        {
            this.target = target;
            this.port = port;
            this.timeoutSeconds = timeoutSeconds;
        }

        public bool IsConnected => tcp != null && tcp.Connected && channel != null;

        public string EndpointUrl => "opc.tcp://" + target + ":" + port;

        /// <summary>The server's endpoints as CreateSession told them.</summary>
        public EndpointDescription[] ServerEndpoints { get; private set; }

        /// <summary>Opens the TCP connection and exchanges Hello and Acknowledge.</summary>
        public StatusCode Connect()
        {
            try
            {
                tcp = new TcpClient { NoDelay = true, ReceiveTimeout = 0, SendTimeout = timeoutSeconds * 1000 };
                if (!tcp.ConnectAsync(target, port).Wait(TimeSpan.FromSeconds(timeoutSeconds)))
                {
                    Disconnect();
                    return StatusCode.BadTimeout;
                }
                channel = new SecureChannel(tcp.GetStream());
                channel.SendHello(EndpointUrl, BufferSize);
                UaMessage answer = channel.Receive();
                if (answer.Type == "ERR")
                {
                    Disconnect();
                    return (StatusCode)new Decoder(answer.Payload).UInt32();
                }
                if (answer.Type != "ACK")
                {
                    Disconnect();
                    return StatusCode.BadTcpMessageTypeInvalid;
                }
                receiver = new Thread(ReceiveLoop) { IsBackground = true, Name = "LibUA client " + EndpointUrl };
                receiver.Start();
                return StatusCode.Good;
            }
            catch (Exception e) when (e is SocketException || e is IOException || e is AggregateException)
            {
                Disconnect();
                return StatusCode.BadNotConnected;
            }
        }

        /// <summary>Opens the secure channel; only SecurityPolicy None (no certificates) is supported.</summary>
        public StatusCode OpenSecureChannel(MessageSecurityMode messageSecurityMode, string securityPolicyUri, byte[] serverCertificate)
        {
            // Any other mode or policy is refused before anything is sent, and serverCertificate
            // is never read. The library's client, by contrast, also opens signed and encrypted
            // channels under the security policies it supports, using the server certificate.
            if (messageSecurityMode != MessageSecurityMode.None || (securityPolicyUri != null && securityPolicyUri != Types.SLSecurityPolicyUriNone))
                return StatusCode.BadSecurityPolicyRejected;
            Encoder e = Begin(RequestCode.OpenSecureChannelRequest);
            e.UInt32(0);
            e.Int32(0);
            e.Int32((int)MessageSecurityMode.None);
            e.ByteString(new byte[0]);
            e.UInt32(3600000);
            Decoder d = Call("OPN", e, RequestCode.OpenSecureChannelResponse, out StatusCode status);
            if (d == null)
                return status;
            d.UInt32();
            channel.ChannelId = d.UInt32();
            channel.TokenId = d.UInt32();
            return StatusCode.Good;
        }

        public StatusCode CreateSession(ApplicationDescription clientDescription, string sessionName, int requestedSessionTimeout)
        {
            Encoder e = Begin(RequestCode.CreateSessionRequest);
            e.ApplicationDescription(clientDescription);
            e.String(null);
            e.String(EndpointUrl);
            e.String(sessionName);
            e.ByteString(Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray());
            e.ByteString(null);
            e.Double(requestedSessionTimeout);
            e.UInt32(0);
            Decoder d = Call("MSG", e, RequestCode.CreateSessionResponse, out StatusCode status);
            if (d == null)
                return status;
            d.NodeId();
            authenticationToken = d.NodeId();
            d.Double();
            d.ByteString();
            d.ByteString();
            ServerEndpoints = d.Array(d.EndpointDescription);
            return StatusCode.Good;
        }

        /// <summary>Activates the session with an AnonymousIdentityToken or a UserIdentityToken.</summary>
        public StatusCode ActivateSession(object identityToken, string[] localeIds)
        {
            Encoder e = Begin(RequestCode.ActivateSessionRequest);
            e.String(null);
            e.ByteString(null);
            e.Int32(0);
            e.Array(localeIds, e.String);
            Encoder token = new Encoder();
            if (identityToken is UserIdentityToken user)
            {
                token.String(user.PolicyId);
                token.String(user.Username);
                token.ByteString(user.PasswordHash);
                token.String(user.Algorithm);
                e.ExtensionObject(RequestCode.UserNameIdentityToken, token.ToArray());
            }
            else
            {
                token.String((identityToken as AnonymousIdentityToken)?.PolicyId ?? "0");
                e.ExtensionObject(RequestCode.AnonymousIdentityToken, token.ToArray());
            }
            e.String(null);
            e.ByteString(null);
            Decoder d = Call("MSG", e, RequestCode.ActivateSessionResponse, out StatusCode status);
            return d == null ? status : StatusCode.Good;
        }

        public StatusCode Read(ReadValueId[] readValueIds, out DataValue[] results)
        {
            results = null;
            Encoder e = Begin(RequestCode.ReadRequest);
            e.Double(0);
            e.Int32((int)TimestampsToReturn.Both);
            e.Array(readValueIds, e.ReadValueId);
            Decoder d = Call("MSG", e, RequestCode.ReadResponse, out StatusCode status);
            if (d == null)
                return status;
            results = d.Array(d.DataValue);
            return StatusCode.Good;
        }

        public StatusCode Write(WriteValue[] writeValues, out uint[] respStatuses)
        {
            respStatuses = null;
            Encoder e = Begin(RequestCode.WriteRequest);
            e.Array(writeValues, w =>
            {
                e.NodeId(w.NodeId);
                e.UInt32((uint)w.AttributeId);
                e.String(w.IndexRange);
                e.DataValue(w.Value);
            });
            Decoder d = Call("MSG", e, RequestCode.WriteResponse, out StatusCode status);
            if (d == null)
                return status;
            respStatuses = d.Array(d.UInt32);
            return StatusCode.Good;
        }

        public StatusCode Browse(BrowseDescription[] requests, uint requestedMaxReferencesPerNode, out BrowseResult[] results)
        {
            results = null;
            Encoder e = Begin(RequestCode.BrowseRequest);
            e.NodeId(NodeId.Zero);
            e.DateTime(null);
            e.UInt32(0);
            e.UInt32(requestedMaxReferencesPerNode);
            e.Array(requests, b =>
            {
                e.NodeId(b.Id);
                e.Int32((int)b.Direction);
                e.NodeId(b.ReferenceType);
                e.Boolean(b.IncludeSubtypes);
                e.UInt32(b.NodeClassMask);
                e.UInt32(b.ResultMask);
            });
            Decoder d = Call("MSG", e, RequestCode.BrowseResponse, out StatusCode status);
            if (d == null)
                return status;
            results = d.Array(d.BrowseResult);
            return StatusCode.Good;
        }

        public StatusCode BrowseNext(IList<byte[]> continuationPoints, bool releaseContinuationPoints, out BrowseResult[] results)
        {
            results = null;
            Encoder e = Begin(RequestCode.BrowseNextRequest);
            e.Boolean(releaseContinuationPoints);
            e.Array(continuationPoints, e.ByteString);
            Decoder d = Call("MSG", e, RequestCode.BrowseNextResponse, out StatusCode status);
            if (d == null)
                return status;
            results = d.Array(d.BrowseResult);
            return StatusCode.Good;
        }

        public StatusCode CreateSubscription(double requestedPublishingInterval, uint requestedLifetimeCount, uint requestedMaxKeepAliveCount,
            uint maxNotificationsPerPublish, bool publishingEnabled, byte priority, out uint subscriptionId)
        {
            subscriptionId = 0;
            Encoder e = Begin(RequestCode.CreateSubscriptionRequest);
            e.Double(requestedPublishingInterval);
            e.UInt32(requestedLifetimeCount);
            e.UInt32(requestedMaxKeepAliveCount);
            e.UInt32(maxNotificationsPerPublish);
            e.Boolean(publishingEnabled);
            e.Byte(priority);
            Decoder d = Call("MSG", e, RequestCode.CreateSubscriptionResponse, out StatusCode status);
            if (d == null)
                return status;
            subscriptionId = d.UInt32();
            Interlocked.Increment(ref subscriptionCount);
            // Two publish requests stay with the server so a notification can go out while the next is asked for.
            while (Volatile.Read(ref publishesOutstanding) < 2)
                SendPublish();
            return StatusCode.Good;
        }

        public StatusCode CreateMonitoredItems(uint subscriptionId, TimestampsToReturn timestampsToReturn, MonitoredItemCreateRequest[] requests,
            out MonitoredItemCreateResult[] results)
        {
            results = null;
            Encoder e = Begin(RequestCode.CreateMonitoredItemsRequest);
            e.UInt32(subscriptionId);
            e.Int32((int)timestampsToReturn);
            e.Array(requests, r =>
            {
                e.ReadValueId(r.ItemToMonitor);
                e.Int32((int)r.Mode);
                e.UInt32(r.ClientHandle);
                e.Double(r.SamplingInterval);
                e.ExtensionObject(0, null);
                e.UInt32(r.QueueSize);
                e.Boolean(r.DiscardOldest);
            });
            Decoder d = Call("MSG", e, RequestCode.CreateMonitoredItemsResponse, out StatusCode status);
            if (d == null)
                return status;
            results = d.Array(() =>
            {
                StatusCode itemStatus = (StatusCode)d.UInt32();
                uint id = d.UInt32();
                double sampling = d.Double();
                uint queue = d.UInt32();
                d.ExtensionObject();
                return new MonitoredItemCreateResult(itemStatus, id, sampling, queue);
            });
            return StatusCode.Good;
        }

        public StatusCode DeleteMonitoredItems(uint subscriptionId, uint[] monitoredItemIds, out uint[] respStatuses)
        {
            respStatuses = null;
            Encoder e = Begin(RequestCode.DeleteMonitoredItemsRequest);
            e.UInt32(subscriptionId);
            e.Array(monitoredItemIds, e.UInt32);
            Decoder d = Call("MSG", e, RequestCode.DeleteMonitoredItemsResponse, out StatusCode status);
            if (d == null)
                return status;
            respStatuses = d.Array(d.UInt32);
            return StatusCode.Good;
        }

        public StatusCode DeleteSubscription(uint[] subscriptionIds, out uint[] respStatuses)
        {
            respStatuses = null;
            Encoder e = Begin(RequestCode.DeleteSubscriptionsRequest);
            e.Array(subscriptionIds, e.UInt32);
            Decoder d = Call("MSG", e, RequestCode.DeleteSubscriptionsResponse, out StatusCode status);
            if (d == null)
                return status;
            respStatuses = d.Array(d.UInt32);
            Interlocked.Add(ref subscriptionCount, -respStatuses.Count(s => Types.StatusCodeIsGood(s)));
            return StatusCode.Good;
        }

        /// <summary>Called from the receiving thread with the data changes of one publish response.</summary>
        public virtual void NotifyDataChangeNotifications(uint subscriptionId, uint[] clientHandles, DataValue[] notifications)
        {
        }

        /// <summary>Called when the connection is lost (not after Disconnect).</summary>
        public virtual void ConnectionClosed()
        {
        }

        public StatusCode CloseSession()
        {
            Encoder e = Begin(RequestCode.CloseSessionRequest);
            e.Boolean(true);
            Decoder d = Call("MSG", e, RequestCode.CloseSessionResponse, out StatusCode status);
            authenticationToken = NodeId.Zero;
            subscriptionCount = 0;
            return d == null ? status : StatusCode.Good;
        }

        public void Disconnect()
        {
            SecureChannel open = channel;
            channel = null;
            try
            {
                if (open != null && tcp != null && tcp.Connected)
                {
                    Encoder e = new Encoder();
                    e.NodeId(new NodeId(RequestCode.CloseSecureChannelRequest));
                    e.RequestHeader(new RequestHeader { AuthenticationToken = authenticationToken });
                    open.Send("CLO", (uint)Interlocked.Increment(ref requestId), e.ToArray());
                }
            }
            catch (IOException)
            {
            }
            tcp?.Close();
            tcp = null;
            foreach (var waiting in pending.Values)
                waiting.TrySetResult(null);
            pending.Clear();
        }

        public void Dispose() => Disconnect();

        private Encoder Begin(uint requestType)
        {
            Encoder e = new Encoder();
            e.NodeId(new NodeId(requestType));
            e.RequestHeader(new RequestHeader
            {
                AuthenticationToken = authenticationToken,
                RequestHandle = (uint)Interlocked.Increment(ref requestHandle),
                TimeoutHint = (uint)timeoutSeconds * 1000
            });
            return e;
        }

        /// <summary>Sends a request and waits for its response; returns the decoder placed after the response
        /// header, or null with the failure in status.</summary>
        private Decoder Call(string messageType, Encoder request, uint responseType, out StatusCode status)
        {
            SecureChannel open = channel;
            if (open == null)
            {
                status = StatusCode.BadNotConnected;
                return null;
            }
            uint id = (uint)Interlocked.Increment(ref requestId);
            var completion = new TaskCompletionSource<UaMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            pending[id] = completion;
            try
            {
                open.Send(messageType, id, request.ToArray());
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                pending.TryRemove(id, out _);
                status = StatusCode.BadConnectionClosed;
                return null;
            }
            if (!completion.Task.Wait(TimeSpan.FromSeconds(timeoutSeconds)))
            {
                pending.TryRemove(id, out _);
                status = StatusCode.BadTimeout;
                return null;
            }
            UaMessage answer = completion.Task.Result;
            if (answer == null)
            {
                status = StatusCode.BadConnectionClosed;
                return null;
            }
            return OpenResponse(answer, responseType, out status);
        }

        private static Decoder OpenResponse(UaMessage answer, uint responseType, out StatusCode status)
        {
            Decoder d = new Decoder(answer.Payload);
            uint type = d.NodeId().NumericIdentifier;
            ResponseHeader header = d.ResponseHeader();
            if (type == RequestCode.ServiceFault || !Types.StatusCodeIsGood(header.ServiceResult))
            {
                status = header.ServiceResult == 0 ? StatusCode.BadUnexpectedError : (StatusCode)header.ServiceResult;
                return null;
            }
            if (type != responseType)
            {
                status = StatusCode.BadDecodingError;
                return null;
            }
            status = StatusCode.Good;
            return d;
        }

        private void SendPublish()
        {
            SecureChannel open = channel;
            if (open == null)
                return;
            Encoder e = Begin(RequestCode.PublishRequest);
            lock (publishLock)
            {
                e.Array(acknowledgements, a =>
                {
                    e.UInt32(a.SubscriptionId);
                    e.UInt32(a.Sequence);
                });
                acknowledgements.Clear();
            }
            uint id = (uint)Interlocked.Increment(ref requestId);
            Interlocked.Increment(ref publishesOutstanding);
            publishRequests[id] = true;
            try
            {
                open.Send("MSG", id, e.ToArray());
            }
            catch (IOException)
            {
                publishRequests.TryRemove(id, out _);
                Interlocked.Decrement(ref publishesOutstanding);
            }
        }

        private void ReceiveLoop()
        {
            SecureChannel open = channel;
            try
            {
                while (open != null && channel == open)
                {
                    UaMessage message = open.Receive();
                    if (message.Type == "ERR")
                        break;
                    if (pending.TryRemove(message.RequestId, out var waiting))
                    {
                        waiting.TrySetResult(message);
                        continue;
                    }
                    if (publishRequests.TryRemove(message.RequestId, out _))
                        HandlePublishResponse(message);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidDataException || e is SocketException)
            {
            }
            if (channel == open && open != null)
            {
                channel = null;
                tcp?.Close();
                foreach (var waiting in pending.Values)
                    waiting.TrySetResult(null);
                ConnectionClosed();
            }
        }

        private void HandlePublishResponse(UaMessage message)
        {
            Interlocked.Decrement(ref publishesOutstanding);
            Decoder d = OpenResponse(message, RequestCode.PublishResponse, out StatusCode status);
            if (d != null)
            {
                uint subscriptionId = d.UInt32();
                d.Array(d.UInt32);
                d.Boolean();
                uint sequence = d.UInt32();
                d.DateTime();
                var notifications = d.Array(d.ExtensionObject);
                foreach (var notification in notifications ?? new (uint, byte[])[0])
                {
                    // Every notification that is not a data change, including event notifications,
                    // is dropped here, so a subclass only ever sees data changes. The library's
                    // client passes event notifications to a separate method that a subclass can
                    // override.
                    if (notification.TypeId != RequestCode.DataChangeNotification || notification.Body == null)
                        continue;
                    Decoder body = new Decoder(notification.Body);
                    var items = body.Array(() => (Handle: body.UInt32(), Value: body.DataValue()));
                    NotifyDataChangeNotifications(subscriptionId, items.Select(i => i.Handle).ToArray(), items.Select(i => i.Value).ToArray());
                }
                if (notifications != null && notifications.Length > 0)
                    lock (publishLock)
                        acknowledgements.Add((subscriptionId, sequence));
            }
            if (Volatile.Read(ref subscriptionCount) > 0 && status != StatusCode.BadNoSubscription)
                SendPublish();
        }
    }
}
