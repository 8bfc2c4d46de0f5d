/*
 * Launches the initial network deployment wizard once the license checks pass. If the own license
 * is not distributed and is main, the user is asked to distribute it first. Declining exits.
 * Accepting runs the distribution command, re-reads the license and exits if it is still not
 * distributed. Pool constraints are then validated, and a failure shows a message and stops.
 * Otherwise seven wizard pages are chained in order and shown with a context built from the own
 * license and the service.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
    using System.Windows.Media;

    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.UICommon.Helpers;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Lantevan.WinNcc.UICommon.ViewModels.Wizards;
    using Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment;

    /// <summary>
    /// Первоначальное развертывание сети.
    /// </summary>
    public class StartInitialNetworkDeploymentCommand : CommandBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Создает экземпляр класса.
        /// </summary>
        public StartInitialNetworkDeploymentCommand()
        {
            Icon = ResourceHelper.GetResource<ImageSource>("imgInitialNetworkDeployment");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Выполнение команды.
        /// </summary>
        /// <param name="parameter">Параметр команды.</param>
        protected override void ExecuteCommand(object parameter)
        {
            if (this.ShowDistribution())
            {
                // Only a result that has a value and is true proceeds; false or null ends the
                // command.
                var dialogResult = CommonWarnings.ShowDistributeLicenseMessage(Resources.ApplicationTitle);
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    var distributeLicenseCommand = new ShowDistributeLicensePropertiesCommand();
                    distributeLicenseCommand.Execute(null);
                }
                else
                {
                    return;
                }

                // после распределения если лицензия не распределена выходим
                var ownLicenseDto = this.Service.GetOwnLicense();
                var ownLicense = ownLicenseDto.LicenseInfo;
                if (ownLicense.IsLicenseNotDistributed())
                {
                    return;
                }
            }

            // проверяем лицензию
            if (!this.IsLicenseDistributedCorrectly())
            {
                CustomMessageBox.Show(Resources.IncorrectLicenseDistribution);
                return;
            }

            // создаем страницы мастера
            var startPage = new InitialNetworkDeploymentStartPageViewModel();
            var coordinatorsSettingsPage = new InitialNetworkDeploymentCoordinatorsSettingsPageViewModel();
            var workstationsSettingsPage = new InitialNetworkDeploymentWorkstationsSettingsPageViewModel();
            var linksSettingsPage = new InitialNetworkDeploymentLinksSettingsPageViewModel();
            var summaryInfoPage = new InitialNetworkDeploymentSummaryInfoPageViewModel();
            var processPage = new InitialNetworkDeploymentProcessingPageViewModel();
            var finishPage = new InitialNetworkDeploymentFinishPageViewModel();

            // строим связи между страницами мастера
            startPage.NextPage = coordinatorsSettingsPage;
            coordinatorsSettingsPage.NextPage = workstationsSettingsPage;
            workstationsSettingsPage.NextPage = linksSettingsPage;
            linksSettingsPage.NextPage = summaryInfoPage;
            summaryInfoPage.NextPage = processPage;
            processPage.NextPage = finishPage;

            // The hash delegate returns a fixed string, and the context is created fresh on every
            // execution.
            var viewModel = new WizardViewModel(startPage) {Context = this.InitializeContext(), DialogTitle = Resources.CreationNetworkViPNet, GetHashStringDelegate = () => "StartInitialNetworkDeploymentWizard"};

            DialogService.ShowWizard(viewModel);
        }

        /// <summary>
        /// The context combines the own license fetched now with the service instance.
        /// </summary>
        private InitialNetworkDeploymentContext InitializeContext()
        {
            var license = Service.GetOwnLicense();
            var context = new InitialNetworkDeploymentContext(license, Service);
            return context;
        }

        /// <summary>
        /// Проверки проверяем лицензионные ограничения
        /// </summary>
        /// <returns>Результат проверки</returns>
        private bool IsLicenseDistributedCorrectly()
        {
            // Validity is judged on the whole license pool, not only on the own license.
            var licensePoolDto = this.Service.GetLicensePool();
            var licensePool = new LicensePool(licensePoolDto);
            return licensePool.AreConstraintsValid();
        }

        /// <summary>
        /// Отображение распределения лицензии
        /// </summary>
        /// <returns>Результат проверки</returns>
        private bool ShowDistribution()
        {
            // The prompt appears only when both conditions hold: the own license is not
            // distributed and it is main.
            var ownLicenseDto = this.Service.GetOwnLicense();
            return (ownLicenseDto.LicenseInfo.IsLicenseNotDistributed())
                   && (ownLicenseDto.LicenseInfo.IsMain());
        }

        #endregion
    }
}
