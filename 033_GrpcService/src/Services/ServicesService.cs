using Grpc.Core;
using GrpcProto.Protos;

namespace GrpcService.Services
{
    /// <summary>
    /// gRPC service for the Services contract, written from its caller (022
    /// RunServiceClientHelper.RunServiceClient: screen scripts and the generated service stubs):
    /// runs a service by its name through the runtime's hand-off, as the web API's ServiceController
    /// does, and answers once it is handed on.
    /// </summary>
    public class ServicesService : GrpcProto.Protos.Services.ServicesBase
    {
        public override Task<RunServiceReply> RunService(RunServiceRequest request, ServerCallContext context)
        {
            EventsEngine.AbstractEventEngine.RaiseExecuteService(request.SServiceName);
            return Task.FromResult(new RunServiceReply());
        }
    }
}
