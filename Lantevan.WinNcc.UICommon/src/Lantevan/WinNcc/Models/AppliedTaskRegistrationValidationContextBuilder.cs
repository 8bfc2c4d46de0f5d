/*
 * Builds the validation context for one network node. It looks up the node by Id through the
 * client service, takes the node's network id, and fills the context with the own license, the
 * network statistics and the node's registration statistics, all from the same service.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Validation;
using Lantevan.WinNcc.ModelContracts;

namespace Lantevan.WinNcc.Models
{
    public class AppliedTaskRegistrationValidationContextBuilder : IAppliedTaskRegistrationValidationContextBuilder
    {
        public AppliedTaskRegistrationValidationContext BuildContext(IClientService clientService, int nodeId)
        {
            if (clientService != null)
            {
                var query = new QueryObject((DomainModel)281474976710662L, false, false);
                query.Filters.SetProperty("Id", nodeId, FilterOperator.Equals);
                // Results that are not NetworkNodeDto are skipped, and only the first matching
                // node is used.
                var networkNodeDto = clientService.GetEntityObjectsByQuery(query).OfType<NetworkNodeDto>().FirstOrDefault();

                if (networkNodeDto != null)
                {
                    var networkId = networkNodeDto.NetworkId;

                    return new AppliedTaskRegistrationValidationContext()
                    {
                        LicenseInfo = clientService.GetOwnLicense(),
                        NetworkStatistics = clientService.GetNetworkStatistics(networkId),
                        Statistics = clientService.GetAppliedTaskRegistrationStatistics(networkId, nodeId)
                    };
                }
            }

            // Returned when the service is null or no node has this Id, so callers must handle a
            // null context.
            return null;
        }
    }
}
