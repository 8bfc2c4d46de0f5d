/*
 * Lets the user reject a pending import for a selected network. It queries imports with status
 * RequireProcessing and the Id filter set to the network's Id, and takes the first ImportDto. If
 * none is found, or the network's OwnGateCoordinator has no value, it shows a notice and stops.
 * Otherwise it asks for a Yes/No confirmation naming the network, and only on Yes passes the
 * import to the service.
 */
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Запретить ввод выходного файла
    /// </summary>
    [DefaultContextMenuCommand(typeof(NetworkDto), "RejectIncomingImport", "", "", AddSeparatorAfterSelf = true, 
        DisplayIndex = 8, Icon="imgDetails", GenericCommandArguments = new []{typeof(NetworkDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem, EnabledInReadOnlyMode = true)]
    public class RejectIncomingImportCommand : CommandBase
    {
        /// <summary>
        /// Выполнить команду
        /// </summary>
        /// <param name="parameter">Параметр</param>
        protected override void ExecuteCommand(object parameter)
        {
            var network = parameter as NetworkDto;
            var query = new QueryObject(DomainModel.Import, false, false);
            query.Filters["Id"] = network.Id;
            query.Filters["ImportStatus"] = (int)ImportStatus.RequireProcessing;
            query.TakeFirst();
            // OfType drops any result that is not an ImportDto before the first one is taken.
            var import = Service.GetEntityObjectsByQuery(query).OfType<ImportDto>().FirstOrDefault();
            // A missing import and a network without a gate coordinator both show the same
            // message.
            if (import == null || !CanRegectImport(network))
            {
                DialogService.ShowMessageBox(Resources.noRawInternetworkInformationForSelectedNetwork, Resources.ApplicationTitle, MessageBoxButton.OK);
                return;
            }
            var dialogResult = DialogService.ShowMessageBox(string.Format(Resources.IncomingImporetIsRejected, network.Name), Resources.IncomingImport, MessageBoxButton.YesNo);
            // A false or null answer leaves the import untouched.
            if (dialogResult == true)
                Service.RejectIncomingImport(import);
        }

        private bool CanRegectImport(NetworkDto network)
        {
            // A null network, or one whose OwnGateCoordinator has no value, cannot reject.
            if (network == null)
                return false;
            return network.OwnGateCoordinator.HasValue;
        }
    }
}
