/*
 * Sums the IPSec gateway-connection counts that applied-task registrations in the own network
 * declare, and adds one MaximumIPSecGatewayConnection conflict when the sum exceeds the license's
 * ServerConnectionsInIpSecCount.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
	[ConflictHandlerUsage(ConflictTypeNumber.MaximumIPSecGatewayConnection)]
	public class LicenseIPSecRoleGatewayConnectionConflictHandler : ConflictHandlerBase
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
			var appliedTasks = repository.GetAppliedTaskRegistrationPropertiesByOwnNetworkByName(AppliedTaskRegistrationPropertyName.IPSecGatewayConnectionAmount);
			// Values are parsed with int.Parse, so non-numeric text throws FormatException and a
			// sum beyond int range throws OverflowException; values 2 and 5 give 7.
			var gatewayConnectionSessionUsed = appliedTasks.Sum(a => int.Parse(a.Value));
			// The comparison is strict: a license for 7 connections with 7 in use adds nothing.
			if (ownLicense.Content.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount < gatewayConnectionSessionUsed)
			{
				// Every node with a returned property becomes a participant, including nodes whose
				// value is 0.
				var misconfiguredNodes = appliedTasks.Select(i => i.AppliedTaskRegistration.NetworkNode);
				var conflict = conflictFactory.Create(ConflictTypeNumber.MaximumIPSecGatewayConnection, properties: null, participants: misconfiguredNodes);
				repository.Add(conflict);
			}
		}
	}
}
