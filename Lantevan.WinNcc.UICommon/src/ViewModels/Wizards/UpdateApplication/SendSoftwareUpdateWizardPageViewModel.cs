using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Resources = Lantevan.WinNcc.UICommon.Properties.Resources;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.UpdateApplication
{
	/// <summary>
	/// Представляет модель представления страницы визарда обновления ПО, отображающей резюме последующей операции
	/// </summary>
	public class SendSoftwareUpdateWizardPageViewModel : WizardPageViewModel
	{
		#region Fields

		/// <summary>
		/// Built once per type through reflection: every enum member marked with HasDpiAttribute.
		/// Since the list is static, attributes added at runtime are not picked up.
		/// </summary>
		private static readonly List<SoftwareUpdateType> softwareUpdateTypesWithDpi = typeof (SoftwareUpdateType).GetFields()
				.Where(type => type.GetCustomAttributes<HasDpiAttribute>().Any())
				.Select(type => type.Name)
				.Select(x => (SoftwareUpdateType) System.Enum.Parse(typeof (SoftwareUpdateType), x)).ToList();

		#endregion

		#region Constructors

		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		public SendSoftwareUpdateWizardPageViewModel()
		{
			HelpTopicIdentifier = "Updating_Software.htm";
			PageTitle = Resources.PreparationForSoftwareUpdatingCompleted;
			PageIcon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgUpdateSoft");
			ViewModelTemplate = "SendSoftwareUpdateWizardPageTemplate";
		}

		#endregion

		#region Methods
		
		/// <summary>
		/// Проверяет возможность для отправки обновлений ПО на сетевые объекты
		/// </summary>
		/// <returns>Возвращает значение, указывающее, возможна ли для отправки обновлений ПО на сетевые объекты</returns>
		public override bool Validate()
		{
			// Update types without a DPI go ahead with no call to the service.
			if (!softwareUpdateTypesWithDpi.Contains(Context.SelectedSoftwareUpdate.SoftwareUpdateType))
			{
				return true;
			}

			var sendDpiRequest = new SendDpiRequest
			{
				SoftwareUpdateId = Context.SelectedSoftwareUpdate.Id
			};

			var result = ViewModel.service.SendDpi(sendDpiRequest);
			if (result.IsSuccessful)
			{
				return true;
			}

			// If sending the DPI fails, the user can choose to continue: Yes lets the wizard move
			// on and No keeps it on this page. Calling Value throws if the dialog returns null.
			var dialogResult = CustomMessageBox.Show(Resources.sendDpiError, Resources.SoftwareUpdateViPNetNetwork, MessageBoxButton.YesNo).Value;
			return dialogResult;
		}

		/// <summary>
		/// Обрабатывает событие, возникающее после загрузки страницы визарда
		/// </summary>
		protected override void OnPageLoadedProtected()
		{
			Description = Resources.ItsAllReadyForSendingSoftwareUpdateOfNetworkViPNet;
		}


		/// <summary>
		/// Возвращает модель визарда
		/// </summary>
		private SoftwareUpdateWizardContextDtoModel Context
		{
			get { return PageContext as SoftwareUpdateWizardContextDtoModel; }
		}

		#endregion
	}
}
