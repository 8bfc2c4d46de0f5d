/*
 * Saves license files for every dependent network selected in the trusted networks list. The
 * selected dependent networks are matched against license records fetched with one query, then
 * split into the numbers with a distribution of constraints and the numbers without one. Networks
 * without a distribution are listed in a message, and each of the others is saved through the
 * inherited SaveLicenseFileForNetwork into its own subfolder of one chosen folder. A single
 * summary message reports the combined result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;

using Resources = Lantevan.WinNcc.UICommon.Properties.Resources;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда для сохранения файлов лицензий для сетей у сетевого менеджера.
    /// </summary>
    [DefaultCommand(typeof(NetworkDto), "SaveLicense", "", "", ShowOnlyText = true, DisplayIndex = 150, AutomationId = "SaveLicenseToolBarButton", AddSeparatorAfterSelf = true, ParameterType = CommandParameterType.None, EnabledInReadOnlyMode = true, GenericCommandArguments = new[] { typeof(NetworkDto) })]
    public class SaveLicenseFilesForNetworksCommand : SaveLicenseFileForNetworkCommand
    {
        // Overrides Execute directly and expects a TrustedNetworksListViewModel, not the
        // single-network view model used by the base class.
        public override void Execute(object parameter)
        {
            var model = parameter as TrustedNetworksListViewModel;
            if (model == null)
            {
                return;
            }
            // Only networks of type Dependent are handled; other selected items are ignored.
            var dependentNetworks = model.SelectedItems.OfType<NetworkDto>().Where(item => item.NetworkType == NetworkType.Dependent).ToArray();
            // Формируем запрос по лицензиям для найденных сетей.
            var query = new QueryObject(DomainModel.License);
            // One query fetches the license records of all selected dependent networks through an
            // In filter on their ids.
            query.Filters.AddProperty("Network.Id", dependentNetworks.Select(item => item.Id).ToArray(), FilterOperator.In);
            var licenseInfos = Service.GetEntityObjectsByQuery(query).OfType<LicenseDto>();
            // Выбираем все сети у которых не распределены лицензии.
            var notDistributedNetworkIds = licenseInfos.Where(
                item => item.LicenseInfo.IsLicenseNotDistributed())
                .Select(item => item.NetworkId).ToArray();
            // Все номера сетей, для которых не распределены лицензии.
            var notDistributedNetworks =
                dependentNetworks.Where(item => notDistributedNetworkIds.Contains(item.Id)).Select(item => item.Number).ToArray();
            // Все номера сетей, для которых распределение произведено.
            var distributedNetworks =
                dependentNetworks.Where(item => !notDistributedNetworkIds.Contains(item.Id)).Select(item => item.Number).ToArray();
            const double width = 400;
            // When the only dependent network has no distribution, the message is shown and no
            // folder dialog opens.
            if (dependentNetworks.Length == 1 && notDistributedNetworks.Length == 1)
            {
                var messageBoxVm = this.GetMessageBoxViewModel(notDistributedNetworks);
                CustomMessageBox.Show(messageBoxVm, width);
                return;
            }

            var dlg = new FolderBrowserDialog();
            DialogResult result = dlg.ShowDialog();
            if (result != DialogResult.OK || string.IsNullOrEmpty(dlg.SelectedPath))
            {
                return;
            }
            // The list of networks without a distribution is shown after the folder is chosen, and
            // the other networks are still saved.
            if (notDistributedNetworks.Any())
            {
                var messageBoxVm = this.GetMessageBoxViewModel(notDistributedNetworks);
                CustomMessageBox.Show(messageBoxVm, width);
            }

            // The flag stays true only while every save so far has succeeded, and because &&
            // short-circuits, no further networks are saved after the first failure.
            bool isPartiallySaved = true;
            foreach (var networkNumber in distributedNetworks)
            {
                isPartiallySaved = isPartiallySaved && this.SaveLicenseFileForNetwork(networkNumber, dlg.SelectedPath);
            }
            // The number of networks with a distribution picks the singular or plural wording.
            ShowSaveResultMessageBox(isPartiallySaved, distributedNetworks.Count());
        }

        #region Overrides of CommandBase

        protected override bool CanExecuteCommand(object parameter)
        {
            var model = parameter as TrustedNetworksListViewModel;
            if (model == null)
            {
                return false;
            }
            // Enabled when at least one selected item is a dependent network.
            return model.SelectedItems.OfType<NetworkDto>().Any(item => item.NetworkType == NetworkType.Dependent);
        }
        #endregion

        #region Methods

        // Builds the message that lists networks without a distribution; for numbers 3 and 7 the
        // description ends with "3, 7", and a line break is passed as the first format argument.
        private MessageBoxViewModel GetMessageBoxViewModel(IEnumerable<int> networkNumbers)
        {
            var activeWindow = DialogService.GetActiveWindow();
            return new MessageBoxViewModel
            {
                ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
                Caption = activeWindow != null ? activeWindow.Title : string.Empty,
                Message = Resources.ForOneOrMoreSelectedNetworksIsNotDistributedLicensingConstraints,
                IsYesButtonVisible = false,
                NoButtonText = Resources.close,
                ShowAdditionalInfo = true,
                Description = string.Format(Resources.DistributionOfLicenseConstraintsForNetworks, Environment.NewLine, string.Join(", ", networkNumbers)),
            };
        }

        #endregion
    }
}
