/*
 * Keeps the DNS resolving mode for any node type, stored as text in the section's single element,
 * and maps an unset value to Unavailable.
 */
using System;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.Entities;

namespace Lantevan.WinNcc.Contracts.Templates
{
    public class DnsServersSection : TemplateSection
    {
        public static readonly string ResolvingPropertyName = "dns-resolving";

        public override TemplateSectionType SectionType => TemplateSectionType.DnsServers;
        protected override TemplateNodeType ApplicableNodeType => TemplateNodeType.Any;

        public DnsResolving Resolving
        {
            get
            {
                AddEmptyElementIfNone(ResolvingPropertyName);
                var value = SingleElement.GetProperty(ResolvingPropertyName);
                // The empty value left by AddEmptyElementIfNone on first access reads as
                // Unavailable. Other text goes through Enum.Parse, which is case-sensitive here
                // and throws on an unknown name.
                if (String.IsNullOrEmpty(value))
                    return DnsResolving.Unavailable;
                else
                    return (DnsResolving)Enum.Parse(typeof(DnsResolving), value);
            }
            set
            {
                AddEmptyElementIfNone(ResolvingPropertyName);
                // The mode is stored under its member name from ToString, which Enum.Parse reads
                // back.
                SingleElement.SetProperty(ResolvingPropertyName, value.ToString());
            }
        }
    }
}
