/*
 * Adds one ObsoleteLicenseVersion conflict when the validator judges the own license's content to
 * be of an obsolete version. The validator is created once in the constructor and reused on every
 * check.
 */
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
	[ConflictHandlerUsage(ConflictTypeNumber.ObsoleteLicenseVersion)]
	public class LicenseVipNetVersionConflictHandler : ConflictHandlerBase
	{
		private readonly LicenseVersionValidator licenseVersionValidator;

		public LicenseVipNetVersionConflictHandler()
		{
			this.licenseVersionValidator = new LicenseVersionValidator();
		}

		protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
		{
			var ownLicense = repository.GetOwnLicense();
			//Если лицензия не задана, то конфликт должен возникать при отсутствии лицензии, а не ее данного времени
			if (ownLicense == null)
			{
				return;
			}

			// Only the license Content reaches the validator, so the verdict rests on what the
			// content carries and not on other repository state.
			if (licenseVersionValidator.IsLicenseVersionObsolete(ownLicense.Content))
			{
				var conflict = conflictFactory.Create(ConflictTypeNumber.ObsoleteLicenseVersion);
				repository.Add(conflict);
			}
		}
	}
}
