/*
 * Checks two limits in order and adds at most one conflict per call. The first check compares the
 * number of network nodes in the own network with NetworkObjectDto.MaxQuantityOfNetworkObjects.
 * The second compares the nodes managed under a PolicyManager registration with the
 * NodesInPolicyManagerCount read from the license container that the service locator resolves.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
	[ConflictHandlerUsage(ConflictTypeNumber.NetworkNodesCountLicenseLimit, ConflictTypeNumber.MaximumPolicyManagerNodes)]
	public class LicenseNetworkNodesConflictHandler : ConflictHandlerBase
	{
		protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
		{
			// Общее количество сетевых объектов не должно превышать установленного рекомендованного значения 
			var ownNetwork = repository.GetOwnNetwork();
			var ownTerminal = ServiceLocator.Current.Resolve<ILicenseContainer>();
			var nodesCounter = repository.GetAmountOfNetworkNodesByNetwork(ownNetwork.Id);
			if(nodesCounter > NetworkObjectDto.MaxQuantityOfNetworkObjects)
			{
				var conflict = conflictFactory.Create(ConflictTypeNumber.NetworkNodesCountLicenseLimit);
				repository.Add(conflict);
				// Returning here means that a network over the node limit skips the policy manager
				// check in the same pass.
				return;
			}

			var workstation = repository.GetNodeWithNccTask(ownNetwork.Number);
			// When GetNodeWithNccTask finds no node for the own network number, there is no
			// registration to compare.
			if (workstation == null)
			{
				return;
			}

			var appliedTaskRegistration = repository.GetAppliedTaskRegistrationForNode(workstation, AppliedTaskNumber.PolicyManager);
			// A node without a PolicyManager registration adds nothing, and the managed count must
			// strictly exceed the licensed value: 50 against a limit of 50 passes.
			if (appliedTaskRegistration != null && appliedTaskRegistration.PolicyMangerManagedNodesCount > ownTerminal.LicenseInfo.AppTaskRegistrationAttributes.NodesInPolicyManagerCount)
			{
				var conflict = conflictFactory.Create(ConflictTypeNumber.MaximumPolicyManagerNodes, properties: null, participants: null);
				repository.Add(conflict);
			}
		}
	}
}
