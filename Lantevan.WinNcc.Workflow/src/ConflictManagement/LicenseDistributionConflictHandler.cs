using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow.LicenseManager;
using Unity;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
	/// <summary>
	/// Raises a single distribution error when the available license constraints have gone
	/// negative.
	/// </summary>
	[ConflictHandlerUsage(ConflictTypeNumber.LicenseDistributionIncorrect)]
	public class LicenseDistributionConflictHandler : ConflictHandlerBase
	{
		protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
		{
			// A missing license is reported by its own conflict, so a mismatch is not also raised
			// here.
			var ownLicense = repository.GetOwnLicense();
			//Если лицензия не задана, то конфликт должен возникать при отсутствии лицензии, а не при несовпадении лицензии
			if (ownLicense == null)
			{
				return;
			}
			var ownNetwork = repository.GetOwnNetwork();
            
			//Если не доверительная сеть, то конфликт выявлять не нужно
			if (ownNetwork.NetworkType != NetworkType.Main)
			{
				// Only a trusted own network is checked for distribution errors.
				return;
			}

			// The controller is disposable and is released once the constraints have been read.
			using (var licenceController = ServiceLocator.Current.Resolve<LicenseController>())
			{
				//Получаем доступные ограничения лицензии
				var availableLicenseInfo = licenceController.GetAvailableLicenseConstraints(null);
				// A negative property means more has been handed out than the license allows.
				if (availableLicenseInfo.ContainsNegativeProperties())
				{
					var conflict = conflictFactory.Create(ConflictTypeNumber.LicenseDistributionIncorrect);
					repository.Add(conflict);
				}
			}
		}
	}
}
