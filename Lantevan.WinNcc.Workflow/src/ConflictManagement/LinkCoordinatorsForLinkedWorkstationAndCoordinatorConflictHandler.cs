/*
 * Asks the repository for coordinator pairs from
 * GetNotLinkedCoordinatorsForLinkedWorkstationAndCoordinatorConflicts and, if any exist, raises a
 * single LinkCoordinatorsForLinkedWorkstationAndCoordinator conflict. The conflict lists each
 * coordinator involved once and stores the serialized id pairs as its data.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using static Lantevan.WinNcc.Core.SerializerHelper;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.Edm;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
    [ConflictHandlerUsageAttribute(ConflictTypeNumber.LinkCoordinatorsForLinkedWorkstationAndCoordinator)]
    public class LinkCoordinatorsForLinkedWorkstationAndCoordinatorConflictHandler : ConflictHandlerBase
    {
        protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, IEnumerable<INccEntity2> entities = null)
        {
            // Distinct drops repeated pair records before they are counted and serialized; if the
            // list is empty, no conflict is created.
            var coordinatorsIdsForConflict = repository.GetNotLinkedCoordinatorsForLinkedWorkstationAndCoordinatorConflicts().Distinct().ToList();
            if (coordinatorsIdsForConflict.Count > 0)
            {
                // Pairs (4,7) and (7,9) become [[4,7],[7,9]], which is kept as the serialized
                // payload.
                var coordinatorIdListForConflict = coordinatorsIdsForConflict.ConvertAll(x =>
                    new List<int>
                    {
                        x.Coordinator1ID, 
                        x.Coordinator2ID
                    });
                // [[4,7],[7,9]] flattens to [4,7,9], the ids whose nodes are attached to the
                // conflict.
                var coordinatorIdsForConflict = coordinatorIdListForConflict.SelectMany(x => x).Distinct().ToList();
                var coordinatorForConflict = repository.GetNetworkNodesByIdList(coordinatorIdsForConflict);

                conflictFactory.Create(ConflictTypeNumber.LinkCoordinatorsForLinkedWorkstationAndCoordinator, coordinatorForConflict, DataContractSerializer.Serialize(coordinatorIdListForConflict));
            }
        }
    }
}
