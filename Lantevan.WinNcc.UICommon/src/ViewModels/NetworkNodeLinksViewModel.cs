/*
 * Presents one link between two network nodes as a grid row, reading most values from the link
 * proxy and from a lazily fetched context of the linked node's network. The TechnicalLinkReasons
 * flags drive the boolean properties and the readable status text, which GetLinkStatuses builds in
 * a fixed order and the string properties then filter and join. GetLinkedObjectId picks the far
 * end of the link relative to the current node context, and events for that node refresh NodeName.
 * ShowNetworkGroupsCommand opens a modal-style dialog listing the network groups that join the two
 * nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.ModelContracts.Enumerations;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.Journals;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// The attribute ties this view model to the NetworkNodesLink domain model type.
    /// </summary>
    [DefaultViewForType(ModelType = DomainModel.NetworkNodesLink)]
    public class NetworkNodeLinksViewModel : BaseLinkViewModel
    {
        /// <summary>
        /// Resolved from the shared Unity container when the instance is created; only
        /// ShowNetworkGroups uses it.
        /// </summary>
        private readonly IDialogService dialogService = ModelsFactory.Container.Resolve<IDialogService>();
        /// <summary>
        /// Cache behind the Network property, filled on its first successful read.
        /// </summary>
        private DtoContext network;

        public DelegateCommand ShowNetworkGroupsCommand { get; private set; }

        public NetworkNodeLinksViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            // The command passes its parameter straight to ShowNetworkGroups, which casts it to
            // int, so the binding must supply a boxed network group id.
            ShowNetworkGroupsCommand = new DelegateCommand
                {
                    ExecuteDelegate = ShowNetworkGroups
                };
        }

        /// <summary>
        /// Wraps a bare DTO in a context and chains to the main constructor so the command is still
        /// created.
        /// </summary>
        public NetworkNodeLinksViewModel(BaseDto model)
            : this(ContextFactory.GetContextForDto(model))
        {
        }

        public bool HasNetworkGroupTechnicalReason
        {
            // Set when the link exists because both nodes share a network group;
            // LinkStatusesFullString uses it to add the plural group prefix.
            get { return TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.NetworkGroup); }
        }

        [Column("Description", DisplayIndex = 6, TemplateName = "DescriptionTemplate")]
        public override string Description
        {
            get { return Proxy.LinkedNetworkNodeDescription; }
        }

        public override bool HasTechnicalReason
        {
            // Any flag at all counts, so None is the only value that gives false.
            get { return TechnicalLinkReasons != TechnicalLinkReasons.None; }
        }

        [Column("Identifier", DisplayIndex = 2, IsVisible = true)]
        public string InnerNetworkId
        {
            get
            {
                // Both numbers are written as four uppercase hex digits, so network number 26 with
                // inner id 10 gives "001A 000A"; without a network context, a null inner id is
                // shown as "0000".
                const string format = "{0:X4} {1:X4}";
                return Network != null
                           ? string.Format(format, Network.Proxy.Number, Proxy.LinkedInnerNetworkIdentifier)
                           : Proxy.LinkedInnerNetworkIdentifier.GetValueOrDefault().ToString("X4");
            }
        }

        public bool IsGateway
        {
            get { return TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.NetworkGateway); }
        }

        public bool LinkHasMoreThanOneStatus
        {
            // Counts the raw iterator, enumerating GetLinkStatuses again on every read.
            get { return GetLinkStatuses().Count() > 1; }
        }

        public string LinkStatusesFullString
        {
            get
            {
                if (HasNetworkGroupTechnicalReason)
                    return Resources.LinkThroughNetworkGroups + LinkStatusesString;
                return LinkStatusesString;
            }
        }

        public string LinkStatusesString
        {
            get
            {
                // The singular network-group status is removed here because the full string puts
                // the plural group prefix in front instead; Except also keeps only one copy of a
                // repeated status, such as when both coordinator flags are set.
                string statuses = string.Join("; ",
                                              GetLinkStatuses().Except(new[] { Resources.LinkThroughNetworkGroup }));
                return statuses;
            }
        }

        public DtoContext Network
        {
            get
            {
                // The context is fetched once and reused; if GetContext returns null, the next
                // read asks again.
                if (network == null)
                    network = ContextFactory.GetContext(Proxy.LinkedNetworkId, DomainModel.Network);
                return network;
            }
        }

        [Column("Network", DisplayIndex = 3, IsVisible = false)]
        public string NetworkName
        {
            get { return Network.Proxy.Name; }
        }

        [Column("NetworkNumber2", DisplayIndex = 3, IsVisible = true, ShowInContextMenu = true, CanChangeVisibility = true)]
        public int NetworkNumber
        {
            get { return Network.Proxy.Number; }
        }

        [Column("name", CanFilter = true, CanChangeVisibility = false, SortDirection = ColumnSortDirection.Ascending)]
        public string NodeName
        {
            get { return Proxy.LinkedNetworkNodeName; }
        }

        [Column("NetworkNodeType", IsVisible = false, DisplayIndex = 0, CanChangeVisibility = false, CanFilter = false,
            TemplateName = "DtoTypeTemplate")]
        public NetworkNodeType NodeType
        {
            get { return Proxy.LinkedNodeType; }
        }

        public override bool IsOwnNetworkLink
        {
            // A link counts as internal when both endpoints report the same network id.
            get { return Proxy.NetworkId == Proxy.LinkedNetworkId; }
        }

        public bool RegisteredInNcc
        {
            get
            {
                // Реализовано только при получении связей сетевого узла (не для журнала связей)
                if (Context.Value == null)
                    return false;

                // True when the linked node is the NCC that the linked network's context names.
                return Proxy.LinkedNetworkNodeId == Network.Proxy.NccId;
            }
        }

        /// <summary>
        /// Дата и время изменения статуса связи
        /// </summary>
        [Column("DateOfChangeStatus", CanChangeVisibility = true, DateTimeFormatRequired = true)]
        public DateTime UpdateDateTime
        {
            get { return Proxy.UpdateDateTime; }
        }

        /// <summary>
        /// The property shares the enum's name; C# resolves TechnicalLinkReasons.NetworkGroup to
        /// the enum member while a bare TechnicalLinkReasons reads this property.
        /// </summary>
        private TechnicalLinkReasons TechnicalLinkReasons
        {
            get { return Proxy.TechnicalLinkReasons; }
        }

        #region Методы

        public override string ToString()
        {
            return NodeName;
        }

        protected override int GetLinkedObjectId()
        {
            // A zero ContextId means there is no owning node to measure from, so no linked object
            // is reported.
            if (ContextId == 0)
                return 0;

            // Returns whichever endpoint is not the context node: with ContextId 5, NetworkNodeId
            // 5 and LinkedNetworkNodeId 9 the result is 9, and with NetworkNodeId 7 it is 7.
            var otherEndNodeId = Proxy.NetworkNodeId != ContextId
                            ? Proxy.NetworkNodeId
                            : Proxy.LinkedNetworkNodeId;

            return otherEndNodeId;
        }

        protected override void ProcessAdditionalActions(IEnumerable<BaseEventData> eventsData)
        {
            // An event on the far-end node may have renamed it, so the bound NodeName is re-read.
            if (HasObjectEvent(DomainModel.NetworkNode, new[] { LinkedObjectId }, eventsData)
                || HasObjectEvent(DomainModel.NetworkNode, new[] { LinkedObjectId }, eventsData))
            {
                Notify(() => NodeName);
            }
        }

        private IEnumerable<string> GetLinkStatuses()
        {
            // The yield order sets the display order; the group status comes first and is later
            // removed by LinkStatusesString.
            if (TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.NetworkGroup))
                yield return Resources.LinkThroughNetworkGroup;

            if (TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.NccToNode))
                yield return Resources.LinkBetweenNccAndNode;
            if (TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.ClientToCoordinator))
                yield return Resources.LinkBetweenNodeAndCoordinator;
            if (TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.EndpointToCoordinator))
                yield return Resources.LinkBetweenNodeAndCoordinator;
            if (TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.InterserverChannel))
                yield return Resources.InterserverChannel;
            if (TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.NccToNcc))
                yield return Resources.LinkBetweenNccs;
            if (TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.NetworkGateway))
                yield return Resources.LinkThroughGatewayCoordinator;
            if (TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.IpServerToClient))
                yield return Resources.LinkThroughNodeAndIPServer;
            if (TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.IpServerToEndpoint))
                yield return Resources.LinkThroughNodeAndIPServer;
            if (TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.FirewallSettings))
                yield return Resources.LinkBetweenFirewall;
            if (TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.DnsServer))
                yield return Resources.LinkBetweenNodeAndDnsServer;
            if (TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.WinsServer))
                yield return Resources.LinkBetweenNodeAndWinsServer;

            // Status text from the base link comes after all technical reasons and is skipped when
            // empty.
            string linkStatusText = LinkStatusText;
            if (linkStatusText != string.Empty)
                yield return linkStatusText;

            // Fallback so that a link with neither technical reasons nor status text still shows
            // one status.
            if (TechnicalLinkReasons == TechnicalLinkReasons.None && linkStatusText == string.Empty)
                yield return Resources.LinkWithOwnNetworkNode;
        }

        private void ShowNetworkGroups(object parameter)
        {
            // Throws if the command parameter is not a boxed int.
            var networkGroupId = (int)parameter;
            var context = new CollectionViewModel<NetworkGroupDto>(ContextFactory.GetCopyContext())
            {
                Name = Resources.NetworkGroupsWhichLinkNodes,
                GetHashStringDelegate = () => "677A1A04-2BBF-444E-932F-DF957FB8DCAF",
                IsSearchPanelEnabled = false,
                IsSelectionEnabled = false,
                SetColumnsDelegate = columns =>
                {
                    // Adjusts the network group grid for this dialog: a custom template for names,
                    // network name hidden, inner id and description shown.
                    foreach (var column in columns)
                        if (column.Name == "ObjectName")
                            column.TemplateName = "NetworkGroupNameTemplate";
                        else if (column.Name == "NetworkName")
                            column.IsVisible = false;
                        else if (column.Name == "InnerNetworkId")
                            column.IsVisible = true;
                        else if (column.Name == "ObjectDescription")
                            column.IsVisible = true;
                }
            };
            // The loader gets both the current node context id and the chosen group id to pick
            // which groups to list.
            context.AddDataLoader(new NetworkGroupsDataLoader(ContextId, networkGroupId));

            var dialogModel = new DialogPageViewModel { ContextView = context };
            // Only a close button remains, because the list is view-only and has selection
            // disabled.
            dialogModel.OkCommand.IsVisible = false;
            dialogModel.CancelCommand.Name = Resources.close;
            dialogModel.DialogTitle = Resources.NetworkGroupsWhichLinkNodes;

            // The dialog comes from the service resolved at construction and is shown with the
            // same model that configured it.
            IDialog dialog = dialogService.CreateDialog(dialogModel);
            dialog.ShowDialog(dialogModel);
        }

        #endregion
    }
}
