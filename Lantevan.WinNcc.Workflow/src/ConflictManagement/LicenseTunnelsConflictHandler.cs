/*
 * Adds one TunelsCountLicenseLimit conflict when the repository's count of not-fixed tunnels
 * exceeds the TunnelsCount held by the license container that the service locator resolves.
 */
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
	[ConflictHandlerUsage(ConflictTypeNumber.TunelsCountLicenseLimit)]
	public class LicenseTunnelsConflictHandler : ConflictHandlerBase
	{
		protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
		{	
			var ownTerminal = ServiceLocator.Current.Resolve<ILicenseContainer>();
			// The comparison is strict: with 10 licensed tunnels, 10 not-fixed tunnels pass and 11
			// raise the conflict.
			if (ownTerminal.LicenseInfo.NetworkObjects.TunnelsCount < repository.GetAmountOfNotFixedTunnels())
			{
				var conflict = conflictFactory.Create(ConflictTypeNumber.TunelsCountLicenseLimit);
				repository.Add(conflict);
			}
		}
	}
}
