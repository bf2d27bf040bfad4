/*
 * Keeps an OPC UA connection's per-document subscriptions and monitored items in step with the
 * tags that use them. It turns data changes, periodic reads, writes and method calls into tag
 * values, tag qualities and driver status updates. All per-connection maps are guarded by sync.
 * documentItems is the lasting record of what each document wants monitored, while subscriptions,
 * monitored and handleTags hold server ids valid for one session only. A single static timer walks
 * every registered wrapper, reconnects those that dropped, discards the old ids and rebuilds
 * subscriptions and items from documentItems. EngineClient forwards the library's callbacks into
 * OnDataChange and OnConnectionClosed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Tag;
using LibUA.Core;

namespace LibUA
{
    /// <summary>
    /// The OPC UA client engine's (042) side of a connection: a subscription a document, the document's tags
    /// monitored in it (their data changes go into the tags as the engine's own values, so the engine does not
    /// write them back), periodic reads, writes of tag values, method calls, the channel's status tags, and a
    /// shared timer that opens lost connections again with their subscriptions.
    /// </summary>
    public partial class SVClientUaWrapper
    {
        /// <summary>
        /// The standard OPC UA reference type id that Call browses backwards to find the object
        /// owning a method.
        /// </summary>
        private const uint HasComponent = 47;
        /// <summary>
        /// These values are written to Quality.Value. Good follows a good value; bad marks
        /// unparsable nodes, failed items and bad values; not connected is used while the
        /// connection is down or a periodic read gets no value.
        /// </summary>
        private const int QualityGood = 192;
        private const int QualityBad = 0;
        private const int QualityNotConnected = 8;
        /// <summary>
        /// Milliseconds between reconnect attempts, and also the delay before the first attempt.
        /// </summary>
        private const int ReconnectPeriod = 5000;

        /// <summary>
        /// Shared by all wrappers and locked on itself, apart from each wrapper's sync.
        /// TryReconnect works on a snapshot, so reconnecting is not held while wrappers reconnect.
        /// </summary>
        private static readonly List<SVClientUaWrapper> reconnecting = new List<SVClientUaWrapper>();
        private static Timer tryReconnectTimer;

        /// <summary>
        /// Documents joined after the first one; AddSubscription never adds docName itself here.
        /// </summary>
        private readonly List<string> documents = new List<string>();
        private readonly Dictionary<string, uint> subscriptions = new Dictionary<string, uint>();
        /// <summary>
        /// Maps each document to its tag-to-node-id map. It survives reconnects and disconnects,
        /// and TryReconnect rebuilds monitored items from it.
        /// </summary>
        private readonly Dictionary<string, Dictionary<ITag, string>> documentItems = new Dictionary<string, Dictionary<ITag, string>>();
        /// <summary>
        /// Maps each client handle to its tag, so data changes can be routed. Handles come from
        /// nextHandle, start at 1 and are not reused while the wrapper lives.
        /// </summary>
        private readonly Dictionary<uint, ITag> handleTags = new Dictionary<uint, ITag>();
        /// <summary>
        /// For each monitored tag, holds the subscription, client handle and server item id needed
        /// to delete it again. A tag present here is not requested again by Monitor.
        /// </summary>
        private readonly Dictionary<ITag, (uint Subscription, uint Handle, uint Id)> monitored = new Dictionary<ITag, (uint, uint, uint)>();
        private readonly List<ITag> tagsMonitored = new List<ITag>();
        /// <summary>
        /// Maps each read interval in ms to its timer and the tag list the timer reads. The list
        /// stored here is the same object the timer callback captured, so adding to it extends the
        /// reads.
        /// </summary>
        private readonly Dictionary<int, (Timer Timer, List<ITag> Tags)> readGroups = new Dictionary<int, (Timer, List<ITag>)>();
        private uint nextHandle;

        private double publishingInterval = 1000;
        private uint maxNotificationsPerPublish;
        private byte priority;
        private double samplingInterval = 500;
        private uint queueSize = 1;
        private bool discardOldest = true;

        /// <summary>The documents of the connection that are only read.</summary>
        public List<string> DocsReadOnly { get; } = new List<string>();

        /// <summary>Stops reconnecting lost connections (the engine stops).</summary>
        public static void DisposeTryReconnectTimer()
        {
            // Cleared under the same lock WatchConnection uses, so a later WatchConnection creates
            // a fresh timer.
            lock (reconnecting)
            {
                tryReconnectTimer?.Dispose();
                tryReconnectTimer = null;
                reconnecting.Clear();
            }
        }

        /// <summary>The engine the values come from; null detaches the connection from it.</summary>
        public void SetEngine(AbstractEngine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// These values are only read when Subscription and Monitor create something new.
        /// Subscriptions and items already on the server keep the settings they were created with.
        /// </summary>
        public void UpdateSubscriptionSettings(int publishingInterval, uint maxNotificationsPerPublish, byte priority,
            int samplingInterval, uint queueSize, bool discardOldest)
        {
            this.publishingInterval = publishingInterval;
            this.maxNotificationsPerPublish = maxNotificationsPerPublish;
            this.priority = priority;
            this.samplingInterval = samplingInterval;
            this.queueSize = queueSize;
            this.discardOldest = discardOldest;
        }

        /// <summary>The documents of the connection: the one it was opened for first.</summary>
        public List<string> GetDocName()
        {
            lock (sync)
            {
                var names = new List<string>();
                // The first document always comes first. For example, docName "A" with documents
                // ["B"] gives ["A", "B"], and an empty docName gives only the joined documents.
                if (!string.IsNullOrEmpty(docName))
                    names.Add(docName);
                names.AddRange(documents.Where(d => !names.Contains(d)));
                return names;
            }
        }

        public int GetNumberOfDocuments()
        {
            return GetDocName().Count;
        }

        /// <summary>A document joins the connection with its own subscription.</summary>
        public void AddSubscription(string document)
        {
            lock (sync)
            {
                // The first document and repeats are not listed twice, but Subscription still
                // runs, so a subscription that failed before is attempted again.
                if (document != docName && !documents.Contains(document))
                    documents.Add(document);
                // Returns 0 without a session; the document is still remembered, so a later
                // reconnect creates its subscription.
                Subscription(document);
            }
            WatchConnection();
        }

        /// <summary>The tags whose quality tells the connection's state.</summary>
        public void AddTagsMonitored(List<ITag> tags)
        {
            // Null tags and tags already listed are skipped, so each tag is listed once however
            // often it is added.
            lock (sync)
                tagsMonitored.AddRange(tags.Where(t => t != null && !tagsMonitored.Contains(t)));
        }

        public void RemoveTagMonitored(ITag tag)
        {
            lock (sync)
                tagsMonitored.Remove(tag);
            // Also stops monitoring the tag on the server and forgets it in every document, so it
            // is not recreated on reconnect.
            DeleteMonitoredItems(tag);
        }

        public void Subscribe(Dictionary<ITag, string> items, string document)
        {
            AddMonitoredItems(items, document);
        }

        /// <summary>Each tag's node (the item, a node id "ns=2;s=...") is monitored in the document's subscription.</summary>
        public void AddMonitoredItems(Dictionary<ITag, string> items, string document)
        {
            lock (sync)
            {
                // Items are recorded before monitoring, so they are remembered even when there is
                // no session yet. A later entry for the same tag replaces its node id here, but
                // Monitor does not re-create an item that is already monitored.
                if (!documentItems.TryGetValue(document, out Dictionary<ITag, string> known))
                    documentItems[document] = known = new Dictionary<ITag, string>();
                foreach (KeyValuePair<ITag, string> item in items)
                    known[item.Key] = item.Value;
                Monitor(document, items);
            }
            WatchConnection();
        }

        public void DeleteMonitoredItems(ITag tag)
        {
            lock (sync)
            {
                foreach (Dictionary<ITag, string> items in documentItems.Values)
                    items.Remove(tag);
                // A tag that was only remembered in documentItems, for example one never monitored
                // successfully, stops here with nothing to delete on the server.
                if (!monitored.Remove(tag, out var item))
                    return;
                handleTags.Remove(item.Handle);
                // The server's result is ignored; the local maps are already cleared.
                client?.DeleteMonitoredItems(item.Subscription, new[] { item.Id }, out _);
            }
        }

        /// <summary>The tags of each read interval (ms, the key) are read at that interval.</summary>
        public void ForceRead(Dictionary<int, List<ITag>> groups)
        {
            lock (sync)
            {
                foreach (KeyValuePair<int, List<ITag>> group in groups)
                {
                    // An existing interval keeps its timer and only gains the tags it lacks. The
                    // list grows under sync, and ReadTags copies it under the same lock.
                    if (readGroups.TryGetValue(group.Key, out var read))
                    {
                        read.Tags.AddRange(group.Value.Where(t => !read.Tags.Contains(t)));
                        continue;
                    }
                    var tags = new List<ITag>(group.Value);
                    // A due time of 0 makes the first read immediate, and an interval of 0 or less
                    // becomes 1 ms.
                    readGroups[group.Key] = (new Timer(state => ReadTags(tags), null, 0, Math.Max(1, group.Key)), tags);
                }
            }
        }

        /// <summary>
        /// Writes the tag's value to the node. On a node holding an array, index is the element written, its
        /// value the one of the tag's vector element at that index; the value takes the type of the node's.
        /// </summary>
        public void Write(string itemName, ITag tag, int index, string document)
        {
            bool good = false;
            try
            {
                NodeId node = NodeId.TryParse(itemName);
                // The node's current value is read first because the value written must take its
                // type. An unparsable item or an empty read leaves current null, and the value is
                // then sent unconverted.
                object current = node == null ? null : Read(node)?.FirstOrDefault()?.Value;
                object value;
                List<ITag> elements = current is Array array ? TagManager.GetVectorTags(tag, array.Length) : null;
                // Example: the node holds an Int32[4] and index is 2. Element 2 of the tag's
                // vector is converted to Int32 and put into a copy of the current array, so the
                // other three elements are written back unchanged.
                if (elements != null && index >= 0 && index < ((Array)current).Length && index < elements.Count)
                {
                    Array copy = (Array)((Array)current).Clone();
                    copy.SetValue(ConvertTo(elements[index].Value.Value, copy.GetType().GetElementType()), index);
                    value = copy;
                }
                else
                    value = ConvertTo(tag.Value.Value, current?.GetType());

                uint[] results = null;
                lock (sync)
                {
                    if (node != null && client != null)
                        statusCode = client.Write(new[] { new WriteValue(node, NodeAttribute.Value, null, new DataValue(value)) }, out results);
                }
                // Good only when both the service call and the result for the single node are
                // good; no client or no node leaves results null.
                good = statusCode == StatusCode.Good && results != null && results.Length > 0 && Types.StatusCodeIsGood(results[0]);
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is NotSupportedException)
            {
            }
            // Reported as status kind 2 for the document: 0 after a good write, -1 otherwise.
            driverStatus?.UpdateStatusTagByDocFullNameDocument(good ? 0 : -1, 2, document);
        }

        /// <summary>The text of a method's input as its data type (a node id, "i=6" Int32); null when it is not one.</summary>
        public object ParseValue(string type, string text)
        {
            NodeId id = NodeId.TryParse(type);
            // Only namespace 0, which holds the standard built-in data types, is understood; ids
            // in any other namespace return null.
            if (id == null || id.NamespaceIndex != 0)
                return null;
            CultureInfo c = CultureInfo.InvariantCulture;
            try
            {
                // Built-in type ids 1 to 13 map to Boolean through DateTime and are parsed with
                // the invariant culture. For example, type "i=11" with text "1.5" gives the double
                // 1.5; any other id falls through to null.
                switch (id.NumericIdentifier)
                {
                    case 1: return bool.Parse(text);
                    case 2: return sbyte.Parse(text, c);
                    case 3: return byte.Parse(text, c);
                    case 4: return short.Parse(text, c);
                    case 5: return ushort.Parse(text, c);
                    case 6: return int.Parse(text, c);
                    case 7: return uint.Parse(text, c);
                    case 8: return long.Parse(text, c);
                    case 9: return ulong.Parse(text, c);
                    case 10: return float.Parse(text, c);
                    case 11: return double.Parse(text, c);
                    case 12: return text;
                    case 13: return DateTime.Parse(text, c);
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentNullException)
            {
            }
            // Also reached when parsing throws, so a null text or a malformed number comes back as
            // null instead of an exception.
            return null;
        }

        /// <summary>Runs a method (its node id) of the object that holds it; its outputs go into the tags, in order.</summary>
        public void Call(string method, object[] inputs, List<ITag> outputs)
        {
            NodeId methodId = NodeId.TryParse(method);
            if (methodId == null)
                return;
            // The method's owner is found by browsing HasComponent references backwards from the
            // method. The first target found is used, and none means nothing is called.
            NodeId objectId = Browse(methodId, new NodeId(HasComponent), false, BrowseDirection.Inverse)
                .SelectMany(r => r.Refs ?? new ReferenceDescription[0]).Select(r => r.TargetId).FirstOrDefault();
            if (objectId == null)
                return;

            CallMethodResult[] results = null;
            lock (sync)
            {
                if (client != null)
                    statusCode = client.Call(new[] { new CallMethodRequest(objectId, methodId, inputs) }, out results);
            }
            // A failed call, a bad result or no output tags leaves the tags unchanged.
            if (results == null || results.Length == 0 || results[0].StatusCode != StatusCode.Good || outputs == null)
                return;
            object[] values = results[0].OutputArguments ?? new object[0];
            // Outputs fill the tags pairwise. For example, three tags and two outputs set only the
            // first two, and a null tag slot is skipped.
            for (int i = 0; i < outputs.Count && i < values.Length; i++)
                outputs[i]?.SetValueWithEngineInfo(values[i], new EngineInfo(engine));
        }

        public void AddStatusTag(ITag tag, int type, IDriverAsDeviceDocument document)
        {
            driverStatus?.AddStatusTag(tag, type, document);
        }

        public void RemoveStatusTag(ITag tag, int type, IDriverAsDeviceDocument document)
        {
            driverStatus?.RemoveStatusTag(tag, type, document);
        }

        /// <summary>The subscription of a document, created on the server the first time (0 while there is no session).</summary>
        private uint Subscription(string document)
        {
            // Cached per document, so a document gets one subscription per session. The map is
            // cleared on reconnect and on disconnect because its ids belong to a session.
            if (subscriptions.TryGetValue(document, out uint id))
                return id;
            if (client == null || !sessionActive)
                return 0;
            // A failure is not cached, so the next call tries again.
            if (client.CreateSubscription(publishingInterval, 100, 10, maxNotificationsPerPublish, true, priority, out id) != StatusCode.Good)
                return 0;
            subscriptions[document] = id;
            return id;
        }

        /// <summary>Creates the monitored items of the tags not monitored yet (under sync).</summary>
        private void Monitor(string document, Dictionary<ITag, string> items)
        {
            // Must be called with sync held. Without a subscription nothing is requested, and the
            // tags stay unmonitored until a later call or a reconnect.
            uint subscription = Subscription(document);
            if (subscription == 0)
                return;
            var tags = new List<ITag>();
            var requests = new List<MonitoredItemCreateRequest>();
            // Tags already monitored are skipped, so calling again with the same items only adds
            // the new ones.
            foreach (KeyValuePair<ITag, string> item in items.Where(i => i.Key != null && !monitored.ContainsKey(i.Key)))
            {
                NodeId node = NodeId.TryParse(item.Value);
                if (node == null)
                {
                    // A node id that does not parse marks the tag bad, and no request is sent for
                    // it.
                    item.Key.Quality.Value = QualityBad;
                    continue;
                }
                // Each request gets a fresh client handle, mapped to its tag before the call, so
                // data changes can be routed once the server accepts the item.
                uint handle = ++nextHandle;
                handleTags[handle] = item.Key;
                tags.Add(item.Key);
                requests.Add(new MonitoredItemCreateRequest(new ReadValueId(node, NodeAttribute.Value), MonitoringMode.Reporting, handle,
                    samplingInterval, queueSize, discardOldest));
            }
            if (requests.Count == 0)
                return;
            statusCode = client.CreateMonitoredItems(subscription, TimestampsToReturn.Both, requests.ToArray(), out MonitoredItemCreateResult[] results);
            // Results are matched to requests by position. A missing or bad result removes the
            // handle and marks the tag bad, leaving it out of monitored so a later call requests
            // it again.
            for (int i = 0; i < requests.Count; i++)
            {
                if (results != null && i < results.Length && results[i].StatusCode == StatusCode.Good)
                    monitored[tags[i]] = (subscription, requests[i].ClientHandle, results[i].MonitoredItemId);
                else
                {
                    handleTags.Remove(requests[i].ClientHandle);
                    tags[i].Quality.Value = QualityBad;
                }
            }
        }

        private void ReadTags(List<ITag> tags)
        {
            ITag[] copy;
            lock (sync)
                copy = tags.ToArray();
            NodeId[] nodes = copy.Select(t => NodeId.TryParse(t.CommUri.Item)).ToArray();
            // One unparsable item cancels the read for the whole group. Every tag is then marked
            // not connected, as are tags for which no value came back.
            DataValue[] values = nodes.Any(n => n == null) ? null : Read(nodes.ToList());
            for (int i = 0; i < copy.Length; i++)
            {
                if (values == null || i >= values.Length)
                    copy[i].Quality.Value = QualityNotConnected;
                else
                    SetTag(copy[i], values[i]);
            }
        }

        private void OnDataChange(uint subscription, uint[] handles, DataValue[] values)
        {
            string document;
            lock (sync)
                document = subscriptions.FirstOrDefault(s => s.Value == subscription).Key;
            bool good = true;
            for (int i = 0; i < handles.Length && i < values.Length; i++)
            {
                ITag tag;
                lock (sync)
                    handleTags.TryGetValue(handles[i], out tag);
                // An unknown handle gives a null tag, which SetTag counts as good, so only values
                // with a bad status turn the document's status to -1.
                good &= SetTag(tag, values[i]);
            }
            if (document != null)
                driverStatus?.UpdateStatusTagByDocFullNameDocument(good ? 0 : -1, 1, document);
        }

        /// <summary>A value read into its tag, an array's elements into the elements of the tag's vector.</summary>
        private bool SetTag(ITag tag, DataValue value)
        {
            if (tag == null || value == null)
                return true;
            // A value without a status code counts as good.
            bool good = value.StatusCode == null || Types.StatusCodeIsGood((uint)value.StatusCode.Value);
            if (good)
            {
                var info = new EngineInfo(engine);
                // An array value is spread over the tag's vector elements, as many as both have.
                // For example, a 5-element array and 3 elements set 3 tags.
                List<ITag> elements = value.Value is Array array ? TagManager.GetVectorTags(tag, array.Length) : null;
                if (elements == null)
                    tag.SetValueWithEngineInfo(value.Value, info);
                else
                    for (int i = 0; i < elements.Count && i < ((Array)value.Value).Length; i++)
                        elements[i].SetValueWithEngineInfo(((Array)value.Value).GetValue(i), info);
            }
            // Quality is set even when the status is bad; the tag's value is then left as it was.
            tag.Quality.Value = good ? QualityGood : QualityBad;
            return good;
        }

        private static object ConvertTo(object value, Type type)
        {
            // Returns the value unchanged when there is no target type, no value, the value
            // already has the type, or it is not IConvertible. For example, the string "7" with
            // Int32 becomes 7.
            if (type == null || value == null || type.IsInstanceOfType(value) || !(value is IConvertible))
                return value;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>A connection the engine uses is opened again by the shared timer when it is lost.</summary>
        private void WatchConnection()
        {
            // Wrappers that are not set to reconnect never join the shared list.
            if (!tryReconnect)
                return;
            lock (reconnecting)
            {
                if (!reconnecting.Contains(this))
                    reconnecting.Add(this);
                // One timer serves all wrappers; it is created on first need and first fires after
                // ReconnectPeriod.
                tryReconnectTimer ??= new Timer(state => TryReconnect(), null, ReconnectPeriod, ReconnectPeriod);
            }
        }

        private static void TryReconnect()
        {
            SVClientUaWrapper[] wrappers;
            lock (reconnecting)
                wrappers = reconnecting.ToArray();
            // Only disconnected wrappers are touched.
            foreach (SVClientUaWrapper wrapper in wrappers.Where(w => !w.IsConnected()))
            {
                wrapper.Connect();
                lock (wrapper.sync)
                {
                    // The old session's subscription and item ids are dropped before rebuilding,
                    // because the new session does not know them; documentItems stays as the
                    // source.
                    wrapper.subscriptions.Clear();
                    wrapper.monitored.Clear();
                    wrapper.handleTags.Clear();
                    // GetDocName takes sync again, which the lock statement allows on the same
                    // thread. Subscription and Monitor rely on sync being held here.
                    foreach (string document in wrapper.GetDocName())
                    {
                        wrapper.Subscription(document);
                        if (wrapper.documentItems.TryGetValue(document, out Dictionary<ITag, string> items))
                            wrapper.Monitor(document, items);
                    }
                }
                // Status kind 0 is reported for the whole connection: 0 if the reconnect worked,
                // -1 if not. A wrapper that is still disconnected is tried again on the next tick.
                wrapper.driverStatus?.UpdateStatusTag(wrapper.IsConnected() ? 0 : -1, 0, null);
            }
        }

        /// <summary>The connection is lost: its tags are not connected until it is opened again.</summary>
        private void OnConnectionClosed()
        {
            ITag[] tags;
            lock (sync)
                tags = tagsMonitored.ToArray();
            foreach (ITag tag in tags)
                tag.Quality.Value = QualityNotConnected;
            // The connection status becomes -1 until a reconnect succeeds.
            driverStatus?.UpdateStatusTag(-1, 0, null);
        }

        /// <summary>Disconnect: the periodic reads stop and the connection is no longer opened again.</summary>
        private void StopEngineWork()
        {
            // Leaving the shared list stops later timer ticks from reconnecting this wrapper; the
            // shared timer itself keeps running.
            lock (reconnecting)
                reconnecting.Remove(this);
            lock (sync)
            {
                foreach (var read in readGroups.Values)
                    read.Timer.Dispose();
                readGroups.Clear();
                // Session ids are dropped, but documentItems stays, so monitoring can be rebuilt
                // for the same documents.
                subscriptions.Clear();
                monitored.Clear();
                handleTags.Clear();
            }
        }

        /// <summary>LibUA's client, whose data changes and loss of connection come to the wrapper.</summary>
        private sealed class EngineClient : Client
        {
            private readonly SVClientUaWrapper wrapper;

            public EngineClient(SVClientUaWrapper wrapper, string target, int port, int timeoutSeconds) : base(target, port, timeoutSeconds)
            {
                this.wrapper = wrapper;
            }

            /// <summary>
            /// The library calls this for each batch of data-change notifications, and OnDataChange
            /// handles it; a lost connection is handed to OnConnectionClosed the same way.
            /// </summary>
            public override void NotifyDataChangeNotifications(uint subscriptionId, uint[] clientHandles, DataValue[] notifications)
            {
                wrapper.OnDataChange(subscriptionId, clientHandles, notifications);
            }

            public override void ConnectionClosed()
            {
                wrapper.OnConnectionClosed();
            }
        }
    }
}
