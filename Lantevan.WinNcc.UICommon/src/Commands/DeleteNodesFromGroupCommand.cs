namespace Lantevan.WinNcc.UICommon.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

    /// <summary>
    /// Команда удаления выбранных сетевых узлов из группы узлов (список узлов в свойствах группы).
    /// </summary>
    public class DeleteNodesFromGroupCommand : DeleteLinkCommand
    {
        private bool deleteLinks;

        public DeleteNodesFromGroupCommand()
        {
            Name = Properties.Resources.Remove;
        }

        protected override bool ShowBusyWindow
        {
            get
            {
                return false;
            }
        }

        protected override Guid DeleteLinksCore(NetworkObjectDto source, IEnumerable<NetworkObjectDto> networkObjectsForLink)
        {
            return Service.DeleteNodesFromGroup(source.Id, networkObjectsForLink.Select(x => x.Id).ToArray(), deleteLinks);
        }

        protected override bool? ShowApproveDialog(string caption)
        {
            var viewModel = new ApproveMessageBoxViewModel(false)
            {
                Message = Properties.Resources.SelectedNodesWillBeRemovedFromGroup,
                WarningMessage = Properties.Resources.ConfirmDeletionLinksWhileDeletingNodeFromGroup,
                YesButtonText = Properties.Resources.DeleteFromGroup,
                NoButtonText = Properties.Resources.cancel
            };

            var result = CustomMessageBox.Show(viewModel, 400);

            // The check box of the box decides whether the links made through the group go too.
            deleteLinks = viewModel.IsApproved;

            return result;
        }
    }
}
