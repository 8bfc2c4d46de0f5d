/*
 * Adds a duplicate-address check on the IP list of dynamic NAT workstation settings; on failure it
 * stops before the poll-period and base checks inherited from DynamicNATSettingsValidator.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm
{
	[FirewallSettings(NodeType.Workstation, FirewallType.DynamicNAT)]
    public class DynamicNATWithIPListSettingsValidator : DynamicNATSettingsValidator
    {
        public bool CheckIPAdresses(DynamicNATWithIPListSettings firewall, ValidationResults results)
        {
            // Grouping by the address itself counts distinct values under default equality; for
            // example, [A, B, A] gives 2 groups against 3 items, so an error is added.
            int uniqueIpCount = firewall.IPAddresses.GroupBy(item => item).Count();
            if (uniqueIpCount != firewall.IPAddresses.Count())
            {
                results.AddError(Resources.DuplicateIpAddress, ExceptionType.BusinessRuleError);
                return false;
            }

            return true;
        }

        public override void Validate(BaseFirewallSettings firewallToValidate, ValidationResults results, NetworkNode node, IEntityRepository repository)
        {
            var firewall = (DynamicNATWithIPListSettings)firewallToValidate;
            if (!CheckIPAdresses(firewall, results))
            {
                return;
            }

            base.Validate(firewallToValidate, results, node, repository);
        }
    }
}
