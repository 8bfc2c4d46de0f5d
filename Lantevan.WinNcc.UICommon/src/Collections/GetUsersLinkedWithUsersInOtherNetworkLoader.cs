/*
 * Loads, as a single page, the user-to-user links the client service returns for one user id and a
 * network id; Filter is not applied.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Unity;

namespace Lantevan.WinNcc.UICommon.Collections
{
    public class GetUsersLinkedWithUsersInOtherNetworkLoader : DataLoader<UserUserLinkDto>
    {
        private readonly int userId;
        private readonly int trustedNetworkId;

        public GetUsersLinkedWithUsersInOtherNetworkLoader(int userId, int trustedNetworkId)
        {
            this.userId = userId;
            this.trustedNetworkId = trustedNetworkId;
        }

        /// <summary>
        /// Resolved from the container once per loader instance, during construction.
        /// </summary>
        readonly IClientService service = ModelsFactory.Container.Resolve<IClientService>();

        public override IEnumerable<UserUserLinkDto> GetObjects(int pageNumber, int pageSize)
        {
            // Page 0 returns the service result and pageSize is ignored; other page numbers return
            // null.
            if(pageNumber == 0)
            {
                return service.GetUsersLinkedWithUserInOtherNetwork(this.userId, this.trustedNetworkId);
            }
            return null;
        }
    }
}
