using System;
using Kernel.License;
using LicenseControl;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>
    /// The licence checks on a machine without a licence: LicenseApi hands them to
    /// LicenseControl.LicenseManager on Linux, which looks for license.lic beside the program.
    /// </summary>
    public class LicenseTests
    {
        [Fact]
        public void WithoutALicenceTheProgramMayNotRun()
        {
            LicenseApi.LicenseStatus = LicenseApi.Status.OK;

            LicenseApi.CheckLicense();

            Assert.Equal(LicenseApi.Status.InvalidLicense, LicenseApi.LicenseStatus);
            Assert.False(LicenseApi.CanExecuteQuamelinSmartView());
        }

        [Fact]
        public void LicenceDatesAndMachineAreChecked()
        {
            LicenseInfo saved = LicenseManager._licenseInfo;
            try
            {
                DateTime now = DateTime.UtcNow;
                LicenseManager._licenseInfo = new LicenseInfo
                {
                    LicenseGeneratedDate = now.AddDays(-10),
                    LastRuntimeStartedTime = now.AddDays(-1),
                    ExpirationDate = now.AddDays(10),
                    LicenseRequestNumber = "another-machine",
                };
                Assert.True(LicenseManager.CheckLicenseLicGeneratedDate());
                Assert.True(LicenseManager.CheckLastStartedRuntimeDate());
                Assert.True(LicenseManager.CheckExpirationDate());
                Assert.False(LicenseManager.CheckRequestNumberId());

                // A clock set back before the last start, a licence made in the future and an
                // expired licence are all refused.
                LicenseManager._licenseInfo.LastRuntimeStartedTime = now.AddDays(1);
                LicenseManager._licenseInfo.LicenseGeneratedDate = now.AddDays(1);
                LicenseManager._licenseInfo.ExpirationDate = now.AddDays(-1);
                Assert.False(LicenseManager.CheckLastStartedRuntimeDate());
                Assert.False(LicenseManager.CheckLicenseLicGeneratedDate());
                Assert.False(LicenseManager.CheckExpirationDate());
            }
            finally
            {
                LicenseManager._licenseInfo = saved;
            }
        }
    }
}
