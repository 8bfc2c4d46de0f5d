/*
 * Handles the BasicRoleExpired conflict type by passing that type to the repository, which creates
 * the role-license-expired conflicts itself; the entities argument is not used.
 */
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{

	[ConflictHandlerUsage(ConflictTypeNumber.BasicRoleExpired)]
	public class BasicRolesExpireConflictHandler: ConflictHandlerBase
	{
		protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
		{
			repository.CreateRoleLicenseExpiredConflict(ConflictTypeNumber.BasicRoleExpired);
		}
	}
}
