using System;
using ElvaRo.Licensing;
using Xunit;

namespace ElvaRo.Core.Tests
{
    public class LicensingTests
    {
        [Fact]
        public void Validate_RefusesADeploymentKey_SoTheCallersFeatureGateStaysShut()
        {
            // A caller such as the signal generator runs fully only with a licence and a non-zero
            // feature number; its array starts out non-zero.
            byte[] featureNumbers = { 7, 7, 7, 7 };
            int errorLevel;
            DateTime expiration;

            CustomLicense license = LicenseChecker.Validate(typeof(LicensingTests), new LicenseInstance(this, "ABCD-EFGH-1234-5678", false),
                new byte[] { 1, 2, 3 }, out errorLevel, out expiration, ref featureNumbers, null, false);

            Assert.Null(license);
            Assert.Equal((int)LicenseProtected.Unlicensed, errorLevel);
            Assert.All(featureNumbers, b => Assert.Equal(0, b));
        }

        [Fact]
        public void Validate_WithoutKeyOrArray_GivesAnEmptyFeatureArray()
        {
            byte[] restrictionTags = null;
            int errorLevel;
            DateTime expiration;

            Assert.Null(LicenseChecker.Validate(GetType(), new LicenseInstance(this, "", false), null, out errorLevel, out expiration, ref restrictionTags));
            Assert.Equal(255 * 8, restrictionTags.Length);
            Assert.Equal(DateTime.MinValue, expiration);
        }

        [Fact]
        public void IsDeployable_RefusesEveryKey()
        {
            Assert.False(LicenseChecker.IsDeployable("0123456789ABCDEF"));
        }

        [Fact]
        public void LicenseHandler_WithoutInstalledLicence_HasNoFeatureLists()
        {
            LicenseInfo info = new LicenseHandler().GetLicenseInfo();
            Assert.Null(info.featureLists);
            Assert.Equal(0, info.RemainingUsageDays);
        }

        [Fact]
        public void Activate_KeyWithoutValidSignature_IsReportedAsInvalidLicense()
        {
            int code = LicenseManager.ExecuteAction(LicenseAction.Activate, "SOME-KEY");
            Assert.Equal((int)ServerResponse.InvalidLicense, code & 65535);

            Results results = ResultFactory.BuildInstallResult((ActivationError)(code >> 16), (ServerResponse)(code & 65535));
            Assert.False(results.IsSuccess);
            Assert.Equal("This is not a valid license.", results.Title);
        }

        [Fact]
        public void UnknownAction_Returns2()
        {
            Assert.Equal(2, LicenseManager.ExecuteAction((LicenseAction)99, null));
        }

        [Fact]
        public void BytesToHexString_SpacesAfterEverySecondByteButNotTheLast()
        {
            Assert.Equal("0A1B 2C", ResultFactory.BytesToHexString(new byte[] { 0x0A, 0x1B, 0x2C }));
            Assert.Equal("0A1B", ResultFactory.BytesToHexString(new byte[] { 0x0A, 0x1B }));
        }

        [Fact]
        public void ConvertMachineCodeToBase64_ChecksLengthAndDigits()
        {
            Assert.Equal("Machine code length mismatch", ResultFactory.ConvertMachineCodeToBase64("0A1B"));
            Assert.Equal("Invalid characters in machine code", ResultFactory.ConvertMachineCodeToBase64("0A1B 2C3D 4E5F 6071 8293 A4B5 C6D7 E8GZ"));
            Assert.Equal(Convert.ToBase64String(new byte[] { 0x0A, 0x1B, 0x2C, 0x3D, 0x4E, 0x5F, 0x60, 0x71, 0x82, 0x93, 0xA4, 0xB5, 0xC6, 0xD7, 0xE8, 0xF9 }),
                ResultFactory.ConvertMachineCodeToBase64("0a1b 2c3d 4e5f 6071 8293 a4b5 c6d7 e8f9"));
        }

        [Fact]
        public void ParseDate_ReadsFormatDate_AndRefusesOtherText()
        {
            DateTime date = new DateTime(2024, 2, 29);
            Assert.Equal("2024-02-29", ResultFactory.FormatDate(date));
            Assert.Equal(date, ResultFactory.ParseDate("2024-02-29"));
            Assert.Equal(DateTime.MinValue, ResultFactory.ParseDate("29.02.2024"));
        }

        [Fact]
        public void FormatGuidString_AppendsAndInsertsDashes()
        {
            var data = new[] { new System.Text.StringBuilder("CDEFGHIJKLMNOPQRSTUVWXYZ"), new System.Text.StringBuilder("01234567") };
            new ResultFactory().FormatGuidString(data);
            Assert.Equal("01234567-CDEF-GHIJ-KLMNOPQRSTUVWXYZ", data[1].ToString());
        }
    }
}
