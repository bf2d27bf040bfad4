/*
 * Exposes driver-document operations over gRPC. Each method unpacks the request into plain .NET
 * collections, passes them to DriverUtil and wraps the result in the matching reply. Every call
 * does its work synchronously on the calling thread and returns an already completed task through
 * Task.FromResult. Repeated ConfigurationItem lists become name-to-value dictionaries through
 * ToDictionary, and repeated strings become List<string>. List results that DriverUtil returns as
 * null are sent as empty lists.
 */
using DriverEditor.Util;
using Google.Protobuf.Collections;
using Grpc.Core;
using GrpcProto.Protos;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrpcService.Services
{
    /// <summary>
    /// gRPC service for the Drivers contract: a viewer's scripts (057 DorvaRex through 022
    /// DriversClientHelper) and the viewer's tag integration (002 DriverUtil.OpenTagIntegration)
    /// change the runtime's driver documents; each call runs the local branch, 002 DriverUtil.
    /// The maps arrive in the form ProtobufConverter gives them (ConvertDicToConfigurationItem,
    /// ConvertDicToAppendTagsDriverProto, ConvertToTagIntegrationItems).
    /// </summary>
    public class DriversService : GrpcProto.Protos.Drivers.DriversBase
    {
        private readonly ILogger<DriversService> _logger;

        public DriversService(ILogger<DriversService> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// A name that occurs twice keeps its last value: [a=1, a=2] gives {a: 2}. An empty field
        /// gives an empty map.
        /// </summary>
        private static Dictionary<string, string> ToDictionary(RepeatedField<ConfigurationItem> items)
        {
            var dic = new Dictionary<string, string>();
            foreach (ConfigurationItem item in items)
                dic[item.Name] = item.Value;
            return dic;
        }

        public override Task<CreateDriverResponse> CreateDriver(CreateDriverRequest request, ServerCallContext context)
        {
            return Task.FromResult(new CreateDriverResponse { HasCreated = DriverUtil.Create(request.ChannelName, request.DocName, request.Type, ToDictionary(request.Config)) });
        }

        public override Task<DeleteDriverResponse> DeleteDriver(DeleteDriverRequest request, ServerCallContext context)
        {
            return Task.FromResult(new DeleteDriverResponse { HasDeleted = DriverUtil.Delete(request.DocName, request.Type) });
        }

        public override Task<AppendTagsDriverResponse> AppendTagsDriver(AppendTagsDriverRequest request, ServerCallContext context)
        {
            // Each tag name maps to its own config dictionary; a tag name sent twice keeps only
            // the later entry, as in ToDictionary.
            var tags = new Dictionary<string, Dictionary<string, string>>();
            foreach (AppendTagsDriverProto tag in request.Config)
                tags[tag.TagName] = ToDictionary(tag.Config);
            return Task.FromResult(new AppendTagsDriverResponse { HasAppended = DriverUtil.AppendTags(request.DocName, request.Type, tags, request.Overwrite) });
        }

        public override Task<RemoveTagsDriverResponse> RemoveTagsDriver(RemoveTagsDriverRequest request, ServerCallContext context)
        {
            // ToList copies the repeated field into a List<string> in request order. Each reply
            // flag is DriverUtil's result as returned.
            return Task.FromResult(new RemoveTagsDriverResponse { HasRemoved = DriverUtil.RemoveTags(request.DocName, request.Type, request.Tags.ToList()) });
        }

        public override Task<SetTriggerOnReadResponse> SetTriggerOnRead(SetTriggerOnReadRequest request, ServerCallContext context)
        {
            return Task.FromResult(new SetTriggerOnReadResponse { HasSetted = DriverUtil.SetTriggerOnRead(request.DocName, request.Type, request.Enable, request.Tag) });
        }

        public override Task<SetRefreshTimeOnReadResponse> SetRefreshTimeOnRead(SetRefreshTimeOnReadRequest request, ServerCallContext context)
        {
            return Task.FromResult(new SetRefreshTimeOnReadResponse { HasSetted = DriverUtil.SetRefreshTimeOnRead(request.DocName, request.Type, request.Enable, request.Time) });
        }

        public override Task<SetTriggerOnWriteResponse> SetTriggerOnWrite(SetTriggerOnWriteRequest request, ServerCallContext context)
        {
            return Task.FromResult(new SetTriggerOnWriteResponse { HasSetted = DriverUtil.SetTriggerOnWrite(request.DocName, request.Type, request.Enable, request.Tag) });
        }

        public override Task<SetTagChangedOnWriteResponse> SetTagChangedOnWrite(SetTagChangedOnWriteRequest request, ServerCallContext context)
        {
            return Task.FromResult(new SetTagChangedOnWriteResponse { HasSetted = DriverUtil.SetTagChangedOnWrite(request.DocName, request.Type, request.Enable) });
        }

        public override Task<DriverHeaderReply> GetDriverHeader(GetDriverHeaderRequest request, ServerCallContext context)
        {
            // The initializer adds the items to the reply's repeated field, which rejects null,
            // hence the empty list; a client then cannot tell a missing document from an empty
            // header.
            return Task.FromResult(new DriverHeaderReply { Header = { DriverUtil.GetDriverHeader(request.DocName, request.Type) ?? new List<string>() } });
        }

        public override Task<DriverTagsReply> GetDriverTagsList(GetDriverTagsListRequest request, ServerCallContext context)
        {
            return Task.FromResult(new DriverTagsReply { Tags = { DriverUtil.GetDriverTagsList(request.DocName, request.Type) ?? new List<string>() } });
        }

        public override Task<SetDriverHeadersReply> SetDriverHeaders(SetDriverHeadersRequest request, ServerCallContext context)
        {
            // The last argument is always true here; the request has no field that could change
            // it.
            return Task.FromResult(new SetDriverHeadersReply { Status = DriverUtil.SetDriverHeaders(request.DocName, request.Type, ToDictionary(request.Infos), true) });
        }

        public override Task<TagIntegrationReply> TagIntegration(TagIntegrationRequest request, ServerCallContext context)
        {
            // Each proto item is copied into the runtime's TagIntegrationItem. The Comm map is
            // copied with ToDictionary, which cannot hit a duplicate key because a protobuf map
            // holds each key once.
            List<Kernel.Helpers.Drivers.TagIntegrationItem> tags = request.Items.Select(i => new Kernel.Helpers.Drivers.TagIntegrationItem
            {
                TagName = i.TagName,
                TagType = i.TagType,
                Comm = i.Comm.ToDictionary(c => c.Key, c => c.Value)
            }).ToList();
            // TagDocument and DriverPath pass through as sent, and Status is DriverUtil's result
            // unchanged.
            return Task.FromResult(new TagIntegrationReply { Status = DriverUtil.TagIntegration(request.TagDocument, tags, request.DriverPath) });
        }
    }
}
