using Grpc.Core;
using GrpcProto.Protos;
using Kernel;
using Kernel.Collections;
using Kernel.Tag;
using ZentaDex.Libs;
using ProtoBuf;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GrpcService.Services;

public partial class TagsService : Tags.TagsBase
{


    public override Task<SetSaveHistReply> SetSaveHist(SetSaveHistRequest request, ServerCallContext context)
    {
        var r = ZentaDex.Libs.SVTags.SetSaveHist(request.TagName, request.SaveAlarmHist, request.DaysToKeep);
        return Task.FromResult(new SetSaveHistReply() { Ok = r });
    }

    /// <summary>
    /// Streams names of units whose communication changed to this caller until the call is
    /// cancelled; errors inside the loop are swallowed so one failed write does not end the feed.
    /// </summary>
    public override async Task CheckCommunicationChangedStream(CheckCommunicationChangedStreamRequest request,
        IServerStreamWriter<CheckCommunicationChangedStreamReply> responseStream, ServerCallContext context)
    {
        try
        {
            var index = request.Id;
            string? tmName = null;
            var ct = context.CancellationToken;
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    // The list is shared by every open stream, so each name goes to whichever
                    // stream takes it first, not to every client.
                    lock (pendingTmNames)
                    {
                        if (pendingTmNames.Count > 0)
                        {
                            // Takes the oldest pending name; taking and removing happen under one
                            // lock so two streams cannot both send the same entry.
                            tmName = pendingTmNames[0];
                            pendingTmNames.Remove(tmName);
                        }
                    }

                    if (!string.IsNullOrEmpty(tmName))
                    {
                        var reply = new CheckCommunicationChangedStreamReply() { TmName = tmName };
                        await responseStream.WriteAsync(reply);
                    }

                    // Blocks the thread for 10 ms on every pass, including passes that send
                    // nothing, which paces the loop.
                    Thread.Sleep(10);
                    // Cleared so a name already sent is not written again on the next pass when
                    // the list is empty.
                    tmName = null;
                }
                catch { }
            }
        }
        catch (Exception ee) { }

    }


#if false // repeat of TagsService.TagsChangedStream.cs CheckTagsChangedStream (the client reads Info)
    /// <summary>
    /// Streams the latest alarm states for the client whose Id is in the request, keyed by that Id
    /// as a string, until cancelled.
    /// </summary>
    public override async Task CheckTagsChangedStream(CheckTagsChangedStreamRequest request,
        IServerStreamWriter<CheckTagsChangedStreamReply> responseStream, ServerCallContext context)
    {
        try
        {
            var index = request.Id;
            var ct = context.CancellationToken;
            while (!ct.IsCancellationRequested)
            {
                List<StateInfoWithTypeServer>? tmpStates = null;
                try
                {
                    lock (tagStatesByName)
                    {
                        // An empty list is left in the map and not sent; a non-empty one is taken
                        // whole and removed, so every state is delivered at most once.
                        if (tagStatesByName.TryGetValue(index.ToString(), out var states) && states.Count > 0)
                        {
                            tmpStates = states;
                            tagStatesByName.Remove(index.ToString());
                        }
                    }

                    if (tmpStates != null && tmpStates?.Count > 0)
                    {
                        var reply = new CheckTagsChangedStreamReply() { Id = index };
                        for (int i = 0; i < tmpStates.Count; i++)
                        {

                            var state = tmpStates[i];
                            // A state with no Tag gives an empty Id.
                            var stringId = state.Tag?.Name ?? string.Empty;

                            reply.States.Add(new GrpcProto.Protos.StateInfoWithType()
                            {
                                Id = stringId,
                                ClearAlarmActiveColor = state.ClearAlarmActiveColor,
                                ClearNotAcknowledgedBlink = state.ClearNotAcknowledgedBlink,
                                DeviceNameWhereIsAlarm = state.DeviceNameWhereIsAlarm,
                                ExtandedInfo = state.ExtandedInfo,
                                GroupName = state.GroupName,
                                LongTagIFace = state.LongTagIFace.ToString(),
                                ProcessLongName = state.ProcessLongName,
                                ProcessShortName = state.ProcessShortName,
                                SceenId = state.SceenId,
                                ScreenToOpen = state.ScreenToOpen,
                                ScreenIdTagName = state.ScreenIdTagName,
                                ScreenToOpenTagName = state.ScreenToOpenTagName,
                                ScreenToOpenTagValue = state.ScreenToOpenTagValue,
                                RaiseAlarmBlink = state.RaiseAlarmBlink,
                                RaiseAlarmSound = state.RaiseAlarmSound
                            });

                        }
                        // All states taken in this pass go out in one reply carrying the client's
                        // Id.
                        await responseStream.WriteAsync(reply);

                    }

                    Thread.Sleep(10);

                }
                catch { }
            }
        }
        catch (Exception ee) { }
    }

#endif

}
