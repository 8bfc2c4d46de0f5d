/*
 * Supplies the endpoint form of the firewall settings section, used only in endpoint templates.
 * When its single element has no settings text, it writes in default endpoint settings for static
 * NAT, built by the factory and saved as XML, so the base Settings getter has something to parse.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Contracts.Templates
{
    public class EndpointFirewallSettingsSection : FirewallSettingsSection
    {
        protected EndpointFirewallSettingsSection()
        { }

        public override NodeType NodeType => NodeType.Endpoint;
        public override TemplateSectionType SectionType => TemplateSectionType.EndpointFirewallSettings;
        protected override TemplateNodeType ApplicableNodeType => TemplateNodeType.Endpoint;

        protected override void CreateDefaultSettingsIfNone()
        {
            AddEmptyElementIfNone(SettingName);

            // Empty text, including the value written when the element was just created, counts as
            // no settings. Existing non-empty settings are left untouched.
            if (SingleElement.GetProperty(SettingName).Length == 0)
            {
                var value = FirewallSettingsFactory.Create(
                    NodeType.Endpoint,
                    FirewallType.StaticNAT);
                SingleElement.SetProperty(SettingName, FirewallSettingsFactory.WriteToXml(value));
            }
        }
    }
}
