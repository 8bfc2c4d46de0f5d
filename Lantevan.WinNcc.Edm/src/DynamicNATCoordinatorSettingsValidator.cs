/*
 * Validates dynamic NAT settings for coordinators and endpoints. The inbound-connections
 * coordinator is checked first, then control passes down the chain to the IP list check, the
 * poll-period check and the base validation, and any failure stops the rest.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm
{
    [FirewallSettings(NodeType.Endpoint, FirewallType.DynamicNAT)]
    [FirewallSettings(NodeType.Coordinator, FirewallType.DynamicNAT)]
    public class DynamicNATCoordinatorSettingsValidator : DynamicNATWithIPListSettingsValidator
    {
        public override void Validate(BaseFirewallSettings firewallToValidate, ValidationResults results, NetworkNode node, IEntityRepository repository)
        {
            var firewall = (DynamicNATCoordinatorSettings)firewallToValidate;
            if (!CheckInputConnectionsCoordinator(node, firewall, results))
            {
                return;
            }

            base.Validate(firewall, results, node, repository);
        }

        protected bool CheckInputConnectionsCoordinator(NetworkNode node, DynamicNATCoordinatorSettings firewall, ValidationResults results)
        {
            if (firewall.InputConnectionsCoordinatorId <= 0)
            {
                results.AddWarning(Resources.InputConnectionsCoordinatorShouldBeSet);
                return true;
            }

            // A node cannot name itself as its inbound-connections coordinator: node.Id 7 with
            // InputConnectionsCoordinatorId 7 is an error. A null node has nothing to compare
            // with, so it skips this test.
            if (node != null && firewall.InputConnectionsCoordinatorId == node.Id)
            {
                results.AddError(Resources.FirewallSettingsWrongCoordinator, ExceptionType.BusinessRuleError);
                return false;
            }

            return true;
        }
    }
}
