/*
 * Adapts the base license distribution dialog to the user's own network. ModelHash and
 * ViewModalDialogTitle supply a fixed hash and title. InitializeContextViewModel builds the view
 * model from the current license pool, the own network's number, every applied task and three
 * license categories. InitializeDialogPageViewModel takes the base dialog and replaces its command
 * list with load-from-file, OK and Cancel, in that order.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Factories;
    using Lantevan.WinNcc.ModelContracts;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
    using Lantevan.WinNcc.UICommon.ViewModels.License;

    using Unity;

    /// <summary>
    /// Команда отображения ограничение лицензии на собственную сеть.
    /// </summary>
    public class ShowLicenseContraintsForOwnNetworkCommand : ShowDistributeLicensePropertiesCommand
    {
        /// <summary>
        /// Хэш-строка для VieModel
        /// </summary>
        public override string ModelHash
        {
            // A fixed string; it is copied into the view model's ModelHash when the context view
            // model is built.
            get
            {
                return "ED2EA1ED-C561-4ABB-A396-64212C9C4862";
            }
        }

        /// <summary>
        /// Заголовок модального диалога лицензионные ограничения на собственную сеть
        /// </summary>
        public override string ViewModalDialogTitle
        {
            get { return UICommon.Properties.Resources.LicenseConstraintsOfOwnNetwork; }
        }

        /// <summary>
        /// Инициализация контекста распределения лицензии в режиме обновления
        /// </summary>
        /// <returns>
        /// Результат проверки
        /// </returns>
        protected override DistributeLicenseConstraintsViewModel InitializeContextViewModel()
        {
            // Every server query in this method goes through this client service resolved from the
            // container.
            var modelsService = ModelsFactory.Container.Resolve<IClientService>();

            // берем текущий пул лицензий пользователя
            var licensePoolDto = modelsService.GetLicensePool();
            // Wraps the DTO so free and own license values can be computed from it.
            var licensePool = new LicensePool(licensePoolDto);

            // берем сеть пользователя
            var ownNetwork = modelsService.GetOwnNetwork();

            // берем свободную лицензию
            LicenseInfo freeLicense = licensePool.GetFreeLicenses(null);

            // Builds three rows. "General" combines free and own licenses through LicenseInfo's +
            // operator. "Value" holds the free licenses alone. The third row is keyed by the own
            // network's number and holds the own license; for example, network number 5 gives the
            // key "5".
            var actuaLicenseInfoDescriptions = new List<LicenseInfoDescription>
            {
                new LicenseInfoDescription(
                    freeLicense + licensePool.OwnLicense,
                    LicenseInfoType.None,
                    "General",
                    null,
                    isVisible: true)
                {
                    // Set through the initializer, whereas the second row passes allowInfinite as
                    // a named argument.
                    AllowInfinite = true
                },
                new LicenseInfoDescription(
                    freeLicense,
                    LicenseInfoType.None,
                    "Value",
                    Resources.FreeLicense,
                    allowInfinite: true),
                new LicenseInfoDescription(
                    licensePool.OwnLicense,
                    LicenseInfoType.None,
                    ownNetwork.Number.ToString(),
                    Resources.Distributed,
                    false,
                    true)
            };

            // получаем все прикладные задачи
            var queryObject = new QueryObject(DomainModel.AppliedTask);
            // Fetches every applied task; results that are not AppliedTaskDto are dropped by
            // OfType.
            var appliedTasks =
                modelsService.GetEntityObjectsByQuery(queryObject).OfType<AppliedTaskDto>().ToList();

            // Only these three categories are passed on for editing in this dialog.
            var licenseCategories = new[]
            {
                LicenseCategory.NetworkObjectsLimitCount,
                LicenseCategory.NodeInRolesLimitCount,
                LicenseCategory.ParametersAdditionRoles
            };

            return new DistributeLicenseConstraintsForOwnNetworkViewModel(ownNetwork.Number, actuaLicenseInfoDescriptions, appliedTasks, licenseCategories)
                       {
                           ModelHash = this.ModelHash,
                           Information = Resources.ForEditingLicenseConstraintClickOnCellInColumn
                       };
        }

        /// <summary>
        /// Настройка базового диалога
        /// </summary>
        /// <param name="view">
        /// Текущий контекст
        /// </param>
        /// <returns>
        /// Базовый DialogPageViewModel
        /// </returns>
        protected override DialogPageViewModel InitializeDialogPageViewModel(DistributeLicenseConstraintsViewModel view)
        {
            // The base dialog is built first and its commands are then cleared, so any commands
            // the base added are discarded. OK and Cancel are re-added after the load command,
            // which keeps load, OK, Cancel as the button order.
            var dialogPageViewModel = base.InitializeDialogPageViewModel(view);
            dialogPageViewModel.Commands.Clear();
            dialogPageViewModel.Commands.Add(new LoadLicenseConstraintsFromFileCommand(view) { Name = Resources.LoadLicenseConstraints });
            dialogPageViewModel.Commands.Add(dialogPageViewModel.OkCommand);
            dialogPageViewModel.Commands.Add(dialogPageViewModel.CancelCommand);
            dialogPageViewModel.HelpTopicIdentifier = "Setting_License_Subord_Network.htm";

            return dialogPageViewModel;
        }
    }
}
