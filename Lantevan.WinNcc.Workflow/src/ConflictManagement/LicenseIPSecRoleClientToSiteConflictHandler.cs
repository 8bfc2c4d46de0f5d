/*
 * Sums the IPSec client-to-site session counts that applied-task registrations in the own network
 * declare, and adds one MaximumIPSecClientToSite conflict, naming the nodes with sessions, when
 * the sum exceeds the license's ClientSessionsInIpSecCount.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
	[ConflictHandlerUsage(ConflictTypeNumber.MaximumIPSecClientToSite)]
	public class LicenseIPSecRoleClientToSiteConflictHandler : ConflictHandlerBase
	{
		protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, 
			System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
		{
			var ownLicense = repository.GetOwnLicense();
			//Если лицензия не задана, то конфликт должен возникать при отсутствии лицензии, а не ее данного времени
			if (ownLicense == null)
			{
				return;
			}
			var appliedTasks = repository.GetAppliedTaskRegistrationPropertiesByOwnNetworkByName(AppliedTaskRegistrationPropertyName.IPSecClientToSiteAmount);
			// Each value is parsed with int.Parse, so non-numeric text throws FormatException and
			// a sum beyond int range throws OverflowException; for example, values 3, 0 and 4 give
			// 7.
			var serverSessionsUsed = appliedTasks.Sum(a => int.Parse(a.Value));
			// The comparison is strict: with 7 licensed sessions, 7 in use passes and 8 raises the
			// conflict.
			if (ownLicense.Content.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount < serverSessionsUsed)
			{
				// Nodes whose value parses to 0 are left out, so in the example only the two nodes
				// declaring 3 and 4 become participants.
				var misconfiguredNodes = appliedTasks.Where(i => int.Parse(i.Value) != 0).Select(i => i.AppliedTaskRegistration.NetworkNode);
				var conflict = conflictFactory.Create(ConflictTypeNumber.MaximumIPSecClientToSite, properties: null, 
					participants: misconfiguredNodes);
				repository.Add(conflict);
			}
		}
	}
}
