/*
 * Holds DNS/WINS server rows as one ordered, filtered list in which a grouping coordinator row is
 * followed by its address rows, and answers questions about those groups for the view. Index
 * helpers read FilteredObjects directly, grouping queries go through DnsWinsServers, and both
 * depend on that order. The list is cleared before each update; selection is single-row and is
 * restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class DnsWinsCollectionViewModel : CollectionViewModel<DnsWinsServerDto>
    {
        public DnsWinsCollectionViewModel(IModelContext<BaseDto> model, Type collectionInListViewModelType = null)
            : base(model, collectionInListViewModelType)
        {
            Initialize();
        }

        public DnsWinsCollectionViewModel(BaseDto model)
            : base(model)
        {
            Initialize();
        }

        public IEnumerable<DnsWinsServerViewModel> DnsWinsServers
        {
            get { return FilteredObjects.OfType<DnsWinsServerViewModel>(); }
        }

        public int GetAddressCountOfGroupingCoordinator(DnsWinsServerViewModel groupingCoordinator)
        {
            // Matches address rows to the coordinator by NetworkNodeId, not by position in the
            // list.
            return DnsWinsServers.Count(x => x.IsAddress && x.DnsWinsServerDto.NetworkNodeId == groupingCoordinator.DnsWinsServerDto.NetworkNodeId);
        }

        /// <summary>
        /// Index must be valid, or the list indexer throws. Example: rows [coordinator A, addr1,
        /// addr2, coordinator B]; index 0 yields addr1 and addr2 and stops at B, while index 1
        /// yields nothing because addr1 is itself an address element.
        /// </summary>
        public IEnumerable<DnsWinsServerViewModel> GetChildAddresses(int index)
        {
            var server = DnsWinsServers.ToList();
            if (server[index].IsAddressElement())
            {
                return Enumerable.Empty<DnsWinsServerViewModel>();
            }
            var childAddresses = new List<DnsWinsServerViewModel>();
            var offset = 1;
            var currentItem = GetItemByIndex(index + offset);
            while (currentItem != null)
            {
                if (currentItem.IsAddressElement() == false)
                {
                    break;
                }
                childAddresses.Add(currentItem);
                offset++;
                currentItem = GetItemByIndex(index + offset);
            }
            return childAddresses.ToList();
        }

        public IEnumerable<DnsWinsServerDto> GetDnsWinsServerDtos()
        {
            return DnsWinsServers.Where(x => x.IsGroupingCoordinator == false).Select(x => x.DnsWinsServerDto);
        }

        public DnsWinsServerViewModel GetGroupingCoordinator(DnsWinsServerViewModel server)
        {
            return GetGroupingCoordinator(server.DnsWinsServerDto);
        }

        public DnsWinsServerViewModel GetGroupingCoordinator(DnsWinsServerDto server)
        {
            // SingleOrDefault gives null when no coordinator has this NetworkNodeId and throws if
            // more than one does.
            return DnsWinsServers.SingleOrDefault(x => x.IsGroupingCoordinator && x.DnsWinsServerDto.NetworkNodeId == server.NetworkNodeId);
        }

        public DnsWinsServerViewModel GetItemByIndex(int index)
        {
            return index > FilteredObjects.Count - 1 || index < 0
                ? null
                : (DnsWinsServerViewModel)FilteredObjects[index];
        }

        /// <summary>
        /// Возвращает всех адресов относящихся к данному группирующему координатору.
        /// </summary>
        public IEnumerable<DnsWinsServerViewModel> GetServersOfGroupingCoordinator(DnsWinsServerViewModel groupingCoordinator)
        {
            // If the coordinator row, found by reference, is absent, everything is skipped and the
            // result is empty.
            return DnsWinsServers
                .SkipWhile(x => x != groupingCoordinator)
                .Skip(1)
                .TakeWhile(x => x.IsAddress);
        }

        public bool IsSelectedItemBoundaryAddressElementInGroup(DnsWinsServerViewModel neighbourItem)
        {
            // True when the selected row is an address and the neighbour is not, meaning the
            // selection sits at the edge of its group on that side; this requires a selected item.
            return ((DnsWinsServerViewModel)SelectedItem).IsAddressElement() && !neighbourItem.IsAddressElement();
        }

        public bool IsSelectedItemLastGroupingElement()
        {
            var server = (DnsWinsServerViewModel)SelectedItem;
            int index = FilteredObjects.IndexOf(server);
            var childAddresses = GetChildAddresses(index);
            // Holds only for a coordinator with at least one address whose last address is the
            // final row. For example, with [A, a1, B, b1], selecting B gives true and selecting A
            // gives false.
            return !server.IsAddressElement() &&
                   childAddresses.Any() &&
                   FilteredObjects.IndexOf(childAddresses.Last()) == FilteredObjects.Count - 1;
        }

        protected override void BeforeUpdate()
        {
            ClearAllItems();
        }

        private void ClearAllItems()
        {
            FilteredObjects.Clear();
        }

        private void Initialize()
        {
            SelectionMode = DataGridSelectionMode.Single;
            RestoreSelectionAfterUpdate = true;
        }
    }
}
