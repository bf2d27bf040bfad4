/*
 * Streams history items from the master listener over gRPC server-streaming calls and passes each
 * converted batch to the ProcessHistItemRedundancy event. Both methods follow the same path: send
 * a request, read replies until the server ends the stream, convert each reply's items into a
 * dictionary of HistoryItem arrays, and raise the event for each non-null result. Any exception
 * clears _client. The methods are async void, so callers cannot await them and receive results
 * only through the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grpc.Core;
using Grpc.Net.Client;
using GrpcProto.Protos;
using Kernel.Helpers;
using Kernel.History;

namespace Kernel.AppClient;

public partial class MasterListenerClientHelper
{
    public async void DownloadHistoryFilesStream(Dictionary<string, long> dic)
    {
        try
        {
            // The using block disposes the streaming call whether reading finishes or throws. The
            // request carries every entry of dic.
            using (AsyncServerStreamingCall<DownloadHistoryFilesReply> downloadHistoryFileProtoReply =
                Client.DownloadHistoryFilesStream(new DownloadHistoryFilesRequest
                {
                    HistoryFilesNames = { dic }
                }))
            {
                try
                {
                    await foreach (DownloadHistoryFilesReply reply in
                                   downloadHistoryFileProtoReply.ResponseStream.ReadAllAsync())
                    {
                        Dictionary<string, HistoryItem[]>? responseDic =
                            ProtobufConverter.ConvertToDicHistoryItems(reply.Items);
                        // A null conversion result skips that reply. A non-null one raises the
                        // event once. With no subscribers, the batch is dropped.
                        if (responseDic != null)
                            ProcessHistItemRedundancy?.Invoke(responseDic);
                    }
                }
                catch
                {
                    // This covers failures while reading the stream. Batches raised before the
                    // failure have already been delivered.
                    _client = null;
                }
            }
        }
        catch
        {
            // This covers failures while creating the call itself.
            _client = null;
        }
    }

    /// <summary>
    /// Tag names and the bounds are sent in the partial-files request, as in .8.
    /// </summary>
    public async void DownloadParcialHistoryFilesStream(List<string> tagNames, DateTime startDate, DateTime endDate)
    {
        try
        {
            // The dates are converted with ConvertToTimeStamp before being sent.
            using (AsyncServerStreamingCall<DownloadParcialHistoryFilesReply> downloadHistoryFileProtoReply =
                Client.DownloadParcialHistoryFilesStream(new DownloadParcialHistoryFilesRequest
                {
                    TagNames = { tagNames },
                    StartDate = startDate.ConvertToTimeStamp(),
                    EndDate = endDate.ConvertToTimeStamp()
                }))
            {
                try
                {
                    await foreach (DownloadParcialHistoryFilesReply reply in
                                   downloadHistoryFileProtoReply.ResponseStream.ReadAllAsync())
                    {
                        Dictionary<string, HistoryItem[]>? responseDic =
                            ProtobufConverter.ConvertToDicHistoryItems(reply.Items);
                        if (responseDic != null)
                            ProcessHistItemRedundancy?.Invoke(responseDic);
                    }
                }
                catch
                {
                    _client = null;
                }
            }
        }
        catch
        {
            _client = null;
        }
    }
}
