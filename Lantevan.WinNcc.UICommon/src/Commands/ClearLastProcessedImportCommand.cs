/*
 * Asks the service to clear the last processed import of the selected network, but only after a
 * Yes/No confirmation. The request identifies the network by its number and carries the current
 * session Id. Declining or closing the box leaves everything untouched.
 */
using System.Windows;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Команда очисти кэша данных полученных по межсетевому взаимодействию
    /// </summary>
    [DefaultContextMenuCommand(typeof(NetworkDto), "clearCacheOfInternetworkInformation", "", "", AddSeparatorAfterSelf = false,
        Icon = "imgDetails", GenericCommandArguments = new[] { typeof(NetworkDto) }, ParameterType = CommandParameterType.CollectionSelectedItem, EnabledInReadOnlyMode = true, DisplayIndex = 10)]
    public class ClearLastProcessedImportCommand : CommandBase
    {
        protected override void ExecuteCommand(object parameter)
        {
            // This is a direct cast, so a parameter of another type throws InvalidCastException
            // and a null one fails at Number.
            var network = (NetworkDto)parameter;
            var networkNumber = network.Number;
            var confirmationMessageBoxViewModel = new MessageBoxViewModel
            {
                Message = Resources.clearCacheOfInternetworkInformationForSelectedNetwork,
                IsCancelButtonVisible = false,
                IsNoButtonVisible = true,
                IsYesButtonVisible = true,
                Caption = Resources.ApplicationTitle,
            };
          
            // Show returns a nullable bool. Only true (Yes) sends the request; false (No) and null
            // (box closed) do nothing.
            var isConfirmed = CustomMessageBox.Show(confirmationMessageBoxViewModel, 400);
            if (isConfirmed.GetValueOrDefault() && isConfirmed.HasValue)
            {
                Service.ClearLastProcessedImport(new ClearLastProcessedImportRequest()
                                                     {
                                                         NetworkNumber = networkNumber
                                                       , SessionId = Service.SessionId
                                                     });
            }
        }
    }
}
