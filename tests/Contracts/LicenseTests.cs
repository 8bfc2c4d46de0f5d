namespace Lantevan.WinNcc.Tests.Contracts
{
    using System;
    using System.IO;
    using System.Text;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Helpers;
    using Lantevan.WinNcc.Contracts.License;
    using Lantevan.WinNcc.Contracts.License.Sections;
    using Lantevan.WinNcc.Exceptions;
    using Lantevan.WinNcc.Licensing;
    using Xunit;

    public class LicenseTests
    {
        /// <summary>
        /// Network number 0x1A0 is 416 in decimal. The owner name, the version and five
        /// CryptoService roles are what the tests below read back.
        /// </summary>
        private static LicenseInfo CreateLicense(LicenseVersion version)
        {
            var license = new LicenseInfo(version);
            license.NetworkInformation.NetworkNumber = 0x1A0;
            license.NetworkInformation.LicenseOwnerName = "Сеть 416";
            license.VersionInfo.VIPNET_Version = "4.3";
            license.SetRoleValue(AppliedTaskNumber.CryptoService, 5);
            return license;
        }

        private static int RoleCount(LicenseInfo license, AppliedTaskNumber role)
        {
            int count;
            // Fails the test if the role is absent, rather than returning zero.
            Assert.True(license.ApplicationTaskRegistration.TryGetValue(role, out count));
            return count;
        }

        [Fact]
        public void StoredLicenceRoundTripsThroughActualSerializer()
        {
            var serializer = LicenseSerializer.GetSerializer(FormatVersion.Version3);
            var xml = serializer.ToXml(CreateLicense(LicenseVersion.Drametec1));

            // The id 7 is passed in, not read from the XML, so the assert below checks that it is
            // carried onto the result.
            var license = LicenseSerializer.GetActualSerializer().FromXml(7, serializer.ClearLicenseContent(xml), null);

            Assert.Equal(7, license.Id);
            Assert.Equal(0x1A0, license.NetworkInformation.NetworkNumber);
            Assert.Equal("Сеть 416", license.NetworkInformation.LicenseOwnerName);
            Assert.Equal(5, RoleCount(license, AppliedTaskNumber.CryptoService));
            // A whitespace-only document yields null, not an exception.
            Assert.Null(serializer.FromXml(null, " ", null));
        }

        [Theory]
        [InlineData(LicenseVersion.Reg, "LANTEVAN.REG=")]
        [InlineData(LicenseVersion.Drametec1, "<itcs_license_package")]
        public void GeneratedLicenceFileHoldsTheLicenceValues(LicenseVersion version, string marker)
        {
            var stream = new MemoryStream();
            new LicenseFileGeneratorFactory().GetLicenseFileGenerator(version).GenerateLantevanLicense(CreateLicense(version), stream);
            // Reg files are read as code page 866 and package files as UTF-8. The other encoding
            // would garble the Cyrillic owner name.
            var encoding = version == LicenseVersion.Reg ? Encoding.GetEncoding(866) : Encoding.UTF8;
            var text = encoding.GetString(stream.ToArray());

            Assert.Contains(marker, text);
            Assert.Contains("416", text);
            Assert.Contains("Сеть 416", text);
        }

        [Theory]
        [InlineData(LicenseVersion.Reg, "416", "417")]
        [InlineData(LicenseVersion.Drametec1, "\"5\"", "\"9\"")]
        public void ChangedLicenceFileIsRejected(LicenseVersion version, string original, string changed)
        {
            var stream = new MemoryStream();
            new LicenseFileGeneratorFactory().GetLicenseFileGenerator(version).GenerateLantevanLicense(CreateLicense(version), stream);
            var encoding = version == LicenseVersion.Reg ? Encoding.GetEncoding(866) : Encoding.UTF8;
            var text = encoding.GetString(stream.ToArray());
            Assert.Contains(original, text);
            // Replace changes every occurrence. Each row edits one value so the content no longer
            // matches what was generated.
            var content = encoding.GetBytes(text.Replace(original, changed));

            // Choosing the parser from the edited content must still succeed, since it sits
            // outside Assert.Throws. Only Parse has to refuse it.
            var parser = new LicenseParserFactory().GetLicenseParser(new MemoryStream(content));

            Assert.Throws<LicenseException>(() => parser.Parse(content));
        }

        [Fact]
        public void UnknownLicencePackageVersionIsNotSupported()
        {
            var content = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?>\n<itcs_license_package version=\"9.0\" />");

            // An unknown package version is refused while the parser is chosen, before any
            // parsing.
            var error = Assert.Throws<LicenseException>(() => new LicenseParserFactory().GetLicenseParser(new MemoryStream(content)));

            Assert.Equal("Неподдерживаемый файл лицензии", error.Message);
        }

        [Fact]
        public void LegacyFormatsMarkLargestCountsAsUnlimited()
        {
            // The default upper bound becomes unlimited with the infinity flag. It becomes
            // LargeUpperBoundValue for a core role and stays limited with neither flag. Zero is
            // forbidden even with the infinity flag.
            Assert.True(LegacyValue(LicenseValue.DefaultUpperBoundValue, false, true).IsUnlimited);
            Assert.Equal(LicenseValue.LargeUpperBoundValue, LegacyValue(LicenseValue.DefaultUpperBoundValue, true, false).IntValue);
            Assert.False(LegacyValue(LicenseValue.DefaultUpperBoundValue, false, false).IsUnlimited);
            Assert.True(LegacyValue(0, false, true).IsForbidden);
        }

        private static LicenseValue LegacyValue(int value, bool isCoreRole, bool isInfinity)
        {
            // GetLicenseValueFromLegacy is private static and reached by reflection. Renaming it
            // or reordering its parameters fails here at run time, not at compile time.
            return (LicenseValue)typeof(LicenseSerializer)
                .GetMethod("GetLicenseValueFromLegacy", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .Invoke(null, new object[] { value, isCoreRole, isInfinity });
        }
    }
}
