/*
 * Fire-and-forget async void methods pull data from a server over gRPC server-streaming calls and
 * pass each reply to a registered event handler. The history download sends tag names and a date
 * range. Each reply's items are converted to a string-keyed dictionary before the redundancy
 * handler is raised. The recipe download sends file paths under a fresh cancellation token and
 * passes each file's bytes and MD5 bytes to the recipe handler. Errors in either method are
 * swallowed, and _cancelTokenSource is set to null.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Models;
using Kernel.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Type = GrpcProto.Protos.Type;

namespace Kernel.AppClient
{
    public partial class MasterListenerClientHelper
    {
        private async void DownloadParcialHistoryFiles(List<string> tagNames, DateTime startDate, DateTime endDate)
        {
            try
            {
                var request = new DownloadParcialHistoryFilesRequest();
                request.TagNames.Add(tagNames.ToArray());
                // Timestamp.FromDateTime rejects non-UTC values, so both bounds are converted to
                // UTC first.
                request.StartDate = Timestamp.FromDateTime(startDate.ToUniversalTime());
                request.EndDate = Timestamp.FromDateTime(endDate.ToUniversalTime());
                // A null deadline leaves the stream without a time limit.
                DateTime? deadline = null;
                // The using block disposes the call whether the stream ends normally or throws.
                using (AsyncServerStreamingCall<DownloadParcialHistoryFilesReply> _call = Client.DownloadParcialHistoryFilesStream(request, null, deadline, default(CancellationToken)))
                {
                    try
                    {
                        await foreach (DownloadParcialHistoryFilesReply item in _call.ResponseStream.ReadAllAsync())
                        {
                            Dictionary<string, HistoryItem[]> dic = ProtobufConverter.ConvertToDicHistoryItems(item.Items);
                            // Replies that convert to null are skipped, so the handler only
                            // receives converted batches.
                            if (dic != null)
                                _OnProcessHistItemRedundancyEventHandler?.Invoke(dic);
                        }
                    }
                    catch
                    {
                        _cancelTokenSource = null;
                    }
                }
            }
            catch
            {
                _cancelTokenSource = null;
            }
        }

        private async void DownloadRecipeFiles(List<string> paths)
        {
            try
            {
                var request = new DownloadRecipeFilesRequest();
                foreach (string s in paths)
                {
                    request.Paths.Add(s);
                }
                // This replaces any earlier token source, so cancelling through _cancelTokenSource
                // stops this stream.
                _cancelTokenSource = new CancellationTokenSource();
                CancellationToken cancelationToken = _cancelTokenSource.Token;
                AsyncServerStreamingCall<DownloadRecipeFilesReply> _call = Client.DownloadRecipeFilesStream(request, null, null, cancelationToken);
                Exception ex = null;
                try
                {
                    await foreach (DownloadRecipeFilesReply item in _call.ResponseStream.ReadAllAsync())
                    {
                        // The handler runs once per reply, in arrival order.
                        _OnDownloadRecipeFileEventHandler?.Invoke(item.File.ToByteArray(), item.Md5.ToArray());
                    }
                }
                catch (Exception e)
                {
                    ex = e;
                }
                finally
                {
                    _call?.Dispose();
                }
                // The call is disposed before the error is rethrown, so the outer catch only has
                // to clear the token source.
                if (ex != null)
                    throw ex;
            }
            catch
            {
                _cancelTokenSource = null;
            }
        }
    }
}
