namespace Lantevan.WinNcc.UICommon.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

    /// <summary>
    /// Команда удаления связи между группами
    /// </summary>
    public class DeleteNetworkGroupsLinkCommand : DeleteLinkCommand
    {
        /// <summary>
        /// Флаг удаления связи между сетевыми узлами в ссылаемых группах
        /// </summary>
        private bool deleteLinksBetweenNodes;

        /// <summary>
        /// Busy Indication не отображается для данной команды
        /// </summary>
        protected override bool ShowBusyWindow
        {
            // There is no busy window; only the wait cursor set in ProcessDeleting signals
            // progress.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Выполняет запрос на удаление связей между группой и сетевыми узлами
        /// </summary>
        /// <param name="source">Сетевой объект с которыми будут удалены связанные элементы</param>
        /// <param name="networkObjectsForLink">Список сетевых объектов для обработки удаления</param>
        /// <returns>Идентификатор отмены запроса</returns>
        protected override Guid DeleteLinksCore(NetworkObjectDto source, IEnumerable<NetworkObjectDto> networkObjectsForLink)
        {
            // The source group id and the selected group ids go to the group-to-group removal. The
            // flag extends the removal to links between nodes in those groups.
            var requestId = Service.DeleteLinksBetweenNetworkGroups(source.Id, networkObjectsForLink.Select(x => x.Id).ToArray(), deleteLinksBetweenNodes);
            return requestId;
        }

        /// <summary>
        /// Вывести диалоговое окно запроса подтверждения на удаление
        /// </summary>
        /// <param name="caption">Заголовок в диалоговом окне подтверждения</param>
        /// <returns>True - подтверждено, False - отменено пользователем, null - закрыто пользователем</returns>
        protected override bool? ShowApproveDialog(string caption)
        {
            var viewModel = new ApproveMessageBoxViewModel(false)
            {
                Message = Properties.Resources.LinksWithSelectedNetworkGroupsWillBeDeleted,
                WarningMessage = Properties.Resources.DeleteLinksWithSelectedNetworkGroups,
                YesButtonText = Properties.Resources.DeleteLinks,
                NoButtonText = Properties.Resources.cancel
            };

            var result = CustomMessageBox.Show(viewModel, 400);

            // The flag must be set here because DeleteLinksCore runs after this call in the same
            // execution and reads the field rather than a parameter.
            deleteLinksBetweenNodes = viewModel.IsApproved;

            return result;
        }
    }
}
