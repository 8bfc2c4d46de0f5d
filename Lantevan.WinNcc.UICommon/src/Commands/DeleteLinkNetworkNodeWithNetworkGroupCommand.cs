namespace Lantevan.WinNcc.UICommon.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

    /// <summary>
    /// Команда удаления связи между сетевым узлом и группой сетевых узлов
    /// </summary>
    public class DeleteLinkNetworkNodeWithNetworkGroupCommand : DeleteLinkCommand
    {
        /// <summary>
        /// Флаг удаления связи между сетевыми узлами в группе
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
            // Here the selected items are sent as the id array and the source as the single id,
            // which is the reverse of the group-to-node command. It suits a source that is a
            // network group and a selection of nodes.
            var requestId = Service.DeleteLinkBetweenNetworkGroupAndNodes(networkObjectsForLink.Select(x => x.Id).ToArray(), source.Id, deleteLinksBetweenNodes);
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
                    Message = Properties.Resources.LinksWithSelectedNetworkGroupsWillBeRemoved,
                    WarningMessage = Properties.Resources.RemoveLinksWithNetworkNodesInSelectedNetworkGroup,
                    YesButtonText = Properties.Resources.DeleteLinks,
                    NoButtonText = Properties.Resources.cancel
                };

            var result = CustomMessageBox.Show(viewModel, 400);
            
            // The checkbox state is read after the dialog closes, even if the user cancelled. The
            // field keeps its value until the next dialog, and DeleteLinksCore always runs after
            // this call, so it always sees the value just read.
            deleteLinksBetweenNodes = viewModel.IsApproved;

            return result;
        }
    }
}
