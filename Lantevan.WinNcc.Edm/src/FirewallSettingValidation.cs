/*
 * Routes firewall settings to the validator registered for their node type and firewall type. The
 * static constructor builds the registry once by reflection, creating one instance per validator
 * type. Validate looks up a key built from the settings and returns whatever that validator added,
 * or empty results when nothing matches or the settings are null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Edm
{
    public static class FirewallSettingValidation
    {
        private static readonly IDictionary<FirewallSettingsAttribute, IFirewallSettingsValidator> validators =
            new Dictionary<FirewallSettingsAttribute, IFirewallSettingsValidator>();

        static FirewallSettingValidation()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Only attributes placed directly on a type count (inherit false), so a subclass is
            // registered for its own pairs alone; if two types declared the same pair, the first
            // one scanned would keep it.
            foreach (var type in assembly.GetTypes().Where(type => type.IsDefined(typeof(FirewallSettingsAttribute), false)))
            {
                if (type.GetInterface(typeof(IFirewallSettingsValidator).Name) != null)
                {
                    var validator = Activator.CreateInstance(type) as IFirewallSettingsValidator;
                    foreach (var attribute in type.GetCustomAttributes(typeof(FirewallSettingsAttribute), false))
                    {
                        if (!validators.ContainsKey((FirewallSettingsAttribute) attribute))
                        {
                            validators.Add((FirewallSettingsAttribute) attribute, validator);
                        }
                    }
                }
            }
        }

        public static ValidationResults Validate(BaseFirewallSettings firewall, NetworkNode node, IEntityRepository repository)
        {
            var results = new ValidationResults();

            if (firewall != null)
            {
                // A fresh attribute instance finds the stored one because System.Attribute
                // compares field values in Equals and GetHashCode.
                var key = new FirewallSettingsAttribute(firewall.NodeType, firewall.FirewallType);
                if (validators.ContainsKey(key))
                {
                    validators[key].Validate(firewall, results, node, repository);
                }
            }

            return results;
        }
    }
}
