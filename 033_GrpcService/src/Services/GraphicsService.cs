using Grpc.Core;
using GrpcProto.Protos;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using ZentaDex.Libs;

namespace GrpcService.Services
{
    /// <summary>
    /// gRPC service for the Graphics contract: a viewer's scripts (057 SVGraphics through 022
    /// GraphicsClient) have the runtime save its screens and templates as HTML; each call runs
    /// SVGraphics' local branch in the runtime, which queues the save. The client sends an empty
    /// text for no result tag.
    /// </summary>
    public class GraphicsService : GrpcProto.Protos.Graphics.GraphicsBase
    {
        private readonly ILogger<GraphicsService> _logger;

        public GraphicsService(ILogger<GraphicsService> logger)
        {
            _logger = logger;
        }

        private static string Tag(string tag) => string.IsNullOrEmpty(tag) ? null : tag;

        public override Task<SaveGraphicAsHTMLReply> SaveGraphicAsHTML(SaveGraphicAsHTMLRequest request, ServerCallContext context)
        {
            SVGraphics.SaveGraphicAsHTML(request.PathGraphic, Tag(request.Tag));
            return Task.FromResult(new SaveGraphicAsHTMLReply());
        }

        public override Task<SaveTemplateAsHTMLReply> SaveTemplateAsHTML(SaveTemplateAsHTMLRequest request, ServerCallContext context)
        {
            SVGraphics.SaveTemplateAsHTML(request.PathTemplate, Tag(request.Tag));
            return Task.FromResult(new SaveTemplateAsHTMLReply());
        }

        public override Task<SaveAllGraphicsAsHTMLReply> SaveAllGraphicsAsHTML(SaveAllGraphicsAsHTMLRequest request, ServerCallContext context)
        {
            SVGraphics.SaveAllGraphicsAsHTML(Tag(request.Tag));
            return Task.FromResult(new SaveAllGraphicsAsHTMLReply());
        }

        public override Task<SaveAllTemplatesAsHTMLReply> SaveAllTemplatesAsHTML(SaveAllTemplatesAsHTMLRequest request, ServerCallContext context)
        {
            SVGraphics.SaveAllTemplatesAsHTML(Tag(request.Tag));
            return Task.FromResult(new SaveAllTemplatesAsHTMLReply());
        }
    }
}
