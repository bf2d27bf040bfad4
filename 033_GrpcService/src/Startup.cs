/*
 * Turns the ASP.NET Core host into a gRPC server. ConfigureServices registers the gRPC framework.
 * Configure then adds routing and maps every service class onto an endpoint, so clients can call
 * each class's RPC methods by its service name. The host calls ConfigureServices before Configure,
 * which is the order the mapping needs.
 */
using GrpcService.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace GrpcService
{
    /// <summary>
    /// The runtime's gRPC server (Program.CreateHostBuilder: UseStartup), written from that caller:
    /// the services the runtime's clients call, on the schemas built in Kernel.
    /// </summary>
    public class Startup
    {
        public void ConfigureServices(IServiceCollection services)
        {
            // MapGrpcService needs the services that AddGrpc registers; without this call the
            // mapping fails when the app starts.
            services.AddGrpc();
        }

        public void Configure(IApplicationBuilder app)
        {
            // Routing must be added before UseEndpoints so that an incoming request is matched to
            // one of the mapped services.
            app.UseRouting();
            app.UseEndpoints(endpoints =>
            {
                // Clients cannot reach a service class that is not listed here, even if it is
                // compiled into the server.
                endpoints.MapGrpcService<TagsService>();
                endpoints.MapGrpcService<AlarmsService>();
                endpoints.MapGrpcService<HistoryService>();
                endpoints.MapGrpcService<FileService>();
                endpoints.MapGrpcService<HelpersService>();
                endpoints.MapGrpcService<LoggerService>();
                endpoints.MapGrpcService<ClientsService>();
                endpoints.MapGrpcService<RecipeService>();
                endpoints.MapGrpcService<ReportsService>();
                endpoints.MapGrpcService<AuditService>();
                endpoints.MapGrpcService<VideoPlayerService>();
                endpoints.MapGrpcService<MasterListenerService>();
                endpoints.MapGrpcService<ServicesService>();
                // The services the viewer, its scripts and the studio call.
                endpoints.MapGrpcService<SecurityService>();
                endpoints.MapGrpcService<DbconnectionService>();
                endpoints.MapGrpcService<EnginesService>();
                endpoints.MapGrpcService<EventsService>();
                endpoints.MapGrpcService<DriversService>();
                endpoints.MapGrpcService<GraphicsService>();
                endpoints.MapGrpcService<RuleBasedSystemService>();
            });
        }
    }
}
