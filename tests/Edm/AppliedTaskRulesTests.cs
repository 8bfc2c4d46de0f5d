namespace Lantevan.WinNcc.Tests.Edm
{
    using System;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm.AppliedTaskRules;
    using Lantevan.WinNcc.Edm.AppliedTaskValidationRules;
    using Xunit;

    /// <summary>
    /// Правила прикладных задач и проверки значений их регистрации, работающие без БД.
    /// </summary>
    public class AppliedTaskRulesTests
    {
        /// <summary>
        /// A rule admits a task to a template only for its own node type and whitelist: the Linux
        /// client fits a workstation template but not a coordinator one, and KCAStation is refused
        /// on a workstation.
        /// </summary>
        [Theory]
        [InlineData(AppliedTaskNumber.ClientForLinux, TemplateNodeType.Workstation, true)]
        [InlineData(AppliedTaskNumber.ClientForLinux, TemplateNodeType.Coordinator, false)]
        [InlineData(AppliedTaskNumber.KCAStation, TemplateNodeType.Workstation, false)]
        public void TemplateGetsOnlyTasksOfItsNodeTypeAndWhitelist(AppliedTaskNumber code, TemplateNodeType templateType, bool expected)
        {
            var rule = AppliedTaskRuleFactory.GetRule(code);

            Assert.Equal(expected, rule.IsSatisfiedForTemplate(templateType, null, true));
        }

        [Fact]
        public void UnmappedTaskCodeHasNoRule()
        {
            // A code with no rule makes the factory throw rather than hand back a default rule.
            Assert.Throws<ArgumentException>(() => AppliedTaskRuleFactory.GetRule(AppliedTaskNumber.BusinessMail));
        }

        /// <summary>
        /// Errors are counted per property, not per address: two bad entries (octet 300 and "abc")
        /// still give one error. An empty list passes, and the Ncc code gets one error even for a
        /// valid address.
        /// </summary>
        [Theory]
        [InlineData(AppliedTaskNumber.ServerDNS, "10.0.0.1;192.168.1.20", 0)]
        [InlineData(AppliedTaskNumber.ServerWINS, "", 0)]
        [InlineData(AppliedTaskNumber.ServerDNS, "10.0.0.1;10.0.0.300;abc", 1)]
        [InlineData(AppliedTaskNumber.Ncc, "10.0.0.1", 1)]
        public void DnsAndWinsAddressesAreChecked(AppliedTaskNumber code, string addresses, int errors)
        {
            var results = new ValidationResults();

            new IpAddressForDnsOrWinsPropertyValidator(null).ValidateProperty(code, AppliedTaskRegistrationPropertyName.IpAddress, addresses, results);

            Assert.Equal(errors, System.Linq.Enumerable.Count(results.GetErrors()));
        }
    }
}
