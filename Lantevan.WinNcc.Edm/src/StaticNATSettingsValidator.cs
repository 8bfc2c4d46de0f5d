/*
 * Validates static NAT settings for every node type. Settings of workstations behind an IP server
 * are accepted without any checks, not even the base ones. All others go through the port range
 * and duplicate IP checks and then the base validation, stopping at the first failure.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm
{
    [FirewallSettings(NodeType.Workstation, FirewallType.StaticNAT)]
    [FirewallSettings(NodeType.WorkstationBehindIPServer, FirewallType.StaticNAT)]
    [FirewallSettings(NodeType.Coordinator, FirewallType.StaticNAT)]
    [FirewallSettings(NodeType.Endpoint, FirewallType.StaticNAT)]
    public class StaticNATSettingsValidator : BaseFirewallSettingsValidator
    {
        public override void Validate(BaseFirewallSettings firewallToValidate, ValidationResults results, NetworkNode node, IEntityRepository repository)
        {
            var firewall = (StaticNATSettings)firewallToValidate;

            // Returning here leaves the results untouched, so this node type gets no errors or
            // warnings from static NAT settings.
            if (firewall.NodeType == NodeType.WorkstationBehindIPServer)
            {
                return;
            }

            if (!CheckPort(firewall, results))
            {
                return;
            }

            if (!CheckIPAdresses(firewall, results))
            {
                return;
            }

            if (!CheckUseFixedIpFlag(firewall, results))
            {
                return;
            }

            if (!CheckFixedIpAddress(firewall, results))
            {
                return;
            }

            base.Validate(firewallToValidate, results, node, repository);
        }

        protected bool CheckFixedIpAddress(StaticNATSettings firewall, ValidationResults results)
        {
			return true;
        }

		protected bool CheckIPAdresses(StaticNATSettings firewall, ValidationResults results)
		{
			// Distinct addresses under default equality must equal the item count, so [A, A] (1
			// against 2) fails.
			int uniqueIpCount = firewall.IPAddresses.GroupBy(item => item).Count();
			if (uniqueIpCount != firewall.IPAddresses.Count())
			{
				results.AddError(Resources.DuplicateIpAddress, ExceptionType.BusinessRuleError);
				return false;
			}

			return true;
		}

        protected bool CheckPort(StaticNATSettings firewall, ValidationResults results)
        {
            // PortMin and PortMax come from the base validator and act as inclusive bounds, so a
            // port equal to either limit passes.
            if (firewall.Port < PortMin || firewall.Port > PortMax)
            {
                results.AddError(Resources.WrongPort, ExceptionType.BusinessRuleError);
                return false;
            }
            return true;
        }

        protected bool CheckUseFixedIpFlag(StaticNATSettings firewall, ValidationResults results)
        {
            return true;
        }
    }
}
