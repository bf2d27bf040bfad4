/*
 * Serves the gRPC ReadAudit call by passing the request's columns and filter to AuditHelper.Read,
 * converting the returned rows of untyped values into protobuf items, and sending them back in one
 * reply.
 */
using Grpc.Core;
using GrpcProto.Protos;
using GrpcService.HelpersGrpc;
using Kernel.Helpers;
using Microsoft.AspNetCore.Html;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrpcService.Services
{
    public class AuditService : GrpcProto.Protos.Audit.AuditBase
    {
        private readonly ILogger<AuditService> _logger;

        #region Constructeur
        public AuditService(ILogger<AuditService> logger)
        {
            _logger = logger;
        }
        #endregion Constructeur

        #region Greetings
        public override Task<ReadAuditReply> ReadAudit(ReadAuditRequest request, ServerCallContext context)
        {
            List<List<object>> output = AuditHelper.Read(request.Columns, request.Filter);
            var convertOutput = ConvertProtobuf.ConvertAuditItem(output);
            // The work runs synchronously, so Task.FromResult wraps an already finished reply; the
            // Items initializer adds every converted item to the repeated field.
            return Task.FromResult(new ReadAuditReply
            {
                Items = { convertOutput }
            });
        }
        #endregion Greetings
    }
}
