/*
 * Subscribes to a server stream of tag-change notifications and, for each changed dynamic-size tag
 * whose name resolves to a tag manager, asks the registered callback to reload that tag under the
 * manager's path. It creates the client, a new cancellation source and, if needed, a viewer id
 * before opening the stream. Any exception ends the subscription and is logged, not rethrown.
 */
using ConfigSuite;
using GrpcProto.Protos;
using Grpc.Core;
using Kernel.Helpers;
using Kernel.Tag;
using Kernel.Engine;
using ServiceCommonTypes.Tags;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Logger = Kernel.Helpers.Logger;
using ProjectSettings = ConfigSuite.ProjectSettings;

namespace Kernel.Clients;

#nullable disable

public partial class TagsClientEngine : AbstractEngine
{

    private async Task RegisterReloadTagsClient()
    {
        try
        {
            // An existing client means a subscription was already set up, so a repeated call does
            // nothing.
            if (TagsClient != null)
            {
                return;
            }

            if (callback == null)
            {
                return;
            }

            CreateTagsClient();

            // This token is passed to the stream call and is also checked for each item, so a
            // cancel can stop partway through a batch.
            CancelProcessor = new CancellationTokenSource();

            // An empty id is replaced so the id sent with the request is never empty.
            if (ViewerTagManager.Id == Guid.Empty)
            {
                ViewerTagManager.Id = Guid.NewGuid();
            }

            using (var checkTagsChangedStream = TagsClient.CheckTagsChangedStream(
                new CheckTagsChangedStreamRequest() { Id = ViewerTagManager.Id.ToString() }, cancellationToken: CancelProcessor.Token))
            {
                try
                {
                    // Runs until the server ends the stream or cancellation or an error throws.
                    await foreach (CheckTagsChangedStreamReply reply in checkTagsChangedStream.ResponseStream.ReadAllAsync())
                    {
                        foreach (StateInfoWithTypeServer stateInfo in ProtobufConverter.ConvertToListStateInfoWithTypeServer(reply.Info.ToList()))
                        {
                            if (stateInfo == null) { continue; }

                            var changedItems = stateInfo.TagsData;

                            for (int i = 0; i < changedItems.Length; i++)
                            {
                                ChangedItemWithTypeServer item = changedItems[i];

                                if (CancelProcessor != null && CancelProcessor.IsCancellationRequested)
                                {
                                    return;
                                }

                                if (!item.IsDynamicTagSize) { continue; } // skip on static tags because not contain tag data

                                TagManager managerTag = TagManager.GetManagerFromTagName(item.Key);
                                if (managerTag == null) { continue; }

                                string path = TagManager.GetManagerPath(managerTag);
                                callback.ReloadChangedTags(path, item.Key);
                            }
                        }
                    }
                }
                catch
                {
                    // Disposes the stream and rethrows so the outer handler still logs the
                    // failure.
                    if (checkTagsChangedStream != null)
                        checkTagsChangedStream.Dispose();
                    throw;
                }
            }
        }
        catch (Exception e)
        {
            // Errors, including a cancelled stream, are logged at Error level and the task
            // completes normally.
            Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, e, "TagsClientEngine.RegisterReloadTagsClient");
        }
    }



}
