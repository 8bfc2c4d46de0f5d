/*
 * Firewall settings validation for a network node: it writes its findings into the given results
 * and has repository access.
 */
namespace Lantevan.WinNcc.Edm
{
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.FirewallSettings;

    public interface IFirewallSettingsValidator
    {
        void Validate(BaseFirewallSettings firewall, ValidationResults results, NetworkNode node, IEntityRepository repository);
    }
}
