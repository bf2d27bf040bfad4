using System;
using ConfigSuite;
using System.Threading;

using Kernel.Collections;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

using Tags = ServiceCommonTypes.Tags;
using Grpc.Core;
using GrpcProto.Protos;
using ServiceCommonTypes.Tags;

namespace Kernel.Clients;

public partial class TagsClientEngine : Engine.AbstractEngine {
    #region Private Methods

    /// <summary>
    /// This method is used to register the client agent to get notification
    /// whenever a tag where this viewer is a real time viewer is changed.
    /// 
    /// This is used to know which tags I must get from the data server
    /// </summary>
    /// <param name="callback"></param>
    private async void RegisterCheckChanged(Tags.ITagChangedCallback callback) {
        try {
            cancelToken = new CancellationTokenSource();

            var client = tagsClientEngine;
            var request = new CheckTagsChangedStreamRequest {
                Id = Kernel.Tag.ViewerTagManager.Id.ToString(),
            };
            var cancellationToken = cancelToken.Token;
            using (var call = client.CheckTagsChangedStream(request, cancellationToken: cancellationToken)) {
                try {
                    var responseStream = call.ResponseStream;

                    /* iterate over the streamed response */
                    await foreach (var r in responseStream.ReadAllAsync()) {
                        callback.ReloadChangedTags(r.TmName, "");
                    }
                } catch {
                    if (call != null) {
                        call.Dispose();
                    }
                }
            }
        } catch (ObjectDisposedException) {

        } catch (Exception ex) {
            // Logs under the communication method's name, so entries from this stream cannot be
            // told apart from it by source.
            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.SEVERITY_ERROR, RuntimeSource.Tags, "TagsClientEngine.RegisterCommunicationChanged", ex);
        }
    }

    #endregion


}
