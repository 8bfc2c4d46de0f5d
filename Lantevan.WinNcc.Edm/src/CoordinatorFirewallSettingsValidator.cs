/*
 * Checks the coordinator-type firewall settings of a node before handing them to the shared base
 * validation. Validate casts the settings and runs CheckFirewallCoordinator first. Only a hard
 * stop there skips the base checks; a missing or unknown coordinator otherwise adds a warning or
 * an error and validation goes on.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Валидатор настроек межсетевого экрана для Координатора
    /// </summary>
    [FirewallSettings(NodeType.Coordinator, FirewallType.Coordinator)]
    [FirewallSettings(NodeType.Workstation, FirewallType.Coordinator)]
    [FirewallSettings(NodeType.WorkstationBehindIPServer, FirewallType.Coordinator)]
    [FirewallSettings(NodeType.Endpoint, FirewallType.Coordinator)]
    public class CoordinatorFirewallSettingsValidator : BaseFirewallSettingsValidator
    {
        public override void Validate(BaseFirewallSettings firewallToValidate, ValidationResults results, NetworkNode node, IEntityRepository repository)
        {
            var firewall = (CoordinatorFirewallSettings)firewallToValidate;

            if (!CheckFirewallCoordinator(node, firewall, results, repository))
            {
                return;
            }

            base.Validate(firewall, results, node, repository);
        }

        /// <summary>
        /// With no coordinator id (zero or negative), an error is added and false returned only
        /// when UseFirewall is on and the node is either in the own network or a template (a null
        /// node whose settings are of coordinator type). Every other case gets a warning and
        /// returns true; for example, id 0 with UseFirewall false gives just the warning.
        /// </summary>
        protected bool CheckFirewallCoordinator(NetworkNode node, CoordinatorFirewallSettings firewall, ValidationResults results, IEntityRepository repository)
        {
            if (firewall.FirewallCoordinatorId <= 0)
            {
                if (firewall.UseFirewall)
                {
                    if (IsOwnNetworkNode(node) || IsTemplateValidation(node, firewall))
                    {
                        results.AddError(Resources.FirewallCoordinatorShouldBeSet, ExceptionType.BusinessRuleError);
                        return false;
                    }
                }

                results.AddWarning(Resources.FirewallCoordinatorShouldBeSet);

                return true;
            }

            // An id that matches no coordinator is an error only while the firewall is in use, and
            // even then true is returned so the base checks still run.
            var coord = repository.GetById<Coordinator>(firewall.FirewallCoordinatorId);
            if (coord == null && firewall.UseFirewall)
            {
                results.AddError(Resources.FirewallCoordinatorShouldBeSet, ExceptionType.BusinessRuleError);
            }

            return true;
        }

        private bool IsOwnNetworkNode(NetworkNode node)
        {
            return (node != null) && node.Network.IsOwnNetwork;
        }

        private bool IsTemplateValidation(NetworkNode node, CoordinatorFirewallSettings firewall)
        {
            return node == null && firewall.NodeType == NodeType.Coordinator;
        }
    }
}
