/*
 * Takes the coordinator pairs returned by the repository's not-linked query for links between own
 * workstations and trusted nodes and drops duplicate pairs. It then builds a conflict whose
 * participants are the nodes for the distinct coordinator ids and whose properties hold the pairs
 * serialized with the data contract serializer.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
	[ConflictHandlerUsage(ConflictTypeNumber.LinkCoordinatorToGatewayForLinkBetweenOwnWorkstationAndTrustedNode)]
	public class LinkBetweenCoordinatorAndGatewayForLinkBetweenWorkstationsHandler : ConflictHandlerBase
	{
		protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
		{
			var networkCoordinators = repository.GetNotLinkedCoordinatorAndGatewayForLinkBetweenOwnWorkstationAndTrustedNode().Distinct().ToList();

			// When the query returns no pairs, no conflict is built.
			if (networkCoordinators.Count > 0)
			{
				var groupedGatewayIds = networkCoordinators
					.ConvertAll(x => new List<int> {x.Coordinator1ID, x.Coordinator2ID});
				// Ids are flattened and deduplicated only for the node lookup: pairs (4,5) and
				// (5,4) stay as two lists in the properties but fetch nodes 4 and 5 once.
				var coordIds = groupedGatewayIds.SelectMany(x => x).Distinct().ToList();
				var networkNodes = repository.GetNetworkNodesByIdList(coordIds);
				conflictFactory.Create(ConflictTypeNumber.LinkCoordinatorToGatewayForLinkBetweenOwnWorkstationAndTrustedNode, participants: networkNodes,
					properties: SerializerHelper.DataContractSerializer.Serialize(groupedGatewayIds));
			}
		}
	}
}
