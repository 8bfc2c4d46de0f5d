/*
 * Deletes links between a network object taken from a collection view's context and the objects
 * selected in that view. Objects whose network has MaxVer below 2 are refused, and every refusal
 * shows one shared error message. ExecuteCommand checks the context object's own network first,
 * then splits the selection by network and deletes links only for objects outside the refused
 * networks. OnEventsOccured shows the same message when the server reports warnings or errors for
 * this command's request. DeleteTemplateCommand asks for confirmation, then deletes the selected
 * templates in one request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.EventHandling.Common;
using System.Windows;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public sealed class DeleteLinkableNetworkObjectLinkCommand : DeleteLinkCommand
    {
        /// <summary>
        /// The context object is checked first: if its own network has MaxVer below 2, nothing is
        /// deleted for any selection. Otherwise the selection is reduced to distinct network ids,
        /// and the refused networks among them are fetched in one query.
        /// </summary>
        protected override void ExecuteCommand(object parameter)
        {
            var view = parameter as ICollectionViewModel;
            var source = view.GetContext<BaseDto>().Value as NetworkObjectDto;
            if (source == null)
            {
                return;
            }

            if (IsBelongToNetworkWithOldImportVersion(source))
            {
                ShowErrorMessage();
                return;
            }

            var networkObjectDtos = ExtractNetworkObjectsForLinkOperations(view.SelectedItems, source);
            var networkIdsOfSelectedObjects = networkObjectDtos.Select(x => x.NetworkId).Distinct().ToList();
            var networksWithOldImportVersion = GetNetworksWithOldImportVersion(networkIdsOfSelectedObjects);
            // Worked example: objects in networks 5, 7 and 9, where only 7 is refused, give 3 ids
            // and 1 refused network, so links are deleted for objects in 5 and 9 and the message
            // still shows. If all three were refused, the counts match and nothing is deleted. An
            // empty selection also ends here when the query returns no networks.
            if (networkIdsOfSelectedObjects.Count == networksWithOldImportVersion.Count)
            {
                ShowErrorMessage();
                return;
            }
            // No refused networks: every extracted object is handled and no message is shown.
            if (networksWithOldImportVersion.Count == 0)
            {
                DeleteLinks(source, networkObjectDtos, true);
                return;
            }

            // Keeps objects whose NetworkId matches none of the refused networks; after this
            // partial deletion, control falls through to the message below.
            var availableObjectsForLinksOpertaions = networkObjectDtos.Where(
                item =>
                networksWithOldImportVersion.All(network => network.Id != item.NetworkId)).ToList();
            if (availableObjectsForLinksOpertaions.Any())
            {
                DeleteLinks(source, availableObjectsForLinksOpertaions, true);
            }

            ShowErrorMessage();
        }

        /// <summary>
        /// Reacts only to warning or error InformationData for this client's session and the
        /// request id this command stored. The operation is ended before the message box, and the
        /// event reaches the base handler in every case.
        /// </summary>
        protected override void OnEventsOccured(object sender, VipNetEventArgs vipNetEventArgs)
        {
            var messages = vipNetEventArgs.EventsData
                .OfType<InformationData>()
                .Where(item => item.MessageType == MessageType.Warning || item.MessageType == MessageType.Error);
            if (messages.Any() && vipNetEventArgs.SessionId == Service.SessionId && requestId == vipNetEventArgs.RequestId)
            {
                OnOperationDone();
                ShowErrorMessage();
            }

            base.OnEventsOccured(sender, vipNetEventArgs);
        }

        /// <summary>
        /// One query with an Id filter over the whole id list plus a MaxVer-below-2 filter, so the
        /// result holds only the selected networks that are refused; ExecuteCommand compares its
        /// count with the id count.
        /// </summary>
        private List<NetworkDto> GetNetworksWithOldImportVersion(List<int> networkIdsOfSelectedObjects)
        {
            var networkQueryObject = new QueryObject(DomainModel.Network);
            networkQueryObject.Filters.AddProperty("Id", networkIdsOfSelectedObjects, FilterOperator.Equals);
            networkQueryObject.Filters.AddProperty("MaxVer", 2, FilterOperator.Less);
            var networkDtos = Service.GetEntityObjectsByQuery(networkQueryObject)
                .OfType<NetworkDto>()
                .ToList();
            return networkDtos;
        }

        /// <summary>
        /// Looks up the network of the given object by Id and reports whether its MaxVer is below
        /// 2.
        /// </summary>
        private bool IsBelongToNetworkWithOldImportVersion(NetworkObjectDto source)
        {
            var networkQueryObject = new QueryObject(DomainModel.Network);
            networkQueryObject.Filters.AddProperty("Id", source.NetworkId);
            var networkDto = Service.GetEntityObjectsByQuery(networkQueryObject)
                .OfType<NetworkDto>()
                .FirstOrDefault();
            return networkDto.MaxVer < 2;
        }

        /// <summary>
        /// Close-only box, 400 wide, captioned with the active window's title, or with an empty
        /// caption when no window is active.
        /// </summary>
        private void ShowErrorMessage()
        {
            var owner = DialogService.GetActiveWindow();
            const int width = 400;
            var messageBoxViewModel = new MessageBoxViewModel
            {
                IsYesButtonVisible = false,
                NoButtonText = Resources.close,
                Caption = owner != null ? owner.Title : string.Empty,
                Message = Resources.CanNotDeleteNetworksWithOldImportVersion
            };
            CustomMessageBox.Show(messageBoxViewModel, width);
        }
    }

    #region DeleteTemplateCommand

    /// <summary>
    /// Registers the command on the template toolbar and context menu; both pass the collection
    /// view as the parameter.
    /// </summary>
    [DefaultCommand(typeof(TemplateContainerDto), "DeleteTemplate",
                    Icon = "imgDelete",
                    DisplayIndex = 2,
                    AddSeparatorAfterSelf = true,
                    ParameterType = CommandParameterType.Collection)]
    [DefaultContextMenuCommand(typeof(TemplateContainerDto), "delete2",
                   Icon = "imgDelete",
                   DisplayIndex = 100, ParameterType = CommandParameterType.Collection)]
    public class DeleteTemplateCommand : CommandWithBusyIndication
    {
        #region Methods

        protected override void ExecuteCommand(object parameter)
        {
            var viewModel = parameter as ICollectionViewModel;
            var result = CustomMessageBox.Show(new MessageBoxViewModel
            {
                IsNoButtonVisible = false,
                IsCancelButtonVisible = true,
                YesButtonText = Resources.DeleteTemplates,
                Message = Resources.SelectedTemplatesWillBeDeletedWithoutPossibilityToRestore
            }, width: 400);
            // result is a nullable bool: null gives null ?? true and false gives true, so both
            // return here; only true proceeds to the deletion.
            if (!result ?? true)
            {
                return;
            }

            var entitiesToDelete = viewModel.SelectedItems.Cast<BaseDto>().ToList();
            // When the interface is blocked nothing is sent. Otherwise the wait cursor and
            // StartOperation come before the request, and the returned id is kept in requestId for
            // matching later events.
            if (!ClientGlobalParams.IsInterfaceBlocked)
            {
                CommandContext.Cursor = Cursors.Wait;
                StartOperation(null);
                requestId = Service.DeleteObjects(entitiesToDelete);
            }
            else
            {
                ShowMessageBoxAboutBlockedUI();
            }
        }

        #endregion
    }

    #endregion
}
