using ConfigSuite.Internationalization;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace GrpcService.Services
{
    /// <summary>
    /// gRPC service for the Engines contract: a viewer's scripts (057 SVApplications) start, stop
    /// and restart the runtime's engines by name, stop the runtime and pause its engines. Each call
    /// runs the runtime's local branch of SVApplications: the handlers the runtime registers on
    /// AbstractEngine, or its pause state; an exception is logged and answered with false.
    /// </summary>
    public class EnginesService : GrpcProto.Protos.Engines.EnginesBase
    {
        private readonly ILogger<EnginesService> _logger;

        public EnginesService(ILogger<EnginesService> logger)
        {
            _logger = logger;
        }

        private static bool Run(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.System, ex);
                return false;
            }
        }

        public override Task<StartEngineReply> StartEngine(StartEngineRequest request, ServerCallContext context)
        {
            return Task.FromResult(new StartEngineReply { HasStarted = Run(() => AbstractEngine.OnStartEngine(request.EngineName)) });
        }

        public override Task<StopEngineReply> StopEngine(StopEngineRequest request, ServerCallContext context)
        {
            return Task.FromResult(new StopEngineReply { HasStopped = Run(() => AbstractEngine.OnStopEngine(request.EngineName)) });
        }

        public override Task<RestartEngineReply> RestartEngine(RestartEngineRequest request, ServerCallContext context)
        {
            return Task.FromResult(new RestartEngineReply { HasRestarted = Run(() => AbstractEngine.OnRestartEngine(request.EngineName)) });
        }

        public override Task<StopAppReply> StopApp(StopAppRequest request, ServerCallContext context)
        {
            return Task.FromResult(new StopAppReply { HasStoped = Run(() => AbstractEngine.OnStopApp(StringTable.SVApplication_StopApp_Message)) });
        }

        public override Task<PauseEnginesReply> PauseEngines(PauseEnginesRequest request, ServerCallContext context)
        {
            return Task.FromResult(new PauseEnginesReply { HasPaused = Run(AbstractEngine.Pause) });
        }

        public override Task<UnpauseEnginesReply> UnpauseEngines(UnpauseEnginesRequest request, ServerCallContext context)
        {
            return Task.FromResult(new UnpauseEnginesReply { HasUnpaused = Run(AbstractEngine.Unpause) });
        }
    }
}
