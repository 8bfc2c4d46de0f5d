/*
 * Hosts the tabbed properties editor for an existing DNS segment, with general properties, DNS
 * servers and DNS zones tabs that all share this view model's context. Before a save goes ahead,
 * it asks the service which network nodes and templates the change would affect. If there are any,
 * it shows a warning dialog listing them, and the user can either continue or cancel.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using ViewModel = Lantevan.WinNcc.UICommon.ViewModels.ViewModel;
using DialogService = Lantevan.WinNcc.UICommon.Dialogs.DialogService;
using System.Windows;
using Unity;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.DnsSegmentViewModels
{
    [ObjectOperationModel("DnsSegmentPropertiesTitle", ImageName = "imgDnsSegment", OperationType = OperationType.Edit, ObjectType = typeof(DnsSegmentDto))]
    public class DnsSegmentDetailsViewModel : TabbedViewModel
    {
        private const string PropertiesGroupName = "PropertiesGroupName";

        public DnsSegmentDetailsViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(Resources.ModelObjectCantBeNull);
            }
            InitCollections();
            InitChildrenViews();
        }

        public override bool CanSave()
        {
            // Both queries receive the context value cast to DnsSegmentDto. When neither returns
            // anything, the dialog is skipped and the save is allowed.
            var nodes = service.GetNetworkNodesAffectedByDnsSegmentChange(Context.Value as DnsSegmentDto);
            var templates = service.GetTemplatesAffectedByDnsSegmentChange(Context.Value as DnsSegmentDto);

            if (nodes.Any() || templates.Any())
            {
                var warningViewModel = new DnsSegmentChangeEffectWarningViewModel(nodes, templates);
                var dlgSevice = new DialogService();
                var dnsSegDetailsDlgVm = new DialogPageViewModel
                {
                    ContextView = warningViewModel,
                    Size = new Size(400, 300),
                };
                // Relabels the dialog's OK button as a continue action. The save proceeds only
                // when the dialog result is exactly true; any other result, including null from a
                // dialog closed without choosing, blocks it.
                dnsSegDetailsDlgVm.OkCommand.Name = Properties.Resources.continueUnderscorePure;
                return dlgSevice.ShowDialog(dnsSegDetailsDlgVm) == true;
            }
            return true;
        }

        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            if (Context == null)
                return;
            args.EventsData
                .OfType<CompositeAssociationEventData>()
                .Where(arg => arg.ObjectIdentifiers.Contains(DtoProxy.Id) && (arg.EntityType == DomainModel.DnsSegment))
                .ToArray();
        }

        protected override void OnReadOnlyChanged()
        {
        }

        protected override void RefreshChildQueries()
        {
        }

        private void InitChildrenViews()
        {
            // The general properties tab opens selected and in edit mode, so it is the first page
            // shown. All three tabs share one group name and receive the same context, so edits in
            // any tab change the same DTO.
            AddChildView(new DnsSegmentGeneralPropertiesViewModel(Context) { Name = Resources.MainProperties, Description = Resources.DnsSegmentCommonPropertiesSectionTitle, GroupName = PropertiesGroupName, IsInEditMode = true, IsSelected = true });
            AddChildView(new DnsServersInDnsSegmentTabViewModel(Context) { GroupName = PropertiesGroupName, ViewModelTemplate = "DnsServersInDnsSegmentTemplate", Name = Resources.DnsServers, Description = Description });
            AddChildView(new DnsZonesSectionViewModel(Context) { GroupName = PropertiesGroupName, Name = Resources.DnsZonesPropertiesSectionTitle, Description = Resources.DnsZonesPropertiesSectionTitle, IsInEditMode = true });

        }

        private void InitCollections()
        {
            RefreshChildQueries();
        }
    }
}
