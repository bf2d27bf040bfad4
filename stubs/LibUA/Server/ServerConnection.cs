// Stand-in for LibUA's server side (see Master.cs): one client connection with its secure channel, its
// session and its subscriptions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using LibUA.Core;

namespace LibUA.Server
{
    internal sealed class ServerConnection
    {
        private sealed class MonitoredItem
        {
            public uint Id;
            public uint ClientHandle;
            public ReadValueId Item;
            public byte[] LastValue;
        }

        private sealed class Subscription
        {
            public uint Id;
            public double PublishingInterval;
            public uint MaxKeepAliveCount;
            public uint MaxNotifications;
            public bool PublishingEnabled;
            public DateTime NextPublish;
            public uint KeepAliveCounter;
            public uint SequenceNumber;
            public readonly Dictionary<uint, MonitoredItem> Items = new Dictionary<uint, MonitoredItem>();
            public readonly List<(uint Handle, DataValue Value)> Queued = new List<(uint, DataValue)>();
        }

        private readonly Master master;
        private readonly TcpClient client;
        private readonly SecureChannel channel;
        private readonly object sync = new object();
        private readonly Dictionary<uint, Subscription> subscriptions = new Dictionary<uint, Subscription>();
        private readonly Queue<(uint RequestId, uint RequestHandle)> publishRequests = new Queue<(uint, uint)>();
        private readonly Dictionary<string, List<ReferenceDescription>> continuations = new Dictionary<string, List<ReferenceDescription>>();
        private NodeId authenticationToken;
        private bool activated;
        private object session;
        private uint nextId;
        private volatile bool closed;

        public ServerConnection(Master master, TcpClient client)
        {
            this.master = master;
            this.client = client;
            client.ReceiveTimeout = master.TimeoutSeconds > 0 ? master.TimeoutSeconds * 1000 * 6 : 0;
            channel = new SecureChannel(client.GetStream()) { MaxMessageSize = master.MaxMessageSize };
        }

        public void Start()
        {
            new Thread(ReceiveLoop) { IsBackground = true, Name = "LibUA server client" }.Start();
            new Thread(PublishLoop) { IsBackground = true, Name = "LibUA server publish" }.Start();
        }

        public void Close()
        {
            closed = true;
            client.Close();
        }

        private void ReceiveLoop()
        {
            try
            {
                while (!closed)
                {
                    UaMessage message = channel.Receive();
                    switch (message.Type)
                    {
                        case "HEL":
                            channel.SendAcknowledge(1 << 16);
                            break;
                        case "OPN":
                            OpenChannel(message);
                            break;
                        case "MSG":
                            Dispatch(message);
                            break;
                        case "CLO":
                            closed = true;
                            break;
                        default:
                            channel.SendError(StatusCode.BadTcpMessageTypeInvalid, "Unexpected " + message.Type);
                            closed = true;
                            break;
                    }
                }
            }
            catch (NotSupportedException e)
            {
                TrySendError(StatusCode.BadSecurityPolicyRejected, e.Message);
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is InvalidDataException)
            {
            }
            closed = true;
            client.Close();
            master.Remove(this);
        }

        private void TrySendError(StatusCode code, string reason)
        {
            try
            {
                channel.SendError(code, reason);
            }
            catch (IOException)
            {
            }
        }

        private void OpenChannel(UaMessage message)
        {
            Decoder d = new Decoder(message.Payload);
            d.NodeId();
            RequestHeader header = d.RequestHeader();
            d.UInt32();
            int requestType = d.Int32();
            MessageSecurityMode mode = (MessageSecurityMode)d.Int32();
            // Any mode other than None is refused here, with BadSecurityPolicyRejected and the
            // connection closed, whereas LibUA's server also serves signed and encrypted channels
            // under its supported security policies (for example Basic256Sha256).
            if (mode != MessageSecurityMode.None)
            {
                TrySendError(StatusCode.BadSecurityPolicyRejected, "Only SecurityPolicy None is served");
                closed = true;
                return;
            }
            d.ByteString();
            uint lifetime = d.UInt32();
            if (requestType == 0)
                channel.ChannelId = master.NewChannelId();
            else
                channel.TokenId++;
            Encoder e = Response(RequestCode.OpenSecureChannelResponse, header.RequestHandle, StatusCode.Good);
            e.UInt32(0);
            e.UInt32(channel.ChannelId);
            e.UInt32(channel.TokenId);
            e.DateTime(DateTime.UtcNow);
            e.UInt32(lifetime);
            e.ByteString(new byte[0]);
            channel.Send("OPN", message.RequestId, e.ToArray());
        }

        private Encoder Response(uint type, uint requestHandle, StatusCode result)
        {
            Encoder e = new Encoder();
            e.NodeId(new NodeId(result == StatusCode.Good ? type : RequestCode.ServiceFault));
            e.ResponseHeader(new ResponseHeader { RequestHandle = requestHandle, ServiceResult = (uint)result });
            return e;
        }

        private void Fault(UaMessage message, uint requestHandle, StatusCode code)
        {
            channel.Send("MSG", message.RequestId, Response(0, requestHandle, code).ToArray());
        }

        private EndpointDescription Endpoint()
        {
            return new EndpointDescription
            {
                EndpointUrl = master.EndpointUrl,
                Server = master.App.GetApplicationDescription(master.EndpointUrl),
                UserIdentityTokens = new[] { ("0", UserTokenType.Anonymous), ("1", UserTokenType.UserName) }
            };
        }

        private void Dispatch(UaMessage message)
        {
            Decoder d = new Decoder(message.Payload);
            uint type = d.NodeId().NumericIdentifier;
            RequestHeader header = d.RequestHeader();
            switch (type)
            {
                case RequestCode.GetEndpointsRequest:
                {
                    Encoder e = Response(RequestCode.GetEndpointsResponse, header.RequestHandle, StatusCode.Good);
                    e.Array(new[] { Endpoint() }, e.EndpointDescription);
                    channel.Send("MSG", message.RequestId, e.ToArray());
                    return;
                }
                case RequestCode.CreateSessionRequest:
                {
                    d.ApplicationDescription();
                    d.String();
                    d.String();
                    d.String();
                    d.ByteString();
                    d.ByteString();
                    double timeout = d.Double();
                    lock (sync)
                    {
                        authenticationToken = new NodeId(0, Guid.NewGuid());
                        activated = false;
                        session = authenticationToken;
                    }
                    Encoder e = Response(RequestCode.CreateSessionResponse, header.RequestHandle, StatusCode.Good);
                    e.NodeId(new NodeId(1, channel.ChannelId));
                    e.NodeId(authenticationToken);
                    e.Double(timeout);
                    e.ByteString(Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray());
                    e.ByteString(null);
                    e.Array(new[] { Endpoint() }, e.EndpointDescription);
                    e.Int32(0);
                    e.String(null);
                    e.ByteString(null);
                    e.UInt32(0);
                    channel.Send("MSG", message.RequestId, e.ToArray());
                    return;
                }
                case RequestCode.ActivateSessionRequest:
                {
                    if (authenticationToken == null || header.AuthenticationToken != authenticationToken)
                    {
                        Fault(message, header.RequestHandle, StatusCode.BadSessionIdInvalid);
                        return;
                    }
                    d.String();
                    d.ByteString();
                    d.Array(() => { d.ByteString(); d.ByteString(); return 0; });
                    d.Array(d.String);
                    var token = d.ExtensionObject();
                    object identity = null;
                    if (token.Body != null)
                    {
                        Decoder t = new Decoder(token.Body);
                        if (token.TypeId == RequestCode.AnonymousIdentityToken)
                            identity = new AnonymousIdentityToken(t.String());
                        else if (token.TypeId == RequestCode.UserNameIdentityToken)
                            identity = new UserIdentityToken(t.String(), t.String(), t.ByteString(), t.String());
                    }
                    else
                    {
                        identity = new AnonymousIdentityToken(null);
                    }
                    if (identity == null || !master.App.SessionValidateClientUser(session, identity))
                    {
                        Fault(message, header.RequestHandle, identity == null ? StatusCode.BadIdentityTokenInvalid : StatusCode.BadIdentityTokenRejected);
                        return;
                    }
                    activated = true;
                    Encoder e = Response(RequestCode.ActivateSessionResponse, header.RequestHandle, StatusCode.Good);
                    e.ByteString(null);
                    e.Int32(0);
                    e.DiagnosticInfos();
                    channel.Send("MSG", message.RequestId, e.ToArray());
                    return;
                }
            }

            if (authenticationToken == null || header.AuthenticationToken != authenticationToken)
            {
                Fault(message, header.RequestHandle, StatusCode.BadSessionIdInvalid);
                return;
            }
            if (!activated)
            {
                Fault(message, header.RequestHandle, StatusCode.BadSessionNotActivated);
                return;
            }

            switch (type)
            {
                case RequestCode.CloseSessionRequest:
                {
                    lock (sync)
                    {
                        subscriptions.Clear();
                        publishRequests.Clear();
                        authenticationToken = null;
                        activated = false;
                    }
                    channel.Send("MSG", message.RequestId, Response(RequestCode.CloseSessionResponse, header.RequestHandle, StatusCode.Good).ToArray());
                    return;
                }
                case RequestCode.ReadRequest:
                {
                    d.Double();
                    d.Int32();
                    ReadValueId[] nodes = d.Array(d.ReadValueId) ?? new ReadValueId[0];
                    DataValue[] values = master.App.HandleReadRequest(session, nodes);
                    Encoder e = Response(RequestCode.ReadResponse, header.RequestHandle, StatusCode.Good);
                    e.Array(values, e.DataValue);
                    e.DiagnosticInfos();
                    channel.Send("MSG", message.RequestId, e.ToArray());
                    return;
                }
                case RequestCode.WriteRequest:
                {
                    WriteValue[] writes = d.Array(() =>
                    {
                        NodeId id = d.NodeId();
                        NodeAttribute attribute = (NodeAttribute)d.UInt32();
                        string range = d.String();
                        return new WriteValue(id, attribute, range, d.DataValue());
                    }) ?? new WriteValue[0];
                    uint[] results = master.App.HandleWriteRequest(session, writes);
                    Encoder e = Response(RequestCode.WriteResponse, header.RequestHandle, StatusCode.Good);
                    e.Array(results, e.UInt32);
                    e.DiagnosticInfos();
                    channel.Send("MSG", message.RequestId, e.ToArray());
                    return;
                }
                case RequestCode.BrowseRequest:
                {
                    d.NodeId();
                    d.DateTime();
                    d.UInt32();
                    uint maxReferences = d.UInt32();
                    BrowseDescription[] browses = d.Array(() =>
                    {
                        NodeId id = d.NodeId();
                        BrowseDirection direction = (BrowseDirection)d.Int32();
                        NodeId referenceType = d.NodeId();
                        bool subtypes = d.Boolean();
                        uint classMask = d.UInt32();
                        return new BrowseDescription(id, direction, referenceType, subtypes, classMask, d.UInt32());
                    }) ?? new BrowseDescription[0];
                    BrowseResult[] results = browses.Select(b =>
                    {
                        List<ReferenceDescription> refs = new List<ReferenceDescription>();
                        StatusCode status = master.App.HandleBrowseRequest(session, b, refs);
                        return Page(status, refs, maxReferences);
                    }).ToArray();
                    Encoder e = Response(RequestCode.BrowseResponse, header.RequestHandle, StatusCode.Good);
                    e.Array(results, e.BrowseResult);
                    e.DiagnosticInfos();
                    channel.Send("MSG", message.RequestId, e.ToArray());
                    return;
                }
                case RequestCode.BrowseNextRequest:
                {
                    bool release = d.Boolean();
                    byte[][] points = d.Array(d.ByteString) ?? new byte[0][];
                    BrowseResult[] results = points.Select(p =>
                    {
                        string key = p == null ? "" : Convert.ToBase64String(p);
                        List<ReferenceDescription> rest;
                        lock (sync)
                        {
                            if (!continuations.TryGetValue(key, out rest))
                                return new BrowseResult(StatusCode.BadContinuationPointInvalid, null, null);
                            continuations.Remove(key);
                        }
                        return release ? new BrowseResult(StatusCode.Good, null, null) : Page(StatusCode.Good, rest, (uint)rest.Count);
                    }).ToArray();
                    Encoder e = Response(RequestCode.BrowseNextResponse, header.RequestHandle, StatusCode.Good);
                    e.Array(results, e.BrowseResult);
                    e.DiagnosticInfos();
                    channel.Send("MSG", message.RequestId, e.ToArray());
                    return;
                }
                case RequestCode.CreateSubscriptionRequest:
                {
                    Subscription s = new Subscription
                    {
                        PublishingInterval = Math.Max(50, d.Double()),
                    };
                    d.UInt32();
                    s.MaxKeepAliveCount = Math.Max(1, d.UInt32());
                    s.MaxNotifications = d.UInt32();
                    s.PublishingEnabled = d.Boolean();
                    s.NextPublish = DateTime.UtcNow;
                    lock (sync)
                    {
                        s.Id = ++nextId;
                        subscriptions[s.Id] = s;
                    }
                    Encoder e = Response(RequestCode.CreateSubscriptionResponse, header.RequestHandle, StatusCode.Good);
                    e.UInt32(s.Id);
                    e.Double(s.PublishingInterval);
                    e.UInt32(s.MaxKeepAliveCount * 3);
                    e.UInt32(s.MaxKeepAliveCount);
                    channel.Send("MSG", message.RequestId, e.ToArray());
                    return;
                }
                case RequestCode.CreateMonitoredItemsRequest:
                {
                    uint subscriptionId = d.UInt32();
                    d.Int32();
                    var requests = d.Array(() =>
                    {
                        ReadValueId item = d.ReadValueId();
                        d.Int32();
                        uint handle = d.UInt32();
                        double sampling = d.Double();
                        d.ExtensionObject();
                        uint queue = d.UInt32();
                        d.Boolean();
                        return (Item: item, Handle: handle, Sampling: sampling, Queue: queue);
                    }) ?? new (ReadValueId, uint, double, uint)[0];
                    Encoder e;
                    lock (sync)
                    {
                        if (!subscriptions.TryGetValue(subscriptionId, out Subscription s))
                        {
                            Fault(message, header.RequestHandle, StatusCode.BadSubscriptionIdInvalid);
                            return;
                        }
                        e = Response(RequestCode.CreateMonitoredItemsResponse, header.RequestHandle, StatusCode.Good);
                        e.Array(requests, r =>
                        {
                            MonitoredItem item = new MonitoredItem { Id = ++nextId, ClientHandle = r.Handle, Item = r.Item };
                            s.Items[item.Id] = item;
                            e.UInt32((uint)StatusCode.Good);
                            e.UInt32(item.Id);
                            e.Double(s.PublishingInterval);
                            e.UInt32(Math.Max(1, r.Queue));
                            e.ExtensionObject(0, null);
                        });
                    }
                    e.DiagnosticInfos();
                    channel.Send("MSG", message.RequestId, e.ToArray());
                    return;
                }
                case RequestCode.DeleteMonitoredItemsRequest:
                {
                    uint subscriptionId = d.UInt32();
                    uint[] ids = d.Array(d.UInt32) ?? new uint[0];
                    uint[] results;
                    lock (sync)
                    {
                        if (!subscriptions.TryGetValue(subscriptionId, out Subscription s))
                        {
                            Fault(message, header.RequestHandle, StatusCode.BadSubscriptionIdInvalid);
                            return;
                        }
                        results = ids.Select(id => s.Items.Remove(id) ? (uint)StatusCode.Good : (uint)StatusCode.BadMonitoredItemIdInvalid).ToArray();
                    }
                    Encoder e = Response(RequestCode.DeleteMonitoredItemsResponse, header.RequestHandle, StatusCode.Good);
                    e.Array(results, e.UInt32);
                    e.DiagnosticInfos();
                    channel.Send("MSG", message.RequestId, e.ToArray());
                    return;
                }
                case RequestCode.DeleteSubscriptionsRequest:
                {
                    uint[] ids = d.Array(d.UInt32) ?? new uint[0];
                    uint[] results;
                    lock (sync)
                        results = ids.Select(id => subscriptions.Remove(id) ? (uint)StatusCode.Good : (uint)StatusCode.BadSubscriptionIdInvalid).ToArray();
                    Encoder e = Response(RequestCode.DeleteSubscriptionsResponse, header.RequestHandle, StatusCode.Good);
                    e.Array(results, e.UInt32);
                    e.DiagnosticInfos();
                    channel.Send("MSG", message.RequestId, e.ToArray());
                    return;
                }
                case RequestCode.PublishRequest:
                {
                    d.Array(() => (d.UInt32(), d.UInt32()));
                    lock (sync)
                    {
                        if (subscriptions.Count == 0)
                        {
                            Fault(message, header.RequestHandle, StatusCode.BadNoSubscription);
                            return;
                        }
                        publishRequests.Enqueue((message.RequestId, header.RequestHandle));
                    }
                    return;
                }
                case RequestCode.CallRequest:
                {
                    CallMethodRequest[] calls = d.Array(() => new CallMethodRequest(d.NodeId(), d.NodeId(), d.Array(d.Variant))) ?? new CallMethodRequest[0];
                    Encoder e = Response(RequestCode.CallResponse, header.RequestHandle, StatusCode.Good);
                    e.Array(calls.Select(call => master.App.HandleCallRequest(session, call)).ToArray(), result =>
                    {
                        e.UInt32((uint)result.StatusCode);
                        e.Array(new uint[0], e.UInt32);
                        e.DiagnosticInfos();
                        e.Array(result.OutputArguments, e.Variant);
                    });
                    e.DiagnosticInfos();
                    channel.Send("MSG", message.RequestId, e.ToArray());
                    return;
                }
                default:
                    Fault(message, header.RequestHandle, StatusCode.BadServiceUnsupported);
                    return;
            }
        }

        /// <summary>The first max references (all when max is 0), the rest kept under a continuation point.</summary>
        private BrowseResult Page(StatusCode status, List<ReferenceDescription> refs, uint max)
        {
            if (max == 0 || refs.Count <= max)
                return new BrowseResult(status, null, refs.ToArray());
            byte[] point = Guid.NewGuid().ToByteArray();
            lock (sync)
                continuations[Convert.ToBase64String(point)] = refs.Skip((int)max).ToList();
            return new BrowseResult(status, point, refs.Take((int)max).ToArray());
        }

        private static byte[] Snapshot(DataValue value)
        {
            Encoder e = new Encoder();
            e.Variant(value.Value);
            e.UInt32((uint)(value.StatusCode ?? StatusCode.Good));
            return e.ToArray();
        }

        /// <summary>Samples the monitored items of each subscription at its interval and answers the waiting
        /// publish requests with their changes, or with a keep-alive after MaxKeepAliveCount quiet intervals.</summary>
        private void PublishLoop()
        {
            while (!closed)
            {
                Thread.Sleep(20);
                try
                {
                    PublishDue();
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
                {
                    closed = true;
                }
                catch (Exception e)
                {
                    master.Log(LogLevel.Error, "Publishing failed: " + e.Message);
                }
            }
        }

        private void PublishDue()
        {
            List<Subscription> due;
            DateTime now = DateTime.UtcNow;
            lock (sync)
                due = subscriptions.Values.Where(s => s.NextPublish <= now).ToList();
            foreach (Subscription s in due)
            {
                List<MonitoredItem> items;
                lock (sync)
                {
                    s.NextPublish = now.AddMilliseconds(s.PublishingInterval);
                    items = s.Items.Values.ToList();
                }
                if (items.Count > 0)
                {
                    DataValue[] values = master.App.HandleReadRequest(session, items.Select(i => i.Item).ToArray());
                    lock (sync)
                    {
                        for (int i = 0; i < items.Count; i++)
                        {
                            byte[] snapshot = Snapshot(values[i]);
                            if (items[i].LastValue != null && items[i].LastValue.AsSpan().SequenceEqual(snapshot))
                                continue;
                            items[i].LastValue = snapshot;
                            s.Queued.Add((items[i].ClientHandle, values[i]));
                        }
                    }
                }
                Send(s);
            }
        }

        private void Send(Subscription s)
        {
            (uint RequestId, uint RequestHandle) request;
            List<(uint Handle, DataValue Value)> batch;
            uint sequence;
            lock (sync)
            {
                bool hasData = s.PublishingEnabled && s.Queued.Count > 0;
                if (!hasData && ++s.KeepAliveCounter < s.MaxKeepAliveCount)
                    return;
                if (publishRequests.Count == 0)
                    return;
                request = publishRequests.Dequeue();
                s.KeepAliveCounter = 0;
                int take = s.MaxNotifications == 0 ? s.Queued.Count : Math.Min(s.Queued.Count, (int)s.MaxNotifications);
                batch = hasData ? s.Queued.Take(take).ToList() : new List<(uint, DataValue)>();
                s.Queued.RemoveRange(0, batch.Count);
                // A keep-alive carries the next sequence number without using it.
                sequence = hasData ? ++s.SequenceNumber : s.SequenceNumber + 1;
            }
            Encoder e = Response(RequestCode.PublishResponse, request.RequestHandle, StatusCode.Good);
            e.UInt32(s.Id);
            e.Array(batch.Count > 0 ? new[] { sequence } : new uint[0], e.UInt32);
            e.Boolean(s.Queued.Count > 0);
            e.UInt32(sequence);
            e.DateTime(DateTime.UtcNow);
            if (batch.Count > 0)
            {
                Encoder notification = new Encoder();
                notification.Array(batch, n =>
                {
                    notification.UInt32(n.Handle);
                    notification.DataValue(n.Value);
                });
                notification.DiagnosticInfos();
                e.Array(new[] { notification.ToArray() }, body => e.ExtensionObject(RequestCode.DataChangeNotification, body));
            }
            else
            {
                e.Int32(0);
            }
            e.Int32(0);
            e.DiagnosticInfos();
            channel.Send("MSG", request.RequestId, e.ToArray());
        }
    }
}
