/*
 * Reads RoleLicenseCount from the license container that the service locator resolves and hands it
 * to the repository, which creates any role-count conflicts; this handler adds nothing itself and
 * does not use entities.
 */
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
	[ConflictHandlerUsage(ConflictTypeNumber.RolesCountLicenseLimit)]
	public class LicenseRolesCountConflictHandler: ConflictHandlerBase
	{
		protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
		{			
			var licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
			repository.CreateLicenseRolesCountConflicts(licenseContainer.LicenseInfo.ApplicationTaskRegistration.RoleLicenseCount);
		}
	}
}
