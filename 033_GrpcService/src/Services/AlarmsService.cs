/*
 * Serves alarm and event history over gRPC, passing most queries to static handlers that the
 * hosting code registers, and to AlarmsUtil and TagManager. Large results use a three-call
 * pattern. An Initialize call runs the query, serializes the result with protobuf-net into a
 * MemoryStream and stores it in a static dictionary under a new id. Read calls then return
 * successive length-prefixed chunks of that stream, and Finalize disposes of it and removes it.
 * Events posted through setEvent go to the registered handler and are also queued for every client
 * streaming through CheckEventsStream. All shared state is static, so it is common to every
 * service instance, and each dictionary is guarded by a lock on itself.
 */
using Grpc.Core;
using GrpcProto.Protos;
using System;
using System.Collections.Generic;
using Kernel.Alarm;
using ProtoBuf;
using GrpcService.HelpersGrpc;
using Kernel.Tag;
using System.Threading.Tasks;
using AlarmsEditor.Util;
using Google.Protobuf.WellKnownTypes;
using System.IO;
using System.Linq;
using System.Threading;

namespace GrpcService.Services
{
    public class AlarmsService : GrpcProto.Protos.Alarms.AlarmsBase
    {
        /// <summary>
        /// Largest payload per Read reply. Each chunk is MAXCHUNK + 2 bytes, with the first two
        /// bytes holding the count of payload bytes; 16382 is 0x3FFE, so the count always fits in
        /// those two bytes.
        /// </summary>
        private const int MAXCHUNK = 16382;

        /// <summary>
        /// Per-client queues of pending events, keyed by the ClientId of a CheckEventsStream call.
        /// A key exists only while that stream runs; setEvent appends to every queue, and the
        /// stream drains its own queue from the front.
        /// </summary>
        private static readonly Dictionary<string, List<EventItem>> _subscribers = new Dictionary<string, List<EventItem>>();

        public override Task<getOldestEventReply> getOldestEvent(getOldestEventRequest request, ServerCallContext context)
        {
            // With no handler registered, the reply falls back to the current time.
            DateTime time = DateTime.Now;
            if (GetOldestEvent != null)
                time = GetOldestEvent();

            // Timestamp.FromDateTime accepts only UTC values, hence the conversion of the local
            // time the handler returns.
            return Task.FromResult(new getOldestEventReply
            {
                OldestEventDate = Timestamp.FromDateTime(time.ToUniversalTime()),
            });
        }

        /// <summary>
        /// Serialized event results waiting to be read, keyed by the id handed back from
        /// InitializeGetEvents; an entry lives until FinalizeGetEvents removes it.
        /// </summary>
        private static Dictionary<long, MemoryStream> _getEvents = new Dictionary<long, MemoryStream>();
        private static long _getEventsInc = 0;
        /// <summary>
        /// Interlocked.Increment gives each call a distinct id even under concurrent requests; the
        /// first id is 1, so a stored id is never 0 or -1.
        /// </summary>
        private static long GetEventsInc()
        {
            return System.Threading.Interlocked.Increment(ref _getEventsInc);
        }
        public override Task<InitializeGetEventsReply> InitializeGetEvents(InitializeGetEventsRequest request, ServerCallContext context)
        {

            // The id is taken before the query so that it can be replaced by -1 if anything below
            // throws.
            long id = GetEventsInc();
            try
            {
                MemoryStream ms = new MemoryStream();

                AlarmHistFilter alarmHistFilter = request.Filter.ConvetToAlarmHistFilter();

                // The request carries UTC timestamps, but the handler is given local times.
                EventItem[] events = getEvents(request.Start.ToDateTime().ToLocalTime(), request.End.ToDateTime().ToLocalTime(), alarmHistFilter);
                // Only time, message, priority and group are copied, so just these four fields of
                // each event reach the client.
                var eventsArray = new EventItem[events.Length];
                for (int i = 0; i < events.Length; i++)
                {
                    var eve = new EventItem()
                    {
                        EventTime = events[i].EventTime,
                        MessageString = events[i].MessageString,
                        PriorityInt = events[i].PriorityInt,
                        GroupString = events[i].GroupString
                    };
                    eventsArray[i] = eve;
                }
                // The client must deserialize the reassembled bytes with protobuf-net as an
                // EventItem array.
                Serializer.Serialize(ms, eventsArray);

                // Rewinding is required: after Serialize the position is at the end, and the first
                // Read would otherwise return nothing.
                ms.Seek(0, SeekOrigin.Begin);
                lock (_getEvents)
                {
                    _getEvents.Add(id, ms);
                }
            }
            catch (Exception)
            {
                // Any exception from conversion, the handler or serialization is reported only as
                // id -1; nothing is stored under the consumed id.
                id = -1;
            }

            return Task.FromResult(new InitializeGetEventsReply
            {
                Id = id,
            });
        }
        /// <summary>
        /// Returns the next chunk for the id. Once the stream is exhausted or the id is unknown,
        /// the reply has empty FileBytes, which tells the client to stop reading and call
        /// FinalizeGetEvents.
        /// </summary>
        public override Task<ReadGetEventsReply> ReadGetEvents(ReadGetEventsRequest request, ServerCallContext context)
        {
            byte[] buffer = ReadGetEvents(request.Id);
            ReadGetEventsReply rreply = buffer != null ? new ReadGetEventsReply
            {
                FileBytes = Google.Protobuf.ByteString.CopyFrom(buffer),
            } : new ReadGetEventsReply();
            return Task.FromResult(rreply);
        }
        /// <summary>
        /// Releases the stream for the id; until this is called, the serialized result stays in the
        /// static dictionary.
        /// </summary>
        public override Task<FinalizeGetEventsReply> FinalizeGetEvents(FinalizeGetEventsRequest request, ServerCallContext context)
        {
            // Unknown or already finalized ids are ignored, so a second call for the same id does
            // nothing.
            lock (_getEvents)
            {
                if (_getEvents.ContainsKey(request.Id))
                {
                    var ms = _getEvents[request.Id];
                    ms.Flush();
                    ms.Close();
                    ms.Dispose();
                    ms = null;
                    _getEvents.Remove(request.Id);
                }
            }
            return Task.FromResult(new FinalizeGetEventsReply());
        }

        public override Task<setEventReply> setEvent(setEventRequest request, ServerCallContext context)
        {
            // If conversion yields null, the event is dropped without notifying anyone, and the
            // reply is the same empty message either way.
            var eventItem = request.EventItem.ConvetToEventItem();
            if (eventItem != null)
            {
                // The registered handler runs first, then the event is queued for each active
                // stream; a stream that connects later does not receive it.
                SetEvent?.Invoke(eventItem);
                lock (_subscribers)
                {
                    foreach (var kvp in _subscribers)
                    {
                        kvp.Value.Add(eventItem);
                    }
                }
            }

            return Task.FromResult(new setEventReply());
        }

        /// <summary>
        /// Same Initialize/Read/Finalize storage as _getEvents, but for alarm history items. It has
        /// its own id counter, so ids from the two sequences can coincide and must be sent back to
        /// the matching Read and Finalize calls.
        /// </summary>
        private static Dictionary<long, MemoryStream> _getAlarmsItems = new Dictionary<long, MemoryStream>();
        private static long _getAlarmsItemsInc = 0;
        private static long GetAlarmsItemsInc()
        {
            return System.Threading.Interlocked.Increment(ref _getAlarmsItemsInc);
        }
        public override Task<InitializeGetAlarmsItemsReply> InitializeGetAlarmsItems(InitializeGetAlarmsItemsRequest request, ServerCallContext context)
        {

            long id = GetAlarmsItemsInc();
            try
            {
                MemoryStream ms = new MemoryStream();

                List<Tuple<string, AlarmFields>> itemsName = new List<Tuple<string, AlarmFields>>();

                foreach (var item in request.AlarmItem)
                {
                    // Enum.Parse maps the proto enum value by its name, so each proto field name
                    // must also exist in AlarmFields; an unmatched name throws and the call
                    // returns id -1.
                    itemsName.Add(new Tuple<string, AlarmFields>(item.TagName, Enum.Parse<AlarmFields>(item.Field.ToString())));
                }

                AlarmHistFilter alarmHistFilter = request.Filter.ConvetToAlarmHistFilter();

                // With no requested items, getAlarmHistoryItems returns an empty array without
                // invoking the handler.
                AlarmHistItem[] ahI = getAlarmHistoryItems(itemsName, request.Start.ToDateTime().ToLocalTime(), request.End.ToDateTime().ToLocalTime(), alarmHistFilter);
                Serializer.Serialize(ms, ahI);

                ms.Seek(0, SeekOrigin.Begin);
                lock (_getAlarmsItems)
                {
                    _getAlarmsItems.Add(id, ms);
                }
            }
            catch
            {
                id = -1;
            }

            return Task.FromResult(new InitializeGetAlarmsItemsReply
            {
                Id = id,
            });
        }

        public override Task<ReadGetAlarmsItemsReply> ReadGetAlarmsItems(ReadGetAlarmsItemsRequest request, ServerCallContext context)
        {
            byte[] buffer = ReadGetAlarmsItems(request.Id);
            ReadGetAlarmsItemsReply rreply = buffer != null ? new ReadGetAlarmsItemsReply
            {
                FileBytes = Google.Protobuf.ByteString.CopyFrom(buffer),
            } : new ReadGetAlarmsItemsReply();
            return Task.FromResult(rreply);
        }
        /// <summary>
        /// Disposes of and forgets the alarm item stream; unknown ids do nothing.
        /// </summary>
        public override Task<FinalizeGetAlarmsItemsReply> FinalizeGetAlarmsItems(FinalizeGetAlarmsItemsRequest request, ServerCallContext context)
        {
            lock (_getAlarmsItems)
            {
                if (_getAlarmsItems.ContainsKey(request.Id))
                {
                    var ms = _getAlarmsItems[request.Id];
                    ms.Flush();
                    ms.Close();
                    ms.Dispose();
                    ms = null;
                    _getAlarmsItems.Remove(request.Id);
                }
            }
            return Task.FromResult(new FinalizeGetAlarmsItemsReply());
        }

        /// <summary>
        /// Holds the host's alarm history query, which getAlarmHistoryItems invokes.
        /// </summary>
        private static event GetAlarmHistoryHandlerItems GetAlarmHistoryItems;

        public static void RegisterOnGetAlarmHistoryItems(GetAlarmHistoryHandlerItems handler)
        {
            // Contains relies on delegate equality, so registering the same method on the same
            // target twice adds it only once.
            if (GetAlarmHistoryItems == null || !GetAlarmHistoryItems.GetInvocationList().Contains(handler))
            {
                GetAlarmHistoryItems += handler;
            }
        }
        public static void UnregisterOnGetAlarmHistoryItems(GetAlarmHistoryHandlerItems handler)
        {
            if (GetAlarmHistoryItems != null)
            {
                // The invocation list is searched for a delegate with the same target and method;
                // on a match, one instance of handler is removed. Unregistering a handler that was
                // never registered changes nothing.
                Delegate[] handlers = GetAlarmHistoryItems.GetInvocationList();
                for (int i = 0; i < handlers.Length; i++)
                {
                    var h = handlers[i];
                    if (h.Target == handler.Target && h.Method == handler.Method)
                    {
                        GetAlarmHistoryItems -= handler;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// If several handlers are registered, invoking the event returns only the last handler's
        /// array.
        /// </summary>
        public AlarmHistItem[] getAlarmHistoryItems(List<Tuple<string, AlarmFields>> itemsName, DateTime start, DateTime end, AlarmHistFilter alarmHistFilter)
        {
            if (GetAlarmHistoryItems != null && itemsName.Count > 0)
            {
                return GetAlarmHistoryItems(itemsName, start, end, alarmHistFilter);
            }
            else
                return new AlarmHistItem[0];
        }
        /// <summary>
        /// Pulls the next chunk of up to MAXCHUNK bytes from the stored stream under the dictionary
        /// lock, so concurrent Reads of one id get consecutive, non-overlapping chunks.
        /// </summary>
        public byte[] ReadGetAlarmsItems(long id)
        {
            if (_getAlarmsItems != null)
            {
                byte[] bufferSz = null;
                int read = 0;
                MemoryStream data;
                lock (_getAlarmsItems)
                {
                    if (_getAlarmsItems.TryGetValue(id, out data))
                    {
                        bufferSz = new byte[MAXCHUNK + 2];
                        // The payload starts at offset 2, leaving room for the length prefix.
                        read = data.Read(bufferSz, 2, bufferSz.Length - 2);
                        // The count is written big-endian: a final chunk of 300 bytes (0x012C)
                        // gets 0x01 then 0x2C, and a full chunk of 16382 gets 0x3F then 0xFE. The
                        // array is always MAXCHUNK + 2 long, so bytes past the count are zeros and
                        // the client must trim by the prefix.
                        bufferSz[0] = (byte)((read & 0xFF00) >> 8);
                        bufferSz[1] = (byte)(read & 0xFF);
                    }
                }
                // read stays 0 when the id is missing, so a missing id and an exhausted stream
                // both give null.
                if (read <= 0)
                    return null;
                else
                    return bufferSz;
            }
            else
                return null;
        }
        /// <summary>
        /// Supplies the date that getOldestEvent reports.
        /// </summary>
        private static event GetOldestEventHandler GetOldestEvent;

        public static void RegisterOnGetOldestEvent(GetOldestEventHandler handler)
        {
            if (GetOldestEvent == null || !GetOldestEvent.GetInvocationList().Contains(handler))
            {
                GetOldestEvent += handler;
            }
        }
        public static void UnregisterOnGetOldestEvent(GetOldestEventHandler handler)
        {
            if (GetOldestEvent != null)
            {
                Delegate[] handlers = GetOldestEvent.GetInvocationList();
                for (int i = 0; i < handlers.Length; i++)
                {
                    var h = handlers[i];
                    if (h.Target == handler.Target && h.Method == handler.Method)
                    {
                        GetOldestEvent -= handler;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Event history query used by getEvents.
        /// </summary>
        private static event GetEventsHandler GetEvents;

        public static void RegisterOnGetEvents(GetEventsHandler handler)
        {
            if (GetEvents == null || !GetEvents.GetInvocationList().Contains(handler))
            {
                GetEvents += handler;
            }
        }
        public static void UnregisterOnGetEvents(GetEventsHandler handler)
        {
            if (GetEvents != null)
            {
                Delegate[] handlers = GetEvents.GetInvocationList();
                for (int i = 0; i < handlers.Length; i++)
                {
                    var h = handlers[i];
                    if (h.Target == handler.Target && h.Method == handler.Method)
                    {
                        GetEvents -= handler;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Falls back to an empty array when no handler is registered, so InitializeGetEvents then
        /// serializes an empty result instead of failing.
        /// </summary>
        public EventItem[] getEvents(DateTime start, DateTime end, AlarmHistFilter eventHistFilter)
        {
            EventItem[] ehI = new EventItem[0];

            if (GetEvents != null)
            {
                ehI = GetEvents(start, end, eventHistFilter);
            }

            return ehI;
        }
        /// <summary>
        /// Same chunking and two-byte big-endian length prefix as ReadGetAlarmsItems, applied to
        /// the stored event streams.
        /// </summary>
        public byte[] ReadGetEvents(long id)
        {
            if (_getEvents != null)
            {
                byte[] bufferSz = null;
                int read = 0;
                MemoryStream data;
                lock (_getEvents)
                {
                    if (_getEvents.TryGetValue(id, out data))
                    {
                        bufferSz = new byte[MAXCHUNK + 2];
                        read = data.Read(bufferSz, 2, bufferSz.Length - 2);
                        bufferSz[0] = (byte)((read & 0xFF00) >> 8);
                        bufferSz[1] = (byte)(read & 0xFF);
                    }
                }

                if (read <= 0)
                    return null;
                else
                    return bufferSz;
            }
            return null;
        }

        /// <summary>
        /// Receives each event posted through setEvent, before it is queued for streaming clients.
        /// </summary>
        private static event SetEventHandler SetEvent;
        public static void RegisterOnSetEvent(SetEventHandler handler)
        {
            if (SetEvent == null || !SetEvent.GetInvocationList().Contains(handler))
            {
                SetEvent += handler;
            }
        }
        public static void UnregisterOnSetEvent(SetEventHandler handler)
        {
            if (SetEvent != null)
            {
                Delegate[] handlers = SetEvent.GetInvocationList();
                for (int i = 0; i < handlers.Length; i++)
                {
                    var h = handlers[i];
                    if (h.Target == handler.Target && h.Method == handler.Method)
                    {
                        SetEvent -= handler;
                        break;
                    }
                }
            }
        }

        public override Task<GetEventPropertiesReply> GetEventProperties(GetEventPropertiesRequest request, ServerCallContext context)
        {
            var headers = AlarmsUtil.GetEventProperties();
            return Task.FromResult(new GetEventPropertiesReply
            {
                HeadersEvent = { headers },
            });
        }

        /// <summary>
        /// The reply carries no result; only an exception from AlarmsUtil reaches the client, as an
        /// RPC error.
        /// </summary>
        public override Task<SetEventPropertiesReply> SetEventProperties(SetEventPropertiesRequest request, ServerCallContext context)
        {
            AlarmsUtil.SetEventProperties(request.SaveEventsToDisk, request.NeverDeleteEventsHistory, request.DaysToKeepEvents, request.DatabaseConnection);
            return Task.FromResult(new SetEventPropertiesReply
            {
            });
        }

        /// <summary>
        /// Long-running server stream that polls the client's queue and writes queued events in
        /// arrival order until the call is cancelled.
        /// </summary>
        public override async Task CheckEventsStream(CheckEventsStreamRequest request,
            IServerStreamWriter<CheckEventsStreamReply> responseStream,
            ServerCallContext context)
        {
            try
            {
                var clientId = request.ClientId;
                var cancellationToken = context.CancellationToken;
                EventItem item = null;

                while (!cancellationToken.IsCancellationRequested)
                {
                    item = null;
                    lock (_subscribers)
                    {
                        // The first pass through the loop creates the queue, so events posted
                        // before the stream starts are never delivered to it.
                        if (_subscribers.ContainsKey(clientId))
                        {
                            var items = _subscribers[clientId];
                            if (items.Count > 0)
                            {
                                // Items are taken from the front, keeping the order in which
                                // setEvent queued them; one item is sent per iteration.
                                item = items[0];
                                items.Remove(item);
                            }
                        }
                        else
                        {
                            var eventList = new List<EventItem>();
                            _subscribers.Add(clientId, eventList);
                        }
                    }
                    if (item != null)
                    {
                        var reply = new CheckEventsStreamReply
                        {
                            Event = item.ConvetToEventItemProto()
                        };

                        // WriteAsync is awaited outside the lock, so setEvent is not held up while
                        // a slow client receives.
                        await responseStream.WriteAsync(reply);
                    }
                    else
                        Thread.Sleep(10);
                }
            }
            catch
            {
            }
            finally
            {
                // Exceptions, including a failed write after the client disconnects, are
                // swallowed; the queue is removed here, so later events are no longer collected
                // for that client id.
                lock (_subscribers)
                {
                    _subscribers.Remove(request.ClientId);
                }
            }
        }

        /// <summary>
        /// These alarm history calls pass the alarm name, and the tag name where given, to
        /// AlarmsUtil and copy the returned collection into the reply's repeated field.
        /// </summary>
        public override Task<GetAlarmHistoryTagsListAlarmReply> GetAlarmHistoryTagsListAlarm(GetAlarmHistoryTagsListAlarmRequest request, ServerCallContext context)
        {
            var alarmList = AlarmsUtil.GetAlarmHistoryTagsList(request.AlarmName);
            return Task.FromResult(new GetAlarmHistoryTagsListAlarmReply
            {
                TagsAlarm = { alarmList }
            });
        }

        public override Task<GetAlarmHistoryHeaderAlarmReply> GetAlarmHistoryHeaderAlarm(GetAlarmHistoryHeaderAlarmRequest request, ServerCallContext context)
        {
            var alarmList = AlarmsUtil.GetAlarmHistoryHeader(request.AlarmName);
            return Task.FromResult(new GetAlarmHistoryHeaderAlarmReply
            {
                HeadersAlarm = { alarmList }
            });
        }

        public override Task<GetAlarmHistoryTagPropertiesReply> GetAlarmHistoryTagProperties(GetAlarmHistoryTagPropertiesRequest request, ServerCallContext context)
        {
            var alarmList = AlarmsUtil.GetAlarmHistoryTagProperties(request.AlarmName, request.TagName);
            return Task.FromResult(new GetAlarmHistoryTagPropertiesReply
            {
                TagsAlarmProperties = { alarmList }
            });
        }

        /// <summary>
        /// Stores the connection item for the named alarm through AlarmsUtil; the reply is empty.
        /// </summary>
        public override Task<SetAlarmHistoryHeaderReply> SetAlarmHistoryHeader(SetAlarmHistoryHeaderRequest request, ServerCallContext context)
        {
            AlarmsUtil.SetAlarmHistoryHeader(request.AlarmName, request.ConnectionItem);
            return Task.FromResult(new SetAlarmHistoryHeaderReply
            {

            });
        }

        /// <summary>
        /// Create, Delete, UpdateTags and RemoveTags each return AlarmsUtil's boolean result
        /// unchanged in the reply.
        /// </summary>
        public override Task<CreateAlarmReply> CreateAlarm(CreateAlarmRequest request, ServerCallContext context)
        {
            var b = AlarmsUtil.Create(request.AlarmName, request.ConnectionItem);
            return Task.FromResult(new CreateAlarmReply { HasCreated = b });
        }

        public override Task<DeleteAlarmReply> DeleteAlarm(DeleteAlarmRequest request, ServerCallContext context)
        {
            var b = AlarmsUtil.Delete(request.AlarmName);
            return Task.FromResult(new DeleteAlarmReply { HasDeleted = b });
        }

        public override Task<UpdateTagsAlarmsReply> UpdateTagsAlarms(UpdateTagsAlarmsRequest request, ServerCallContext context)
        {
            // The proto tag list is converted to a dictionary by ConvertUpdateTagProtoToDic before
            // AlarmsUtil applies it together with NeverDelete and DaysToKeep.
            var b = AlarmsUtil.UpdateTags(request.AlarmName, request.Tags.ToList().ConvertUpdateTagProtoToDic(),
                request.NeverDelete, request.DaysToKeep);
            return Task.FromResult(new UpdateTagsAlarmsReply { HasUpdated = b });
        }

        public override Task<RemoveTagsAlarmsReply> RemoveTagsAlarms(RemoveTagsAlarmsRequest request, ServerCallContext context)
        {
            var b = AlarmsUtil.RemoveTags(request.AlarmName, request.TagNames.ToList());
            return Task.FromResult(new RemoveTagsAlarmsReply { HasRemoved = b });
        }

        public override Task<GetAlarmConfigurationReply> GetAlarmConfiguration(GetAlarmConfigurationRequest request, ServerCallContext context)
        {

            // TagManager returns an integer that is passed through unchanged as Fields; this
            // service does not interpret it.
            int bit = TagManager.GetAlarmFields(request.TagName);

            return Task.FromResult(new GetAlarmConfigurationReply { Fields = bit });
        }

        /// <summary>
        /// Third chunked-transfer store, for alarm configuration items, with its own id counter.
        /// </summary>
        private static Dictionary<long, MemoryStream> _getAlarmsConfigItems = new Dictionary<long, MemoryStream>();
        private static long _getAlarmConfigItemsInc = 0;

        private static long GetAlarmConfigurationItemsInc()
        {
            return System.Threading.Interlocked.Increment(ref _getAlarmConfigItemsInc);
        }

        public override Task<InitializeGetAlarmConfigurationItemsReply> InitializeGetAlarmConfigurationItems(InitializeGetAlarmConfigurationItemsRequest request, ServerCallContext context)
        {
            long id = GetAlarmConfigurationItemsInc();
            try
            {
                MemoryStream ms = new MemoryStream();
                List<AlarmConfigItem> alarmConfigItems = new List<AlarmConfigItem>();
                // Tags for which TagManager returns null are skipped, so the result can hold fewer
                // items than names requested.
                foreach (string tagName in request.TagsName)
                {
                    AlarmConfigItem aci = TagManager.CreateAlarmConfigurationItem(tagName);
                    if (aci != null)
                    {
                        alarmConfigItems.Add(aci);
                    }
                }
                Serializer.Serialize(ms, alarmConfigItems);
                // Rewound for the same reason as in the other Initialize calls, so the first Read
                // starts at byte 0.
                ms.Seek(0, SeekOrigin.Begin);
                lock (_getAlarmsConfigItems)
                {
                    _getAlarmsConfigItems.Add(id, ms);
                }
            }
            catch
            {
                id = -1;
            }

            return Task.FromResult(new InitializeGetAlarmConfigurationItemsReply
            {
                Id = id,
            });
        }

        /// <summary>
        /// Empty FileBytes means the configuration stream is exhausted or the id is unknown.
        /// </summary>
        public override Task<ReadGetAlarmConfigurationItemsReply> ReadGetAlarmConfigurationItems(ReadGetAlarmConfigurationItemsRequest request, ServerCallContext context)
        {
            byte[] buffer = ReadGetAlarmConfigurationItems(request.Id);
            ReadGetAlarmConfigurationItemsReply rreply = buffer != null ? new ReadGetAlarmConfigurationItemsReply
            {
                FileBytes = Google.Protobuf.ByteString.CopyFrom(buffer),
            } : new ReadGetAlarmConfigurationItemsReply();

            return Task.FromResult(rreply);
        }

        /// <summary>
        /// Disposes of and forgets the configuration stream; unknown ids do nothing.
        /// </summary>
        public override Task<FinalizeGetAlarmConfigurationItemsReply> FinalizeGetAlarmConfigurationItems(FinalizeGetAlarmConfigurationItemsRequest request, ServerCallContext context)
        {
            lock (_getAlarmsConfigItems)
            {
                if (_getAlarmsConfigItems.ContainsKey(request.Id))
                {
                    var ms = _getAlarmsConfigItems[request.Id];
                    ms.Flush();
                    ms.Close();
                    ms.Dispose();
                    ms = null;
                    _getAlarmsConfigItems.Remove(request.Id);
                }
            }

            return Task.FromResult(new FinalizeGetAlarmConfigurationItemsReply());
        }

        /// <summary>
        /// Same chunk layout as ReadGetEvents, reading from _getAlarmsConfigItems.
        /// </summary>
        byte[] ReadGetAlarmConfigurationItems(long id)
        {
            if (_getAlarmsConfigItems != null)
            {
                byte[] bufferSz = null;
                int read = 0;
                MemoryStream data;
                lock (_getAlarmsConfigItems)
                {
                    if (_getAlarmsConfigItems.TryGetValue(id, out data))
                    {
                        bufferSz = new byte[MAXCHUNK + 2];
                        read = data.Read(bufferSz, 2, bufferSz.Length - 2);
                        bufferSz[0] = (byte)((read & 0xFF00) >> 8);
                        bufferSz[1] = (byte)(read & 0xFF);
                    }
                }

                if (read <= 0)
                    return null;
                else
                    return bufferSz;
            }
            return null;
        }

        /// <summary>
        /// Commentary is read and written through TagManager, keyed by tag name and Type;
        /// SetCommentary sends back an empty reply.
        /// </summary>
        public override Task<GetCommentaryReply> GetCommentary(GetCommentaryRequest request, ServerCallContext context)
        {
            string commentary = TagManager.GetCommentary(request.TagName, request.Type);
            return Task.FromResult(new GetCommentaryReply { Commentary = commentary });
        }

        public override Task<SetCommentaryReply> SetCommentary(SetCommentaryRequest request, ServerCallContext context)
        {
            TagManager.SetCommentary(request.TagName, request.Type, request.Commentary);
            return Task.FromResult(new SetCommentaryReply());
        }
    }
}
