/*
 * Supplies the coordinator form of the firewall settings section, used only in coordinator
 * templates. When its single element has no settings text, it writes in default coordinator
 * settings for static NAT, built by the factory and saved as XML, so the base Settings getter has
 * something to parse.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Contracts.Templates
{
    public class CoordinatorFirewallSettingsSection : FirewallSettingsSection
    {
        protected CoordinatorFirewallSettingsSection()
        { }

        public override NodeType NodeType => NodeType.Coordinator;
        public override TemplateSectionType SectionType => TemplateSectionType.FirewallSettings;
        protected override TemplateNodeType ApplicableNodeType => TemplateNodeType.Coordinator;
        protected override void CreateDefaultSettingsIfNone()
        {
            AddEmptyElementIfNone(SettingName);

            // AddEmptyElementIfNone creates the element with an empty Settings value only when the
            // section has no element. This length check then treats that empty text as missing, so
            // non-empty settings are never overwritten.
            if (SingleElement.GetProperty(SettingName).Length == 0)
            {
                var value = FirewallSettingsFactory.Create(
                    NodeType.Coordinator,
                    FirewallType.StaticNAT);
                SingleElement.SetProperty(SettingName, FirewallSettingsFactory.WriteToXml(value));
            }
        }
    }
}
