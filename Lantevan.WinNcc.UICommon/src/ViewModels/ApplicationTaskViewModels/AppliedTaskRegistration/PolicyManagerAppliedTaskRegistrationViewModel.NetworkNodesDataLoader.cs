/*
 * Supplies the candidate network nodes offered by the add dialog of the policy manager
 * registration. BeforeLoad builds a list of ids from the server's eligible nodes, narrows it by
 * the name filter, removes the ids already managed and adds the ids held in NetworkNodesBuffer.
 * GetObjects then pages through that list and fetches each page with an Id query.
 * NetworkNodesBuffer must be set before GetNodes or BeforeLoad runs, and BeforeLoad must run
 * before GetObjects.
 */
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Collections;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    public class PolicyManagerNetworkNodesDataLoader : DataLoader<NetworkNodeDto>
    {
        private readonly IClientService clientService;

        private readonly IEnumerable<NetworkNodeDto> nodes;

        private IEnumerable<int> availableNodes;

        public PolicyManagerNetworkNodesDataLoader(IClientService clientService, IEnumerable<NetworkNodeDto> nodes)
        {
            this.clientService = clientService;
            this.nodes = nodes;
        }

        public IList<NetworkNodeDto> NetworkNodesBuffer { get; set; }

        private IEnumerable<int> AvailableNodes
        {
            get
            {
                // Fetched from the service on first use and kept as an array, so later filter
                // changes reuse it without another call.
                return availableNodes ?? (availableNodes = clientService.GetNetworkNodesForPolicyManagerManagedNetworkNodesList().ToArray());
            }
        }

        private List<int> ObjectIdentifiers { get; set; }

        public override void BeforeLoad()
        {
            ObjectIdentifiers = GetNodes();
        }

        public List<int> GetNodes()
        {
            // Buffer ids are added after the name filter, so they appear even when the filter or
            // the server list leaves them out; Union also drops duplicates. For example, available
            // {1,2,3}, managed {2} and buffer {3,5} give {1,3,5}.
            return FilterByName(AvailableNodes, Filter).Except(nodes.Select(x => x.Id)).Union(NetworkNodesBuffer.Select(x => x.Id))
                .ToList();
        }

        public override IEnumerable<NetworkNodeDto> GetObjects(int pageNumber,
            int pageSize)
        {
            // For example, page 2 with a page size of 50 and 100 ids gives 100 >= 100, so no query
            // is sent.
            if ((pageNumber * pageSize) >= ObjectIdentifiers.Count) //for not duplicate request when grid scrolling reaches min/max point
            {
                return Enumerable.Empty<NetworkNodeDto>();
            }

            var queryObject = new QueryObject(DomainModel.NetworkNode, false);
            var queryIds = ObjectIdentifiers.Skip(pageNumber * pageSize).Take(pageSize).ToList();
            queryObject.Filters.AddProperty("Id", queryIds,
                FilterOperator.In);
            queryObject.IsDeepLoad = false;

            return clientService.GetEntityObjectsByQuery(queryObject).Cast<NetworkNodeDto>().ToArray();
        }

        private List<int> FilterByName(IEnumerable<int> idsOfNodes, string filter)
        {
            if (!string.IsNullOrEmpty(filter))
            {
                return clientService.FilterNetworkNodesByName(idsOfNodes, filter).ToList();
            }

            return idsOfNodes.ToList();
        }
    }
}
