/*
 * Adds at most one LicenseExpired conflict per call, when the validator judges the own license's
 * expiry date to have passed. The validator is created once in the constructor with a TimeServer
 * and reused on every check.
 */
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
	[ConflictHandlerUsage(ConflictTypeNumber.LicenseExpired)]
	public class LicenseExpiredConflictHandler : ConflictHandlerBase
	{
		private readonly LicenseExpirationValidator licenseExpirationValidator;

		public LicenseExpiredConflictHandler()
		{
			this.licenseExpirationValidator = new LicenseExpirationValidator(new TimeServer());
		}

		protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
		{
			var ownLicense = repository.GetOwnLicense();
			//Если лицензия не задана, то конфликт должен возникать при отсутствии лицензии, а не ее данного времени
			if (ownLicense == null)
			{
				return;
			}
			
			// The license and its expiry date are fetched again on every call, so a replaced
			// license is judged on its new date without rebuilding the handler.
			if (licenseExpirationValidator.IsLicenseExpired(ownLicense.GetExpireDateTime()))
			{
				var conflict = conflictFactory.Create(Contracts.Enumerations.ConflictTypeNumber.LicenseExpired);
				repository.Add(conflict);
			}
		}
	}
}
