using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using GrpcProto.Protos;

using Grpc.Core;

using GrpcService.HelpersGrpc;
using Kernel.History;

namespace GrpcService.Services
{
    public partial class MasterListenerService : GrpcProto.Protos.MasterListener.MasterListenerBase
    {

        #region Rpc Rest methods

        /// <summary>
        /// Streams history for the named files (the client's Files: a name and the ticks it holds up to), from the
        /// earliest of those dates up to now.
        /// </summary>
        public override async Task DownloadHistoryFiles(DownloadHistoryFilesRequest request
                                                           , IServerStreamWriter<DownloadHistoryFilesReply> responseStream, ServerCallContext context)
        {
            var historyFiles = new List<string>();

            DateTime? startDate = null;

            foreach (var i in request.Files)
            {
                historyFiles.Add(i.Name);

                // Each From is read as DateTime ticks; the smallest across all entries
                // becomes the start of the range.
                var st = new DateTime(i.From);
                if (!startDate.HasValue || startDate.Value > st)
                    startDate = st;
            }

            // startDate.Value throws when the request names no files, since startDate stays null;
            // otherwise the range runs from the earliest file date to now.
            var itemsToSend = MasterListenerService.InvokeHistoryHandler(historyFiles, startDate.Value.ToLocalTime(), DateTime.Now.ToLocalTime());

            var d = new Dictionary<string, HistoryItem[]>();
            // Dictionary.Add throws on a duplicate key, so the handler result must have unique
            // names.
            foreach (var k in itemsToSend)
                d.Add(k.Key, k.Value.ToArray());

            var items = ConvertProtobuf.ConvertToMapHistoryProto(d);

            var reply1 = new DownloadHistoryFilesReply();
            reply1.Items.Add(items);
            // The whole result goes out as one message on the stream, not one message per tag.
            await responseStream.WriteAsync(reply1);
        }

        public override async Task DownloadParcialHistoryFiles(DownloadParcialHistoryFilesRequest request
                                                                , IServerStreamWriter<DownloadParcialHistoryFilesReply> responseStream, ServerCallContext context)
        {
            var historyFiles = request.TagNames.ToList();

            // The client sends the bounds as UTC file times; converting to local time matches the local range the
            // other handler passes.
            var startDate = DateTime.FromFileTimeUtc(request.TimeStart).ToLocalTime();
            var endDate = DateTime.FromFileTimeUtc(request.TimeEnd).ToLocalTime();

            var itemsToSend = MasterListenerService.InvokeHistoryHandler(historyFiles, startDate, endDate);

            var d = new Dictionary<string, HistoryItem[]>();
            foreach (var k in itemsToSend)
                d.Add(k.Key, k.Value.ToArray());

            var items = ConvertProtobuf.ConvertToMapHistoryProto(d);

            var reply1 = new DownloadParcialHistoryFilesReply();
            reply1.Items.Add(items);
            await responseStream.WriteAsync(reply1);
        }
        #endregion


    }
}
