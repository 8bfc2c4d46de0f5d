/*
 * Asks the repository to create exported-nodes-without-applied-task conflicts for each network in
 * scope, passing only the network id so that the repository decides which nodes qualify.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
	[ConflictHandlerUsage(ConflictTypeNumber.ExportedNodesWithoutAppliedTask)]
	public class ExportedNodesWithoutAppliedTaskConflictHandler : ConflictHandlerBase
	{
		protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
		{
			// A null entities list, or one holding no Network, falls back to all trusted networks;
			// entities that are not networks are ignored.
			var networksToCheckConflicts = entities != null && entities.OfType<Network>().Any()
				? entities.OfType<Network>()
				: repository.GetTrustedNetworks();
			foreach (var network in networksToCheckConflicts)
			{
				repository.CreateExportedNodesWithoutAppliedTaskConflicts(network.Id);
			}
		}
	}
}
