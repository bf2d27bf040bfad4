/*
 * Answers the target-machine calls through TargetHelper. Connect and Install catch exceptions and
 * report failure inside the reply, as Status false with the message or as -1, so the gRPC call
 * itself succeeds even when the work fails. GetLogs lets the helper fill the reply's Logs list in
 * place.
 */
using Grpc.Core;
using RemoteToolsService.Helpers;
using RemoteToolsService.Protos;
using System;
using System.Threading.Tasks;

namespace RemoteToolsService.Services
{
    /// <summary>
    /// The target machine: connection check, platform report, silent install and its logs.
    /// </summary>
    public class TargetService : Target.TargetBase
    {
        public override Task<ConnectReply> Connect(ConnectRequest request, ServerCallContext context)
        {
            ConnectReply reply = new ConnectReply();

            try
            {
                reply.PlatformInfo = TargetHelper.GetPlatformInfo();
                // The version of this service goes back with the platform report, so the caller
                // can compare it with its own.
                reply.RemoteVertsion = ConfigSuite.Configuration.Version.JalleTixVersion;
                reply.Status = true;
            }
            catch (Exception ex)
            {
                // Any exception, whether from the platform report or the version read, gives
                // Status false with its message. PlatformInfo stays set if it was already filled.
                reply.Status = false;
                reply.Error = ex.Message;
            }

            return Task.FromResult(reply);
        }

        public override Task<IsRunningReply> IsRunning(IsRunningRequest request, ServerCallContext context)
        {
            // Answering at all means the service runs.
            return Task.FromResult(new IsRunningReply { Status = true });
        }

        public override Task<InstallReply> Install(InstallRequest request, ServerCallContext context)
        {
            int status;

            try
            {
                status = TargetHelper.Install(request.IncludePrerequisites);
            }
            catch
            {
                // The installers are started through cmd.exe, which only Windows has.
                status = -1;
            }

            return Task.FromResult(new InstallReply { Status = status });
        }

        public override Task<GetLogsReply> GetLogs(GetLogsRequest request, ServerCallContext context)
        {
            GetLogsReply reply = new GetLogsReply();
            // The helper appends lines straight into the reply's repeated Logs field and returns
            // the status.
            reply.Status = TargetHelper.GetLogs(reply.Logs);
            return Task.FromResult(reply);
        }
    }
}
