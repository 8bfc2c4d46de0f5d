using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Helpers;
using System.Linq;
using Resources = Lantevan.WinNcc.UICommon.Properties.Resources;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.UpdateApplication
{
	/// <summary>
	/// Представляет модель представления страницы визарда обновления ПО, отображающей параметры отправки обновлений ПО
	/// </summary>
	public class SoftwareUpdateDateActivationWizardPageViewModel : WizardPageViewModel
	{
		#region Constructors

		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		public SoftwareUpdateDateActivationWizardPageViewModel()
		{
			HelpTopicIdentifier = "Updating_Software.htm";
			PageTitle = Resources.TakingEffectOfSoftwareUpdate;
			Description = Resources.SpecifyParametersOfTakingEffectOfSoftwareUpdate;
			PageIcon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgUpdateSoft");
			ViewModelTemplate = "SoftwareUpdateDateActivationWizardPageTemplate";
		}

		#endregion

		#region Methods

		/// <summary>
		/// Обрабатывает событие, возникающее после загрузки страницы визарда
		/// </summary>
		protected override void OnPageLoadedProtected()
		{
			var context = PageContext as SoftwareUpdateWizardContextDtoModel;

			// Restarting the computer is offered only for these update types. Context must be set,
			// otherwise this throws NullReferenceException.
			AllowRestartWindows = new[]
			{
                SoftwareUpdateType.CoordinatorWithReverseFW, 
                SoftwareUpdateType.ClientWithReverseFW, 
                SoftwareUpdateType.ClientWithoutReverseFW,
                SoftwareUpdateType.CoordinatorWithoutReverseFW, 
                SoftwareUpdateType.CryptoService
			}.Contains(context.SelectedSoftwareUpdate.SoftwareUpdateType);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Возвращает значение, указывающее, можно ли перезагружать компьютер
		/// </summary>
		public bool AllowRestartWindows
		{
			get;
			private set;
		}

		#endregion
	}
}
