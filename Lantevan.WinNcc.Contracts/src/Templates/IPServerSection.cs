/*
 * Reuses the coordinator ID storage for an IP server section and limits it to workstation
 * templates only.
 */
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Templates
{
    public class IPServerSection : CoordinatorSection
    {
        protected IPServerSection()
        { }

        public override TemplateSectionType SectionType => TemplateSectionType.IPServer;
        protected override TemplateNodeType ApplicableNodeType => TemplateNodeType.Workstation;
    }
}
