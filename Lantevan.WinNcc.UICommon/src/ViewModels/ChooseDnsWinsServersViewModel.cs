/*
 * Picks DNS/WINS servers for a network, narrowing what the data loader fetches to a list of
 * network ids and pre-ticking servers whose ids the caller supplied. RefreshNetworksFilter builds
 * that id list from the own-network flag, the trusted-networks flag and SelectedNetworks, writes
 * it to DataLoader.NetworkIds and sets NeedsRefresh. The CollectionUpdated handler applies
 * SelectedDnsWinsServerIds to FilteredObjects only on its first run, so those ids must be assigned
 * before that first update.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Collections;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class ChooseDnsWinsServersViewModel : ChooseObjectsViewModel<DnsWinsServerDto, QueryObject>
    {
        private GetDnsWinsServersDataLoader dataLoader;
        private readonly int ownNetworkId;
        private bool initialSelectionHasSet;

        public ChooseDnsWinsServersViewModel(IModelContext<BaseDto> model, GetDnsWinsServersDataLoader dataLoader, int ownNetworkId)
            : base(model, typeof(DnsWinsServerViewModelForChoose))
        {
            GetHashStringDelegate = () => "EFE9043F-5A9B-4FCA-B6CE-BB9A72AD68DF";
            this.ownNetworkId = ownNetworkId;
            DataLoader = dataLoader;
            SelectedDnsWinsServerIds = new List<int>();
            CollectionUpdated += OnCollectionUpdated;
        }

        public GetDnsWinsServersDataLoader DataLoader
        {
            get { return dataLoader; }
            // Clears the registered loaders before adding the new one, so this loader ends up as
            // the only one registered.
            private set
            {
                RemoveAllDataLoaders();
                dataLoader = value;
                AddDataLoader(dataLoader);
            }
        }

        /// <summary>
        /// Readable only inside this class and used only by the first-load selection, so assigning
        /// it after the first collection update changes nothing.
        /// </summary>
        public List<int> SelectedDnsWinsServerIds { private get; set; }

        /// <summary>
        /// Both helpers run in turn; the second acts only when both filter flags are off, so at
        /// most one of them writes NetworkIds.
        /// </summary>
        public override void RefreshNetworksFilter()
        {
            RefreshAnyNetworkSelected();
            RefreshNoNetworkSelected();
            NeedsRefresh = true;
        }

        protected override DtoObjectViewModel CreateViewModelForObject(DnsWinsServerDto model)
        {
            return new DnsWinsServerViewModelForChoose(ContextFactory.GetContextForDto(model));
        }

        private void OnCollectionUpdated(object sender, CollectionUpdatedEventArgs collectionUpdatedEventArgs)
        {
            SelectItemsAtFirstLoad();
        }

        private void RefreshAnyNetworkSelected()
        {
            var networkIds = new List<int>();
            if (UseOwnNetworkFilter)
            {
                networkIds.Add(ownNetworkId);
            }

            // With UseOwnNetworkFilter and UseTrustedNetworksFilter both on, own id 3 and selected
            // networks [5, 7], the list becomes [3, 5, 7].
            if (UseTrustedNetworksFilter && SelectedNetworksCount > 0)
            {
                networkIds.AddRange(SelectedNetworks);
            }

            // An empty list leaves the previous NetworkIds in place rather than clearing the
            // filter.
            if (networkIds.Any())
            {
                DataLoader.NetworkIds = networkIds;
            }
        }

        private void RefreshNoNetworkSelected()
        {
            // With no filter flag on, the own network is still included, and selected networks are
            // added whether or not the trusted filter is enabled.
            if (!UseOwnNetworkFilter && !UseTrustedNetworksFilter)
            {
                var networkIds = new List<int> {ownNetworkId};
                if (SelectedNetworksCount > 0)
                {
                    networkIds.AddRange(SelectedNetworks);
                }
                DataLoader.NetworkIds = networkIds;
            }
        }

        private void SelectItemsAtFirstLoad()
        {
            // Guards against later reloads overwriting the ticks the user has changed since.
            if (initialSelectionHasSet)
            {
                return;
            }

            foreach (var objectViewModel in FilteredObjects)
            {
                // Sets IsSelected to false as well as true, so items that are not in the id list
                // end up unticked.
                objectViewModel.IsSelected = SelectedDnsWinsServerIds.Contains(objectViewModel.DtoProxy.Id);
            }

            initialSelectionHasSet = true;
        }
    }
}
