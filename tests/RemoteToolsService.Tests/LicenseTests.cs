/*
 * Calls the License gRPC service over the channel of a shared ServiceFixture in a state with no
 * licence installed, and checks that each call reports the missing licence.
 */
using Grpc.Core;
using Kernel.License;
using RemoteToolsService.Protos;
using Xunit;

namespace RemoteToolsService.Tests
{
    public class LicenseTests : IClassFixture<ServiceFixture>
    {
        private readonly License.LicenseClient client;

        public LicenseTests(ServiceFixture fixture)
        {
            client = new License.LicenseClient(fixture.Channel);
        }

        [Fact]
        public void WithoutALicence_TheLicenceCallsRefuse()
        {
            Assert.False(client.HasLicense(new HasLicenseRequest()).HasLicense);
            // Compared with the integer value of InvalidLicense, because the reply carries the
            // status as an int.
            Assert.Equal((int)LicenseApi.Status.InvalidLicense, client.GetLicenseStatus(new GetLicenseStatusRequest()).Status);

            // An encrypted request number needs the licence cipher, which this build does not hold.
            Assert.Throws<RpcException>(() => client.GetRequestNumber(new GetRequestNumberRequest { Encrypted = true }));
        }
    }
}
