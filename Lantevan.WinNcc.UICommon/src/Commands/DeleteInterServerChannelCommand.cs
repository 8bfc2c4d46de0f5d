/*
 * Unlinks the coordinators selected in a collection view from the coordinator that is that view's
 * context object. The command is enabled only while the view has a non-empty selection. It asks a
 * Yes/No question before acting, then sends one removal request and stores its id in requestId. If
 * the interface is blocked, it shows a notice instead.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда для удаления межсерверного канала связи.
    /// </summary>
    public class DeleteInterServerChannelCommand : CommandWithBusyIndication
    {
        public DeleteInterServerChannelCommand()
        {
            ParameterType = CommandParameterType.Collection;
        }

        /// <summary>
        /// Returns false for a parameter that is not an ICollectionViewModel, for null
        /// SelectedItems and for a zero count.
        /// </summary>
        protected override bool CanExecuteCommand(object parameter)
        {
            var viewModel = parameter as ViewModels.ICollectionViewModel;

            return viewModel != null && viewModel.SelectedItems != null && viewModel.SelectedItemsCount > 0;
        }

        protected override void ExecuteCommand(object parameter)
        {
            var viewModel = parameter as ViewModels.ICollectionViewModel;

            var result = CustomMessageBox.Show(Resources.RemoveSelectedInterServerChannels, Resources.DeletingInterServerChannels, System.Windows.MessageBoxButton.YesNo);
            // Anything other than an explicit true, including a null result, cancels the
            // deletion.
            if (result != true)
            {
                return;
            }

            if (!ClientGlobalParams.IsInterfaceBlocked)
            {
                CommandContext.Cursor = System.Windows.Input.Cursors.Wait;
                StartOperation();

                var selectedObjets = viewModel
                    .SelectedItems
                    .Cast<CoordinatorDto>()
                    .Select(selectedCoordinator => selectedCoordinator)
                    .ToList();

                // The view's context value is the server whose channels are edited. The as cast
                // gives null when that value is not a CoordinatorDto.
                var serverDto = viewModel.GetContext<BaseDto>().Value as CoordinatorDto;
                requestId = Service.RemoveInterserverChannels(serverDto, selectedObjets);
            }
            else
            {
                ShowMessageBoxAboutBlockedUI();
            }
        }
    }
}
