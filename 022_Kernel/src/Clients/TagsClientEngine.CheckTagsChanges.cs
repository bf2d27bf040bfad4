/*
 * Opens a server stream of tag state changes for this viewer's id and passes each received state
 * to the tag-changed callback. The client counts as online from the moment the call opens until
 * the stream ends or fails.
 */
using Grpc.Core;
using Grpc.Net.Client;
using GrpcProto.Protos;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System.Collections.Generic;
using System.Linq;
using System.Threading;


namespace Kernel.Clients
{
    public partial class TagsClientEngine : AbstractEngine
    {
        /// <summary>
        /// Runs fire-and-forget; every exception is caught inside, so callers learn that the stream
        /// ended only through _isOnline.
        /// </summary>
        private async void CheckTagsChanges()
        {
            try
            {
                // A new source is stored on each run; cancelling its token cancels this gRPC call
                // and ends the read loop.
                _cancellationTokenSource = new CancellationTokenSource();

                CheckTagsChangedStreamRequest request = new CheckTagsChangedStreamRequest
                {
                    Id = ViewerTagManager.Id.ToString()
                };
                var cancellationToken = _cancellationTokenSource.Token;
                using (var call = _tagsClient.CheckTagsChangedStream(request, cancellationToken: cancellationToken))
                {
                    try
                    {
                        _isOnline = true;
                        CheckCommunicationTagsIsOnline();

                        await foreach (var response in call.ResponseStream.ReadAllAsync())
                        {

                            List<StateInfoWithTypeServer> stateList =
                                ProtobufConverter.ConvertToListStateInfoWithTypeServer(response.Info.ToList());

                            // A null conversion result skips the whole batch.
                            if (stateList != null)
                            {
                                foreach (var state in stateList)
                                    ProcessTagChangedCallback(state);
                            }
                        }
                    }
                    catch
                    {
                        call?.Dispose();
                    }
                }
            }
            catch
            {
            }
            // Reached after normal completion, cancellation or any error, so the flag is always
            // cleared on exit.
            _isOnline = false;
        }
    }
}
