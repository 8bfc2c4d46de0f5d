/*
 * Compares the total of the StateWatcherManagedNodesNumber properties on own-network applied task
 * registrations with the license's NodesInStateWatcherCount. If the total is greater, it adds a
 * MaximumStateWatcherManagedNodesNumber conflict naming the node of each registration.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.Edm;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
    [ConflictHandlerUsageAttribute(ConflictTypeNumber.MaximumStateWatcherManagedNodesNumber)]
    public class StateWatcherManagedNodesNumberConflictHandler : ConflictHandlerBase
    {
        protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, IEnumerable<INccEntity2> entities = null)
        {
            var license = repository.GetOwnLicense();
            // Without an own license there is no limit, so the check ends here.
            if (license == null)
            {
                return;
            }

            var properties = repository.GetAppliedTaskRegistrationPropertiesByOwnNetworkByName(AppliedTaskRegistrationPropertyName.StateWatcherManagedNodesNumber);
            // Values "10" and "15" total 25; a license limit of 20 raises a conflict, while 25 or
            // more does not. int.Parse throws on non-numeric text.
            var maxStateWatcherManagedHostsCount = properties.Sum(x => int.Parse(x.Value));
            if (license.Content.AppTaskRegistrationAttributes.NodesInStateWatcherCount < maxStateWatcherManagedHostsCount)
            {
                var nodes = properties.Select(x => x.AppliedTaskRegistration.NetworkNode);
                var conflict = conflictFactory.Create(ConflictTypeNumber.MaximumStateWatcherManagedNodesNumber, nodes);

                // The conflict is stored by adding it to the repository here.
                repository.Add(conflict);
            }
        }
    }
}
