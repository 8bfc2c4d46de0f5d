/*
 * Asks the repository for coordinator pairs from GetNotLinkedCoordinatorsWithLinkedNodesConflicts
 * and, if any exist, raises a single LinkCoordinatorsForLinkedClients conflict. That conflict
 * carries each coordinator node involved, once, and a serialized list of the id pairs, so every
 * pair can be read back from the payload.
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
    [ConflictHandlerUsageAttribute(ConflictTypeNumber.LinkCoordinatorsForLinkedClients)]
    public class LinkCoordinatorsForLinkedClientsConflictHandler : ConflictHandlerBase
    {
        protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, IEnumerable<INccEntity2> entities = null)
        {
            var coordinatorsIdsForConflict = repository.GetNotLinkedCoordinatorsWithLinkedNodesConflicts().Distinct().ToList();
            if (coordinatorsIdsForConflict.Count > 0)
            {
                // Each pair becomes a two-element list [Coordinator1ID, Coordinator2ID]; pairs
                // (1,2) and (2,3) give [[1,2],[2,3]], and this nested list is what gets
                // serialized.
                var coordinatorIdListForConflict = coordinatorsIdsForConflict.ConvertAll(x =>
                    new List<int>
                    {
                        x.Coordinator1ID, 
                        x.Coordinator2ID
                    });
                // Flattening and removing duplicates turns [[1,2],[2,3]] into [1,2,3], so a
                // coordinator shared by several pairs is loaded and attached once.
                var coordinatorIdsForConflict = coordinatorIdListForConflict.SelectMany(x => x).Distinct().ToList();
                var coordinatorForConflict = repository.GetNetworkNodesByIdList(coordinatorIdsForConflict);

                conflictFactory.Create(ConflictTypeNumber.LinkCoordinatorsForLinkedClients, coordinatorForConflict, DataContractSerializer.Serialize(coordinatorIdListForConflict));
            }
        }
    }
}
