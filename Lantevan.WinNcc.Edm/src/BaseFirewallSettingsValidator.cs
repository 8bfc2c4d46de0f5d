/*
 * Checks a node's firewall settings against business rules and records any failure as an error in
 * the given ValidationResults. Validate first matches the settings' NodeType against the runtime
 * kind of the node, then checks the configuration type, then the adapter IP address, then the TCP
 * tunnel. Every error branch returns at once, so one call adds at most one error. No state is kept
 * between calls.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Базовый валидатор настроек межсетевого экрана для Рабочей станции, Координатора и Конечного узла
    /// </summary>
    [FirewallSettings(NodeType.WorkstationBehindIPServer, FirewallType.RequestOnIPServer)]
    [FirewallSettings(NodeType.Workstation, FirewallType.RequestOnIPServer)]
    public class BaseFirewallSettingsValidator : IFirewallSettingsValidator
    {          
        /// <summary>
        /// Inclusive bounds for TcpTunnelPort, so 0 is rejected for being below PortMin.
        /// </summary>
        protected const int PortMax = 65535;

        protected const int PortMin = 1;

        /// <summary>
        /// Virtual so that derived validators can replace or extend the rule chain. The settings
        /// object must not be null, because CheckConfigurationType always reads its NodeType.
        /// </summary>
        public virtual void Validate(BaseFirewallSettings firewallToValidate, ValidationResults results, NetworkNode node, IEntityRepository repository)
        {
            // A Coordinator accepts settings typed Coordinator or WorkstationBehindIPServer. A
            // node that is none of the three checked kinds skips all three type checks.
            if (node is Coordinator && firewallToValidate.NodeType != NodeType.Coordinator && firewallToValidate.NodeType != NodeType.WorkstationBehindIPServer)
            {
                results.AddError(Resources.WrongNodeTypeForFirewall, ExceptionType.BusinessRuleError);
                return;
            }

            if (node is Workstation && firewallToValidate.NodeType != NodeType.Workstation)
            {
                results.AddError(Resources.WrongNodeTypeForFirewall, ExceptionType.BusinessRuleError);
                return;
            }

            if (node is Endpoint && firewallToValidate.NodeType != NodeType.Endpoint)
            {
                results.AddError(Resources.WrongNodeTypeForFirewall, ExceptionType.BusinessRuleError);
                return;
            }

            if (!CheckConfigurationType(firewallToValidate, results))
            {
                return;
            }

            if (!CheckIpAddressAdapter(firewallToValidate, node, results))
            {
                return;
            }

            ValidateTcpTunnel(firewallToValidate, results);
        }

        /// <summary>
        /// Returns false after adding its error, which stops Validate before the later checks run.
        /// </summary>
        private static bool CheckConfigurationType(BaseFirewallSettings firewall, ValidationResults results)
        {
            if (firewall.NodeType == NodeType.WorkstationBehindIPServer || firewall.NodeType == NodeType.Endpoint)
            {
                // Settings of type WorkstationBehindIPServer and Endpoint must leave
                // ConfigurationType at Any.
                if (firewall.ConfigurationType != ConfigurationType.Any)
                {
                    results.AddError(Resources.ConfigurationTypeShouldNotBeSet, ExceptionType.BusinessRuleError);
                    return false;
                }
            }

            return true;
        }

        private static bool CheckIpAddressAdapter(BaseFirewallSettings firewall, NetworkNode node, ValidationResults results)
        {
            if (firewall.NodeType != NodeType.WorkstationBehindIPServer && firewall.NodeType != NodeType.Endpoint)
            {
                // For the other node types, an adapter address is refused only when
                // AdapterIPAddressType is SetOnNode. With any other AdapterIPAddressType, the
                // address is kept as given.
                if (!string.IsNullOrEmpty(firewall.FirewallAdapterIPAddress) && firewall.AdapterIPAddressType == AdapterIPAddressType.SetOnNode)
                {
                    results.AddError(Resources.IPAddressAdapterShouldNotBeSet, ExceptionType.BusinessRuleError);
                    return false;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(firewall.FirewallAdapterIPAddress))
                {
                    // For WorkstationBehindIPServer and Endpoint, a non-empty address must equal,
                    // by ==, the Value of one of the node's own IpAdresses. A null or empty
                    // address skips the check.
                    if (node.IpAdresses.FirstOrDefault(item => item.Value == firewall.FirewallAdapterIPAddress) == null)
                    {
                        results.AddError(Resources.IPAddressAdapterShouldBeAmoungOwnIPAddresses,
                            ExceptionType.BusinessRuleError);
                        return false;
                    }
                }
            }

            return true;
        }

        private static void ValidateTcpTunnel(BaseFirewallSettings firewallToValidate, ValidationResults results)
        {
            var useTcpTunnel = firewallToValidate.UseTcpTunnel;
            // With the tunnel off, the tunnel type and port rules are not applied at all.
            if (!useTcpTunnel)
            {
                return;
            }

            if (firewallToValidate.NodeType == NodeType.Workstation ||
                firewallToValidate.NodeType == NodeType.WorkstationBehindIPServer)
            {
                results.AddError(Resources.WrongTcpTunnelSettings, ExceptionType.BusinessRuleError);
                return;
            }

            // While UseFirewall is true, only StaticNAT permits a tunnel. With UseFirewall false,
            // any FirewallType passes.
            if (firewallToValidate.FirewallType != FirewallType.StaticNAT && firewallToValidate.UseFirewall)
            {
                results.AddError(Resources.WrongTcpTunnelSettings, ExceptionType.BusinessRuleError);
                return;
            }

            // For example, a port of 0 or 70000 fails this check, while 443 passes.
            if (firewallToValidate.TcpTunnelPort < PortMin || firewallToValidate.TcpTunnelPort > PortMax)
            {
                results.AddError(Resources.WrongTcpTunnelSettings, ExceptionType.BusinessRuleError);
            }
        }
    }
}
