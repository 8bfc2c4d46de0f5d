namespace Lantevan.WinNcc.UICommon.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

    /// <summary>
    /// Команда удаления сетевого узла из выбранных групп узлов (список групп в свойствах узла).
    /// </summary>
    public class DeleteNetworkGroupsRegistrationFromNodeCommand : DeleteLinkCommand
    {
        /// <summary>
        /// Set by ShowApproveDialog from the approval checkbox and read by DeleteLinksCore.
        /// DeleteLinks always shows the dialog before it sends the request.
        /// </summary>
        private bool deleteLinks;

        protected override bool ShowBusyWindow
        {
            get
            {
                return false;
            }
        }

        protected override Guid DeleteLinksCore(NetworkObjectDto source, IEnumerable<NetworkObjectDto> networkObjectsForLink)
        {
            return Service.DeleteNodesFromGroup(networkObjectsForLink.Select(x => x.Id).ToArray(), source.Id, deleteLinks);
        }

        protected override bool? ShowApproveDialog(string caption)
        {
            var viewModel = new ApproveMessageBoxViewModel(false)
            {
                Message = Properties.Resources.NodeWillBeDeletedFromSelectedGroups,
                WarningMessage = Properties.Resources.ConfirmDeletionLinksWhileDeletingNodeFromGroup,
                YesButtonText = Properties.Resources.DeleteFromGroups,
                NoButtonText = Properties.Resources.cancel
            };

            var result = CustomMessageBox.Show(viewModel, 400);

            // The flag is read whatever the result is. When the result is not true, DeleteLinks
            // returns before DeleteLinksCore, so the value goes unused.
            deleteLinks = viewModel.IsApproved;

            return result;
        }
    }
}
