/*
 * Adds one LicenseExpireIsComming conflict when the validator puts the own license's expiry date
 * inside its expiring-soon window, and stores the remaining day count as the conflict's properties
 * text. The validator is built once in the constructor with a TimeServer and is reused by both the
 * window check and the day count.
 */
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
	[ConflictHandlerUsage(ConflictTypeNumber.LicenseExpireIsComming)]
	public class LicenseExpireIsComingConflictHandler : ConflictHandlerBase
	{
		private readonly LicenseExpirationValidator licenseExpirationValidator;

		public LicenseExpireIsComingConflictHandler()
		{
			this.licenseExpirationValidator = new LicenseExpirationValidator(new TimeServer());
		}

		protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
		{
			var ownLicense = repository.GetOwnLicense();
			// Without a license there is no expiry date to test, so no conflict is added.
			if (ownLicense == null)
			{
				return;
			}

			var expireDateTime = ownLicense.GetExpireDateTime();

			if (!licenseExpirationValidator.IsLicenseExpiringSoon(expireDateTime))
			{
				return;
			}

			// The day count is computed only after the window check passes, so a license far from
			// expiry never reaches this step.
			var daysCount = licenseExpirationValidator.GetDaysToExpire(expireDateTime);

			var conflict = conflictFactory.Create(ConflictTypeNumber.LicenseExpireIsComming, properties: daysCount.ToString());
			repository.Add(conflict);
		}
	}
}
