using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ConfigSuite.RuntimeConfiguration;
using Grpc.Core;
using GrpcProto.Protos;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Kernel.Tests
{
    // The viewer (085) chooses the runtime it connects to in MainWindow.TryConnect, against the
    // runtime's gRPC server (started as ClientsTests starts it). MainWindow is a WPF window: it is
    // taken without its constructor (its base resolves to the empty stand-in WpfStandIns.cs makes)
    // and TryConnect is called on it; only the paths that connect run here (the others show a
    // message box).
    [Collection("gRPC server")]
    public class ViewerTests
    {
        // The runtime of the tests: it accepts the viewer.
        private class TagsServer : Tags.TagsBase
        {
            public override Task<CanConnectReply> CanConnect(CanConnectRequest request, ServerCallContext context)
            {
                return Task.FromResult(new CanConnectReply { CanConnectToServer = true });
            }
        }

        // Its redundancy: what the test sets.
        private class HelpersServer : GrpcProto.Protos.Helpers.HelpersBase
        {
            public static string RedundancyInfo;

            public override Task<GetRedundancyInfoReply> GetRedundancyInfo(GetRedundancyInfoRequest request, ServerCallContext context)
            {
                return Task.FromResult(new GetRedundancyInfoReply { RedundancyInfo = RedundancyInfo });
            }
        }

        private static readonly Type MainWindow = Type.GetType("Viewer.MainWindow, Viewer", true);

        private static object Field(object window, string name)
        {
            return MainWindow.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
        }

        // TryConnect on a viewer whose address is this machine; its result, the host connected to and the other.
        private static (bool connected, string configured, string active) TryConnect()
        {
            object window = RuntimeHelpers.GetUninitializedObject(MainWindow);
            MainWindow.GetProperty("IPAddress").SetValue(window, "127.0.0.1");
            bool connected = (bool)MainWindow.GetMethod("TryConnect", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, null);
            Assert.Equal(Program.RemoteIP, MainWindow.GetProperty("IPAddress").GetValue(window));
            return (connected, (string)Field(window, "ConfiguredHost"), (string)Field(window, "ActiveHost"));
        }

        private static async Task WithServer(Action test)
        {
            string installPath = Path.Combine(Path.GetTempPath(), "ViewerTests-" + Guid.NewGuid().ToString("N"));
            WebApplication server = await ClientsTests.StartServer<TagsServer>(installPath, app => app.MapGrpcService<HelpersServer>());
            try
            {
                test();
            }
            finally
            {
                Program.RemoteIP = "127.0.0.1";
                await server.StopAsync();
                Directory.Delete(installPath, true);
            }
        }

        [Fact]
        public async Task WithRedundancyTheViewerConnectsToTheFirstServerWhenItRunsElseToTheSecond()
        {
            await WithServer(() =>
            {
                // Fields: redundancy on, server 1, server 2, server 1's status, ... (loopback addresses).
                HelpersServer.RedundancyInfo = "true,127.0.0.2,127.0.0.3,Running,1";
                Assert.Equal((true, "127.0.0.2", "127.0.0.3"), TryConnect());

                HelpersServer.RedundancyInfo = "true,127.0.0.2,127.0.0.3,StandBy,2";
                Assert.Equal((true, "127.0.0.3", "127.0.0.2"), TryConnect());
            });
        }

        [Fact]
        public async Task WithoutRedundancyTheViewerKeepsItsAddress()
        {
            await WithServer(() =>
            {
                HelpersServer.RedundancyInfo = "false,127.0.0.2,127.0.0.3,Running,1";
                Assert.Equal((true, "127.0.0.1", ""), TryConnect());
            });
        }

        [Fact]
        public async Task WithRedundancyAReplyWithoutStatusesConnectsToTheSecondServer()
        {
            await WithServer(() =>
            {
                // Only the flag and the two servers: no status says server 1 runs.
                HelpersServer.RedundancyInfo = "true,127.0.0.2,127.0.0.3";
                Assert.Equal((true, "127.0.0.3", "127.0.0.2"), TryConnect());
            });
        }
    }
}
