namespace Lantevan.WinNcc.Tests.Core
{
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Core.Validation;
    using Xunit;

    public class ValidationTests
    {
        [Theory]
        [InlineData("1", true)]
        [InlineData("65535", true)]
        [InlineData("0", false)]
        [InlineData("65536", false)]
        [InlineData("port", false)]
        public void PortMustBeANumberFromOneTo65535(string value, bool valid)
        {
            Assert.Equal(valid, PortValidator.Validate(value));
        }

        /// <summary>
        /// A leading space or a label starting with a hyphen fails the whole name.
        /// </summary>
        [Theory]
        [InlineData("corp.example", true)]
        [InlineData("10.in-addr.arpa", true)]
        [InlineData("-bad.zone", false)]
        [InlineData(" corp.example", false)]
        public void DnsZoneNameIsCheckedLabelByLabel(string zone, bool valid)
        {
            Assert.Equal(valid, DnsZoneValidator.Validate(zone));
        }

        /// <summary>
        /// Twelve hex digits in three groups of four. 1A2B is the network number, 0001 the number
        /// inside the network, and 000C (12) the number on the coordinator.
        /// </summary>
        [Fact]
        public void DosNccAddressIsSplitIntoNetworkAndNodeNumbers()
        {
            Assert.Equal(0x1A2B, DosNccFieldParser.GetNetworkNumberByNetworkAddress("1A2B0001000C"));
            Assert.Equal(1, DosNccFieldParser.GetNumberInsideNetworkFromNetworkAddress("1A2B0001000C"));
            Assert.Equal(12, DosNccFieldParser.GetNumberOnCoordinatorFromNetworkAddress("1A2B0001000C"));
        }
    }
}
