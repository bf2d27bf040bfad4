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
    /// whenever a tag where this viewer is a communication viewer is changed.
    /// 
    /// This is used to know which comm tags I must get from the comm tags server
    /// </summary>
    /// <param name="callback"></param>
    public async void RegisterCommunicationChanged(Tags.ITagChangedCallback callback) {
        // Runs as async void, so a caller cannot await it or observe failures; every exception
        // must be caught here or it would be rethrown on the synchronization context.
        try {
            // Both register methods assign this same field, so the source created last replaces
            // the earlier one and only its token can be cancelled through the field.
            cancelToken = new CancellationTokenSource();

            var client = communicationChangeClient;
            var request= new CheckCommunicationChangedStreamRequest {
                Id = Kernel.Tag.ViewerTagManager.Id.ToString(),
            };
            var cancellationToken = cancelToken.Token;
            // The stream is long-lived: the loop below ends only when the server completes the
            // stream, the token is cancelled or the call fails.
            using (var call = client.CheckCommunicationChangedStream(request, cancellationToken: cancellationToken)) {
                try {
                    var responseStream = call.ResponseStream;

                    await foreach (var r in responseStream.ReadAllAsync()) {
                        // One reload per announcement, keyed by the tag manager name; an empty
                        // second argument is always passed.
                        callback.ReloadChangedTags(r.TmName, "");
                    }
                } catch {
                    // An exception inside the stream loop is swallowed here, so it is never
                    // logged; only failures while opening the call reach the outer handlers.
                    if (call != null) {
                        call.Dispose();
                    }
                }
            }
        } catch (ObjectDisposedException) {

        } catch (Exception ex) {
            // Any failure before the stream is read, such as creating the request, ends the
            // subscription; nothing here retries it.
            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.SEVERITY_ERROR, RuntimeSource.Tags, "TagsClientEngine.RegisterCommunicationChanged", ex);
        }

    }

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
