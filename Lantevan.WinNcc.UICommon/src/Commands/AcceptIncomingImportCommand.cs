/*
 * Opens the wizard for processing incoming internetwork data of the selected network, but only
 * when a pending import exists and the network has its own gate coordinator. It first queries for
 * a single import record, filtered by the network's Id and the RequireProcessing status. It then
 * asks the service to verify the MFTP load and puts the errors into the wizard context. Those
 * errors decide whether the page after the start page shows inconsistent-data conflicts or the
 * import changes. If either precondition fails, a message is shown and no wizard opens.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction;
using System.Linq;

namespace Lantevan.WinNcc.UICommon.Commands
{
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Команда для принятия входящей загрузки
    /// </summary>
    [DefaultContextMenuCommand(typeof(NetworkDto), "processInternetworkInformation", "", "", 
        Icon = "imgDetails", GenericCommandArguments = new[] { typeof(NetworkDto) },
        ParameterType = CommandParameterType.CollectionSelectedItem, EnabledInReadOnlyMode = true, DisplayIndex = 7)]
    public class AcceptIncomingImportCommand : CommandBase
    {
        /// <summary>
        /// Выполняет логику исполнения команды
        /// </summary>
        /// <param name="parameter">Сетевой объект, для которого необходимо выполнить команду</param>
        protected override void ExecuteCommand(object parameter)
        {
            // This is a direct cast, so a parameter of another type throws InvalidCastException,
            // and a null parameter fails at network.Id below.
            var network = (NetworkDto)parameter;
            // Only the existence of a pending import matters here, so the import is not
            // deep-loaded and TakeFirst limits the query to one result.
            var query = new QueryObject(DomainModel.Import) { IsDeepLoad = false };
            query.Filters["Id"] = network.Id;
            query.Filters["ImportStatus"] = (int)ImportStatus.RequireProcessing;
            query.TakeFirst();
            // This holds the first matching ImportDto or null.
            var verifiedImport = Service.GetEntityObjectsByQuery(query)
                                            .OfType<ImportDto>()
                                            .FirstOrDefault();

            var canAcceptImport = CanAcceptImport(network);
            // A missing pending import and a network without its own gate coordinator both produce
            // the same message.
            if ((verifiedImport == null) || !canAcceptImport)
            {
                CustomMessageBox.Show(Resources.noRawInternetworkInformationForSelectedNetwork, Resources.ApplicationTitle);
                return;
            }

            var startPage = new NetworkInteractionStartPageViewModel(network.Number)
            {
                DialogTitle = string.Format(Resources.processingInternetworkInformationOfNetwork, network.Number),
            };
            var wizard = new WizardViewModel(startPage);
            var importWizardContext = new NetworkInteractionLoadImportWizardContext();
            // The list is cleared before it is filled, so it holds only this verification's
            // results.
            importWizardContext.ErrorData.Clear();
            importWizardContext.ErrorData.AddRange(Service.VerifyImport(network.Number,
                                                                        LoadType.MFTP));

            // Any verification error routes the wizard to the conflict page, and an empty list
            // routes it to the changes page. Both pages get the same network number and MFTP load
            // type that the verification used.
            if (importWizardContext.ErrorData.Any())
            {
                startPage.NextPage = new NetworkInteractionShowImportConflictInconsistentDataViewModel(network.Number,
                                                                                                       LoadType.MFTP);
            }
            else
            {
                startPage.NextPage = new NetworkInteractionShowImportChangesPageViewModel(network.Number,
                                                                                          LoadType.MFTP);
            }

            wizard.Context = importWizardContext;
            DialogService.ShowWizard(wizard);
        }

        // Returns true only for a non-null network whose OwnGateCoordinator is set; a null
        // OwnGateCoordinator makes the import unacceptable.
        private bool CanAcceptImport(NetworkDto network)
        {
            return (network != null) && network.OwnGateCoordinator.HasValue;
        }
    }
}
