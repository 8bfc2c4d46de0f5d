/*
 * Deletes the selected links of a network node taken from the collection view's context, without a
 * busy window, unless the selected link rows rule it out; in that case a message says technical or
 * automatic links cannot be removed.
 */
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class DeleteNetworkNodeLinkCommand : DeleteLinkCommand
    {
        protected override bool ShowBusyWindow
        {
            get { return false; }
        }

        protected override void ExecuteCommand(object parameter)
        {
            IsExecuting = true;
            var view = parameter as ICollectionViewModel;
            var networkNode = view.GetContext<BaseDto>().Value as NetworkObjectDto;
            if (networkNode == null)
            {
                return;
            }
          
            if (ShouldBeDeleted(view))
            {
                DeleteLinks(networkNode, view, false);
            }
            else
            {
                ShowCannotRemoveTechnicalOrAutoLinkMessageBox();
            }
        }

        /// <summary>
        /// With no NetworkNodeLinksViewModel among the selected contexts, deletion is allowed.
        /// Otherwise one own-network, enabled row without a technical reason is enough: one such
        /// row plus one disabled row still returns true, and the whole view goes to DeleteLinks.
        /// </summary>
        private bool ShouldBeDeleted(ICollectionViewModel view)
        {
            var networkNodeLinksViewModels = view.SelectedItemContexts.OfType<NetworkNodeLinksViewModel>();
            return networkNodeLinksViewModels.Any()
                       ? networkNodeLinksViewModels.Any(x => x.IsOwnNetworkLink && x.LinkStatus == LinkStatus.Enabled && !x.HasTechnicalReason)
                       : true;
        }

        private void ShowCannotRemoveTechnicalOrAutoLinkMessageBox()
        {
            CustomMessageBox.Show(Properties.Resources.CannotRemoveTechnicalOrAutoLink, string.Empty, MessageBoxButton.OK);
        }
    }
}
