namespace Lantevan.WinNcc.UICommon.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.UICommon.Helpers;
    using Lantevan.WinNcc.UICommon.ViewModels;

    /// <summary>
    /// Команда удаления связи с сетевым объектом
    /// </summary>
    public class DeleteLinkCommand : LinkCommandBase
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DeleteLinkCommand" />.
        /// </summary>
        public DeleteLinkCommand()
        {
            // The default confirmation text set here is what ShowApproveDialog displays unless a
            // subclass overrides the dialog.
            ParameterType = CommandParameterType.Collection;
            WarningDescription = Properties.Resources.DeleteSelectedLinks;
        }

        /// <summary>
        /// Метод удаления связей
        /// </summary>
        /// <param name="source">Сетевой объекта для которого удаляем связи</param>
        /// <param name="view">Вьюмодель, хранящая, выбранные объекты для удаления связей</param>
        /// <param name="customEventHandling">Вызываемый метод сам обрабатывает событие VmHostService.SubscribeForLoadingAction</param>
        protected void DeleteLinks(NetworkObjectDto source, ICollectionViewModel view, bool customEventHandling = false)
        {
            var result = ShowApproveDialog(CommandContext.Name);

            // Only an explicit true proceeds. A null result, from a dialog closed by the user,
            // cancels deletion just like false.
            if (result != true)
            {
                return;
            }

            var networkObjectsForLink = ExtractNetworkObjectsForLinkOperations(view.SelectedItems, source);

            ProcessDeleting(source, networkObjectsForLink, customEventHandling);
        }

        /// <summary>
        /// Метод удаления связей
        /// </summary>
        /// <param name="source">Сетевой объекта для которого удаляем связи</param>
        /// <param name="networkObjectsForLink">Перечисление сетевых объектов связи с которыми будут удалены</param>
        /// <param name="customEventHandling">Вызываемый метод сам обрабатывает событие VmHostService.SubscribeForLoadingAction</param>
        protected void DeleteLinks(NetworkObjectDto source, IEnumerable<NetworkObjectDto> networkObjectsForLink, bool customEventHandling = false)
        {
            var result = ShowApproveDialog(CommandContext.Name);

            if (result != true)
            {
                return;
            }

            ProcessDeleting(source, networkObjectsForLink, customEventHandling);
        }

        /// <summary>
        /// Выполняет запрос на удаление связей между объектами
        /// </summary>
        /// <param name="source">Сущность с которой будут удалены связанные элементов</param>
        /// <param name="networkObjectsForLink">Список сетевых объектов для удаления</param>
        /// <returns>Идентификатор обработки запроса сервером</returns>
        protected virtual Guid DeleteLinksCore(NetworkObjectDto source, IEnumerable<NetworkObjectDto> networkObjectsForLink)
        {
            var requestId = Service.RemoveLinks(source, networkObjectsForLink);

            return requestId;
        }

        /// <summary>
        /// Удаляет связи между объектами
        /// </summary>
        /// <param name="parameter">параметр команды</param>
        protected override void ExecuteCommand(object parameter)
        {
            var view = parameter as ICollectionViewModel;
            if (view == null)
            {
                return;
            }

            var source = view.GetContext<BaseDto>().Value as NetworkObjectDto;
            if (source == null)
            {
                return;
            }

            // The selection is extracted here only to decide between deleting and warning.
            // DeleteLinks then extracts it again, which repeats the server calls.
            var items = ExtractNetworkObjectsForLinkOperations(view.SelectedItems, source);

            if (items.Any())
            {
                DeleteLinks(source, view);
            }
            else
            {
                // An empty result means every selected item was filtered out as a link record, or
                // as a pair the server already holds. The operator is told it cannot be removed.
                CustomMessageBox.Show(Properties.Resources.CannotRemoveTechnicalOrAutoLink, string.Empty, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Вывести диалоговое окно запроса подтверждения на удаление
        /// </summary>
        /// <param name="caption">Заголовок в диалоговом окне подтверждения</param>
        /// <returns>Результат диалогового окна</returns>
        /// <remarks>True - подтверждено, False - отменено пользователем, null - закрыто пользователем</remarks>
        protected virtual bool? ShowApproveDialog(string caption)
        {
            var viewModel = new MessageBoxViewModel
            {
                YesButtonText = Properties.Resources.delete,
                CancelButtonText = Properties.Resources.cancel,
                IsNoButtonVisible = false,
                IsCancelButtonVisible = true,
                IsYesButtonVisible = true,
                Caption = string.Empty,
                Message = WarningDescription
            };

            return CustomMessageBox.Show(viewModel, 400);
        }

        /// <summary>
        /// Обработать удаление
        /// </summary>
        /// <param name="source">Сетевой объекта для которого удаляем связи</param>
        /// <param name="networkObjectsForLink">Перечисление сетевых объектов связи с которыми будут удалены</param>
        /// <param name="customEventHandling">Вызываемый метод сам обрабатывает событие VmHostService.SubscribeForLoadingAction</param>
        private void ProcessDeleting(NetworkObjectDto source, IEnumerable<NetworkObjectDto> networkObjectsForLink, bool customEventHandling)
        {
            // While the interface is blocked, no request is sent and only a notice is shown. The
            // cursor and busy state are set before the request, so the wait shows during the call.
            if (!ClientGlobalParams.IsInterfaceBlocked)
            {
                CommandContext.Cursor = Cursors.Wait;
                StartOperation();
                requestId = DeleteLinksCore(source, networkObjectsForLink);

                if (customEventHandling)
                {
                    // The id is cached only when the caller handles the loading event itself;
                    // otherwise it stays in the requestId field alone.
                    RequestIdentifierCache.RequestIdentifiers.Add(requestId);
                }
            }
            else
            {
                ShowMessageBoxAboutBlockedUI();
            }
        }
    }
}
