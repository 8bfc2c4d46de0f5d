namespace Lantevan.WinNcc.UICommon.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

    /// <summary>
    /// Команда удаления связи между группой и сетевым узлом
    /// </summary>
    public class DeleteNetworkGroupNodeLinkCommand : DeleteLinkCommand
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
            // Here the source is passed as the single id and the selection as the array, which is
            // the reverse of the node-to-group command. It suits a source that is a network group
            // and a selection of nodes.
            var requestId = Service.DeleteLinkBetweenNetworkGroupAndNodes(source.Id, networkObjectsForLink.Select(x => x.Id).ToArray(), deleteLinksBetweenNodes);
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
                Message = Properties.Resources.DeleteLinksWithSelectedNetworkNodes,
                WarningMessage = Properties.Resources.DeleteNetworkNodesLinks,
                YesButtonText = Properties.Resources.DeleteLinks,
                NoButtonText = Properties.Resources.cancel
            };

            var result = CustomMessageBox.Show(viewModel, 400);

            // The cascade flag is captured from the dialog before the request is built, because
            // DeleteLinksCore reads this field. A cancelled dialog still updates it, but then no
            // request follows.
            deleteLinksBetweenNodes = viewModel.IsApproved;

            return result;
        }
    }
}
