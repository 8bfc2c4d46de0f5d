/*
 * Loads, as a single page, the coordinators the client service reports as linked with nodes in
 * another network for a given pair of network ids.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Unity;

namespace Lantevan.WinNcc.UICommon.Collections
{
    public class GetCoordinatorsLinkedWithNodesInOtherNetworkLoader : DataLoader<CoordinatorDto>
    {
        private readonly int firstNetworkId;
        private readonly int secondNetworkId;

        public GetCoordinatorsLinkedWithNodesInOtherNetworkLoader(int firstNetworkId, int secondNetworkId)
        {
            this.firstNetworkId = firstNetworkId;
            this.secondNetworkId = secondNetworkId;
        }

        /// <summary>
        /// The field initializer runs before the constructor body, so each loader resolves its own
        /// service from the container when created.
        /// </summary>
        readonly IClientService service = ModelsFactory.Container.Resolve<IClientService>();

        public override IEnumerable<CoordinatorDto> GetObjects(int pageNumber, int pageSize)
        {
            // Only page 0 calls the service, and Filter is not applied here; other page numbers
            // return null.
            if(pageNumber == 0)
            {
                return service.GetCoordinatorsLinkedWithNodesInOtherNetwork(this.firstNetworkId,
                                                                            this.secondNetworkId);
            }
            return null;
        }
    }
}
