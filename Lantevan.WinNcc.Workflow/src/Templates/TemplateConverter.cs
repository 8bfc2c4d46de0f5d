/*
 * Builds a template's operation list. GetTemplateToOperationsConverters makes one section
 * converter per template section, sorted by section type. Convert runs every converter over the
 * same node set and packs the joined operations into one container. Operations come converter by
 * converter, and node by node within each converter.
 */
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Edm;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Workflow.Templates
{
    public sealed class TemplateConverter
    {
        private readonly IEntityRepository _repository;

        public TemplateConverter(IEntityRepository repository)
        {
            _repository = repository;
        }

        public IOperationContainer Convert(IEnumerable<TemplateSectionConverter> converters, IEnumerable<NetworkNode> networkNodes)
        {
            // ToArray forces the converters' lazy iterators here, so repository reads and section
            // casts happen inside Convert. With no converters or no nodes, the container holds an
            // empty array.
            var result = converters.SelectMany(x => x.GetOperations(networkNodes)).ToArray();
            return new OperationContainerBase(result);
        }

        public TemplateSectionConverter[] GetTemplateToOperationsConverters(TemplateContainer template)
        {
            // OrderBy is stable, so sections of the same type keep their template order. Each of
            // them gets its own converter.
            return template.GetTemplate().Sections
                .OrderBy(x => x.SectionType)
                .Select(x => GetSectionConverter(x, template))
                .ToArray();
        }

        private TemplateSectionConverter GetSectionConverter(TemplateSection section, TemplateContainer template)
        {
            switch (section.SectionType)
            {
                case TemplateSectionType.Name:
                    return new NameTemplateSectionConverter(section, _repository);
                case TemplateSectionType.Coordinator:
                    return new CoordinatorTemplateSectionConverter(section, _repository);
                case TemplateSectionType.IPServer:
                    return new IpServerTemplateSectionConverter(section, _repository);
                case TemplateSectionType.TunnelIPRange:
                    return new TunnelIpRangeTemplateSectionConverter(section, _repository);
                case TemplateSectionType.Roles:
                    return new RolesTemplateSectionConverter(section, _repository);
                case TemplateSectionType.FirewallSettings:
                case TemplateSectionType.EndpointFirewallSettings:
                    return new FirewallSettingsTemplateSectionConverter(section, _repository);
                case TemplateSectionType.DnsServers:
                    // Only the DNS and WINS converters also receive the whole template container.
                    return new DnsServersTemplateSectionConverter(section, template ,_repository);
                case TemplateSectionType.WinsServers:
                    return new WinsServersTemplateSectionConverter(section, template, _repository);
                default:
                    // A single section type with no case here makes the whole converter list fail
                    // with an ArgumentException that has no message.
                    throw new System.ArgumentException();
            }
        }
    }
}
