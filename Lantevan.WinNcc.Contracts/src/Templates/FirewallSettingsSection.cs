/*
 * Base for the firewall settings sections. The Settings getter first lets each subclass write its
 * defaults and then parses the stored XML through the factory. The setter saves the given value as
 * XML in the same property.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Contracts.Templates
{
    public abstract class FirewallSettingsSection : TemplateSection
    {
        protected const string SettingName = "Settings";

        public BaseFirewallSettings Settings
        {
            get
            {
                CreateDefaultSettingsIfNone();
                return FirewallSettingsFactory.CreateFromXml(SingleElement.GetProperty(SettingName));
            }
            set
            {
                // Only makes sure an element exists. Unlike the getter, it does not write
                // defaults, since the value is about to be replaced.
                AddEmptyElementIfNone(SettingName);
                SingleElement.SetProperty(SettingName, FirewallSettingsFactory.WriteToXml(value));
            }
        }

        public abstract NodeType NodeType { get; }
        protected abstract void CreateDefaultSettingsIfNone();
    }
}
