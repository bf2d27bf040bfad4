/*
 * Streams tag state changes to one client until its call is cancelled, by polling the shared
 * tagStatesByName dictionary under the id from the request. Each pass tries to take the lock
 * without waiting. It registers the id with an empty list on first sight, or else takes and clears
 * any pending states. Those states are then sent, disposed and dropped. When the loop ends, the
 * client's entry is removed.
 */
using ConfigSuite.ProjectSettings.LogLevel;
using Google.Protobuf.Collections;
using Grpc.Core;
using GrpcProto.Protos;
using GrpcService.HelpersGrpc;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.AspNetCore.Authorization;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GrpcService.Services
{
    public partial class TagsService : Tags.TagsBase
    {
        public override async Task CheckTagsChangedStream(CheckTagsChangedStreamRequest request, 
                                                          IServerStreamWriter<CheckTagsChangedStreamReply> responseStream,
                                                          ServerCallContext context)
        {
            // The id keys this client's pending list in tagStatesByName, so each concurrent stream
            // drains only its own entry.
            var id = request.Id;
            try
            {
                try
                {
                    List<StateInfoWithTypeServer> oldInfo = null;
                    while (!context.CancellationToken.IsCancellationRequested)
                    {
                        oldInfo = null;
                        // TryEnter does not block: if another thread holds the lock, this pass
                        // sends nothing and retries after the sleep.
                        if (Monitor.TryEnter(tagStatesByName))
                        {
                            try
                            {
                                if (!tagStatesByName.ContainsKey(id))
                                {
                                    tagStatesByName.Add(id, new List<StateInfoWithTypeServer>());
                                }
                                else
                                {
                                    var states = tagStatesByName[id];
                                    if (states.Count > 0)
                                    {
                                        // The snapshot copy lets the lock be released before the
                                        // slow network write, and clearing the shared list lets
                                        // new changes gather for the next pass.
                                        oldInfo = new List<StateInfoWithTypeServer>(states);
                                        states.Clear();
                                    }
                                }
                            }
                            finally
                            {
                                Monitor.Exit(tagStatesByName);
                            }
                        }
                        if (oldInfo != null)
                        {
                            var reply = new CheckTagsChangedStreamReply
                            {
                                Info = { ConvertProtobuf.ConvertToListStateInfoWithTypeServerProto(oldInfo) }
                            };
                            await responseStream.WriteAsync(reply);
                            foreach (var info in oldInfo)
                            {
                                // Each state is disposed only after it has been converted and
                                // written, since the reply no longer needs it.
                                info.Dispose();
                            }
                            oldInfo.Clear();
                        }
                        // Thread.Sleep blocks the worker thread for about a millisecond per pass,
                        // which limits how fast the loop spins.
                        Thread.Sleep(1);
                        oldInfo = null;
                    }
                }
                catch (Exception ex)
                {
                    // A failure, such as a write error, is logged and not rethrown, so the call
                    // ends without an error status.
                    RuntimeLogger.Log(MessageSeverity.error, RuntimeSource.server,
                        "CheckTagsChangedStream exception: " + ex.Message + ".\n" + ex.StackTrace
                    );
                }
            }
            finally
            {
                // This runs on every exit path, so the client's entry does not stay in the
                // dictionary after the stream ends.
                RemoveTagStateInfo(id);
            }
        }
    }
}
