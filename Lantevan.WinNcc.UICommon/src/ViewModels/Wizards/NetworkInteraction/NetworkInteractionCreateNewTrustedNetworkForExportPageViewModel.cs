/*
 * Collects the partner network's number, name and own gate coordinator for the export wizard, then
 * chains the export pages after this one. Validate checks the number is 1 to 65535, offers to
 * distribute the partner license when the own license is main, and rejects the own network number.
 * It also rejects numbers of existing networks not in the context list, duplicate names and a
 * missing gateway, showing a message box for each failure. BeforeMoveToNextPage writes the name
 * and number into the shared context. It keeps the chosen gateway coordinator in the context's
 * node collection, swapping out the one chosen before.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Lantevan.WinNcc.Common;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.CustomValidationRules;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Unity;

#endregion

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
	/// <summary>
	/// Представляет страницу мастера "Создание новой доверенной сети" для подготовки экспорта.
	/// </summary>
	public class NetworkInteractionCreateNewTrustedNetworkForExportPageViewModel :
		NetworkInteractionCreateNewTrustedNetworkPageViewModel
	{
		/// <summary>
		/// One rule instance is used by both Validate and ValidateProperty.
		/// </summary>
		private readonly NetworkNumberValidationRule networkNumberValidationRule;

		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkInteractionCreateNewTrustedNetworkForExportPageViewModel" /> class.
		/// </summary>
		/// <param name="canEditNetworkNumber">Если истина, разрешено редактировать сетевой номер</param>
		public NetworkInteractionCreateNewTrustedNetworkForExportPageViewModel(bool canEditNetworkNumber = true)
		{
			networkNumberValidationRule = new NetworkNumberValidationRule();
			PageIcon = ResourceHelper.GetResource<ImageSource>("imgCreateNetworkInteraction");

			CanEditNetworkNumber = canEditNetworkNumber;

			InitPages();
		}

		/// <summary>
		/// Контекст мастера создания информации о синхронизации
		/// </summary>
		public NetworkInteractionWizardContextForExport Context
		{
			// Same object as ObjectModel, cast to the export context type; the cast throws if the
			// wizard uses another context.
			get { return (NetworkInteractionWizardContextForExport)PageContext; }
		}

		/// <summary>
		/// Получает или задает номер сети (служебного кейса).
		/// </summary>
		public string NetworkNumberText
		{
			get;
			set;
		}

		/// <summary>
		/// Текущая выбранная <see cref="NetworkDto"/>
		/// </summary>
		public NetworkDto SelectedNetworkDto
		{
			get { return ObjectModel.NetworkDto; }
			set
			{
				// Writes straight into the shared context; a null value keeps the NetworkName
				// already entered.
				ObjectModel.NetworkDto = value;
				if (value != null)
				{
					NetworkName = value.Name;
				}
			}
		}

		/// <see cref="NetworkInteractionCreateNewTrustedNetworkPageViewModel.BeforeMoveToNextPage"/>
		public override void BeforeMoveToNextPage()
		{
			base.BeforeMoveToNextPage();
			// int.Parse relies on Validate having run first; text that is not a number would throw
			// here.
			ObjectModel.Number = int.Parse(NetworkNumberText);

			// Example: on the first pass Previous is null, so gateway A is added and remembered.
			// If A is chosen again, the method returns here. If the user switches to B, A is
			// removed and B is added.
			if (Context.PreviousOwnGateCoordinatorId != null)
			{
				if (Context.OwnGateCoordinatorId.Equals(Context.PreviousOwnGateCoordinatorId))
				{
					return;
				}
			}

			if (Context.PreviousOwnGateCoordinatorId != null)
			{
				if (!Context.OwnGateCoordinatorId.Equals(Context.PreviousOwnGateCoordinatorId))
				{
					// First throws if the previous gateway node is no longer in the collection.
					var previousGateNode = Context.CurrentNetworkNodesCollection.First(item => item.Id == Context.PreviousOwnGateCoordinatorId);
					Context.CurrentNetworkNodesCollection.Remove(previousGateNode);
				}
			}

			// Added only when missing, so a gateway that is already listed is not added twice.
			if (Context.CurrentNetworkNodesCollection.FirstOrDefault(item => item.Id == Context.OwnGateCoordinatorId) == null)
			{
				var query = new QueryObject(DomainModel.Coordinator);
				query.Filters["Id"] = Context.OwnGateCoordinatorId;

				// First throws if the coordinator query returns no NetworkNodeDto.
				var gateCoordinator = ViewModel.service.GetEntityObjectsByQuery(query)
					.OfType<NetworkNodeDto>()
					.First();

				Context.CurrentNetworkNodesCollection.Add(gateCoordinator);
			}

			Context.PreviousOwnGateCoordinatorId = Context.OwnGateCoordinatorId;
		}

		/// <see cref="NetworkInteractionCreateNewTrustedNetworkPageViewModel.Validate"/>
		public override bool Validate()
		{
			int networkNumber;

			var validationMessage = new ValidationErrorMessageBoxViewModel
			{
				Caption = Resources.settingInternetworkInteraction,
				ShowAdditionalInfo = true,
			};

			// Both checks are needed: "0" passes TryParse but fails the greater-than-zero check,
			// and "70000" fails the 65535 limit.
			System.Windows.Controls.ValidationResult numberValidationResult = networkNumberValidationRule.Validate(NetworkNumberText, null);

			bool validNumber = int.TryParse(NetworkNumberText, out networkNumber);

			if (!numberValidationResult.IsValid || !validNumber || networkNumber <= 0 || networkNumber > 65535)
			{
				validationMessage.Errors.Add(Resources.InputNetworkNumber1To65535);

				validationMessage.Message = Resources.SpecifiedNotValidNumberOfNetwork;
				CustomMessageBox.Show(validationMessage, 400);
				return false;
			}

			// The partner license check runs only when an own license exists and it is the main
			// one.
			var ownLicense = ViewModel.service.GetOwnLicense();
			if (ownLicense != null)
			{
				if (ownLicense.LicenseInfo.IsMain())
				{
					var licenseQueryObject = new QueryObject(DomainModel.License);
					licenseQueryObject.Filters["NetworkNumber"] = networkNumber;
					var partnerLicense = ViewModel.service.GetEntityObjectsByQuery(licenseQueryObject)
						.Cast<LicenseDto>().FirstOrDefault();
					// если лицензия партнерской сети не распределена, спрашиваем, нужно ли распределить
					if (partnerLicense != null && partnerLicense.LicenseInfo.IsLicenseNotDistributed())
					{
						var downloadLicense = CommonWarnings.ShowDistributeLicenseMessage(Resources.NccTitle, true);
						if (downloadLicense == true)
						{
							var distributeLicenseCommand = new ShowDistributeLicensePropertiesCommand();
							distributeLicenseCommand.Execute(null);
						}
						
						// Returns false whether or not the user chose to distribute, so the wizard
						// stays on this page.
						return false;					
					}
				}
			}

			if (networkNumber == Context.OwnNetworkNumber)
			{
				validationMessage.Errors.Add(Resources.InputOtherNumberOfNetwork);

				validationMessage.Message = Resources.SpecifiedNumberOfNetworkAndNumberOfYourNetworkAreTheSame;
				CustomMessageBox.Show(validationMessage, 400);
				return false;
			}

			var queryObject = new QueryObject(DomainModel.Network);
			queryObject.Filters["Number"] = networkNumber;

			// A number that is already in use is allowed only if that network is in
			// Context.ListOfNetworks. For example, number 5 passes when network 5 is in the list.
			if (ViewModel.service.GetObjectsCountByQuery(queryObject) != 0 &&
				!Context.ListOfNetworks.Any(x => x.Number == networkNumber))
			{
				validationMessage.Errors.Add(Resources.InputOtherNumberOfNetwork);

				validationMessage.Message =
					string.Format(Resources.NetworkInteractionWithNetworkHasAlreadyEstablished, networkNumber);
				CustomMessageBox.Show(validationMessage, 400);
				return false;
			}

			// Skipped for an empty name; ValidateProperty in the base reports an empty
			// NetworkName.
			if (!string.IsNullOrWhiteSpace(NetworkName))
			{
				bool networkWithSameNameExists = IsNetworkWithSameNameExists();
				if (networkWithSameNameExists)
				{
					validationMessage.Errors.Add(Resources.InputOtherNetworkName);

					validationMessage.Message = Resources.TrustedNetworkWithSpecifiedNamedIsAlreadyExist;
					CustomMessageBox.Show(validationMessage, 400);
					return false;
				}
			}

			// ObjectModel is the same PageContext as Context, so this reads the gateway chosen
			// through the base page's command.
			if (ObjectModel.OwnGateCoordinatorId == null)
			{
				validationMessage.Errors.Add(Resources.SelectOwnGateCoordinatorForLinkingWithAnotherNetworkViPNet);

				validationMessage.Message = Resources.OwnGatewayCoordinatorIsNotSet;
				CustomMessageBox.Show(validationMessage, 400);
				return false;
			}

			return true;
		}

		/// <see cref="NetworkInteractionCreateNewTrustedNetworkPageViewModel.ValidateProperty(string)"/>
		protected override string ValidateProperty(string columnName)
		{
			// The number field is checked only while it can be edited; all other columns,
			// including NetworkName, are checked by the base.
			if (columnName == "NetworkNumberText" && CanEditNetworkNumber)
			{
				System.Windows.Controls.ValidationResult numberValidationResult = networkNumberValidationRule.Validate(NetworkNumberText, null);
				if (!numberValidationResult.IsValid)
				{
					// The rule's error content becomes the text shown next to the field.
					return numberValidationResult.ErrorContent.ToString();
				}
			}

			return base.ValidateProperty(columnName);
		}

		/// <summary>
		/// Builds the chain: network nodes, users, comment, export path, export, then a result page
		/// with no Back or Cancel.
		/// </summary>
		void InitPages()
		{
			var networkPage = new NetworkInteractionChooseNetworkNodesForExportPageViewModel();
			var userPage = new NetworkInteractionChooseUsersForExportPageViewModel();
			var commentPage = new NetworkInteractionSetCommentForExportPageViewModel();
			var exportPathPage = new NetworkInteractionChooseExportPathPageViewModel();
			var exportPage = new NetworkInteractionCreateExportPageViewModel();

			var resultPage = new WizardPageViewModel
			{
				AllowBack = false,
				AllowCancel = false,
				PageIcon = ResourceHelper.GetResource<ImageSource>("imgCreateNetworkInteraction"),
				PageTitle = Resources.ExportSaved,
				HelpTopicIdentifier = "Initiating_Partner_Network_Connection.htm"
			};
			// The result text joins three formatted resources, each given Environment.NewLine as
			// its argument.
			resultPage.Description = string.Format(
				Resources.ToContinueCreatingNetworkInteractionPassToAdministratorOfAnotherNetworkViPNet,
				Environment.NewLine);

			resultPage.Description += string.Format(Resources.CreatedFileWithExportInformation, Environment.NewLine);
			resultPage.Description += string.Format(
				Resources.InternetworkMasterKeyAndPasswordOfProtectionOfInternetworkinteraction, Environment.NewLine);

			NextPage = networkPage;
			networkPage.NextPage = userPage;
			userPage.NextPage = commentPage;
			commentPage.NextPage = exportPathPage;
			exportPathPage.NextPage = exportPage;
			exportPage.NextPage = resultPage;
		}

		private bool IsNetworkWithSameNameExists()
		{
			return ViewModel.service.NetworkWithSameNameExists(NetworkName);
		}
	}
}
