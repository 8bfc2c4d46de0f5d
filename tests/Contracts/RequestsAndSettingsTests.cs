namespace Lantevan.WinNcc.Tests.Contracts
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.FirewallSettings;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Contracts.Settings;
    using Lantevan.WinNcc.Contracts.Validation.DnsSegments;
    using Lantevan.WinNcc.Exceptions;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Xunit;

    public class RequestsAndSettingsTests
    {
        private static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void BatchRequestCrossesTheWireAsBaseRequest()
        {
            var request = new CreateDictionariesRequest();
            request.AddRange(new[] { 3, 5 });

            var received = (CreateDictionariesRequest)RoundTrip<BaseRequest>(request);

            Assert.Equal(request.RequestId, received.RequestId);
            Assert.Equal(new[] { 3, 5 }, received.ToArray());
            Assert.Equal(2, received.Count);
        }

        [Theory]
        [InlineData("Иванов", "User", new string[0])]
        [InlineData(null, "User", new[] { "NameCannotBeEmpty", "LengthShouldBeInRangeOf1To56", "NameContainsInvalidCharacters" })]
        [InlineData("a/b", "Division", new[] { "NameContainsInvalidCharacters" })]
        [InlineData("a/b", null, new string[0])]
        public void NameRulesApplyPerRuleset(string name, string ruleset, string[] errors)
        {
            Assert.Equal(errors.OrderBy(x => x), Validation.Validate(new UserDto { Name = name }, ruleset).OrderBy(x => x));
        }

        [Fact]
        public void UserNameMayBeLongerThanOtherNames()
        {
            var name = new string('x', 56);

            Assert.Empty(Validation.Validate(new UserDto { Name = name }, "User"));
            Assert.Equal(new[] { "LengthShouldBeInRangeOf1To50" }, Validation.Validate(new UserDto { Name = name }, "Workstation"));
        }

        [Theory]
        [InlineData("")]
        [InlineData("segment*")]
        [InlineData("012345678901234567890123456789012345678901234567890")]
        public void WrongDnsSegmentNameIsABusinessRuleError(string name)
        {
            Assert.Throws<BusinessRuleException>(() => DnsSegmentNameValidator.Validate(name));
        }

        [Fact]
        public void EachSettingsSectionHasItsOwnType()
        {
            var types = typeof(SettingsSection).Assembly.GetTypes()
                .SelectMany(t => t.GetCustomAttributes(typeof(SettingsTypeAttribute), false).Cast<SettingsTypeAttribute>())
                .Select(a => a.SettingsType).ToList();

            Assert.Equal(types.Count, types.Distinct().Count());
        }

        [Fact]
        public void SettingsSectionKeepsValuesAndTypeAcrossTheWire()
        {
            var section = new JournalOptionsSection { CountDaysStorageForAudit = 30 };

            var received = (JournalOptionsSection)RoundTrip<SettingsSection>(section);

            Assert.True(section.IsDirty);
            Assert.False(received.IsDirty);
            Assert.Equal(SettingsType.Journal, received.SettingsType);
            Assert.Equal(30, received.CountDaysStorageForAudit);
            received.CountDaysStorageForEnvelopes = 10;
            Assert.True(received.IsDirty);
        }

        [Fact]
        public void AppliedTaskElementStaysActiveAcrossTheWire()
        {
            Assert.True(RoundTrip(new AppliedTaskElement(AppliedTaskNumber.PolicyManager)).IsActive);
        }

        [Fact]
        public void JournalStorageOutsideItsRangeIsRefused()
        {
            var error = Record.Exception(() => new JournalOptionsSection { CountDaysStorageForAudit = 400 });

            Assert.Equal("System.ComponentModel.DataAnnotations.ValidationException", error.GetType().FullName);
        }

        [Fact]
        public void LinkQueriesDifferingOnlyInSourceAreDifferentQueries()
        {
            var first = new QueryLinkObject(DomainModel.User, DomainModel.User, CrossType.Collective) { SourceId = 1, IsLinked = true };
            var same = new QueryLinkObject(DomainModel.User, DomainModel.User, CrossType.Collective) { SourceId = 1, IsLinked = true };
            var other = new QueryLinkObject(DomainModel.User, DomainModel.User, CrossType.Collective) { SourceId = 2, IsLinked = true };

            Assert.Equal(first, same);
            Assert.Equal(first.HashCode, same.HashCode);
            Assert.NotEqual(first, other);
            Assert.NotEqual(first.HashCode, other.HashCode);
        }

        [Fact]
        public void GroupLinkDtosCarryTheDomainTypeOfTheirLink()
        {
            Assert.Equal(DomainModel.NetworkGroupNodeLink, new NetworkGroupNodeLinkDto().DomainType);
            Assert.Equal(DomainModel.NetworkGroupsLink, new NetworkGroupsLinkDto().DomainType);
        }

        [Fact]
        public void FilterIsComparedByParameterValuesAndSurvivesTheWire()
        {
            var query = new QueryObject(DomainModel.User);
            query.Filters.AddProperty("Id", new[] { 1, 2 }, Lantevan.WinNcc.Contracts.Enumerations.FilterOperator.In);
            query.Filters.AddProperty("Name", "Иванов");

            var received = RoundTrip(query);
            var changed = new QueryObject(DomainModel.User);
            changed.Filters.AddProperty("Id", new[] { 1, 3 }, Lantevan.WinNcc.Contracts.Enumerations.FilterOperator.In);
            changed.Filters.AddProperty("Name", "Иванов");

            Assert.Equal(query, received);
            Assert.Equal(query.HashCode, received.HashCode);
            Assert.NotEqual(query, changed);
            Assert.Equal(new[] { 1, 2 }, received.Filters.GetProperty("Id").PropertyValue);
        }

        [Fact]
        public void FirewallSettingsAreCreatedByNodeAndFirewallTypeAndStoredAsXml()
        {
            var settings = (StaticNATSettings)FirewallSettingsFactory.Create(NodeType.Endpoint, FirewallType.StaticNAT);
            settings.IPAddresses.Add("192.0.2.1");

            var stored = FirewallSettingsFactory.CreateFromXml(FirewallSettingsFactory.WriteToXml(settings));

            Assert.True(settings.UseTcpTunnel);
            Assert.IsType<StaticNATSettings>(stored);
            Assert.Equal(settings, stored);
            Assert.False(FirewallSettingsFactory.CreateWithoutTcpTunnel(NodeType.Workstation, FirewallType.Coordinator, false).UseTcpTunnel);
            Assert.Throws<ArgumentException>(() => FirewallSettingsFactory.Create(NodeType.Coordinator, FirewallType.RequestOnIPServer));
        }

        [Fact]
        public void FilesArePackedAndUnpacked()
        {
            var archive = ArchiveHelper.CreateArchiveForFileList(
                new[] { new FileContainer("a.txt", new MemoryStream(new byte[] { 1, 2, 3 })) }, "pack.lzh");

            var file = ArchiveHelper.ExtractFile(archive, "A.TXT");

            Assert.Equal(new byte[] { 1, 2, 3 }, ((MemoryStream)file.Content).ToArray());
        }
    }
}
