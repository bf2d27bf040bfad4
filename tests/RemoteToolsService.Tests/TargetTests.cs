/*
 * Calls the Target service's Connect over the channel the shared ServiceFixture opens, then checks
 * the reply's status, two lines of its platform info and the version it reports.
 */
using System;
using RemoteToolsService.Protos;
using Xunit;

namespace RemoteToolsService.Tests
{
    public class TargetTests : IClassFixture<ServiceFixture>
    {
        private readonly Target.TargetClient client;

        public TargetTests(ServiceFixture fixture)
        {
            client = new Target.TargetClient(fixture.Channel);
        }

        [Fact]
        public void Connect_AnswersWithThePlatformInfoAndVersion()
        {
            var reply = client.Connect(new ConnectRequest { User = "user", Passsword = "password" });

            Assert.True(reply.Status);
            // The expected text includes the trailing "\n", so a longer machine name that only
            // starts with this one does not match.
            Assert.Contains("Machine Name: " + Environment.MachineName + "\n", reply.PlatformInfo);
            Assert.Contains("Operating System Platform: " + Environment.OSVersion.Platform + "\n", reply.PlatformInfo);
            Assert.Equal(ConfigSuite.Configuration.Version.JalleTixVersion, reply.RemoteVertsion);
        }
    }
}
