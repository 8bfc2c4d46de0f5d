/*
 * Gives the workstation firewall builders shared helpers. CheckSettings turns a node with no
 * firewall settings into null, which the builders calling it test before looping. UseFirewall
 * reports the setting's own UseFirewall flag.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Directories
{
    public class WorkstationFirewallRecordBuilderBase : IpLirRecordBuilderBase
    {
        protected IEnumerable<BaseFirewallSettings> CheckSettings(NetworkNodeData node)
        {
            var settings = node.GetFirewallSettings();
            if (!settings.Any())
            {
                return null;
            }

            return settings;
        }

        protected bool UseFirewall(NetworkNodeData node, BaseFirewallSettings setting)
        {
            if (!setting.UseFirewall)
            {
                return false;
            }

            return true;
        }
    }
}
