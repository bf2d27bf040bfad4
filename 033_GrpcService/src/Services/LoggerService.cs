/*
 * Runs a gRPC logging service over static state that every instance shares. Output and runtime
 * message events are buffered in a bounded queue, and clients poll it with hasMessages and
 * getMessages. Clients can also push messages, which go to the runtime logger or the regular
 * logger depending on the program mode. UpdateRuntimeLogger raises a flag for every registered
 * watcher, and each open CheckLogInformationChangedStream call polls its own flag and streams the
 * current logger settings when the flag is set. Events are dropped until Register creates the
 * queue.
 */
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Grpc.Core;
using GrpcProto.Protos;
using GrpcService.HelpersGrpc;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using static Kernel.Messages.MessageData;
using Logger = Kernel.Helpers.Logger;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;

namespace GrpcService.Services;

public class LoggerService : GrpcProto.Protos.Logger.LoggerBase
{
    private readonly ILogger<LoggerService> _logger;

    /// <summary>
    /// Stays null until Register runs, and OutputMessageEvent discards events while it is null.
    /// </summary>
    private static RoundQueue<MessageData> messages;
    /// <summary>
    /// Maps a stream id to true when logger settings changed and have not yet been sent on that
    /// stream.
    /// </summary>
    private static Dictionary<string, bool> watchers = new();
    /// <summary>
    /// Records which stream call currently owns each id, so an ended call does not remove the entry
    /// of a newer call with the same id.
    /// </summary>
    private static Dictionary<string, object> watcherOwners = new();

    public LoggerService(ILogger<LoggerService> logger)
    {
        _logger = logger;

        // The handler is the static OutputMessageEvent, so every instance feeds the same shared
        // queue.
        RegisterOnOutputMessage(OutputMessageEvent);
        RegisterOnRuntimeMessage(OutputMessageEvent);
    }

    public static void Register()
    {
        // This is an init queue of limited size
        messages = new(2000);
        RegisterOnOutputMessage(OutputMessageEvent);
        RegisterOnRuntimeMessage(OutputMessageEvent);
    }

    // Message queue
    public override Task<hasMessagesReply> hasMessages(hasMessagesRequest request, ServerCallContext context)
    {
        return Task.FromResult(new hasMessagesReply
        {
            HasMessages = messages.Count > 0
        });
    }

    // Message queue
    public override Task<getMessagesReply> getMessages(getMessagesRequest request, ServerCallContext context)
    {
        MessageDataProto[] outputMessages = new MessageDataProto[] { };

        try
        {
            lock (messages)
            {
                // Caps each batch at 100 messages, so 250 queued messages drain over three calls
                // as 100, 100 and 50.
                int dequeueCount = Math.Min(100, messages.Count);
                outputMessages = new MessageDataProto[dequeueCount];

                for (int i = 0; i < dequeueCount; ++i)
                {
                    MessageData newMessage = messages.Dequeue();
                    outputMessages[i] = ConvertProtobuf.ConvertToMessageDataProto(newMessage);
                }
            }
        }
        catch { }

        return Task.FromResult(new getMessagesReply
        {
            Messages = { outputMessages}
        });
    }

    // We assume this is a non runtime message
    public override Task<outputMessageReply> outputMessage(outputMessageRequest request, ServerCallContext context)
    {
        // Send non runtime message
        Logger.Log(LogLevel.MessageSeverity.Information, request.Message);
        return Task.FromResult(new outputMessageReply
        {

        });
    }

    // We assume this may be a runtime or non runtime message
    public override Task<outputMessage1Reply> outputMessage1(outputMessage1Request request, ServerCallContext context)
    {
        // A null result means nothing is logged, but the call still returns an empty reply.
        MessageData? message = ConvertProtobuf.ConvertToMessageDataProto(request.Message);

        if(message != null)
        {
            if(ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                // Messages without a RuntimeReference are tagged as coming from an External source
                // before they reach the runtime logger.
                if(message.m_Reference == null || message.m_Reference is not RuntimeReference)
                {
                    message.m_Reference = new RuntimeReference { Source =  RuntimeSource.External};
                }

                RuntimeLogger.Log(message.m_Severity, message);
            }
            else
            {
                // Outside runtime, messages are logged at Information whatever their own severity
                // is.
                Logger.Log(LogLevel.MessageSeverity.Information, message);
            }            
        }

        return Task.FromResult(new outputMessage1Reply
        {

        });
    }

    public override Task<UpdateRuntimeLoggerReply> UpdateRuntimeLogger(UpdateRuntimeLoggerRequest request, ServerCallContext context)
    {
        Logger.UpdateRuntimeLogger(request);
        // Flags every watcher, so each open stream sends the new settings once on its next poll.
        lock (watchers)
        {
            foreach (var key in watchers.Keys)
            {
                watchers[key] = true;
            }
        }

        return Task.FromResult(new UpdateRuntimeLoggerReply
        {

        });
    }

    private static void OutputMessageEvent(object f)
    {
        if (messages == null)
        {
            return;
        }

        lock (messages)
        {
            messages.RoundlyEnqueue((MessageData)f);
        }
    }

    public override async Task CheckLogInformationChangedStream(CheckLogInformationChangedStreamRequest request, IServerStreamWriter<UpdateRuntimeLoggerRequest> responseStream, ServerCallContext context)
    {
        var id = request.Id;
        // This object identifies this particular call as the owner of the id.
        object owner = new object();
        try
        {
            if (watchers == null)
            {
                watchers = new();
            }

            lock (watchers)
            {
                if(!watchers.ContainsKey(id))
                {
                    watchers.Add(id, false);
                }
                else
                {
                    // A reconnect with an existing id resets the flag, and this call takes over
                    // ownership of the id.
                    watchers[id] = false;
                }

                watcherOwners[id] = owner;
            }

            while (!context.CancellationToken.IsCancellationRequested)
            {
                if (watchers.TryGetValue(id, out bool update) && update)
                {
                    lock (watchers)
                    {
                        // The flag is cleared before writing, so a change that arrives during the
                        // write sets it again and causes another send.
                        watchers[id] = false;
                    }
                    var updateRequest = Logger.CreateUpdateRuntimeLoggerRequest();
                    await responseStream.WriteAsync(updateRequest);
                }
                // Polls every 500 ms, so a settings change reaches the client within about half a
                // second.
                Thread.Sleep(500);
            }
        }
        catch { }
        finally {
            lock (watchers)
            {
                // Removes the entry only if this call still owns the id, so a newer call with the
                // same id keeps its watcher.
                if(watcherOwners.TryGetValue(id, out object current) && current == owner)
                {
                    watchers.Remove(id);
                    watcherOwners.Remove(id);
                }
            }
        }
    }
}
