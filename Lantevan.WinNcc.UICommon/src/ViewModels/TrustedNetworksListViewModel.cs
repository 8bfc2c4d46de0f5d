/*
 * Lists every network except the own network, using a query filtered by Id not equal to the own
 * network's Id. The constructor sets that query before calling Refresh, so the first load already
 * excludes the own network. Incoming events take one of three branches. A deleted network marks
 * the list for resorting. Completion of any of four trusted-network operations flags a refresh and
 * notifies NeedsUserAttention. Every other event goes to the base handler.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;

#endregion

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class TrustedNetworksListViewModel : QueryCollectionViewModel<NetworkDto, QueryObject>
    {
        public TrustedNetworksListViewModel(BaseDto model)
            : base(model)
        {
            // The own network is read once here, so its Id stays fixed in the filter for the
            // lifetime of this view model.
            var ownNetwork = service.GetOwnNetwork();

            QueryOfDefaultDataLoader = new QueryObject(DomainModel.Network);
            // This filter must be in place before Refresh runs, or the first load would include
            // the own network.
            QueryOfDefaultDataLoader.Filters.AddProperty("Id", ownNetwork.Id, FilterOperator.NotEquals);

            Refresh(); 
            ViewModelTemplate = "CommandCollectionTemplate";
            Name = Resources.NetworksProperties;
            Icon = ResourceHelper.GetResource<ImageSource>("imgNetworkInformation");
            IsVisible = true;
            Actions = TrustedNetworkActions.Create(this);
            Commands = UICommandManager.TrustedNetworkCommands.ToList();
            ShowItemsContextMenu = true;
            HelpTopicIdentifier = "Partner_Networks_View.htm";
        }

        public List<ContextMenuViewModel> ContextMenuViewModels { get; set; }

        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            if (IsListChanged(args))
            {
                // The branches are exclusive. A batch that contains a network deletion never
                // reaches the completed-operation check or the base handler, even if it also holds
                // other events.
                NeedResort = true;
            }
            else if (args.EventsData.OfType<ProgressChangedEventData>().Any(arg => arg.WorkState == WorkState.WorkCompleted &&
                (arg.OperationType == LongRunningOperationType.TrustedNetworksConfigurationFileParsingOperation ||
                arg.OperationType == LongRunningOperationType.SaveNetworkAsOperation ||
                arg.OperationType == LongRunningOperationType.WriteTrustedNetworksOperation ||
                arg.OperationType == LongRunningOperationType.UpdateTrustedNetworksOperation)))
            {
                // Nothing is reloaded here. The handler only sets NeedsRefresh and announces that
                // user attention is needed.
                NeedsRefresh = true;
                Notify(() => NeedsUserAttention);
            }
            else
            {
                base.OnEventsOccured(sender, args);
            }
        }

        protected override void SetColumns(ColumnModelCollection columnCollection)
        {
            // Only the Name column gets a custom template. All other columns are left as they are.
            foreach (var column in columnCollection)
                if (column.Name.Equals(nameof(NetworkDto.Name)))
                    column.TemplateName = "TrustedNetworkNodeNameTemplate";
        }

        bool IsListChanged(VipNetEventArgs args)
        {
            // Only composite events of type Deleted on a Network count. Added or changed networks
            // fall through to the other branches.
            var isNetworkRemoved = args.EventsData.OfType<CompositeObjectEventData>().Any(
                arg => arg.EntityType == DomainModel.Network && arg.EventType == DomainEventType.Deleted);

            return isNetworkRemoved;
        }
    }
}
