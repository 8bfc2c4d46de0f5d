/*
 * Compares the total of the StateWatcherDerivedNodesNumber properties on own-network applied task
 * registrations with the license's ChildServersInStateWatcherCount. If the total is greater, it
 * adds a MaximumStateWatcherDerivedNodesNumber conflict naming the node of each registration.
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
    [ConflictHandlerUsageAttribute(ConflictTypeNumber.MaximumStateWatcherDerivedNodesNumber)]
    public class StateWatcherDerivedNodesNumberConflictHandler : ConflictHandlerBase
    {
        protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, IEnumerable<INccEntity2> entities = null)
        {
            var license = repository.GetOwnLicense();
            // Without an own license there is no limit to compare against, so nothing is raised.
            if (license == null)
            {
                return;
            }

            var properties = repository.GetAppliedTaskRegistrationPropertiesByOwnNetworkByName(AppliedTaskRegistrationPropertyName.StateWatcherDerivedNodesNumber);
            // Each value is parsed as int; "3" and "4" total 7, so a limit of 5 raises a conflict
            // and a limit of 7 does not. Non-numeric text makes int.Parse throw.
            var maxStateWatcherDerivedHostsCount = properties.Sum(x => int.Parse(x.Value));
            if (license.Content.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount < maxStateWatcherDerivedHostsCount)
            {
                var nodes = properties.Select(x => x.AppliedTaskRegistration.NetworkNode);
                var conflict = conflictFactory.Create(ConflictTypeNumber.MaximumStateWatcherDerivedNodesNumber, nodes);

                // The created conflict is stored by an explicit Add on the repository.
                repository.Add(conflict);
            }
        }
    }
}
