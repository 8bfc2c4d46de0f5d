/*
 * Runs a conflict check for the selected networks and, once it completes, creates a network
 * export. ExecuteCommand fills selectedNetworks and hands over to the base conflict-check command;
 * AddParameters marks the same networks as trusted in the check request, and OnProgressChanged
 * reacts to the matching completion event. CreateNetworkExport then screens the selection (license
 * distribution for dependent networks, presence of a processed export) and shows a creation dialog
 * whose OK delegate sends the export request. selectedNetworks is shared by all these steps and
 * must be set before base.ExecuteCommand runs.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using Contracts.Dto;
    using Contracts.Enumerations;
    using EventHandling.Common;
    using Models;
    using Properties;
    using Contracts;
    using Contracts.QueryObjects;
    using Contracts.Requests;
    using Enums;
    using ViewModels;
    using ViewModels.Conflicts;
    using ViewModels.Dialogs;
    using ViewModels.MessageBoxViewModels;

    /// <summary>
    /// Специфичная команда проверки конфликтов для создания экспорта для сети
    /// <para />
    /// они разрешают создание экспорта, в котором информация про сеть или ее компоненты устарела
    /// (т.е. после создания экспорта воркстанции заберут факт наличия сети с указанным номером,
    /// ноустановка будет выполнена с учетом настроек сети)  
    /// </summary>
    public class CreateNetworkExportCommand : CheckConflictsCommand 
    {
        /// <summary>
        /// Выбранные сети
        /// </summary>
        protected IEnumerable<NetworkDto> selectedNetworks;

        /// <summary>
        /// Инициализация нового экземпляра класса <see cref="CreateNetworkExportCommand"/>.
        /// </summary>
        public CreateNetworkExportCommand()
        {
            // The nine conflict types listed here are assigned to the base command's
            // ConflictsToExclude; a subclass constructor runs after this one and can overwrite the
            // list.
            ConflictsToExclude = new[]
                                     {
                                         ConflictTypeNumber.ObjectAlreadyAddedToSelectedTemplate,
                                         ConflictTypeNumber.LicenseAlreadyAddedToSelectedTemplate,
                                         ConflictTypeNumber.ComponentAlreadyAddedToSelectedTemplate,
                                         ConflictTypeNumber.ComponentForNodeAlreadyAddedToSelectedTemplate,
                                         ConflictTypeNumber.NodeCanNotBeAddedToTemplate,
                                         ConflictTypeNumber.DeletedNodeExistsInSelectedNetwork,
                                         ConflictTypeNumber.DeletedLicenseExistsInSelectedNetwork,
                                         ConflictTypeNumber.NeccSettingsIsOutdated,
                                         ConflictTypeNumber.ConfigProvidersNeedToBeReinited
                                     };
        }

        /// <summary>
        /// Добавляет параметры запроса для проверки конфликтов
        /// </summary>
        /// <param name="request">
        /// Запрос для проверки конфликтов.
        /// </param>
        protected override void AddParameters(CheckConflictsRequest request)
        {
            // Base parameters are added first; the selected networks' Numbers then go into
            // TrustedNetworkNumbers, so selectedNetworks must already be set when the base builds
            // the request.
            base.AddParameters(request);
            request.TrustedNetworkNumbers =
                selectedNetworks.Select(x => x.Number).ToList();
        }

        /// <summary>
        /// Команда
        /// </summary>
        /// <param name="parameter">
        ///   параметр команды
        /// </param>
        protected override void ExecuteCommand(object parameter)
        {
            // A single NetworkDto parameter becomes a one-item selection; for any other parameter
            // the field keeps whatever a subclass assigned before calling this method.
            if (parameter is NetworkDto)
            {
                selectedNetworks = new[] { parameter as NetworkDto };
            }

            base.ExecuteCommand(parameter);
        }

        /// <summary>
        /// Получение сообщения для диалога
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        protected virtual string GetMessageForDialog()
        {
            return Resources.networkExportWillBeCreatedForSelectedNetwork;
        }

        /// <summary>
        /// Уведомление о прогрессе
        /// </summary>
        /// <param name="sender">
        /// Отправитель.
        /// </param>
        /// <param name="args">
        /// Аргументы.
        /// </param>
        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            // Only the completion of the conflict check whose id matches requestId is handled;
            // events for other requests, other operation types or intermediate states are ignored.
            if (args.RequestId == requestId && 
                args.WorkState == WorkState.WorkCompleted &&
                args.OperationType == LongRunningOperationType.CheckConflicts)
            {
                // OnOperationDone runs before any conflict or export dialog is shown.
                OnOperationDone();

                var conflicts = GetConflicts().ToList();
                // When there are conflicts, the user reviews them in the export conflicts dialog,
                // and the export goes ahead only on a true result, with null counting as false.
                // Without conflicts it goes ahead directly.
                if (conflicts.Any())
                {
                    var page = new ConflictsDialogPageViewModel(ConflictCheckType.Export, ConflictCheckReasonType.None);
                    ((ConflictsViewModel)page.ContextView).InitConflicts(conflicts);
                    var dialog = DialogService.CreateDialog(page);
                    var dialogResult = dialog.ShowDialog(page);
                    if (dialogResult ?? false)
                    {
                        CreateNetworkExport();
                    }
                }
                else
                {
                    CreateNetworkExport();
                }
            }
        }

        /// <summary>
        /// Создает экспорт сети.
        /// </summary>
        private void CreateNetworkExport()
        {
            // networkNumbers holds network Ids. The license and export lookups below filter by Id,
            // while the final request sends network Numbers.
            var networkNumbers = selectedNetworks.Select(network => network.Id).ToArray();
            // The license check applies only when every selected network is Dependent; a mix with
            // any other type skips it. All over an empty license list is true, so dependent
            // networks with no licenses also get this message.
            if (selectedNetworks.All(network => network.NetworkType == NetworkType.Dependent) && IsAllLicensesNotDistributed(networkNumbers))
            {
                 var errorMessage = new MessageBoxViewModel()
                {
                    Message = Resources.licenseConstraintsAreNotDistributedForGivenNetwork,
                    IsCancelButtonVisible = false,
                    IsNoButtonVisible = false,
                    IsYesButtonVisible = true,
                    YesButtonText = Resources.close,
                    Caption = Resources.ApplicationTitle
                };

                CustomMessageBox.Show(errorMessage, 400);
                return;
            }

            // Looks up exports whose Id is among the selected network Ids.
            var queryObject = new QueryObject(
              DomainModel.Export);
            queryObject.Filters.AddProperty("Id", networkNumbers, FilterOperator.In);
            var networkExports = Service.GetEntityObjectsByQuery(queryObject).OfType<ExportDto>();
            // Creation continues only if at least one found export is Processed. Example: one
            // unprocessed and one Processed export pass, while no exports, or only unprocessed
            // ones, show the not-found message.
            if (!networkExports.Any() || networkExports.All(export => export.ExportStatus != ExportStatus.Processed))
            {
                //Сообщение, если среди выбранных сетей нет сетей с конфигурациями для создания экспорта
                CustomMessageBox.Show(
                    new MessageBoxViewModel()
                    {
                        Message = Resources.networksForExportCreationNotFound,
                        Caption = Resources.ApplicationTitle,
                        IsCancelButtonVisible = false,
                        IsNoButtonVisible = false,
                        YesButtonText = Resources.close
                    },
                    400);
                return;
            }

            var viewModel = new CreateNetworkExportMessageBoxViewModel
                                {
                                    Message = GetMessageForDialog()
                                };

            // Fixed width of 450 with the height following the content; resizing is disabled.
            var dialogPage = new DialogPageViewModel
                                 {
                                     ContextView = viewModel,
                                     CanResize = false,
                                     Size = new System.Windows.Size(450, 0),
                                     SizeToContent = System.Windows.SizeToContent.Height
                                 };
            dialogPage.OkCommand.Name = Resources.create;

            // Unprocessed imports only add a warning footer; creation is still allowed.
            if (Service.NotProcessedImportExists(networkNumbers))
            {
                dialogPage.FooterView = new WarningInfoViewModel
                                            {
                                                Text = Resources.NotProcessedImportsExists,
                                            };
            }

            // Sets the dialog result before sending the request. The operation type is Create
            // alone, or Create combined with SendViaMftp when the dialog's send option is checked.
            dialogPage.OkCommand.ExecuteDelegate = obj =>
                                                       {
                                                           dialogPage.SetDialogResut(true);

                                                           var networkType =
                                                               viewModel.ShouldSendNetworkExportAfterCreating
                                                                   ? ExportOperationType.Create | ExportOperationType.SendViaMftp
                                                                   : ExportOperationType.Create;
                                                           Service.CreateExportForNetwork(
                                                               new NetworkExportRequest(
                                                                   Service.SessionId,
                                                                   selectedNetworks
                                                                       .Select(network => network.Number)
                                                                       .ToArray()),
                                                               networkType);
                                                       };

            DialogService.ShowDialog(dialogPage);
        }

        /// <summary>
        /// Определяет, все ли выбранные сети не имеют назначенных лицензий.
        /// </summary>
        /// <param name="selectedIds">
        /// Множество идентификаторов выбранных сетей.
        /// </param>
        /// <returns>
        /// Булевое значение, указывающее, все ли выбранные сети не имеют назначенных лицензий.
        /// </returns>
        private bool IsAllLicensesNotDistributed(IEnumerable<int> selectedIds)
        {
            // Queries licenses whose Network.Id is among the given Ids and returns true only when
            // the LicenseInfo of each one reports it as not distributed.
            var queryObject = new QueryObject(
              DomainModel.License);
            queryObject.Filters.AddProperty("Network.Id", selectedIds, FilterOperator.In);
            var licenes =
                Service.GetEntityObjectsByQuery(queryObject).OfType<LicenseDto>();

             return licenes.All(license => license.LicenseInfo.IsLicenseNotDistributed());
        }
    }
}
