/*
 * Answers the licence gRPC calls by forwarding each one to LicenseApi or LicenseHelper and
 * wrapping the result in its reply. No state is kept between calls, and each method completes
 * synchronously through Task.FromResult. Strings from the helper that may be null are replaced by
 * "", because generated protobuf string fields reject null.
 */
using Grpc.Core;
using Kernel.License;
using RemoteToolsService.Helpers;
using RemoteToolsService.Protos;
using System.Threading.Tasks;

namespace RemoteToolsService.Services
{
    /// <summary>
    /// The licence of the target machine, through LicenseHelper: its state and fields, the
    /// request number, the hardware key, a new licence file and the block code.
    /// </summary>
    public class LicenseService : License.LicenseBase
    {
        public override Task<GetIsHardKeyReply> GetIsHardKey(GetIsHardKeyRequest request, ServerCallContext context)
        {
            // Read straight from LicenseApi rather than through LicenseHelper.
            return Task.FromResult(new GetIsHardKeyReply { IsHardKey = LicenseApi.IsHardkey });
        }

        public override Task<GetPenDriveInfoReply> GetPenDriveInfo(GetPenDriveInfoRequest request, ServerCallContext context)
        {
            // The key's serial, or DongleNotFound.
            return Task.FromResult(new GetPenDriveInfoReply { Info = LicenseHelper.GetHardwareId(false) ?? "" });
        }

        public override Task<GetLicenseInfoReply> GetLicenseInfo(GetLicenseInfoRequest request, ServerCallContext context)
        {
            GetLicenseInfoReply reply = new GetLicenseInfoReply();
            // The helper's licence fields go into the reply's repeated Info list, since a repeated
            // field is filled in place rather than assigned.
            reply.Info.Add(LicenseHelper.GetLicenseInfo());
            return Task.FromResult(reply);
        }

        public override Task<GetRequestNumberReply> GetRequestNumber(GetRequestNumberRequest request, ServerCallContext context)
        {
            // request.Encrypted chooses the form of the hardware id; GetPenDriveInfo makes the
            // same call with false.
            return Task.FromResult(new GetRequestNumberReply { RequestNumber = LicenseHelper.GetHardwareId(request.Encrypted) ?? "" });
        }

        public override Task<GetLicenseStatusReply> GetLicenseStatus(GetLicenseStatusRequest request, ServerCallContext context)
        {
            return Task.FromResult(new GetLicenseStatusReply { Status = LicenseHelper.GetLicenseStatus() });
        }

        public override Task<HasLicenseReply> HasLicense(HasLicenseRequest request, ServerCallContext context)
        {
            return Task.FromResult(new HasLicenseReply { HasLicense = LicenseHelper.HasLicense() });
        }

        public override Task<ValidateLicenseReply> ValidateLicense(ValidateLicenseRequest request, ServerCallContext context)
        {
            // The uploaded licence file is copied out of the ByteString into an array for the
            // helper, and the reply carries the helper's validation status.
            return Task.FromResult(new ValidateLicenseReply { Status = LicenseHelper.ValidateLicense(request.FileBytes.ToByteArray()) });
        }

        public override Task<BlockLicenseReply> BlockLicense(BlockLicenseRequest request, ServerCallContext context)
        {
            // The encrypted flag is passed on to the helper; the block code comes back as "" when
            // the helper returns null.
            return Task.FromResult(new BlockLicenseReply { Code = LicenseHelper.BlockLicense(request.Encrypted) ?? "" });
        }
    }
}
