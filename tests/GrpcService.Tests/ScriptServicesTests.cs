/*
 * Tests the services a viewer's scripts call on the runtime by going through the shared gRPC
 * server that GrpcServerTests.StartServer starts and the Kernel's client helpers. Each test swaps
 * a static hook on the server side for a recording or fixed one, makes the client call, and puts
 * the hook back in finally so later tests see the runtime's own handlers. The constructor points
 * the static project path at a temp folder, and Dispose restores it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Kernel.AppClient;
using Kernel.Engine;
using Kernel.Helpers;
using Xunit;

namespace GrpcService.Tests
{
    /// <summary>
    /// The services a viewer's scripts call on the runtime (Engines, RuleBasedSystem),
    /// through the runtime's server started by Program.Main and the Kernel's own clients.
    /// </summary>
    [Collection("GrpcServer")]
    public class ScriptServicesTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "scriptservices-" + Guid.NewGuid().ToString("N"));
        private readonly string projectPath = Paths.ProjectPath;

        public ScriptServicesTests()
        {
            GrpcServerTests.StartServer();
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
        }

        public void Dispose()
        {
            Paths.ProjectPath = projectPath;
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AnEngineIsStoppedAndStartedByNameFromAClient()
        {
            // The runtime's handlers (004 App.StartEngineHandler, StopEngineHandler) take the calls.
            var calls = new List<string>();
            // The current handlers are saved here and restored in finally.
            StartEngineDelegate start = AbstractEngine.StartEngine;
            StopEngineDelegate stop = AbstractEngine.StopEngine;
            AbstractEngine.StartEngine = name => calls.Add("start " + name);
            AbstractEngine.StopEngine = name => calls.Add("stop " + name);
            try
            {
                Assert.True(EngineClientHelper.StopEngine("AEngine"));
                Assert.True(EngineClientHelper.StartEngine("AEngine"));

                // The recorded calls keep their order, so this checks that the stop arrived before
                // the start and that each carried the engine's name.
                Assert.Equal(new[] { "stop AEngine", "start AEngine" }, calls);
            }
            finally
            {
                AbstractEngine.StartEngine = start;
                AbstractEngine.StopEngine = stop;
            }
        }

        [Fact]
        public void AScriptReadsTheAssertionsOfTheRuleEngine()
        {
            // The rule engine answers through the hook it registers on RuleBasedSystemHelper.
            GetAssertions hook = ruleSet => new List<string> { ruleSet + ": pump running" };
            RuleBasedSystemHelper.RegisterGetAssertionsEvent(hook);
            try
            {
                Assert.Equal(new[] { "Line1: pump running" }, RuleBasedSystemClient.GetAssertions("Line1"));
            }
            finally
            {
                // The hook is unregistered so that later tests do not get its answers.
                RuleBasedSystemHelper.UnregisterGetAssertionEvent(hook);
            }
        }
    }
}
