/*
 * Wraps the tag server's alarm-state gRPC calls: it sets or clears boolean alarm conditions,
 * acknowledges alarms, queries alarmed, acknowledged and normalized tags, and runs a multi-step
 * tag filter. Every call goes through m_TagsServer and is skipped when IsTagsServerNull reports no
 * server. Every method except Filter catches exceptions, logs them as warnings and returns a
 * neutral value (nothing, an empty list, 0 or an empty string), so callers cannot tell a failure
 * from an empty result. Filter instead runs InitializeFilter, then repeated ReadFilter calls, then
 * FinalizeFilter under a named mutex, and lets its exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using GrpcProto.Protos;
using ServiceCommonTypes.Tags;
using AckRequest = GrpcProto.Protos.AckRequest;
using DateTime = System.DateTime;
using DisableBooleanFalseRequest = GrpcProto.Protos.DisableBooleanFalseRequest;
using DisableBooleanTrueRequest = GrpcProto.Protos.DisableBooleanTrueRequest;
using EnableBooleanFalseExRequest = GrpcProto.Protos.EnableBooleanFalseExRequest;
using EnableBooleanFalseRequest = GrpcProto.Protos.EnableBooleanFalseRequest;
using EnableBooleanTrueExRequest = GrpcProto.Protos.EnableBooleanTrueExRequest;
using EnableBooleanTrueRequest = GrpcProto.Protos.EnableBooleanTrueRequest;
using FinalizeFilterRequest = GrpcProto.Protos.FinalizeFilterRequest;
using GetAcknowledgedTagsNumberRequest = GrpcProto.Protos.GetAcknowledgedTagsNumberRequest;
using GetAllAcknowledgedTagsRequest = GrpcProto.Protos.GetAllAcknowledgedTagsRequest;
using GetAllAlarmedTagsRequest = GrpcProto.Protos.GetAllAlarmedTagsRequest;
using GetAllNormalizedTagsRequest = GrpcProto.Protos.GetAllNormalizedTagsRequest;
using GetAlarmedTagsNumberRequest = GrpcProto.Protos.GetAlarmedTagsNumberRequest;
using GetNormalizedTagsNumberRequest = GrpcProto.Protos.GetNormalizedTagsNumberRequest;
using GetTagAlarmsByStateRequest = GrpcProto.Protos.GetTagAlarmsByStateRequest;
using GetTagAlarmStatusRequest = GrpcProto.Protos.GetTagAlarmStatusRequest;
using InitializeFilterRequest = GrpcProto.Protos.InitializeFilterRequest;
using ProjectSettings = ConfigSuite.ProjectSettings;
using ReadFilterRequest = GrpcProto.Protos.ReadFilterRequest;
using Timestamp = Google.Protobuf.WellKnownTypes.Timestamp;

namespace Kernel.Clients
{
    public partial class TagsClientEngine : Engine.AbstractEngine
    {
        /// <summary>
        /// Sends the extended request, which carries a message and priority along with the tag. The
        /// call is fire-and-forget: no result is returned and any failure is only logged.
        /// </summary>
        public void EnableBooleanTrue(string tag, string message, int priority)
        {
            try
            {
                // When IsTagsServerNull returns true the call is skipped with nothing sent and nothing
                // logged.
                if (IsTagsServerNull)
                    return;

                // The arguments after the request are the headers (none), a deadline 60 seconds
                // from now in UTC, and no cancellation token. A call that outlives the deadline
                // throws and ends up in the catch below.
                m_TagsServer.EnableBooleanTrueEx(new EnableBooleanTrueExRequest
                    {
                        Tag = tag,
                        Message = message,
                        Priority = priority
                    }, null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken));
            }
            catch (Exception e)
            {
                // Failures are logged at Warning severity and swallowed, so the caller continues
                // as if the call had succeeded.
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.EnableBooleanTrue");
            }
        }

        /// <summary>
        /// Counterpart of the message-and-priority EnableBooleanTrue overload; it sends the
        /// extended false-condition request with the same deadline and error handling.
        /// </summary>
        public void EnableBooleanFalse(string tag, string message, int priority)
        {
            try
            {
                if (IsTagsServerNull)
                    return;

                m_TagsServer.EnableBooleanFalseEx(new EnableBooleanFalseExRequest
                    {
                        Tag = tag,
                        Message = message,
                        Priority = priority
                    }, null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken));
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.EnableBooleanFalse");
            }
        }

        /// <summary>
        /// Tag-only overload that sends the plain request rather than the extended one, so no
        /// message or priority reaches the server.
        /// </summary>
        public void EnableBooleanTrue(string tag)
        {
            try
            {
                if (IsTagsServerNull)
                    return;

                m_TagsServer.EnableBooleanTrue(
                    new EnableBooleanTrueRequest
                        { Tag = tag },
                    null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken));
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.EnableBooleanTrue");
            }
        }

        /// <summary>
        /// Tag-only overload of EnableBooleanFalse that sends the plain, non-extended request.
        /// </summary>
        public void EnableBooleanFalse(string tag)
        {
            try
            {
                if (IsTagsServerNull)
                    return;

                m_TagsServer.EnableBooleanFalse(
                    new EnableBooleanFalseRequest
                    {
                        Tag = tag
                    }, null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken));
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.EnableBooleanFalse");
            }
        }

        /// <summary>
        /// Sends only the tag name; the same 60-second deadline and log-and-swallow error handling
        /// apply as for the enable calls.
        /// </summary>
        public void DisableBooleanTrue(string tag)
        {
            try
            {
                if (IsTagsServerNull)
                    return;

                m_TagsServer.DisableBooleanTrue(new DisableBooleanTrueRequest
                    {
                        Tag = tag
                    }, null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken));
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.DisableBooleanTrue");
            }
        }

        public void DisableBooleanFalse(string tag)
        {
            try
            {
                if (IsTagsServerNull)
                    return;

                m_TagsServer.DisableBooleanFalse(new DisableBooleanFalseRequest
                    {
                        Tag = tag
                    }, null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken));
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.DisableBooleanFalse");
            }
        }

        /// <summary>
        /// Returns the names of alarmed tags that match the start date, alarm types and state. The
        /// result is empty when there is no server or the call fails.
        /// </summary>
        public List<string> GetAllAlarmedTags(DateTime? startDate, List<string> alarmTypes, int state)
        {
            // Created up front so that both the early return and the catch path hand back an empty
            // list instead of null.
            var allAlarmedTags = new List<string>();
            try
            {
                if (IsTagsServerNull)
                {
                    return allAlarmedTags;
                }

                // A null startDate leaves StartDate unset. Otherwise the date is converted to UTC
                // first, because ToTimestamp accepts only UTC DateTimes. The collection
                // initializer adds the alarm types to the repeated field, and the ?? substitution
                // keeps a null list from reaching that Add call.
                allAlarmedTags = m_TagsServer.GetAllAlarmedTags(
                    new GetAllAlarmedTagsRequest
                    {
                        StartDate = startDate?.ToUniversalTime().ToTimestamp(),
                        AlarmTypes = { alarmTypes ?? new List<string>() },
                        State = state
                    }, null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken)).TagNames.ToList();
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.GetAllAlarmedTags");
            }

            return allAlarmedTags;
        }

        /// <summary>
        /// Same request shape and fallback rules as GetAllAlarmedTags, but asks for acknowledged
        /// tags.
        /// </summary>
        public List<string> GetAllAcknowledgedTags(DateTime? startDate, List<string> alarmTypes, int state)
        {
            var allAcknowledgedTags = new List<string>();
            try
            {
                if (IsTagsServerNull)
                {
                    return allAcknowledgedTags;
                }

                allAcknowledgedTags = m_TagsServer.GetAllAcknowledgedTags(
                    new GetAllAcknowledgedTagsRequest
                    {
                        StartDate = startDate?.ToUniversalTime().ToTimestamp(),
                        AlarmTypes = { alarmTypes ?? new List<string>() },
                        State = state
                    }, null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken)).TagNames.ToList();
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.GetAllAcknoledgedTags");
            }

            return allAcknowledgedTags;
        }

        /// <summary>
        /// Same request shape and fallback rules as GetAllAlarmedTags, but asks for normalized
        /// tags.
        /// </summary>
        public List<string> GetAllNormalizedTags(DateTime? startDate, List<string> alarmTypes, int state)
        {
            var allNormalizedTags = new List<string>();
            try
            {
                if (IsTagsServerNull)
                {
                    return allNormalizedTags;
                }

                allNormalizedTags = m_TagsServer.GetAllNormalizedTags(
                    new GetAllNormalizedTagsRequest
                    {
                        StartDate = startDate?.ToUniversalTime().ToTimestamp(),
                        AlarmTypes = { alarmTypes ?? new List<string>() },
                        State = state
                    }, null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken)).TagNames.ToList();
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.GetAllNormalizedTags");
            }

            return allNormalizedTags;
        }

        /// <summary>
        /// Returns only the count of matching alarmed tags. It returns 0 both when there is no
        /// server and when the call fails, so 0 does not prove that nothing is alarmed.
        /// </summary>
        public int GetAlarmedTagsNumber(DateTime? startDate, List<string> alarmTypes, int state)
        {
            try
            {
                if (IsTagsServerNull) return 0;
                // Date and alarm-type handling match the list queries: the date is converted to
                // UTC when present, and a null type list becomes empty.
                return m_TagsServer.GetAlarmedTagsNumber(
                    new GetAlarmedTagsNumberRequest
                    {
                        StartDate = startDate?.ToUniversalTime().ToTimestamp(),
                        AlarmTypes = { alarmTypes ?? new List<string>() },
                        State = state
                    }, null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken)).Number;
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.GetAlarmedTagsNumber");
            }

            return 0;
        }

        /// <summary>
        /// Count counterpart of GetAllAcknowledgedTags, with the same filters and 0 on failure.
        /// </summary>
        public int GetAcknowledgedTagsNumber(DateTime? startDate, List<string> alarmTypes, int state)
        {
            try
            {
                if (IsTagsServerNull) return 0;
                return m_TagsServer.GetAcknowledgedTagsNumber(
                    new GetAcknowledgedTagsNumberRequest
                    {
                        StartDate = startDate?.ToUniversalTime().ToTimestamp(),
                        AlarmTypes = { alarmTypes ?? new List<string>() },
                        State = state
                    }, null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken)).Number;
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.GetAcknowlegedTagsNumber");
            }

            return 0;
        }

        /// <summary>
        /// Count counterpart of GetAllNormalizedTags, with the same filters and 0 on failure.
        /// </summary>
        public int GetNormalizedTagsNumber(DateTime? startDate, List<string> alarmTypes, int state)
        {
            try
            {
                if (IsTagsServerNull) return 0;
                return m_TagsServer.GetNormalizedTagsNumber(
                    new GetNormalizedTagsNumberRequest
                    {
                        StartDate = startDate?.ToUniversalTime().ToTimestamp(),
                        AlarmTypes = { alarmTypes ?? new List<string>() },
                        State = state
                    }, null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken)).Number;
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.GetNormalizedTagsNumber");
            }

            return 0;
        }

        /// <summary>
        /// Returns the server's status string for one tag and alarm type. It returns an empty
        /// string when there is no server or the call fails.
        /// </summary>
        public string GetTagAlarmStatus(string tagName, string type)
        {
            var status = "";
            try
            {
                if (IsTagsServerNull) return status;

                status = m_TagsServer.GetTagAlarmStatus(
                    new GetTagAlarmStatusRequest
                    {
                        TagName = tagName,
                        AlarmType = type
                    }, null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken)).Status;
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.GetTagAlarmStatus");
                // Unlike the other methods, the catch returns directly, though the value is the
                // same empty string that status starts with.
                return "";
            }

            return status;
        }

        /// <summary>
        /// Returns the alarm types that the given tag currently has in the given state. A new empty
        /// list is returned when there is no server or the call fails.
        /// </summary>
        public List<string> GetTagAlarmsByState(string tagName, int state)
        {
            try
            {
                if (IsTagsServerNull)
                {
                    return new List<string>();
                }

                return m_TagsServer.GetTagAlarmsByState(
                    new GetTagAlarmsByStateRequest
                    {
                        TagName = tagName,
                        State = state
                    }, null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken)).AlarmTypes.ToList();
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.GetTagAlarmsByState");
            }

            return new List<string>();
        }

        /// <summary>
        /// Acknowledges the listed alarm types on one tag.
        /// </summary>
        public void Ack(string tagName, List<string> types)
        {
            // The server check sits outside the try here, so only the RPC itself is covered by the
            // warning log.
            if (IsTagsServerNull)
            {
                return;
            }

            try
            {
                // Unlike the query methods, types is passed to the repeated field without a null
                // substitution, so it is added as given.
                m_TagsServer.Ack(new AckRequest
                {
                    TagName = tagName,
                    AlarmTypes = { types }
                }, null, DateTime.UtcNow.AddMilliseconds(60000),
                    default(CancellationToken));
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e,
                    "TagsClientEngine.Ack");
            }
        }

        /// <summary>
        /// Runs a server-side filter session and returns the matching names, which are deserialized
        /// from a stream of length-prefixed chunks. An empty list is returned when the server does
        /// not initialize the filter or sends no data. Exceptions are not caught here.
        /// </summary>
        public List<string> Filter(string docName, Dictionary<string, List<string>> filters, bool satisfies,
            bool excludeMembers)
        {
            // The filter dictionary is wrapped in TagsFilter only so that ProtobufConverter can
            // turn it into the request's proto form.
            var filter = new TagsFilter()
            {
                Filters = filters
            };

            Mutex mutex = null;
            try
            {
                bool flag;
                // Because the mutex is named, it is shared by every thread and process that opens
                // the same name. ReadFilterRequest and FinalizeFilterRequest carry no fields, so
                // the server must match them to the preceding InitializeFilter, and the mutex
                // stops two sessions from interleaving.
                mutex = new Mutex(true, "TagsClientEngine_FilterMutex", out flag);
                // When flag is true the mutex was newly created and is already owned because
                // initiallyOwned was true. Otherwise the mutex already existed and this thread
                // must wait to acquire it.
                if (!flag)
                    mutex.WaitOne();

                // These filter calls pass a null deadline, so, unlike the 60-second calls above,
                // they wait for as long as the server takes. A null docName is sent as an empty
                // string.
                if (m_TagsServer.InitializeFilter(new InitializeFilterRequest
                    {
                        DocName = docName ?? string.Empty,
                        Filters = Helpers.ProtobufConverter.ConvertToTagFilterProto(filter),
                        Satisfies = satisfies,
                        ExcludeMembers = excludeMembers
                    }, null, null, default(CancellationToken)).HasInitialized)
                {
                    // Collects the payloads of all chunks into one contiguous buffer before
                    // deserialization.
                    MemoryStream msFull = null;
                    try
                    {
                        msFull = new MemoryStream();

                        byte[] bytes = null;

                        var result = m_TagsServer.ReadFilter(new ReadFilterRequest(), null, null,
                            default(CancellationToken));
                        // When the first reply carries no bytes, msFull is set to null so the
                        // method skips deserialization and falls through to the empty-list return.
                        if (result.FileBytes != null)
                        {
                            bytes = result.FileBytes.ToByteArray();
                        }
                        else
                        {
                            msFull = null;
                        }

                        // The loop keeps reading chunks until the server returns an empty or
                        // missing byte array, which marks the end of the data.
                        while (bytes != null && bytes.Length > 0)
                        {
                            // The first two bytes are a big-endian payload length. For example,
                            // 0x01 and 0x2C give (1 << 8) | 44 = 300, so the payload is bytes 2
                            // through 301 of the chunk.
                            var size = (bytes[0] << 8);
                            size |= (bytes[1]);

                            // Only the payload is appended; the two-byte header is skipped by
                            // starting at offset 2.
                            msFull.Write(bytes, 2, size);

                            result = m_TagsServer.ReadFilter(new ReadFilterRequest(), null, null,
                                default(CancellationToken));
                            if (result.FileBytes != null)
                            {
                                bytes = result.FileBytes.ToByteArray();
                            }
                            else
                            {
                                bytes = null;
                            }
                        }

                        // The stream is rewound to its start so that deserialization reads
                        // everything that was written.
                        if (msFull != null)
                        {
                            msFull.Seek(0, SeekOrigin.Begin);

                            // Uses protobuf-net, not Google.Protobuf, because the payload is a
                            // protobuf-net serialization of a List<string>.
                            return ProtoBuf.Serializer.Deserialize<List<string>>(msFull);
                        }
                    }
                    finally
                    {
                        // Runs whenever InitializeFilter reported success, including when reading
                        // or deserializing throws, so the server-side session is always closed
                        // after it was opened.
                        m_TagsServer.FinalizeFilter(new FinalizeFilterRequest(), null, null,
                            default(CancellationToken));

                        if (msFull != null)
                        {
                            // Close and Dispose release the same stream; setting the variable to
                            // null keeps later code from using the disposed stream.
                            msFull.Close();
                            msFull.Dispose();
                            msFull = null;
                        }
                    }
                }
            }
            finally
            {
                // The release runs even when an exception escapes, so a failed session does not
                // leave the named mutex held and block later callers.
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex = null;
                }
            }

            // Reached when the filter was not initialized or no chunk data arrived.
            return new List<string>();
        }
    }
}
