/*
 * Registers gRPC and maps the four services onto the endpoint that Program configures. The host
 * calls ConfigureServices before Configure. UseRouting must come before UseEndpoints, so that each
 * request is matched to a service before its endpoint runs.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using RemoteToolsService.Services;

namespace RemoteToolsService
{
    public class Startup
    {
        public void ConfigureServices(IServiceCollection services)
        {
            // No size limits: projects, logs and files travel in single messages.
            services.AddGrpc(delegate (Grpc.AspNetCore.Server.GrpcServiceOptions options)
            {
                options.MaxReceiveMessageSize = null;
                options.MaxSendMessageSize = null;
            });
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            app.UseRouting();
            app.UseEndpoints(delegate (Microsoft.AspNetCore.Routing.IEndpointRouteBuilder endpoints)
            {
                // Each service answers on its own protobuf service path, so all four share the one
                // port.
                endpoints.MapGrpcService<TargetService>();
                endpoints.MapGrpcService<ProjectService>();
                endpoints.MapGrpcService<RedundancyService>();
                endpoints.MapGrpcService<LicenseService>();
            });
        }
    }
}
