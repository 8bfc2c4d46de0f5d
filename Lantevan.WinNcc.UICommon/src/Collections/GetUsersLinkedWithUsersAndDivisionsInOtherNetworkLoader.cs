/*
 * Loads, as a single page, the users the client service reports as exported for one network id,
 * optionally narrowed to those whose Name contains Filter, ignoring case.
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
    public class GetUsersLinkedWithUsersAndDivisionsInOtherNetworkLoader : DataLoader<UserDto>
    {
        private readonly int secondNetworkId;

        public GetUsersLinkedWithUsersAndDivisionsInOtherNetworkLoader(int secondNetworkId)
        {
            this.secondNetworkId = secondNetworkId;
        }

        /// <summary>
        /// Resolved from the container once per loader instance, during construction.
        /// </summary>
        readonly IClientService service = ModelsFactory.Container.Resolve<IClientService>();

        public override IEnumerable<UserDto> GetObjects(int pageNumber, int pageSize)
        {
            if(pageNumber == 0)
            {
               var result = service.GetExportedUsers(this.secondNetworkId);
                // The filter is applied lazily to the service result and reads Filter when
                // enumerated.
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
