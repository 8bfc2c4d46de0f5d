/*
 * Extends the network export command to a multi-selection. ExecuteCommand takes every NetworkDto
 * selected in the list view model as selectedNetworks before the inherited conflict check and
 * export flow run, and GetMessageForDialog supplies the plural confirmation text. The attribute
 * registers the command in the NetworkDto context menu, where it is also enabled in read-only
 * mode.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
    using System.Linq;
    using Contracts.Dto;
    using Contracts.Enumerations;
    using Models;
    using Lantevan.WinNcc.Models;
    using Properties;
    using ViewModels;

    /// <summary>
    /// Команда создания экспорта для множества выбранных сетей.
    /// </summary>
    [DefaultContextMenuCommand(
        typeof(NetworkDto),
        "createInternetworkInformation",
        "",
        "",
        Icon = "imgDetails",
        GenericCommandArguments = new[] { typeof(NetworkDto) },
        ParameterType = CommandParameterType.Collection,
        DisplayIndex = 3,
        EnabledInReadOnlyMode = true,
        AddSeparatorAfterSelf = true)]
    public class CreateNetworkExportForMultipleNetworksCommand : CreateNetworkExportCommand
    {
        /// <summary>
        /// Инициализация нового экземпляра класса <see cref="CreateNetworkExportForMultipleNetworksCommand"/>.
        /// </summary>
        public CreateNetworkExportForMultipleNetworksCommand()
        {
            // Sets the same nine excluded conflict types as the base constructor, which has
            // already run before this one.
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
        /// Основная команда
        /// </summary>
        /// <param name="parameter">
        /// Параметры команды
        /// </param>
        protected override void ExecuteCommand(object parameter)
        {
            // OfType drops non-network items from the selection. base.ExecuteCommand replaces the
            // field only for a NetworkDto parameter, so this collection stays in place for the
            // inherited flow.
            if (parameter is ICollectionViewModel)
            {
                selectedNetworks = (parameter as ICollectionViewModel).SelectedItems.OfType<NetworkDto>();
            }

            base.ExecuteCommand(parameter);
        }

        /// <summary>
        /// Получение сообщения для диалога
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        protected override string GetMessageForDialog()
        {
            // Used by the inherited CreateNetworkExport as the creation dialog's message, in place
            // of the single-network text.
            return Resources.networkExportWillBeCreatedForSelectedNetworks;
        }
    }
}
