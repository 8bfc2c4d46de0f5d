/*
 * Validates dynamic NAT settings for workstations behind an IP server, rejecting an out-of-range
 * server poll period before the base validation runs; subclasses reach this check as the last step
 * before the base checks.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm
{
    [FirewallSettings(NodeType.WorkstationBehindIPServer, FirewallType.DynamicNAT)]
    public class DynamicNATSettingsValidator : BaseFirewallSettingsValidator
    {
        /// <summary>
        /// Inclusive bounds used by CheckServerPollPeriod.
        /// </summary>
        private const int ServerPollPeriodMaxTime = 65000;
        private const int ServerPollPeriodMinTime = 0;

        public override void Validate(BaseFirewallSettings firewallToValidate, ValidationResults results, NetworkNode node, IEntityRepository repository)
        {
            var firewall = (DynamicNATSettings)firewallToValidate;
            if (!CheckServerPollPeriod(firewall, results))
            {
                return;
            }

            base.Validate(firewallToValidate, results, node, repository);
        }

        protected bool CheckServerPollPeriod(DynamicNATSettings firewall, ValidationResults results)
        {
            // Both limits are inclusive, so 0 and 65000 pass, while -1 or 65001 add an error and
            // stop the validation.
            if (firewall.ServerPollPeriod < ServerPollPeriodMinTime || firewall.ServerPollPeriod > ServerPollPeriodMaxTime)
            {
                results.AddError(Resources.WrongServerPollPeriod, ExceptionType.BusinessRuleError);
                return false;
            }

            return true;
        }
    }
}
