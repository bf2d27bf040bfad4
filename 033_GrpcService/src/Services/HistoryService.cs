using Editors;
using Grpc.Core;
using HistoryEditor.Utils;
using Kernel.History;
using Microsoft.Extensions.Logging;
using ZentaDex.Libs;
using ProtoBuf;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Kernel.History.HistoryItem;
namespace GrpcService.Services
{
    /// <summary>
    /// The gRPC service for history
    /// </summary>
    public class HistoryService : GrpcProto.Protos.History.HistoryBase
    {
        private readonly ILogger<HistoryService> _logger;

        /// <summary>
        ///Gets the get history
        /// </summary>
        public static event GetHistoryHandler GetHistory;

        /// <summary>
        ///Gets the get tags history
        /// </summary>
        public static event GetTagsHistoryHandler GetTagsHistory;

        /// <summary>
        ///Gets the get first historic date event
        /// </summary>
        public static event GetFirstHistoricDateHandler GetFirstHistoricDateEvent;

        /// <summary>
        /// Gets the readtaghistory
        /// </summary>
        private static byte[] readtaghistory = null;

        /// <summary>
        /// Gets the mstaghistory
        /// </summary>
        private static MemoryStream mstaghistory = null;

        /// <summary>
        /// Guards mstaghistory and readtaghistory
        /// </summary>
        private static readonly object taghistorylock = new object();

        /// <summary>
        /// Gets the historyculture
        /// </summary>
        private static CultureInfo historyculture = null;

        /// <summary>
        /// Gets the readtagshistory
        /// </summary>
        private static byte[] readtagshistory = null;

        /// <summary>
        /// Gets the mstagshistory
        /// </summary>
        private static MemoryStream mstagshistory = null;

        /// <summary>
        /// Guards mstagshistory and readtagshistory
        /// </summary>
        private static readonly object tagshistorylock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="HistoryService"/> class
        /// </summary>
        /// <param name="logger">The logger<see cref="ILogger{HistoryService}"/></param>
        public HistoryService(ILogger<HistoryService> logger)
        {
            // The culture of the thread that builds the service is saved in a static field. Each
            // new instance overwrites it, and LoadHistoryToTag later uses it.
            historyculture = Thread.CurrentThread.CurrentCulture;
            this._logger = logger;
        }

        /// <summary>
        /// The InitializeGetTagHistory
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.InitializeGetTagHistoryRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{InitializeGetTagHistoryReply}"/></returns>
        public override Task<GrpcProto.Protos.InitializeGetTagHistoryReply> InitializeGetTagHistory(GrpcProto.Protos.InitializeGetTagHistoryRequest request, ServerCallContext context)
        {
            bool hasinitialized = false;

            lock (taghistorylock)
            try
            {
                // Any earlier single-tag stream is thrown away before a new one is built. Because
                // the stream is static, a new Initialize from any client resets the read position
                // for all callers.
                if (mstaghistory != null)
                {
                    mstaghistory.Flush();
                    mstaghistory.Close();
                    mstaghistory.Dispose();
                    mstaghistory = null;
                    // The chunk buffer is cleared together with its stream, so that a new session
                    // starts with a fresh buffer.
                    readtaghistory = null;
                }
                mstaghistory = new MemoryStream();

                // The protobuf timestamps arrive as UTC and are converted to local time before the
                // history handlers are called.
                HistoryItem[] values = getTagHistory(request.TagName, request.Start.ToDateTime().ToLocalTime(), request.End.ToDateTime().ToLocalTime(), request.Interval);

                // GetHistory may return items for other tags, so only exact name matches are kept.
                // A null result becomes an empty array, so that a serialized stream always exists.
                if (values != null)
                    values = values.Where(i => i.TagName == request.TagName).ToArray();
                else values = new HistoryItem[0];

                // The whole result is serialized with protobuf-net into memory. Clients then pull
                // it in pieces through ReadGetTagHistory.
                Serializer.Serialize<HistoryItem[]>(mstaghistory, values);

                // The stream is rewound so that the first Read call starts at the serialized data
                // and not at its end.
                mstaghistory.Seek(0, SeekOrigin.Begin);

                // This is set only when every step succeeded. Any exception leaves it false and is
                // otherwise ignored, and mstaghistory may then still hold a partly written stream.
                hasinitialized = true;
            }
            catch
            {
            }

            return Task.FromResult(new GrpcProto.Protos.InitializeGetTagHistoryReply
            {
                HasInitialized = hasinitialized
            });
        }

        /// <summary>
        /// The ReadGetTagHistory
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.ReadGetTagHistoryRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{ReadGetTagHistoryReply}"/></returns>
        public override Task<GrpcProto.Protos.ReadGetTagHistoryReply> ReadGetTagHistory(GrpcProto.Protos.ReadGetTagHistoryRequest request, ServerCallContext context)
        {
            GrpcProto.Protos.ReadGetTagHistoryReply reply;
            lock (taghistorylock)
            {
                var historyValues = ReadGetTagHistory();
                reply = historyValues == null ? new GrpcProto.Protos.ReadGetTagHistoryReply() : new GrpcProto.Protos.ReadGetTagHistoryReply
                {
                    FileBytes = Google.Protobuf.ByteString.CopyFrom(historyValues)
                };
            }

            return Task.FromResult(reply);
        }

        /// <summary>
        /// The FinalizeGetTagHistory
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.FinalizeGetTagHistoryRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{FinalizeGetTagHistoryReply}"/></returns>
        public override Task<GrpcProto.Protos.FinalizeGetTagHistoryReply> FinalizeGetTagHistory(GrpcProto.Protos.FinalizeGetTagHistoryRequest request, ServerCallContext context)
        {
            // Releases the single-tag stream and its buffer. Calling this again, or with no open
            // session, does nothing.
            lock (taghistorylock)
            if (mstaghistory != null)
            {
                mstaghistory.Flush();
                mstaghistory.Close();
                mstaghistory.Dispose();
                mstaghistory = null;
                readtaghistory = null;
            }

            return Task.FromResult(new GrpcProto.Protos.FinalizeGetTagHistoryReply());
        }

        /// <summary>
        /// The InitializeGetTagsHistory
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.InitializeGetTagsHistoryRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{InitializeGetTagsHistoryReply}"/></returns>
        public override Task<GrpcProto.Protos.InitializeGetTagsHistoryReply> InitializeGetTagsHistory(GrpcProto.Protos.InitializeGetTagsHistoryRequest request, ServerCallContext context)
        {
            bool hasinitialized = false;

            lock (tagshistorylock)
            try
            {
                // Any earlier multi-tag stream is thrown away first. It is kept apart from the
                // single-tag stream, so the two sessions do not interfere.
                if (mstagshistory != null)
                {
                    mstagshistory.Flush();
                    mstagshistory.Close();
                    mstagshistory.Dispose();
                    mstagshistory = null;
                    readtagshistory = null;
                }
                mstagshistory = new MemoryStream();

                HistoryItem[] values = getTagsHistory(request.TagsName.ToList(), request.Start.ToDateTime().ToLocalTime(), request.End.ToDateTime().ToLocalTime(), request.Interval);

                // Unlike the single-tag call, no filtering by name is done here. A null result is
                // still serialized as an empty array.
                if (values == null) values = new HistoryItem[0];

                Serializer.Serialize<HistoryItem[]>(mstagshistory, values);

                // The stream is rewound so that ReadGetTagsHistory starts at the beginning of the
                // serialized data.
                mstagshistory.Seek(0, SeekOrigin.Begin);

                // This is set only when every step succeeded. Any exception leaves it false and is
                // otherwise ignored.
                hasinitialized = true;
            }
            catch
            {
            }

            return Task.FromResult(new GrpcProto.Protos.InitializeGetTagsHistoryReply
            {
                HasInitialized = hasinitialized
            });
        }

        /// <summary>
        /// The ReadGetTagsHistory
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.ReadGetTagsHistoryRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{ReadGetTagsHistoryReply}"/></returns>
        public override Task<GrpcProto.Protos.ReadGetTagsHistoryReply> ReadGetTagsHistory(GrpcProto.Protos.ReadGetTagsHistoryRequest request, ServerCallContext context)
        {
            GrpcProto.Protos.ReadGetTagsHistoryReply reply;
            lock (tagshistorylock)
            {
                var historyValues = ReadGetTagsHistory();
                reply = historyValues == null ? new GrpcProto.Protos.ReadGetTagsHistoryReply() : new GrpcProto.Protos.ReadGetTagsHistoryReply
                {
                    FileBytes = Google.Protobuf.ByteString.CopyFrom(historyValues)
                };
            }

            return Task.FromResult(reply);
        }

        /// <summary>
        /// The FinalizeGetTagsHistory
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.FinalizeGetTagsHistoryRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{FinalizeGetTagsHistoryReply}"/></returns>
        public override Task<GrpcProto.Protos.FinalizeGetTagsHistoryReply> FinalizeGetTagsHistory(GrpcProto.Protos.FinalizeGetTagsHistoryRequest request, ServerCallContext context)
        {
            // Releases the multi-tag stream and its buffer. Calling this again, or with no open
            // session, does nothing.
            lock (tagshistorylock)
            if (mstagshistory != null)
            {
                mstagshistory.Flush();
                mstagshistory.Close();
                mstagshistory.Dispose();
                mstagshistory = null;
                readtagshistory = null;
            }

            return Task.FromResult(new GrpcProto.Protos.FinalizeGetTagsHistoryReply());
        }

        /// <summary>
        /// The ReadGetTagsHistory
        /// </summary>
        /// <returns>The <see cref="byte[]"/></returns>
        public byte[] ReadGetTagsHistory()
        {
            // This returns null before Initialize has run, after Finalize, and after the stream is
            // exhausted. The gRPC wrapper then replies with empty bytes.
            if (mstagshistory == null) return null;

            if (readtagshistory == null)
            {
                readtagshistory = new byte[16384];
            }

            // Reads at most 16382 bytes into offsets 2 onward, so that the first two bytes stay
            // free for the length header. A count of 0 means the stream is exhausted, and null
            // then tells the caller to stop.
            int count = mstagshistory.Read(readtagshistory, 2, readtagshistory.Length - 2);
            if (count <= 0)
            {
                return null;
            }

            // The first two bytes hold the count of valid payload bytes, big-endian. For example,
            // 16382 (0x3FFE) is stored as 0x3F and 0x FE. The maximum count of 16382 always fits
            // in two bytes.
            readtagshistory[0] = (byte)((count & 0xFF00) >> 8);
            readtagshistory[1] = (byte)(count & 0x00FF);
            // The same 16384-byte buffer is returned on every call. Bytes past 2 + count may be
            // left over from an earlier chunk, so the reader must trust only the header length.
            return readtagshistory;
        }

        /// <summary>
        /// The LoadHistoryToTag
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.LoadHistoryToTagRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{LoadHistoryToTagReply}"/></returns>
        public override Task<GrpcProto.Protos.LoadHistoryToTagReply> LoadHistoryToTag(GrpcProto.Protos.LoadHistoryToTagRequest request, ServerCallContext context)
        {
            // The saved culture is restored on the request thread before the copy runs, so that
            // any culture-dependent parsing or formatting inside it uses that culture and not the
            // pool thread's default.
            if (historyculture != null) Thread.CurrentThread.CurrentCulture = historyculture;
            // This runs synchronously and the empty reply carries no result. The client only
            // learns that the call returned.
            SVHistory.LoadHistoryToTag(request.StartDate, request.DaysCount, request.SourceTagName, request.TargetTagName, request.NumberOfValues);
            return Task.FromResult(new GrpcProto.Protos.LoadHistoryToTagReply
            {
            });
        }

        /// <summary>
        /// The GetFirstHistoricDate
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.GetFirstHistoricDateRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{GetFirstHistoricDateReply}"/></returns>
        public override Task<GrpcProto.Protos.GetFirstHistoricDateReply> GetFirstHistoricDate(GrpcProto.Protos.GetFirstHistoricDateRequest request, ServerCallContext context)
        {
            // When no handler is attached, default(DateTime) is sent back. That value is year 1,
            // converted to UTC.
            var date = new System.DateTime();
            if (GetFirstHistoricDateEvent != null)
                date = GetFirstHistoricDateEvent(request.TagName);

            return Task.FromResult(new GrpcProto.Protos.GetFirstHistoricDateReply
            {
                FirstDate = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(date.ToUniversalTime())
            });
        }

        /// <summary>
        /// The ReadGetTagHistory
        /// </summary>
        /// <returns>The <see cref="byte[]"/></returns>
        public byte[] ReadGetTagHistory()
        {
            // This returns null before Initialize has run, after Finalize, and after the stream is
            // exhausted. The gRPC wrapper then replies with empty bytes.
            if (mstaghistory == null) return null;

            if (readtaghistory == null)
            {
                readtaghistory = new byte[16384];
            }

            // Reads at most 16382 bytes into offsets 2 onward, so that the first two bytes stay
            // free for the length header. A count of 0 means the stream is exhausted, and null
            // then tells the caller to stop.
            int count = mstaghistory.Read(readtaghistory, 2, readtaghistory.Length - 2);
            if (count <= 0)
            {
                return null;
            }

            // The first two bytes hold the count of valid payload bytes, big-endian. For example,
            // 300 (0x012C) is stored as 0x01 and 0x2C.
            readtaghistory[0] = (byte)((count & 0xFF00) >> 8);
            readtaghistory[1] = (byte)(count & 0x00FF);
            // The same buffer is reused on every call. Only the 2 + count leading bytes belong to
            // this chunk.
            return readtaghistory;
        }

        /// <summary>
        /// The getTagHistory
        /// </summary>
        /// <param name="tagName">The tagName<see cref="string"/></param>
        /// <param name="start">The start<see cref="System.DateTime"/></param>
        /// <param name="end">The end<see cref="System.DateTime"/></param>
        /// <param name="interval">The interval<see cref="long"/></param>
        /// <returns>The <see cref="HistoryItem[]"/></returns>
        public HistoryItem[] getTagHistory(string tagName, System.DateTime start, System.DateTime end, long interval)
        {
            // A missing handler, or a null or empty tag name, gives null. The Initialize caller
            // turns that into an empty result.
            if (GetHistory != null && !string.IsNullOrEmpty(tagName))
            {
                return GetHistory(tagName, start, end, interval);
            }
            return null;
        }

        /// <summary>
        /// The getTagsHistory
        /// </summary>
        /// <param name="tagsName">The tagsName<see cref="List{string}"/></param>
        /// <param name="start">The start<see cref="System.DateTime"/></param>
        /// <param name="end">The end<see cref="System.DateTime"/></param>
        /// <param name="interval">The interval<see cref="long"/></param>
        /// <returns>The <see cref="HistoryItem[]"/></returns>
        public HistoryItem[] getTagsHistory(List<string> tagsName, System.DateTime start, System.DateTime end, long interval)
        {
            // A missing handler or a null list gives null. An empty list is still passed on to the
            // handler.
            if (GetTagsHistory != null && tagsName != null)
            {
                return GetTagsHistory(tagsName, start, end, interval);
            }
            return null;
        }

        #region sr

        /// <summary>
        /// The GetHistoryHeader
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.GetHistoryHeaderRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{GetHistoryHeaderReply}"/></returns>
        public override Task<GrpcProto.Protos.GetHistoryHeaderReply> GetHistoryHeader(GrpcProto.Protos.GetHistoryHeaderRequest request, ServerCallContext context)
        {
            var reply = new GrpcProto.Protos.GetHistoryHeaderReply();
            // The headers from HistoryUtil are appended to the repeated reply field as one batch.
            var headers = HistoryUtil.GetHistoryHeader(request.HistoryName);
            reply.HeadersHistory.Add(headers);

            return Task.FromResult(reply);
        }

        /// <summary>
        /// The GetHistoryTagsList
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.GetHistoryTagsListRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{GetHistoryTagsListReply}"/></returns>
        public override Task<GrpcProto.Protos.GetHistoryTagsListReply> GetHistoryTagsList(GrpcProto.Protos.GetHistoryTagsListRequest request, ServerCallContext context)
        {
            var reply = new GrpcProto.Protos.GetHistoryTagsListReply();
            var headers = HistoryUtil.GetHistoryTagsList(request.HistoryName);
            reply.TagsHistory.Add(headers);

            return Task.FromResult(reply);
        }

        /// <summary>
        /// The Create
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.CreateRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{CreateReply}"/></returns>
        public override Task<GrpcProto.Protos.CreateReply> Create(GrpcProto.Protos.CreateRequest request, ServerCallContext context)
        {
            // The success flag from HistoryUtil is passed back to the client unchanged.
            var hasCreated = HistoryUtil.Create(request.HistoryName, request.ConnectionItem, request.Tags.ToList());

            return Task.FromResult(new GrpcProto.Protos.CreateReply
            {
                HasCreated = hasCreated
            });
        }

        /// <summary>
        /// The Delete
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.DeleteRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{DeleteReply}"/></returns>
        public override Task<GrpcProto.Protos.DeleteReply> Delete(GrpcProto.Protos.DeleteRequest request, ServerCallContext context)
        {
            var hasDeleted = HistoryUtil.Delete(request.HistoryName);

            return Task.FromResult(new GrpcProto.Protos.DeleteReply
            {
                HasDeleted = hasDeleted
            });
        }

        /// <summary>
        /// The AppendTags
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.AppendTagsRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{AppendTagsReply}"/></returns>
        public override Task<GrpcProto.Protos.AppendTagsReply> AppendTags(GrpcProto.Protos.AppendTagsRequest request, ServerCallContext context)
        {
            var hasAppended = HistoryUtil.AppendTags(request.HistoryName, request.TagNames.ToList());

            return Task.FromResult(new GrpcProto.Protos.AppendTagsReply
            {
                HasAppended = hasAppended
            });
        }

        /// <summary>
        /// The RemoveTags
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.RemoveTagsRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{RemoveTagsReply}"/></returns>
        public override Task<GrpcProto.Protos.RemoveTagsReply> RemoveTags(GrpcProto.Protos.RemoveTagsRequest request, ServerCallContext context)
        {
            var hasRemoved = HistoryUtil.RemoveTags(request.HistoryName, request.TagNames.ToList());

            return Task.FromResult(new GrpcProto.Protos.RemoveTagsReply
            {
                HasRemoved = hasRemoved
            });
        }

        /// <summary>
        /// The UpdateTagsDeadband
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.UpdateTagsDeadbandRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{UpdateTagsDeadbandReply}"/></returns>
        public override Task<GrpcProto.Protos.UpdateTagsDeadbandReply> UpdateTagsDeadband(GrpcProto.Protos.UpdateTagsDeadbandRequest request, ServerCallContext context)
        {
            // The repeated tag/deadband messages are turned into a dictionary before HistoryUtil
            // gets them. How duplicate tag names are handled depends on that conversion.
            var tagsDeadband = GrpcService.HelpersGrpc.ConvertProtobuf.ConvertTagDeadbandToDictionary(request.Tags.ToList());
            var hasUpdated = HistoryUtil.UpdateTagsDeadband(request.HistoryName, tagsDeadband);

            return Task.FromResult(new GrpcProto.Protos.UpdateTagsDeadbandReply
            {
                HasUpdated = hasUpdated
            });
        }

        /// <summary>
        /// The ChangeType
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.ChangeTypeRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{ChangeTypeReply}"/></returns>
        public override Task<GrpcProto.Protos.ChangeTypeReply> ChangeType(GrpcProto.Protos.ChangeTypeRequest request, ServerCallContext context)
        {
            var hasChanged = HistoryUtil.ChangeType(request.HistoryName, request.IsProperty, request.ConnectionItem);

            return Task.FromResult(new GrpcProto.Protos.ChangeTypeReply
            {
                HasChanged = hasChanged
            });
        }

        /// <summary>
        /// The ChangeSettings
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.ChangeSettingsRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{ChangeSettingsReply}"/></returns>
        public override Task<GrpcProto.Protos.ChangeSettingsReply> ChangeSettings(GrpcProto.Protos.ChangeSettingsRequest request, ServerCallContext context)
        {
            var hasChanged = HistoryUtil.ChangeSettings(request.HistoryName, request.NeverDelete, request.DaysToKeep);

            return Task.FromResult(new GrpcProto.Protos.ChangeSettingsReply
            {
                HasChanged = hasChanged
            });
        }

        /// <summary>
        /// The ChangeTableType
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.ChangeTableTypeRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{ChangeTableTypeReply}"/></returns>
        public override Task<GrpcProto.Protos.ChangeTableTypeReply> ChangeTableType(GrpcProto.Protos.ChangeTableTypeRequest request, ServerCallContext context)
        {
            // This call takes DocName rather than HistoryName to pick the target.
            var hasChanged = HistoryUtil.ChangeTableType(request.DocName, request.TableType, request.TableName, request.StoreQuality);

            return Task.FromResult(new GrpcProto.Protos.ChangeTableTypeReply
            {
                HasChanged = hasChanged
            });
        }

        /// <summary>
        /// The AddSaveMode
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.AddSaveModeRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{AddSaveModeReply}"/></returns>
        public override Task<GrpcProto.Protos.AddSaveModeReply> AddSaveMode(GrpcProto.Protos.AddSaveModeRequest request, ServerCallContext context)
        {
            var hasAdded = HistoryUtil.AddSaveMode(request.HistoryName, request.Type, request.Param);

            return Task.FromResult(new GrpcProto.Protos.AddSaveModeReply
            {
                HasAdded = hasAdded
            });
        }

        /// <summary>
        /// The RemoveSaveMode
        /// </summary>
        /// <param name="request">The request<see cref="GrpcProto.Protos.RemoveSaveModeRequest"/></param>
        /// <param name="context">The context<see cref="ServerCallContext"/></param>
        /// <returns>The <see cref="Task{RemoveSaveModeReply}"/></returns>
        public override Task<GrpcProto.Protos.RemoveSaveModeReply> RemoveSaveMode(GrpcProto.Protos.RemoveSaveModeRequest request, ServerCallContext context)
        {
            var hasRemoved = HistoryUtil.RemoveSaveMode(request.HistoryName, request.Type);

            return Task.FromResult(new GrpcProto.Protos.RemoveSaveModeReply
            {
                HasRemoved = hasRemoved
            });
        }
        #endregion
    }
}
