#region

using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Common;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using System.Windows.Media;

#endregion

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
	/// <summary>
	/// Представляет страницу мастера "Создание новой доверенной сети".
	/// </summary>
	public class NetworkInteractionCreateNewTrustedNetworkPageViewModel : WizardPageViewModel
	{
		private string networkName;

		private readonly ChooseOwnGatewayCoordinatorForOwnTrustedNetworkCommand chooseCoordinatorCommand =
			new ChooseOwnGatewayCoordinatorForOwnTrustedNetworkCommand();

		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkInteractionCreateNewTrustedNetworkPageViewModel"/> class.
		/// </summary>
		public NetworkInteractionCreateNewTrustedNetworkPageViewModel()
		{
			HelpTopicIdentifier = "Initiating_Partner_Network_Connection.htm";
			PageTitle = Resources.SpecifyInformationAboutOtherNetworkViPNetAndCoordinatorForLinkingWithIt;
			PageIcon = ResourceHelper.GetResource<ImageSource>("imgLoadNetworkInteraction");
			ViewModelTemplate = "NetworkInteractionLoadingSetInitialTemplate";
		}

		/// <summary>
		/// Получает значение, указывающие, может ли пользователь редактировать номер сети.
		/// </summary>
		public bool CanEditNetworkNumber { get; protected set; }

		/// <summary>
		/// Select own gate
		/// </summary>
		public ChooseOwnGatewayCoordinatorForOwnTrustedNetworkCommand ChooseCoordinatorCommand
		{
			get { return chooseCoordinatorCommand; }
		}

		/// <summary>
		/// Get choose own gate coordinator message
		/// </summary>
		public string ChooseCoordinatorMessageString
		{
			get { return string.Format(Resources.SelectOwnGatewayCoordinatorThroughWhichTheLinkingWillBe); }
		}

		/// <summary>
		/// Получает или задает имя сети
		/// </summary>
		public string NetworkName
		{
			get { return networkName; }
			set
			{
				networkName = value;
				Notify("NetworkName");
			}
		}

		/// <summary>
		/// Получает <see cref="NetworkInteractionWizardContextBase"/> текущего мастера.
		/// </summary>
		public NetworkInteractionWizardContextBase ObjectModel
		{
			get { return (NetworkInteractionWizardContextBase)PageContext; }
		}

		/// <see cref="WizardPageViewModel.BeforeMoveToNextPage"/>
		public override void BeforeMoveToNextPage()
		{
			// The name only reaches the wizard context here, so Validate reads NetworkName,
			// the value being typed, rather than ObjectModel.Name.
			ObjectModel.Name = NetworkName;
		}

		/// <see cref="WizardPageViewModel.Validate"/>
		public override bool Validate()
		{
			var errors = new List<string>();

			// An empty name skips the duplicate check; the empty case is reported by
			// ValidateProperty instead.
			if (!string.IsNullOrWhiteSpace(NetworkName))
			{
				var queryObject = new QueryObject(DomainModel.Network);
				queryObject.Filters["Name"] = NetworkName;

				var network = ViewModel.service.GetEntityObjectsByQuery(queryObject)
					.OfType<NetworkDto>()
					.FirstOrDefault();

				// A network with this name only blocks the step once it already has an own gateway
				// coordinator, that is, once it is already linked.
				if (network != null && network.OwnGateCoordinator != null)
				{
					errors.Add(Resources.InputOtherNetworkName);

					CustomMessageBox.Show(
						new ValidationErrorMessageBoxViewModel(errors)
						{
							Caption = Resources.NetworkInteraction,
							Message = Resources.TrustedNetworkWithSpecifiedNamedIsAlreadyExist,
							ShowAdditionalInfo = true
						}, 400);
					return false;
				}
			}

			// The coordinator is set through ChooseCoordinatorCommand, so this check runs even
			// when the name passed.
			if (ObjectModel.OwnGateCoordinatorId == null)
			{
				errors.Add(Resources.SelectOwnGateCoordinatorForLinkingWithAnotherNetworkViPNet);

				CustomMessageBox.Show(
					new ValidationErrorMessageBoxViewModel(errors)
					{
						Caption = Resources.NetworkInteraction,
						Message = Resources.OwnGatewayCoordinatorIsNotSet,
						ShowAdditionalInfo = true
					}, 400);
				return false;
			}

			return true;
		}

		/// <see cref="WizardPageViewModel.OnPageLoadedProtected"/>
		protected override void OnPageLoadedProtected()
		{
			// Reloads the name from the context each time the page is shown, so going back shows
			// the last stored value.
			NetworkName = ((NetworkInteractionWizardContextBase)PageContext).Name;
		}

		/// <see cref="WizardPageViewModel.ValidateProperty(string)"/>
		protected override string ValidateProperty(string columnName)
		{
			// Only an empty or blank name is flagged per field; duplicates are checked in Validate
			// when moving on.
			if (columnName == "NetworkName")
			{
				if (string.IsNullOrWhiteSpace(NetworkName))
				{
					return Resources.InputNetworkName;
				}
			}

			return base.ValidateProperty(columnName);
		}
	}
}
