/*
 * Builds the content of a warning dialog listing what a DNS segment change would affect. The
 * affected network nodes and templates are grouped into up to three titled sections: coordinators,
 * clients and templates. Each section holds one list item per object, carrying its domain type and
 * name. Sections are filled once, in the constructor. Empty groups are left out, so the list holds
 * zero to three sections in a fixed order.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class DnsSegmentChangeEffectWarningViewModel : ViewModel
    {
        public DnsSegmentChangeEffectWarningViewModel(IEnumerable<NetworkNodeDto> nodes, IEnumerable<NamedDto> templates)
        {
            ViewModelTemplate = "DnsSegmentChangeEffectWarningTemplate";
            InitSections(nodes, templates);
        }

        public List<DnsSegmentChangingItemSectionViewModel> Sections { get; set; }

        public string Text { get { return Resources.dnsSegmentChangeEffectWarning; } }

        private void InitSections(IEnumerable<NetworkNodeDto> nodes, IEnumerable<NamedDto> templates)
        {
            Sections = new List<DnsSegmentChangingItemSectionViewModel>();

            // Workstations go to the clients section, while coordinators and generic network nodes
            // share the coordinators section. A node of any other domain type appears in neither.
            var clients = nodes.Where(x => (x.DomainType == DomainModel.Workstation)).ToList();
            var coordinators = nodes.Where(x => x.DomainType == DomainModel.Coordinator || x.DomainType == DomainModel.NetworkNode).ToList();

            // The order of these Add calls fixes the display order: coordinators, then clients,
            // then templates. A group with no members adds no section at all.
            if(coordinators.Any())
                Sections.Add(new DnsSegmentChangingItemSectionViewModel(Resources.Coordinators2,
                                                                        coordinators.Select(
                                                                            x =>
                                                                            new DnsSegmentChangingItemInListViewModel(x.DomainType, x.Name))));
            if(clients.Any())
                Sections.Add(new DnsSegmentChangingItemSectionViewModel(Resources.Clients2,
                                                                        clients.Select(
                                                                            x =>
                                                                            new DnsSegmentChangingItemInListViewModel(x.DomainType, x.Name))));
            // Templates are not filtered by type; each one becomes an item carrying its own
            // DomainType.
            if (templates.Any())
                Sections.Add(new DnsSegmentChangingItemSectionViewModel(Resources.Templates2,
                                                                        templates.Select(
                                                                            x =>
                                                                            new DnsSegmentChangingItemInListViewModel(x.DomainType, x.Name))));
        }
    }
}
