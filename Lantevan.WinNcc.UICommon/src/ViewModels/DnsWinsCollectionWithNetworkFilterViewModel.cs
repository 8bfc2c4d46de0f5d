/*
 * Adds a network filter to the DNS/WINS row list: the own network plus a set of trusted networks,
 * each toggled by a flag. NetworkFilterChanged is raised whenever the flags or the trusted
 * selection change. The constructor takes the non-own networks as the initial trusted selection
 * and hands that list to SelectTrustedNetworksCommand, whose callback refreshes the count text and
 * raises the event. Subscribers then call GetSelectedNetworks for the network ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class DnsWinsCollectionWithNetworkFilterViewModel : DnsWinsCollectionViewModel, INetworkFilterViewModel
    {
        private readonly int ownNetworkId;
        /// <summary>
        /// Shared by reference with SelectTrustedNetworksCommand, so any change the command makes
        /// to it is what GetSelectedNetworks and SelectedNetworksCount read. It stays null when the
        /// BaseDto constructor is used.
        /// </summary>
        private readonly List<int> selectedNetworks;
        private bool isNetworkSelectionEnabled;
        private List<int> networks;

        /// <summary>
        /// Используется для фильтрации данных по собственной сети.
        /// </summary>
        private bool useOwnNetworkFilter = true;

        /// <summary>
        /// Используется для фильтрации данных по доверенным сетям.
        /// </summary>
        private bool useTrustedNetworksFilter = true;

        public DnsWinsCollectionWithNetworkFilterViewModel(IModelContext<BaseDto> model, Type collectionInListViewModelType = null)
            : base(model, collectionInListViewModelType)
        {
            IsNetworkSelectionEnabled = true;
            ownNetworkId = service.GetOwnNetwork().Id;
            selectedNetworks = Networks.Where(item => item != ownNetworkId).ToList();
            if (selectedNetworks.Count == 0)
            {
                // With no networks besides the own one there is nothing to pick, so selection is
                // turned off and GetSelectedNetworks returns only the own network.
                IsNetworkSelectionEnabled = false;
            }
            SelectTrustedNetworksCommand = new SelectTrustedNetworksCommand(selectedNetworks, OnSelectedTrustedNetworksChanged);
            CanUserSortColumns = false;
        }

        /// <summary>
        /// Sets none of the network fields, so selection stays disabled and the count reads zero.
        /// </summary>
        public DnsWinsCollectionWithNetworkFilterViewModel(BaseDto model)
            : base(model)
        {
        }

        public event EventHandler<EventArgs> NetworkFilterChanged;
        public bool CanUserSortColumns { get; set; }

        public string DisplaySelectedNetworksCount
        {
            get
            {
                // Selected count against all networks other than the own one, e.g. 2 and 5 when
                // two of five trusted networks are picked.
                return string.Format(Resources.NumberOfNumber, SelectedNetworksCount, Networks.Count());
            }
        }

        public bool IsNetworkSelectionEnabled
        {
            // A read-only view always reports selection as disabled, whatever was set.
            get { return isNetworkSelectionEnabled && !ReadOnly; }
            set
            {
                isNetworkSelectionEnabled = value;
                Notify("IsNetworkSelectionEnabled");
            }
        }

        public IEnumerable<int> Networks
        {
            get
            {
                // Loaded on first read and cached, so later reads do not query the service again.
                if (networks == null)
                {
                    InitNetworks();
                }
                return networks;
            }
        }

        public int SelectedNetworksCount
        {
            get { return selectedNetworks == null ? 0 : selectedNetworks.Count; }
        }

        public ICommand SelectTrustedNetworksCommand { get; set; }

        public bool UseOwnNetworkFilter
        {
            get
            {
                return useOwnNetworkFilter;
            }
            set
            {
                useOwnNetworkFilter = value;
                Notify("UseOwnNetworkFilter");
                RaiseFilterChanged();
            }
        }

        public bool UseTrustedNetworksFilter
        {
            get
            {
                return useTrustedNetworksFilter;
            }
            set
            {
                useTrustedNetworksFilter = value;
                Notify("UseTrustedNetworksFilter");
                RaiseFilterChanged();
            }
        }

        public int GetOwnNetwork()
        {
            return ownNetworkId;
        }

        public int[] GetSelectedNetworks()
        {
            var networksIds = new List<int>();
            if (!IsNetworkSelectionEnabled)
            {
                networksIds.Add(ownNetworkId);
            }
            else
            {
                // Both filters off is treated like both on. Example with own 1 and selected [4,
                // 7]: both off gives [1, 4, 7], only own gives [1], and only trusted gives [4, 7].
                if (UseOwnNetworkFilter == false && UseTrustedNetworksFilter == false)
                {
                    networksIds.Add(ownNetworkId);
                    networksIds.AddRange(selectedNetworks);
                }
                else
                {
                    if (UseOwnNetworkFilter)
                    {
                        networksIds.Add(ownNetworkId);
                    }
                    if (UseTrustedNetworksFilter)
                    {
                        networksIds.AddRange(selectedNetworks);
                    }
                }
            }
            return networksIds.ToArray();
        }

        public void RefreshView()
        {
            Notify(() => DisplaySelectedNetworksCount);
        }

        private void InitNetworks()
        {
            // Fetches the own network itself, so it does not depend on ownNetworkId being set yet.
            // The query excludes that network by Id, skips deep loading and keeps only the ids.
            var own = service.GetOwnNetwork();
            var query = new QueryObject(DomainModel.Network, false, false);
            query.Filters.AddProperty("Id", own.Id, FilterOperator.NotEquals);
            query.IsDeepLoad = false;
            networks = service.GetEntityObjectsByQuery(query).Select(item => item.Id).ToList();
        }

        private void OnSelectedTrustedNetworksChanged()
        {
            RefreshView();
            RaiseFilterChanged();
        }

        private void RaiseFilterChanged()
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot cause a null invocation.
            var handler = NetworkFilterChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
    }
}
