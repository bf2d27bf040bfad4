/*
 * Maps the redundancy gRPC calls one to one onto RedundancyHelper. There are three getter and
 * setter pairs, for the port, the projects path and the logger path, plus a call that starts the
 * redundancy server and one that hands over a log message to save. Getters turn a null from the
 * helper into "", because protobuf string fields take no null, so a client sees an unset value as
 * an empty string. Setters answer with empty replies. Nothing here catches exceptions, so a helper
 * failure reaches the client as a failed call.
 */
using Grpc.Core;
using RemoteToolsService.Helpers;
using RemoteToolsService.Protos;
using System.Threading.Tasks;

namespace RemoteToolsService.Services
{
    /// <summary>
    /// The redundancy settings of the target machine, the start of its redundancy server and its
    /// log.
    /// </summary>
    public class RedundancyService : Redundancy.RedundancyBase
    {
        public override Task<GetRedundancyPortReply> GetRedundancyPort(GetRedundancyPortRequest request, ServerCallContext context)
        {
            // The port travels as a string, exactly as the helper returns it.
            return Task.FromResult(new GetRedundancyPortReply { Port = RedundancyHelper.GetRedundancyPort() ?? "" });
        }

        public override Task<GetRedundancyProjectsPathReply> GetRedundancyProjectsPath(GetRedundancyProjectsPathRequest request, ServerCallContext context)
        {
            return Task.FromResult(new GetRedundancyProjectsPathReply { Path = RedundancyHelper.GetRedundancyProjectPath() ?? "" });
        }

        public override Task<GetRedundancyLoggerPathReply> GetRedundancyLoggerPath(GetRedundancyLoggerPathRequest request, ServerCallContext context)
        {
            return Task.FromResult(new GetRedundancyLoggerPathReply { Path = RedundancyHelper.GetRedundancyLoggerPath() ?? "" });
        }

        public override Task<SetRedundancyPortReply> SetRedundancyPort(SetRedundancyPortRequest request, ServerCallContext context)
        {
            // Newvalue goes to the helper unchecked; any validation is left to RedundancyHelper.
            RedundancyHelper.SetRedundancyPort(request.Newvalue);
            return Task.FromResult(new SetRedundancyPortReply());
        }

        public override Task<SetRedundancyProjectsPathReply> SetRedundancyProjectsPath(SetRedundancyProjectsPathRequest request, ServerCallContext context)
        {
            RedundancyHelper.SetRedundancyProjectPath(request.Newvalue);
            return Task.FromResult(new SetRedundancyProjectsPathReply());
        }

        public override Task<SetRedundancyLoggerPathReply> SetRedundancyLoggerPath(SetRedundancyLoggerPathRequest request, ServerCallContext context)
        {
            RedundancyHelper.SetRedundancyLoggerPath(request.Newvalue);
            return Task.FromResult(new SetRedundancyLoggerPathReply());
        }

        public override Task<RunRedundancyRemoteReply> RunRedundancyRemote(RunRedundancyRemoteRequest request, ServerCallContext context)
        {
            // The reply carries the helper's status for the attempt to start the server.
            return Task.FromResult(new RunRedundancyRemoteReply { Status = RedundancyHelper.RunRedundancyRemote() });
        }

        public override Task<SendRedundancyLogToBeSavedReply> SendRedundancyLogToBeSaved(SendRedundancyLogToBeSavedRequest request, ServerCallContext context)
        {
            // The message is handed to the helper to save on this machine, and the reply is empty.
            RedundancyHelper.SaveRedundancyLog(request.Message);
            return Task.FromResult(new SendRedundancyLogToBeSavedReply());
        }
    }
}
