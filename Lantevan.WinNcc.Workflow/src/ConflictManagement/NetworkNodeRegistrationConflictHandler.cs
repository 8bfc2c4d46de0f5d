/*
 * Collects the ids of the NetworkNode entities among those passed in and hands them to the
 * repository's CreateNodeRegistrationConflict; the conflictFactory argument is not used. The
 * attribute ties this handler to three node-registration conflict types.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
    [ConflictHandlerUsageAttribute(ConflictTypeNumber.NoUsersOnWorkstation, ConflictTypeNumber.NoUsersOnCoordinator, ConflictTypeNumber.NoUserOnNcc)]
    public class NetworkNodeRegistrationConflictHandler : ConflictHandlerBase
    {
        protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, IEnumerable<INccEntity2> entities = null)
        {
            // If entities is null, the repository is still called, with an empty list.
            var nodesConflicts = new List<int>();
            if(entities != null)
                nodesConflicts.AddRange(entities.Where(entity => entity is NetworkNode).Select(x => x.Id));

            repository.CreateNodeRegistrationConflict(nodesConflicts);
        }
    }
}
