/*
 * Streams dynamic-size tag changes to one client call until that call ends. After the client's
 * first request, the method registers an empty change queue in tagStatesByName under a fresh id.
 * It then drains that queue every 100 ms and writes the manager path and tag name for each item
 * flagged IsDynamicTagSize. The queue is removed when the call ends.
 */
using ConfigSuite.ProjectSettings.LogLevel;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GrpcService.Services
{
    public partial class TagsService
    {
        /// <summary>
        /// The studio attached to the runtime (022 TagsClientEngine.RegisterReloadTagsClient):
        /// after its registration request, each tag whose size the runtime changed (a dynamic
        /// vector, IsDynamicTagSize) is sent with the path of its tag document, which the studio
        /// reloads. The changes come from the queue CheckTagsChangedStream reads, under an id of
        /// this call's own, until the call is cancelled.
        /// </summary>
        public override async Task RegisterProjectClient(IAsyncStreamReader<RegisterProjectRequest> requestStream,
                                                         IServerStreamWriter<RegisterProjectResponse> responseStream,
                                                         ServerCallContext context)
        {
            // A GUID-based id keeps this call's queue apart from every other client's entry in the
            // shared dictionary.
            string id = "project-" + Guid.NewGuid().ToString("N");
            try
            {
                // If the client ends its request stream without sending anything, the method
                // returns before any queue is registered.
                if (!await requestStream.MoveNext(context.CancellationToken))
                    return;
                lock (tagStatesByName)
                {
                    tagStatesByName.Add(id, new List<StateInfoWithTypeServer>());
                }
                while (!context.CancellationToken.IsCancellationRequested)
                {
                    List<StateInfoWithTypeServer> states;
                    lock (tagStatesByName)
                    {
                        // Copying and clearing under the lock takes each queued state once and
                        // lets the awaited writes below run without holding the lock.
                        states = new List<StateInfoWithTypeServer>(tagStatesByName[id]);
                        tagStatesByName[id].Clear();
                    }
                    foreach (StateInfoWithTypeServer state in states)
                    {
                        // A state whose TagsData is null counts as having no items.
                        foreach (ChangedItemWithTypeServer item in state.TagsData ?? new ChangedItemWithTypeServer[0])
                        {
                            if (item == null || !item.IsDynamicTagSize)
                                continue;
                            TagManager manager = TagManager.GetManagerFromTagName(item.Key);
                            if (manager == null)
                                continue;
                            await responseStream.WriteAsync(new RegisterProjectResponse { ManagerPath = TagManager.GetManagerPath(manager), TagName = item.Key });
                        }
                        state.Dispose();
                    }
                    // This delay sets the polling interval. Cancelling the call makes it throw
                    // OperationCanceledException, which ends the loop without logging.
                    await Task.Delay(100, context.CancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.error, RuntimeSource.server, "RegisterProjectClient exception: " + ex.Message);
            }
            finally
            {
                // The queue is removed however the call ends, so no further changes build up under
                // this id.
                RemoveTagStateInfo(id);
            }
        }
    }
}
