/*
 * Exposes flowchart and assertion commands over gRPC. Each method passes the request's names to
 * the matching SVRuleBasedSystem method and returns its value in the reply's Result field. Run and
 * stop take a single flowchart name, while the ...All variants and the assertion calls take a rule
 * set name. Each call runs synchronously and returns a completed task through Task.FromResult.
 * Assertion lists are copied from the request into a List<string>, and a null list coming back is
 * sent as an empty one.
 */
using Grpc.Core;
using GrpcProto.Protos;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZentaDex.Libs;

namespace GrpcService.Services
{
    /// <summary>
    /// gRPC service for the RuleBasedSystem contract: a viewer's scripts (057 SVRuleBasedSystem
    /// through 022 RuleBasedSystemClient) run and stop the runtime's flowcharts and change the
    /// assertions of its rule sets; each call runs SVRuleBasedSystem's local branch, the hooks the
    /// rule engine registers on RuleBasedSystemHelper (-1 when none is registered).
    /// </summary>
    public class RuleBasedSystemService : GrpcProto.Protos.RuleBasedSystem.RuleBasedSystemBase
    {
        private readonly ILogger<RuleBasedSystemService> _logger;

        public RuleBasedSystemService(ILogger<RuleBasedSystemService> logger)
        {
            _logger = logger;
        }

        public override Task<RunFlowchartReply> RunFlowchart(RunFlowchartRequest request, ServerCallContext context)
        {
            // Result carries SVRuleBasedSystem's return value unchanged; this service adds no
            // check of its own.
            return Task.FromResult(new RunFlowchartReply { Result = SVRuleBasedSystem.RunFlowchart(request.FlowchartName) });
        }

        public override Task<RunAllFlowchartsReply> RunAllFlowcharts(RunAllFlowchartsRequest request, ServerCallContext context)
        {
            return Task.FromResult(new RunAllFlowchartsReply { Result = SVRuleBasedSystem.RunAllFlowcharts(request.RuleSetName) });
        }

        public override Task<StopFlowchartReply> StopFlowchart(StopFlowchartRequest request, ServerCallContext context)
        {
            return Task.FromResult(new StopFlowchartReply { Result = SVRuleBasedSystem.StopFlowchart(request.FlowchartName) });
        }

        public override Task<StopAllFlowchartsReply> StopAllFlowcharts(StopAllFlowchartsRequest request, ServerCallContext context)
        {
            return Task.FromResult(new StopAllFlowchartsReply { Result = SVRuleBasedSystem.StopAllFlowcharts(request.RuleSetName) });
        }

        public override Task<ResetAssertionsReply> ResetAssertions(ResetAssertionsRequest request, ServerCallContext context)
        {
            // The RPC names and the library names differ: ResetAssertions calls
            // ResetAssertionList, and InsertAssertions below calls InsertNewAssertions.
            return Task.FromResult(new ResetAssertionsReply { Result = SVRuleBasedSystem.ResetAssertionList(request.RuleSetName) });
        }

        public override Task<InsertAssertionsReply> InsertAssertions(InsertAssertionsRequest request, ServerCallContext context)
        {
            // ToList copies the request's assertions in order, duplicates included.
            return Task.FromResult(new InsertAssertionsReply { Result = SVRuleBasedSystem.InsertNewAssertions(request.RuleSetName, request.Assertions.ToList()) });
        }

        public override Task<DeleteAssertionsReply> DeleteAssertions(DeleteAssertionsRequest request, ServerCallContext context)
        {
            return Task.FromResult(new DeleteAssertionsReply { Result = SVRuleBasedSystem.DeleteAssertions(request.RuleSetName, request.Assertions.ToList()) });
        }

        public override Task<DeleteAssertionsContainingReply> DeleteAssertionsContaining(DeleteAssertionsContainingRequest request, ServerCallContext context)
        {
            // Filter is passed as sent; how it matches assertions is decided inside
            // DeleteAssertionsContaining.
            return Task.FromResult(new DeleteAssertionsContainingReply { Result = SVRuleBasedSystem.DeleteAssertionsContaining(request.RuleSetName, request.Filter) });
        }

        public override Task<GetAssertionsReply> GetAssertions(GetAssertionsRequest request, ServerCallContext context)
        {
            // The repeated reply field cannot take null, so a null result goes out as an empty
            // list. The client then cannot tell it from a rule set with no assertions.
            return Task.FromResult(new GetAssertionsReply { Result = { SVRuleBasedSystem.GetAssertions(request.RuleSetName) ?? new List<string>() } });
        }
    }
}
