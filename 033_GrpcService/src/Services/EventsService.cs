/*
 * Exposes trigger operations over gRPC as thin pass-throughs. Each method hands the request fields
 * to the matching EventsUtil call and wraps the value it returns in the reply. Work runs
 * synchronously on the calling thread, and Task.FromResult returns an already completed task. No
 * state is kept between calls, so every request stands on its own.
 */
using EventsEditor.Utils;
using Grpc.Core;
using GrpcProto.Protos;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace GrpcService.Services
{
    /// <summary>
    /// gRPC service for the Events contract: a viewer's scripts (057 SVEvent through 022
    /// EventsServiceClient) read and change the runtime's triggers; each call runs SVEvent's
    /// local branch, the runtime's EventsUtil on the project's trigger documents.
    /// </summary>
    public class EventsService : GrpcProto.Protos.Events.EventsBase
    {
        private readonly ILogger<EventsService> _logger;

        public EventsService(ILogger<EventsService> logger)
        {
            _logger = logger;
        }

        public override Task<SaveEventReply> SaveEvent(SaveEventRequest request, ServerCallContext context)
        {
            // Name, alias, type, action type, action value and parameter go to EventsUtil exactly
            // as sent; Success is its result.
            return Task.FromResult(new SaveEventReply { Success = EventsUtil.SaveEvent(request.Name, request.Alias, request.Type, request.ActionType, request.ActionValue, request.Parameter) });
        }

        public override Task<RemoveEventReply> RemoveEvent(RemoveEventRequest request, ServerCallContext context)
        {
            return Task.FromResult(new RemoveEventReply { Success = EventsUtil.RemoveEvent(request.Name, request.Alias) });
        }

        public override Task<GetTriggerHeaderReply> GetTriggerHeader(GetTriggerHeaderRequest request, ServerCallContext context)
        {
            // The collection initializer adds every string EventsUtil returns to the repeated
            // TriggerHeader field, keeping their order.
            return Task.FromResult(new GetTriggerHeaderReply { TriggerHeader = { EventsUtil.GetTriggerHeader(request.Name) } });
        }

        public override Task<GetTriggerInfoReply> GetTriggerInfo(GetTriggerInfoRequest request, ServerCallContext context)
        {
            // Only Name and Alias pick the trigger; the info strings are copied into TriggerInfo
            // in the order returned.
            return Task.FromResult(new GetTriggerInfoReply { TriggerInfo = { EventsUtil.GetTriggerInfo(request.Name, request.Alias) } });
        }

        public override Task<GetTriggerStatusReply> GetTriggerStatus(GetTriggerStatusRequest request, ServerCallContext context)
        {
            return Task.FromResult(new GetTriggerStatusReply { Success = EventsUtil.GetTriggerStatus(request.Name, request.Alias) });
        }

        public override Task<CreateTriggerReply> CreateTrigger(CreateTriggerRequest request, ServerCallContext context)
        {
            return Task.FromResult(new CreateTriggerReply { Success = EventsUtil.CreateTrigger(request.Name) });
        }
    }
}
