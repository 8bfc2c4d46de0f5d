/*
 * Loads, as a single page, the network nodes the client service reports as exported for one
 * network id, optionally narrowed to those whose Name contains Filter, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Unity;

namespace Lantevan.WinNcc.UICommon.Collections
{
    public class GetExportedNetworkNodesLoader : DataLoader<NetworkNodeDto>
    {
        private readonly int secondNetworkId;

        public GetExportedNetworkNodesLoader(int secondNetworkId)
        {
            this.secondNetworkId = secondNetworkId;
        }

        /// <summary>
        /// Resolved from the container once per loader instance, during construction.
        /// </summary>
        readonly IClientService service = ModelsFactory.Container.Resolve<IClientService>();

        public override IEnumerable<NetworkNodeDto> GetObjects(int pageNumber, int pageSize)
        {
            if(pageNumber == 0)
            {
                // The service is called on each page-0 request; the filter below is applied lazily
                // when the result is enumerated.
                var result = service.GetExportedNodes(this.secondNetworkId);
                if (!string.IsNullOrWhiteSpace(this.Filter))
                {
                    return result.Where(n => n.Name.IndexOf(this.Filter, StringComparison.OrdinalIgnoreCase) != -1);   
                }

                return result;
            }
            return null;
        }
    }
}
