/*
 * Loads, as a single page, the workstations the client service reports as linked with nodes in
 * another network for a pair of network ids; Filter is not applied.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Unity;

namespace Lantevan.WinNcc.UICommon.Collections
{
    public class GetWorkstationsLinkedWithNodesInOtherNetworkLoader : DataLoader<WorkstationDto>
    {
        private readonly int firstNetworkId;
        private readonly int secondNetworkId;

        public GetWorkstationsLinkedWithNodesInOtherNetworkLoader(int firstNetworkId, int secondNetworkId)
        {
            this.firstNetworkId = firstNetworkId;
            this.secondNetworkId = secondNetworkId;
        }

        /// <summary>
        /// Resolved from the container once per loader instance, during construction.
        /// </summary>
        readonly IClientService service = ModelsFactory.Container.Resolve<IClientService>();

        public override IEnumerable<WorkstationDto> GetObjects(int pageNumber, int pageSize)
        {
            // Page 0 returns the service result and pageSize is ignored; other page numbers return
            // null.
            if(pageNumber == 0)
            {
                return service.GetWorkstationsLinkedWithNodesInOtherNetwork(this.firstNetworkId, this.secondNetworkId);
            }
            return null;
        }
    }
}
